/*
 * Spread-bet instrument wrapper whose only addition over Instrument is reporting SpreadBet as its
 * Type.
 */
using InternalInstrument = Trading.Orders.IInstrument;
using System;
using TradeApi.History;

namespace TradeApi.Instruments
{
	public sealed class SpreadBetInstrument : Instrument
	{
		internal SpreadBetInstrument(InternalInstrument instrument):
			base(instrument)
		{
		}

		public override TradeApi.Instruments.InstrumentType Type => 
			TradeApi.Instruments.InstrumentType.SpreadBet;
	}
}
