using System.Collections.Generic;
using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The broker list of one instrument's route, as DataCache2.GetSeriesEntry hands it out
    /// (the list itself is DataCache2.GetBrokers: indexed by broker id, gaps hold null). It is also
    /// the route's participants as an id collection (id, display text, broker code), the form the
    /// aggressor statistics match trade parties by.
    /// </summary>
    public partial class SeriesCacheEntry : App.Alerts.InstrumentCollection
    {
        private readonly List<BrokerEntry> brokers;

        public SeriesCacheEntry(List<BrokerEntry> brokers)
        {
            this.brokers = brokers ?? new List<BrokerEntry>();
            foreach (BrokerEntry broker in this.brokers)
            {
                if (broker != null)
                    Add(broker.Id, broker.DisplayText, broker.Name);
            }
        }

        /// <summary>The broker whose Id is <paramref name="id"/>, or null.</summary>
        public BrokerEntry GetBroker(int id)
        {
            return id >= 0 && id < brokers.Count ? brokers[id] : null;
        }

        /// <summary>The broker's text as a trade print names its buyer / seller (its DisplayText); null for an unknown id.</summary>
        public string GetBrokerText(int id) => GetBroker(id)?.DisplayText;
    }
}
