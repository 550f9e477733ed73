/*
 * Base instrument kinds with implicit codes 0 (Forex) to 7 (Forward); inserting a member renumbers
 * those after it.
 */
namespace com.TalnoNor.Trading.cache
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum BaseInstrumentType
    {
        Forex,
        Stocks,
        Options,
        Futures,
        Equity,
        Bond,
        ETF,
        Forward
    }
}
