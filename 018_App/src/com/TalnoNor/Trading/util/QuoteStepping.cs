namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// How a back test's replay steps through its quotes: freely, held until the user lets the next quote
    /// go, or one quote at a time waiting until the strategy has processed it.
    /// </summary>
    public enum QuoteStepping
    {
        Off,
        Manual,
        AfterQuote
    }
}
