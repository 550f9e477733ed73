/*
 * Merges the trade caches of several DataCache2 instances into one data source. SubscribeToCache
 * hooks this object to one cache's TradeCache and must be called once for each cache whose events
 * should flow through. Calling it twice for the same cache delivers each event twice. The three
 * handlers re-raise OrderUpdated, OrderCancelled and Refreshed unchanged, keeping the original
 * cache as sender so listeners can tell caches apart. Items is rebuilt on every read from all
 * caches the TradingDataManager lists, whether or not they were subscribed.
 */
using Trading.Orders;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using System;
using TradeHistory;

namespace DataSources
{
    internal class MultiOrderCache : IDataSource
    {
        public event Core2.TradeEventHandler OrderUpdated;

        public event OrderIdEventHandler OrderCancelled;

        public event TradeIdEventHandler Refreshed;

        private TradeHistory.TradingDataManager multiDataCache;

        public MultiOrderCache(TradeHistory.TradingDataManager multiDataCache)
        {
            this.multiDataCache = multiDataCache;
        }

        public void SubscribeToCache(DataCache2 dataCache)
        {
            dataCache.TradeCache.OrderUpdated += new Core2.TradeEventHandler(this.OnOrderUpdated);
            dataCache.TradeCache.OrderCancelled += new OrderIdEventHandler(this.OnOrderCancelled);
            dataCache.TradeCache.Refreshed += new TradeIdEventHandler(this.OnRefreshed);
        }

        private void OnOrderUpdated(DataCache2 sender, TradeExecution trade)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot leave a null to invoke.
            Core2.TradeEventHandler obj = this.OrderUpdated;
            if (obj == null)
            {
                return;
            }
            obj(sender, trade);
        }

        private void OnOrderCancelled(DataCache2 sender, string orderId)
        {
            OrderIdEventHandler obj = this.OrderCancelled;
            if (obj == null)
            {
                return;
            }
            obj(sender, orderId);
        }

        private void OnRefreshed(DataCache2 sender, string tradeId)
        {
            TradeIdEventHandler obj = this.Refreshed;
            if (obj == null)
            {
                return;
            }
            obj(sender, tradeId);
        }

        public ArrayList Items
        {
            get
            {
                ArrayList result = new ArrayList();
                foreach (DataCache2 DataCache in this.multiDataCache.DataCaches)
                {
                    result.AddRange(DataCache.TradeCache.Items);
                }
                // Each read returns a new list ordered across all caches by ExecutionTimeComparer,
                // not grouped cache by cache.
                result.Sort(new ExecutionTimeComparer());
                return result;
            }
        }
    }
}
