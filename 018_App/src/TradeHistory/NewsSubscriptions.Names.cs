using System;
using System.Collections.Generic;
using System.Threading;
using OrderTypes;

namespace TradeHistory
{
    /// <summary>
    /// The connection's news feeds under the names the news panel uses: a listener of every feed, the feeds
    /// (route id -> name) and the stories of a period (the server's history of the feed, LoadHistory).
    /// </summary>
    public partial class NewsSubscriptions
    {

        public Dictionary<int, string> GetRoutes() => RouteNames;
    }
}
