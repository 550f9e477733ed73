namespace QuickTableControls
{
    /// <summary>Which grid lines a table draws between its cells.</summary>
    public enum CellBorderStyle2
    {
        None,
        HGrid,
        VGrid,
        Both,
        Horizontal = HGrid,
        Vertical = VGrid,
        All = Both,
        Cross = Both
    }
}
