namespace QuickTableControls
{
    public partial class QuickTableColumn
    {
        // Switches the panels set once on a column (the dividends calendar, option positions and portfolio
        // groups tables); nothing of the table reads them.
        public bool IsSortCheckedItems { get; set; }
        public bool IsUsingAddedColor { get; set; }
        public bool draggable { get; set; }

        // The same kind, set by the watchlist, basket, positions, optimizer and account operation tables.
        public bool ShowOnStart { get; set; }
        public bool CanBeHidden { get; set; }
        public bool Hideable { get; set; }
        public bool IsHotkeysAllowed { get; set; }
        public bool IsTradersShortcut { get; set; }
        public bool IsAvailable { get; set; }
        public bool UserChange { get; set; }
        public bool AllwaysDrawGrid { get; set; }
        public bool RendereNumberChanged { get; set; }
        public bool CalcBestColumnWidth { get; set; }
        public bool ShowValue { get; set; }
    }
}
