/*
 * Instrument wrapper that adds only a Type of TBill; all other behavior comes from Instrument.
 */
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
	public sealed class TBillsIsnstrument : Instrument
	{
		internal TBillsIsnstrument(InternalInstrument instrument):
			base(instrument)
		{
		}

		public override TradeApi.Instruments.InstrumentType Type =>
			TradeApi.Instruments.InstrumentType.TBill;
	}
}
