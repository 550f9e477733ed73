/*
 * Wraps an internal instrument as a CFD instrument, adding nothing to the base class but its type.
 */
using System;
using InternalInstrument = Trading.Orders.IInstrument;

namespace TradeApi.Instruments
{
    public sealed class CFDInstrument : Instrument
    {
        internal CFDInstrument(InternalInstrument instrument) : base(instrument)
        {
        }
        public override InstrumentType Type => InstrumentType.CFD;
    }
}
