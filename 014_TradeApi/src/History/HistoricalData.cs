namespace TradeApi.History
{
    using System;
    using System.Collections.Generic;
    using Instruments;
    using ChartDataType = com.TalnoNor.Trading.cash.ChartDataType;
    using ScriptCache = ScriptEngine.ScriptContext;
    using HistoriConsumeItem = Charting3.ChartHost;

    /// <summary>
    /// Base for market data storage classes
    /// </summary>
    public abstract partial class HistoricalData
    {
        #region public abstract methods
        /// <summary>
        /// Returns open time of a bar at an appropriate position
        /// </summary>
        public abstract DateTime GetTimeUtc(int offset = 0);

        #endregion

        #region public properties

        /// <summary>
        /// Storage size
        /// </summary>
        public virtual int Count
        {
            get
            {
                // The script's own series counts the bars the host has run the script on so far,
                // which during a recalculation is fewer than the series holds.
                // A missing item counts as empty, so Check then rejects every offset.
                return cashItem == null ? 0 : cache != null ? cache.GetCount(cashItem) : cashItem.Count;
            }
        }
        /// <summary>
        /// Returns request what was used to obtain that data stream
        /// </summary>
        public virtual HistoricalRequest HistoricalRequest => historicalRequest;

        /// <summary>
        /// Returns highest bars indices between the interval
        /// </summary>
        /// <param name="type">Price type</param>
        /// <param name="interval">Time interval</param>
        /// <returns>Indices of the highest bars</returns>
        public virtual List<int> GetHighest(PriceType type, Interval interval)
        {
            return GetHighestLowest(type, interval, HL.Highest);
        }

        /// <summary>
        /// Returns lowest bars indices between the interval
        /// </summary>
        /// <param name="type">Price type</param>
        /// <param name="interval">Time interval</param>
        /// <returns>Indices of the lowest bars</returns>
        public virtual List<int> GetLowest(PriceType type, Interval interval)
        {
            return GetHighestLowest(type, interval, HL.Lowest);
        }

        #endregion
        /// <summary>
        /// Offers price of a bar at an appropriate position
        /// </summary>
        /// <param name="priceType">Price Type</param>
        /// <param name="offset">Bar offset index</param>
        /// <returns>Price of a bar at an appropriate position</returns>
        public virtual double GetValue(PriceType priceType, int offset = 0)
        {
            Check(offset);
            // Bar and non-regular items are indexed by price type. Regular tick or quote items
            // always read a fixed column, whatever the price type.
            if (cashItem.ChartType != 0 || cashItem.ChartDataType != ChartDataType.Default)
            {
                // Offsets count back from the newest entry. With Count 100, offset 0 reads index
                // 99 and offset 99 reads index 0.
                return cashItem[Count - 1 - offset, (com.TalnoNor.Trading.cash.PriceType)priceType];
            }
            return cashItem[Count - 1 - offset, 2];
        }

        /// <summary>
        /// Finds index that is conform to UTC time
        /// </summary>
        /// <param name="timeUtc">UTC time</param>
        /// <returns>Index vas bar array</returns>
        public int FindInterval(DateTime timeUtc)
        {
            // A negative result is returned unchanged. A null item gives -1.
            int inIndex = cashItem != null ? cashItem.FindIntervalBE(timeUtc.Ticks) : -1;
            if (inIndex < 0)
            {
                return inIndex;
            }
            // Converts a storage index into an offset. With Count 100, index 99 becomes offset 0.
            return Count - 1 - inIndex;
        }
        /// <summary>
        /// Checks the requested offsets agains the available count
        /// </summary>
        /// <param name="offset">Bar offset index</param>
        protected void Check(int offset)
        {
            // Count is read once, so the bound does not move during the check.
            int count = Count;
            if (offset < 0 || offset >= count)
            {
                throw new ArgumentOutOfRangeException("offset", offset, "should be non-negative and smaller than Count");
            }
        }

        private List<int> GetHighestLowest(PriceType type, Interval interval, HL hl)
        {
            // When either end of the interval is not found, an empty list is returned.
            int fromIndex = cashItem.FindIntervalBE(interval.FromUtc.Ticks);
            if (fromIndex < 0)
            {
                return new List<int>();
            }
            int toIndex = cashItem.FindIntervalBE(interval.ToUtc.Ticks);
            if (toIndex < 0)
            {
                return new List<int>();
            }
            // Non-bar items are always searched on Close, whatever the price type requested.
            PriceType directed = ((cashItem.ChartType != 0) ? type : PriceType.Close);
            // Inclusive range. From index 10 to index 14 covers 5 bars.
            int count = toIndex - fromIndex + 1;
            List<int> list2 = new List<int>();
            // The list holds only one offset, the extremum that the script context finds.
            list2.Add(cache.BarsSinceExtreme(cashItem, (com.TalnoNor.Trading.cash.PriceType)directed, count, fromIndex, hl == HL.Lowest));
            return list2;
        }
        #region internal constructors

        internal HistoricalData(ScriptCache cache, Instrument instrument, HistoriConsumeItem cashItem,
            HistoricalRequest historicalRequest)
        {
            this.cache = cache;
            this.instrument = instrument;
            this.cashItem = cashItem;
            this.historicalRequest = historicalRequest;
        }

        internal static HistoricalData HistoricalDataFactory(ScriptCache ScriptCache, Instrument instrument)
        {
            // The script's series is the main series of the indicator the script runs in.
            if (ScriptCache == null || ScriptCache.Indicator == null)
            {
                return null;
            }
            var histori = ScriptCache.Indicator.MainSeries;
            if (histori == null)
            {
                return null;
            }
            return HistoricalDataFactory(ScriptCache, histori, instrument, History.HistoricalRequest.GetHistoricalRequest(histori, instrument));
        }
        internal static HistoricalData HistoricalDataFactory(ScriptCache ScriptCache, HistoriConsumeItem ci, Instrument instrument,
            HistoricalRequest historicalRequest)
        {
            // Only regular items of chart type 0 map to trades or quotes. Every other item becomes
            // BarData.
            if (ci.ChartType == 0 && ci.ChartDataType == ChartDataType.Default)
            {
                // Items whose data source equals TicksDataSource hold trades. Any other source
                // gives best bid/offer data.
                if (ci.HistoryType == TicksDataSource)
                {
                    return new TradeData(ScriptCache, instrument, ci, historicalRequest);
                }

                return new BBOData(ScriptCache, instrument, ci, historicalRequest);
            }

            return new BarData(ScriptCache, instrument, ci, historicalRequest);
        }

        #endregion
        #region internal properties
        internal HistoriConsumeItem CashItem => cashItem;

        internal ScriptCache Cache => cache;

        #endregion
        #region internal fields

        internal Instrument instrument;
        #endregion

        #region private enums

        private enum HL : int
        {
            Highest,
            Lowest
        }

        #endregion
        #region private fields

        /// <summary>
        /// Compared with an item's DataSource to choose TradeData.
        /// </summary>
        private const int TicksDataSource = 4;

        private HistoricalRequest historicalRequest;
        #endregion
    }
}
