namespace TableAlerts
{
    /// <summary>
    /// The table alerts' names for closing a position: the order gateway's close request for it
    /// (OrderExecutor.CreateClosePositionMessage), the callback the request answers through (its Venue), the
    /// close-confirmation setting and the handler of the server's reply.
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

        extension(App.Messages.OrderDetailsMessage message)
        {
            /// <summary>The callback the close request answers through.</summary>
            public Connections.ResultCallback Callback
            {
                get { return message.Venue; }
                set { message.Venue = value; }
            }
        }

        extension(com.TalnoNor.Trading.util.Utils)
        {
            /// <summary>The "confirm closing positions" setting (Utils.confirmClosePosition).</summary>
            public static bool ShowCloseConfirmation => com.TalnoNor.Trading.util.Utils.confirmClosePosition;

        }
    }
}
