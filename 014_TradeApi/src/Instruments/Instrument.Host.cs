using InstrumentInfo = Trading.Orders.IInstrument;

namespace TradeApi.Instruments
{
    /// <summary>
    /// The program's side of Instrument: the program's own instrument it describes.
    /// </summary>
    public abstract partial class Instrument
    {
        internal InstrumentInfo _internalInstrument;
    }
}
