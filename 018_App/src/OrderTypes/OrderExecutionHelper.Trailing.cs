namespace OrderTypes
{
    /// <summary>
    /// The order panels' order-type checks, over OrderStatusMapper's (the trailing types whose price the
    /// server moves).
    /// </summary>
    public static partial class OrderExecutionHelper
    {
        public static bool IsTrailingType(int orderType) => OrderStatusMapper.IsTrailingType(orderType);

        public static bool IsReadOnlyStopOrder(int orderType) => OrderStatusMapper.IsReadOnlyStopOrder(orderType);
    }
}
