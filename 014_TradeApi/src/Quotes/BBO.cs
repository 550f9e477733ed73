using com.TalnoNor.Trading.message;
using Runtime.Script;
using InstrumentInfo = Trading.Orders.IInstrument;

namespace TradeApi.Quotes {
    /// <summary>
    /// Best bid and offer (a level 1 quote).
    /// </summary>
    public sealed class BBO : BaseQuote {
        private readonly Quote1Message q1m;

        public double Bid => q1m.Bid;
        public double Ask => q1m.Ask;
        public double BidSize => q1m.BidSize;
        public double AskSize => q1m.AskSize;

        internal BBO(CSharpScript script, Quote1Message q1m) : base(script, q1m) {
            this.q1m = q1m;
        }

        internal BBO(InstrumentInfo internalInstrument, Quote1Message message) : base(internalInstrument, message) {
            this.q1m = message;
        }
    }
}
