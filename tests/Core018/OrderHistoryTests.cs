using System;
using System.Linq;
using App.Alerts;
using com.TalnoNor.Trading.cache;
using TradeHistory;
using Xunit;

namespace Tests.Core018
{
    public class OrderHistoryTests
    {
        /// <summary>
        /// The order events the server reports (message 106) are kept as the connection's order
        /// history with their number, type, side, price, quantity and time; a stop that was
        /// replaceable and is no longer active shows as the protective stop it was.
        /// </summary>
        [Fact]
        public void ReportedOrderEventsAreKeptAsTheOrderHistory()
        {
            DataCache2 cache = new DataCache2(new QuoteCache());
            DateTime created = new DateTime(2026, 1, 5, 10, 0, 0, DateTimeKind.Utc);
            cache.newMessage(this, new OrderDetailsMessage2 { Symbol = "1001", RouteId = 1, OrderNumber = "77", OrderType = 10031, BuySell = 10000, Price = 1.1, Quantity = 2, IsActive = true, CreatedTime = created });
            cache.newMessage(this, new OrderDetailsMessage2 { Symbol = "1001", RouteId = 1, OrderNumber = "78", OrderType = 10073, BuySell = 10001, Price = 1.05, Quantity = 2, IsActive = false, Replaceable = true, CreatedTime = created });

            OrderHistory[] history = cache.ClosePositionCache.OrderHistories.Cast<OrderHistory>().ToArray();
            Assert.Equal(2, history.Length);
            OrderHistory market = history.Single(h => h.OrderNumber == "77");
            Assert.Equal(10031, market.OrderType);
            Assert.Equal(10000, market.BuySell);
            Assert.Equal(1.1, market.Price);
            Assert.Equal(2, market.Quantity);
            Assert.Equal(created, market.Date);
            Assert.Equal(10072, history.Single(h => h.OrderNumber == "78").OrderType);
        }
    }
}
