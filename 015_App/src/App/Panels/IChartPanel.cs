namespace App.Panels
{
    /// <summary>A panel that shows a chart (the chart panel); a marker, no member is asked of it.</summary>
    internal interface IChartPanel
    {
    }
}
