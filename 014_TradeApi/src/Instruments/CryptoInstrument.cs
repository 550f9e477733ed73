using com.TalnoNor.Trading.cache;

namespace TradeApi.Instruments
{
	/// <summary>
	/// Represents crypto instrument pack.
	/// </summary>
	public sealed class CryptoInstrument : Instrument
	{
		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.Crypto;

		/// <summary>
		/// Gets precision.
		/// </summary>
		public int Precision => _internalInstrument.getPrecision();

        /// <summary>
        /// Gets lot size.
        /// </summary>
        public int LotSize => _internalInstrument.LotSize;

		/// <summary>
		/// Gets tick size.
		/// </summary>
		public double TickSize => _internalInstrument.PointSize;

		/// <summary>
		/// Precision, LotSize and TickSize are read from the underlying instrument on every access,
		/// not copied.
		/// </summary>
		internal CryptoInstrument(com.TalnoNor.Trading.cache.Instrument instrument) : base(instrument)
		{
		}
	}
}
