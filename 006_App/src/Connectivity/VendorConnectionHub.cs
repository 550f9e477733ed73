/*
 * Presents a vendor trading connection as one object that implements the client, quote, history
 * and listener interfaces, and forwards each call to an inner client chosen by the working mode.
 * The "TESTER" mode binds the client, quote and history roles once to the shared trade server
 * emulator. Every other mode leaves those roles null until Connect builds a cluster message
 * processor. Whenever an inner client is attached, the hub subscribes itself to that client's
 * messages and events and re-raises them to its own listeners and subscribers; detaching reverses
 * this and clears all three roles. In the non-tester mode some outgoing request types go to quote
 * and trade emulation instead of the client, and ResolveProcessor chooses which quote connection
 * should serve a given login connection.
 */
namespace Connectivity {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using com.TalnoNor.Trading.commons.api;
    using com.TalnoNor.Trading.message;
    using com.TalnoNor.Trading.enums;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.commons.connection;
    using com.TalnoNor.Trading.vendorxml.request;
    using com.TalnoNor.Trading.vendorxml.response;
    using com.TalnoNor.Trading.vendorxml.response._object;
    using LorbeVik.Connection;
    using TradeLogicCommonBase;
    using TradeLogicVendorMessages;
    using App.Cluster;
    using App.Trading.Calc;
    using MessageContent;
    using Messaging2;

