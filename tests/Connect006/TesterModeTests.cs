using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using App.IxmevoHistory;
using Charting3;
using com.TalnoNor.Trading.message;
using Connections;
using LorbeVik.Cache.Instruments;
using TradeHistory;
using TradingGateway;
using Xunit;
using IInstrument = Trading.Orders.IInstrument;
using VendorServices = Vendor.VendorServices;

namespace Tests.Connect006
{
    /// <summary>
    /// The plug-in's tester mode, the back end of the strategy back-tester: the vendor "TESTER"
    /// logs in to the simulated trade server, the history vendor replays bars of an instrument on
    /// the tester's route as quotes, and the server fills orders at the replayed prices.
    /// </summary>
    public class TesterModeTests
    {
        private class Listener : App.Alerts.ConnectionBase
        {
            public readonly ConcurrentQueue<Message> Received = new ConcurrentQueue<Message>();

            public void newMessage(object sender, Message message)
            {
                Received.Enqueue(message);
            }
        }

        /// <summary>
        /// The instrument on the tester's route (-200) in the active data cache, as the back-tester
        /// copies the instruments of the test into it.
        /// </summary>
        private static IInstrument TesterInstrument(DataCache2 cache)
        {
            InstrumentMessage message = new InstrumentMessage { Id = "201", Name = "EUR/USD", Descr = "Euro", TradableId = "2001", Precision = 5, PointSize = 0.00001, LotSize = 1, InstrType = InstrumentTypeEnum.FOREX, Exp1 = "EUR", Exp2 = "USD" };
            message.RoutesSupported.Add(-200);
            message.TradableRoutes.Add(-200);
            cache.newMessage(null, message);
            return cache.Instruments.FindInstrument("2001", -200);
        }

        private static BaseInterval Bar(DateTime open, double price)
        {
            return new BaseInterval { LeftTicks = open.Ticks, RightTicks = open.AddMinutes(1).Ticks, Values = new[] { price, price, price, price }, Volume = 10 };
        }

        /// <summary>
        /// The replay of tick series (period 0) of the bid, the ask and the trades moves them in
        /// step by time: a series on its last tick waits there while the others go on, and once
        /// every series is on its last tick all move past their end, which ends the replay.
        /// </summary>
        [Fact]
        public void TickSeriesOfUnequalLengthMoveInStepToTheirEnd()
        {
            DateTime start = new DateTime(2024, 3, 4, 10, 0, 0, DateTimeKind.Utc);
            var grid = new List<ChartHost>();
            foreach (var (historyType, count) in new[] { (1, 3), (1000, 3), (4, 2) })
            {
                var ticks = Enumerable.Range(0, count).Select(i => Bar(start.AddSeconds(i), 1.1 + i * 0.0001)).ToList();
                grid.Add(new ExportedHistorySeries(null, null, new TimeFrameInfo(0, historyType), ticks, 0));
            }
            try
            {
                CashPricing.CashItemGroup group = CashPricing.QuoteAggregator.GroupCashItems(grid).Single();
                group.Prepare();
                Assert.True(group.hasAllItems);
                group.itemIndices = new[] { 0, 0, 0 };
                group.UpdateCurrent();

                group.Advance();
                Assert.Equal(new[] { 1, 1, 1 }, group.itemIndices);
                // The trades are on their last tick: they wait, the bid and the ask go on.
                group.Advance();
                Assert.Equal(new[] { 2, 2, 1 }, group.itemIndices);
                group.Advance();
                Assert.Equal(new[] { 3, 3, 2 }, group.itemIndices);
                Assert.Equal(-1, group.currentItem.GetOpenTime(group.currentIndex));
            }
            finally
            {
                foreach (ExportedHistorySeries series in grid)
                {
                    series.Dispose();
                }
            }
        }

        /// <summary>
        /// A quote of the tick series of the bid, the ask and the trades is still made when the trades
        /// have no bar at their index (their series reloaded under the replay): the bid and the ask give
        /// the quote, the trade is empty.
        /// </summary>
        [Fact]
        public void TickQuoteIsMadeWhenTheTradesHaveNoBar()
        {
            DateTime start = new DateTime(2024, 3, 4, 10, 0, 0, DateTimeKind.Utc);
            var grid = new List<ChartHost>();
            foreach (var historyType in new[] { 1, 1000, 4 })
            {
                grid.Add(new ExportedHistorySeries(null, null, new TimeFrameInfo(0, historyType), new List<BaseInterval> { Bar(start, 1.1), Bar(start.AddSeconds(1), 1.1001) }, 0));
            }
            try
            {
                CashPricing.CashItemGroup group = CashPricing.QuoteAggregator.GroupCashItems(grid).Single();
                group.Prepare();
                group.itemIndices = new[] { 0, 0, 0 };
                group.UpdateCurrent();
                grid[2].Clear();

                var source = (CashPricing.HistoricalQuoteSource)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CashPricing.HistoricalQuoteSource));
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                typeof(CashPricing.HistoricalQuoteSource).GetField("cig", flags).SetValue(source, group);
                typeof(CashPricing.HistoricalQuoteSource).GetField("quoteCache", flags).SetValue(source, new CashPricing.QuotePairPool(1));
                typeof(CashPricing.HistoricalQuoteSource).GetField("m_data", flags).SetValue(source, InstrumentDescription.CreateInstrumentDescription(InstrumentTypeEnum.FOREX, "201", "EUR/USD", "2001", -200));
                var quote = (Charting.QuoteSnapshot)typeof(CashPricing.HistoricalQuoteSource).GetMethod("CreateEmptyQuote", flags).Invoke(source, null);

