namespace Connections
{
    /// <summary>
    /// Compound object to pass status to a connection
    /// </summary>
    public class ConnectionStatus : StatusBase
    {
        /// <summary>
        /// failReason and isFinal are never assigned, so they stay null and false.
        /// </summary>
        private bool connected;
        private readonly string failReason;
        private readonly bool isFinal;
        
        public bool Connected 
        { 
            get =>  connected;
            
            private set => connected = value;
        }
        
        /// <summary>
        /// Always false.
        /// </summary>
        public bool HasFailed => false;

        public string FailReason => failReason;

        public bool IsFinal => isFinal;

        public ConnectionStatus(bool connected)
        {
            Connected = connected;
        }
    }
}
