namespace Heatmap2
{
    /// <summary>What a symbol's tile is coloured by (the settings' "Color by" list: the change percentage only).</summary>
    public enum TreemapColorType
    {
        ChangePercent = 0
    }
}
