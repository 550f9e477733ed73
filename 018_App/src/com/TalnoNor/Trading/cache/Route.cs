using System;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using TradeHistory;
using OrderTypes;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// A route of the trading server: the venue orders go to and quotes come from, with the order
    /// types it takes and the times in force each of them allows. The route store makes it from a
    /// route message (code 105) and refreshes it with UpdateByMessage. From the message: RouteName
    /// the name, RouteId the id, RouteOrder the id of the separate quote route (null when quotes
    /// come from this route), RouteState the status, Info the exchanges, RouteTags the
    /// counterparties of manual orders, RouteLinks the allowed times in force by order type,
    /// IsAllowed whether it trades, IsVisible whether it also sends quotes, and RouteFlags the
    /// details below.
    /// </summary>
    [Serializable]
    public class Route : DataCacheBusinessObject
    {
        public const int FlagInfoOnly = 2;
        public const int FlagPriceModify = 8;
        public const int FlagAmountModify = 16;
        public const int FlagTypeModify = 32;
        public const int FlagTifModify = 64;
        public const int FlagSortedMarketDepth = 128;
        public const int FlagDayBarUpdates = 256;
        public const int FlagUnsortedMarketDepth = 512;

        private Dictionary<int, List<int>> dictOrderTypeTifs = new Dictionary<int, List<int>>();

        public string Name = string.Empty;
        public int RouteId;
        public int? QuoteRouteId;
        public int RouteStatus;
        public string Exchanges = string.Empty;
        public string Description = string.Empty;
        public List<string> Counterparties = new List<string>();
        public bool IsTradable = true;
        public bool IsInfo = true;
        public bool AllowPriceModify = true;
        public bool AllowAmountModify = true;
        public bool AllowTypeModify = true;
        public bool AllowTifModify = true;
        public bool? SortedMD;
        public bool InstrumentDayBarMessageUpdateMode;
        public int ShowMode;

        public Route(RouteMessage message)
        {
            UpdateByMessage(message);
        }

        public override string Id => RouteId.ToString();

        /// <summary>
        /// Times in force allowed for each order type the route takes.
        /// </summary>
        public Dictionary<int, List<int>> DictOrderTypeTifs => dictOrderTypeTifs;

        public void UpdateByMessage(RouteMessage message)
        {
            if (!string.IsNullOrEmpty(message.RouteName))
                Name = message.RouteName;
            RouteId = message.RouteId;
            QuoteRouteId = message.RouteOrder;
            if (message.RouteState.HasValue)
                RouteStatus = message.RouteState.Value;
            if (message.Info != null)
                Exchanges = message.Info;
            if (message.RouteDescription != null)
                Description = message.RouteDescription;
            if (message.RouteTags != null)
                Counterparties = new List<string>(message.RouteTags);
            if (message.RouteLinks != null && message.RouteLinks.Count > 0)
                dictOrderTypeTifs = message.RouteLinks.ToDictionary(p => p.Key, p => new List<int>(p.Value ?? new List<int>()));
            if (message.IsAllowed.HasValue)
                IsTradable = message.IsAllowed.Value;
            if (message.IsVisible.HasValue)
                IsInfo = message.IsVisible.Value;
            if (message.RouteFlags.HasValue)
            {
                int flags = message.RouteFlags.Value;
                if ((flags & FlagInfoOnly) != 0)
                    IsTradable = false;
                AllowPriceModify = (flags & FlagPriceModify) == 0;
                AllowAmountModify = (flags & FlagAmountModify) == 0;
                AllowTypeModify = (flags & FlagTypeModify) == 0;
                AllowTifModify = (flags & FlagTifModify) == 0;
                if ((flags & FlagSortedMarketDepth) != 0)
                    SortedMD = true;
                else if ((flags & FlagUnsortedMarketDepth) != 0)
                    SortedMD = false;
                InstrumentDayBarMessageUpdateMode = (flags & FlagDayBarUpdates) != 0;
            }
        }

        public bool IsAllowableOrderType(int orderType)
        {
            return dictOrderTypeTifs.ContainsKey(orderType);
        }

        public bool IsAllowableTif(int tif, int orderType)
        {
            return dictOrderTypeTifs.TryGetValue(orderType, out List<int> tifs) && tifs.Contains(tif);
        }

        /// <summary>
        /// True when the instrument's quotes come from another instrument (its data source)
        /// rather than from itself.
        /// </summary>
        public static bool IsSeparatedSourceMode(IInstrument instrument)
        {
            LorbeVik.Cache.Instruments.InstrumentDescription description = instrument?.InstrumentDescription;
            return description != null && !description.IsDataSourceEmpty() && !description.IsDataSourceLinkHimself();
        }

        /// <summary>
        /// The route the instrument's market data comes from: the data source's route in
        /// separated source mode, else its own.
        /// </summary>
        public static Route FindRouteForSources(IInstrument instrument)
        {
            DataCache2 cache = instrument?.DataCache;
            if (cache == null)
                return null;
            LorbeVik.Cache.Instruments.InstrumentDescription description = instrument.InstrumentDescription;
            if (IsSeparatedSourceMode(instrument) && description.SourceDataQuoteRouteId.HasValue)
                return cache.RouteCache.FindRouteById(description.SourceDataQuoteRouteId.Value);
            return cache.RouteCache.FindRouteById(instrument.RouteId);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
