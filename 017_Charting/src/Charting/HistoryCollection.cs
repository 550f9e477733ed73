using System.Runtime.CompilerServices;
using TradeHistory;

namespace Charting
{
    /// <summary>
    /// A data cache's history services as the volume studies reach them (DataCache2.GetHistory /
    /// GetCollection): its instrument catalog, its cluster history provider and its bar
    /// statistics calculator. One collection per data cache.
    /// </summary>
    public class HistoryCollection
    {
        private static readonly ConditionalWeakTable<DataCache2, HistoryCollection> collections = new ConditionalWeakTable<DataCache2, HistoryCollection>();

        private readonly DataCache2 dataCache;
        private readonly ClusterHistoryServices.HistoryProvider provider;
        private readonly ClusterHistoryServices.CashCalculator calculator;

        private HistoryCollection(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
            provider = new ClusterHistoryServices.HistoryProvider(dataCache);
            calculator = new ClusterHistoryServices.CashCalculator(provider);
        }

        public static HistoryCollection Of(DataCache2 dataCache)
        {
            return dataCache == null ? null : collections.GetValue(dataCache, d => new HistoryCollection(d));
        }

        public App.DataSource.InstrumentCache GetCatalog() { return dataCache.Instruments; }

        public ClusterHistoryServices.HistoryProvider GetProvider() { return provider; }

        public ClusterHistoryServices.CashCalculator GetCashCalculator() { return calculator; }
    }
}
