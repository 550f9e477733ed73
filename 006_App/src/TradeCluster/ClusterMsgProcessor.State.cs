using System.Threading;
using App.Trading.Gateway;
using LorbeVik.Connection;
using TradingGateway;
using ClusterConnectParams = Connections.ConnectionParams;

namespace TradeCluster
{
    /// <summary>
    /// The cluster processor's state: the facade that created it, the login-only processor that
    /// later stands for the first trade stream, the streams of the nodes, the cluster's tokens and
    /// servers from the first login, and the timer that refreshes the tokens.
    /// </summary>
    public partial class ClusterMsgProcessor
    {
        /// <summary>
        /// The first-connection time-out of the resources ("general.FirstConnectionTimeOutInMilliseconds"),
        /// null when they set none.
        /// </summary>
        private static int? m_iFirstConnectionTimeOut;

        private readonly VendorGateway _parent;

        /// <summary>
        /// The history reloads already asked for (shared by the history streams).
        /// </summary>
        internal readonly Trading.History.ReloadRequestTracker m_historyIdCache;

        private readonly ClusterStreamRegistry m_pMessagesProcessorSelector;

        private ZaltalixGateway _firstConnectionProcessor;

        private ClusterAuthData m_addressAndAuthorizationData;

        private ClusterLoginInfo m_connectReconnectInfo;

        private ClusterConnectParams _savedParameters;

        /// <summary>
        /// Set once the first trade stream has logged on; Connected reports it.
        /// </summary>
        private bool m_bInited;

        /// <summary>
        /// The login answer said quote and history nodes are reached without SSL.
        /// </summary>
        private bool m_noConvertConnection;

        private ServerConnectionMode _mode;

        private App.Alerts.ConnectionBase _oExternalMessageListener;

        private Timer m_tokenTimer;

    }
}
