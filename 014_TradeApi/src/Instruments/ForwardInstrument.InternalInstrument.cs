/*
 * Wraps an internal instrument as a forward instrument, adding nothing to the base class but its
 * type.
 */
using System;
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
    public sealed class ForwardInstrument : Instrument
    {
        internal ForwardInstrument(InternalInstrument instrument) : base(instrument)
        {
        }
        public override InstrumentType Type => InstrumentType.Forward;
    }
}
