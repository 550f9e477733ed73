namespace App.Messaging
{
    /// <summary>
    /// How a connection through the HTTP proxy is made: how long to wait for the proxy's answer to
    /// the tunnel request, in milliseconds.
    /// </summary>
    internal class ProxyOptions
    {
        public int Timeout = 15000;
    }
}
