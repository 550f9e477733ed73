/*
 * Pairs a tradable id with a route id. Both are set once by the constructor and are read-only
 * afterwards because their setters are private.
 */
namespace Trading.Orders
{
    internal class TradableRoute
    {
        private string tradableId;
        private int routeId;

        public TradableRoute(string tradableId, int routeID)
        {
            this.TradableId = tradableId;
            this.RouteId = routeID;
        }

        public string TradableId
        {
            get
            {
                return this.tradableId;
            }
            private set
            {
                this.tradableId = value;
            }
        }

        public int RouteId
        {
            get
            {
                return this.routeId;
            }
            private set
            {
                this.routeId = value;
            }
        }
    }
}
