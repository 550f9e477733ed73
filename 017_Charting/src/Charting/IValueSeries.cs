namespace Charting
{
    /// <summary>
    /// A series of values by level (indicator lines, chart data).
    /// </summary>
    public interface IValueSeries
    {

    }
}
