namespace TradeApi.History
{
    using System;
    using Instruments;
    using ScriptCache = ScriptEngine.ScriptContext;
    using HistoriConsumeItem = Charting3.ChartHost;
    using AggressorFlag = com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType;

    /// <summary>
    /// Ticks history holder
    /// </summary>
    public sealed class TradeData : HistoricalData
    {
        #region public methods

        /// <summary>
        /// Gets <see cref="AggressorFlag"/> for a trade at an appropriate position
        /// </summary>
        /// <param name="offset">Quote offset</param>
        /// <returns>Aggressor flag of the trade</returns>
        public AggressorFlag GetAggressor(int offset = 0)
        {
            // No offset check is made here. A missing interval gives NotSet.
            var interval = cashItem.GetInterval(Count - 1 - offset);
            return interval == null ? AggressorFlag.NotSet : interval.AgressorFlag;
        }

        /// <summary>
        /// Gets open time of a trade at an appropriate position in trades array
        /// </summary>
        /// <param name="offset">Trade offset index</param>
        /// <returns>The open time of a trade at an appropriate position in trades array</returns>
        public override DateTime GetTimeUtc(int offset = 0)
        {
            Check(offset);
            long openTime = cashItem.GetOpenTime(Count - 1 - offset);
            // A negative stored time maps to DateTime.MinValue. Any other value is read as UTC
            // ticks.
            return ((openTime < 0) ? DateTime.MinValue : new DateTime(openTime, DateTimeKind.Utc));
        }

        /// <summary>
        /// Offers price of a trade at an appropriate position in trades array
        /// </summary>
        /// <param name="offset">Trade offset index</param>
        /// <returns>The price of a trade at an appropriate position in trades array</returns>
        public double GetPrice(int offset = 0)
        {
            Check(offset);
            return cashItem[Count - 1 - offset, 1];
        }

        /// <summary>
        /// Offers size of a trade at an appropriate position in trades array
        /// </summary>
        /// <param name="offset">Trade offset index</param>
        /// <returns>The size of a trade in minimal tradable quantity  at an appropriate position in trades array</returns>
        public double GetSize(int offset = 0)
        {
            // Same bounds rule as Check. Count is read once and reused for the index.
            int num = Count;
            if (offset < 0 || offset >= num)
            {
                throw new ArgumentOutOfRangeException("offset", offset, "should be non-negative and smaller than Count");
            }
            return cashItem.GetVolume(num - 1 - offset);
        }

        /// <summary>
        /// Offers buyer at an appropriate position in trades array
        /// </summary>
        /// <param name="offset">Trade offset index</param>
        /// <returns>The buyer at an appropriate position in trades array</returns>
        public string GetBuyer(int offset = 0)
        {
            return GetSourceName(BuyerSeller.Buyer, offset);
        }

        /// <summary>
        /// Offers seller at an appropriate position in trades array
        /// </summary>
        /// <param name="offset">Trade offset index</param>
        /// <returns>The seller at an appropriate position in trades array</returns>
        public string GetSeller(int offset = 0)
        {
            return GetSourceName(BuyerSeller.Seller, offset);
        }

        #endregion

        #region internal constructors

        internal TradeData(ScriptCache cache, Instrument instrument, HistoriConsumeItem cashItem,
            HistoricalRequest historicalRequest) : base(cache, instrument, cashItem, historicalRequest)
        {
        }

        #endregion

        #region private methods

        private string GetSourceName(BuyerSeller bs, int offset)
        {
            // Without the program's data cache or brokers for this instrument, the name is null.
            var client = TradeHistory.TradeApplication.Instance?.TradeManager?.DCache?.GetBrokers(cashItem.GetInstrument());
            if (client == null)
            {
                return null;
            }
            var interval = cashItem.GetInterval(Count - 1 - offset);
            if (interval == null)
            {
                return null;
            }
            // Only trades that carry broker ids have a buyer and a seller: the buyer's id is the
            // high 16 bits, the seller's the low 16. Every other entry gives null.
            if (!interval.Brokers.HasValue)
            {
                return null;
            }
            return client[bs == BuyerSeller.Buyer
                ? interval.Brokers.Value.High16
                : interval.Brokers.Value.Low16].DisplayText;
        }

        #endregion
    }
}
