/*
 * Pairs a table item, stored in jfk, with a string Id.
 */
namespace App.Grid {
    public partial class NamedItem
    {
        public string Id;

        public NamedItem(ITableItem item, string Id)
        {
            this.jfk = item;
            this.Id = Id;
        }
    }
}
