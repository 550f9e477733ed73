using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using TradeHistory;
using Trading.Orders;

namespace Trading.Events
{
    /// <summary>
    /// The trade cache of a connection: the fills the server reports (trade messages, code 50) by
    /// trade id. Made over the multi-connection manager instead, it holds no trades of its own and
    /// passes on the new trades of every connection it is attached to.
    /// </summary>
    public class PriceFeedSource : IPriceFeedSource
    {
        private readonly DataCache2 dataCache;
        private readonly TradingDataManager manager;
        private readonly ConcurrentDictionary<string, TradeExecution> trades = new ConcurrentDictionary<string, TradeExecution>();

        public event Action<DataCache2, TradeExecution> TradeAdded;

        /// <summary>The fills of an order were dropped (its history was removed): the order's id.</summary>
        public event Action<DataCache2, string> TradeRemoved;

        /// <summary>A fill came again under a trade id already held and replaced it: the trade's id.</summary>
        public event Action<DataCache2, string> TradeUpdated;

        public PriceFeedSource(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        public PriceFeedSource(TradingDataManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// The fills of this connection, oldest first.
        /// </summary>
        public List<TradeExecution> Trades => trades.Values.OrderBy(t => t.Time).ToList();

        /// <summary>
        /// A fill is kept under its trade id; a repeated id replaces the earlier fill (told as
        /// TradeAdded, then TradeUpdated).
        /// </summary>
        public void AddTrade(TradeMessage message)
        {
            if (message == null || message.TradeId == null)
                return;
            TradeExecution trade = new TradeExecution(dataCache, message);
            bool known = trades.ContainsKey(message.TradeId);
            trades[message.TradeId] = trade;
            TradeAdded?.Invoke(dataCache, trade);
            if (known)
                TradeUpdated?.Invoke(dataCache, message.TradeId);
        }

        /// <summary>
        /// Drops the fills of an order whose history is removed.
        /// </summary>
        public void RemoveTradesByOrder(string orderId)
        {
            foreach (TradeExecution trade in trades.Values.Where(t => t.OrderId == orderId).ToList())
            {
                trades.TryRemove(trade.TradeId, out _);
            }
            TradeRemoved?.Invoke(dataCache, orderId);
        }

        /// <summary>
        /// Relays the new fills of a connection through this (multi-connection) cache.
        /// </summary>
        public void AttachTo(DataCache2 connectionCache)
        {
            if (connectionCache.TradeCache is PriceFeedSource source && source != this)
            {
                source.TradeAdded += (dc, trade) => TradeAdded?.Invoke(dc, trade);
                source.TradeRemoved += (dc, orderId) => TradeRemoved?.Invoke(dc, orderId);
                source.TradeUpdated += (dc, tradeId) => TradeUpdated?.Invoke(dc, tradeId);
            }
        }

        /// <summary>
        /// The last market trade of the instrument, as the connection's quote cache holds it.
        /// </summary>
        public Quote3Message GetLastTrade(InstrumentDescription instrument)
        {
            DataCache2 cache = dataCache ?? manager?.DCache;
            return cache?.QuoteController?.GetLastTrade(instrument);
        }

        /// <summary>
        /// Forgets the fills (a new session of the same connection).
        /// </summary>
        public void Reset()
        {
            trades.Clear();
        }

        public void Clear()
        {
            trades.Clear();
        }

        /// <summary>The fills of this connection, oldest first, as the filled-orders panel loads them (= Trades).</summary>
        public System.Collections.ArrayList GetLastTrades() => new System.Collections.ArrayList(Trades);

        // The filled-orders panel's subscription names of TradeRemoved and TradeUpdated.
        public void AddTradeRemovedHandler(Action<DataCache2, string> handler) { TradeRemoved += handler; }

        public void RemoveTradeRemovedHandler(Action<DataCache2, string> handler) { TradeRemoved -= handler; }

        public void AddTradeUpdatedHandler(Action<DataCache2, string> handler) { TradeUpdated += handler; }

        public void RemoveTradeUpdatedHandler(Action<DataCache2, string> handler) { TradeUpdated -= handler; }
    }
}
