namespace Indicators
{
    public partial class ScriptIndicator
    {
        /// <summary>
        /// Hands a quote of the script's own instrument to the script (its QuoteArrived handlers), as the
        /// instrument's quote listener does; the back-tester calls it with the replayed quotes.
        /// </summary>
        public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            QuoteArrived?.Invoke(message);
        }
    }
}
