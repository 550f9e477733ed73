namespace TableAlerts
{
    /// <summary>
    /// The table alerts' name for closing a position: the order gateway's close request for it
    /// (OrderExecutor.CreateClosePositionMessage).
    /// </summary>
    internal static class ClosePositionNames
    {
        extension(OrderTypes.Position2 position)
        {
            public App.Messages.OrderDetailsMessage CreateCloseMessage(com.TalnoNor.Trading.util.PlacedFrom placedFrom)
            {
                // Both PlacedFrom enums keep the same fixed numbers (TABLE_ALERT = 1 in each).
                return Indicators.OrderExecutor.CreateClosePositionMessage(position, (Charting.ActiveTradeManager.PlacedFrom)(int)placedFrom);
            }
        }
    }
}
