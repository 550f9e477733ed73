using System;
using com.TalnoNor.Trading.message;
using Runtime.Script;
using TradeApi.Instruments;
using InstrumentInfo = Trading.Orders.IInstrument;

namespace TradeApi.Quotes {
    /// <summary>
    /// A quote of the program as a script sees it: the instrument it is for and its time (UTC).
    /// The quotes a script receives are matched to their instrument by tradable id and route.
    /// </summary>
    public abstract class BaseQuote {
        private readonly InstrumentInfo internalInstrument;
        private TradeApi.Instruments.Instrument instrument;

        internal BaseQuote(CSharpScript script, QuoteMessage message)
            : this(TradeHistory.TradeApplication.Instance?.TradeManager?.DCache?.Instruments.FindInstrument(message.TradableId, message.QuoteRouteId), message) {
        }

        internal BaseQuote(InstrumentInfo internalInstrument, QuoteMessage message) {
            this.internalInstrument = internalInstrument;
            TimeUtc = message.cTime;
        }

        public TradeApi.Instruments.Instrument Instrument => instrument ?? (instrument = TradeApi.Instruments.Instrument.InstrumentFactory(internalInstrument));

        public DateTime TimeUtc { get; }
    }
}
