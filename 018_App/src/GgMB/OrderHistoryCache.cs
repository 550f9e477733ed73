/*
 * Keeps recent OrderHistory objects, built from incoming messages, in a synchronized table keyed
 * by Id, and raises events when one arrives or when an order's histories are removed. KAMB is the
 * entry point for messages, JwMB removes entries by order number, and aroy and zQIB both empty the
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Routes;
using cv;
using am;

namespace GgMB
{
    public class OrderHistoryCache : KQMB
    {
        private readonly baz cache;
        private readonly IndexedHashtable orderHistories = IndexedHashtable.Synchronized(new IndexedHashtable());

        public OrderHistoryCache(baz dataCache)
        {
            cache = dataCache;
        }
        
        public ArrayList HwMB
        {
            get
            {
                ArrayList list = new ArrayList();
                list.AddRange(orderHistories.Values);
                return list;
            }
        }

        private void RaiseOrderHistoryReceived(OrderHistory orderHistory)
        {
            // Listeners hear nothing while cache.axob is false, although KAMB still stores the
            // history.
            if (IgMB != null && cache.axob)
            {
                IgMB.Invoke(cache, orderHistory);
            }
        }

        public void aroy()
        {
            orderHistories.Clear();
        }

        public void zQIB()
        {
            orderHistories.Clear();
        }

        public void JwMB(string orderId)
        {
            var removeOrders = new List<string>();
            // Ids are collected first and removed in a second loop, so the table is not changed
            // while it is being enumerated.
            foreach (var order in orderHistories)
            {
                if (order is OrderHistory orderHistory && orderHistory.OrderNumber == orderId)
                {
                    removeOrders.Add(orderHistory.Id);
                }
            }

            foreach (var id in removeOrders)
            {
                orderHistories.Remove(id);
            }
            
            // This event is raised even when no history matched, and without the axob check used
            // for received histories.
            JQMB?.Invoke(cache, orderId);
        }

        public void KAMB(chl orderHistoryMessage)
        {
            try
            {
                if (orderHistoryMessage == null)
                {
                    return;
                }

                var orderHistory = OrderHistory.FromMessage(orderHistoryMessage, cache);

                // For the TESTER route the history goes to listeners but is never stored.
                if (cache.axne == RouteNames.TESTER.ToString())
                {
                    RaiseOrderHistoryReceived(orderHistory);
                    return;
                }

                orderHistories[orderHistory.Id] = orderHistory;

                // Caps growth: storing the 1100th entry drops the first 100 by index, leaving
                // 1000. A repeated Id overwrites in place and does not raise the count.
                if (orderHistories.Count >= 1100)
                {
                    orderHistories.RemoveRange(0, 100);
                }

                RaiseOrderHistoryReceived(orderHistory);
            }
            catch (Exception e)
            {
                Utils.abbv(e);
            }
        }

        public event bbg IgMB;
        public event bbh JQMB;
    }
}
