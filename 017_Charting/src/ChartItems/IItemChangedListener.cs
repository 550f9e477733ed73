namespace ChartItems
{
    /// <summary>
    /// A view that follows the items of a chart's model as they change.
    /// </summary>
    public interface IItemChangedListener<T>
    {
        void MVCModelItemChanged(IChartItem<T> item);
    }
}
