using System;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using Tests.Connect006;
using Tests.Core018;
using TradeHistory;
using Xunit;

namespace Tests.Scripts014
{
    /// <summary>
    /// The orders a strategy reads through TradeApi, over the order book of a session with the stand-in
    /// server: the book takes the server's order messages as the connection hands them on.
    /// </summary>
    public class OrderTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public OrderTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>A working limit order of the demo account on EUR/USD, bound to the given order when one is named.</summary>
        private static OpenOrderMessage WorkingOrder(Account account, string number, string boundTo)
        {
            return new OpenOrderMessage { OrderNumber = number, Account = account.AccountId, TradableId = "1001", RouteID = 1, OrderType = 10030, Quantity = 2, Price = 1.05, BuySell = PositionTests.Buy, UTCDateTime = DateTime.UtcNow, BoundToOrderId = boundTo };
        }

        /// <summary>
        /// The order a working order is bound to, read through BoundTo, stays the caller's when the
        /// bound order's wrapper is disposed: its account and its own BoundTo still read.
        /// </summary>
        [Fact]
        public void BoundToOrderOutlivesTheOrderItWasReadFrom()
        {
            DataCache2 cache = PositionTests.Connect(server.Address);
            try
            {
                PositionOrderCache book = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                book.AddOpenOrder(WorkingOrder(account, "9101", null));
                book.AddOpenOrder(WorkingOrder(account, "9102", "9101"));
                TradeApi.Trading.StrategyBuilder script = new TradeApi.Trading.StrategyBuilder();
                script.ScriptCache.DataCache = cache;

                TradeApi.Trading.Order child = new TradeApi.Trading.Order(book.FindOrder("9102"), script);
                TradeApi.Trading.Order parent = child.BoundTo;
                Assert.Equal("9101", parent.ID);
                ((IDisposable)child).Dispose();

                Assert.NotNull(parent.Account);
                Assert.Null(parent.BoundTo);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
