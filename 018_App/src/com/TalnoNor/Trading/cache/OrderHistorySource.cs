using System;
using System.Collections.Generic;
using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The session's order-history records as the panels subscribe to them: each connection's history cache
    /// (DataCache2.ClosePositionCache) raises them once the connection is ready. A listener is hooked to the connections
    /// present when it is added; its wrapper is kept so that removing it takes the same one off.
    /// </summary>
    public class OrderHistorySource
    {
        private readonly Func<IEnumerable<DataCache2>> connections;
        private readonly Dictionary<OrderHistoryHandler, OrderHistoryEventHandler> wrappers = new Dictionary<OrderHistoryHandler, OrderHistoryEventHandler>();

        public OrderHistorySource(Func<IEnumerable<DataCache2>> connections)
        {
            this.connections = connections;
        }

        public void AddOrderHistoryListener(OrderHistoryHandler listener)
        {
            if (listener == null)
                return;
            OrderHistoryEventHandler wrapper;
            lock (wrappers)
            {
                if (wrappers.ContainsKey(listener))
                    return;
                wrapper = (sender, history) => listener(sender, history);
                wrappers[listener] = wrapper;
            }
            foreach (DataCache2 cache in connections() ?? new DataCache2[0])
            {
                if (cache?.ClosePositionCache != null)
                    cache.ClosePositionCache.OnUpdateOrderHistory += wrapper;
            }
        }

        public void RemoveOrderHistoryListener(OrderHistoryHandler listener)
        {
            if (listener == null)
                return;
            OrderHistoryEventHandler wrapper;
            lock (wrappers)
            {
                if (!wrappers.TryGetValue(listener, out wrapper))
                    return;
                wrappers.Remove(listener);
            }
            foreach (DataCache2 cache in connections() ?? new DataCache2[0])
            {
                if (cache?.ClosePositionCache != null)
                    cache.ClosePositionCache.OnUpdateOrderHistory -= wrapper;
            }
        }
    }
}
