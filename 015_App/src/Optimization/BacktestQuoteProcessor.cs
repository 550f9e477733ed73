namespace Optimization
{
    /// <summary>Takes the quotes a back test replays and hands each on to the panels showing the test.</summary>
    internal class BacktestQuoteProcessor
    {
        private readonly System.Action<com.TalnoNor.Trading.message.QuoteMessage> deliver;

        internal BacktestQuoteProcessor(System.Action<com.TalnoNor.Trading.message.QuoteMessage> deliver)
        {
            this.deliver = deliver;
        }

        internal void ProcessQuote(com.TalnoNor.Trading.message.QuoteMessage quote)
        {
            if (quote != null)
                deliver(quote);
        }
    }
}