    /// <summary>
    /// Most members forward through a null-conditional call on the current role, so with no client
    /// attached they return null or false, or do nothing.
    /// </summary>
    internal class VendorConnectionHub : IGarrivikProvider, IPFSProviderQuote, DataStream, IDisposable, IPFSClient,
        IPFSProviderHistory, IPFSProviderListener, IEmulatorProvider, IReloadHistoryIdCacheProvider {
        private enum ConnectionMode {
            GARRIVIK_COMMON = 0,
            GARRIVIK_LEGACY = 1
        }

        /// <summary>
        /// Consumers of message callbacks from the inner client. AddListener rejects duplicates,
        /// and the list is enumerated directly when a message arrives, so a listener must not add
        /// or remove listeners from inside newMessage, or the enumeration throws.
        /// </summary>
        private List<IPFSProviderListener> _listeners;
        /// <summary>
        /// Fixed at construction; it decides both how the inner client is created and how
        /// SendMessageToVendor routes requests.
        /// </summary>
        private ConnectionMode _mode;
        private ServerConnectionMode _serverMode;
        private bool _routingEnabled;
        /// <summary>
        /// _client, _rps and _history always refer to the same object: they are set together when a
        /// client is attached and cleared together by removeListeners.
        /// </summary>
        private IPFSClient _client;
        private IPFSProviderQuote _rps;
        private IPFSProviderHistory _history;

        /// <summary>
        /// Yields the cluster processor's token, or null in tester mode and before the first
        /// Connect in the other mode.
        /// </summary>
        internal string EmulatorLabel {
            get { return (_client as ClusterMessageProcessor)?.Token; }
        }

        public VendorConnectionHub(string workingMode) {
            _listeners = new List<IPFSProviderListener>();

            // Only the exact string "TESTER" selects the common mode; any other value, null
            // included, selects the legacy mode.
            _mode = workingMode == "TESTER" ? ConnectionMode.GARRIVIK_COMMON : ConnectionMode.GARRIVIK_LEGACY;
            // In tester mode this attaches the emulator at once; in the other mode it does
            // nothing, so the roles stay null until Connect.
            setProviderTypeByMode();
        }

        /// <summary>
        /// Runs once, before the first instance is created or any static member is used, so the
        /// message view factory is registered ahead of any message handling.
        /// </summary>
        static VendorConnectionHub() {
            MessageViewBase.RegisterFactory();
        }

        /// <summary>
        /// The inner client is disposed before its handlers are removed, and removeListeners then
        /// nulls every role, so after Dispose Connected is false and the forwarding members return
        /// null or false.
        /// </summary>
        public void Dispose() {
            ((IDisposable) _client)?.Dispose();
            removeListeners();
        }

        public void InitRules(Rules ruleSet) {
            (_client as DataStream)?.InitRules(ruleSet);
        }

        #region Implementation of DataStream

        public ServerConnectionMode Mode {
            get { return _serverMode; }
            set { _serverMode = value; }
        }

        /// <summary>
        /// Adding a listener that is already present is ignored, so each listener receives a given
        /// message once.
        /// </summary>
        public void AddListener(IPFSProviderListener listener) {
            if (!_listeners.Contains(listener)) {
                _listeners.Add(listener);
            }
        }

        public void RemoveListener(IPFSProviderListener listener) {
            if (_listeners.Contains(listener)) {
                _listeners.Remove(listener);
            }
        }

        public event NumberOfMessagesSndRcvHandler OnMessageSndRcv = null;

        public bool Connected {
            get {
                // False when no client is attached, as well as when the client reports that it is
                // not connected.
                return Connection(_client);
            }
        }

        public string VendorName {
            get {
                // Falls back to a fixed text when there is no client, or when the client is not a
                // DataStream or reports no name.
                return (_client as DataStream)?.VendorName ?? "Unknown VeldeVo name";
            }
        }

        /// <summary>
        /// Passed to the history emulation by SendMessageToVendor in the non-tester mode; only code
        /// in the same assembly can change it.
        /// </summary>
        public bool RoutingEnabled {
            get { return _routingEnabled; }
            internal set { _routingEnabled = value; }
        }

        public ConnectionResult Reconnect() {
            return _client.Reconnect();
        }

        /// <summary>
        /// In cluster mode each Connect builds a new cluster processor and attaches handlers to it.
        /// A processor created by an earlier call is disposed and its handlers are removed first.
        /// </summary>
        public ConnectionResult Connect(ConnectionParameters parameters) {
            // In tester mode no new client is built, so repeated calls reuse the emulator that the
            // constructor attached.
            switch (_mode) {
                case ConnectionMode.GARRIVIK_COMMON:
                    return _client.Connect(parameters);
                default:
                    createClusterProvider();
                    return _client.Connect(parameters);
            }
        }

        public void Disconnect(DisconnectReason reason) {
            (_client as DataStream)?.Disconnect(reason);
        }

        /// <summary>
        /// The tester mode sends every message to the emulator client. The other mode handles eight
        /// request and response types through static quote and trade emulation and sends only the
        /// remaining types to the cluster client.
        /// </summary>
        public void SendMessageToVendor(VendorMessage message) {
            switch (_mode) {
                case ConnectionMode.GARRIVIK_COMMON:
                    _client?.SendMessageToVendor(message);
                    break;
                case ConnectionMode.GARRIVIK_LEGACY:
                    // Each cast assumes that the reported message type matches the concrete
                    // message class; a mismatch throws InvalidCastException.
                    switch (message.VendorMessageType()) {
                        case VendorMessageTypes.QUOTE_REQUEST:
                            QuoteEmulation.EmulateQuoteRequest(
                                (VendorMessageQuoteRequest) message);
                            break;
                        case VendorMessageTypes.GET_HISTORY_REQUEST:
                            // The history emulation is the only emulation call that receives
                            // RoutingEnabled.
                            TradeEmulation.EmulateGetHistory(
                                (VendorMessageGetHistoryRequest) message,
                                RoutingEnabled);
                            break;
                        case VendorMessageTypes.UNSUBSCRIBE_QUOTE_REQUEST:
                            QuoteEmulation.EmulateUnsubscribeQuote(
                                (VendorMessageUnsubscribeQuoteRequest) message);
                            break;
                        case VendorMessageTypes.PLACE_ORDER_REQUEST:
                            TradeEmulation.EmulatePlaceOrder(
                                (VendorMessagePlaceOrderRequest) message);
                            break;
                        case VendorMessageTypes.ORDER_REPLACE_REQUEST:
                            TradeEmulation.EmulateReplaceOrder(
                                (VendorMessageOrderReplaceRequest) message);
                            break;
                        case VendorMessageTypes.POSITION_ROLLBACK_RESPONSE:
                            TradeEmulation.EmulatePositionRollback(
                                (VendorMessagePositionRollbackResponse) message);
                            break;
                        case VendorMessageTypes.CLOSE_POSITION_RESPONSE:
                            TradeEmulation.EmulateClosePosition(
                                (VendorMessageClosePositionResponse) message);
                            break;
                        case VendorMessageTypes.OPEN_POSITION_RESPONSE:
                            TradeEmulation.EmulateOpenPosition(
                                (VendorMessageOpenPositionResponse) message);
                            break;
                        default:
                            _client?.SendMessageToVendor(message);
                            break;
                    }

                    break;
            }
        }

        public event VendorMessageHandler VendorMessage;

        public event DisconnectedHandler OnDisconnect;

        public event ConnectedHandler OnConnect;

        #endregion

        public bool SubscribeQuote(ISubscribeQuoteRequest subscribeVendorMessage) {
            // Returns false when no quote provider is attached.
            return _rps?.SubscribeQuote(subscribeVendorMessage) ?? false;
        }

        public bool UnSubscribeQuote(ISubscribeQuoteRequest subscribeVendorMessage) {
            return _rps?.UnSubscribeQuote(subscribeVendorMessage) ?? false;
        }

        public IVendorMessageSubscribeQuoteResponse GetReport(IGetReportRequest paramsTable) {
            return _client?.GetReport(paramsTable);
        }

        public VendorMessageResponse PlaceOrder(IPlaceOrderRequest placeOrderMessage) {
            return _client?.PlaceOrder(placeOrderMessage);
        }

        public VendorMessageResponse CancelOrder(ICancelOrderRequest cancelOrderMessage) {
            return _client?.CancelOrder(cancelOrderMessage);
        }

        public VendorMessageResponse ReplaceOrder(IReplaceOrderMessage replaceOrderMessage) {
            return _client?.ReplaceOrder(replaceOrderMessage);
        }

        public VendorMessageResponse RollbackPosition(IPositionRollbackRequest rollbackPositionMessage) {
            return _client?.RollbackPosition(rollbackPositionMessage);
        }

        public VendorMessageResponse ClosePosition(IClosePositionRequest closePositionMessage) {
            return _client?.ClosePosition(closePositionMessage);
        }

        public void GetMargin(GetMarginsRequest request) {
            _client?.GetMargin(request);
        }

        public List<IVendorMessageTrade> GetHistory(IVendorMessageGetHistoryRequest historyParams) {
            return _history?.GetHistory(historyParams);
        }

        // Listeners of messages from the Vendor TS

        #region Implementation of IPFSProviderListener

        public void newMessage(object sender, Message message) {
            // The message is re-raised with the hub as sender, so listeners see the hub rather
            // than the inner client.
            fireMessageEvent(this, message);
        }

        #endregion

        private void fireMessageEvent(object sender, Message message) {
            foreach (var listener in _listeners) {
                listener.newMessage(sender, message);
            }
        }

        private void setProviderTypeByMode() {
            if (_mode == ConnectionMode.GARRIVIK_COMMON) {
                IGarrivikProvider emulatorProvider = TradeServerEmulator.Instance;
                _client = emulatorProvider;
                _rps = emulatorProvider;
                _history = emulatorProvider;
                addListeners();
            }
        }

        /// <summary>
        /// The guard makes this a no-op in tester mode, so the emulator attached by the constructor
        /// is kept there.
        /// </summary>
        private void createClusterProvider() {
            if (_mode == ConnectionMode.GARRIVIK_LEGACY) {
                (_client as IDisposable)?.Dispose();
                removeListeners();
                // The processor receives the hub itself, and all three roles come from this one
                // object through casts that throw if it lacks any of the interfaces.
                DataStream clusterProcessor = new ClusterMessageProcessor(this);
                _client = (IPFSClient) clusterProcessor;
                _rps = (IPFSProviderQuote) clusterProcessor;
                _history = (IPFSProviderHistory) clusterProcessor;
                addListeners();
            }
        }

        /// <summary>
        /// Connection state, message count and disconnect events are re-raised with the inner
        /// client as sender, whereas VendorMessage and newMessage use the hub as sender.
        /// </summary>
        private void _ConnectEventHandler(DataStream sender, ConnectionState state) {
            OnConnect?.Invoke(sender, state);
        }

        private void _NumberOfMsgEventHandler(DataStream sender, NumberOfMessagesSndRcvState messageType) {
            OnMessageSndRcv?.Invoke(sender, messageType);
        }

        /// <summary>
        /// Subscribes the hub as a listener and to the four events of the current client. It must
        /// run after the roles are assigned, because it reads _client.
        /// </summary>
        private void addListeners() {
            DataStream client = _client;

            if (client != null) {
                client.AddListener(this);
                client.VendorMessage += _VendorMessageEventHandler;
                client.OnMessageSndRcv += _NumberOfMsgEventHandler;
                client.OnConnect += _ConnectEventHandler;
                client.OnDisconnect += _DisconnectedEventHandler;
            }
        }

        /// <summary>
        /// Undoes exactly the subscriptions that addListeners made on the current client, then
        /// clears all three roles even when no client was attached.
        /// </summary>
        private void removeListeners() {
            // Listeners of messages from the Vendor are removed
            DataStream client = _client;

            if (client != null) {
                client.RemoveListener(this);
                client.VendorMessage -= _VendorMessageEventHandler;
                client.OnMessageSndRcv -= _NumberOfMsgEventHandler;
                client.OnConnect -= _ConnectEventHandler;
                client.OnDisconnect -= _DisconnectedEventHandler;
            }

            _client = null;
            _rps = null;
            _history = null;
        }

        private void _DisconnectedEventHandler(DataStream sender) {
            OnDisconnect?.Invoke(sender);
        }

        private bool Connection(DataStream stream) {
            if (stream == null) return false;
            return stream.Connected;
        }

        private void _VendorMessageEventHandler(object sender, Hashtable message) {
            VendorMessage?.Invoke(this, message);
        }

        /// <summary>
        /// Picks the connection that should serve quotes for the given login processor, or returns
        /// null. An empty symbol cache on processor returns null at once. Only the flag
        /// combinations that set exactly one of CombineAccounts and SingleAccounts take the
        /// detailed path.
        /// </summary>
        internal VeldeVoConnection ResolveProcessor(VeldeVoConnection processor) {
            // Each flag is tested separately with a bitwise AND, so a Mode that holds both flags
            // sets both booleans.
            var isCombinedUser = (processor.Mode & AccountLogins.CombineAccounts) > 0;
            var isAutologin = (processor.Mode & AccountLogins.SingleAccounts) > 0;

            IPFSClient client = _client;
            IPFSProviderQuote rps = _rps;
            VeldeVoConnection fromLegacyQuoteBuilder = null;

            if (processor.ServerSymbolCache.Symbols.Count < 1)
                return null;

            // Example: a Mode with only CombineAccounts gives common work mode, and one with only
            // SingleAccounts gives legacy work mode. With both set, neither is true and the else
            // branch returns processor.
            bool isCommonWorkMode = isCombinedUser && !isAutologin;
            bool isLegacyWorkMode = isAutologin && !isCombinedUser;

            if (isCommonWorkMode || isLegacyWorkMode) {
                List<VeldeVoConnection> quoteBuilders = new List<VeldeVoConnection>();

                // When the quote role is itself a connection, it is the only candidate; otherwise
                // candidates come from the cluster processor's quote streams.
                if (rps is VeldeVoConnection quotesFromCommonProvider) {
                    // A replaying quote connection makes the whole call return null in either work
                    // mode, before any rules are stored.
                    if (quotesFromCommonProvider.IsReplaying)
                        return null;

                    if (isCommonWorkMode) {
                        quoteBuilders.Add(quotesFromCommonProvider);
                        // In common work mode the result is the last ready builder seen, or null
                        // if no builder is ready.
                        fromLegacyQuoteBuilder = quotesFromCommonProvider.IsReady
                            ? quotesFromCommonProvider
                            : null;
                    }
                } else {
                    // If the client is another hub, its inner cluster processor is used, one level
                    // deep only.
                    VendorConnectionHub hub = client as VendorConnectionHub;
                    ClusterMessageProcessor clusterProcessor = hub != null
                        ? hub._client as ClusterMessageProcessor
                        : client as ClusterMessageProcessor;

                    if (clusterProcessor != null) {
                        // Streams that are not a VeldeVoConnection are skipped. Example: with
                        // stream A ready and stream B not ready, both become builders and A is the
                        // result; if both are ready, the later stream B wins. Any replaying stream
                        // still returns null, even after earlier streams were collected.
                        foreach (IGarrivikProvider dataProvider in clusterProcessor.GetQuoteStreams()) {
                            if (dataProvider is VeldeVoConnection fromLegacyQuotes) {
                                if (fromLegacyQuotes.IsReplaying)
                                    return null;
                                if (isCommonWorkMode) {
                                    quoteBuilders.Add(fromLegacyQuotes);
                                    if (fromLegacyQuotes.IsReady)
                                        fromLegacyQuoteBuilder = fromLegacyQuotes;
                                }
                            }
                        }
                    }
                }

                // Each symbol in processor's cache becomes one GARRIVIKAsk stored on every
                // builder, even when no builder is ready and the method will return null. With
                // three symbols and two builders, StoreServerRule runs six times.
                if (isCommonWorkMode && quoteBuilders.Count > 0) {
                    foreach (KeyValuePair<int, string> kvp in processor.ServerSymbolCache.Symbols) {
                        GARRIVIKAsk ask = new GARRIVIKAsk();
                        ask.veldeVo = kvp.Key;
                        ask.askLine = kvp.Value;

                        for (int i = 0; i < quoteBuilders.Count; i++) {
                            quoteBuilders[i].StoreServerRule(ask);
                        }
                    }
                }

                // In legacy work mode the result is processor itself, but only when the client is
                // a ready connection with symbols, or a cluster processor with at least one ready
                // login stream that holds symbols; otherwise the result stays null.
                if (isLegacyWorkMode) {
                    if (client is VeldeVoConnection fromCommonQuotes) {
                        if (fromCommonQuotes.IsReady &&
                            fromCommonQuotes.ServerSymbolCache.Symbols.Count > 0) {
                            fromLegacyQuoteBuilder = processor;
                        }
                    } else if (client is ClusterMessageProcessor legacyProvider) {
                        foreach (IGarrivikProvider loginStream in legacyProvider.GetLoginStreams()) {
                            // The cast requires every login stream to be a VeldeVoConnection, and
                            // the search stops at the first stream that qualifies.
                            VeldeVoConnection dataProvider = (VeldeVoConnection) loginStream;
                            if (dataProvider.IsReady &&
                                dataProvider.ServerSymbolCache != null &&
                                dataProvider.ServerSymbolCache.Symbols.Count > 0) {
                                fromLegacyQuoteBuilder = processor;
                                break;
                            }
                        }
                    }
                }
            } else {
                // With both flags or neither flag set, all readiness and replay checks are
                // skipped.
                fromLegacyQuoteBuilder = processor;
            }

            return fromLegacyQuoteBuilder;
        }

        public IEmulateTradeServer GetTradeServerEmulator() {
            // Returns null whenever the current client is not a TradeServerEmulator, for example a
            // cluster processor or no client at all.
            return _client as TradeServerEmulator;
        }

        /// <summary>
        /// Goes straight to the client and bypasses the emulation switch in SendMessageToVendor, so
        /// even the intercepted types reach the client. The cast to VendorMessage throws if msg is
        /// not one.
        /// </summary>
        internal void SendRawMessage(StreamMessage msg) {
            (_client as DataStream)?.SendMessageToVendor((VendorMessage) msg);
        }

        public IReloadHistoryIdCache GetReloadHistoryIdCache() {
            // Null unless a cluster processor is attached.
            return (_client as ClusterMessageProcessor)?.ReloadHistoryIdCache;
        }
    }
}
