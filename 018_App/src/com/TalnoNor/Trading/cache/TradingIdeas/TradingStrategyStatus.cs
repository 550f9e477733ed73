/*
 * Strategy states: Active (0, the default), Suspended or Removed.
 */
namespace com.TalnoNor.Trading.cache.TradingIdeas
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum TradingStrategyStatus
    {
        Active, Suspended, Removed
    }
}
