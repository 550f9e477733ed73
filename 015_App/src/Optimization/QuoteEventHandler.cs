namespace Optimization
{
    /// <summary>A quote the back-test of the item replayed.</summary>
    internal delegate void QuoteEventHandler(com.TalnoNor.Trading.message.QuoteMessage quote, Builder.BackTestSettings item);
}
