namespace ChartItems
{
    /// <summary>
    /// A command that sets one item of a chart's model.
    /// </summary>
    public class ChartItemCommandBase<T> : ChartCommand<T>
    {
        private readonly IChartItem<T> item;

        public ChartItemCommandBase(IChartItem<T> item)
        {
            this.item = item;
        }

        public IChartItem<T> Item => item;
    }
}
