using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// Prices of an instrument the chart takes as references.
    /// </summary>
    public static class InstrumentPriceHelper
    {
        /// <summary>
        /// The instrument's last trade price of the day (NaN when not known).
        /// </summary>
        public static double GetLastTradePrice(IInstrument instrument)
        {
            return instrument?.InstrumentDayInfo?.GetLastPrice(null) ?? double.NaN;
        }
    }
}
