namespace Charting
{
    /// <summary>
    /// Where the chart's history load stands.
    /// </summary>
    public enum HistoryLoadStage
    {
        Loading = 0,
        NotStarted = 1,
    }
}
