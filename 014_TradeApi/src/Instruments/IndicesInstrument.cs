namespace TradeApi.Instruments
{
	/// <summary>
	/// Represents indices instrument pack.
	/// </summary>
	public sealed class IndicesInstrument : Instrument
	{
		/// <summary>
		/// Exposes only the members of the Instrument base plus a fixed Indice type.
		/// </summary>
		internal IndicesInstrument(com.TalnoNor.Trading.cache.Instrument instrument) : base(instrument)
		{
		}

		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.Indice;
	}
}
