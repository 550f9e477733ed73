using System;
using System.Threading;

namespace App.Messaging
{
    /// <summary>
    /// What the session keeps besides its connection state: the processor it serves, the numeric
    /// id of its session (shared with the history streams of a cluster), and the external
    /// resource id the logon carries.
    /// </summary>
    internal partial class MessageProcessor
    {
        /// <summary>
        /// The kind of terminal the logon says this is.
        /// </summary>
        internal enum ClientType
        {
            DesktopTT = 0,
            RadarPro = 1
        }

        /// <summary>
        /// The per-server processor this session serves (see ParentConnection).
        /// </summary>
        private readonly App.Trading.Gateway.ZaltalixGateway aaz;

        /// <summary>
        /// The external resource id of the terminal's resources ("general.ExternalResourceID"),
        /// null when they name none.
        /// </summary>
        private static byte? externalResourceId;

        private int sessionId = int.MaxValue;

        /// <summary>
        /// The id the server gave the logged-on user (int.MaxValue before a logon); a cluster sets
        /// it on a history stream to the id of a stream already logged on.
        /// </summary>
        internal int SessionId
        {
            get
            {
                if (this.sessionId == int.MaxValue && this.sessionHolder != null && this.sessionHolder.Pin.HasValue)
                {
                    return this.sessionHolder.Pin.Value;
                }
                return this.sessionId;
            }
            set
            {
                this.sessionId = value;
            }
        }

        /// <summary>
        /// Connects on a pool thread and returns at once; the callback, when given, runs once the
        /// connect has ended.
        /// </summary>
        internal void BeginConnect(AsyncCallback callback, App.Trading.Gateway.ConnectionSettings connectionsParameters)
        {
            ThreadPool.QueueUserWorkItem(delegate (object state)
            {
                this.Connect(connectionsParameters);
                if (callback != null)
                {
                    callback(null);
                }
            });
        }
    }
}
