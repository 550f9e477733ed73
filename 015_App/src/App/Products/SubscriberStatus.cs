namespace App.Products
{
    /// <summary>
    /// The market-data subscriber status of the session's user (the session value
    /// VALUE_MARKET_DATA_SUBSCRIBER_STATUS: 0 not chosen, 1 professional, 2 non-professional, 3 free);
    /// the product cards show the price that applies to it.
    /// </summary>
    public enum SubscriberStatus
    {
        NOT_SELECTED = 0,
        PRO = 1,
        NON_PRO = 2,
        FREE = 3
    }
}
