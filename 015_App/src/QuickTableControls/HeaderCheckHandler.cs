namespace QuickTableControls
{
    /// <summary>The check box in a column header was clicked.</summary>
    public delegate void HeaderCheckHandler(QuickTable table, int columnIndex);
}
