namespace Charting
{
    /// <summary>
    /// A renderer with a date range of its own (volume profile, date range); the chart resets it to its default for the window.
    /// </summary>
    public interface IChartRangeProvider
    {
        void SetDeafaultRange(ChartWindow window, bool refresh);
    }
}
