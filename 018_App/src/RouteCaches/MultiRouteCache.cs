/*
 * Presents the route caches of all DataCaches in a TradingDataManager as one route lookup. Each
 * finder asks the caches in list order and returns the first non-null route, so a route held by
 * two caches is resolved from the earlier one. The list properties and GetRouteIdsForQuoteRoute
 * join each cache's results into a new list without removing duplicates. The cache list is read
 * from the manager on every call.
 */
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache.Routes;
using TradeHistory;
using com.TalnoNor.Trading.cache;

namespace RouteCaches
{
    public class MultiRouteCache : IRouteLookup
    {
        private TradingDataManager multiDataCache;

        private List<DataCache2> DataCaches => multiDataCache.DataCaches;

        public MultiRouteCache(TradingDataManager multiDataCache)
        {
            this.multiDataCache = multiDataCache;
        }

        public Route FindRouteByName(string name)
        {
            foreach (var dataCache in DataCaches)
            {
                var route = dataCache.RouteCache.FindRouteByName(name);
                if (route != null)
                {
                    return route;
                }
            }

            return null;
        }

        public Route FindRouteByAlias(string name)
        {
            foreach (var dataCache in DataCaches)
            {
                var route = dataCache.RouteCache.FindRouteByAlias(name);
                if (route != null)
                {
                    return route;
                }
            }

            return null;
        }

        public Route FindRouteByKey(string name)
        {
            // Names are searched in every cache before any alias is tried, so a name in a later
            // cache wins over an alias in an earlier one.
            return FindRouteByName(name) ?? FindRouteByAlias(name);
        }

        public Route FindRouteById(int id)
        {
            foreach (var dataCache in DataCaches)
            {
                var route = dataCache.RouteCache.FindRouteById(id);
                if (route != null)
                {
                    return route;
                }
            }

            return null;
        }

        public string[] RouteNames
        {
            get
            {
                var result = new List<string>();
                foreach (var dataCache in this.DataCaches)
                {
                    // A name held by several caches appears once per cache.
                    result.AddRange(dataCache.RouteCache.RouteNames);
                }
                return result.ToArray();
            }
        }

        public List<Route> Routes
        {
            get
            {
                var result = new List<Route>();
                foreach (var dataCache in this.DataCaches)
                {
                    result.AddRange(dataCache.RouteCache.Routes);
                }

                return result;
            }
        }

        public List<int> GetRouteIdsForQuoteRoute(int quoteRouteId)
        {
            var result = new List<int>();
            foreach (var dataCache in this.DataCaches)
            {
                // Each cache returns the quote route id itself when it has no mapping for it, so
                // two caches with no mapping for 7 give [7, 7].
                result.AddRange(dataCache.RouteCache.GetRouteIdsForQuoteRoute(quoteRouteId));
            }

            return result;
        }
    }
}
