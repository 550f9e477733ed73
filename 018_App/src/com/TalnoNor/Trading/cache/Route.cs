using System;
using TradeHistory;
using OrderTypes;

namespace com.TalnoNor.Trading.cache
{
    public class Route : DataCacheBusinessObject
    {
    }
}
