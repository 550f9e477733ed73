namespace TradeApi.Indicators
{
    /// <summary>
    /// Moving average methods of the built-in indicators. The numbers are the method codes of the
    /// program's moving averages (0 simple, 1 exponential, 2 smoothed, 3 linear weighted).
    /// </summary>
    public enum MAMode
    {
        SMA = 0,
        EMA = 1,
        SMMA = 2,
        LWMA = 3,
        Simple = SMA,
        Exponential = EMA,
        Modified = SMMA,
        LinearWeighted = LWMA
    }
}
