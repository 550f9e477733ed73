namespace TableAlerts
{
    /// <summary>
    /// The cancel request a table alert sends for an order: the order gateway's cancel message (as the
    /// position's protection orders and the order panels cancel), answered through the callback.
    /// </summary>
    internal static class CancelOrderBuilder
    {
        public static App.Messages.GroupedOrderMessage Create(OrderTypes.ProtectiveOrder order, Connections.ResultCallback callBack, Charting.NotifyingFlag cancelRequestObject, com.TalnoNor.Trading.util.PlacedFrom placedFrom)
        {
            // Both PlacedFrom enums keep the same fixed numbers (TABLE_ALERT = 1 in each).
            return Indicators.OrderExecutor.CreateCancelOrderMessage(order, callBack, cancelRequestObject, (Charting.ActiveTradeManager.PlacedFrom)(int)placedFrom);
        }
    }
}
