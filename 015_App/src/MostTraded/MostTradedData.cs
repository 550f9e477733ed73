using InstrumentTypeEnum = LorbeVik.Cache.Instruments.InstrumentTypeEnum;

namespace MostTraded
{
    /// <summary>
    /// One instrument of the most-traded list the most-traded algorithm sends: the instrument (tradable id on
    /// a route, symbol, exchange, type), its trades count and volume in the algorithm's period, its change in
    /// percent and last price, and whether it is an entry of the list's second (delayed-data) part, which the
    /// entitlement check treats the other way round.
    /// </summary>
    public class MostTradedData
    {
        private readonly long tradableId;
        private readonly int routeId;
        private readonly string symbol;
        private readonly string exchange;
        private readonly InstrumentTypeEnum instrumentType;
        private readonly long tradesCount;
        private readonly double volume;
        private readonly double changePercent;
        private readonly double lastPrice;
        private readonly bool isReverse;

        public MostTradedData(long tradableId, int routeId, string symbol, string exchange, InstrumentTypeEnum instrumentType,
            long tradesCount, double volume, double changePercent, double lastPrice, bool isReverse)
        {
            this.tradableId = tradableId;
            this.routeId = routeId;
            this.symbol = symbol;
            this.exchange = exchange;
            this.instrumentType = instrumentType;
            this.tradesCount = tradesCount;
            this.volume = volume;
            this.changePercent = changePercent;
            this.lastPrice = lastPrice;
            this.isReverse = isReverse;
        }

        public long GetTradableId() => tradableId;

        public int GetRouteId() => routeId;

        public string GetSymbol() => symbol;

        public string GetExchange() => exchange;

        public InstrumentTypeEnum GetInstrumentType() => instrumentType;

        public long GetTradesCount() => tradesCount;

        public double GetVolume() => volume;

        public double GetChangePercent() => changePercent;

        public double GetLastPrice() => lastPrice;

        public bool IsReverse() => isReverse;
    }
}
