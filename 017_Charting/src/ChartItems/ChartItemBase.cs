namespace ChartItems
{
    /// <summary>
    /// An item of a chart's model given by its key.
    /// </summary>
    public class ChartItemBase<T> : IChartItem<T>
    {
        private readonly T key;

        public ChartItemBase(T key)
        {
            this.key = key;
        }

        public T GetKey()
        {
            return key;
        }
    }
}
