namespace HistoryData
{
    /// <summary>
    /// The chart's periods as the history request carries them to the server.
    /// </summary>
    internal static class ChartPeriodTypeCollection
    {
        /// <summary>
        /// The server's period value of a chart period: the server counts bar periods in minutes as
        /// the chart does (0 for ticks).
        /// </summary>
        public static int GetServerValue(int period)
        {
            return period;
        }
    }
}
