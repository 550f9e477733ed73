namespace App.Messaging
{
    /// <summary>
    /// A transport found its socket gone; the sender is the transport.
    /// </summary>
    public delegate void ConnectionLostHandler(object sender);
}
