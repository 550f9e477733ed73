using System;

namespace TradeApi.History
{
    /// <summary>
    /// Represents the BBO data when requesting specific symbol's historical data.
    /// </summary>
    public sealed class BBOData : HistoricalData
    {
        /// <summary>
        /// Gets historical ask data.
        /// </summary>
        public double GetAsk(int offset = 0)
        {
            Check(offset);
            // Column 2 of the storage holds the ask; GetBid reads column 1.
            return cashItem[Count - 1 - offset, 2];
        }

        /// <summary>
        /// Gets historical bid data.
        /// </summary>
        public double GetBid(int offset = 0)
        {
            Check(offset);
            // Same newest-first offset as GetAsk.
            return cashItem[Count - 1 - offset, 1];
        }

        /// <summary>
        /// Gets ask size at the given bar index.
        /// </summary>
        /// <param name="offset">Offset must be less than 'Count' parameter</param>
        public double GetAskSize(int offset = 0)
        {
            Check(offset);
            return cashItem.GetVolumeAsk(Count - 1 - offset);
        }

        /// <summary>
        /// Gets bid size at the given bar index.
        /// </summary>
        /// <param name="offset">Offset must be less than 'Count' parameter</param>
        public double GetBidSize(int offset = 0)
        {
            Check(offset);
            // Bid size and GetVolume read the same storage call, so both return the same number.
            return cashItem.GetVolume(Count - 1 - offset);
        }

        /// <summary>
        /// (If Exists) gets volume of specific bar. Unit of measure may vary depending on the symbol.
        /// </summary>
        /// <param name="offset">Offset must be less than 'Count' parameter</param>
        public double GetVolume(int offset = 0)
        {
            Check(offset);
            return cashItem.GetVolume(Count - 1 - offset);
        }

        /// <summary>
        /// Gets historical time data.
        /// </summary>
        public override DateTime GetTimeUtc(int offset = 0)
        {
            Check(offset);
            // Same newest-first indexing as the price getters; with Count 10, offset 3 reads index
            // 6.
            var dt = cashItem.GetOpenTime(Count - 1 - offset);
            // A negative open time gives DateTime.MinValue instead of an exception.
            if (dt < 0) return DateTime.MinValue;
            return new DateTime(dt, DateTimeKind.Utc);
        }

        internal BBOData(com.TalnoNor.Trading.cache.managers.CashManager.DataCashInfo cache,
            Instruments.Instrument instrument,
            com.TalnoNor.Trading.cash.BBOCashStorageSoA cashItem, HistoricalRequest historicalRequest) : base(cache,
            instrument, cashItem, historicalRequest)
        {

        }
    }
}
