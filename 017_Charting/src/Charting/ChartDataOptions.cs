namespace Charting
{
    /// <summary>Whether the chart keeps its data (drawings, templates) in the chart data store (on unless a read-only panel turns it off).</summary>
    public class ChartDataOptions
    {
        public bool EnableChartDataStore { get; set; } = true;
    }
}
