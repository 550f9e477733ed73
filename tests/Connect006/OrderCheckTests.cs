using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CashPricing;
using Charting;
using com.TalnoNor.Trading.message;
using Connectivity;
using Connections;
using Xunit;
using PriceSide = Builder.OrderTriggerMode;

namespace Tests.Connect006
{
    /// <summary>
    /// The back-tester's fill checks, through the dispatcher that picks the check by the order's
    /// type (10031 market, 10030 limit, 10073 stop, 10033 stop-limit). Buy orders (kind 10000)
    /// read the ask in bid/ask mode and the last trade in trades mode.
    /// </summary>
    public class OrderCheckTests
    {
        /// <summary>
        /// The order book the checks report to: it records the messages sent.
        /// </summary>
        private class OrderBook : IOrderStore
        {
            public readonly List<int> Sent = new List<int>();

            public ConcurrentDictionary<string, Order> Orders { get; } = new ConcurrentDictionary<string, Order>();

            public Order GetPosition(string id) => null;

            public string GetFreeOrderID() => "1";

            public string CancelOrder(string orderId, QuoteSnapshot quoteHolder, OrderResult parameter = null)
            {
                Sent.Add(-1);
                return null;
            }

            public bool SendSystemMessage(int code, Order argument, QuoteSnapshot quoteHolder)
            {
                Sent.Add(code);
                return true;
            }
        }

        /// <summary>
        /// The account the executor fills into: a book that keeps the positions, with no margin call.
        /// </summary>
        private class Portfolio : OrderBook, IPortfolio
        {
            public bool IsUnderMarginCall => false;

            public bool MultiAsset => false;

            public List<Order> Positions { get; } = new List<Order>();

            public bool PauseUpdateBalance { get; set; }

            public App.IxmevoHistory.LoginAccount ActiveUser { get; } = new App.IxmevoHistory.LoginAccount("tester", (App.IxmevoHistory.SimulatedTradeServer)Activator.CreateInstance(typeof(App.IxmevoHistory.SimulatedTradeServer), true));

            public double RecalcBalance(bool isLong, double price, double lastPrice, Trading.Orders.IInstrument instrument, PositionFlags recalcMode, double volume, double crossPrice, double swaps) => 0;

            public string ClosePosition(Order closingOrder, double closingLots, QuoteSnapshot quoteHolder, OrderResult parameter = null) => null;
        }

        private readonly OrderBook book = new OrderBook();

        private OrderCheckResult Check(Order order, double bid, double ask, double? trade = null, double tradeSize = 0, PriceSide side = PriceSide.BidAsk)
        {
            Quote3Message last = trade.HasValue ? new Quote3Message { Price = trade.Value, Size = tradeSize } : null;
            QuoteSnapshot quote = new QuoteSnapshot(new Quote1Message { Bid = bid, Ask = ask }, last);
            return new OrderCheckDispatcher(book).Evaluate(new OrderCheckParams { Order = order, MarketQuote = quote, Side = side });
        }

        private static Order Buy(int type, double quantity, double price = 0, double limit = 0)
        {
            return new Order { Kind = 10000, SourceId = type, Quantity = quantity, Price = price, FilledQuantity = limit, Currency = "7" };
        }

        [Fact]
        public void MarketOrderFillsInFullAtTheQuote()
        {
            OrderCheckResult result = Check(Buy(10031, 3), 1.1000, 1.1002);
            Assert.True(result.IsOpenPosition);
            Assert.Equal(3, result.FillAmount);
            Assert.Equal(LinkState.Disconnected, result.UseLastTradePrice);

            // Priced from the last trade, a market order waits for one.
            Assert.Null(Check(Buy(10031, 3), 1.1000, 1.1002, side: PriceSide.Trades));
            Assert.Equal(LinkState.Connected, Check(Buy(10031, 3), 1.1000, 1.1002, 1.1001, 5, PriceSide.Trades).UseLastTradePrice);
        }

        /// <summary>
        /// A check that leaves the amount unset (NaN) fills the whole order, which then leaves the book.
        /// </summary>
        [Fact]
        public void OrderFilledInFullByAnUnsetAmountLeavesTheBook()
        {
            Portfolio portfolio = new Portfolio();
            Order order = Buy(10031, 3);
            portfolio.Orders[order.Currency] = order;
            QuoteSnapshot quote = new QuoteSnapshot(new Quote1Message { Bid = 1.1000, Ask = 1.1002, quoteAdditionalInfo = new QuoteAdditionalInfo() }, null);
            new Emulation.OrderExecutor(portfolio).ApplyPosition(new Emulation.ExecutionParams { TargetOrder = order, MarketQuote = quote, CheckResult = new OrderCheckResult(true, double.NaN, LinkState.Disconnected) });
            Assert.Equal(3, portfolio.Positions.Single().Quantity);
            Assert.Empty(portfolio.Orders);
        }

        [Fact]
        public void LimitOrderFillsWhenThePriceCrossesItsLimit()
        {
            Assert.False(Check(Buy(10030, 2, limit: 1.1000), 1.1008, 1.1010).IsOpenPosition);
            Assert.True(Check(Buy(10030, 2, limit: 1.1000), 1.0993, 1.0995).IsOpenPosition);

            // On trades a limit fills no more than the trade's size; the rest stays pending and
            // the order is reported with it.
            Order order = Buy(10030, 5, limit: 1.1000);
            Assert.Null(Check(order, 1.1008, 1.1010, 1.1009, 10, PriceSide.Trades));
            OrderCheckResult result = Check(order, 1.0999, 1.1001, 1.1000, 2, PriceSide.Trades);
            Assert.True(result.IsOpenPosition);
            Assert.Equal(2, result.FillAmount);
            Assert.Equal(3, order.Quantity);
            Assert.Equal(new[] { 27 }, book.Sent);
        }

        [Fact]
        public void StopTriggersAtItsPrice()
        {
            Assert.False(Check(Buy(10073, 1, price: 1.1050), 1.1038, 1.1040).IsOpenPosition);
            Assert.True(Check(Buy(10073, 1, price: 1.1050), 1.1048, 1.1050).IsOpenPosition);

            // A stop-limit turns into a limit order once triggered; it fills on the same quote
            // only when the limit is reached too, else the changed order is reported.
            Order stopLimit = Buy(10033, 1, price: 1.1050, limit: 1.1052);
            Assert.False(Check(stopLimit, 1.1038, 1.1040).IsOpenPosition);
            Assert.Equal(10033, stopLimit.SourceId);
            Assert.False(Check(stopLimit, 1.1058, 1.1060).IsOpenPosition);
            Assert.Equal(10030, stopLimit.SourceId);
            Assert.Equal(new[] { 27 }, book.Sent);
            Assert.True(Check(Buy(10033, 1, price: 1.1050, limit: 1.1052), 1.1049, 1.1051).IsOpenPosition);
        }
    }
}
