using com.TalnoNor.Trading.cache;

namespace TradeApi.Instruments
{
    /// <summary>
    /// Represents forex instrument pack.
    /// </summary>
    public sealed class ForexInstrument : Instrument
	{
		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.Forex;

		/// <summary>
		/// Gets precision.
		/// </summary>
		public int Precision => _internalInstrument.getPrecision();

        /// <summary>
        /// Gets lot size.
        /// </summary>
        public int LotSize => _internalInstrument.LotSize;

        /// <summary>
        /// Precision and LotSize are read from the underlying instrument on every access, not
        /// copied.
        /// </summary>
        internal ForexInstrument(com.TalnoNor.Trading.cache.Instrument instrument) : base(instrument)
		{
		}
	}
}
