using System.Collections;

namespace Connections
{
    /// <summary>
    /// The connection manager's "test connection" request: it carries the connection's settings, is sent through a
    /// vendor stream (which fills it before SendMessageToVendor returns) and comes back with the outcome and, on
    /// failure, the error text.
    /// </summary>
    public class ConnectionTestMessage : TerminalMessage
    {
        private ArrayList parameters = new ArrayList();
        private bool success;
        private string error;

        public override MessageType2 Code => MessageType2.ConnectionTestMessage;

        /// <summary>The connection's settings (its property items) the test connects with.</summary>
        public ArrayList GetParameters() => parameters;

        public void SetParameters(ArrayList value) => parameters = value ?? new ArrayList();

        public bool IsSuccess() => success;

        public void SetSuccess(bool value) => success = value;

        public string GetError() => error;

        public void SetError(string value) => error = value;
    }
}
