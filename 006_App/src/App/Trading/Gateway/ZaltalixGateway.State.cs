using System;
using System.Collections.Generic;
using App.Messaging;
using com.TalnoNor.Trading.util;
using LorbeVik.Connection;
using TradingGateway;
using OrderTracker = App.Messaging.MessageCaches;
using GatewaySession = App.Messaging.MessageProcessor;
using MessageDecoder = App.Decoders.ClientContext;
using RequestWrapper = App.Messaging.OrderMatcher;
using ConnectionHandler = Connections.ConnectionHandler;

namespace App.Trading.Gateway
{
    /// <summary>
    /// The per-server processor's state: the session that holds the socket, the decoder of what
    /// arrives, the trackers of requests awaiting an answer, and the managers of history, reports,
    /// orders and quotes, all created with the processor. The facade that created the cluster is
    /// the processor's listener and its history host.
    /// </summary>
    public partial class ZaltalixGateway
    {
        private readonly GatewaySession session;

        private readonly OrderTracker orderCache;

        private readonly MessageDecoder messageDecoder;

        private readonly HeartbeatChecker heartbeat;

        private readonly OrderManager orderManager;

        private readonly QuoteManager quoteManager;

        /// <summary>
        /// Hands each frame the socket reads to DecodeBinary.
        /// </summary>
        private readonly ParentPushAdapter quoteCache;

        private readonly StreamProcessorSettings riskSettings;

        /// <summary>
        /// The rules the lot limits are applied under when they are published (none are set).
        /// </summary>
        private object riskTarget;

        private object riskSender;

        private object riskCache;

        /// <summary>
        /// Order requests sent and not yet answered, newest first (see MatchPendingOrder).
        /// </summary>
        private readonly List<RequestWrapper> pendingRequests = new List<RequestWrapper>();

        /// <summary>
        /// Null for the streams the cluster processor creates: their messages reach the terminal only
        /// through MessageNotified, which the cluster processor filters and forwards (one block-transfer
        /// end for all streams, quotes only from quote streams).
        /// </summary>
        private readonly App.Alerts.ConnectionBase parentListener = null;

        private readonly VendorGateway historyHost;

        private ServerConnectionMode mode;

        /// <summary>
        /// What the last Connect was given, for Reconnect.
        /// </summary>
        private global::Connections.ParamsBase lastParameters;

        private bool blockTransferActive;

        private bool historyReload;

        private ConnectionHandler onConnect;

        private ConnectionHandler onDisconnect;

        private GatewayMessageHandler messageNotified;

        private global::Connections.TraceMessageHandler messageSndRcv;

        private global::Connections.ConnectionMessageHandler vendorMessage;

        /// <summary>
        /// Raised when the session has logged on (the cluster processor waits for its trade
        /// stream's logon).
        /// </summary>
        public Action<ZaltalixGateway> OnLoggedOn;

        /// <summary>
        /// Whether the heartbeat pings the server itself; a stream without a session (the
        /// session-less and first-login processors) only answers.
        /// </summary>
        internal bool ezf;

        /// <summary>
        /// The history and report managers (ZaltalixGateway.History.cs).
        /// </summary>
        partial void CreateHistoryManagers();

        public ZaltalixGateway(string name, ServerConnectionMode mode, VendorGateway parent)
            : base(name, true)
        {
            this.mode = mode;
            this.historyHost = parent;
            this.ezf = mode != ServerConnectionMode.None;
            this.orderCache = new OrderTracker(this);
            this.heartbeat = new HeartbeatChecker(this, this.orderCache);
            this.session = new GatewaySession(this, this.orderCache, this.heartbeat);
            this.session.LogonCompleted += this.OnSessionChanged;
            // The level 1 decoder reads the quote manager's table when the decoder is built.
            this.quoteManager = new QuoteManager(this);
            this.messageDecoder = new MessageDecoder(this);
            this.quoteCache = new ParentPushAdapter(this);
            this.CreateHistoryManagers();
            this.orderManager = new OrderManager(this, this.orderCache);
            this.riskSettings = new StreamProcessorSettings(this);
        }

        /// <summary>
        /// Logs on again with the parameters of the last Connect.
        /// </summary>
        public global::Connections.StatusBase Reconnect()
        {
            return this.session.Connect(this.lastParameters);
        }
    }
}
