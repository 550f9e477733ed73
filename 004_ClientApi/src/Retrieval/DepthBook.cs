using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Retrieval
{
    /// <summary>One level of a depth book: its price, size, market maker and time.</summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DepthLevel
    {
        public double Price { get; set; }
        public double Size { get; set; }
        public string MarketMaker { get; set; }
        public string Time { get; set; }
    }

    /// <summary>The bid and ask levels of a market depth panel's instrument, best first.</summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DepthBook
    {
        public string Instrument { get; set; }
        public List<DepthLevel> Bids { get; set; } = new List<DepthLevel>();
        public List<DepthLevel> Asks { get; set; } = new List<DepthLevel>();

        /// <summary>
        /// The level-2 book of the panel's instrument (its data cache's quote cache, the default spread plan's books);
        /// null when the panel has no instrument or the instrument no book.
        /// </summary>
        internal static DepthBook Read(App.Panels.ApplicationPanelBase panel)
        {
            global::Trading.Orders.IInstrument instrument = panel.getInstrument();
            if (instrument == null)
                return null;
            global::Charting3.SpreadBook book = instrument.DataCache?.ReturnQuoteCache()?.GetLevel2Cash(instrument.InstrumentDescription);
            if (book == null)
                return null;
            var result = new DepthBook { Instrument = instrument.DisplayName };
            result.Bids.AddRange(Levels(book.GetBidBook((com.TalnoNor.Trading.cache.Account)null)));
            result.Asks.AddRange(Levels(book.GetAskBook((com.TalnoNor.Trading.cache.Account)null)));
            return result;
        }

        private static IEnumerable<DepthLevel> Levels(global::Charting3.QuoteCacheBase side)
        {
            if (side == null)
                return new DepthLevel[0];
            return side.GetSortedItems().Where(i => i?.QuoteMessage != null).Select(i => new DepthLevel
            {
                Price = i.RoundedPrice,
                Size = i.QuoteMessage.Size,
                MarketMaker = i.QuoteMessage.MMID,
                Time = i.QuoteMessage.cTime.ToString("dd.MM.yyyy H:mm:ss.fff")
            });
        }
    }
}
