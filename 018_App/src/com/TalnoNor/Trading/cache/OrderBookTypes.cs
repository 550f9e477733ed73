using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The order book table's name for the current type of an order the session still holds open.
    /// </summary>
    public static class OrderBookTypes
    {
        /// <summary>
        /// The order type code of the open order with that number (its type now, after any change); null
        /// when the book holds no such order.
        /// </summary>
        public static int? FindOrderType(this IOrderBook book, string orderNumber)
        {
            return book?.FindOrder(orderNumber)?.OrderType;
        }
    }
}
