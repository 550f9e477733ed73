using System;
using System.Collections.Generic;
using System.Linq;
using Charting;
using com.TalnoNor.Trading.cache;
using OrderTypes;
using Tests.Core018;
using TradeHistory;
using Trading.Orders;
using Xunit;

namespace Tests.Connect006
{
    /// <summary>The stand-in's OCO orders, and the day's orders and trades a new logon finds.</summary>
    public class OrderReplayTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public OrderReplayTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// An OCO order as the order entry sends it (one request of type 10076, its limit price and its stop price) works as
        /// a limit and a stop of its side and amount, the stop bound to the limit; a cancel of the limit cancels the stop.
        /// </summary>
        [Fact]
        public void OcoOrderWorksAsALimitAndAStopThatCancelEachOther()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                PositionOrderCache orders = (PositionOrderCache)cache.OpenOrdersCache;
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                Assert.True(cache.ConnectionManager.PlaceOrder(cache.ConnectionManager.CreateOrderMessage(eurUsd, PositionTests.Buy, 1, 0.5, 2.0, 10008, 10076, account, eurUsd.RouteId, 0L, string.Empty, string.Empty, string.Empty, -1, null, DateTime.MinValue, false, false)).Success);

                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 2), "the OCO order's two orders are not working: " + orders.Orders.Count);
                ProtectiveOrder limit = orders.Orders.Single(o => o.OrderType == 10030);
                ProtectiveOrder stop = orders.Orders.Single(o => o.OrderType == 10073);
                Assert.Equal(0.5, limit.Price);
                Assert.Equal(2.0, stop.Price);
                Assert.True(orders.Orders.All(o => o.Operation == PositionTests.Buy && o.Amount == 1 && o.TimeInForce == 10008));
                Assert.Equal(limit.PositionId, stop.BoundOrderId);

                cache.ConnectionManager.CancelOrderList(new List<string> { limit.PositionId }, null, null, ActiveTradeManager.PlacedFrom.OTHER);
                Assert.True(PositionTests.WaitFor(() => orders.Orders.Count == 0), "the stop of the cancelled limit stayed");
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        /// <summary>
        /// After a new logon the day's trades are the session's trades again and its orders are in the order book report the
        /// order history panel loads, while the position is not doubled and the event log gets no order event again.
        /// </summary>
        [Fact]
        public void NewLogonFindsTheDaysTradesAndOrdersOnce()
        {
            try
            {
                DataCache2 cache = PositionTests.Connect(server.Address);
                Account account = cache.AccountCache.FindUserByLogin("demo").Accounts[0];
                Trading.Orders.IInstrument eurUsd = cache.Instruments.GetInstrumentByTradableRoute("1001", 1);
                int trades = cache.TradeCache.Items.Count;
                Assert.True(cache.ConnectionManager.PlaceOrder(PositionTests.MarketOrder(cache, eurUsd, PositionTests.Buy, account)).Success);
                Assert.True(PositionTests.WaitFor(() => cache.TradeCache.Items.Count == trades + 1), "the buy was not filled");
                string filled = ((TradeExecution)cache.TradeCache.Items[trades]).OrderId;
                int positions = ((PositionOrderCache)cache.OpenOrdersCache).Positions2.Count;
                TradeApplication.Instance.Connections.DisconnectAll();

                List<string> logged = new List<string>();
                EventCallback log = entry => { lock (logged) logged.Add(entry.action ?? ""); };
                EventLogger.Instance.EntryAdded += log;
                try
                {
                    cache = PositionTests.Connect(server.Address);
                }
                finally
                {
                    EventLogger.Instance.EntryAdded -= log;
                }

                Assert.Equal(trades + 1, cache.TradeCache.Items.Count);
                Assert.Contains(cache.TradeCache.Items.Cast<TradeExecution>(), t => t.OrderId == filled);
                Assert.Equal(positions, ((PositionOrderCache)cache.OpenOrdersCache).Positions2.Count);
                lock (logged) Assert.DoesNotContain(logged, action => action.Contains(" order"));
                Assert.NotNull(UserSession.Current.GetReportManager().FindReportByKey("_TECHNICALREPORTKEY_Order Book Report"));
                List<OrderHistory> history = new List<OrderHistory>();
                UserSession.Current.GetReportManager().GetOrderBook(DateTime.Today, DateTime.Today.AddDays(1), state => { if (state is List<OrderHistory> rows) history.AddRange(rows); });
                Assert.Equal(new[] { "FILLED", "NEW" }, history.Where(h => h.OrderNumber == filled).Select(h => h.Event.ToString()).OrderBy(e => e));
                Assert.Equal(10031, history.First(h => h.OrderNumber == filled).OrderType);
            }
            finally
            {
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }
    }
}
