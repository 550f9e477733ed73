namespace Instruments2
{
    /// <summary>
    /// The orders' ready-made texts and kinds: the localized order event names (read again in the current language)
    /// and whether an order type is a limit type.
    /// </summary>
    public static class OrderExecutionHelper
    {
        public static void ResetCache()
        {
            OrderTypes.OrderStatusMapper.LoadAdditionalPropertyLabels();
        }

        /// <summary>A limit type: Limit (10030) or Care (10077) (= OrderStatusMapper.IsLimitOrderType).</summary>
        public static bool IsLimitType(int orderType)
        {
            return OrderTypes.OrderStatusMapper.IsLimitOrderType(orderType);
        }
    }
}
