namespace Instruments2
{
    /// <summary>
    /// Kinds of event-log entries (018's OrderTypes.QuoteField2) under the names the event panels compare with:
    /// ClientMsg, the messages about the client's trades (the trading kind: the log re-sends those to the client
    /// through its event sender), and Info, a plain information entry.
    /// </summary>
    public static class EventKind
    {
        public const OrderTypes.QuoteField2 ClientMsg = OrderTypes.QuoteField2.Trading;
        public const OrderTypes.QuoteField2 Info = OrderTypes.QuoteField2.Info;
    }
}
