namespace GradationScale
{
    /// <summary>
    /// What a filter of the heatmap holds: the whole list (the navigation's root), one sector's stocks or one
    /// industry's stocks (the areas a click on the map narrows it to).
    /// </summary>
    internal enum FilterKind
    {
        All,
        Sector,
        Industry
    }
}
