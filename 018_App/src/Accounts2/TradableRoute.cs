/*
 * Immutable pair of a tradable id and a route id, collected as an instrument route still to be
 * loaded.
 */
namespace Accounts2
{
    class TradableRoute
    {
        string tradableId;
        int routeId;

        public string TradableId { get => tradableId; private set => tradableId = value; }
        public int RouteId { get => routeId; private set => routeId = value; }

        public TradableRoute(string tradableId, int routeID)
        {
            TradableId = tradableId;
            RouteId = routeID;
        }
    }
}
