using System;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// The trading day a bar belongs to.
    /// </summary>
    public static class TradingDayCalculator
    {
        /// <summary>
        /// The calendar day of the time; sessions that open on the evening before are not moved
        /// to the next day.
        /// </summary>
        public static DateTime GetTradingDay(DateTime time, IInstrument instrument, int periodMinutes)
        {
            return time.Date;
        }
    }
}
