using System;
using TradeHistory;
using OrderTypes;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class Account : DataCacheBusinessObject
    {
        public Account(DataCache2 dataCache) : base(dataCache)
        {
        }
    }
}
