namespace QuickTableControls
{
    /// <summary>What a click selects in a table; the flags combine (e.g. rows and several rows).</summary>
    /// <remarks>The table paints a selected row in Row mode and whenever MultiRow or ExtendedRow is set;
    /// SingleSelect (= Row) turns off Ctrl/Shift clicks, Shift+arrows and Ctrl+A.</remarks>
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
        Grouped = 64 | ExtendedRow,
        Single = Row,
        SingleRow = Row,
        SingleSelect = Row,
        FullRow = ExtendedRow,
        FullRowSelect = ExtendedRow,
        RowSelect = ExtendedRow,
        Visible = MultiRow | ExtendedRow,
        Default = Visible,
        CellSelect = Cell,
        allTogether = Row | MultiRow | ExtendedRow
    }
}
