namespace ChartTools2
{
    /// <summary>
    /// Which prices a projection zone looks for swings in: the closes, or the lows (bottoms) and
    /// highs (tops).
    /// </summary>
    public enum ZonePriceType
    {
        close = 0,
        profile = 1,
        Close = close,
        HighLow = profile
    }
}
