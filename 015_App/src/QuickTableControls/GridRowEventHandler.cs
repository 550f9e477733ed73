namespace QuickTableControls
{
    /// <summary>An event of one row of a table (a double click on it).</summary>
    public delegate void GridRowEventHandler(QuickTable table, TableRow row);
}
