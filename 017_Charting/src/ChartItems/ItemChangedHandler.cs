namespace ChartItems
{
    public delegate void ItemChangedHandler<T>(IChartItem<T> item);
}
