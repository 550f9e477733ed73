namespace Heatmap2
{
    /// <summary>What a symbol's tile is sized by (the settings' "Size by" list: the market cap only).</summary>
    public enum SizeByType
    {
        MarketCap = 0
    }
}
