/*
 * Terminal message whose Code is fixed to req_access_level. It stores a bar collection, a history
 * request and a cancellation token as plain settable properties.
 */
using Charting3;
using System.Threading;

namespace Connections
{
    public class ClientSession : TerminalMessage
    {
        public override MessageType2 Code { get { return MessageType2.req_access_level; } }

        private IBarCollection connection;
        public IBarCollection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        private HistoryRequest transport;
        public HistoryRequest Transport
        {
            get { return transport; }
            set { transport = value; }
        }

        /// <summary>
        /// If left unset, this is default(CancellationToken), which can never be canceled.
        /// </summary>
        private CancellationToken cancelToken;
        public CancellationToken CancelToken
        {
            get { return cancelToken; }
            set { cancelToken = value; }
        }
    }
}
