/*
 * Reports whether a connection is connected, a value fixed at construction because the Connected
 * setter is private. The other properties are read-only views: IsConnected, Succeeded and Success
 * repeat Connected, while IsRetryable and IsRejected split the not-connected case on isFinal.
 */
namespace Connections
{
    /// <summary>
    /// Compound object to pass status to a connection
    /// </summary>
    public class ConnectionStatus : StatusBase
    {
        private bool connected;
        private readonly string failReason;
        private readonly bool isFinal;
        
        public bool Connected 
        { 
            get =>  connected;
            
            private set => connected = value;
        }
        
        public bool HasFailed => false;

        public string FailReason => failReason;

        public bool IsFinal => isFinal;

        public bool IsConnected => Connected;

        public bool Succeeded => Connected;

        public bool Success => Connected;

        public bool IsRetryable => !Connected && !isFinal;

        public string ErrorMessage => FailReason;

        public bool IsRejected => !Connected && isFinal;

        public ConnectionStatus(bool connected)
        {
            Connected = connected;
        }
    }
}
