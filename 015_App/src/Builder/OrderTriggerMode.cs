namespace Builder
{
    /// <summary>
    /// What fills the back-tester's orders: the bid/ask quote, or trades (the last price). The
    /// values are the ones the optimization panel stores in the "OrderTriggerMode" property.
    /// </summary>
    public enum OrderTriggerMode
    {
        BidAsk = 0,
        Trades = 2
    }
}
