using System;
using System.Collections.Generic;
using HistoryData;

namespace HistoryUpdating
{
    /// <summary>
    /// The last bars of a history (the bar chart's last thousand bars).
    /// </summary>
    internal static class HistoryBars
    {
        private const int LastBarsCount = 1000;

        private const long UnixEpochTicks = 621355968000000000L;

        /// <summary>
        /// The bars that start up to the last timestamp (seconds since 1970), at most the last
        /// thousand of them; a timestamp of 1 or less leaves the end open.
        /// </summary>
        public static List<Charting3.BaseInterval> UpdateHistoryBarsForLast(List<Charting3.BaseInterval> bars, int lastTimestamp, int period, HistoryParams historyParams)
        {
            List<Charting3.BaseInterval> result = new List<Charting3.BaseInterval>();
            long end = lastTimestamp > 1 ? UnixEpochTicks + lastTimestamp * TimeSpan.TicksPerSecond : long.MaxValue;
            foreach (Charting3.BaseInterval bar in bars)
            {
                if (bar.LeftTicks <= end)
                {
                    result.Add(bar);
                }
            }
            if (result.Count > LastBarsCount)
            {
                result.RemoveRange(0, result.Count - LastBarsCount);
            }
            return result;
        }
    }
}
