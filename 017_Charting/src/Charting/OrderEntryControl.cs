using System;
using System.Collections;
using System.Linq;
using com.TalnoNor.Trading.cache;
using OrderTypes;
using TradeHistory;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// The source of the trading lines of one chart (VisualTradingChartTool.OrderEntry): the open
    /// orders, open positions and fills of the chart's instrument in the chart's account, read from
    /// the account's data cache (TradeHistory.DataCache2: OpenOrdersCache, TradeCache). Ready once
    /// both an instrument and an account are set.
    /// </summary>
    public class OrderEntryControl : IDisposable
    {
        private readonly VisualTradingChartTool owner;

        public OrderEntryControl(Charting.AppContext app, VisualTradingChartTool owner)
        {
            this.owner = owner;
        }

        /// <summary>The back tester attaches its context after creating the source: nothing to keep.</summary>
        public virtual void AttachContext(Charting.AppContext app)
        {
        }

        /// <summary>Whether a fill / an order or position belongs on this chart (all do here; a subclass narrows it, e.g. to one account).</summary>
        public virtual bool FilterTrade(Trading.Orders.TradeExecution trade) { return true; }
        public virtual bool FilterTrade(OrderTypes.PositionBase orderOrPosition) { return true; }

        public IInstrument Instrument { get; set; }

        /// <summary>The chart's account; its data cache's order book is followed from then on.</summary>
        public Account Account
        {
            get { return account; }
            set
            {
                account = value;
                Follow(value?.DataCache?.OpenOrdersCache);
            }
        }

        private Account account;
        private IOrderBook followed;

        /// <summary>
        /// The book's changes reach the chart's lines on the chart's thread: a working order of the
        /// chart that opens or changes gets or updates its line (AddOrderPosition), an order that
        /// leaves the book loses it (RemoveOrder); positions likewise (below).
        /// </summary>
        private void Follow(IOrderBook book)
        {
            if (followed == book)
                return;
            if (followed != null)
            {
                followed.OrderOpened -= OnOrderChanged;
                followed.OrderChanged -= OnOrderChanged;
                followed.OrderRemoved -= OnOrderRemoved;
                followed.PositionOpened -= OnPositionChanged;
                followed.PositionUpdated -= OnPositionChanged;
                followed.PositionClosed -= OnPositionClosed;
                followed.PositionStopChanged -= OnStopLossChanged;
                followed.PositionLimitChanged -= OnTakeProfitChanged;
                followed.RemoveStopLossRemovedHandler(OnStopLossRemoved);
                followed.RemoveTakeProfitRemovedHandler(OnTakeProfitRemoved);
            }
            followed = book;
            if (followed != null)
            {
                followed.OrderOpened += OnOrderChanged;
                followed.OrderChanged += OnOrderChanged;
                followed.OrderRemoved += OnOrderRemoved;
                followed.PositionOpened += OnPositionChanged;
                followed.PositionUpdated += OnPositionChanged;
                followed.PositionClosed += OnPositionClosed;
                followed.PositionStopChanged += OnStopLossChanged;
                followed.PositionLimitChanged += OnTakeProfitChanged;
                followed.AddStopLossRemovedHandler(OnStopLossRemoved);
                followed.AddTakeProfitRemovedHandler(OnTakeProfitRemoved);
            }
        }

        /// <summary>
        /// A position of the chart that opens or changes gets or updates its line and its SL/TP
        /// lines; a closed position loses its line.
        /// </summary>
        private void OnPositionChanged(DataCache2 cache, Position2 position)
        {
            OnChartThread(() =>
            {
                if (!GetPositions().Contains(position))
                    return;
                owner.AddOrderPosition(position);
                owner.AddSLOrder(position);
                owner.AddTPOrder(position);
            });
        }

        /// <summary>A position of the chart whose stop-loss order is set or replaced gets its SL line at that order.</summary>
        private void OnStopLossChanged(DataCache2 cache, Position2 position)
        {
            OnChartThread(() =>
            {
                if (GetPositions().Contains(position))
                    owner.AddSLOrder(position);
            });
        }

        /// <summary>A position of the chart whose take-profit order is set or replaced gets its TP line at that order.</summary>
        private void OnTakeProfitChanged(DataCache2 cache, Position2 position)
        {
            OnChartThread(() =>
            {
                if (GetPositions().Contains(position))
                    owner.AddTPOrder(position);
            });
        }

        /// <summary>A position's stop-loss / take-profit order that is removed, or whose position closes, loses its line.</summary>
        private void OnStopLossRemoved(DataCache2 cache, Position2 position)
        {
            OnChartThread(() => owner.RemoveSLOrder(position));
        }

        private void OnTakeProfitRemoved(DataCache2 cache, Position2 position)
        {
            OnChartThread(() => owner.RemoveTPOrder(position));
        }

        private void OnPositionClosed(DataCache2 cache, Position2 position)
        {
            OnChartThread(() => owner.RemovePosition(position));
        }

        private void OnOrderChanged(DataCache2 cache, ProtectiveOrder order)
        {
            OnChartThread(() =>
            {
                if (GetOrders().Contains(order))
                    owner.AddOrderPosition(order);
            });
        }

        private void OnOrderRemoved(DataCache2 cache, ProtectiveOrder order)
        {
            OnChartThread(() => owner.RemoveOrder(order));
        }

        internal void OnChartThread(Action action)
        {
            var chart = owner?.Chart;
            if (chart == null || chart.IsDisposed || !chart.IsHandleCreated)
                return;
            chart.BeginInvoke((Action)(() =>
            {
                action();
                chart.RenderTimer.Invalidated = true;
            }));
        }

        public virtual bool IsReady => Instrument != null && Account != null && Account.DataCache != null;

        /// <summary>Nothing to set up: the lists are read from the cache on each call.</summary>
        public void ApplyDefaultSettings(Charting.AppContext app)
        {
        }

        private DataCache2 Cache => Account?.DataCache;

        /// <summary>The working orders of the instrument in the account (SL/TP orders of positions left out: the position lines draw them).</summary>
        public virtual ArrayList GetOrders()
        {
            var book = Cache?.OpenOrdersCache;
            if (!IsReady || book == null) return new ArrayList();
            var orders = book.GetOrdersFor(Instrument, Account, null, false);
            return orders == null ? new ArrayList() : new ArrayList(orders.Where(o => o != null && !book.IsSlOrTpOrder(o) && FilterTrade(o)).ToList());
        }

        /// <summary>The open positions of the instrument in the account.</summary>
        public virtual ArrayList GetPositions()
        {
            var book = Cache?.OpenOrdersCache;
            if (!IsReady || book == null) return new ArrayList();
            var positions = book.GetPositions(Instrument, Account);
            return positions == null ? new ArrayList() : new ArrayList(positions);
        }

        /// <summary>The fills (Trading.Orders.TradeExecution) of the instrument in the account, oldest first.</summary>
        public virtual ArrayList GetTrades()
        {
            if (!IsReady) return new ArrayList();
            var feed = Cache?.TradeCache;
            if (feed == null) return new ArrayList();
            var key = Instrument.InstrumentDescription;
            return new ArrayList(feed.Items.Cast<Trading.Orders.TradeExecution>().Where(t => t != null
                && t.AccountId == Account.AccountId
                && (ReferenceEquals(t.Instrument, Instrument) || (t.Instrument != null && Equals(t.Instrument.InstrumentDescription, key)))
                && FilterTrade(t)).ToList());
        }

        public virtual void Dispose()
        {
            Instrument = null;
            Account = null;
        }
    }

    /// <summary>Whether a fill completed its order (Full) or left part of it working (Partial).</summary>
    public enum TradeStatus
    {
        Partial = 0,
        Full = 1,
    }

    /// <summary>The names the chart's trade markers read on a fill (Trading.Orders.TradeExecution).</summary>
    public static class TradeExecutionNames
    {
        extension(TradeExecution t)
        {
            public string TradeId => t.Id;
            public OrderSide Side => t.Operation == OrderNames.SideSell ? OrderSide.Sell : OrderSide.Buy;
            /// <summary>
            /// Full when the fill's order is no longer working (its last fill), else Partial.
            /// </summary>
            public TradeStatus Status
            {
                get
                {
                    var book = t.DataCache?.OpenOrdersCache;
                    return book != null && !string.IsNullOrEmpty(t.OrderId) && book.FindOrder(t.OrderId) != null ? TradeStatus.Partial : TradeStatus.Full;
                }
            }
            public bool IsValid => t.Price > 0 && t.Amount > 0;
        }
    }
}
