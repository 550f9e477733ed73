/*
 * Holds the trade executions of one DataCache2, keyed by trade id, and reports changes through
 * three events. ProcessTrade creates or updates an execution, adjusts the cache's asset balance
 * and raises OrderUpdated. ProcessOrderMessage only updates an execution that is already known and
 * raises Refreshed. RemoveOrders drops every execution of an order and raises OrderCancelled.
 * Lookups, removals and the Items snapshot take syncRoot around the table.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Trading.Orders;
using ap;
using TradeHistory;
using System.Collections;
using System.Collections.Generic;

namespace DataSources
{
    internal class OrderCache : IDataSource
    {
        public event Core2.TradeEventHandler OrderUpdated;
        public event OrderIdEventHandler OrderCancelled;
        public event TradeIdEventHandler Refreshed;

        protected IndexedHashtable trades = IndexedHashtable.Synchronized(new IndexedHashtable());
        private DataCache2 dataCache;
        protected object syncRoot = new object();

        public OrderCache(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        public void ClearOrders()
        {
            this.trades.Clear();
        }

        protected void OnOrderChanged(TradeExecution trade)
        {
            // OrderUpdated is held back until the owning cache reports IsReady, so trades
            // processed before then change state without notice.
            if (this.OrderUpdated != null && this.dataCache.IsReady)
            {
                this.OrderUpdated(this.dataCache, trade);
            }
        }

        public void ProcessTrade(TradeMessage message)
        {
            // While Utils.IsOptimizing is set, trade messages are ignored entirely, including the
            // balance update.
            if (Utils.IsOptimizing)
            {
                return;
            }
            TradeExecution trade;
            lock (this.syncRoot)
            {
                trade = this.trades[message.TradeId] as TradeExecution;
            }
            // The balance is updated for every message, whether the trade is new or already known.
            this.dataCache.UpdateAssetBalance(message);
            if (trade == null)
            {
                trade = new TradeExecution(this.dataCache, message);
                this.trades[trade.TradeId] = trade;
                // When the table reaches 1100 entries, the first 100 by index are removed: the
                // 1100th insert trims the count back to 1000, and it then grows again.
                if (this.trades.Count >= 1100)
                {
                    lock (this.syncRoot)
                    {
                        this.trades.RemoveRange(0, 100);
                    }
                }
            }
            else
            {
                trade.ApplyTradeMessage(message);
            }
            this.OnOrderChanged(trade);
        }

        public void ProcessOrderMessage(TradeMessage message)
        {
            TradeExecution trade;
            lock (this.syncRoot)
            {
                trade = this.trades[message.TradeId] as TradeExecution;
            }
            // A message for an unknown trade id is dropped, because this path never creates an
            // execution.
            if (trade == null)
            {
                return;
            }
            trade.ApplyTradeMessage(message);
            TradeIdEventHandler handler = this.Refreshed;
            if (handler == null)
            {
                return;
            }
            handler(this.dataCache, trade.TradeId);
        }

        public void RemoveOrders(string orderId)
        {
            lock (this.syncRoot)
            {
                // Matches are gathered first and removed afterwards, so the table is not changed
                // while its values are being enumerated.
                List<TradeExecution> tradeList = new List<TradeExecution>();
                foreach (object obj in this.trades.Values)
                {
                    TradeExecution trade2 = obj as TradeExecution;
                    if (trade2 != null && trade2.OrderId == orderId)
                    {
                        tradeList.Add(trade2);
                    }
                }
                foreach (TradeExecution trade in tradeList)
                {
                    this.trades.RemoveValue(trade);
                }
                // OrderCancelled fires even when no execution matched, and its handlers run while
                // syncRoot is still held.
                OrderIdEventHandler handler = this.OrderCancelled;
                if (handler == null)
                {
                    return;
                }
                handler(this.dataCache, orderId);
            }
        }

        public ArrayList Items
        {
            get
            {
                ArrayList result;
                lock (syncRoot)
                {
                    // Returns a copy in the table's own value order, which callers may change
                    // without touching the cache.
                    result = new ArrayList(trades.Count);
                    result.AddRange(trades.Values);
                }

                return result;
            }
        }

        public void Clear()
        {
            this.trades.Clear();
        }
    }
}
