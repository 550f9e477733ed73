namespace Charting
{
    /// <summary>What the chart panel asks its chart to cancel: the current action (the chart's own Escape cancels the same).</summary>
    public static class ChartCancelType
    {
        public static ChartAction Current => ChartAction.Default;
    }
}
