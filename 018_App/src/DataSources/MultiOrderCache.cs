using Trading.Orders;
using hv;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using System;

namespace DataSources
{
    /// <summary>
    /// Merges the order caches of every connection into one event stream and one sorted list.
    /// </summary>
    internal class MultiOrderCache : IDataSource
    {
        public event bcc OrderUpdated;

        public event bcd OrderCancelled;

        public event bce Refreshed;

        private MultiDataCache multiDataCache;

        public MultiOrderCache(MultiDataCache multiDataCache)
        {
            this.multiDataCache = multiDataCache;
        }

        /// <summary>
        /// Call once per data cache; calling again adds duplicate handlers and doubles every event.
        /// </summary>
        public void SubscribeToCache(DataCache2 dataCache)
        {
            dataCache.axlw.StatusChanged += new bcc(this.OnOrderUpdated);
            // The source's DataChanged event is forwarded as an order cancellation.
            dataCache.axlw.DataChanged += new bcd(this.OnOrderCancelled);
            dataCache.axlw.Refreshed += new bce(this.OnRefreshed);
        }

        private void OnOrderUpdated(DataCache2 sender, TradeExecution trade)
        {
            // The handler is copied to a local so a concurrent unsubscribe cannot null it between
            // check and call.
            bcc obj = this.OrderUpdated;
            if (obj == null)
            {
                return;
            }
            obj(sender, trade);
        }

        private void OnOrderCancelled(DataCache2 sender, string orderId)
        {
            bcd obj = this.OrderCancelled;
            if (obj == null)
            {
                return;
            }
            obj(sender, orderId);
        }

        private void OnRefreshed(DataCache2 sender, string tradeId)
        {
            bce obj = this.Refreshed;
            if (obj == null)
            {
                return;
            }
            obj(sender, tradeId);
        }

        /// <summary>
        /// Builds a fresh merged list on every access, sorted across all connections.
        /// </summary>
        public ArrayList AllOrders
        {
            get
            {
                ArrayList result = new ArrayList();
                foreach (DataCache2 DataCache in this.multiDataCache.axoe)
                {
                    result.AddRange(DataCache.axlw.Items);
                }
                result.Sort(new bdl());
                return result;
            }
        }
    }
}
