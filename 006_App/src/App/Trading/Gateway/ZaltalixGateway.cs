/*
 * Connects the application to one trading server session and routes its traffic both ways.
 * Outgoing work enters through SendMessageToVendor, the quote subscription methods and the order
 * methods, and every request leaves through SendRequest to the session's stream. Incoming bytes
 * enter through DecodeBinary, are parsed by the message decoder and handed to the base class
 * through Push, which brings them back through OnProcess to ProcessMessage. That switch on the
 * message code lets orderCache match a reply to a registered request, passes the message to
 * listeners through NotifyListeners, or does both, often only when Mode carries the CROSS or UNI
 * flag. Request wrappers registered in orderCache or pendingRequests are the shared state tying a
 * reply to its request, so each is registered before its request is sent; the finishblocktransfer
 * message switches IsBlockTransferActive on and starts the risk settings, throttling rule and
 * history reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using TradeCluster;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using LorbeVik.Connection;
using TradingGateway;
using MessageFieldSet = FieldModel.FieldSet;
using OrderTracker = App.Messaging.MessageCaches;
using GatewaySession = App.Messaging.MessageProcessor;
using MessageDecoder = App.Decoders.ClientContext;
using RequestWrapper = App.Messaging.OrderMatcher;
using GatewayRequest = TalnoNor.Messages.TradeMessageBase;
using GatewayDatabaseResponse = TalnoNor.Messages.LoginSession;
using GatewayPasswordChanged = TalnoNor.Messages.ClientVersion;
using GatewayLogoutMessage = TalnoNor.Messages.SessionNotice;
using VendorProcessorBase = Trading.History.HistoryProvider;
using BinaryMessage = App.Messages2.PropertyMessage;
using OrderType = OrderTypes.OrderTypeBase;
using VendorMessageEnvelope = Connections.TradeMessage2;
using PlaceOrderRequest = App.Messages.OrderRequestMessage;
using OrderReport = Trading.Orders.QuickTableSet;
using ReportParams = App.Messages.ReportDefinition;
using HistoryParams = Charting3.HistoryRequest;
using QuoteSubscription = App.Messages.SubscriptionList;
using SubscriptionEntry = App.Messages.SubscribeItem;
using SubscriptionItem = TalnoNor.Messages.TradableRequestFields;
using SubscriptionRequest = TalnoNor.Messages.ContractTypeOrder;
using QuoteReloadRequest = TalnoNor.Messages.ContractTypeRequest;
using SubscribeResponseMessage = App.Messages2.MultiItemMessage;
using SubscriptionAction = Connections.SubscriptionAction;
using Switch = TalnoNor.Messages.Switch;
using ServerInformation = Gateway.SessionInfo;
using ConnectionStatusMessage = App.Alerts.OrderRequestMessage;
using ConnectionErrorCode = App.Alerts.ConnectionErrorCode;
using GatewayRejectMessage = TalnoNor.Messages.BusinessReject;
using AssetDecodeMessage = App.Alerts.AssetTypeMessage;
using QuoteField2 = OrderTypes.QuoteField2;
using QuoteField = Trading.Orders.QuoteField;
using ConnectionDetails = Gateway.SessionInfo;
using ConnectionHandler = Connections.ConnectionHandler;
using PropertiesRequest = Connections.PropertyBagMessage;

namespace App.Trading.Gateway
{
    public partial class ZaltalixGateway : VendorProcessorBase, App.Alerts.ConnectionBase, Messages.IMessageSource, IVendorObject, global::Connections.IQuoteSession, global::Connections.ConnectionEndpoint, IDisposable, global::Connections.TradeSession, global::Connections.VendorConnection2, global::Trading.History.IReloadHistoryProvider, App.Decoders.IAdvancedTableProvider
    {
        /// <summary>
        /// Whether only instrument messages (code 2) were asked for; the instrument decoder then holds
        /// back options until their base instrument is known.
        /// </summary>
        internal bool isOnly2Requested;

        /// <summary>
        /// The cache in which request wrappers wait for their answers; ProcessMessage offers many
        /// reply codes to it through TryDispatch before, or instead of, telling listeners.
        /// </summary>
        internal OrderTracker OrderCache
        {
            get
            {
                return this.orderCache;
            }
        }

        internal ParentPushAdapter QuoteCache
        {
            get
            {
                return this.quoteCache;
            }
        }

        /// <summary>
        /// Read from the session on every call, so it follows whatever id the session holds at that
        /// moment.
        /// </summary>
        public int SessionId
        {
            get
            {
                return this.session.SessionId;
            }
        }

        internal GatewaySession Session
        {
            get
            {
                return this.session;
            }
        }

        /// <summary>
        /// ServerInfo and ConnectionInfo both return session.SessionHolder, only under different
        /// alias names of the type; it can be null, which ProcessMessage and ServerNumber check in
        /// several places before use.
        /// </summary>
        internal ServerInformation ServerInfo
        {
            get
            {
                return this.session.SessionHolder;
            }
        }

        internal ConnectionDetails ConnectionInfo
        {
            get
            {
                return this.session.SessionHolder;
            }
        }

        /// <summary>
        /// Set only when ProcessMessage sees the finishblocktransfer message; while it is false, a
        /// logout that the session accepts as an answer is not reported to listeners.
        /// </summary>
        public bool IsBlockTransferActive
        {
            get
            {
                return blockTransferActive;
            }
            private set
            {
                blockTransferActive = value;
            }
        }

        /// <summary>
        /// FinishHistoryReload sets this to true on the processor the history host selects, which
        /// may be a different gateway from the one called.
        /// </summary>
        public bool IsHistoryReload
        {
            get
            {
                return historyReload;
            }
            set
            {
                historyReload = value;
            }
        }

        /// <summary>
        /// Returns whatever LoadHistory leaves in the ref variable; the variable starts as null, so
        /// null comes back when LoadHistory assigns nothing.
        /// </summary>
        public List<Charting3.BaseInterval> GetHistory(HistoryParams historyParams)
        {
            List<Charting3.BaseInterval> history = null;
            LoadHistory(historyParams, ref history);
            return history;
        }

        /// <summary>
        /// The history manager stands in ZaltalixGateway.History.cs.
        /// </summary>
        partial void LoadHistory(HistoryParams historyParams, ref List<Charting3.BaseInterval> history);

        /// <summary>
        /// Builds the global rule set from the session parameters: the role decides the four admin
        /// rules, and the remaining rules are fixed.
        /// </summary>
        public void InitRules(com.TalnoNor.Trading.cache.Rules ruleSet)
        {
            Hashtable ht = session.GetSessionParameters();

            if (ht != null)
            {
                // A missing role key counts as role 0; a present value must be a boxed int, or the
                // unboxing cast throws InvalidCastException.
                int role = ht.ContainsKey("AdditionalProperty.role") ? (int) ht["AdditionalProperty.role"] : 0;

                // Role 2 switches the four admin rules on and any other role, including the
                // default 0, switches them off; with no parameter table none of the four is added
                // at all.
                if (role == 2)
                {
                    ruleSet.AddGlobalRule(@"FUNCTION_POSITIONSADMIN", "1");
                    ruleSet.AddGlobalRule(@"FUNCTION_USERSADMIN", "1");
                    ruleSet.AddGlobalRule(@"FUNCTION_CONNECTIONSSADMIN", "1");
                    ruleSet.AddGlobalRule(@"FUNCTION_LEVEL2", "1");
                }
                else
                {
                    ruleSet.AddGlobalRule(@"FUNCTION_POSITIONSADMIN", "0");
                    ruleSet.AddGlobalRule(@"FUNCTION_USERSADMIN", "0");
                    ruleSet.AddGlobalRule(@"FUNCTION_CONNECTIONSSADMIN", "0");
                    ruleSet.AddGlobalRule(@"FUNCTION_LEVEL2", "0");
                }
            }

            // These rules are added for every session whatever the role or the parameter table;
            // SLTP is the only one of them set to 0.
            ruleSet.AddGlobalRule(@"FUNCTION_TRADING", "1");
            ruleSet.AddGlobalRule(@"FUNCTION_SLTP", "0");
            ruleSet.AddGlobalRule(@"FUNCTION_BINDEDORDERS", "1");
            ruleSet.AddGlobalRule(@"FUNCTION_NEWS_SEARCH", "1");
            ruleSet.AddGlobalRule(@"FUNCTION_MODIFY_ORDERTYPE", "1");
            ruleSet.AddGlobalRule(@"FUNCTION_MODIFY_AMOUNT", "1");
            ruleSet.AddGlobalRule(@"FUNCTION_MODIFY_PRICE", "1");
            ruleSet.AddGlobalRule(@"FUNCTION_MODIFY_TIF", "1");
            ruleSet.AddGlobalRule(@"FUNCTION_ALLOW_RENCO_NON_TICK_HISTORY", "1");
        }

        /// <summary>
        /// The type tests run from top to bottom and the first match wins, so a message fitting two
        /// tests takes the earlier branch; AlertRequestMessage.From is tried on each message the
        /// earlier tests let through, and only a message no branch takes reaches DispatchRequest.
        /// The exercise branch stores the order manager's result back in the request's Details, and
        /// when Settings is null the statistics request gets a null address and SSL off.
        /// </summary>
        public void SendMessageToVendor(global::Connections.TerminalMessage message)
        {
            // The session's property bag (login, password, host ...) and the ping time are answered
            // here, from the session and the heartbeat; the history reload id is asked of the server,
            // the alert requests go to it as its alert messages, and a portfolio statistics request
            // goes to this stream's server on a connection of its own; a dividends range request
            // waits for the server's dividends, a new portfolio model request for the created model; a
            // model's removal and a metadata message (the portfolio's account groups) are sent as they are; an
            // option position's exercise (or its cancel) goes as the order requests go, waiting for the answer; a
            // reserved withdrawal goes as the server's account operation request; a close-account request waits for
            // the request's status; a password or trading-password change waits for the server's answer, and a transfer
            // goes as the server's account operation request, waiting for the operation that answers it; an algorithm's
            // subscription (or its end) goes as the server's algorithm subscribe request.
            if (message is PropertiesRequest propertiesRequest)
                propertiesRequest.Properties = session.GetSessionParameters();
            else if (message is global::Connections.PingRequest pingRequest)
                heartbeat.ApplyLatency(pingRequest);
            else if (message is VendorMessageEnvelope reloadRequest)
                ReloadHistory(reloadRequest);
            else if (TalnoNor.Messages.AlertRequestMessage.From(message) is GatewayRequest alertRequest)
                SendRequest(alertRequest);
            else if (message is global::Connections.PortfolioStatisticsRequest statisticsRequest)
                TalnoNor.Messages.PortfolioStatisticsRequest.RequestPortfolioStatistics(Settings?.GetAddress(), Settings?.IsUseSsl() == true, statisticsRequest);
            else if (message is global::Connections.HistoryRangeRequest rangeRequest)
                TalnoNor.Messages.TimeWindowRequest.Process(this, rangeRequest);
            else if (message is global::Connection.CreateModelRequest createModelRequest)
                TalnoNor.Messages.CreatePortfolioModelMessage.ProcessCreatePortfolioModel(this, createModelRequest);
            else if (message is global::Connection.ModelSelectionRequest removeModelRequest)
                TalnoNor.Messages.CancelPortfolioModelMessage.ProcessCancelPortfolioModel(this, removeModelRequest);
            else if (message is global::Connections.OutputEnvelope metadataRequest)
                TalnoNor.Messages.MetadataControlMessage.HandleMetadataControl(this, metadataRequest);
            else if (message is global::Connections.PositionStatusMessage exerciseRequest)
                exerciseRequest.Details = orderManager.ExercisePosition(exerciseRequest);
            else if (message is global::Connection.ReserveWithdrawOperation withdrawal)
                TalnoNor.Messages.OrderPlacementMessage.SendOperation(this, withdrawal);
            else if (message is global::Connections.AccountStateRequest closeAccountRequest)
                TalnoNor.Messages.CloseAccountRequestMessage.Process(this, closeAccountRequest);
            else if (message is global::Screens.TradingPasswordChangeRequest tradingPasswordChange)
                TalnoNor.Messages.LoginRequest.ChangeTradingPassword(this, tradingPasswordChange);
            else if (message is global::Screens.PasswordChangeRequest passwordChange)
                TalnoNor.Messages.PasswordChange.ChangePassword(this, passwordChange);
            else if (message is global::Transfers.TransferRequest transfer)
                TalnoNor.Messages.OrderPlacementMessage.SendTransfer(this, transfer);
            else if (message is global::Connections.AlgorithmSubscribeMessage algorithmRequest)
                SendRequest(new TalnoNor.Messages.AlgorithmSubscribeRequest { SubscriptionId = algorithmRequest.AlgorithmId, SubscribeType = algorithmRequest.SubscribeType });
            else
                DispatchRequest(message);
        }

        /// <summary>
        /// The request handlers stand in ZaltalixGateway.Requests.cs.
        /// </summary>
        partial void DispatchRequest(global::Connections.TerminalMessage message);

        /// <summary>
        /// lastParameters is stored before the session connects, so it holds these parameters even
        /// when the connect fails or throws.
        /// </summary>
        public global::Connections.StatusBase Connect(global::Connections.ParamsBase connectionsParameters)
        {
            this.lastParameters = connectionsParameters;
            return this.session.Connect(connectionsParameters);
        }

        /// <summary>
        /// Raises OnConnect with this gateway as the sender; with no subscriber nothing happens.
        /// </summary>
        public void RaiseConnect()
        {
            if (onConnect != null)
                onConnect(this);
        }

        public void Disconnect(DisconnectReason reason)
        {
            this.session.Disconnect(reason);
        }

        /// <summary>
        /// The LogonCompleted handler is unhooked first, so no later logon notice reaches
        /// OnSessionChanged on a gateway being disposed; the user disconnect then runs before the
        /// base class is disposed.
        /// </summary>
        public override void Dispose()
        {
            if (this.session != null)
                this.session.LogonCompleted -= this.OnSessionChanged;
            Disconnect(DisconnectReason.ByUser);
            base.Dispose();
        }

        /// <summary>
        /// The state argument is not used; the disconnect is reported with this gateway as the
        /// sender.
        /// </summary>
        internal void RaiseDisconnect(object state)
        {
            if (onDisconnect != null)
                onDisconnect(this);
        }

        /// <summary>
        /// Both accessors change the delegate without a lock, by combining or removing and then
        /// publishing the result with a compare-and-swap.
        /// </summary>
        public event ConnectionHandler OnDisconnect
        {
            add
            {
                ConnectionHandler eventHandler = this.onDisconnect;
                ConnectionHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ConnectionHandler value2 = (ConnectionHandler)Delegate.Combine(eventHandler2, value);
                    // CompareExchange stores value2 only if the field still holds the delegate
                    // read before combining; otherwise it returns the newer delegate and the loop
                    // retries with it, so a handler added by another thread at the same time is
                    // not lost.
                    eventHandler = Interlocked.CompareExchange(ref this.onDisconnect, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            remove
            {
                ConnectionHandler eventHandler = this.onDisconnect;
                ConnectionHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ConnectionHandler value2 = (ConnectionHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.onDisconnect, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern as OnDisconnect, applied to onConnect.
        /// </summary>
        public event ConnectionHandler OnConnect
        {
            add
            {
                ConnectionHandler eventHandler = this.onConnect;
                ConnectionHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ConnectionHandler value2 = (ConnectionHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.onConnect, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            remove
            {
                ConnectionHandler eventHandler = this.onConnect;
                ConnectionHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    ConnectionHandler value2 = (ConnectionHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.onConnect, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Subscribes each entry in turn without waiting for answers; the non-short-circuit &amp;
        /// keeps going after a failure, so for entries that succeed, throw and succeed all three
        /// are tried and the result is false.
        /// </summary>
        public bool SubscribeQuote(QuoteSubscription subscribeVendorMessage)
        {
            bool res = true;
            for (int i = 0; i < subscribeVendorMessage.Count; i++)
            {
                var si = subscribeVendorMessage[i];
                res = res & SubscribeQuoteSymbol(si, false);
            }

            return res;
        }

        /// <summary>
        /// Sends one subscribe request for a single entry and registers a handler in orderCache
        /// that applies the server's answer; sync makes the call wait for that answer.
        /// </summary>
        private bool SubscribeQuoteSymbol(SubscriptionEntry si, bool sync)
        {
            try
            {
                var ioFsComposite = new SubscriptionRequest();

                // The Subscribe action is narrowed to a byte and cast to Switch to set the
                // request's contract type.
                ioFsComposite.SetContractType((Switch)(byte)SubscriptionAction.Subscribe);
                // Maps each group id in the request to its item, so the response handler can find
                // the item again from the response's Level.
                var items = new Dictionary<int, SubscriptionItem>();
                var lastInstrumentIsUnique = false;

                var instr = si.Instrument;
                var groupId = si.ServiceId;

                var vendorInstrument = new SubscriptionItem();

                // When FormVendorInstrument refuses the entry (tradable id "-1"), nothing is sent
                // and no handler is registered, yet the method still returns true.
                if (FormVendorInstrument(vendorInstrument, si))
                {
                    vendorInstrument.Instrument = instr;
                    // Flags takes the entry's ServiceId; the response handler later tests its bit
                    // with value 2.
                    vendorInstrument.Flags = groupId;
                    // The request carries a single item, so its group id is always 0 and only a
                    // response with Level 0 finds an item.
                    int i_Key = 0;
                    vendorInstrument.SetGroupId(i_Key);
                    ioFsComposite.Fields.AddGroup(vendorInstrument);
                    items.Add(i_Key, vendorInstrument);
                    lastInstrumentIsUnique = true;
                }

                if (lastInstrumentIsUnique)
                {
                    // The sent-message trace is raised before the request goes out, once per
                    // request.
                    CallOnMsgSndRcv(MessageFlow.MessageSent);
                    // The request id is read from the request and written back as an int, while
                    // the wrapper keeps the long value as its ReferenceId for matching the reply.
                    long long_Request_Id = ioFsComposite.ReadRequestId();
                    ioFsComposite.SetRequestId((int) long_Request_Id);

                    RequestWrapper wrapper = new RequestWrapper();

                    // The reply handler: it removes the wrapper, finds the item by Level and then
                    // either updates the instrument cache, injects an error quote, or refreshes
                    // the quote.
                    Func<Message, string> fn2 = delegate(Message msgX)
                    {
                        // Unregistering first means the wrapper handles only the first reply that
                        // reaches it.
                        orderCache.Unregister(wrapper);
                        SubscribeResponseMessage oom = msgX as SubscribeResponseMessage;

                        // A reply of another type, a negative Level or a Level with no item is
                        // ignored, and the handler still returns an empty string.
                        if (oom != null && oom.Level >= 0 && items.ContainsKey(oom.Level))
                        {
                            SubscriptionItem m_WholeInstrument = items[oom.Level];
                            // Without Precision the instrument cache is told whether the
                            // subscription is enabled; with Precision an error quote is built from
                            // it instead.
                            if (!oom.Precision.HasValue)
                            {
                                InstrumentCacheWrapperProxy.GetInstance().TheObject.ProcessSubscribeResponce(m_WholeInstrument.Instrument,
                                    oom.IsEnabled);
                            }

                            if (oom.Precision.HasValue)
                            {
                                Quote2Message qx = quoteManager.CreateErrorQuote(messageDecoder, m_WholeInstrument, oom.Precision.Value);
                                if (qx != null)
                                {
                                    // The error quote goes through ProcessMessage as if it had
                                    // arrived from the server, so it follows the same routing by
                                    // code.
                                    ProcessMessage(qx);
                                }
                            }
                            else if ((m_WholeInstrument.Flags & 2) == 2 && (oom.MinQuantity & 2) == 2)
                            {
                                // Reached only without Precision and when both the item's Flags
                                // and the response's MinQuantity have the bit with value 2 set;
                                // ServiceId 3 with MinQuantity 2 refreshes, ServiceId 1 does not.
                                quoteManager.RefreshQuote(m_WholeInstrument);
                            }
                        }

                        // The handler's text result is always an empty string.
                        return "";
                    };

                    wrapper.ReferenceId = long_Request_Id;
                    wrapper.TextSelector = fn2;
                    // The wrapper is registered before SendRequest, so a reply that arrives at
                    // once still finds its handler.
                    orderCache.Register(wrapper);
                    // With sync true the call then blocks in WaitForResponse with the arguments
                    // 2000 and 25; SubscribeQuote always passes false.
                    SendRequest(ioFsComposite);
                    if (sync)
                        orderCache.WaitForResponse(wrapper, 2000, 25);
                }

                // True whether or not anything was sent; only an exception gives false.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a bad tradable id from FormVendorInstrument, is logged
                // and swallowed here.
                Utils.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Starts a history reload on the processor the history host chooses; with no host, or when
        /// the host chooses none, nothing happens.
        /// </summary>
        public void FinishHistoryReload()
        {
            ZaltalixGateway provider = this.historyHost?.SelectProcessor(this);
            if (provider == null) return;
            // The flag is set before the reload request is sent, so it is already true when the
            // answer arrives.
            provider.IsHistoryReload = true;

            QuoteReloadRequest reloadRequest = new QuoteReloadRequest();
            reloadRequest.SetContractType((Switch)(byte)SubscriptionAction.Subscribe);
            provider.CallOnMsgSndRcv(MessageFlow.MessageSent);
            provider.SendRequest(reloadRequest);
        }

        /// <summary>
        /// Returns the quote manager's AdvancedTable as that property yields it.
        /// </summary>
        public Dictionary<string, Dictionary<int, int>> GetAvancedTable()
        {
            return this.quoteManager.AdvancedTable;
        }

        /// <summary>
        /// Same non-short-circuit loop as SubscribeQuote: every entry is tried and one failure
        /// makes the result false.
        /// </summary>
        public bool UnSubscribeQuote(QuoteSubscription subscribeVendorMessage)
        {
            bool res = true;
            for (int i = 0; i < subscribeVendorMessage.Count; i++)
            {
                var si = subscribeVendorMessage[i];
                res = res & this.UnSubscribeQuoteSymbol(si);

            }
            return res;
        }

        /// <summary>
        /// The unsubscribe request is sent without a request id, without setting Instrument or
        /// Flags and without a reply handler, so its answer is not awaited or matched here.
        /// </summary>
        private bool UnSubscribeQuoteSymbol(SubscriptionEntry si)
        {
            try
            {
                var ioFsComposite = new SubscriptionRequest();
                ioFsComposite.SetContractType((Switch)(byte)SubscriptionAction.Unsubscribe);
                bool last_Instrument_Is_Unique = false;

                var vendorInstrument = new SubscriptionItem();
                if (FormVendorInstrument(vendorInstrument, si))
                {
                    ioFsComposite.Fields.AddGroup(vendorInstrument);
                    last_Instrument_Is_Unique = true;
                }

                if (last_Instrument_Is_Unique)
                {
                    CallOnMsgSndRcv(MessageFlow.MessageSent);
                    SendRequest(ioFsComposite);
                }
                return true;
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Copies an entry's tradable id, ServiceId and quote route into a request item; false only
        /// for the tradable id "-1", which marks an entry not to send.
        /// </summary>
        private bool FormVendorInstrument(SubscriptionItem group, SubscriptionEntry si)
        {
            string tradableId = si.Instrument.TradableId;
            int trMode = si.ServiceId;

            if (tradableId == "-1")
            {
                return false;
            }

            // The id is sent without its sign: "-42" becomes "42"; a null id makes Convert.ToInt64
            // return 0 and so sends "0"; non-numeric text throws FormatException and long.MinValue
            // makes Math.Abs throw OverflowException, both caught by the callers, which then
            // return false.
            group.SetTradableId(Math.Abs(Convert.ToInt64(tradableId)).ToString());
            // The entry's ServiceId becomes the request type.
            group.SetRequestType(trMode);
            group.SetLightMode(false);
            group.SetQuoteRouteId(si.Instrument.QuoteRouteId);

            return true;
        }

        /// <summary>
        /// The wrapper's stopwatch starts at registration, so MatchPendingOrder measures its age
        /// from here.
        /// </summary>
        internal void RegisterPendingRequest(RequestWrapper wrapper)
        {
            wrapper.Timer = new Stopwatch();
            wrapper.Timer.Start();

            lock (pendingRequests)
            {
                // Inserting at index 0 keeps the newest wrapper first, so MatchPendingOrder finds
                // the most recent match before older ones.
                pendingRequests.Insert(0, wrapper);
            }
        }

        /// <summary>
        /// Takes no lock of its own; a caller must hold the pendingRequests lock, as
        /// MatchPendingOrder does.
        /// </summary>
        private void RemovePendingRequest(RequestWrapper wrapper)
        {
            wrapper.Timer.Stop();
            pendingRequests.Remove(wrapper);
        }

        /// <summary>
        /// Finds the newest pending wrapper an order message belongs to and returns the stopwatch
        /// ticks since its registration, or 0; wrappers that are too old are dropped during the
        /// scan.
        /// </summary>
        internal long MatchPendingOrder(OpenOrderMessage msg)
        {
            try
            {
                lock (pendingRequests)
                {
                    for (int i = 0; i < pendingRequests.Count; i++)
                    {
                        RequestWrapper wrapper = pendingRequests[i];
                        long tick = wrapper.Timer.ElapsedTicks;
                        // The limit is in Stopwatch ticks, whose length in time depends on
                        // Stopwatch.Frequency; an older wrapper is removed and skipped.
                        if (tick > 500000000L)
                        {
                            RemovePendingRequest(wrapper);
                            // Removing shifts the next wrapper down to index i, so i-- makes the
                            // loop's i++ land on it again: with [A stale, B], A goes at i 0 and B
                            // is checked at i 0 next.
                            i--;
                            continue;
                        }

                        // The first test matches the message's client order id to the wrapper's
                        // own or to one of its Tags.
                        if (msg.ClientOrderId == wrapper.ClientOrderId ||
                            (wrapper.Tags != null && wrapper.Tags.Contains(msg.ClientOrderId)))
                        {
                            switch (msg.OrderStatus)
                            {
                                // A fill ends the wait; the elapsed ticks come back only for order
                                // type 10031, any other type gives 0.
                                case OrderStatus.STATUS_FILLED:
                                    RemovePendingRequest(wrapper);
                                    if (msg.OrderType == 10031)
                                        return tick;

                                    return 0;
                                case OrderStatus.STATUS_PENDING_NEW:
                                // A pending new or pending replace status ends the wait and
                                // returns the elapsed ticks.
                                case OrderStatus.STATUS_PENDING_REPLACE:
                                    RemovePendingRequest(wrapper);
                                    return tick;
                            }

                            // Any other status leaves the wrapper registered and returns the
                            // elapsed ticks, so a later message for the same order can match it
                            // again.
                            return tick;
                        }

                        // The second test compares the message's order number, or the order it is
                        // bound to, with the wrapper's OrderNumber as text.
                        if (msg.OrderNumber == wrapper.OrderNumber.ToString() ||
                            msg.BoundToOrderId == wrapper.OrderNumber.ToString())
                        {
                            switch (msg.OrderStatus)
                            {
                                // For this test a fill returns 0 whatever the order type.
                                case OrderStatus.STATUS_FILLED:
                                    RemovePendingRequest(wrapper);
                                    return 0;
                                case OrderStatus.STATUS_PENDING_NEW:
                                case OrderStatus.STATUS_PENDING_REPLACE:
                                    RemovePendingRequest(wrapper);
                                    return tick;
                            }

                            return tick;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and the method falls through to return 0.
                Utils.LogException(ex);
            }

            // 0 when no wrapper matches, the same value as a fill that returns 0, so a caller
            // cannot tell these cases apart.
            return 0;
        }

        /// <summary>
        /// Registers the wrapper before sending, so a quick order message still finds it in
        /// pendingRequests.
        /// </summary>
        internal void HandlePendingResponse(GatewayRequest message, RequestWrapper wrapper)
        {
            RegisterPendingRequest(wrapper);
            SendRequest(message);
        }

        /// <summary>
        /// The order methods pass the request to orderManager and return its result unchanged.
        /// </summary>
        public OrderResult PlaceOrder(PlaceOrderRequest placeOrderMessage)
        {
            return orderManager.PlaceOrder(placeOrderMessage);
        }

        public OrderResult ReplaceOrder(App.Messages.ModifyOrderMessage replaceOrderMessage)
        {
            return orderManager.ReplaceOrder(replaceOrderMessage);
        }

        public OrderResult CancelOrder(App.Messages.GroupedOrderMessage cancelOrderMessage)
        {
            return orderManager.CancelOrder(cancelOrderMessage);
        }

        public OrderResult ClosePosition(App.Messages.OrderDetailsMessage closePositionMessage)
        {
            return orderManager.ClosePosition(closePositionMessage);
        }

        public OrderResult RollbackPosition(App.Messages.DefaultSideOrderMessage rollbackPositionMessage)
        {
            return orderManager.RollbackPosition(rollbackPositionMessage);
        }

        /// <summary>
        /// Messages handed over through the ConnectionBase interface enter the same path as decoded
        /// ones, through Push, where a null message is dropped.
        /// </summary>
        void App.Alerts.ConnectionBase.newMessage(object sender, Message message)
        {
            Push(message);
        }

        /// <summary>
        /// Returns whatever LoadReport leaves in the ref variable, which starts as null.
        /// </summary>
        public OrderReport GetReport(ReportParams paramsTable)
        {
            OrderReport report = null;
            LoadReport(paramsTable, ref report);
            return report;
        }

        /// <summary>
        /// The report manager stands in ZaltalixGateway.History.cs.
        /// </summary>
        partial void LoadReport(ReportParams paramsTable, ref OrderReport report);

        /// <summary>
        /// Records the message's Name in the decoder's NameById under the message's MinValue; a
        /// null message is ignored.
        /// </summary>
        public void StoreAssetDecodeEntry(AssetDecodeMessage message)
        {
            if (message == null)
                return;

            this.messageDecoder.NameById[message.MinValue] = message.Name;
        }

        /// <summary>
        /// Passes the parameter set to RequestMargins and returns nothing itself.
        /// </summary>
        public void GetMargin(OrderParameters.OrderParameterSet requests)
        {
            RequestMargins(requests);
        }

        /// <summary>
        /// The margin handler stands with the other request handlers (ZaltalixGateway.Requests.cs).
        /// </summary>
        partial void RequestMargins(OrderParameters.OrderParameterSet requests);

        /// <summary>
        /// Routes one incoming message by its code: session answers go to the session, replies to
        /// orderCache, the rest to listeners, some only in CROSS or UNI mode; a null message is
        /// ignored.
        /// </summary>
        private void ProcessMessage(Message message)
        {
            if (message == null)
                return;

            // Every non-null message counts as a heartbeat response, before routing and even for
            // codes that are then dropped.
            heartbeat?.MarkResponded();

            switch (message.Code)
            {
                case 442:
                    NotifyListeners(message);
                    return;
                case 439:
                    NotifyListeners(message);
                    return;
                case 42:
                {
                    // Code 42 goes only to the session, never to listeners, and the cast requires
                    // that it always decodes to GatewayDatabaseResponse; the field ids are reset
                    // before the session takes the answer.
                    var dbResponse = (GatewayDatabaseResponse) message;
                    this.session.ResetFieldIds();
                    this.session.TryAcceptAnswer(dbResponse);
                    return;
                }
                case 75:
                {
                    // Code 75 also goes only to the session; a message of another type would make
                    // the cast throw.
                    var passwordChanged = (GatewayPasswordChanged) message;
                    this.session.TryAcceptAnswer(passwordChanged);
                    return;
                }
                case 56:
                {
                    var logout = (GatewayLogoutMessage) message;
                    // The session may take the logout as the answer to its own request.
                    bool handled = this.session.TryAcceptAnswer(logout);
                    // & evaluates both sides; a logout the session took while no block transfer is
                    // active stops here, while one the session did not take, or any logout after
                    // the block transfer, is reported as a connection status.
                    if (!IsBlockTransferActive & handled)
                        return;

                    string source = logout.GetSource();
                    short? reasonCode = logout.GetCode();
                    var state = new ConnectionStatusMessage();
                    state.Symbol = logout.GetText();
                    state.Account = source;
                    // OrderId falls back to "UNKNOWN" when there is no server information.
                    state.OrderId = ServerInfo != null ? ServerInfo.ConnectedTo : "UNKNOWN";
                    // A present reason code is cast to ConnectionErrorCode; no code leaves
                    // ErrorCode null.
                    state.ErrorCode = reasonCode.HasValue
                        ? (ConnectionErrorCode?) (ConnectionErrorCode) reasonCode.Value
                        : null;
                    Utils.Log("panel.EventLog.eventType.disconnect", state.Symbol, QuoteField2.Disconnect);
                    // For MultiPolicyLastIsValid the server's text is replaced with a translated
                    // message.
                    if (state.ErrorCode == ConnectionErrorCode.MultiPolicyLastIsValid)
                        state.Symbol = global::Charting.Localization2.Translate("logoutMessage.MultiPolicy.LastIsValid");

                    byte? reconnectFlag = logout.GetStatusCode();
                    // IsPartial is true only for a status code of exactly 1; null or any other
                    // value gives false.
                    state.IsPartial = reconnectFlag == 1;
                    NotifyListeners(state);
                    return;
                }
                case 4002:
                {
                    // Code 4002 is ignored while the gateway is not connected.
                    if (!this.Connected)
                        return;

                    string str_ = "Incoming message was not authenticated by the crypto system. Disconnect.";
                    InformationalMessage im = new InformationalMessage()
                    {
                        Name = "Informational Message",
                        Data = new string[1][]
                    };
                    // Data holds a single row with the message name and its text.
                    im.Data[0] = new string[] {im.Name, str_};
                    im.SetMessage(str_);
                    NotifyListeners(im);
                    // A connection status with the same text follows the informational message,
                    // with both Account and OrderId set to ConnectedTo.
                    ConnectionStatusMessage csm = new ConnectionStatusMessage();
                    csm.Symbol = str_;
                    csm.Account = csm.OrderId = ServerInfo.ConnectedTo;
                    NotifyListeners(csm);
                    return;
                }
                case 49:
                {
                    // A reject that answers a pending request goes only to that request.
                    if (orderCache.TryDispatch(message))
                        return;
                    GatewayRejectMessage rm = message as GatewayRejectMessage;
                    // A reject with reason 191 is dropped without a log entry.
                    if ((short)rm.GetRejectReason() == 191) return;
                    string msgIdCaption = global::Charting.Localization2.Translate("AdditionalProperty.messageid");
                    string msgTxtCaption = global::Charting.Localization2.Translate("AdditionalProperty.message");
                    // The journal line pairs translated captions with the id and comment, shaped
                    // like "caption: 12; caption: text".
                    string discription = string.Format("{0}: {1}; {2}: {3}", msgIdCaption, rm.GetMessageId(), msgTxtCaption, rm.GetComment());
                    Utils.Log(
                        global::Charting.Localization2.Translate(@"AdditionalProperty.Rejected"),
                        discription,
                        QuoteField2.Journal,
                        QuoteField.Refused, false);
                    return;
                }
                case 57:
                    orderCache.TryDispatch(message);
                    return;
                case 68:
                    orderCache.TryDispatch(message);
                    return;
                case 64:
                    orderCache.TryDispatch(message);
                    return;
                case 440:
                    orderCache.TryDispatch(message);
                    return;
                case 67:
                    orderCache.TryDispatch(message);
                    return;
                case 80:
                    orderCache.TryDispatch(message);
                    return;
                case 52:
                {
                    // A list answer that no pending request takes is split by ForwardMessageList
                    // instead of going to listeners whole.
                    if (orderCache.TryDispatch(message))
                        return;

                    ForwardMessageList(message);
                    return;
                }
                // Code 3 goes to listeners only when no pending request takes it.
                case 3:
                    if (orderCache.TryDispatch(message))
                        return;
                    NotifyListeners(message);
                    return;
                // Code 301 is passed on only when Mode includes the CROSS flag, and is dropped
                // otherwise.
                case 301:
                    if ((this.Mode & ServerConnectionMode.CROSS) > 0)
                        NotifyListeners(message);
                    return;
                case 17:
                case 18:
                case 26:
                case 27:
                    // These codes are offered to orderCache and are also passed to listeners in
                    // CROSS mode, whatever TryDispatch returns.
                    orderCache.TryDispatch(message);
                    if ((this.Mode & ServerConnectionMode.CROSS) > 0)
                        NotifyListeners(message);
                    return;
                case 435:
                    orderCache.TryDispatch(message);
                    NotifyListeners(message);
                    return;
                case 471:
                case 511:
                    orderCache.TryDispatch(message);
                    return;
                case 55:
                case 81:
                    orderCache.TryDispatch(message);
                    return;
                case 314:
                {
                    // f is true only for a BinaryMessage named exactly "finishblocktransfer"; any
                    // other code 314 message just goes to listeners.
                    bool f = (message as BinaryMessage)?.name == "finishblocktransfer";
                    if (f)
                    {
                        // The transfer may end before the connect has applied the logon answer.
                        this.session.LogonApplied.WaitOne();
                        // The flag is set before listeners hear the message, so they, and any
                        // logout that follows, see the block transfer as active.
                        this.IsBlockTransferActive = true;
                        this.PublishThrottlingRule();
                    }

                    NotifyListeners(message);
                    // The history reload starts only after the listeners have had the message.
                    if (f)
                        this.FinishHistoryReload();
                    return;
                }
                case 404:
                    orderCache.TryDispatch(message);
                    return;
                case 78:
                    orderCache.TryDispatch(message);
                    NotifyListeners(message);
                    return;
                case 408:
                    orderCache.TryDispatch(message);
                    return;
                case 84:
                    orderCache.TryDispatch(message);
                    return;
                case 85:
                    NotifyListeners(message);
                    return;
                case 86:
                    NotifyListeners(message);
                    return;
                case 87:
                case 415:
                    NotifyListeners(message);
                    return;
                case 105:
                    NotifyListeners(message);
                    return;
                case 1:
                case 102:
                case 103:
                case 113:
                case 114:
                    // These codes reach listeners only when Mode includes the UNI flag.
                    if ((this.Mode & ServerConnectionMode.UNI) > 0)
                        NotifyListeners(message);
                    return;
                case 410:
                case 411:
                    orderCache.TryDispatch(message);
                    return;
                case 414:
                    // Code 414 first stores its name in the decoder and then goes to listeners.
                    StoreAssetDecodeEntry(message as AssetDecodeMessage);
                    NotifyListeners(message);
                    return;
                case 416:
                    NotifyListeners(message);
                    return;
                case 417:
                case 477:
                    NotifyListeners(message);
                    return;
                case 419:
                case 421:
                case 425:
                    orderCache.TryDispatch(message);
                    return;
                case 423:
                    NotifyListeners(message);
                    return;
                case 2:
                {
                    // Code 2 is cast to InstrumentMessage; options and portfolios may first need
                    // the name of their base instrument.
                    var im = (InstrumentMessage) message;
                    if (im.InstrType == InstrumentTypeEnum.OPTIONS ||
                        im.InstrType == InstrumentTypeEnum.PORTFOLIO)
                    {
                        // The name is needed when a base id is present, is not -1 and the base
                        // name is still empty.
                        if (im.ForwardBaseInstrumentID.HasValue &&
                            im.ForwardBaseInstrumentID.Value != -1 &&
                            string.IsNullOrEmpty(im.ForwardBaseInstrument))
                        {
                            var imForwardBaseInstrumentID = im.ForwardBaseInstrumentID.Value;
                            Hashtable h = messageDecoder.LegacyTable;
                            // Hashtable compares keys with Equals, so the boxed int id only finds
                            // an entry stored under an int key of the same value.
                            if (h.ContainsKey(imForwardBaseInstrumentID))
                            {
                                im.ForwardBaseInstrument = (string) h[imForwardBaseInstrumentID];
                            }
                            else
                            {
                                // Without a known name the underlier is asked for; an option stops
                                // here, while a portfolio still goes to orderCache or listeners
                                // without its base name.
                                RequestUnderlier(im, imForwardBaseInstrumentID);

                                if (im.InstrType == InstrumentTypeEnum.PORTFOLIO && !orderCache.TryDispatch(im))
                                {
                                    // im is typed InstrumentMessage here, so this calls the
                                    // InstrumentMessage overload, which notifies listeners only in
                                    // CROSS mode; it does not re-enter this switch.
                                    this.ProcessMessage(im);
                                }

                                return;
                            }
                        }
                    }

                    // An instrument that orderCache does not take goes to the InstrumentMessage
                    // overload, so listeners get it only in CROSS mode.
                    if (!orderCache.TryDispatch(im))
                    {
                        this.ProcessMessage(im);
                    }

                    return;
                }
                case 441:
                    if ((this.Mode & ServerConnectionMode.CROSS) > 0)
                        NotifyListeners(message);
                    return;
                case 427:
                    orderCache.TryDispatch(message);
                    return;
                case 91:
                case 119:
                case 430:
                case 431:
                    NotifyListeners(message);
                    return;
                case 96:
                case 97:
                    orderCache.TryDispatch(message);
                    NotifyListeners(message);
                    return;
                case 437:
                case 448:
                    orderCache.TryDispatch(message);
                    return;
                case 39:
                    ((ConnectionStatusMessage) message).OrderId = ServerInfo != null ? ServerInfo.ConnectedTo : "";
                    NotifyListeners(message);
                    return;
                case 8:
                case 9:
                case 10:
                case 13:
                case 14:
                case 15:
                case 28:
                case 31:
                case 41:
                case 50:
                case 88:
                case 92:
                case 99:
                case 100:
                case 106:
                case 110:
                case 240:
                case 313:
                case 405:
                case 409:
                case 446:
                    // This group of codes is passed on only in CROSS mode and dropped otherwise.
                    if ((this.Mode & ServerConnectionMode.CROSS) > 0)
                        NotifyListeners(message);
                    return;
                case 45:
                case 95:
                case 101:
                    NotifyListeners(message);
                    return;
                // Also the market algorithms (announced, their lists, the heatmap) and the custom lists, as the
                // other version of this processor (App/Messaging/VendorConnection.cs) hands them on.
                case 121:
                case 443:
                case 449:
                case 454:
                case 455:
                case 456:
                case 501:
                case 505:
                case 510:
                case 494:
                    NotifyListeners(message);
                    return;
                case 123:
                    NotifyListeners(message);
                    return;
                // The user's market data products and the entitlement answers on them (the product manager's).
                case 125:
                case 129:
                    NotifyListeners(message);
                    return;
                case 473:
                case 498:
                    orderCache.TryDispatch(message);
                    return;
                case 483:
                    NotifyListeners(message);
                    return;
                // The portfolio manager's systems, accounts, models and statistics; models,
                // subscriptions and generated orders may also answer a pending request.
                case 463:
                case 464:
                case 468:
                case 481:
                    NotifyListeners(message);
                    return;
                // The metadata (the portfolio's account groups) may answer a sent one.
                case 482:
                    orderCache.TryDispatch(message);
                    NotifyListeners(message);
                    return;
                case 467:
                case 469:
                case 475:
                    orderCache.TryDispatch(message);
                    NotifyListeners(message);
                    return;
                // Codes 47 and 73 are dropped without the console line the default case writes.
                case 47:
                    break;
                case 73:
                    break;
                default:
                    // Unknown codes are only written to the console, after the heartbeat was
                    // already marked.
                    Console.WriteLine("ZALTALIXMsgProcessor::Process: Unsupported message {0}", message.Code);
                    break;
            }
        }

        /// <summary>
        /// Asks the server for an option's underlier by its id, then passes on both (the instrument
        /// request handler: ZaltalixGateway.Requests.cs).
        /// </summary>
        partial void RequestUnderlier(InstrumentMessage im, int underlierId);

        /// <summary>
        /// Passes on each item of a list answer (message 52) as a message of its own
        /// (ZaltalixGateway.Requests.cs).
        /// </summary>
        partial void ForwardMessageList(Message message);

        /// <summary>
        /// Hands an instrument to listeners only when Mode includes the CROSS flag; otherwise it is
        /// dropped.
        /// </summary>
        private void ProcessMessage(InstrumentMessage im)
        {
            if ((this.Mode & ServerConnectionMode.CROSS) > 0)
            {
                NotifyListeners(im);
            }
        }

        /// <summary>
        /// Parses one received buffer into messages and routes each; the return value is 1 whatever
        /// the buffer held.
        /// </summary>
        public int DecodeBinary(byte[] binMsg)
        {
            Message[] msgs = messageDecoder.ParseMessages(binMsg);
            if (msgs != null)
            {
                for (int i = 0; i < msgs.Length; i++)
                {
                    Message m = msgs[i];
                    if (m != null)
                    {
                        // Codes 57 and 64 are routed at once on the calling thread instead of
                        // going through base.Push, so they can reach orderCache before messages
                        // handed to the base earlier.
                        if (m.Code == 57 || m.Code == 64)
                        {
                            ProcessMessage(m);
                            continue;
                        }
                        else
                        {
                            // The loop already skips null entries, so base.Push is called directly
                            // without the override's null check.
                            base.Push(m);
                        }
                    }
                }

            }
            else
            {
                // When nothing can be parsed, the first four bytes are written as decimal numbers,
                // or a short notice when the buffer is smaller than that.
                if (binMsg.Length >= 4)
                {
                    Console.WriteLine("UNKNOWN MESSAGE " + binMsg[0] + " " + binMsg[1]
                        + " " + binMsg[2] + " " + binMsg[3]);
                }
                else
                {
                    Console.WriteLine("UNKNOWN MESSAGE (too small)");
                }
            }

            return 1;
        }

        /// <summary>
        /// A null message returns 0 and never reaches the base class.
        /// </summary>
        public override int Push(Message msg)
        {
            if (msg == null)
                return 0;

            return base.Push(msg);
        }

        /// <summary>
        /// The base class hands each pushed message back here, and from here it goes to
        /// ProcessMessage.
        /// </summary>
        protected override void OnProcess(Message message)
        {
            this.ProcessMessage(message);
        }

        /// <summary>
        /// Sends the rule message with the value
        /// "VALUE_THROTLING_PANEL_LIMIT_AGGRESSOR_BALANCE_COUNT=1" straight to listeners.
        /// </summary>
        private void PublishThrottlingRule()
        {
            var m = CreateRuleMessage("VALUE_THROTLING_PANEL_LIMIT_AGGRESSOR_BALANCE_COUNT", "1");
            NotifyListeners(m);
        }

        /// <summary>
        /// Builds a property message named "RULE" whose value joins name and value with "=": name
        /// "A" and value "1" give "A=1".
        /// </summary>
        private BinaryMessage CreateRuleMessage(string name, string value)
        {
            var m = new BinaryMessage
            {
                propertyKind = App.Messages2.ErrorCodeB.Undefined,
                name = "RULE",
                value = string.Format("{0}={1}", name, value)
            };

            return m;
        }


        /// <summary>
        /// Extends the base class's allowed order types with the types 10076 and 10070.
        /// </summary>
        protected override List<OrderType> GetAllowedOrderTypes()
        {
            var l = base.GetAllowedOrderTypes();
            l.Add(OrderType.CreateOrderType(10076));
            l.Add(OrderType.CreateOrderType(10070));
            return l;
        }


        /// <summary>
        /// Delivers a message to the parent listener and then to MessageNotified subscribers,
        /// counting each call as a primary receive.
        /// </summary>
        public override void NotifyListeners(Message msg)
        {
            CallOnMsgSndRcv(MessageFlow.MessagePrimaryReceived);

            // This test compares Mode for exact equality, unlike the flag tests in ProcessMessage,
            // so a Mode that holds CROSS together with another flag skips this block.
            if (Mode == ServerConnectionMode.CROSS)
            {
                var binaryMessage = msg as BinaryMessage;
                if (binaryMessage != null && binaryMessage.name == "finishblocktransfer")
                {
                    // Before the finish message itself, listeners get the risk settings, the
                    // server response and then the server time zone, in that order.
                    this.PublishRiskSettings();
                    this.RaiseVendorMessage(StreamProcessorBase.GetServerResponse());

                    if (ServerInfo != null)
                    {
                        var serverTimeMessage = new BinaryMessage();
                        serverTimeMessage.name = "serverTimeZoneId";
                        // The time zone message carries ServerInfo.ExtraInfo and is skipped when
                        // there is no server information.
                        serverTimeMessage.value = ServerInfo.ExtraInfo;

                        parentListener?.newMessage(this, serverTimeMessage);

                        this.OnMessageNotified(serverTimeMessage);
                    }
                }
            }

            // The message goes to the parent listener, when there is one, before MessageNotified
            // subscribers get it.
            parentListener?.newMessage(this, msg);

            this.OnMessageNotified(msg);
        }

        /// <summary>
        /// Same compare-and-swap accessors as OnDisconnect, applied to messageNotified.
        /// </summary>
        internal event GatewayMessageHandler MessageNotified
        {
            add
            {
                GatewayMessageHandler eventHandler = this.messageNotified;
                GatewayMessageHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    GatewayMessageHandler value2 = (GatewayMessageHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.messageNotified, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            remove
            {
                GatewayMessageHandler eventHandler = this.messageNotified;
                GatewayMessageHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    GatewayMessageHandler value2 = (GatewayMessageHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.messageNotified, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Raises MessageNotified with this gateway as the sender; with no subscriber nothing
        /// happens.
        /// </summary>
        private void OnMessageNotified(Message msg)
        {
            if (messageNotified != null)
                messageNotified(this, msg);
        }

        /// <summary>
        /// Sends every risk setting with its limit set to 100 and then raises the block type index
        /// as a vendor message, all under the riskSettings lock.
        /// </summary>
        private void PublishRiskSettings()
        {
            lock (riskSettings)
            {
                RiskSetting[] settings = riskSettings.GetSettings();
                Hashtable ht;
                for (int i = 0; i < settings.Length; i++)
                {
                    // Each setting's limit is overwritten with 100 just before it is sent.
                    settings[i].SetLimit(100d);
                    settings[i].Send(riskTarget, riskSender, riskCache);
                }

                // The index is raised only after all the settings have been sent, still inside the
                // lock.
                ht = riskSettings.GetBlockTypeIndex();
                this.RaiseVendorMessage(ht);
            }
        }

        /// <summary>
        /// Raises OnMessageSndRcv with the flow kind; with no subscriber nothing happens.
        /// </summary>
        protected override void CallOnMsgSndRcv(MessageFlow msgType)
        {
            messageSndRcv?.Invoke(this, msgType);
        }

        /// <summary>
        /// Unlike the other events, these accessors combine and remove the delegate with plain
        /// assignment, without compare-and-swap.
        /// </summary>
        public event global::Connections.TraceMessageHandler OnMessageSndRcv
        {
            add
            {
                this.messageSndRcv = (global::Connections.TraceMessageHandler)Delegate.Combine(this.messageSndRcv, value);
            }
            remove
            {
                if (this.messageSndRcv != null)
                    this.messageSndRcv = (global::Connections.TraceMessageHandler)Delegate.Remove(this.messageSndRcv, value);
            }
        }

        /// <summary>
        /// Holds the flags that ProcessMessage tests with &amp; for CROSS and UNI, and that
        /// NotifyListeners compares with == against CROSS.
        /// </summary>
        public ServerConnectionMode Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }

        public virtual string VendorName
        {
            get { return "ZALTALIX"; }
        }

        public void AddListener(App.Alerts.ConnectionBase listener)
        {
        }

        public void RemoveListener(App.Alerts.ConnectionBase listener)
        {
        }

        /// <summary>
        /// Raises VendorMessage with a table, such as the risk block type index; with no subscriber
        /// nothing happens.
        /// </summary>
        protected void RaiseVendorMessage(Hashtable message)
        {
            if (this.vendorMessage != null)
                this.vendorMessage(this, message);
        }

        /// <summary>
        /// Same compare-and-swap accessors as OnDisconnect, applied to vendorMessage.
        /// </summary>
        public event global::Connections.ConnectionMessageHandler VendorMessage
        {
            add
            {
                global::Connections.ConnectionMessageHandler eventHandler = this.vendorMessage;
                global::Connections.ConnectionMessageHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    global::Connections.ConnectionMessageHandler value2 = (global::Connections.ConnectionMessageHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.vendorMessage, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
            remove
            {
                global::Connections.ConnectionMessageHandler eventHandler = this.vendorMessage;
                global::Connections.ConnectionMessageHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    global::Connections.ConnectionMessageHandler value2 = (global::Connections.ConnectionMessageHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.vendorMessage, value2, eventHandler2);
                }
                while ((object)eventHandler != eventHandler2);
            }
        }

        internal MessageDecoder MessageDecoder
        {
            get
            {
                return this.messageDecoder;
            }
        }

        /// <summary>
        /// Read from the session each time; ProcessMessage ignores code 4002 while it is false.
        /// </summary>
        public bool Connected
        {
            get
            {
                return this.session.IsConnected;
            }
        }

        /// <summary>
        /// Goes to session.HandleDisconnect, whereas Disconnect calls session.Disconnect.
        /// </summary>
        public void DisconnectWithReason(DisconnectReason reason)
        {
            this.session.HandleDisconnect(reason);
        }

        /// <summary>
        /// Reloads the history the message names (ZaltalixGateway.History.cs).
        /// </summary>
        partial void ReloadHistory(VendorMessageEnvelope msg);

        /// <summary>
        /// With a history host the request is forwarded to the host; without one this gateway
        /// reloads the history itself.
        /// </summary>
        protected override void GetReloadHistoryRequestID(VendorMessageEnvelope msg)
        {
            if (this.historyHost != null)
                this.historyHost.SendToVendor(msg);
            else
                ReloadHistory(msg);
        }

        /// <summary>
        /// 0 while there is no server information, otherwise the session's protocol version.
        /// </summary>
        public int ServerNumber
        {
            get
            {
                return ServerInfo == null ? 0 : this.session.ProtocolVersion;
            }
        }

        /// <summary>
        /// Every outgoing request of this gateway is written to the session's stream here.
        /// </summary>
        internal void SendRequest(GatewayRequest msg)
        {
            this.session.SendToStream(msg);
        }

        /// <summary>
        /// Passes a field set with its code, direction and length to the session's full log.
        /// </summary>
        internal void LogMessage(MessageFieldSet fs, short code, bool output, int msgLength)
        {
            this.session.RaiseFullLog(fs, code, output, msgLength);
        }

        /// <summary>
        /// Hooked to session.LogonCompleted, which Dispose unhooks, and raises OnLoggedOn with this
        /// gateway as the sender.
        /// </summary>
        private void OnSessionChanged()
        {
            this.OnLoggedOn?.Invoke(this);
        }

        /// <summary>
        /// Null when there is no history host.
        /// </summary>
        public global::Trading.History.ReloadRequestTracker GetReloadHistoryIdCache()
        {
            return this.historyHost?.GetReloadHistoryIdCache();
        }
    }
}
