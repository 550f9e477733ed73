/*
 * Presents the data caches of a TradingDataManager as one report service. Lookups and merged
 * results walk every DataCache2 in the order DataCaches lists them, and each cache's own
 * ReportCache answers for it. Requests for new trades and for the order book go only to the
 * manager's main cache (DCache). Caches and MainCache read the manager on every access, so caches
 * added to or removed from it are seen without rebuilding this object.
 */
using be;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using OrderEditing;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Reports
{
    using ReportCacheBase = Reports.IReportService;
    using OmnibusStatistics = OrderTypes.AccountStatistics;
    using OmnibusStatement = OrderTypes.AccountValues;

    /// <summary>
    /// Fans IReportService calls out to the ReportCache of each route's data cache. It holds no
    /// report state of its own.
    /// </summary>
    public class MultiReportCache : ReportCacheBase
    {
        /// <summary>
        /// The only state: the manager whose DataCaches and DCache are read on demand.
        /// </summary>
        private TradeHistory.TradingDataManager multiDataCache;

        public MultiReportCache(TradeHistory.TradingDataManager multiDataCache)
        {
            this.multiDataCache = multiDataCache;
        }

        /// <summary>
        /// The first cache in list order that knows the key wins, so a key registered on two routes
        /// resolves to the earlier route. Returns null when no cache has it.
        /// </summary>
        public AllowedReport FindReportByKey(string reportType)
        {
            foreach (TradeHistory.DataCache2 cache in this.Caches)
            {
                AllowedReport report = cache.ReportCache.GetAllowedReport(reportType);
                if (report != null)
                {
                    return report;
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match rule as FindReportByKey, applied to the numeric report id.
        /// </summary>
        public AllowedReport FindReportById(int reportType)
        {
            foreach (TradeHistory.DataCache2 cache in this.Caches)
            {
                AllowedReport report = cache.ReportCache.GetAllowedReport(reportType);
                if (report != null)
                {
                    return report;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the main cache fetches. When DCache is null the null-conditional chain yields false
        /// and the callback is never invoked.
        /// </summary>
        public bool GetNewTrades(System.DateTime startTime, System.DateTime newTime, WaitCallback callback)
        {
            return (this.MainCache?.ReportCache.RequestReportUpdate(startTime, newTime, callback) ?? false);
        }

        /// <summary>
        /// Same routing as GetNewTrades: the main cache's order book, or false with no callback
        /// when there is no main cache.
        /// </summary>
        public bool GetOrderBook(System.DateTime startTime, System.DateTime endTime, WaitCallback callback)
        {
            return (this.MainCache?.ReportCache.RequestReports(startTime, endTime, callback) ?? false);
        }

        /// <summary>
        /// Builds one entry per route, keyed by RouteName, holding that route's report table.
        /// Hashtable.Add throws ArgumentException if two caches share a RouteName, and that
        /// exception escapes to the caller.
        /// </summary>
        public Hashtable GetReports()
        {
            Hashtable hashtable = new Hashtable();
            foreach (TradeHistory.DataCache2 cache in this.Caches)
            {
                hashtable.Add(cache.RouteName, cache.ReportCache.GetAllowedReports());
            }
            return hashtable;
        }

        public ArrayList GetAllowedReports() => SortedReports;

        /// <summary>
        /// Each cache's reports are copied and sorted with ReportComparer on their own, then
        /// appended in cache order. The result is sorted within each route, not across all routes.
        /// A new list is built on every read.
        /// </summary>
        public ArrayList SortedReports
        {
            get
            {
                ArrayList list = new ArrayList();
                foreach (TradeHistory.DataCache2 dataCache in this.Caches)
                {
                    ArrayList list2 = new ArrayList();
                    foreach (object obj2 in dataCache.ReportCache.GetAllowedReports().Values)
                    {
                        list2.Add(obj2);
                    }
                    list2.Sort(new ReportComparer());
                    list.AddRange(list2);
                }
                return list;
            }
        }

        /// <summary>
        /// Merges the per-cache dictionaries into one. When two caches return the same account key,
        /// the later cache's value overwrites the earlier one.
        /// </summary>
        public Dictionary<string, OmnibusStatistics> GetOmnibusStatistics(List<string> omnibusAccounts)
        {
            Dictionary<string, OmnibusStatistics> dictionary = new Dictionary<string, OmnibusStatistics>();
            foreach (TradeHistory.DataCache2 cache in this.Caches)
            {
                foreach (KeyValuePair<string, OmnibusStatistics> pair in cache.ReportCache.GetAccountStatistics(omnibusAccounts))
                {
                    dictionary[pair.Key] = pair.Value;
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Same merge as GetOmnibusStatistics: a later cache's statement replaces an earlier one
        /// with the same key.
        /// </summary>
        public Dictionary<string, OmnibusStatement> GetOmnibusStatements(List<string> omnibusAccounts)
        {
            Dictionary<string, OmnibusStatement> dictionary = new Dictionary<string, OmnibusStatement>();
            foreach (TradeHistory.DataCache2 cache in this.Caches)
            {
                foreach (KeyValuePair<string, OmnibusStatement> pair in cache.ReportCache.GetAccountValues(omnibusAccounts))
                {
                    dictionary[pair.Key] = pair.Value;
                }
            }
            return dictionary;
        }

        /// <summary>
        /// The explicit IReportService members only forward to the public methods above, so a call
        /// through the interface and a direct call behave the same.
        /// </summary>
        AllowedReport IReportService.GetAllowedReport(string reportType) => FindReportByKey(reportType);

        AllowedReport IReportService.GetAllowedReport(int reportType) => FindReportById(reportType);

        bool IReportService.RequestReportUpdate(System.DateTime startTime, System.DateTime newTime, WaitCallback callback) => GetNewTrades(startTime, newTime, callback);

        bool IReportService.RequestReports(System.DateTime startTime, System.DateTime endTime, WaitCallback callback) => GetOrderBook(startTime, endTime, callback);

        Hashtable IReportService.GetAllowedReports() => GetReports();

        ArrayList IReportService.ReportRows => SortedReports;

        Dictionary<string, OmnibusStatistics> IReportService.GetAccountStatistics(List<string> omnibusAccounts) => GetOmnibusStatistics(omnibusAccounts);

        Dictionary<string, OmnibusStatement> IReportService.GetAccountValues(List<string> omnibusAccounts) => GetOmnibusStatements(omnibusAccounts);

        /// <summary>
        /// Returns the manager's live list rather than a copy, so the loops above depend on it not
        /// being modified while they iterate.
        /// </summary>
        private List<TradeHistory.DataCache2> Caches
        {
            get
            {
                return this.multiDataCache.DataCaches;
            }
        }

        private TradeHistory.DataCache2 MainCache
        {
            get
            {
                return this.multiDataCache.DCache;
            }
        }
    }
}
