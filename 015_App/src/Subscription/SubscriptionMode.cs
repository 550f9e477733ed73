namespace Subscription
{
    /// <summary>
    /// How the strategy subscription screen is opened: Subscribe walks the details, accounts and
    /// risk steps; Modify shows only the accounts step of an existing subscription (its first
    /// button unsubscribes); Prompted is Subscribe offered to the user unasked, and a Standard
    /// account that closes it without subscribing dismisses the strategy.
    /// </summary>
    public enum SubscriptionMode
    {
        Subscribe,
        Modify,
        Prompted
    }
}
