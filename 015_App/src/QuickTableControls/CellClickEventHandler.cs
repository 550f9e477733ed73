namespace QuickTableControls
{
    /// <summary>A cell of a table was clicked.</summary>
    public delegate void CellClickEventHandler(QuickTable table, int columnIndex, int rowIndex);
}
