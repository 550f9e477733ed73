/*
 * Represents one executed trade built from a Quote3Message, exposing its price, size, aggressor
 * side and buyer and seller sources straight from that message. The two constructors hand either a
 * script or an instrument record to BaseQuote along with the message. Two Trade objects are equal
 * only when they wrap the same message object.
 */
using System.Runtime.CompilerServices;
using com.TalnoNor.Trading.message;
using Runtime.Script;
using TradeApi.Instruments;
using TradeApi.Trading;
using LorbeVik.Cache.Instruments;
using InstrumentInfo = Trading.Orders.IInstrument;
using AggressorFlag = com.TalnoNor.Trading.message.Quote3Message.AgressorFlagType;

namespace TradeApi.Quotes {
    public sealed class Trade : BaseQuote {
        /// <summary>
        /// Kept with its concrete type so the properties read fields without casting the base
        /// message.
        /// </summary>
        private readonly Quote3Message q3m;

        public AggressorFlag Aggressor => q3m.LType;
        public double Price => q3m.Price;
        public double Size => q3m.Size;
        public string Buyer => q3m.BuyerSource;
        public string Seller => q3m.SellerSource;

        /// <summary>
        /// Script-based construction; the same message goes to the base and to q3m.
        /// </summary>
        internal Trade(CSharpScript script, Quote3Message q3m) : base(script, q3m) {
            this.q3m = q3m;
        }

        /// <summary>
        /// Instrument-based construction, storing the message the same way.
        /// </summary>
        internal Trade(InstrumentInfo internalInstrument, Quote3Message message) : base(internalInstrument, message) {
            this.q3m = message;
        }

        public override int GetHashCode() {
            return q3m?.GetHashCode() ?? 0;
        }

        public override bool Equals(object obj) {
            if (obj is Trade quote2)
                return quote2 == this;
            return false;
        }

        /// <summary>
        /// Reference comparison of the wrapped messages, with null handled as in Instrument: both
        /// null equal, one null unequal.
        /// </summary>
        public static bool operator ==(Trade quote1, Trade quote2) {
            if ((object)quote1 != null && (object)quote2 != null)
                return (object)quote1.q3m == (object)quote2.q3m;
            if ((object)quote1 == null && (object)quote2 == null)
                return true;
            return false;
        }

        public static bool operator !=(Trade quote1, Trade quote2) {
            return !(quote1 == quote2);
        }
    }
}
