using com.TalnoNor.Trading.message;
using Runtime.Script;
using InstrumentInfo = Trading.Orders.IInstrument;

namespace TradeApi.Quotes {
    /// <summary>
    /// A level of the market depth: price, size and side, and who quotes it.
    /// </summary>
    public sealed class Level2 : BaseQuote {
        private readonly Quote2Message q2m;

        public double Price => q2m.Price;
        public double Size => q2m.Size;
        public Level2Side Side => (Level2Side)q2m.Side;
        public string MarketMaker => q2m.MMID;
        public string Source => q2m.Source;

        internal Level2(CSharpScript script, Quote2Message q2m) : base(script, q2m) {
            this.q2m = q2m;
        }

        internal Level2(InstrumentInfo internalInstrument, Quote2Message message) : base(internalInstrument, message) {
            this.q2m = message;
        }
    }
}
