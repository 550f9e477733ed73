namespace EntitlementSubscriptions
{
    /// <summary>
    /// Where the user stands with a product, as the products panel reads it: not subscribed, a request
    /// being processed, or subscribed (ProductEntitlement.IsPending / IsSubscribed).
    /// </summary>
    public enum SubscribeStatus
    {
        NotSubscribed,
        Pending,
        Subscribed
    }
}
