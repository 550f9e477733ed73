/*
 * An owner of a DataCache2 with a string Id that is also disposable.
 */
using System;
using com.TalnoNor.Trading.cache;

namespace Trading.Orders
{
    public interface IDataCacheOwner:IDisposable
    {
        TradeHistory.DataCache2 DataCache{get;}

        string Id { get; }
    }
}
