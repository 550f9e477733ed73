/*
 * Wraps an internal instrument as a forex instrument, reading precision and lot size from it on
 * every access.
 */
using InternalInstrument = Trading.Orders.IInstrument;

namespace TradeApi.Instruments
{
    public sealed class ForexInstrument : Instrument
    {
        public override InstrumentType Type => InstrumentType.Forex;
        public int Precision => _internalInstrument.getPrecision();

        public int LotSize => _internalInstrument.LotSize;

        internal ForexInstrument(InternalInstrument instrument) : base(instrument) { }

    }
}
