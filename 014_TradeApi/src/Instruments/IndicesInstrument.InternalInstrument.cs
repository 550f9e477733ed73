/*
 * Wraps an internal instrument as an index instrument, adding nothing to the base class but its
 * type.
 */
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
    public sealed class IndicesInstrument : Instrument
    {
        internal IndicesInstrument(InternalInstrument instrument) : base(instrument)
        {
        }
        public override InstrumentType Type => InstrumentType.Indice;
    }
}
