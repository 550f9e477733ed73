namespace Heatmap2
{
    /// <summary>The second value a symbol's tile shows (the settings' "Second value" list).</summary>
    public enum SecondValueType
    {
        None = 0,
        LastPrice = 1,
        MarketCap = 2
    }
}
