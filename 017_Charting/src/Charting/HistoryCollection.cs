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
        private readonly HistoryProvider provider;
        private readonly CashCalculator calculator;

        private HistoryCollection(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
            provider = new HistoryProvider(dataCache);
            calculator = new CashCalculator(provider);
        }

        public static HistoryCollection Of(DataCache2 dataCache)
        {
            return dataCache == null ? null : collections.GetValue(dataCache, d => new HistoryCollection(d));
        }

        public App.DataSource.InstrumentCache GetCatalog() { return dataCache.Instruments; }

        public HistoryProvider GetProvider() { return provider; }

        public CashCalculator GetCashCalculator() { return calculator; }
    }

    public static class DataCache2HistoryNames
    {
        extension(DataCache2 d)
        {
            public HistoryCollection GetHistory() { return HistoryCollection.Of(d); }
            public HistoryCollection GetCollection() { return HistoryCollection.Of(d); }
        }
    }
}
