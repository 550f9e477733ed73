namespace QuickTableControls
{
    /// <summary>The table is about to scroll one row (up or down); the handler may cancel it.</summary>
    public delegate void BeforeScrollingRowHandler(QuickTable table, QuickTable.BeforeScrollingRowEventArgs e);
}
