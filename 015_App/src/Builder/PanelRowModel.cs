using ITableItem2;

namespace Builder
{
    /// <summary>
    /// A panel's row as the scripts read a panel's table (App.Panels.ITableModel, the rows of a NamedTable): the row
    /// item's columns, labels and values, and the account and instrument the row stands for.
    /// </summary>
    internal class PanelRowModel : App.Panels.ITableModel
    {
        private readonly ITableItem item;

        internal PanelRowModel(ITableItem item)
        {
            this.item = item;
        }

        public int ColumnCount()
        {
            return item.ColumnCount();
        }

        public string getColumnLabel(int column, out object value)
        {
            return item.getColumnLabel(column, out value);
        }

        public object getValue(int column)
        {
            return item.getValue(column);
        }

        public com.TalnoNor.Trading.cache.Account GetCurrentAccount()
        {
            return item.GetCurrentAccount();
        }

        public IInstrument GetCurrentInstrument()
        {
            return item.GetCurrentInstrument();
        }
    }
}
