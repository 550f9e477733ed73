namespace TradeApi.Instruments
{
	/// <summary>
	/// Represents ETF instrument pack.
	/// </summary>
	public sealed class ETFInstrument : Instrument
	{
		/// <summary>
		/// Exposes only the members of the Instrument base plus a fixed ETF type.
		/// </summary>
		internal ETFInstrument(com.TalnoNor.Trading.cache.Instrument instrument) : base(instrument)
		{
		}

		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.ETF;
	}
}
