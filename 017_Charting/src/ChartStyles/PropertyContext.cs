namespace ChartStyles
{
    /// <summary>The settings screen group a property item belongs to (the market depth panel marks its items so).</summary>
    public enum PropertyContext
    {
        None,
        MarketDepth,
        Conditions,
    }
}
