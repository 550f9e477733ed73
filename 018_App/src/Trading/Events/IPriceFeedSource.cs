using System;
using com.TalnoNor.Trading.message;
using LorbeVik.Cache.Instruments;
using TradeHistory;
using Trading.Orders;

namespace Trading.Events
{
    /// <summary>
    /// The trades (fills) of one connection, or of all of them, and the last market trade of an
    /// instrument.
    /// </summary>
    public interface IPriceFeedSource
    {
        Quote3Message GetLastTrade(InstrumentDescription instrument);

        event Action<DataCache2, TradeExecution> TradeAdded;

        System.Collections.ArrayList GetLastTrades();

        void AddTradeRemovedHandler(Action<DataCache2, string> handler);

        void RemoveTradeRemovedHandler(Action<DataCache2, string> handler);

        void AddTradeUpdatedHandler(Action<DataCache2, string> handler);

        void RemoveTradeUpdatedHandler(Action<DataCache2, string> handler);
    }
}
