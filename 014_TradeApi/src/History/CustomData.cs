using TradeApi.ToolBelt;

namespace TradeApi.History
{
    using System;
    using System.Collections.Generic;
    using com.TalnoNor.Trading.cash;

    /// <summary>
    /// History price settings and user data
    /// </summary>
    public sealed class CustomData : HistoricalData
    {
        #region public methods
        /// <summary>
        /// Gets an open time of a bar at an appropriate position in artificial bars array
        /// </summary>
        /// <param name="offset">Bar offset index</param>
        /// <returns>The open time of a bar at an appropriate position in artificial bars array</returns>
        public override DateTime GetTimeUtc(int offset = 0)
        {
            // All reads delegate to the wrapping item, which keeps its own artificial bar array
            // apart from the source history.
            return CustomDataCashItem.GetTimeUtc(offset);
        }
        /// <summary>
        /// Offers price of a bar at an appropriate position in artificial bars array
        /// </summary>
        /// <param name="priceType">Price Type</param>
        /// <param name="offset">Bar offset index</param>
        /// <returns>The price of a bar at an appropriate position in artificial bars array</returns>
        public override double GetValue(PriceType priceType, int offset = 0)
        {
            return CustomDataCashItem.GetValue(priceType, offset);
        }

        /// <summary>
        /// Sets the price of a bar at an appropriate position in artificial bars array
        /// </summary>
        /// <param name="priceType">Price Type</param>
        /// <param name="value">Price to register</param>
        /// <param name="offset">Bar offset index</param>
        public void SetValue(PriceType priceType, double value, int offset = 0)
        {
            // Writes go to the artificial array only. The source history is not modified.
            CustomDataCashItem.SetValue(priceType, value, offset);
        }

        #endregion

        #region public properties

        /// <summary>
        /// Offers the price of a bar at an appropriate position in artificial bars array
        /// </summary>
        /// <param name="priceType">Price Type</param>
        /// <param name="offset">Bar offset index</param>
        /// <returns>The price of a bar at an appropriate position in artificial bars array</returns>
        public double this[PriceType priceType, int offset = 0]
        {
            // The indexer reads and writes through the same delegates as GetValue and SetValue, so
            // it follows their offset rules.
            get { return GetValue(priceType, offset); }
            set { SetValue(priceType, value, offset); }
        }
        /// <summary>
        /// Available bars count
        /// </summary>
        public override int Count => CustomDataCashItem.Count;
        /// <summary>
        /// Highest means the strictly greater comparison x &gt; y.
        /// </summary>
        public override List<int> GetHighest(PriceType type, Interval interval)
        {
            // The lambda decides which of two prices wins when the extremum is searched.
            return CustomDataCashItem.GetHighestLowest(type, interval, (x, y) => x > y);
        }
        public override List<int> GetLowest(PriceType type, Interval interval)
        {
            return CustomDataCashItem.GetHighestLowest(type, interval, (x, y) => x < y);
        }
        
        /// <summary>
        /// A custom store is not tied to a loadable request, so this is always null.
        /// </summary>
        public override HistoricalRequest HistoricalRequest => null;

        #endregion

        #region constructors

        /// <summary>
        /// Wraps the source item in a CustomDataCashItem. Instrument, cache and the source request
        /// are shared with the source history.
        /// </summary>
        public CustomData(HistoricalData historicalData) : base(historicalData.Cache, historicalData.instrument,
            new CustomDataCashItem(historicalData.CashItem, historicalData), historicalData.HistoricalRequest)
        {
        }

        /// <summary>
        /// This cast always holds, because the constructor always passes a CustomDataCashItem.
        /// </summary>
        internal CustomDataCashItem CustomDataCashItem => (CustomDataCashItem)CashItem;

        #endregion
    }
}
