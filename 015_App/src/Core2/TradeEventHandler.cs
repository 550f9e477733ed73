namespace Core2
{
    /// <summary>A trade (an execution) of a connection's trade cache arrived or changed; the asset panels follow them.</summary>
    public delegate void TradeEventHandler(TradeHistory.DataCache2 sender, global::Trading.Orders.TradeExecution trade);
}
