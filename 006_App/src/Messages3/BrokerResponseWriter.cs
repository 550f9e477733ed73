namespace Messages3
{
    /// <summary>
    /// A message the server pushes to a stream, dispatched by its kind.
    /// </summary>
    internal abstract class BrokerResponseWriter
    {
        public abstract BrokerMessageType GetMessageType();
    }
}
