using System;
using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace Charting
{
    /// <summary>
    /// The server side of the chart's history range: a local start date expressed in the
    /// server's time (its data cache's time zone offset), and the spread plan a chart without an
    /// account uses.
    /// </summary>
    public class TradingServer
    {
        private readonly DataCache2 dataCache;

        public TradingServer(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        /// <summary>
        /// The date moved from local time to the server's time (toLocal: the other way).
        /// DateTime.MinValue stays as it is, and is what a date that cannot be moved gives.
        /// </summary>
        public DateTime AdjustDate(DateTime date, DataCache2 target, bool toLocal)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue)
                return date;
            DataCache2 cache = target ?? dataCache;
            if (cache == null)
                return date;
            DateTime utc = toLocal ? date.AddHours(-cache.TimeZoneOffset) : date.ToUniversalTime();
            try
            {
                return toLocal ? utc.ToLocalTime() : utc.AddHours(cache.TimeZoneOffset);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// The server's default spread plan (plan 0), if it sent one.
        /// </summary>
        public SpreadPlan GetDefaultSpreadPlan()
        {
            return dataCache?.FindSpreadPlan(0);
        }
    }
}
