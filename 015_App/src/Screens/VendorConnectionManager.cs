using System.Collections.Generic;
using TradeHistory;

namespace Screens
{
    /// <summary>The session's trade connections (one entry per data cache of the trading data manager), in its order.</summary>
    public class VendorConnectionManager
    {
        public List<VendorConnectionEntry> Connections { get; }

        public VendorConnectionManager(TradingDataManager manager)
        {
            List<DataCache2> caches = manager?.DataCaches ?? new List<DataCache2>();
            Connections = new List<VendorConnectionEntry>();
            foreach (DataCache2 cache in caches)
            {
                Connections.Add(new VendorConnectionEntry(cache, caches.Count));
            }
        }
    }
}
