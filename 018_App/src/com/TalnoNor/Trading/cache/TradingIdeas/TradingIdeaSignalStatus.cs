/*
 * States of a trading idea signal, coded 0 (Opened) to 5 (Expired) by declaration order.
 */
namespace com.TalnoNor.Trading.cache.TradingIdeas
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum TradingIdeaSignalStatus
    {
        Opened, Modified, Executed, Cancelled, CancelledInactive, Expired
    }
}
