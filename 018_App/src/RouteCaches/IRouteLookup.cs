/*
 * Route lookup by name, alias, key or numeric id, plus the route ids tied to a quote route.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace RouteCaches
{
    public interface IRouteLookup
    {
        string[] RouteNames { get; }

        List<Route> Routes { get; }

        Route FindRouteByName(string name);

        Route FindRouteByAlias(string name);

        Route FindRouteByKey(string name);

        Route FindRouteById(int id);

        List<int> GetRouteIdsForQuoteRoute(int quoteRouteId);
    }
}
