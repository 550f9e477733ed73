namespace Optimization
{
    internal partial class ScriptRunner
    {
        private BacktestQuoteProcessor quoteProcessor;

        /// <summary>The simulated account the current back test trades on (null: no back test has one).</summary>
        internal BacktestAccount TradingAccount { get; set; }

        /// <summary>Takes the quotes of the back test: each goes to the panels (QuoteReceived) with the settings of the item under test.</summary>
        internal BacktestQuoteProcessor QuoteProcessor
        {
            get
            {
                if (quoteProcessor == null)
                    quoteProcessor = new BacktestQuoteProcessor(quote => QuoteReceived?.Invoke(quote, Settings));
                return quoteProcessor;
            }
        }
    }
}
