using CandleSeries = Charting3.ChartHost;
using Quote = Charting.QuoteSnapshot;

namespace CashPricing
{
    internal partial class HistoricalQuoteSource
    {
        /// <summary>
        /// The ring buffer of made quotes, written by the generating thread and read by
        /// GetNewQuote; an empty slot is null.
        /// </summary>
        private Quote[] quotes;

        /// <summary>
        /// The quotes of the current bar, one a price type of the modelling scheme.
        /// </summary>
        private Quote[] barQuotes;

        private QuotePairPool quoteCache;

        /// <summary>
        /// The series the generating thread makes quotes from (the current slot's).
        /// </summary>
        private CandleSeries list;
    }
}
