/*
 * Merges order-history events and subscriptions from several data caches into one source. Attach
 * hooks a DataCache2's axlx events, so each order history or removed order number they raise is
 * re-raised here through Connected or Disconnected with the original sender. Subscriptions instead
 * reads the caches listed in multiDataCache.axoe each time it is called, whether or not they were
 * attached.
 */
using com.TalnoNor.Trading.cache;
using hv;
using System.Collections;

namespace ConnectionEvents
{
    public class MultiOrderHistoryCache : IConnectionEvents
    {
        private readonly MultiDataCache multiDataCache;
        public event OrderHistoryHandler Connected;
        public event OrderNumberHandler Disconnected;

        public MultiOrderHistoryCache(MultiDataCache multiDataCache)
        {
            this.multiDataCache = multiDataCache;
        }
        private void OnOrderHistoryReceived(DataCache2 sender, OrderHistory orderHistory)
        {
            Connected?.Invoke(sender, orderHistory);
        }

        private void OnOrderRemoved(DataCache2 sender, string orderNumber)
        {
            Disconnected?.Invoke(sender, orderNumber);
        }
        /// <summary>
        /// Each call adds another handler, so attaching the same cache twice delivers its events
        /// twice.
        /// </summary>
        public void Attach(DataCache2 dataCache)
        {
            dataCache.axlx.Connected += OnOrderHistoryReceived;
            dataCache.axlx.Disconnected += OnOrderRemoved;
        }
      
        public ArrayList Subscriptions
        {
            get
            {
                ArrayList arr = new ArrayList();
                foreach (DataCache2 dataCache in multiDataCache.axoe)
                {
                    arr.AddRange(dataCache.axlx.Subscriptions);
                }
                return arr;
            }
        }
    }
}
