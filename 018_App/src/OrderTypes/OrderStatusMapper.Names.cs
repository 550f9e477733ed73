namespace OrderTypes
{
    public static partial class OrderStatusMapper
    {
        /// <summary>A trailing order type (trailing stop 10034, trailing stop loss 10075): the server moves its price.</summary>
        public static bool IsTrailingType(int orderType) => orderType == 10034 || orderType == 10075;
    }
}
