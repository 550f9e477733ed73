/*
 * Wraps an internal instrument as a fixed income instrument, adding nothing to the base class but
 * its type.
 */
using System;
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
    public sealed class FixedIncomeInstrument : Instrument
    {
        internal FixedIncomeInstrument(InternalInstrument instrument) : base(instrument)
        {
        }
        public override InstrumentType Type => InstrumentType.FixedIncome;
    }
}
