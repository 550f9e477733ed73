/*
 * Keeps the routes of one DataCache2 in concurrent dictionaries by name and by id, with separate
 * alias dictionaries as a fallback, plus a map from each quote route id to the route ids that use
 * it. UpdateRoute handles each route message: it updates a known route in place or adds a new one,
 * then records the quote-route mapping. ResetCaches clears the route tables and seeds a
 * placeholder DEFAULT route with id -100. AddRoute discards that placeholder as soon as any route
 * is added. New routes other than DEFAULT are pushed to the cache's instruments.
 */
using com.TalnoNor.Trading.cache;
using System.Collections.Generic;
using System.Linq;
using LorbeVik.Cache.Routes;
using ap;
using App.Trading.MultiInstruments;
using System.Collections.Concurrent;
using App.Alerts;
using TradeHistory;

namespace RouteCaches
{
    public class RouteCache : IRouteLookup
    {
        private readonly DataCache2 dataCache;
        /// <summary>
        /// Exposes the live name dictionary, not a copy; SetRoutes can replace the instance this
        /// returns.
        /// </summary>
        public ConcurrentDictionary<string, Route> Routes2 => routesByName;
        private ConcurrentDictionary<string, Route> routesByName = new ConcurrentDictionary<string, Route>();
        private readonly ConcurrentDictionary<int, Route> routesById = new ConcurrentDictionary<int, Route>();
        private readonly ConcurrentDictionary<string, Route> aliasRoutesByName = new ConcurrentDictionary<string, Route>();
        private readonly ConcurrentDictionary<int, Route> aliasRoutesById = new ConcurrentDictionary<int, Route>();
        private readonly ConcurrentDictionary<int, List<int>> routeIdsByQuoteRouteId = new ConcurrentDictionary<int, List<int>>();
        internal RouteCache(DataCache2 dataCache) => this.dataCache = dataCache;

        /// <summary>
        /// The quote-route map is left as it was, so ids recorded before a reset are still returned
        /// afterwards.
        /// </summary>
        internal void ResetCaches()
        {
            routesByName.Clear();
            routesById.Clear();
            aliasRoutesByName.Clear();
            aliasRoutesById.Clear();
            AddDefaultRoute();
        }

        private void AddDefaultRoute()
        {
            RouteMessage DefaultRouteMessage = new RouteMessage();
            DefaultRouteMessage.Info = "";
            DefaultRouteMessage.RouteName = LorbeVik.Cache.Routes.RouteNames.DEFAULT.ToString();
            DefaultRouteMessage.RouteState = 1;
            DefaultRouteMessage.RouteId = -100;
            // Going through UpdateRoute also records -100 under quote route -100.
            UpdateRoute(DefaultRouteMessage);
        }
        /// <summary>
        /// Both properties return snapshots of the primary routes only, never aliases.
        /// </summary>
        public List<Route> Routes => new List<Route>(routesByName.Values);

        public string[] RouteNames => new List<string>(routesByName.Keys).ToArray();

        public Route FindRouteByName(string name)
        {
            // ConcurrentDictionary rejects null keys, so null and empty names are turned away
            // here.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            routesByName.TryGetValue(name, out Route result);
            return result;
        }

        public Route FindRouteByAlias(string name)
        {
            // A null name finds no alias.
            if (name == null)
            {
                return null;
            }

            aliasRoutesByName.TryGetValue(name, out Route result);
            return result;
        }

        public Route FindRouteByKey(string name)
        {
            return FindRouteByName(name) ?? FindRouteByAlias(name);
        }

        public Route FindRouteById(int id)
        {
            // A primary route wins over an alias with the same id.
            if (routesById.TryGetValue(id, out Route result))
            {
                return result;
            }
            aliasRoutesById.TryGetValue(id, out result);
            return result;
        }

        public List<RouteMessage> GetRouteMessages(string[] routeNames)
        {
            var res = new List<RouteMessage>();
            foreach (var routeName in routeNames)
            {
                // Only primary names are searched, and names not found are skipped, so the result
                // may be shorter than the input.
                var route = FindRouteByName(routeName);
                if (route != null)
                {
                    res.Add(ToMessage(route));
                }
            }
            return res;
        }

