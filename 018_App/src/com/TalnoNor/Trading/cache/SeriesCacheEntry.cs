using System.Collections.Generic;
using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The broker list of one instrument's route, as DataCache2.GetSeriesEntry hands it out
    /// (the list itself is DataCache2.GetBrokers: indexed by broker id, gaps hold null).
    /// </summary>
    public class SeriesCacheEntry
    {
        private readonly List<BrokerEntry> brokers;

        public SeriesCacheEntry(List<BrokerEntry> brokers)
        {
            this.brokers = brokers ?? new List<BrokerEntry>();
        }

        /// <summary>The broker whose Id is <paramref name="id"/>, or null.</summary>
        public BrokerEntry GetBroker(int id)
        {
            return id >= 0 && id < brokers.Count ? brokers[id] : null;
        }
    }
}
