namespace Charting
{
    /// <summary>The result of a chart's data request (what the chart panel is the target of); no member is asked of it yet.</summary>
    public class ChartRequestResult
    {
    }
}
