/*
 * A mutable tick holding price, size, market identifiers, an optional broker and a status that
 * starts at byte.MaxValue. Empty is one shared instance.
 */
using Charting3;

namespace App.MarketHistory
{
    public class TickQuote {
        public double Price;
        public double Size;
        public string Mpid;
        public string Exchange;
        public PackedFieldId? Broker;
        public byte Status = byte.MaxValue;
        public static readonly TickQuote Empty = new TickQuote();

        public TickQuote() {
            this.Mpid = "";
            this.Exchange = "";
        }

        public TickQuote(double price, double size)
            : this() {
            this.Price = price;
            this.Size = size;
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so Mpid and Exchange take the
        /// passed values as given, null included.
        /// </summary>
        public TickQuote(double price, double size, string mpid, string exchange) {
            this.Price = price;
            this.Size = size;
            this.Mpid = mpid;
            this.Exchange = exchange;
        }
    }
}
