using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Charting
{
    /// <summary>
    /// Word that the server's history of an instrument (tradable id, quote route), history
    /// (price) type and period was replaced: the charts that show that history load it again.
    /// </summary>
    public class HistoryReloadResponse
    {
        private readonly string tradableId;
        private readonly int routeId;
        private readonly int? priceType;
        private readonly long period;

        public HistoryReloadResponse(string tradableId, int routeId, int? priceType, long period)
        {
            this.tradableId = tradableId;
            this.routeId = routeId;
            this.priceType = priceType;
            this.period = period;
        }

        public string GetTradableId() { return tradableId; }
        public int GetRouteId() { return routeId; }
        public int? GetPriceType() { return priceType; }
        public long GetPeriod() { return period; }
    }
}
