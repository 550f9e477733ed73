/*
 * Connection-layer contracts: state, message and request enums, many with numbered members plus
 * named aliases; ConnectionEndpoint, the base of the trade, quote and history session interfaces
 * here, with connect, reconnect and disconnect calls, listeners and events; StatusBase for a
 * connect attempt's outcome; the delegates those events use; and IWebSocketChannel for a WebSocket
 * transport. Connect and Reconnect hand back a StatusBase to inspect, while OnConnect,
 * OnDisconnect, VendorMessage and OnMessageSndRcv report what happens on the link.
 */
namespace Connections {
    /// <summary>
    /// Each named state aliases a numbered member, and the upper-case and mixed-case names alias
    /// each other, so Failed == LOST == Status3 == 3. Comparisons and switches see one value per
    /// state, but ToString may report any of its aliases.
    /// </summary>
    public enum ConnectionState {
        Status0,
        Status1,
        Status2,
        Status3,
        /// <summary>
        /// State of a vendor connection: not connected, connecting, connected, or lost after being
        /// connected (a failed connection, which the active one is reconnected from).
        /// </summary>
        DISCONNECTED = Status0,
        CONNECTING = Status1,
        CONNECTED = Status2,
        LOST = Status3,
        Disconnected = DISCONNECTED,
        Connecting = CONNECTING,
        Connected = CONNECTED,
        Failed = LOST
    }

    public enum MessageType {
        Direction0,
        Direction1
    }

    public enum SessionState {
        State0,
        State1,
        State2
    }

    public enum MessageReadStatus {
        /// <summary>
        /// Numbering starts at 1, so default(MessageReadStatus), 0, matches no member;
        /// DeleteMessage shares 3 with Mode3.
        /// </summary>
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3,
        DeleteMessage = Mode3
    }

    /// <summary>
    /// Stored as short; UnknownError is -1 and the rest count up implicitly from 0, so Changed = 0,
    /// NeedVerification = 1 and so on to WrongLogin = 11. The default value 0 therefore reads as
    /// Changed, not UnknownError, and inserting a member shifts every later value. Each Description
    /// holds a key string that can be read back through DescriptionAttribute.
    /// </summary>
    public enum RequestRoute : short {
        [System.ComponentModel.Description("screen.changepass.unknownError")]
        UnknownError = -1,
        [System.ComponentModel.Description("screen.changepass.changed")]
        Changed,
        [System.ComponentModel.Description("screen.changepass.needVerification")]
        NeedVerification,
        [System.ComponentModel.Description("screen.changepass.wrongVerification")]
        WrongVerification,
        [System.ComponentModel.Description("screen.changepass.minPasswordLength")]
        MinPasswordLength,
        [System.ComponentModel.Description("screen.changepass.minPasswordLengthAndCharacterRegisterAndNumberRequired")]
        MinLengthWithMixedCharacters,
        [System.ComponentModel.Description("screen.changepass.minPasswordLengthAndSpecialCharRequirement")]
        MinLengthWithSpecialChar,
        [System.ComponentModel.Description("screen.changepass.lockedAfterBrut")]
        LockedAfterBruteForce,
        [System.ComponentModel.Description("screen.changepass.wrongOldOrNewPassword")]
        WrongOldOrNewPassword,
        [System.ComponentModel.Description("screen.changepass.wrongKey")]
        WrongKey,
        [System.ComponentModel.Description("screen.changepass.pwdMustBeDifferent")]
        PasswordMustBeDifferent,
        [System.ComponentModel.Description("screen.changepass.errorEmail")]
        ErrorEmail,
        [System.ComponentModel.Description("screen.changepass.wrongLogin")]
        WrongLogin
    }

