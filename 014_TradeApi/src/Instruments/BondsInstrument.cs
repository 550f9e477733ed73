using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
	/// <summary>
	/// Represents bonds instrument pack.
	/// </summary>
	public sealed class BondsInstrument : Instrument
	{
		/// <summary>
		/// Exposes only the members of the Instrument base plus a fixed Bond type.
		/// </summary>
		internal BondsInstrument(InternalInstrument instrument) : base(instrument)
		{
		}

		/// <summary>
		/// Gets the instrument type.
		/// </summary>
		public override InstrumentType Type => InstrumentType.Bond;
	}
}
