namespace QuickTableControls
{
    public partial class TableRow
    {
        /// <summary>The row was added as a group row (QuickTable.AddGroup).</summary>
        internal bool IsGroupItemRow { get; set; }

        /// <summary>The item of a group row (the group it stands for); null for other rows.</summary>
        public ITableItem Group
        {
            get { return IsGroupItemRow ? _item : null; }
        }

        /// <summary>The row is shown indented under the row above it (a category under its section).</summary>
        public bool IsIndent { get; set; }

        /// <summary>The row takes its item's values again and is drawn again (the item's cells changed).</summary>
        public void UpdateCell(CellCollection cells)
        {
            RefreshColumns(_item);
        }
    }
}
