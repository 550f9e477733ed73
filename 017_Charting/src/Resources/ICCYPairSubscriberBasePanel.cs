namespace Resources
{
    /// <summary>A panel that subscribes to its currency pair's quotes (the order entry); named only in its class list.</summary>
    public interface ICCYPairSubscriberBasePanel
    {
    }
}
