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

        /// <summary>
        /// The item the command sets (hashed name of Item).
        /// </summary>
        public IChartItem<T> __n33be0a275f31440b7e9d714b()
        {
            return item;
        }
    }
}
