using System.Collections.Generic;
using ChartScale = ChartStyles.ChartScale;

namespace Charting
{
    /// <summary>
    /// The history depths a chart offers for its period, and the one it starts with: days for
    /// tick and intraday charts, months and years for daily and longer ones.
    /// </summary>
    public static class HistoryIntervals
    {
        private const int Minutes = 1;
        private const int Days = 1440;
        private const int Months = 43200;
        private const int Years = 525960;

        public static List<ChartScale> GetIntervals(int periodMinutes)
        {
            if (periodMinutes <= 0)
                return new List<ChartScale> { new ChartScale(60, Minutes), new ChartScale(1, Days), new ChartScale(3, Days) };
            if (periodMinutes < 60)
                return new List<ChartScale> { new ChartScale(1, Days), new ChartScale(3, Days), new ChartScale(7, Days), new ChartScale(14, Days), new ChartScale(1, Months) };
            if (periodMinutes < Days)
                return new List<ChartScale> { new ChartScale(7, Days), new ChartScale(14, Days), new ChartScale(1, Months), new ChartScale(3, Months), new ChartScale(6, Months) };
            if (periodMinutes < Months)
                return new List<ChartScale> { new ChartScale(3, Months), new ChartScale(6, Months), new ChartScale(1, Years), new ChartScale(2, Years), new ChartScale(5, Years) };
            return new List<ChartScale> { new ChartScale(5, Years), new ChartScale(10, Years), new ChartScale(20, Years) };
        }

        /// <summary>
        /// The second depth of the period's list (the first is the shortest).
        /// </summary>
        public static ChartScale GetDefaultInterval(int periodMinutes)
        {
            List<ChartScale> intervals = GetIntervals(periodMinutes);
            return intervals[1];
        }
    }
}
