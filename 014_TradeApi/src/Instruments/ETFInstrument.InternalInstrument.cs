/*
 * Wraps an internal instrument as an ETF instrument, adding nothing to the base class but its
 * type.
 */
using System;
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
    public sealed class ETFInstrument : Instrument
    {
        internal ETFInstrument(InternalInstrument instrument) : base(instrument)
        {
        }
        public override InstrumentType Type => InstrumentType.ETF;
    }
}