    /// <summary>
    /// 62 numbered members, Event0 to Event61, followed by named aliases for 0 to 60; reordering
    /// the aliases would change which number each message name stands for.
    /// </summary>
    public enum MessageType2 {
        Event0 = 0,
        Event1 = 1,
        Event2 = 2,
        Event3 = 3,
        Event4 = 4,
        Event5 = 5,
        Event6 = 6,
        Event7 = 7,
        Event8 = 8,
        Event9 = 9,
        Event10 = 10,
        Event11 = 11,
        Event12 = 12,
        Event13 = 13,
        Event14 = 14,
        Event15 = 15,
        Event16 = 16,
        Event17 = 17,
        Event18 = 18,
        Event19 = 19,
        Event20 = 20,
        Event21 = 21,
        Event22 = 22,
        Event23 = 23,
        Event24 = 24,
        Event25 = 25,
        Event26 = 26,
        Event27 = 27,
        Event28 = 28,
        Event29 = 29,
        Event30 = 30,
        Event31 = 31,
        Event32 = 32,
        Event33 = 33,
        Event34 = 34,
        Event35 = 35,
        Event36 = 36,
        Event37 = 37,
        Event38 = 38,
        Event39 = 39,
        Event40 = 40,
        Event41 = 41,
        Event42 = 42,
        Event43 = 43,
        Event44 = 44,
        Event45 = 45,
        Event46 = 46,
        Event47 = 47,
        Event48 = 48,
        Event49 = 49,
        Event50 = 50,
        Event51 = 51,
        Event52 = 52,
        Event53 = 53,
        Event54 = 54,
        Event55 = 55,
        Event56 = 56,
        Event57 = 57,
        Event58 = 58,
        Event59 = 59,
        Event60 = 60,
        Event61 = 61,
        // The names the messages use, one distinct value each (in name order).
        AccountInfo = Event0,
        AlertCancel = Event1,
        AlertChanged = Event2,
        AlertRaised = Event3,
        AlgorithmSubscribe = Event4,
        BatchListMessage = Event5,
        Branding = Event6,
        CancelOrderSignalMessage = Event7,
        ChannelLogin = Event8,
        Config = Event9,
        ConnectChangeMessage = Event10,
        ConnectionTestMessage = Event11,
        CreateCatalogueMessage = Event12,
        Credentials = Event13,
        DateRange = Event14,
        DeleteCatalogueMessage = Event15,
        DownloadActiveIdeas = Event16,
        DownloadCommandResultMessage = Event17,
        DownloadICCalcResult = Event18,
        DownloadStatisticsMessage = Event19,
        EntitlementRequest = Event20,
        GetLastSignal = Event21,
        GetOrdersWithCustomerOrderId = Event22,
        GetRiskLevelMessage = Event23,
        GetSessionsOnOtherInstance = Event24,
        GetTradingModelParamsMessage = Event25,
        Heartbeat = Event26,
        Hello = Event27,
        HistoryRange = Event28,
        ICmdGetInstrumentCatalogue = Event29,
        IniTradingModelSubscriptionMessage = Event30,
        Level = Event31,
        MasterRequestSlaveMessage = Event32,
        ModifyFiltersSignalMessage = Event33,
        Notification = Event34,
        OpenSignalMessage = Event35,
        OrderAmend = Event36,
        OrderAmendmentSignalMessage = Event37,
        OrderHistory = Event38,
        OrderPlacement = Event39,
        Ping = Event40,
        PortfolioStatisticsMessage = Event41,
        PositionStatus = Event42,
        PositionUpdate = Event43,
        ProductSubscribe = Event44,
        PropertyBag = Event45,
        QueryMessage = Event46,
        QuoteRoute = Event47,
        Schedule = Event48,
        SessionRequest = Event49,
        SubscribeMessage = Event50,
        SubscribeModelMessage = Event51,
        Trade = Event52,
        TradingModelChangingMessage = Event53,
        TradingModelReviewMessage = Event54,
        ValidationFailed = Event55,
        acc_operation = Event56,
        manualOrder = Event57,
        req_acc_operation = Event58,
        req_access_level = Event59,
        /// <summary>
        /// req_account_state is 60, the last alias; 61 has only the name Event61, so its ToString
        /// gives that.
        /// </summary>
        req_account_state = Event60,
    }

    public interface IDnsResolver {
        string ResolveHost(string hostName);
    }

    public delegate void ConnectionHandler(ConnectionEndpoint sender);

    public delegate void XmlResponseHandler(ConnectionEndpoint sender, string xmlResponce);

    /// <summary>
    /// The message arrives as a non-generic Hashtable, so handlers cast its keys and values;
    /// VendorMessage on ConnectionEndpoint uses this delegate.
    /// </summary>
    public delegate void ConnectionMessageHandler(object sender, System.Collections.Hashtable message);

    /// <summary>
    /// What an option position's exercise request asks: Pending, the exercise; RequestedExercise, the cancel of
    /// the exercise requested before.
    /// </summary>
    public enum ExerciseStatus {
        Pending = 0,
        RequestedExercise = 1
    }

    /// <summary>
    /// The shared contract that VendorConnection2, TradeSession and IQuoteSession extend; it is
    /// IDisposable, so whoever owns an endpoint disposes it.
    /// </summary>
    public interface ConnectionEndpoint : System.IDisposable {
        void InitRules(com.TalnoNor.Trading.cache.Rules ruleSet);

        LorbeVik.Connection.ServerConnectionMode Mode { get; set; }

        event TraceMessageHandler OnMessageSndRcv;

        void AddListener(App.Alerts.ConnectionBase listener);

        void RemoveListener(App.Alerts.ConnectionBase listener);

        bool Connected { get; }

        string VendorName { get; }

        StatusBase Connect(ParamsBase parameters);

        StatusBase Reconnect();

        void Disconnect(com.TalnoNor.Trading.commons.connection.DisconnectReason reason);

        void SendMessageToVendor(TerminalMessage message);

        event ConnectionMessageHandler VendorMessage;

