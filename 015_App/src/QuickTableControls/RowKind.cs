namespace QuickTableControls
{
    /// <summary>Rows a table treats specially: the last (new) row, and rows the user may not change.</summary>
    public enum RowKind
    {
        Normal,
        LastRow,
        NotModifiableRow,
        Visible,
        Selected
    }
}
