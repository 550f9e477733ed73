/*
 * Holds one server connection's address, session token, connection mode and message processor, all
 * set by the constructor, along with a worker thread and a handler that callers may assign at any
 * time.
 */
using System.Threading;
using App.Messaging;
using LorbeVik.Connection;

namespace ClusterConnection
{
    internal partial class ConnectionInfo
    {
        private string address;

        internal Thread Worker;

        internal App.Messaging.ConnectionHandler Handler
        {
            get
            {
                return this.handler;
            }
            set
            {
                this.handler = value;
            }
        }

        private readonly string sessionToken;

        private readonly ServerConnectionMode mode;

        internal string SessionToken
        {
            get
            {
                return sessionToken;
            }
        }

        internal ServerConnectionMode Mode
        {
            get
            {
                return mode;
            }
        }

        internal App.Messaging.MessageProcessor2 Stream
        {
            get
            {
                return stream;
            }
        }

        internal string Address
        {
            get
            {
                return this.address;
            }
            private set
            {
                this.address = value;
            }
        }

        /// <summary>
        /// Address is written through its private setter; the token, mode and stream fields are
        /// readonly, so those three cannot change after construction.
        /// </summary>
        internal ConnectionInfo(string address, string sessionToken, ServerConnectionMode mode, MessageProcessor2 stream)
        {
            Address = address;
            this.sessionToken = sessionToken;
            this.mode = mode;
            this.stream = stream;
        }
    }
}
