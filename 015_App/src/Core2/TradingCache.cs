using System.Collections.Generic;

namespace Core2
{
    /// <summary>
    /// A data cache's order book read by the account a strategy trades on: the positions and the orders of that account
    /// (the strategy's trading lines on the back tester's chart).
    /// </summary>
    public class TradingCache
    {
        private readonly TradeHistory.IOrderBook book;

        public TradingCache(TradeHistory.IOrderBook book)
        {
            this.book = book;
        }

        /// <summary>The open positions of the strategy's account, in the book's order.</summary>
        public List<OrderTypes.Position2> GetAccountPositions(Performance.IAccountPerformItems strategy)
        {
            var result = new List<OrderTypes.Position2>();
            if (book == null || strategy == null)
                return result;
            foreach (OrderTypes.Position2 position in book.Positions)
                if (Trading.Orders.CachedInstrument.SameAccount(position.GetAccount(), strategy.Account))
                    result.Add(position);
            return result;
        }

        /// <summary>The working orders of the strategy's account, with or without their SL/TP orders, in the book's order.</summary>
        public List<OrderTypes.ProtectiveOrder> GetAccountOrders(Performance.IAccountPerformItems strategy, bool addSLTP)
        {
            var result = new List<OrderTypes.ProtectiveOrder>();
            if (book == null || strategy == null)
                return result;
            foreach (OrderTypes.ProtectiveOrder order in book.GetOrders(addSLTP))
                if (Trading.Orders.CachedInstrument.SameAccount(order.GetAccount(), strategy.Account))
                    result.Add(order);
            return result;
        }
    }
}
