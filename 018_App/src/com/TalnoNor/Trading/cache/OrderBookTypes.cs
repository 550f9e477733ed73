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

        /// <summary>
        /// A filled or cancelled order of the session's history with that id; the book keeps no finished
        /// orders (they leave it when they are done), so none is found.
        /// </summary>
        public static OrderTypes.ProtectiveOrder FindHistoryOrder(this IOrderBook book, string id)
        {
            return null;
        }

        /// <summary>The user logged in on the book's connection (the session's current user for another book).</summary>
        public static User GetActiveUser(this IOrderBook book)
        {
            return (book as PositionOrderCache)?.GetActiveUser() ?? TradeApplication.Instance?.TradeManager?.DCache?.GetCurrentUser();
        }
    }
}
