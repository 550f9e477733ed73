namespace com.TalnoNor.Trading.cache.TradingIdeas
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum TradingStrategySubscriptionStatus
    {
        NeedConfirmation, Subscribed, Removed,
        // Subscribed, but the strategy has no ideas to show yet.
        SubscribedToNoIdeasAvailable
    }
}
