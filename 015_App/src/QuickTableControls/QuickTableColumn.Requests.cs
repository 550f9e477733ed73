namespace QuickTableControls
{
    /// <summary>Column members under the names the orders, positions, watchlist, time &amp; sales and alerts lists use.</summary>
    public partial class QuickTableColumn
    {
        private ColumnList list;

        public ColumnList CellHandler
        {
            get { return list; }
            set { list = value; }
        }

        /// <summary>A switch the time &amp; sales panel sets off on its second column (hashed name); kept as set.</summary>
        public bool avxn { get; set; }
    }
}
