namespace Charting
{
    /// <summary>
    /// A tool layer drawn over the bars (trading lines).
    /// </summary>
    public interface IChartToolOverlay
    {

    }
}
