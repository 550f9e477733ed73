namespace OrderTypes
{
    public static partial class OrderStatusMapper
    {
        /// <summary>A trailing order type (trailing stop 10034, trailing stop loss 10075): the server moves its price.</summary>
        public static bool IsTrailingType(int orderType) => orderType == 10034 || orderType == 10075;

        /// <summary>The orders grid's price cell is read-only for these stops (= IsTrailingType).</summary>
        public static bool IsReadOnlyStopOrder(int orderType) => IsTrailingType(orderType);
    }
}
