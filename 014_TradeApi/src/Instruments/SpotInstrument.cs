/*
 * Spot instrument wrapper that only adds its Type; everything else comes from Instrument.
 */
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
	public sealed class SpotInstrument : Instrument
	{
		internal SpotInstrument(InternalInstrument instrument):
			base(instrument)
		{
		}

		public override TradeApi.Instruments.InstrumentType Type => 
			TradeApi.Instruments.InstrumentType.Spot;
	}
}
