/*
 * Serves quotes from a single group by wrapping one HistoricalQuoteSource, built with a group
 * count of 1, and forwarding every call to it. It uses the base's protected constructor, so the
 * base source lists stay empty.
 */
using System;
using com.TalnoNor.Trading.cash;
using AdditionalProperties;
using Quote = Charting.QuoteSnapshot;

namespace CashPricing
{
    class SingleGroupQuoteSource : QuoteAggregator
    {
        internal ITimeSource Source;

        internal SingleGroupQuoteSource(CashItemGroup group, string modellingShema, DateTime start, DateTime end)
        {
            com.TalnoNor.Trading.cash.PriceType[][] prices = ParseModellingSchema(modellingShema);
            Source = CreateSource(group, 1, prices, start, end);
        }

        public override Quote GetNewQuote()
        {
            return Source.GetNewQuote();
        }
        public override int GetCount()
        {
            return Source.GetCount();
        }
        public override void Reset()
        {
            if (Source != null) Source.Reset();
        }
        /// <summary>
        /// Clearing Source makes later Reset and Dispose calls do nothing.
        /// </summary>
        public override void Dispose()
        {
            if (Source != null)
            {
                Source.Dispose();
                Source = null;
            }
        }
    }
}
