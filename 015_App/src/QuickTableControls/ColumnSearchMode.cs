namespace QuickTableControls
{
    /// <summary>Which rows a count of a table takes.</summary>
    public enum ColumnSearchMode
    {
        All,
        Items,
        Visible,
        Matches,
        Selected
    }
}
