using System.Collections.Generic;
using OrderTypes;
using TradeHistory;

namespace App.Panels
{
    /// <summary>
    /// The strategy panels' reads of a strategy's positions and orders (App.Panels.PositionsPanel / OrdersPanel
    /// over a performance item): the book of the account's data cache, narrowed to the strategy's account and
    /// to what the performance item says is its own (FlatIDs for positions, FilterByCurrency for orders, by id).
    /// </summary>
    internal static class StrategyBookNames
    {
        extension(IOrderBook book)
        {
            /// <summary>The strategy's open positions.</summary>
            public List<Position2> GetOpenPositions(Performance.IAccountPerformItems strategy)
            {
                return Select(book.ActivePositions, strategy);
            }

            /// <summary>The strategy's closed positions.</summary>
            public List<Position2> GetClosedPositions(Performance.IAccountPerformItems strategy)
            {
                return Select(book.ClosedPositions, strategy);
            }

            /// <summary>The strategy's working orders (with their SL/TP orders when addSLTP).</summary>
            public List<ProtectiveOrder> GetOrders(Performance.IAccountPerformItems strategy, bool addSLTP)
            {
                var result = new List<ProtectiveOrder>();
                List<ProtectiveOrder> orders = book.GetOrders(addSLTP);
                if (orders == null || strategy == null)
                    return result;
                foreach (ProtectiveOrder order in orders)
                {
                    if (order != null && IsStrategyAccount(order.GetAccount(), strategy) && strategy.FilterByCurrency(order.GetId()))
                        result.Add(order);
                }
                return result;
            }
        }

        private static List<Position2> Select(List<Position2> positions, Performance.IAccountPerformItems strategy)
        {
            var result = new List<Position2>();
            if (positions == null || strategy == null)
                return result;
            foreach (Position2 position in positions)
            {
                if (position != null && IsStrategyAccount(position.GetAccount(), strategy) && strategy.FlatIDs(position.GetId()))
                    result.Add(position);
            }
            return result;
        }

        private static bool IsStrategyAccount(com.TalnoNor.Trading.cache.Account account, Performance.IAccountPerformItems strategy)
        {
            return strategy.Account == null || ReferenceEquals(account, strategy.Account)
                || (account != null && account.ToString() == strategy.Account.ToString());
        }
    }
}
