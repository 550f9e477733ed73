using Trading.Orders;

namespace CashPricing
{
    /// <summary>
    /// Route of an instrument by its name: the part after the route separator ("EUR/USD:TESTER").
    /// </summary>
    internal static class RouteNetwork
    {
        /// <summary>
        /// A name without a route gives the default route name passed in.
        /// </summary>
        internal static string GetRouteNameByInstrument(string instrumentName, string defaultRouteName)
        {
            string route = CachedInstrument.ExtractRouteFromSymbol(instrumentName);
            return route.Length > 0 ? route : defaultRouteName;
        }
    }
}
