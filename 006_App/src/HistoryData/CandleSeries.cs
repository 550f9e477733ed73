using Charting3;

namespace HistoryData
{
    /// <summary>
    /// The limits of a history series the loader and its request keep to.
    /// </summary>
    internal static class CandleSeries
    {
        /// <summary>
        /// The most bars one history request keeps (the chart's bar limit).
        /// </summary>
        public const int MAX_BARS_TO_READ = ChartHost.MaxBarsCount;

        /// <summary>
        /// The tradability a request for a series that is not closed asks.
        /// </summary>
        public const int DefaultTradability = 1;

        /// <summary>
        /// The time (seconds since 1970) up to which the last bars are asked: the end of the request's
        /// range; false, with 1, when the request has none.
        /// </summary>
        public static bool GetLastTimestampFromBuffer(HistoryParams historyParams, out int lastTimestamp)
        {
            lastTimestamp = 1;
            if (!historyParams.HasTimeRange())
            {
                return false;
            }
            lastTimestamp = (int)((historyParams.EndTimeStampBar - UnixEpochTicks) / System.TimeSpan.TicksPerSecond);
            return true;
        }

        private const long UnixEpochTicks = 621355968000000000L;
    }
}
