/*
 * Keeps recent order histories for one data cache, raising Connected when a history arrives and
 * Disconnected when an order is removed. OnOrderHistoryMessage converts each incoming message,
 * stores it by Id in a capped table and then notifies subscribers; on the tester route it notifies
 * without storing. Subscriptions returns a new list of the stored histories, and
 * RemoveByOrderNumber drops each history for an order before announcing the removal.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using hv;
using System;
using System.Collections;
using System.Collections.Generic;
using LorbeVik.Cache.Routes;
using ap;

namespace ConnectionEvents
{

    public class OrderHistoryCache : IConnectionEvents
    {
        private readonly DataCache2 dataCache;
        public event OrderHistoryHandler Connected;
        public event OrderNumberHandler Disconnected;
        private IndexedHashtable orderHistories = IndexedHashtable.Synchronized(new IndexedHashtable());

        public OrderHistoryCache(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
        }

        public ArrayList Subscriptions
        {
            get
            {
                ArrayList arr = new ArrayList();
                arr.AddRange(orderHistories.Values);
                return arr;
            }
        }

        private void OnOrderHistoryUpdated(OrderHistory orderHistory)
        {
            // Notification is held back while dataCache.axmk is false, even for histories that
            // were stored.
            if (Connected != null && dataCache.axmk)
            {
                Connected(dataCache, orderHistory);
            }
        }

        /// <summary>
        /// Empties the table without raising Disconnected; ClearOrders does the same.
        /// </summary>
        public void ResetOrders()
        {
            orderHistories.Clear();
        }

        public void ClearOrders()
        {
            orderHistories.Clear();
        }
        public void RemoveByOrderNumber(string orderId)
        {
            // Ids are gathered in a first pass and removed in a second, so the table is not
            // changed while it is being enumerated.
            List<string> idsToRemove = new List<string>();
            foreach (var item in orderHistories)
            {
                if (item is OrderHistory orderHistory)
                {
                    if (orderHistory.OrderNumber == orderId)
                    {
                        idsToRemove.Add(orderHistory.Id);
                    }
                }
            }
            foreach (var item in idsToRemove)
            {
                orderHistories.Remove(item);
            }
            // Raised even when no stored history matched orderId.
            Disconnected?.Invoke(dataCache, orderId);
        }

        public void OnOrderHistoryMessage(OrderHistoryMessage orderHistoryMessage)
        {
            try
            {
                if (orderHistoryMessage == null)
                {
                    return;
                }
                OrderHistory orderHistory = OrderHistory.FromMessage(orderHistoryMessage, dataCache);
                if (dataCache.axll == RouteNames.TESTER.ToString())
                {
                    OnOrderHistoryUpdated(orderHistory);
                    return;
                }
                orderHistories[orderHistory.Id] = orderHistory;
                // Once storing an entry brings the count to 1100, the first 100 entries by index
                // are removed, so the table drops back to 1000.
                if (orderHistories.Count >= 1100)
                {
                    orderHistories.RemoveRange(0, 100);
                }
                OnOrderHistoryUpdated(orderHistory);
            }
            catch (Exception e)
            {
                // Exceptions go to Utils.abmf and are not rethrown, so one failing message never
                // reaches the caller.
                Utils.abmf(e);
            }
        }
    }
}
