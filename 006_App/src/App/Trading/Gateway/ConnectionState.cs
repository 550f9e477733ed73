namespace App.Trading.Gateway
{
    /// <summary>
    /// Where a frame transport is in its life: established once reading has started, closing once
    /// Disconnect has let the socket go.
    /// </summary>
    public enum ConnectionState
    {
        Closed,
        Established,
        Closing
    }
}
