namespace App.Grid {
    partial class NamedItem
    {
        /// <summary>The grid item named by Id.</summary>
        public ITableItem jfk;
    }
}
