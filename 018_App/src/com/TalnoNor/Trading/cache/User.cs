using System;
using TradeHistory;
using OrderTypes;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class User : DataCacheBusinessObject
    {
    }
}
