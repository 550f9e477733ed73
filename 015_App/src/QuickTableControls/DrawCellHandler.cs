namespace QuickTableControls
{
    /// <summary>Draws a cell of a table (or lets the table draw it).</summary>
    public delegate void DrawCellHandler(System.Drawing.Graphics graphics, CellPaintEventArgs e);
}
