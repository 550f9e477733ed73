using Trading.Routing;

namespace com.TalnoNor.Trading.cache
{
    public partial class Account
    {
        /// <summary>
        /// The routes and the rights of the connection the account belongs to (its data cache's own),
        /// as the order tools check whether an order's price may be changed.
        /// </summary>
        public RouteCaches.IRouteLookup GetRoutes()
        {
            return FDataCache?.RouteCache;
        }

        public Rules GetPermissions()
        {
            return FDataCache?.Rules;
        }
    }
}
