namespace QuickTableControls
{
    /// <summary>What a click selects in a table; the flags combine (e.g. rows and several rows).</summary>
    [System.Flags]
    public enum TableSelectionMode
    {
        None = 0,
        Row = 1,
        MultiRow = 2,
        ExtendedRow = 4,
        Cell = 8,
        KeepSelection = 16,
        Touch = 32,
        Grouped = 64,
        Single = Row,
        SingleRow = Row,
        SingleSelect = Row,
        FullRow = Row,
        FullRowSelect = Row,
        RowSelect = Row,
        Visible = Row,
        Default = Row,
        CellSelect = Cell,
        allTogether = Row | MultiRow | ExtendedRow
    }
}