        event ConnectionHandler OnDisconnect;

        event ConnectionHandler OnConnect;
    }

    public interface ParamsBase {
        bool IsTestMode { get; }

        string Login { get; }
    }

    /// <summary>
    /// Holds overlapping flags: Succeeded, Success and IsConnected on the success side,
    /// IsRetryable, IsFinal and IsRejected on whether another attempt makes sense, and ErrorMessage
    /// for the text.
    /// </summary>
    public interface StatusBase {
        bool Succeeded { get; }

        bool IsRetryable { get; }

        string ErrorMessage { get; }

        bool IsFinal { get; }

        /// <summary>
        /// Succeeded, as the connection reads it after Connect and Reconnect.
        /// </summary>
        bool IsConnected { get; }

        bool Success { get; }

        /// <summary>
        /// The server refused the attempt for good (a final failure): no retry from this state.
        /// </summary>
        bool IsRejected { get; }
    }

    /// <summary>
    /// The history arrives as object, so a handler casts it to the type it expects.
    /// </summary>
    public delegate void HistoryHandler(object history);

    /// <summary>
    /// Adds a synchronous history fetch to ConnectionEndpoint: GetHistory takes a request and
    /// returns a list of BaseInterval.
    /// </summary>
    public interface VendorConnection2 : ConnectionEndpoint, System.IDisposable {
        System.Collections.Generic.List<Charting3.BaseInterval> GetHistory(Charting3.HistoryRequest historyParams);
    }

    public delegate void ResultCallback(OrderResult parameter);

    public delegate void MessageTypeHandler(VendorConnection sender, com.TalnoNor.Trading.util.MessageFlow messageType);

    /// <summary>
    /// Order calls each take their own message type and return an OrderResult; GetReport returns a
    /// QuickTableSet and GetMargin returns void.
    /// </summary>
    public interface TradeSession : ConnectionEndpoint, System.IDisposable {
        Trading.Orders.QuickTableSet GetReport(App.Messages.ReportDefinition paramsTable);

        OrderResult PlaceOrder(App.Messages.OrderRequestMessage placeOrderMessage);

        OrderResult CancelOrder(App.Messages.GroupedOrderMessage cancelOrderMessage);

        OrderResult ReplaceOrder(App.Messages.ModifyOrderMessage replaceOrderMessage);

        OrderResult RollbackPosition(App.Messages.DefaultSideOrderMessage rollbackPositionMessage);

        OrderResult ClosePosition(App.Messages.OrderDetailsMessage closePositionMessage);

        void GetMargin(global::OrderParameters.OrderParameterSet request);
    }

    /// <summary>
    /// Subscribe and unsubscribe take the same SubscriptionList type and report their outcome as
    /// bool.
    /// </summary>
    public interface IQuoteSession : ConnectionEndpoint, System.IDisposable {
        bool SubscribeQuote(App.Messages.SubscriptionList subscribeVendorMessage);

        bool UnSubscribeQuote(App.Messages.SubscriptionList subscribeVendorMessage);
    }

    /// <summary>
    /// Same shape as MessageTypeHandler except that the sender is a ConnectionEndpoint;
    /// OnMessageSndRcv uses this delegate.
    /// </summary>
    public delegate void TraceMessageHandler(ConnectionEndpoint sender, com.TalnoNor.Trading.util.MessageFlow messageType);

    /// <summary>
    /// Same member shapes as System.Net.WebSockets.ClientWebSocket (State, ConnectAsync, SendAsync,
    /// ReceiveAsync, CloseAsync), so a ClientWebSocket can be wrapped behind it.
    /// </summary>
    public interface IWebSocketChannel {
        System.Net.WebSockets.WebSocketState State { get; }

        /// <summary>
        /// With endOfMessage false the buffer is one fragment and the message goes on with the next
        /// send; the last fragment passes true.
        /// </summary>
        System.Threading.Tasks.Task SendAsync(System.ArraySegment<byte> buffer, System.Net.WebSockets.WebSocketMessageType messageType, bool endOfMessage, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task ConnectAsync(System.Uri uri, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// The WebSocketReceiveResult gives the byte count written into buffer and whether the
        /// message ended, so a large message can take several calls.
        /// </summary>
        System.Threading.Tasks.Task<System.Net.WebSockets.WebSocketReceiveResult> ReceiveAsync(System.ArraySegment<byte> buffer, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task CloseAsync(System.Net.WebSockets.WebSocketCloseStatus closeStatus, string statusDescription, System.Threading.CancellationToken cancellationToken);
    }

    /// <summary>
    /// Subscribe and Unsubscribe alias Channel0 (0) and Channel1 (1), so the default value is
    /// Subscribe.
    /// </summary>
    public enum SubscriptionAction {
        Channel0 = 0,
        Channel1 = 1,
        Subscribe = Channel0,
        Unsubscribe = Channel1
    }
}
