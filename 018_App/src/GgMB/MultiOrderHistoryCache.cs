/*
 * Combines the order history caches of several baz instances behind one KQMB: arpa attaches to one
 * cache's events and re-raises them with the original sender, while HwMB gathers the stored
 * histories of every cache in multiCache.axqd.
 */
using System.Collections;
using com.TalnoNor.Trading.cache;
using am;

namespace GgMB
{
    public class MultiOrderHistoryCache : KQMB
    {
        private readonly bcl multiCache;

        public MultiOrderHistoryCache(bcl multiDataCache)
        {
            multiCache = multiDataCache;
        }

        private void OnOrderHistoryReceived(baz sender, OrderHistory orderHistory)
        {
            IgMB?.Invoke(sender, orderHistory);
        }

        private void OnOrderRemoved(baz sender, string orderNumber)
        {
            JQMB?.Invoke(sender, orderNumber);
        }
        
        public void arpa(baz dataCache)
        {
            dataCache.axnq.IgMB += new bbg(OnOrderHistoryReceived);
            dataCache.axnq.JQMB += new bbh(OnOrderRemoved);
        }

        public ArrayList HwMB
        {
            get
            {
                ArrayList list = new ArrayList();

                // A new list is built on every read, in axqd order; caches that were never passed
                // to arpa still contribute here.
                foreach (baz dataCache in multiCache.axqd)
                {
                    list.AddRange(dataCache.axnq.HwMB);
                }

                return list;
            }
        }

        public event bbg IgMB;
        public event bbh JQMB;
    }
}
