/*
 * Wraps an internal instrument as a crypto instrument whose precision, lot size and tick size are
 * read from the internal instrument on every access, not stored.
 */
using InternalInstrument = Trading.Orders.IInstrument;
namespace TradeApi.Instruments
{
    public sealed class CryptoInstrument : Instrument
    {
        public override InstrumentType Type => InstrumentType.Crypto;
        public int Precision => _internalInstrument.getPrecision();

        public int LotSize => _internalInstrument.LotSize;

        public double TickSize => _internalInstrument.PointSize;

        internal CryptoInstrument(InternalInstrument instrument) : base(instrument) { }
    }
}
