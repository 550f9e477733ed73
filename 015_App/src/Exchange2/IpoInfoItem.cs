using System;

namespace Exchange2
{
    /// <summary>
    /// One initial public offering as the IPO calendar lists it: the instrument (symbol, name, its
    /// tradable id and route once it trades), the exchange and currency, the listing date, the offer
    /// price range (the price is the top of the range) and, for listed issues, the first day's change
    /// and the 30/60/120-day rankings. Percentages are whole-number percentages (12.5 = 12.5 %), NaN
    /// when not known.
    /// </summary>
    public class IpoInfoItem
    {
        private readonly string symbol;
        private readonly string name;
        private readonly string exchangeName;
        private readonly string currency;
        private readonly DateTime listingDate;
        private readonly double ipoPrice;
        private readonly double ipoMinPrice;
        private readonly double firstDayChange;
        private readonly double ranking30d;
        private readonly double ranking60d;
        private readonly double ranking120d;
        private readonly long? tradableId;
        private readonly int routeId;

        public IpoInfoItem(string symbol, string name, string exchangeName, string currency, DateTime listingDate,
            double ipoPrice, double ipoMinPrice, double firstDayChange, double ranking30d, double ranking60d,
            double ranking120d, long? tradableId, int routeId)
        {
            this.symbol = symbol;
            this.name = name;
            this.exchangeName = exchangeName;
            this.currency = currency;
            this.listingDate = listingDate;
            this.ipoPrice = ipoPrice;
            this.ipoMinPrice = ipoMinPrice;
            this.firstDayChange = firstDayChange;
            this.ranking30d = ranking30d;
            this.ranking60d = ranking60d;
            this.ranking120d = ranking120d;
            this.tradableId = tradableId;
            this.routeId = routeId;
        }

        public string GetSymbol() => symbol;

        public string GetName() => name;

        /// <summary>The exchange the week table's exchange filter tests (the same name the rows' filter tests).</summary>
        public string GetExchange() => exchangeName;

        public string GetCurrency() => currency;

        /// <summary>The day the offering falls on in the calendar (its listing date).</summary>
        public DateTime GetDate() => listingDate;

        /// <summary>The offer price (the top of the range for an upcoming issue).</summary>
        public double GetIpoPrice() => ipoPrice;

        public double GetIpoMinPrice() => ipoMinPrice;

        /// <summary>The change of the given last price against the offer price, in percent (NaN when either is not known).</summary>
        public double GetChangeSinceIpo(double lastPrice)
        {
            if (double.IsNaN(lastPrice) || double.IsNaN(ipoPrice) || ipoPrice == 0d)
                return double.NaN;
            return (lastPrice - ipoPrice) / ipoPrice * 100d;
        }

        public double GetFirstDayChange() => firstDayChange;

        public double GetRanking30d() => ranking30d;

        public double GetRanking60d() => ranking60d;

        public double GetRanking120d() => ranking120d;

        /// <summary>The listed instrument's tradable id (null while it does not trade yet).</summary>
        public long? GetTradableId() => tradableId;

        public int GetRouteId() => routeId;
    }
}
