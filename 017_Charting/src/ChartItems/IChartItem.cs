namespace ChartItems
{
    /// <summary>
    /// One item of a chart's model that changed or that a command acts on, named by its key.
    /// </summary>
    public interface IChartItem<T>
    {
        T GetKey();
    }
}