                Assert.Equal(start, quote.Quote1.cTime);
                Assert.Equal(0, quote.Quote3.Price);
            }
            finally
            {
                foreach (ExportedHistorySeries series in grid)
                {
                    series.Dispose();
                }
            }
        }

        [Fact]
        public void TesterFillsAMarketOrderAtTheReplayedAsk()
        {
            // The tester's application, where the back-tester puts the test's instruments.
            TradeApplication app = TradeApplication.TradePanel ?? TradeApplication.Instance ?? new TradeApplication();
            if (app.Session == null)
            {
                app.Initialize();
            }
            if (app.TradeManager.DCache == null)
            {
                app.TradeManager.AddVendor("Local");
                app.TradeManager.ApplyActiveConnections(new List<VendorConnection> { new VendorConnection { Name = "Local" } });
            }
            IInstrument instrument = TesterInstrument(app.TradeManager.DCache);
            Assert.NotNull(instrument);

            // One minute bars of the bid (history type 1) and the ask (1000).
            DateTime start = new DateTime(2024, 3, 4, 10, 0, 0, DateTimeKind.Utc);
            var bids = new List<BaseInterval> { Bar(start, 1.1000), Bar(start.AddMinutes(1), 1.1010) };
            var asks = new List<BaseInterval> { Bar(start, 1.1002), Bar(start.AddMinutes(1), 1.1012) };
            var grid = new List<ChartHost>
            {
                new ExportedHistorySeries(instrument.InstrumentDescription, app.TradeManager.ActiveCache, new TimeFrameInfo(1) { Period = 1 }, bids, 0),
                new ExportedHistorySeries(instrument.InstrumentDescription, app.TradeManager.ActiveCache, new TimeFrameInfo(1000) { Period = 1 }, asks, 0)
            };

            VendorGateway gateway = (VendorGateway)VendorServices.CreateVendorInstance("TESTER", default(LorbeVik.Connection.ServerConnectionMode));
            Listener listener = new Listener();
            try
            {
                gateway.AddListener(listener);
                Assert.True(gateway.Connect(null).Succeeded);
                Assert.Contains(listener.Received, m => m is Messages2.AccountSnapshot);

                // The back-tester asks for the history, then starts the run with the account's
                // settings and its clock; trading needs the clock.
                Query query = new Query(grid, null, null);
                gateway.SendMessageToVendor(query);
                gateway.SendMessageToVendor(new ConnectMessage(LoginAccount.DefaultProperties, new EmulationClock()));
                QuotesProbe probe = query.getRootFail();
                Assert.NotNull(probe);

                // The first bar's quotes (open, high, low, close) go to the server.
                for (int i = 0; i < 4; i++)
                {
                    probe.getQuoteInBackground(probe.getQuote());
                }

                com.TalnoNor.Trading.cache.Account account = new com.TalnoNor.Trading.cache.Account(app.TradeManager.DCache) { AccountId = "tester" };
                App.Messages.OrderRequestMessage order = new App.Messages.OrderRequestMessage
                {
                    Instrument = instrument.InstrumentDescription,
                    Account = account,
                    DisplayQuantity = 10000,
                    Priority = 10031,
                    Price = 2,
                    StopPrice = 0,
                    LimitPrice = 0,
                    TimeInForce = 10008
                };
                OrderResult result = gateway.PlaceOrder(order);
                Assert.True(result.Success, result.Message);

                // Bought 2 at the first bar's ask: the trade and the open position.
                TradeMessage trade = listener.Received.OfType<TradeMessage>().Single();
                Assert.Equal(1.1002, trade.Price, 5);
                Assert.Equal(2, trade.Amount);
                PositionMessage position = listener.Received.OfType<PositionMessage>().Single();
                Assert.Equal(1.1002, position.OpenPrice.Value, 5);
                Assert.Equal(10000, position.OperationType);

                // An order of an amount that is not positive is refused.
                order.Price = 0;
                Assert.False(gateway.PlaceOrder(order).Success);
            }
            finally
            {
                gateway.Dispose();
                foreach (ExportedHistorySeries series in grid)
                {
                    series.Dispose();
                }
            }
        }
    }
}
