using System.Collections.Generic;
using App.Alerts;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The route's brokers as the groups the chart's cluster filter offers (the time-frame panel
    /// lists them by name and keeps the checked ids in the cluster's broker filter).
    /// </summary>
    public partial class SeriesCacheEntry
    {
        /// <summary>The broker of that id (its Name is the broker's shown text), or null.</summary>
        public InstrumentInfo GetGroup(int id)
        {
            return this[id];
        }
    }
}
