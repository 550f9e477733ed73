namespace TableAlerts
{
    /// <summary>
    /// The table alerts' name for the data cache an order or position belongs to (its connection sends
    /// the alert's cancel and close requests).
    /// </summary>
    internal static class PositionBaseOwnerNames
    {
        extension(OrderTypes.PositionBase position)
        {
            public TradeHistory.DataCache2 Owner => position.GetDataCache();
        }
    }
}
