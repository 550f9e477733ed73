namespace Charting
{
    /// <summary>
    /// The kind of history a chart shows: bars, ticks, trades, quotes, ...
    /// </summary>
    public enum ChartSeriesKind
    {
        BEST_ASK_OR_BID_LINE = 0,
        Cash = 1,
        Undefined = 2,
        Default = 3,
        Tick = 4,
        Trades = 5,
        Close = 6,
        Auto = 7,
        Quotes = 8,
    }
}
