using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// The chart's names for lookups in the session's instrument cache and for the day's prices
    /// of an instrument.
    /// </summary>
    public static class InstrumentNames
    {
        extension(InstrumentQuoteState3 day)
        {
            /// <summary>
            /// The day's high and low. The archive interval and the price type the callers pass
            /// are those of the chart; the day statistics hold one high and low.
            /// </summary>
            public double GetDayHigh(int archiveInterval, int priceType) { return day.GetHighPrice(null); }
            public double GetPrevClose() { return day.GetPrevClosePrice(null); }
            public double GetDayLow(int archiveInterval, int priceType) { return day.GetLowPrice(null); }
        }
    }
}
