namespace GradationScale
{
    /// <summary>
    /// Which level of the heatmap's areas a filter shows: the sectors, the industries, or only the
    /// sub-areas of the clicked area (its outer area left out of the click's filter list).
    /// </summary>
    public enum AreaFilterMode
    {
        Sectors,
        Industries,
        SubAreasOnly
    }
}
