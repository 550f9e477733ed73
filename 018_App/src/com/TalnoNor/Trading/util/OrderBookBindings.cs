namespace com.TalnoNor.Trading.util
{
    /// <summary>The modify panel's question to the order book: the order is bound to another order or position (its bound id is set).</summary>
    public static class OrderBookBindings
    {
        public static bool HasBoundOrder(this TradeHistory.IOrderBook book, OrderTypes.ProtectiveOrder order)
        {
            return order != null && !order.IsIndependent();
        }
    }
}