        public RouteMessage ToMessage(Route route)
        {
            // Only the day-bar flag is carried into RouteFlags: Route.FlagDayBarUpdates when
            // InstrumentDayBarMessageUpdateMode is on, otherwise 0.
            RouteMessage result = new RouteMessage
            {
                RouteName = route.Name,
                RouteId = route.RouteId,
                Info = route.Exchanges,
                RouteState = route.RouteStatus,
                RouteFlags = route.InstrumentDayBarMessageUpdateMode ? Route.FlagDayBarUpdates : 0
            };

            return result;
        }

        public void UpdateRoute(RouteMessage message)
        {
            Route route;
            // The name is looked up among primary routes first, then aliases; a match is updated
            // in place and stays under its existing keys.
            if (routesByName.TryGetValue(message.RouteName, out route) || aliasRoutesByName.TryGetValue(message.RouteName, out route))
            {
                route.UpdateByMessage(message);
            }
            else
            {
                AddRoute(message);
            }

            var routeId = message.RouteId;
            // Without a RouteOrder, a route counts as its own quote route. RouteOrder 3 with
            // RouteId 8 maps 3 to [8], and RouteId 8 with no RouteOrder maps 8 to [8]. A repeated
            // message adds no second entry.
            var quoteRouteId = message.RouteOrder ?? routeId;
            List<int> routeIds;
            if (!routeIdsByQuoteRouteId.TryGetValue(quoteRouteId, out routeIds))
            {
                routeIdsByQuoteRouteId[quoteRouteId] = new List<int> { routeId };
            }
            else
            {
                if (!routeIds.Contains(routeId))
                {
                    routeIds.Add(routeId);
                }
            }
        }

        internal void SetRoutes(ConcurrentDictionary<string, Route> routes)
        {
            // Only the name dictionary is replaced; the id and alias dictionaries keep their
            // contents.
            routesByName = routes;
        }

        /// <summary>
        /// Unlike ResetCaches, this leaves no DEFAULT route behind, and the quote-route map is
        /// kept.
        /// </summary>
        internal void ClearRoutes()
        {
            routesByName.Clear();
            routesById.Clear();
            aliasRoutesByName.Clear();
            aliasRoutesById.Clear();
        }

        internal bool HasRouteId(int routeId)
        {
            return routesById.ContainsKey(routeId);
        }

        private void AddAliasRoute(RouteMessage message)
        {
            Route route = new Route(message);
            this.aliasRoutesByName[message.RouteName] = route;
            this.aliasRoutesById[message.RouteId] = route;
            this.dataCache.Instruments.ApplyRouteInfo(route);
        }

        private void AddRoute(RouteMessage message)
        {
            Route oldDefaultRoute;
            // Any new route evicts the placeholder by name and by id; adding DEFAULT itself also
            // goes through this removal before it is stored again.
            this.routesByName.TryRemove(LorbeVik.Cache.Routes.RouteNames.DEFAULT.ToString(), out oldDefaultRoute);
            this.routesById.TryRemove(-100, out oldDefaultRoute);
            Route route = new Route(message);
            this.routesByName[message.RouteName] = route;
            this.routesById[message.RouteId] = route;
            // The DEFAULT route is stored but not applied to the instruments.
            if (route.Name != LorbeVik.Cache.Routes.RouteNames.DEFAULT.ToString())
                this.dataCache.Instruments.ApplyRouteUpdate(route);
        }


        public List<int> GetRouteIdsForQuoteRoute(int quoteRouteId)
        {
            if (routeIdsByQuoteRouteId.TryGetValue(quoteRouteId, out List<int> routeIds))
            {
                // The stored list itself is returned, so changes made by a caller alter the cache.
                return routeIds;
            }
            // An unknown quote route maps to itself alone, so 7 gives [7].
            return new List<int>() { quoteRouteId };
        }
    }
}
