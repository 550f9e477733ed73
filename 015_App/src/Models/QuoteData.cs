using System;
using Charting3;

namespace Models
{
    /// <summary>One stored bid/ask quote of the local history, as the history viewers show it.</summary>
    public class QuoteData
    {
        public QuoteData(BaseInterval quote)
        {
            Time = quote.LeftTime;
            BidPrice = quote.Values.Length > 0 ? quote.Values[0] : double.NaN;
            AskPrice = quote.Values.Length > 1 ? quote.Values[1] : double.NaN;
            Volume = quote.Volume;
            SessionType = (int)quote.Session;
            LastQuoteId = quote.LastQuoteId ?? -1;
        }

        public DateTime Time { get; private set; }

        public double BidPrice { get; private set; }

        public double AskPrice { get; private set; }

        public double Volume { get; private set; }

        /// <summary>The session the quote came in (a MainTypes value).</summary>
        public int SessionType { get; private set; }

        /// <summary>The id of the last quote (-1: none).</summary>
        public int LastQuoteId { get; private set; }
    }
}
