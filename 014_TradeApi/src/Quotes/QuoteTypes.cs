using System;

namespace TradeApi.Quotes {
    /// <summary>
    /// Quote kinds a script subscribes an instrument to (InstrumentsManager.Subscribe).
    /// </summary>
    [Flags]
    public enum QuoteTypes {
        Quote = 1,
        Level2 = 2,
        Trade = 4
    }
}
