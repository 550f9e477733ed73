namespace Charting
{
    /// <summary>
    /// The chart settings a click on the chart's top bar can open.
    /// </summary>
    public enum ChartRegion
    {
        DrawingType = 0,
        TimeFrame = 1,
        HistoryType = 2,
        EmptyBars = 3,
        AllSessions = 4,
    }
}
