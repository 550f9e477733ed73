namespace Charting
{
    /// <summary>
    /// A series of computed values (indicator lines, diagram data), by index and level.
    /// </summary>
    public abstract class DataSeries : ChartSeries
    {
    }
}
