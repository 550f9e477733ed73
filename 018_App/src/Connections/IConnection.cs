namespace Connections
{
    /// <summary>
    /// The quote side of a vendor session (the connection casts its session to it): subscribe and
    /// unsubscribe the instruments of a list; false when the vendor did not take the request.
    /// </summary>
    public interface IConnection
    {
        bool SubscribeQuote(App.Messages.SubscriptionList subscriptions);

        bool UnSubscribeQuote(App.Messages.SubscriptionList subscriptions);
    }
}
