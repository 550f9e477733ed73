namespace Charting
{
    /// <summary>The history depth the chart panel sets for a period when its date button changes the history's end.</summary>
    public static class WatchListUtils
    {
        /// <summary>The default history depth of a period given in minutes (HistoryIntervals' default for it).</summary>
        public static ChartStyles.ChartScale FromMinutesToInterval(int periodMinutes)
        {
            return HistoryIntervals.GetDefaultInterval(periodMinutes);
        }
    }
}
