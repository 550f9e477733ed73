namespace QuickTableControls
{
    public partial class TableRow
    {
        /// <summary>The item the row shows under the name the market consensus panel reads it by (= Item).</summary>
        public GridItem TemplateDataItem
        {
            get { return _item; }
        }

        /// <summary>The item the row shows under the names the positions and orders panels read it by (= Item).</summary>
        public GridItem _Row
        {
            get { return _item; }
        }

        public GridItem TaggedObject
        {
            get { return _item; }
        }

        /// <summary>The row takes the item's values again (the watchlist item asks its row after its instrument changed).</summary>
        public void RefreshItem(GridItem item)
        {
            RefreshColumns(item);
        }

        /// <summary>The same under the name the time zone selector calls after a row's check changed.</summary>
        public void Update(GridItem item)
        {
            RefreshColumns(item);
        }
    }
}
