namespace OrderRequests
{
    /// <summary>
    /// The requests the order screens send: an order's cancel, as the order executor builds it
    /// (Indicators.OrderExecutor.CreateCancelOrderMessage). A screen's cancel token (OrderEntry.CancelRequest) rides
    /// with the message as its flag: the token is pending while the flag's value is set.
    /// </summary>
    public static class RequestFactory
    {
        public static App.Messages.GroupedOrderMessage CreateCancelParams(OrderTypes.ProtectiveOrder order, Connections.ResultCallback callback, OrderEntry.CancelRequest cancelRequest, com.TalnoNor.Trading.util.PlacedFrom placedFrom)
        {
            Charting.NotifyingFlag flag = null;
            if (cancelRequest != null)
            {
                flag = new Charting.NotifyingFlag { IsActive = true };
                Charting.NotifyingFlag sent = flag;
                flag.ValueChanged += () => cancelRequest.SetPending(sent.Value);
            }
            // Both PlacedFrom enums keep the same numbers.
            return Indicators.OrderExecutor.CreateCancelOrderMessage(order, callback, flag, (Charting.ActiveTradeManager.PlacedFrom)(int)placedFrom);
        }
    }
}
