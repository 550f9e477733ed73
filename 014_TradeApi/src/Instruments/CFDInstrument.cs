namespace TradeApi.Instruments
{
	/// <summary>
	/// Represents CFD instrument pack.
	/// </summary>
	public sealed class CFDInstrument : Instrument
	{
		/// <summary>
		/// Exposes only the members of the Instrument base plus a fixed CFD type.
		/// </summary>
		internal CFDInstrument(com.TalnoNor.Trading.cache.Instrument instrument) : base(instrument)
		{
		}

		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.CFD;
	}
}
