namespace TradeApi.Instruments
{
	/// <summary>
	/// Represents forward instrument pack.
	/// </summary>
	public sealed class ForwardInstrument : Instrument
	{
		/// <summary>
		/// Exposes only the members of the Instrument base plus a fixed Forward type.
		/// </summary>
		internal ForwardInstrument(com.TalnoNor.Trading.cache.Instrument instrument) : base(instrument)
		{
		}

		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.Forward;
	}
}
