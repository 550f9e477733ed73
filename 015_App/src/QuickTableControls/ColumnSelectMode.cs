namespace QuickTableControls
{
    /// <summary>How a column is picked for resizing: by its header splitter only, or by its border too.</summary>
    public enum ColumnSelectMode
    {
        Single,
        ByBorder,
        Disabled,
        Left = Single
    }
}
