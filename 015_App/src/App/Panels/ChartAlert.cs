namespace App.Panels
{
    /// <summary>An alert set on a chart (the kind of alert the chart panel is a source of); no member is asked of it yet.</summary>
    internal class ChartAlert
    {
    }
}
