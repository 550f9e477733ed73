namespace BrokerResponses
{
    /// <summary>
    /// A client connection's state as the status bar's trading lock reads it (ClientConnection.StateValue): not
    /// connected, or connected and so trading through it.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected = 0,
        Trading = 1,
    }
}
