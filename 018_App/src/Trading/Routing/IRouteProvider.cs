using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Trading.Routing
{
    /// <summary>
    /// Lookup of the routes of one connection (or of all of them). The Find, Get and get forms
    /// are one lookup each under the names the callers use; all return null for an unknown route.
    /// </summary>
    public interface IRouteProvider
    {
        Route[] Routes { get; }

        Route FindRouteById(int routeId);

        Route FindRouteByName(string name);

        Route FindRoute(string name);

        Route FindRoute(int routeId);

        Route GetRoute(string name);

        Route GetRoute(int routeId);

        Route Get(string name);

        Route getRouteById(int routeId);
        Route GetRouteById(int routeId);

        Route getRouteByName(string name);

        string[] GetRoutesShortNames();

        /// <summary>The names of all routes (the full log's route filter lists them and takes each back by name).</summary>
        IEnumerable<string> GetRouteNames();

        /// <summary>
        /// Ids of the trading routes whose quotes come from the quote route; a quote route no
        /// trading route names stands for itself.
        /// </summary>
        List<int> GetQuoteRouteIds(int quoteRouteId);
    }
}
