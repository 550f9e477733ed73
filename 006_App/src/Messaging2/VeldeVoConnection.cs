/*
 * Acts as one server connection for a trading client: it carries client requests to the server and
 * delivers server messages to listeners. SendMessageToVendor routes each vendor request by its
 * type to a static handler or to a helper object, and each helper gets this instance so it can
 * send through SendToServer. Incoming binary frames are decoded in ProcessBinaryMessage and either
 * forwarded at once or queued through the base Push, with the queued ones coming back through
 * OnProcess. Quote subscriptions register a PendingRequest before sending, so the server's reply
 * is handled in OnQuoteReceived. A separate latency list of PendingRequests, shared under a lock,
 * is matched against order updates in ResolveOrderLatency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using a;
using Aggregation;
using App.Cluster;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Connectivity;
using Messaging;
using LorbeVik.Cache.Orders;
using LorbeVik.Connection;
using InstrumentDescription = LorbeVik.Cache.Instruments.InstrumentDescription;
using Message = com.TalnoNor.Trading.message.Message;
using Rules = com.TalnoNor.Trading.cache.Rules;

namespace Messaging2
{
    public partial class VeldeVoConnection : VendorConnectionBase, Listener, IVendorConnection, IServer, IHistoryProvider, DataStream, IDisposable, IOrderProvider, IReportProvider, IReloadHistorySource
    {
        /// <summary>
        /// Gives the helper handlers the same request registry that quote subscriptions use to
        /// match replies to the stamps they sent.
        /// </summary>
        internal MessageCasts RequestManager
        {
            get { return requestManager; }
        }

        internal ForwardingProcessor Transport
        {
            get { return forwardingProcessor; }
        }

        public int ServerSessionId
        {
            get { return connection.SessionId; }
        }

        /// <summary>
        /// Flow mode is stored here and also copied into the connection group, when there is one,
        /// so both stay in step; subscription groups built later read the value from here.
        /// </summary>
        public bool IsFlowEnabled
        {
            get => isFlowEnabled;

            // Only code in the same assembly can change the flow mode, while any caller can read
            // it.
            internal set
            {
                isFlowEnabled = value;
                if (connectionGroup != null)
                    connectionGroup.FlowEnabled = value;
            }
        }

        internal Connection2 ConnectionCore
        {
            get { return connection; }
        }

        internal ServerTimeZoneInfo ServerTimeInfo
        {
            get { return connection.TimeZoneInfo; }
        }

        internal FieldIds ServerStatusInfo
        {
            get { return connection.StatusInfo; }
        }

        /// <summary>
        /// The private setter means only this class can mark the connection ready.
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// SendReloadRequest sets this flag on the group's primary connection before it sends a
        /// quote reload.
        /// </summary>
        public bool IsReplaying
        {
            get { return isReplaying; }
            set { isReplaying = value; }
        }

        #region History

        /// <summary>
        /// Method loads requested history or object of any kind
        /// </summary>
        /// <param name="historyParams">Parameters define the type of history and filter</param>
        /// <returns>List of messages as result</returns>
        public List<HistoryMessage> GetHistory(HistoryRequest historyParams)
        {
            // History loading is fully delegated, and the result list comes straight from the
            // history provider.
            return historyProvider.GetHistory(historyParams);
        }

        #endregion

        /// <summary>
        /// Registers fixed global feature rules as string flags. Each is set to "1" except
        /// FUNCTION_SLTP, which is set to "0". Calling it again on the same rule set passes the
        /// same values again.
        /// </summary>
        public void InitRules(Rules ruleSet)
        {
            ruleSet.AddGlobalRule("FUNCTION_TRADING", "1");
            ruleSet.AddGlobalRule("FUNCTION_SLTP", "0");
            ruleSet.AddGlobalRule("FUNCTION_BINDEDORDERS", "1");
            ruleSet.AddGlobalRule("FUNCTION_NEWS_SEARCH", "1");
            ruleSet.AddGlobalRule("FUNCTION_MODIFY_ORDERTYPE", "1");
            ruleSet.AddGlobalRule("FUNCTION_MODIFY_AMOUNT", "1");
            ruleSet.AddGlobalRule("FUNCTION_MODIFY_PRICE", "1");
            ruleSet.AddGlobalRule("FUNCTION_MODIFY_TIF", "1");
            ruleSet.AddGlobalRule("FUNCTION_ALLOW_RENCO_NON_TICK_HISTORY", "1");
        }

        /// <summary>
        /// Each request type is cast to its concrete request class, so a message whose type tag
        /// does not match its class throws InvalidCastException here. Handlers fill any reply on
        /// the request object itself, and this method returns nothing.
        /// </summary>
        public void SendMessageToVendor(VendorMessage message)
        {
            switch (message.GetVendorMessageType())
            {
                case VendorMessageType.ORDER:
                    OrderHandler.Process(this, (OrderRequest)message);
                    break;
                case VendorMessageType.TRANSFER:
                    TransferHandler.Transfer(this, (TransferRequest)message);
                    break;
                case VendorMessageType.BLOCK_TRANSFER:
                    TransferHandler.BlockTransfer(this, (BlockTransferRequest)message);
                    break;
                case VendorMessageType.NEWS_DETAIL_REQUEST:
                    NewsDetailHandler.Process(this, (NewsDetailRequest)message);
                    break;
                case VendorMessageType.MODIFY_WORKING_ORDER:
                    ModifyWorkingOrderHandler.Process(this, (ModifyWorkingOrderRequest)message);
                    break;
                case VendorMessageType.QUOTE_BOOK:
                    QuoteBookHandler.Process(this, (QuoteBookRequest)message);
                    break;
                case VendorMessageType.TRADE_EXPERIENCE:
                    TradeExperienceHandler.Process(this);
                    break;
                case VendorMessageType.UPDATE_COMMENT:
                    CommentUpdateHandler.Process(this, (CommentUpdateRequest)message);
                    break;
                case VendorMessageType.UPDATE_MAIL:
                    MailUpdateHandler.Process(this, (MailUpdateRequest)message);
                    break;
                case VendorMessageType.UPDATE_PASSWORD:
                    PasswordUpdateHandler.Process(this, (PasswordUpdateRequest)message);
                    break;
                case VendorMessageType.UPDATE_SECURITY_ANSWER:
                    SecurityAnswerUpdateHandler.Process(this, (SecurityAnswerUpdateRequest)message);
                    break;
                case VendorMessageType.GET_CUSTOM_FIELD_DESCRIPTION:
                    CustomFieldDescriptionHandler.Process(this, (CustomFieldDescriptionRequest)message);
                    break;
                case VendorMessageType.DELETE_BINDED_ORDER:
                    // Deleting a bound order goes through the order executor rather than a static
                    // handler, unlike the other order-related requests.
                    orderExecutor.DeleteBindedOrder((DeleteBindedOrderRequest)message);
                    break;
                case VendorMessageType.ORDER_ALERT_EXISTENCE:
                    OrderAlertExistenceHandler.Process(this, ((OrderAlertExistenceRequest)message).GetOrderId());
                    break;
                // Both suggest variants share one path, and the history provider receives the
                // request without a cast.
                case VendorMessageType.SUGGEST_FILTERED:
                case VendorMessageType.SUGGEST_EXACT:
                    historyProvider.Suggest(message);
                    break;
                case VendorMessageType.REQUEST_GET_CLIENT_OVERNIGHT_DEPOSIT:
                    OvernightDepositHandler.Process(this, (OvernightDepositRequest)message);
                    break;
                case VendorMessageType.REQUEST_GET_VOLATILITY:
                    VolatilityHandler.Process(this, (VolatilityRequest)message);
                    break;
                case VendorMessageType.SMART_QUERY:
                    smartQueryProcessor.Process((SmartQueryRequest)message);
                    break;
                case VendorMessageType.INSTRUMENT_REQUEST:
                    InstrumentHandler.GetInstrument(this, (InstrumentRequest)message);
                    break;
                case VendorMessageType.INSTRUMENTS_REQUEST:
                    InstrumentHandler.GetInstruments(this, (InstrumentsRequest)message);
                    break;
                case VendorMessageType.INSTRUMENT_HTML_DETAIL_REQUEST:
                    InstrumentHandler.GetHtmlDetail(this, (InstrumentHtmlDetailRequest)message);
                    break;
                case VendorMessageType.REQUEST_BINDED_ORDERS_DESCRIPTION:
                    BindedOrdersDescriptionHandler.Process(this, (BindedOrdersDescriptionRequest)message);
                    break;
                case VendorMessageType.VENDOR_LOGS_REQUEST:
                    VendorLogsHandler.Process(this, (VendorLogsRequest)message);
                    break;
                case VendorMessageType.GET_FIX_ORDER:
                    FixOrderHandler.Process(this, (FixOrderRequest)message);
                    break;
                case VendorMessageType.GET_LIMIT_CHECK_DATA:
                    LimitCheckDataHandler.Process(this);
                    break;
                case VendorMessageType.GET_MAIL_INFO:
                    MailInfoHandler.Process(this, (MailInfoRequest)message);
                    break;
                case VendorMessageType.GET_USERDEFINED_STRATEGY:
                    UserDefinedStrategyGetHandler.Process(this, (GetUserDefinedStrategyRequest)message);
                    break;
                case VendorMessageType.PUT_USERDEFINED_STRATEGY:
                    UserDefinedStrategyPutHandler.Process(this, (PutUserDefinedStrategyRequest)message);
                    break;
                case VendorMessageType.GET_BALANCE_TRANSFERS:
                    BalanceTransfersHandler.Process(this);
                    break;
                case VendorMessageType.CREATE_PRIVATE_ACCOUNT:
                    PrivateAccountHandler.Process(this, (CreatePrivateAccountRequest)message);
                    break;
                case VendorMessageType.REQUEST_RATES:
                    RatesHandler.Process(this, (RatesRequest)message);
                    break;
                case VendorMessageType.GET_ACCOUNTS_LIST:
                    AccountsListHandler.Process(this, (AccountsListRequest)message);
                    break;
                case VendorMessageType.REQUEST_GET_COMMISSION:
                    CommissionHandler.GetCommission(this, (CommissionRequest)message);
                    break;
                case VendorMessageType.UPDATE_OHLC_LOCALS:
                    OhlcLocalsHandler.Process(this, (OhlcLocalsRequest)message);
                    break;
                case VendorMessageType.CLOSE_ALL_POSITIONS:
                    CloseAllPositionsHandler.Process(this);
                    break;
                case VendorMessageType.GET_SURVEY:
                    SurveyGetHandler.Process(this, (GetSurveyRequest)message);
                    break;
                case VendorMessageType.SAVE_SURVEY:
                    SurveySaveHandler.Process(this, (SaveSurveyRequest)message);
                    break;
                case VendorMessageType.HISTORY_RELOAD_REQUEST:
                    historyProvider.RequestReload((AggregationHistoryReloadRequestMessage)message);
                    break;
                // Open-trades requests only get the contract size from the connection core here,
                // and nothing is sent to the server in this branch.
                case VendorMessageType.OPEN_TRADES:
                    ((OpenTradesRequest)message).SetContractSize(connection.GetContractSize());
                    break;
                case VendorMessageType.ADD_ORDER_ALERT:
                    OrderAlertAddHandler.Process(this, (AdpriviTeclertRequest)message);
                    break;
                case VendorMessageType.DELETE_ORDER_ALERT:
                    OrderAlertDeleteHandler.Process(this, (DeleteOrderAlertRequest)message);
                    break;
                case VendorMessageType.UPDATE_ORDER_ALERT:
                    OrderAlertUpdateHandler.Process(this, (UpdateOrderAlertRequest)message);
                    break;
                case VendorMessageType.CHART_HISTORY_REQUEST:
                    ChartHistoryHandler.Process(this, (ChartHistoryRequest)message);
                    break;
                case VendorMessageType.DELETE_EMAIL:
                    EmailDeleteHandler.Process(this, (DeleteEmailRequest)message);
                    break;
                case VendorMessageType.UPDATE_EMAIL:
                    EmailUpdateHandler.Process(this, (UpdateEmailRequest)message);
                    break;
                case VendorMessageType.GET_EMAILS:
                    EmailsGetHandler.Process(this, (GetEmailsRequest)message);
                    break;
                // This is the one case handled inline. It builds a subscription message that
                // honours the current flow mode and sends it through the request manager. It then
                // parses the subscription id from the response that is stored on the request once
                // SendRequest returns.
                case VendorMessageType.QUOTES_SUBSCRIPTION:
                    QuotesSubscriptionRequest msg = (QuotesSubscriptionRequest)message;
                    InstrumentSubscriptionMessage subscriptionMessage = SubscriptionHelper.CreateSubscriptionMessage(msg, IsFlowEnabled);
                    RequestManager.SendRequest<SubscriptionMessage>(subscriptionMessage, message);

                    msg.SetSubscriptionId(SubscriptionHelper.ParseSubscriptionId(message.GetResponse()));
                    break;
                case VendorMessageType.CHANGE_PASSWORD:
                    ChangePasswordHandler.Process(this, (ChangePasswordRequest)message);
                    break;
                case VendorMessageType.ADD_EMAIL:
                    EmailAddHandler.Process(this, (AddEmailRequest)message);
                    break;
                case VendorMessageType.CHECK_EXECUTION_PROPERTY:
                    ExecutionPropertyHandler.Process(this, (ExecutionPropertyRequest)message);
                    break;
                case VendorMessageType.ACCOUNT_CLOSING_SESSION_REPORT:
                    ClosingSessionReportHandler.Process(this, (ClosingSessionReportRequest)message);
                    break;
                case VendorMessageType.COMPOSED_DEPOSITS_REPORT:
                    ComposedDepositsReportHandler.Process(this, (ComposedDepositsReportRequest)message);
                    break;
                case VendorMessageType.MARGIN_EXCEPTION_REPORT:
                    MarginExceptionReportHandler.Process(this, (MarginExceptionReportRequest)message);
                    break;
                case VendorMessageType.LIQUIDATION_REPORT:
                    LiquidationReportHandler.Process(this, (LiquidationReportRequest)message);
                    break;
                case VendorMessageType.STATEMENT_REPORT:
                    StatementReportHandler.Process(this, (StatementReportRequest)message);
                    break;
                case VendorMessageType.SWAP_ACCOUNT_OBJECT:
                    SwapAccountObjectHandler.Process(this, (SwapAccountObjectRequest)message);
                    break;
                case VendorMessageType.REQUEST_GET_USERSETTINGS:
                    UserSettingsGetHandler.Process(this, (GetUserSettingsRequest)message);
                    break;
                case VendorMessageType.REQUEST_SET_USERSETTINGS:
                    UserSettingsSetHandler.Process(this, (SetUserSettingsRequest)message);
                    break;
                case VendorMessageType.PUSH_SEND_ALERT:
                    PushAlertHandler.Process(this, (PushAlertRequest)message);
                    break;
                // Request types with no case are dropped without any reply or log.
                default:
                    break;
            }
        }

        /// <summary>
        /// Method do login on the server
        /// </summary>
        /// <param name="parameters">User, pasw etc.</param>
        /// <returns></returns>
        public LoginResult Connect(ConnectionParameters parameters)
        {
            // The rule-set id is kept only for web-app logins and is null for any other parameters
            // type. ProcessMessages later uses it to route messages once this connection is
            // disposed.
            ruleSetId = (parameters as WebAppLoginParameters)?.RuleSetId();
            return connection.Connect(parameters);
        }

        public void RaiseConnect(ProviderState state)
        {
            // Lets other code raise OnConnect with a chosen provider state. Nothing happens when
            // no handler is attached.
            OnConnect?.Invoke(this, state);
        }

        /// <summary>
        /// The null-conditional call makes this a no-op if the connection core was never created,
        /// so Dispose can call it without a check.
        /// </summary>
        public void Disconnect(DisconnectReason reason)
        {
            connection?.Disconnect(reason);
        }

        /// <summary>
        /// isDisposed is set first, so any message decoded during teardown goes to the session
        /// dispatcher instead of this instance's queue. The Closed handler is detached before
        /// Disconnect, so a Closed event raised during that disconnect is not passed on through
        /// connectionClosed.
        /// </summary>
        public override void Dispose()
        {
            isDisposed = true;
            forwardingProcessor?.Dispose();
            if (connection != null)
                connection.Closed -= OnConnectionClosed;
            Disconnect(DisconnectReason.CLIENT);
            base.Dispose();
        }

        /// <summary>
        /// The state argument is not used, and subscribers receive only this instance.
        /// </summary>
        internal void RaiseDisconnect(object state)
        {
            if (OnDisconnect != null)
                OnDisconnect(this);
        }

        public event DisconnectHandler OnDisconnect;

        public event ConnectHandler OnConnect;

        /// <summary>
        /// Each instrument gets its own subscription message sent without waiting. The &amp;=
        /// operator still runs SubscribeInstrument for every item, so one failure does not stop the
        /// rest but makes the result false. An empty list returns true.
        /// </summary>
        public bool SubscribeQuote(InstrumentList subscribeVendorMessage)
        {
            bool result = true;

            for (int i = 0; i < subscribeVendorMessage.GetCount(); i++)
            {
                Instrument si = subscribeVendorMessage.GetItem(i);
                result &= SubscribeInstrument(si, false);
            }

            return result;
        }

        /// <summary>
        /// Write subscription messages
        /// </summary>
        /// <param name="si">Instrument to subscribe</param>
        /// <param name="sync">If sync .. Send message and wait </param>
        /// <returns></returns>
        private bool SubscribeInstrument(Instrument si, bool sync)
        {
            try
            {
                QuoteSubscribeMessage subscribeMessage = new QuoteSubscribeMessage();
                subscribeMessage.SetSubscriptionType(SubscriptionType.Subscribe);

                // This dictionary is captured by the response closure, so OnQuoteReceived can find
                // the group by the subscription group id the server echoes back.
                Dictionary<int, SubscriptionGroup> groups = new Dictionary<int, SubscriptionGroup>();

                bool isMessageCreated = false;

                int mode = si.GetMode();

                SubscriptionGroup subscriptionGroup = new SubscriptionGroup();

                if (FillSubscriptionGroup(subscriptionGroup, si, SubscriptionType.Subscribe))
                {
                    subscriptionGroup.QuoteMode = mode;
                    int subscriptionGroupId = 0;
                    subscriptionGroup.SetId(subscriptionGroupId);
                    subscribeMessage.Groups.AddGroup(subscriptionGroup, IsFlowEnabled);
                    groups.Add(subscriptionGroupId, subscriptionGroup);
                    isMessageCreated = true;
                }

                if (isMessageCreated)
                {
                    CallOnMsgSndRcv(MessageFlow.MessageSent);
                    // The stamp is kept as a long on the pending request but written to the
                    // message as an int. Matching replies to requests depends on the two agreeing.
                    long messageToSendStamp = subscribeMessage.BuildStamp();

                    subscribeMessage.SetStamp((int)messageToSendStamp);
                    PendingRequest request = new PendingRequest();
                    request.Stamp = messageToSendStamp;
                    // The lambda captures request itself, so the handler can unregister that exact
                    // entry when the reply arrives.
                    request.ResponseHandler = response => OnQuoteReceived(response, request, groups, mode);
                    // The handler is registered before the send, so a reply that comes back
                    // quickly already finds it.
                    requestManager.Register(request);
                    SendToServer(subscribeMessage);

                    // Only synchronous callers block on the reply, and SubscribeQuote always
                    // passes false.
                    if (sync)
                        requestManager.Wait(request, 2000, 25);
                }
                return true;
            }
            catch (Exception e)
            {
                Utils.Log(e);
                return false;
            }
        }

        /// <summary>
        /// Proceed subscription response
        /// </summary>
        private string OnQuoteReceived(Message msg, PendingRequest request, Dictionary<int, SubscriptionGroup> groups, int mode)
        {
            requestManager.Unregister(request);
            QuotesInfoMessage quotesMessage = msg as QuotesInfoMessage;

            // Subscribe response comes with -1 subscriptionGroupId
            if (quotesMessage != null && quotesMessage.GetSubscriptionGroupId() >= 0 &&
                groups.ContainsKey(quotesMessage.GetSubscriptionGroupId()))
            {
                SubscriptionGroup tableElement = groups[quotesMessage.GetSubscriptionGroupId()];

                // Disabled stays null unless bit 1 of the group's quote mode is set. For example,
                // with QuoteMode 3 and no cache state in the reply, msgDisabled becomes true. With
                // QuoteMode 2 it stays null.
                bool? msgDisabled = null;
                if ((tableElement.QuoteMode & 1) == 1)
                {
                    msgDisabled = !quotesMessage.GetCacheState().HasValue;
                }

                bool? msgIsMas = quotesMessage.GetUseMids();
                // The level count is reported only when the reply carries no cache state.
                // Otherwise the dispatcher gets 0 levels.
                int lvl = !quotesMessage.GetCacheState().HasValue ? quotesMessage.GetLevelCount() : 0;
                ClientSession.Instance().Dispatcher.UpdateQuoteSubscription(tableElement.GetTradableId(), tableElement.GetQuoteRouteId(), lvl, msgIsMas, msgDisabled, mode);

                // A cached state gives an immediate quote, and it is forwarded only when the cache
                // actually builds one.
                if (quotesMessage.GetCacheState().HasValue)
                {
                    Quote2Message quote = quoteCache.CreateQuote(decoder, tableElement, quotesMessage.GetCacheState().Value);
                    if (quote != null)
                        ForwardToListeners(quote);
                }
                else if ((tableElement.QuoteMode & 2) == 2 && (quotesMessage.GetMode() & 2) == 2)
                    quoteCache.ReloadQuoteHistory(tableElement);
            }

            return "";
        }

        /// <summary>
        /// The reload is sent on the group's primary connection, which may be another instance, and
        /// that instance's counters and replay flag are updated. Without a group, or when the group
        /// returns no primary, nothing is sent.
        /// </summary>
        public void SendReloadRequest()
        {
            VeldeVoConnection srv = connectionGroup?.GetPrimary(this);
            if (srv != null)
            {
                srv.IsReplaying = true;
                QuoteReloadMessage reloadMessage = new QuoteReloadMessage();
                reloadMessage.SetSubscriptionType(SubscriptionType.Subscribe);
                srv.CallOnMsgSndRcv(MessageFlow.MessageSent);
                srv.SendToServer(reloadMessage);
            }
        }

        /// <summary>
        /// Returns the quote cache's own dictionary object, so changes made by callers show up in
        /// the cache.
        /// </summary>
        public Dictionary<string, Dictionary<int, int>> GetAvancedTable()
        {
            return quoteCache.AdvancedTable;
        }

        /// <summary>
        /// Like SubscribeQuote, every instrument is tried, and any failure makes the result false.
        /// </summary>
        public bool UnSubscribeQuote(InstrumentList subscribeVendorMessage)
        {
            bool result = true;

            for (int i = 0; i < subscribeVendorMessage.GetCount(); i++)
            {
                Instrument si = subscribeVendorMessage.GetItem(i);
                result &= UnsubscribeInstrument(si);
            }

            return result;
        }

        /// <summary>
        /// Unsubscribe is sent without registering a reply handler, so any reply to it is not
        /// matched here. Like subscribe, it returns true when the instrument is skipped.
        /// </summary>
        private bool UnsubscribeInstrument(Instrument si)
        {
            try
            {
                QuoteSubscribeMessage subscribeMessage = new QuoteSubscribeMessage();
                subscribeMessage.SetSubscriptionType(SubscriptionType.Unsubscribe);
                bool isMessageCreated = false;

                SubscriptionGroup subscriptionGroup = new SubscriptionGroup();

                if (FillSubscriptionGroup(subscriptionGroup, si, SubscriptionType.Unsubscribe))
                {
                    subscribeMessage.Groups.AddGroup(subscriptionGroup, IsFlowEnabled);
                    isMessageCreated = true;
                }

                if (isMessageCreated)
                {
                    CallOnMsgSndRcv(MessageFlow.MessageSent);
                    SendToServer(subscribeMessage);
                }
                return true;
            }
            catch (Exception e)
            {
                Utils.Log(e);
                return false;
            }
        }

        /// <summary>
        /// Fills the group from the instrument's description and market, and returns false without
        /// touching the group when the tradable id is "-1". The tradable id and quote route id are
        /// chosen per market, while the raw tradable id is added as tradable information with the
        /// subscribe or unsubscribe type.
        /// </summary>
        private bool FillSubscriptionGroup(SubscriptionGroup group, Instrument si, SubscriptionType subscribeType)
        {
            InstrumentDescription iDesc = si.GetDescription();
            InstrumentMarket market = si.GetMarket();
            if (iDesc.TradableId == "-1")
                return false;
            //Send subscribtion for all quoteRoutes
            group.AddTradableId(iDesc.GetTradableIdForSubscribe(market));
            group.SetMode(si.GetMode());
            group.SetCachedFlag(false);
            group.SetQuoteRouteId(iDesc.GetQuoteRouteIdForSubscribe(market));
            group.SetSubscriptionPolicy(market);
            group.AddTradableInformation(iDesc.TradableId, market, subscribeType);

            return true;
        }

        /// <summary>
        /// The stopwatch starts as tracking begins, so its elapsed ticks later measure the latency.
        /// New entries go to the front of the list, so a scan from index 0 meets the newest
        /// requests first.
        /// </summary>
        internal void TrackPendingRequest(PendingRequest wrapper)
        {
            wrapper.Timer = new Stopwatch();
            wrapper.Timer.Start();
            lock (pendingRequests) { pendingRequests.Insert(0, wrapper); }
        }

        /// <summary>
        /// Removes the entry without taking the lock itself. In the code here it is called only
        /// from inside the lock held by ResolveOrderLatency.
        /// </summary>
        private void ReleasePendingRequest(PendingRequest wrapper)
        {
            wrapper.Timer.Stop();
            pendingRequests.Remove(wrapper);
        }

        /// <summary>
        /// Scans tracked requests for one matching the order update. An entry older than 500000000
        /// stopwatch ticks is dropped while scanning, and i is stepped back so the next entry,
        /// which shifts into the freed slot, is not skipped. The first match decides the result,
        /// and no match or an exception gives 0.
        /// </summary>
        internal long ResolveOrderLatency(OpenOrderMessage msg)
        {
            try
            {
                lock (pendingRequests)
                {
                    for (int i = 0; i < pendingRequests.Count; i++)
                    {
                        PendingRequest w = pendingRequests[i];
                        long sw = w.Timer.ElapsedTicks;
                        if (sw > 500000000L)
                        {
                            ReleasePendingRequest(w);
                            i--;
                        }
                        else if ((msg.ClientOrderId == w.ClientOrderId)
                                 || (w.DependentClientOrderIds != null && w.DependentClientOrderIds.Contains(msg.ClientOrderId)))
                        {
                            OrderStatus? status = msg.OrderStatus;
                            switch (status)
                            {
                                case OrderStatus.Inactive:
                                    ReleasePendingRequest(w);
                                    if (msg.OrderType == 10031)
                                        return sw;
                                    return 0;
                                case OrderStatus.Rejected:
                                case OrderStatus.Cancelled:
                                    ReleasePendingRequest(w);
                                    return sw;
                            }
                            return sw;
                        }
                        else if (msg.OrderNumber == w.OrderId.ToString()
                                 || msg.BoundToOrderId == w.OrderId.ToString())
                        {
                            OrderStatus? status = msg.OrderStatus;
                            switch (status)
                            {
                                case OrderStatus.Inactive:
                                    ReleasePendingRequest(w);
                                    return 0;
                                case OrderStatus.Rejected:
                                case OrderStatus.Cancelled:
                                    ReleasePendingRequest(w);
                                    return sw;
                            }
                            return sw;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Log(e);
            }
            return 0;
        }

        /// <summary>
        /// Tracking starts before the send, so the stopwatch also counts the send time and an
        /// update that arrives quickly can already be matched.
        /// </summary>
        internal void SendWithWrapper(OutgoingMessage message, PendingRequest wrapper)
        {
            TrackPendingRequest(wrapper);
            SendToServer(message);
        }


        /// <summary>
        /// The order entry points below pass through to the order executor and return its result
        /// unchanged.
        /// </summary>
        public PlaceOrderResult PlaceOrder(PlaceOrderMessage placeOrderMessage)
        {
            return orderExecutor.PlaceOrder(placeOrderMessage);
        }

        public PlaceOrderResult ReplaceOrder(ReplaceOrderMessage replaceOrderMessage)
        {
            return orderExecutor.ReplaceOrder(replaceOrderMessage);
        }

        public PlaceOrderResult CancelOrder(CancelOrderMessage cancelOrderMessage)
        {
            return orderExecutor.CancelOrder(cancelOrderMessage);
        }

        public PlaceOrderResult RollbackPosition(RollBackPositionMessage rollbackPositionMessage)
        {
            return orderExecutor.RollbackPosition(rollbackPositionMessage);
        }

        public PlaceOrderResult ClosePosition(ClosePositionMessage closePositionMessage)
        {
            return orderExecutor.ClosePosition(closePositionMessage);
        }

        /// <summary>
        /// Messages from the listener interface go through this class's Push, so null messages are
        /// dropped before reaching the base queue.
        /// </summary>
        void Listener.newMessage(object sender, Message message)
        {
            Push(message);
        }

        public ReportTable GetReport(ReportParameters paramsTable)
        {
            return reportProvider.GetReport(paramsTable);
        }

        /// <summary>
        /// A null message is ignored, and a repeated id overwrites the earlier name in the
        /// decoder's rule table.
        /// </summary>
        public void StoreServerRule(ServerRuleMessage message)
        {
            if (message == null)
                return;
            decoder.Rules[message.Id] = message.Name;
        }

        /// <summary>
        /// Returns null for an id that was never stored.
        /// </summary>
        public string GetStoredRule(int id)
        {
            if (decoder.Rules.TryGetValue(id, out string result))
                return result;
            return null;
        }


        /// <summary>
        /// Получение маржи.по запросу в терминал
        /// </summary>
        /// <param name="request"></param>
        public void GetMargin(InstrumentMarginMessage request)
        {
            // The margin request is passed to the commission handler with this connection, and the
            // reply goes wherever that handler puts it.
            CommissionHandler.GetMargin(this, request);
        }

        /// <summary>
        /// Only connections whose mode has the Primary flag set deliver to listeners, so messages
        /// on other connections stop here.
        /// </summary>
        private void ForwardToListeners(Message im)
        {
            // A bitwise test is used here, while NotifyListeners compares the mode with Primary
            // for equality. A combined mode therefore passes here but skips the block-transfer
            // extras there.
            if ((Mode & ServerConnectionMode.Primary) > 0)
                NotifyListeners(im);
        }

        /// <summary>
        /// Fills the forward base instrument name only when an id other than -1 is present and the
        /// name is still empty. It tries the decoder's name table first and loads the underlier
        /// from the server only on a miss.
        /// </summary>
        private async Task ResolveForwardBaseInstrument(InstrumentMessage im)
        {
            if (im.ForwardBaseInstrumentID.HasValue && im.ForwardBaseInstrumentID.Value != -1 && string.IsNullOrEmpty(im.ForwardBaseInstrument))
            {
                int underId = im.ForwardBaseInstrumentID.Value;

                Hashtable nameTable = decoder.InstrumentNames;

                if (nameTable.ContainsKey(underId))
                    im.ForwardBaseInstrument = (string)nameTable[underId];
                else
                {
                    await LoadUnderlier(underId, im);
                }
            }
        }

        /// <summary>
        /// The instrument lookup runs synchronously inside a task started with
        /// Task.Factory.StartNew. Its response is read back from the same request object. A found
        /// underlier sets the name and is itself forwarded to listeners, and a miss is only logged.
        /// </summary>
        private Task LoadUnderlier(int undId, InstrumentMessage im)
        {
            return Task.Factory.StartNew(() =>
            {
                InstrumentRequest instrMessage = new InstrumentRequest();
                instrMessage.SetMessageId(undId.ToString());

                InstrumentHandler.GetInstrument(this, instrMessage);

                if (instrMessage.GetResponse() is InstrumentMessage umsg)
                {
                    im.ForwardBaseInstrument = umsg.Name;
                    ForwardToListeners(umsg);
                }
                else
                    Utils.Log("InstrumentMessage", "Not found underlier id: " + undId);
            });
        }

        /// <summary>
        /// Always returns 1, whether or not decoding worked. A frame that cannot be decoded is only
        /// written to the console, with its first four bytes when it has at least four.
        /// </summary>
        public int ProcessBinaryMessage(byte[] binMsg)
        {
            Message[] garrivikMsg = decoder.Decode(binMsg);

            if (garrivikMsg != null)
                ProcessMessages(garrivikMsg);
            else if (binMsg.Length >= 4)
                Console.WriteLine("UNKNOWN MESSAGE " + binMsg[0] + " " + binMsg[1] + " " + binMsg[2] + " " + binMsg[3]);
            else
                Console.WriteLine("UNKNOWN MESSAGE (too small)");

            return 1;
        }

        /// <summary>
        /// Instrument and instrument-detail messages skip the base queue and go straight to
        /// listeners. Other messages are queued through base.Push while the connection is live, and
        /// after disposal they are handed to the session dispatcher with the stored rule-set id.
        /// Null entries in the array are skipped.
        /// </summary>
        private void ProcessMessages(Message[] garrivikMsg)
        {
            for (int i = 0; i < garrivikMsg.Length; i++)
            {
                Message fsMsg = garrivikMsg[i];
                if (fsMsg == null)
                    continue;

                if (fsMsg.Code == MessageCode.Instrument || fsMsg.Code == MessageCode.InstrumentDetails)
                    ForwardToListeners(fsMsg);
                else if (isDisposed)
                    ClientSession.Instance().Dispatcher.ForwardMessage(ruleSetId, fsMsg);
                else
                    base.Push(fsMsg);
            }
        }

        /// <summary>
        /// Push message from server to client
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override int Push(Message msg)
        {
            if (msg == null)
                return 0;
            return base.Push(msg);
        }

        /// <summary>
        /// Each message handed to this override goes through ForwardToListeners, so it reaches
        /// listeners only when the mode has the Primary flag.
        /// </summary>
        protected override void OnProcess(Message message)
        {
            ForwardToListeners(message);
        }

        /// <summary>
        /// Builds a single throttling rule with value 1 and delivers it through NotifyListeners.
        /// </summary>
        private void SendThrottlingRule()
        {
            RuleMessage msgRule = CreateRuleMessage("VALUE_THROTLING_PANEL_LIMIT_AGGRESSOR_BALANCE_COUNT", "1");
            NotifyListeners(msgRule);
        }

        /// <summary>
        /// Wraps a name and value into a RULED_INFO rule message. The fixed name is "RULE" and the
        /// value has the form name=value, for example "X=1".
        /// </summary>
        private RuleMessage CreateRuleMessage(string name, string value)
        {
            RuleMessage msgRule = new RuleMessage
            {
                Type = RuleMessageType.RULED_INFO,
                Name = "RULE",
                Value = $"{name}={value}"
            };

            return msgRule;
        }

        /// <summary>
        /// Extends the base list with two extra order types, identified only by their numeric ids.
        /// </summary>
        protected override List<OrderTypeRef> GetAllowedOrderTypes()
        {
            List<OrderTypeRef> result = base.GetAllowedOrderTypes();
            result.Add(OrderTypeRef.FromId(10076));
            result.Add(OrderTypeRef.FromId(10070));
            return result;
        }

        /// <summary>
        /// Counts every delivery as a primary receive, even on non-primary connections. When the
        /// mode is exactly Primary and a "finishblocktransfer" rule arrives, it publishes strategy
        /// states and the finish state. If time-zone info is known, it then sends a
        /// "serverTimeZoneId" rule, and the triggering message itself is delivered last.
        /// </summary>
        public override void NotifyListeners(Message msg)
        {
            CallOnMsgSndRcv(MessageFlow.MessagePrimaryReceived);

            if (Mode == ServerConnectionMode.Primary)
            {
                if (msg is RuleMessage msg1 && msg1.Name == "finishblocktransfer")
                {
                    PublishStrategyStates();
                    RaiseVendorMessage(StrategyBase.GetFinishState());

                    if (ServerTimeInfo != null)
                    {
                        RuleMessage msgRule = new RuleMessage
                        {
                            Name = "serverTimeZoneId",
                            Value = ServerTimeInfo.TimeZoneId
                        };

                        m_Listener?.newMessage(this, msgRule);
                        RaiseMessageReceived(msgRule);
                    }
                }
            }

            // Every message goes both to the single m_Listener and to MessageReceived subscribers,
            // in that order.
            m_Listener?.newMessage(this, msg);
            RaiseMessageReceived(msg);
        }

        internal event MessageReceivedHandler MessageReceived;

        private void RaiseMessageReceived(Message msg)
        {
            if (MessageReceived != null)
                MessageReceived(this, msg);
        }

        /// <summary>
        /// Holds the strategy registry lock while it marks every strategy item as 100 percent done,
        /// updates each one with the shared update context, and raises the registry snapshot as a
        /// vendor message. This keeps the registry unchanged for that whole sequence.
        /// </summary>
        private void PublishStrategyStates()
        {
            lock (strategyRegistry)
            {
                StrategyItem[] items = strategyRegistry.GetItems();
                for (int i = 0; i < items.Length; i++)
                {
                    items[i].SetProgress(100d);
                    items[i].Update(updateContext, updateSource, updateOptions);
                }

                Hashtable message = strategyRegistry.ToHashtable();
                RaiseVendorMessage(message);
            }
        }

        protected override void CallOnMsgSndRcv(MessageFlow msgType)
        {
            messageSndRcvHandler?.Invoke(this, msgType);
        }

        /// <summary>
        /// Custom accessors combine handlers into one private delegate. Remove is skipped when
        /// nothing is attached, and CallOnMsgSndRcv invokes the combined delegate.
        /// </summary>
        public event MessageSndRcvHandler OnMessageSndRcv
        {
            add { this.messageSndRcvHandler = (MessageSndRcvHandler)Delegate.Combine(this.messageSndRcvHandler, value); }
            remove
            {
                if (this.messageSndRcvHandler != null)
                {
                    this.messageSndRcvHandler = (MessageSndRcvHandler)Delegate.Remove(this.messageSndRcvHandler, value);
                }
            }
        }

        public ServerConnectionMode Mode { get => mode; set => mode = value; }

        public virtual string VendorName { get => "ZALTALIX"; }

        public void AddListener(Listener listener)
        {

        }

        public void RemoveListener(Listener listener)
        {

        }

        protected void RaiseVendorMessage(Hashtable message)
        {
            if (this.VendorMessage != null)
            {
                this.VendorMessage(this, message);
            }
        }

        public event VendorMessageHandler VendorMessage;

        /// <summary>
        /// Exposes the message decoder, which also holds the instrument name table and the stored
        /// server rules.
        /// </summary>
        internal MessageDecoder ServerSymbolCache
        {
            get { return decoder; }
        }

        public bool Connected
        {
            get
            {
                return connection.IsConnected;
            }
        }

        public void ForceDisconnect(DisconnectReason reason)
        {
            connection.ForceDisconnect(reason);
        }

        /// <summary>
        /// A connection group, when present, handles reload requests. Otherwise this connection's
        /// own history provider does.
        /// </summary>
        protected override void GetReloadHistoryRequestID(AggregationHistoryReloadRequestMessage msg)
        {
            if (connectionGroup != null)
                connectionGroup.RequestReload(msg);
            else
                historyProvider.RequestReload(msg);
        }

        /// <summary>
        /// Capacity is 0 until the server time-zone info is available.
        /// </summary>
        public int ServerCapacity { get { return ServerTimeInfo == null ? 0 : ServerTimeInfo.Capacity; } }

        /// <summary>
        /// Every outgoing message, including those from the helper handlers, goes through the
        /// connection core here.
        /// </summary>
        internal void SendToServer(OutgoingMessage msg)
        {
            connection.Send(msg);
        }

        internal void LogMessage(FieldSet fs, MessageCode code, bool output, int msgLength)
        {
            connection.AddLog(fs, code, output, msgLength);
        }


        /// <summary>
        /// Relays the connection core's Closed event to connectionClosed subscribers with this
        /// instance as the argument. Dispose detaches it.
        /// </summary>
        private void OnConnectionClosed()
        {
            connectionClosed?.Invoke(this);
        }

        /// <summary>
        /// Returns null when there is no connection group.
        /// </summary>
        public ReloadHistoryIDCache GetReloadHistoryIdCache()
        {
            return connectionGroup?.GetReloadHistoryIdCache();
        }

        internal void ApplyServerAggregations(ServerAggregationMap serverAggregations)
        {
            historyProvider.ApplyAggregations(serverAggregations);
        }

        /// <summary>
        /// Sets whether the history provider works as a quote-history node, and the provider keeps
        /// the value.
        /// </summary>
        internal void SetQuoteHistoryNode(bool isQHNode)
        {
            historyProvider.IsQuoteHistoryNode = isQHNode;
        }
    }
}
