/*
 * Wraps one instrument for the heatmap, exposing its grouping names, formatted prices and change
 * percent, and serving color intervals as a ratio source through the rounded change percent.
 * Market cap and price level are snapshots taken by Refresh, which the constructor calls and which
 * reports whether either changed. The price level comes from a shared cache, looked up with the
 * regular-session key when regular trading is allowed and with the extended key otherwise.
 * LoadAsync builds items for the instruments of a custom list on a background task.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Heatmap
{
    internal class HeatmapItem : ColorIntervals.IRatioProvider
    {
        private IInstrument instrument;
        private readonly HeatmapCaching.HeatmapCacheKey heatmapCacheInfo;
        private HeatmapCaching.PriceLevel priceLevel;
        private decimal capitalization;
        [JsonProperty("exchange")]
        public string Exchange
        {
            get
            {
                // Fallback labels replace null names here and in Sector and Industry, so
                // instruments without a name share one group.
                return Instrument.TradingExchange ?? "Undefined exchange";
            }
        }
        [JsonProperty("sector")]
        public string Sector
        {
            get
            {
                return Trading.CustomLists.CustomList.GetSectorName(Instrument) ?? "Undefined sector";
            }
        }
        [JsonProperty("industry")]
        public string Industry
        {
            get
            {
                return Trading.CustomLists.CustomList.GetIndustryName(Instrument) ?? "Undefinded industry";
            }
        }
        [JsonProperty("symbol")]
        public string Symbol
        {
            get
            {
                return Instrument.DisplayName;
            }
        }
        [JsonProperty("description")]
        public string Description
        {
            get
            {
                return Instrument.Description;
            }
        }
        [JsonProperty("marketdataexchange")]
        public string MarketDataExchange
        {
            get
            {
                return Instrument.MarketDataExchange;
            }
        }
        [JsonProperty("capitalization")]
        public decimal Capitalization
        {
            get
            {
                return capitalization;
            }
        }
        [JsonIgnore]
        public double RoundedChangePercent
        {
            get
            {
                // The change percent is read from the price level's Low, rounded to two decimals;
                // with no price level it stays NaN, and IntervalBuilder then leaves this item out
                // of the color intervals.
                return Math.Round(priceLevel?.Low ?? double.NaN, 2);
            }
        }
        [JsonProperty("changepercent")]
        public string ChangePercent
        {
            get
            {
                // Formats the unrounded value, so 1.23456 shows as 1.23456% while
                // RoundedChangePercent gives 1.23; NaN becomes a localized placeholder.
                double changePercent = priceLevel?.Low ?? double.NaN;
                if (double.IsNaN(changePercent))
                {
                    return Charting.Localization2.Translate("general.N_A");
                }
                return $"{changePercent}%";
            }
        }
        [JsonProperty("change")]
        public string Change
        {
            get
            {
                // Change comes from the price level's Price and LastPrice from its High, both
                // passed through the instrument's own formatter, with NaN passed when there is no
                // price level.
                return Instrument.formatPrice(priceLevel?.Price ?? double.NaN, true);
            }
        }
        [JsonProperty("lastprice")]
        public string LastPrice
        {
            get
            {
                return Instrument.formatPrice(priceLevel?.High ?? double.NaN, true);
            }
        }
        public IInstrument Instrument
        {
            get
            {
                return instrument;
            }
            private set
            {
                instrument = value;
            }
        }
        [JsonIgnore]
        public double ChangePercentValue
        {
            get
            {
                return RoundedChangePercent;
            }
        }
        double ColorIntervals.IRatioProvider.Ratio
        {
            get
            {
                return ChangePercentValue;
            }
        }
        public Image GetSectorImage()
        {
            return Trading.CustomLists.CustomList.GetListImage(Instrument, Instrument.SectorCustomListId);
        }
        public Image GetIndustryImage()
        {
            return Trading.CustomLists.CustomList.GetListImage(Instrument, Instrument.IndustryCustomListId);
        }
        /// <summary>
        /// Keys pair the custom list id with the name, so equal names under different ids stay
        /// separate tuple keys.
        /// </summary>
        public (int? groupId, string name) GetSectorKey()
        {
            return (Instrument.SectorCustomListId, Sector);
        }
        public (int? groupId, string name) GetIndustryKey()
        {
            return (Instrument.IndustryCustomListId, Industry);
        }
        /// <summary>
        /// Construction already reads the instrument's market cap and queries the price cache
        /// through the application instance.
        /// </summary>
        public HeatmapItem(IInstrument instrument, HeatmapCaching.HeatmapCacheKey heatmapCacheInfo)
        {
            Instrument = instrument;
            this.heatmapCacheInfo = heatmapCacheInfo;
            Refresh();
        }
        /// <summary>
        /// Returns an already completed empty list when the application, its trade manager or the
        /// list is null; otherwise the scan runs on the thread pool. One list value can yield
        /// several instruments, and those that are null, have a zero market cap or are hidden by
        /// InvisibleByUpdateHideRouteMode are skipped.
        /// </summary>
        public static Task<List<HeatmapItem>> LoadAsync(Trading.CustomLists.CustomList heatmapList, TradeHistory.TradeApplication app, HeatmapCaching.HeatmapCacheKey heatmapCacheInfo)
        {
            TradeHistory.TradingDataManager manager = (app != null) ? app.TradeManager : null;
            if (manager == null || heatmapList == null)
            {
                return Task.FromResult(new List<HeatmapItem>());
            }
            return Task.Run(delegate
            {
                List<HeatmapItem> items = new List<HeatmapItem>();
                foreach (string value in heatmapList.Values)
                {
                    foreach (IInstrument listInstrument in manager.PortfolioStore.FindInstrumentsByTradableId(value.ToString()))
                    {
                        if (listInstrument != null && listInstrument.MarketCap != 0d && !listInstrument.InvisibleByUpdateHideRouteMode)
                        {
                            items.Add(new HeatmapItem(listInstrument, heatmapCacheInfo));
                        }
                    }
                }
                return items;
            });
        }
        public bool Refresh()
        {
            decimal previousCapitalization = capitalization;
            capitalization = (decimal)Instrument.MarketCap;
            HeatmapCaching.PriceLevel previousPriceLevel = priceLevel;
            priceLevel = GetPriceLevel();
            // The price level is compared with !=, which is reference comparison unless PriceLevel
            // defines its own operator.
            return previousCapitalization != capitalization || previousPriceLevel != priceLevel;
        }
        /// <summary>
        /// Regular-session data wins when both sessions are allowed; the extended key is used only
        /// when regular is not allowed, and null is returned when neither is, which leaves the
        /// change values NaN.
        /// </summary>
        private HeatmapCaching.PriceLevel GetPriceLevel()
        {
            EntitlementSubscriptions.ProductManager dCache = TradeHistory.TradeApplication.Instance.TradeManager.DCache.TradeRiskCache;
            bool extendedAllowed = dCache.IsInstrumentAllowed(true, Instrument.InstrumentId, Instrument.getInstrumentGroupId(), Instrument.TradingExchange);
            bool regularAllowed = dCache.IsInstrumentAllowed(false, Instrument.InstrumentId, Instrument.getInstrumentGroupId(), Instrument.TradingExchange);
            HeatmapCaching.HeatmapDataCache marketPricingContext = TradeHistory.TradeApplication.Instance.TradeManager.DCache.marketDepthCache.Tracker;
            if (regularAllowed)
            {
                return marketPricingContext.GetCachedData(heatmapCacheInfo, new HeatmapCaching.TradableKey(Instrument.TradableId, false));
            }
            if (extendedAllowed)
            {
                return marketPricingContext.GetCachedData(heatmapCacheInfo, new HeatmapCaching.TradableKey(Instrument.TradableId, true));
            }
            return null;
        }
    }

}
