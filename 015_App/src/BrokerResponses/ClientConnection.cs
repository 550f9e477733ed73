namespace BrokerResponses
{
    /// <summary>
    /// One of the session's connections with its state in the status bar's terms (ConnectionList.ConnectionStatesList):
    /// Trading while the connection is connected, else Disconnected.
    /// </summary>
    public class ClientConnection
    {
        private readonly Connections.VendorConnection connection;

        public ClientConnection(Connections.VendorConnection connection)
        {
            this.connection = connection;
        }

        public Connections.VendorConnection Connection
        {
            get { return connection; }
        }

        public ConnectionState StateValue()
        {
            return connection != null && connection.GetState() == Connections.ConnectionState.Connected
                ? ConnectionState.Trading
                : ConnectionState.Disconnected;
        }
    }
}
