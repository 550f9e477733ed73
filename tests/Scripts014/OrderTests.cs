using System;
using System.Linq;
using System.Reflection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using LorbeVik.Cache.Orders;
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

        /// <summary>
        /// The instrument read from an order or a position stays the caller's when the order's or the
        /// position's wrapper is disposed: its market depth still reads.
        /// </summary>
        [Fact]
        public void InstrumentOutlivesTheOrderAndPositionItWasReadFrom()
        {
            DataCache2 cache = PositionTests.Connect(server.Address);
            try
            {
                PositionOrderCache book = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                book.AddOpenOrder(WorkingOrder(account, "9301", null));
                book.AddPosition(new PositionMessage { PositionId = "9302", OpenOrderId = "9300", Account = account.AccountId, TradableId = "1001", RouteId = 1, OperationType = PositionTests.Buy, Amount = 2, OpenPrice = 1.05, OpenTime = DateTime.UtcNow, CloseTime = DateTime.MinValue, OpenCrossPrice = 1 });
                TradeApi.Trading.StrategyBuilder script = new TradeApi.Trading.StrategyBuilder();
                script.ScriptCache.DataCache = cache;

                TradeApi.Trading.Order order = new TradeApi.Trading.Order(book.FindOrder("9301"), script);
                TradeApi.Instruments.Instrument ofOrder = order.Instrument;
                ((IDisposable)order).Dispose();
                TradeApi.Trading.Position position = new TradeApi.Trading.Position(book.FindPosition("9302"), script);
                TradeApi.Instruments.Instrument ofPosition = position.Instrument;
                ((IDisposable)position).Dispose();

                Assert.NotNull(ofOrder.MarketDepth);
                Assert.NotNull(ofPosition.MarketDepth);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// A working order that the server fills in full leaves the book, and the strategy's orders
        /// raise OnFill for it.
        /// </summary>
        [Fact]
        public void FullyFilledOrderRaisesOnFill()
        {
            DataCache2 cache = PositionTests.Connect(server.Address);
            TradeApi.Trading.StrategyBuilder script = new TradeApi.Trading.StrategyBuilder();
            try
            {
                PositionOrderCache book = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts.Single();
                script.ScriptCache.DataCache = cache;
                // As when the host attaches the script (ScriptCache.Updated).
                typeof(TradeApi.Trading.OrdersViewer).GetMethod("Subscribe", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(script.Orders, null);
                string filled = null;
                script.Orders.OnFill += order => filled = order.ID;

                book.AddOpenOrder(WorkingOrder(account, "9201", null));
                OpenOrderMessage fill = WorkingOrder(account, "9201", null);
                fill.SharesFilled = 2;
                fill.OrderStatus = OrderStatus.STATUS_FILLED;
                book.AddOpenOrder(fill);

                Assert.Null(book.FindOrder("9201"));
                Assert.True(PositionTests.WaitFor(() => filled == "9201"), "no fill event");
            }
            finally
            {
                script.Orders.Dispose();
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
