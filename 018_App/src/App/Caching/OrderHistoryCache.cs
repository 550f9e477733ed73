/*
 * Holds the order histories of one DataCache2, keyed by history Id, and raises events when they
 * change. OnOrderHistoryMessage turns each incoming OrderDetailsMessage2 into an OrderHistory,
 * stores it except on the tester route, and trims the store once it grows large. It then reports
 * the entry through OrderHistoryUpdated, which fires only while the owning cache is ready.
 * RemoveOrdersByNumber drops every history of one order number and raises OrderRemoved, while
 * Orders and OrderHistories return copies of the stored values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using TradeHistory;
using App.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Models;

namespace App.Caching
{
    /// <summary>
    /// Class that stores user OrderHistory.
    /// </summary>
    public class OrderHistoryCache : CacheHandlerBase
    {
        public OrderHistoryCache(DataCache2 dataCache)
        {
            _mdcache = dataCache;
        }
        #region [ private fields ]
        private DataCache2 _mdcache = null;
        private IndexedHashtable _orderHistoriesCache =
            IndexedHashtable.Synchronized(new IndexedHashtable());
        #endregion
        public ArrayList Orders
        {
            get
            {
                // Copies the values into a fresh list so callers can iterate without touching the
                // shared table.
                ArrayList ret = new ArrayList();
                ret.AddRange(_orderHistoriesCache.Values);
                return ret;
            }
        }
        #region [ cache event support ]
        public event OrderHistoryEventHandler OrderHistoryUpdated;
        public event OrderNumberEventHandler OrderRemoved;

        public override ArrayList OrderHistories => Orders;

        public override event OrderHistoryEventHandler OnUpdateOrderHistory
        {
            add { OrderHistoryUpdated += value; }
            remove { OrderHistoryUpdated -= value; }
        }

        public override event OrderNumberEventHandler OnHistoryRemoved
        {
            add { OrderRemoved += value; }
            remove { OrderRemoved -= value; }
        }
        /// <summary>
        /// Updates are dropped, not queued, while the DataCache2 is not ready or nobody listens.
        /// </summary>
        private void onUpdateOrderHistory(OrderHistory orderHistory)
        {
            if (OrderHistoryUpdated != null && _mdcache.IsReady)
                OrderHistoryUpdated(_mdcache, orderHistory);
        }
        #endregion
        public void ClearOrders()
        {
            _orderHistoriesCache.Clear();
        }
        #region [ public methods ]
        public void ResetOrders()
        {
            _orderHistoriesCache.Clear();
        }
        public void RemoveOrdersByNumber(string orderId)
        {
            // Ids are gathered first and removed in a second pass so the table is not modified
            // while it is being enumerated; an order with several histories loses all of them.
            List<string> remHistIds = new List<string>();
            OrderHistory hist;

            // find histories
            foreach (object obj in _orderHistoriesCache)
            {
                hist = obj as OrderHistory;
                if (hist != null && hist.OrderNumber == orderId)
                {
                    remHistIds.Add(hist.Id);
                }
            }
            //remove histories
            foreach (string histId in remHistIds)
                _orderHistoriesCache.Remove(histId);
            // Raised even when no history matched the number.
            OrderRemoved?.Invoke(_mdcache, orderId);
        }

        public void OnOrderHistoryMessage(OrderDetailsMessage2 orderHistoryMessage)
        {
            try
            {
                if (orderHistoryMessage == null)
                    return;

                OrderHistory currentEntry = OrderHistory.FromMessage(orderHistoryMessage, _mdcache);
                // On the tester route the entry is reported but never stored, so Orders stays
                // unchanged.
                if (_mdcache.RouteName == LorbeVik.Cache.Routes.RouteNames.TESTER.ToString())
                {
                    onUpdateOrderHistory(currentEntry);
                    return;
                }
                _orderHistoriesCache[currentEntry.Id] = currentEntry;

                // Caps the store: the insert that brings the count to 1100 removes the entries at
                // positions 0 to 99, leaving 1000.
                if (_orderHistoriesCache.Count >= 1100)
                    _orderHistoriesCache.RemoveRange(0, 100);

                onUpdateOrderHistory(currentEntry);
            }
            catch (Exception e)
            {
                // Any failure, in FromMessage or in a subscriber's handler, is handed to
                // Utils.ShowException and not rethrown.
                Utils.ShowException(e);
            }
        }

        #endregion
    }
}
