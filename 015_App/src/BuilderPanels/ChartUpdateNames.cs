namespace BuilderPanels
{
    /// <summary>
    /// The back tester's switch for chart updates during a run: while set, a restarted run only clears the chart (its
    /// tools and context stay) and a finished run leaves the chart as it is. Off unless set.
    /// </summary>
    internal static class ChartUpdateNames
    {
        private static bool chartUpdateSuspended;

        extension(com.TalnoNor.Trading.util.Utils)
        {
            public static bool IsChartUpdateSuspended
            {
                get { return chartUpdateSuspended; }
                set { chartUpdateSuspended = value; }
            }
        }
    }
}
