/*
 * Merges the close-position order histories of several DataCache2 instances into one view.
 * AllOrders walks the DataCaches of the TradingDataManager given to the constructor and joins each
 * cache's ClosePositionCache.OrderHistories into one list, which OrderHistories exposes through
 * the CacheHandlerBase override. AttachTo must be called for each DataCache2 so that its update
 * and removal events are relayed through AggregatedOrderHistoryUpdated and AggregatedOrderRemoved.
 * The overridden OnUpdateOrderHistory and OnHistoryRemoved events pass their subscriptions
 * straight to those two events.
 */
using System;
using System.Collections;
using TradeHistory;

namespace App.Caching
{
    /// <summary>
    /// Summary description for OrderHistoryMultyCache.
    /// </summary>
    public class AggregatedOrderCache : CacheHandlerBase
    {
        public AggregatedOrderCache(TradingDataManager multiDataCache)
        {
            _mdMulticache = multiDataCache;
        }
        #region [ private fields ]
        private TradingDataManager _mdMulticache = null;
        #endregion

        #region [ cache event support ]

        public event OrderHistoryEventHandler AggregatedOrderHistoryUpdated;
        public event OrderNumberEventHandler AggregatedOrderRemoved;

        public override ArrayList OrderHistories => AllOrders;

        public override event OrderHistoryEventHandler OnUpdateOrderHistory
        {
            add { AggregatedOrderHistoryUpdated += value; }
            remove { AggregatedOrderHistoryUpdated -= value; }
        }

        public override event OrderNumberEventHandler OnHistoryRemoved
        {
            add { AggregatedOrderRemoved += value; }
            remove { AggregatedOrderRemoved -= value; }
        }

        /// <summary>
        /// Relays an update from an attached cache and keeps the originating DataCache2 as sender;
        /// with no subscribers it does nothing.
        /// </summary>
        private void onUpdateOrderHistory(DataCache2 sender, com.TalnoNor.Trading.cache.OrderHistory orderHistory)
        {
            if (AggregatedOrderHistoryUpdated != null)
            {
                AggregatedOrderHistoryUpdated(sender, orderHistory);
            }

        }
        private void onRemovedOrder(DataCache2 sender, String orderNumber)
        {
            if (AggregatedOrderRemoved != null)
            {
                AggregatedOrderRemoved(sender, orderNumber);
            }
        }
        
        #endregion

        /// <summary>
        /// Each call adds one more pair of handlers, so attaching the same cache twice relays each
        /// of its events twice.
        /// </summary>
        public void AttachTo(DataCache2 dataCache)
        {
            dataCache.ClosePositionCache.OnUpdateOrderHistory += onUpdateOrderHistory;
            dataCache.ClosePositionCache.OnHistoryRemoved += onRemovedOrder;
        }
        public ArrayList AllOrders
        {
            get
            {
                // A new list is built on every read, so callers get a snapshot; entries are
                // appended in DataCaches order and are not deduplicated across caches.
                ArrayList ret = new ArrayList();
                foreach (DataCache2 item in _mdMulticache.DataCaches)
                {
                    ret.AddRange(item.ClosePositionCache.OrderHistories);
                }
                return ret;
            }
        }
    }
}
