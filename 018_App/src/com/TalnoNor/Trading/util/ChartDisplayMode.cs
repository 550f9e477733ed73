namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// What a chart shows: bars (Common), the quotes of a non-bar source (Candle), its trades (Ticks), or a grid of charts.
    /// </summary>
    public enum ChartDisplayMode
    {
        Common,
        Candle,
        Ticks,
        Grid
    }
}
