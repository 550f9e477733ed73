namespace QuickTableControls
{
    /// <summary>Which grid lines a table draws between its cells; the numbers are those a table panel's grid lines item saves.</summary>
    public enum CellBorderStyle2
    {
        VGrid,
        HGrid,
        Both,
        None,
        Horizontal = HGrid,
        Vertical = VGrid,
        All = Both,
        Cross = Both
    }
}
