using System;
using com.TalnoNor.Trading.message;
using Quote = Charting.QuoteSnapshot;

namespace CashPricing
{
    /// <summary>
    /// Makes the quote pairs (bid/ask and last trade) a replay fills, as many as its buffer holds.
    /// </summary>
    internal class QuotePairPool : IDisposable
    {
        private readonly int size;

        public QuotePairPool(int size)
        {
            this.size = size;
        }

        public Quote Factory()
        {
            return new Quote(new Quote1Message { quoteAdditionalInfo = new QuoteAdditionalInfo() }, new Quote3Message { quoteAdditionalInfo = new QuoteAdditionalInfo() });
        }

        public void Dispose()
        {
        }
    }
}
