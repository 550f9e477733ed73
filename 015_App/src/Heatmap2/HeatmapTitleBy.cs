namespace Heatmap2
{
    /// <summary>What a symbol's tile of the heatmap is titled with (the settings' "Title by" list).</summary>
    public enum HeatmapTitleBy
    {
        Symbol = 0,
        Description = 1
    }
}
