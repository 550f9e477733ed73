namespace com.TalnoNor.Trading.cache
{
    /// <summary>An order-history record arrived on a connection (the basket panel copies a refusal's text into its row).</summary>
    public delegate void OrderHistoryHandler(TradeHistory.DataCache2 sender, OrderHistory history);
}
