using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace Trading.Routing
{
    /// <summary>
    /// The routes of a connection, kept by name and id from the route messages; until the first
    /// real route arrives it holds the placeholder DEFAULT route (id -100). Made over the
    /// multi-connection manager instead, it holds no routes of its own and looks them up in each
    /// connection's store.
    /// </summary>
    public class RouteProvider : IRouteProvider
    {
        public const int DefaultRouteId = -100;

        private readonly DataCache2 dataCache;
        private readonly TradingDataManager manager;
        private ConcurrentDictionary<string, Route> routesByName = new ConcurrentDictionary<string, Route>();
        private readonly ConcurrentDictionary<int, Route> routesById = new ConcurrentDictionary<int, Route>();
        private readonly ConcurrentDictionary<int, List<int>> routeIdsByQuoteRouteId = new ConcurrentDictionary<int, List<int>>();

        public RouteProvider(DataCache2 dataCache)
        {
            this.dataCache = dataCache;
            AddDefaultRoute();
        }

        public RouteProvider(TradingDataManager manager)
        {
            this.manager = manager;
        }

        private IEnumerable<IRouteProvider> Connections =>
            manager.DataCaches.Select(c => c.RouteCache).Where(r => r != null && r != this);

        /// <summary>
        /// The routes by name, as the data cache saves them between sessions and gives them back
        /// to ReplaceRoutes.
        /// </summary>
        public ConcurrentDictionary<string, Route> Routes => routesByName;

        Route[] IRouteProvider.Routes
        {
            get
            {
                if (manager != null)
                    return Connections.SelectMany(r => r.Routes).ToArray();
                return routesByName.Values.ToArray();
            }
        }

        private void AddDefaultRoute()
        {
            RouteMessage message = new RouteMessage();
            message.RouteName = LorbeVik.Cache.Routes.RouteNames.DEFAULT.ToString();
            message.RouteId = DefaultRouteId;
            message.RouteState = 1;
            message.Info = string.Empty;
            ApplyRouteMessage(message);
        }

        /// <summary>
        /// A known route is updated in place; the first real route replaces the placeholder.
        /// </summary>
        public void ApplyRouteMessage(RouteMessage message)
        {
            if (string.IsNullOrEmpty(message.RouteName))
                return;
            if (routesByName.TryGetValue(message.RouteName, out Route route))
            {
                route.UpdateByMessage(message);
            }
            else
            {
                if (message.RouteId != DefaultRouteId)
                {
                    routesByName.TryRemove(LorbeVik.Cache.Routes.RouteNames.DEFAULT.ToString(), out _);
                    routesById.TryRemove(DefaultRouteId, out _);
                }
                route = new Route(message);
                route.DataCache = dataCache;
                routesByName[route.Name] = route;
            }
            routesById[route.RouteId] = route;
            int quoteRouteId = route.QuoteRouteId ?? route.RouteId;
            List<int> ids = routeIdsByQuoteRouteId.GetOrAdd(quoteRouteId, _ => new List<int>());
            lock (ids)
            {
                if (!ids.Contains(route.RouteId))
                    ids.Add(route.RouteId);
            }
        }

        /// <summary>
        /// Puts the routes read from the offline cache in place of the current ones.
        /// </summary>
        public void ReplaceRoutes(ConcurrentDictionary<string, Route> routes)
        {
            Clear();
            foreach (Route route in routes.Values)
            {
                route.DataCache = dataCache;
                routesByName[route.Name] = route;
                routesById[route.RouteId] = route;
                routeIdsByQuoteRouteId.GetOrAdd(route.QuoteRouteId ?? route.RouteId, _ => new List<int>()).Add(route.RouteId);
            }
        }

        /// <summary>
        /// Back to the placeholder route alone.
        /// </summary>
        public void ResetRoutes()
        {
            Clear();
            AddDefaultRoute();
        }

        public void Clear()
        {
            routesByName.Clear();
            routesById.Clear();
            routeIdsByQuoteRouteId.Clear();
        }

        public Route FindRouteById(int routeId)
        {
            if (manager != null)
                return Connections.Select(r => r.FindRouteById(routeId)).FirstOrDefault(r => r != null);
            routesById.TryGetValue(routeId, out Route route);
            return route;
        }

        public Route FindRouteByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (manager != null)
                return Connections.Select(r => r.FindRouteByName(name)).FirstOrDefault(r => r != null);
            routesByName.TryGetValue(name, out Route route);
            return route;
        }

        public Route FindRoute(string name) => FindRouteByName(name);

        public Route FindRoute(int routeId) => FindRouteById(routeId);

        /// <summary>
        /// True when the route is known and takes orders.
        /// </summary>
        public bool IsRouteOpen(int routeId) => FindRouteById(routeId)?.IsTradable ?? false;

        public Route GetRoute(string name) => FindRouteByName(name);

        public Route GetRoute(int routeId) => FindRouteById(routeId);

        public Route Get(string name) => FindRouteByName(name);

        public Route getRouteById(int routeId) => FindRouteById(routeId);
        public Route GetRouteById(int routeId) => FindRouteById(routeId);

        public Route getRouteByName(string name) => FindRouteByName(name);

        public string[] GetRoutesShortNames()
        {
            return ((IRouteProvider)this).Routes.Select(r => r.Name).ToArray();
        }

        public IEnumerable<string> GetRouteNames() => GetRoutesShortNames();

        public List<int> GetQuoteRouteIds(int quoteRouteId)
        {
            if (manager != null)
                return Connections.SelectMany(r => r.GetQuoteRouteIds(quoteRouteId)).Distinct().ToList();
            if (routeIdsByQuoteRouteId.TryGetValue(quoteRouteId, out List<int> ids))
            {
                lock (ids)
                {
                    return new List<int>(ids);
                }
            }
            return new List<int> { quoteRouteId };
        }
    }
}
