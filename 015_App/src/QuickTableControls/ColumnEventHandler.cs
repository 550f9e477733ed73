namespace QuickTableControls
{
    /// <summary>A column of a table changed (its index).</summary>
    public delegate void ColumnEventHandler(QuickTable table, int index);
}
