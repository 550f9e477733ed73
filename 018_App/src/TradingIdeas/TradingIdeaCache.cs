/*
 * Keeps the client-side picture of trading strategies (TradingIdea), their signals and the
 * protective orders bound to those signals, and exchanges the related messages with the vendor
 * through DataCache2. Incoming messages enter through HandleMessage, which dispatches on the
 * message code to handlers that add, update or remove entries in three concurrent dictionaries and
 * raise the matching events. Outgoing requests such as subscriptions, trade signals, cancellations
 * and real orders are built here and passed to SendToVendor or the connection manager, and several
 * of them read a reply from the sent object afterwards. Market-signal subscription is sent once
 * per cache lifetime, and Clear resets that flag together with all cached data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ae;
using ap;
using at;
using bq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.TradingIdeas;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using hr;
using ib;
using Trading.Orders;
using chm = App.Alerts.ReportMessage;
using chj = App.Alerts.AccountStatusMessage;
using chk = App.Alerts.PingMessage;
using chn = App.Alerts.SessionCloseMessage;
using SignalMessage = App.Alerts.OrderDetailsMessage;
using cfp = Connections.IdMessage;
using cfq = Connections.ProductDetails;
using cfr = Connections.AckMessage;
using cfs = Connections.SequenceMessage;
using cft = Connections.TradingStrategySubscription;
using ProtectiveOrder = OrderTypes.ProtectiveOrder;
using OrderFactory = Indicators.OrderExecutor;
using CreateRequest = App.Messages.OrderRequestMessage;
using bug = TradingIdeas.TicketLineKind;
using buh = TradingIdeas.TicketLineStyle;

namespace TradingIdeas
{
    using OrderEntry = OrderTypes.OrderTicket;

    public partial class TradingIdeaCache
    {
        private readonly DataCache2 dataCache;
        private readonly ConcurrentDictionary<long, TradingIdea> strategies;
        private readonly ConcurrentDictionary<long, TradingSignal> signals;
        private readonly ConcurrentDictionary<long, ProtectiveOrder> orders;
        /// <summary>
        /// Process-wide key-to-path registry shared by every instance and guarded by pathLock;
        /// RegisterPath uses Dictionary.Add, so registering the same key twice throws
        /// ArgumentException, while GetPath returns null for a key never registered.
        /// </summary>
        private static object pathLock = new object(); private static Dictionary<string, string> paths = new Dictionary<string, string>();

        public static void RegisterPath(string key, string path)
        {
            lock (pathLock)
            {
                paths.Add(key, path);
            }
        }

        public static string GetPath(string key)
        {
            string val = null;

            lock (pathLock)
            {
                paths.TryGetValue(key, out val);
            }

            return val;
        }

        /// <summary>
        /// The int argument is the number of cached signals whose IsSeen is true. It is raised
        /// after every message HandleMessage processes and whenever a signal this cache subscribed
        /// to reports a status change.
        /// </summary>
        public event EventHandler<int> SignalCountChanged;

        public IEnumerable<TradingSignal> Signals
        {
            get { return signals.Values; }
        }

        /// <summary>
        /// Sends a cfs carrying only the signal id; the local signals dictionary is not changed
        /// here.
        /// </summary>
        internal void SendSignalCancellation(TradingSignal signal)
        {
            cfs msg = new cfs();
            msg.Number = signal.Id;
            dataCache.SendToVendor(msg);
        }

        /// <summary>
        /// Creates empty caches and hooks BlockTransferFinished, so the market-signal subscription
        /// decision is made each time the data cache finishes a block transfer.
        /// </summary>
        public TradingIdeaCache(DataCache2 dc)
        {
            strategies = new ConcurrentDictionary<long, TradingIdea>();
            signals = new ConcurrentDictionary<long, TradingSignal>();
            orders = new ConcurrentDictionary<long, ProtectiveOrder>();

            dataCache = dc;
            dc.BlockTransferFinished += OnDataCacheChanged;
        }

        private void OnDataCacheChanged(object sender, EventArgs e)
        {
            // Precedence matters here: && binds tighter than ||, so analyst mode subscribes on its
            // own, while otherwise both !Utils.aatm and the FUNCTION_MARKET_SIGNALS permission for
            // the current user are required.
            if (!Utils.aatm && dataCache.Rules.isAllowedForUser("FUNCTION_MARKET_SIGNALS", TradeHistory.TradeApplication.Instance.TradeManager.CurrentUser) || SignalUtils.IsTradingIdeasAnalystEnabled)
            {
                SubscribeMarketSignals();
            }
        }

        public IEnumerable<TradingIdea> Strategies
        {
            get
            {
                // Lazy projection of the dictionary's values, re-evaluated on each enumeration, so
                // callers see strategies added or removed later.
                return strategies.Select<KeyValuePair<long, TradingIdea>, TradingIdea>(s => s.Value);
            }
        }

        /// <summary>
        /// Returns null for an unknown id rather than throwing.
        /// </summary>
        public TradingIdea GetStrategy(long id)
        {
            if (strategies.ContainsKey(id))
            {
                return strategies[id];
            }
            return null;
        }

        public TradingSignal GetSignal(long id)
        {
            if (signals.ContainsKey(id))
            {
                return signals[id];
            }
            return null;
        }

        public IEnumerable<TradingIdea> LoginStrategies
        {
            get
            {
                // Filters strategies whose Title equals the current user's login; PlaceTradeSignal
                // takes the first of these as the owning strategy.
                string login = global::Charting.UserSession.Current.GetCurrentUser().Login;
                return Strategies.Where(s => s.Title == login);
            }
        }

        /// <summary>
        /// Builds an order request from the signal's fields and places it through the connection
        /// manager. It returns false without sending when the instrument, account, data cache or
        /// connection manager is missing, and returns false after logging when any step throws.
        /// </summary>
        public bool PlaceRealOrder(TradingSignal signal, string warnings)
        {
            bool y;

            if (signal.Instrument == null || signal.Account == null)
            {
                return false;
            }

            if (dataCache == null || dataCache.ConnectionManager == null)
            {
                Utils.Log("TradingIdeas", "TradingIdeaCache::PlaceRealOrder::DataCache is NULL", OrderTypes.QuoteField2.Warning);
                return false;
            }

            try
            {
                OrderFactory orderFactory = dataCache.ConnectionManager;
                Trading.Orders.IInstrument order = signal.Instrument;
                // The signal's fields are mapped by position onto CreateOrderMessage arguments;
                // keep this order aligned with that method's parameter list when changing either
                // side.
                int markPrice = signal.Side;
                double limitPrice = signal.EffectivePrice;
                double triggerPrice1 = signal.Price;
                double trailingAmount = signal.StopPrice;
                int orderType = signal.TimeInForce;
                int orderFlags = signal.VolumeType;
                Account acc = signal.Account;
                int routeId = signal.Instrument.RouteId;
                long requestId = 0L;
                string orderFilterId = "";
                string displaySymbol = "";
                string comment = "-1";
                int traderId = -1;
                DateTime validTill = signal.CreatedTime;
                bool isOutOfMarket = false;
                bool isSession = true;
                global::Charting.ActiveTradeManager.PlacedFrom placedFrom = global::Charting.ActiveTradeManager.PlacedFrom.TRADING_IDEA_CARD;
                double volumePercentNav = -1.0;
                int? dayTradePermissions = null;
                double? linkedValue = null;
                // The signal id travels with the request, linking the placed order back to this
                // signal.
                long? dealTicketId = signal.Id;
                string parentationOrderDescription = warnings;
                TriggerPrice? triggerPrice = null;
                short? triggerTradableId = signal.TimeLimit;
                double? triggerSpread = null;
                bool? allOrNone = null;

                CreateRequest request = orderFactory.CreateOrderMessage
                    (order,
                     markPrice,
                     limitPrice,
                     triggerPrice1,
                     trailingAmount,
                     orderType,
                     orderFlags,
                     acc,
                     routeId,
                     requestId,
                     orderFilterId,
                     displaySymbol,
                     comment,
                     traderId,
                     null,
                     validTill,
                     isOutOfMarket,
                     isSession,
                     placedFrom,
                     null,
                     volumePercentNav,
                     null,
                     null,
                     null,
                     signal.ToPriceBand(),
                     signal.ProductTypeOverride ?? signal.Product,
                     "-1",
                     dayTradePermissions,
                     null,
                     linkedValue,
                     dealTicketId,
                     parentationOrderDescription,
                     triggerPrice
                    );


                // Success comes from the PlaceOrder result, but OrderPlaced is raised after any
                // call that returns normally, including one reporting failure; an exception skips
                // the event and goes to the catch block.
                y = dataCache.ConnectionManager.PlaceOrder(request).Success;

                OrderPlaced?.Invoke(this, new SignalEventArgs(signal));

                return y;
            }
            catch (Exception ex)
            {
                Utils.Log("TradingIdeas", "TradingIdeaCache::PlaceRealOrder::" + ex.Message, OrderTypes.QuoteField2.Warning);
                return false;
            }
        }

        /// <summary>
        /// Sends a subscribe request for one account of the strategy unless, with ignoreUnmodified
        /// set, the existing entry is already Subscribed and its Profitability equals the new
        /// AvailableFunds, in which case it returns true without sending. For example, an entry at
        /// 5000 with AvailableFunds 5000 is skipped, while AvailableFunds 6000 triggers a request.
        /// </summary>
        public bool SubscribeAccountInfo(TradingIdea strategy, AccountFundsEventArgs subInfo, bool ignoreUnmodified = true)
        {
            SubscriptionEntry oldSub = null;
            strategy.Subscriptions.TryGetValue(subInfo.Account, out oldSub);

            if (ignoreUnmodified && oldSub != null && 
                oldSub.Status == TradingStrategySubscriptionStatus.Subscribed &&
                oldSub.Profitability == subInfo.AvailableFunds)
            {
                return true;
            }

            cft msg = new cft();
            msg.Status = TradingStrategySubscriptionStatus.Subscribed;
            msg.StrategyId = strategy.Id;
            msg.AccountId = subInfo.Account.AccountId;

            return SendSubscriptionRequest(msg);
        }

        /// <summary>
        /// Subscribes the strategy itself, without an account id; a null strategy returns false
        /// without sending.
        /// </summary>
        public bool SubscribeStrategy(TradingIdea strategy)
        {
            if (strategy == null)
            {
                return false;
            }
            cft msg = new cft();
            msg.Status = TradingStrategySubscriptionStatus.Subscribed;
            msg.StrategyId = strategy.Id;

            return SendSubscriptionRequest(msg);
        }

        public bool UnsubscribeAccount(TradingIdea strategy, Account acc)
        {
            int accNumber;
            // The account id must parse as an int before a removal is sent: "12345" passes, while
            // a non-numeric id returns false and nothing is sent.
            if (!int.TryParse(acc.AccountId, out accNumber))
            {
                return false;
            }

            cft msg = new cft();
            msg.Status = TradingStrategySubscriptionStatus.Removed;
            msg.StrategyId = strategy.Id;
            msg.AccountId = acc.AccountId;

            return SendSubscriptionRequest(msg);
        }

        /// <summary>
        /// Runs UnsubscribeAccount on a thread-pool task and returns its result.
        /// </summary>
        public Task<bool> SubscribeAccountAsync(TradingIdea strategy, Account acc)
        {
            return Task.Factory.StartNew(() => UnsubscribeAccount(strategy, acc));
        }

        /// <summary>
        /// Reconciles the strategy's accounts with the requested set: first removes every current
        /// account absent from subscribeData, then sends a subscription for each entry. The result
        /// is true only if every call succeeded.
        /// </summary>
        public bool SubscribeAccounts(TradingIdea strategy, List<AccountFundsEventArgs> subscribeData)
        {
            // Distinct accounts are used only for the removal comparison; duplicate entries in
            // subscribeData are still each passed to SubscribeAccountInfo below.
            var accList = subscribeData.Select(data => data.Account).Distinct().ToList();
            var toUnsubscribe = strategy.Accounts.Except(accList).ToList();

            bool state = true;
            
            foreach (var acc in toUnsubscribe)
            {
                // &= always evaluates its right side, so a failure does not stop the remaining
                // requests; calls returning true, false, true give false.
                state &= UnsubscribeAccount(strategy, acc);
            }

            foreach (var data in subscribeData)
            {
                state &= SubscribeAccountInfo(strategy, data);
            }

            return state;
        }

        public Task<bool> SubscribeAccountsAsync(TradingIdea strategy, List<AccountFundsEventArgs> subscribeData)
        {
            return Task.Factory.StartNew(() => SubscribeAccounts(strategy, subscribeData));
        }

        /// <summary>
        /// Copies ticket and request fields into a cfq for the given strategy, taking the account
        /// from the session's selected account. ProductKind is set only for a non-zero product
        /// type, the screenshot payload only when one exists, and the attachment only when both the
        /// file and a non-empty extension are present.
        /// </summary>
        private static cfq CreateTradeSignalMessage(ReportRequest tsParams, TradingIdea strategy)
        {
            OrderEntry entry = tsParams.Processor;
            Trading.Orders.IInstrument order = tsParams.Processor.Instrument;
            int routeId = order.RouteId;

            cfq msg = new cfq();
            msg.AccountId = TradeHistory.TradeApplication.Instance.Session.SelectedAccount.AccountId;
            msg.Symbol = tsParams.Title;
            msg.Id = strategy.Id;
            msg.Price = entry.Price;
            msg.Currency = order.TradableId;
            msg.Multiplier = routeId;
            msg.Precision = entry.Side;
            msg.Quantity = tsParams.LifeTime;
            msg.Sequence2 = entry.TimeInForce;
            msg.Expiry = entry.ExpireDate;

            if (tsParams.Processor.ProductType != 0)
            {
                msg.ProductKind = tsParams.Processor.ProductType;
            }

            msg.Exchange = tsParams.Description;

            if (tsParams.Screenshot != null)
            {
                msg.Payload = SignalUtils.ToPngBytes(tsParams.Screenshot);
            }

            if (tsParams.AttachedFile != null && !string.IsNullOrEmpty(tsParams.AttachedFileExt))
            {
                msg.Signature = tsParams.AttachedFile;
                msg.Reference = tsParams.AttachedFileExt;
            }

            msg.Extra = entry.BracketSettings;

            return msg;
        }

        /// <summary>
        /// Publishes a trade signal under the current user's first login strategy. It returns null
        /// when the request, its processor or the instrument is missing, when the user owns no
        /// strategy, or when the send is refused.
        /// </summary>
        public long? PlaceTradeSignal(ReportRequest tsParams)
        {
            if (tsParams == null || tsParams.Processor == null)
            {
                return null;
            }

            var tradingStrategies = LoginStrategies;
            if (tradingStrategies == null || tradingStrategies.Count() == 0)
            {
                return null;
            }

            var strategy = tradingStrategies.First();

            if (tsParams.Processor.Instrument == null)
            {
                return null;
            }

            var msg = CreateTradeSignalMessage(tsParams, strategy);

            dataCache.SendToVendor(msg);

            // The reply is read from the sent message itself once SendToVendor returns; IsLast
            // selects success, and its accountId is returned as the new id.
            SignalMessage reply = msg.SourceMessage as SignalMessage;
            if (msg.IsLast)
            {
                return reply.accountId;
            }
            else
            {
                // On refusal the message's Description is shown to the user in a refused ticket.
                List<TicketLine> texts = new List<TicketLine>() { new TicketLine(msg.Description, bug.Default, buh.Normal) };
                ShowRefusedTicket(texts);
            }

            return null;
        }

        /// <summary>
        /// Guarded by marketSignalsSubscribed, so repeated block transfers send the cfr only once
        /// until Clear resets the flag.
        /// </summary>
        public void SubscribeMarketSignals()
        {
            if (marketSignalsSubscribed)
            {
                return;
            }
            var msg = new cfr();
            dataCache.SendToVendor(msg);
            marketSignalsSubscribed = true;
        }

        /// <summary>
        /// Sends a cfp with the selected account and the signal id; the local signals dictionary is
        /// left unchanged here.
        /// </summary>
        public void SendSignalRemoval(TradingSignal signal)
        {
            var dtdMsg = new cfp();
            dtdMsg.AccountId = TradeHistory.TradeApplication.Instance.Session.SelectedAccount.AccountId;
            dtdMsg.Id = signal.Id;
            this.dataCache.SendToVendor(dtdMsg);
        }

        /// <summary>
        /// Set by SubscribeMarketSignals and reset only by Clear.
        /// </summary>
        private bool marketSignalsSubscribed;

        public event ItemChangedHandler StrategyAdded;

        public event ItemChangedHandler StrategyUpdated;

        public event ItemChangedHandler StrategyRemoved;

        public event ItemRemovedHandler SignalChanged;

        public event ItemRemovedHandler SignalExecuted;

        public event ItemRemovedHandler SignalRejected;

        public event ItemEventHandler SignalAdded;

        public event ItemEventHandler SignalUpdated;

        public event ItemEventHandler SignalRemoved;

        // The handler forms the ideas panel subscribes with.
        public void AddSignalAddedHandler(ItemEventHandler handler) { SignalAdded += handler; }
        public void RemoveSignalAddedHandler(ItemEventHandler handler) { SignalAdded -= handler; }
        public void AddSignalUpdatedHandler(ItemEventHandler handler) { SignalUpdated += handler; }
        public void RemoveSignalUpdatedHandler(ItemEventHandler handler) { SignalUpdated -= handler; }
        public void AddSignalRemovedHandler(ItemEventHandler handler) { SignalRemoved += handler; }
        public void RemoveSignalRemovedHandler(ItemEventHandler handler) { SignalRemoved -= handler; }

        public event ItemEventHandler OrderPlaced;

        public event ItemEventHandler SignalExpired;

        /// <summary>
        /// Dispatches an incoming message on its code; the as-casts give null when the payload type
        /// does not match the code. After any code, handled or not, OnSignalStatusChanged runs so
        /// SignalCountChanged reflects the new state. Because the signal handler is awaited, that
        /// count is raised only after the signal has been added or updated.
        /// </summary>
        public async void HandleMessage(Message msg)
        {
            int code = msg.Code;

            switch (code)
            {
                case Message.CODE_SELVIFEN_CANCEL_TRADING_SIGNAL_MESSAGE:
                    HandleSignalRemoval(msg as chk);
                    break;
                case Message.CODE_SELVIFEN_TRADING_SIGNAL_MESSAGE:
                    await HandleSignalMessage(msg as SignalMessage);
                    break;
                case Message.CODE_SELVIFEN_TRADING_SYSTEM_MESSAGE:
                    HandleStrategyMessage(msg as chm);
                    break;
                case Message.CODE_SELVIFEN_TRADING_SYSTEM_REMOVE_MESSAGE:
                    HandleStrategyRemoval(msg as chn);
                    break;
                case Message.CODE_SELVIFEN_SUBSCRIPTION_STRATEGY_MESSAGE:
                    HandleSubscriptionStatus(msg as chj);
                    break;
                case Message.CODE_SELVIFEN_SEEN_TRADING_SIGNAL_MESSAGE:
                    HandleSignalSeen(msg as Messages.SubscriptionMessage);
                    break;
            }

            this.OnSignalStatusChanged(null, null);
        }

        /// <summary>
        /// Updates a known signal in place and raises SignalUpdated, or builds a new one, stores it
        /// under its Id, raises SignalAdded and hooks its StatusChanged. A null result from
        /// FromMessage is ignored. The lookup uses msg.accountId while storage uses order.Id, so
        /// both must carry the same value for later messages to find the stored signal.
        /// </summary>
        private async Task HandleSignalMessage(SignalMessage msg)
        {
            TradingSignal signal;
            if (signals.TryGetValue(msg.accountId, out signal))
            {
                await signal.UpdateFromMessage(msg, false);
                SignalUpdated?.Invoke(this, new SignalEventArgs(signal));
            }
            else
            {
                TradingSignal order = await TradingSignal.FromMessage(msg);
                if (order != null)
                {
                    signals[order.Id] = order;

                    SignalAdded?.Invoke(this, new SignalEventArgs(order));
                    order.StatusChanged += this.OnSignalStatusChanged;
                }
            }
        }

        /// <summary>
        /// Adds a strategy unknown by msg.session and raises StrategyAdded, otherwise updates the
        /// stored instance in place and raises StrategyUpdated; the new entry is keyed by
        /// strategy.Id, which must match msg.session for later lookups.
        /// </summary>
        private void HandleStrategyMessage(chm msg)
        {
            TradingIdea strategy;
            if (!strategies.TryGetValue(msg.session, out strategy))
            {
                strategy = new TradingIdea(msg);
                strategies[strategy.Id] = strategy;
                StrategyAdded?.Invoke(this, new StrategyEventArgs(strategy));
            }
            else
            {
                strategies[strategy.Id].Update(msg);
                StrategyUpdated?.Invoke(this, new StrategyEventArgs(strategy));
            }
        }

        /// <summary>
        /// Shared handler for signal StatusChanged events and the end of HandleMessage; it counts
        /// signals with IsSeen set on each call.
        /// </summary>
        private void OnSignalStatusChanged(object sender, EventArgs args)
        {
            SignalCountChanged?.Invoke(sender, Signals.Count(s => s.IsSeen));
        }

        /// <summary>
        /// Applies a subscription status to the strategy whose id is in msg.AccountId and shows an
        /// info ticket for Subscribed or Removed. On Removed it also drops every signal from that
        /// strategy. An unknown id is only logged.
        /// </summary>
        private void HandleSubscriptionStatus(chj msg)
        {
            var strategy = GetStrategy(msg.AccountId);
            if (strategy == null)
            {
                Utils.Log(string.Format("Unknown trading strategy. ID: {0}", msg.AccountId));
                return;
            }

            strategy.SubscriptionState = (TradingStrategySubscriptionStatus)msg.Status;
            List<TicketLine> text;
            if (strategy.SubscriptionState == TradingStrategySubscriptionStatus.Subscribed)
            {
                text = new List<TicketLine>();
                text.Add(new TicketLine("tradingIdeas.DealTickets.Subscribed", bug.Dialog, new string[] { strategy.Summary }, buh.Normal));
                ShowInfoTicket(text);
            }
            else if (strategy.SubscriptionState == TradingStrategySubscriptionStatus.Removed)
            {
                text = new List<TicketLine>();
                text.Add(new TicketLine("tradingIdeas.DealTickets.Unsubscribed", bug.Dialog, new string[] { strategy.Summary }, buh.Normal));
                ShowInfoTicket(text);

                // The filtered signals are materialized first so removals do not run during the
                // filtered enumeration; each is unhooked before removal, and SignalRemoved fires
                // only when TryRemove actually took it.
                foreach (var signal in Signals.Where(s => s.SourceStrategyId == strategy.Id).ToArray())
                {
                    if (signals.ContainsKey(signal.Id))
                    {
                        signal.StatusChanged -= this.OnSignalStatusChanged;
                        TradingSignal removedSignal;
                        if (signals.TryRemove(signal.Id, out removedSignal))
                        {
                            SignalRemoved?.Invoke(this, new SignalEventArgs(removedSignal));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the strategy stored under msg.session, then every signal it produced, unhooking
        /// each and raising SignalRemoved; an unknown session is only logged.
        /// </summary>
        private void HandleStrategyRemoval(chn msg)
        {
            TradingIdea strategy = null;
            if (strategies.ContainsKey(msg.session))
            {
                strategy = strategies[msg.session];
                TradingIdea outParam;
                strategies.TryRemove(msg.session, out outParam);
            }

            if (strategy == null)
            {
                Utils.Log(string.Format("Unknown trading strategy. ID: {0}", msg.session));
                return;
            }

            foreach (var signal in Signals.Where(s => s.SourceStrategyId == strategy.Id).ToArray())
            {
                if (signals.ContainsKey(signal.Id))
                {
                    signal.StatusChanged -= this.OnSignalStatusChanged;
                    TradingSignal removedSignal;
                    if (signals.TryRemove(signal.Id, out removedSignal))
                    {
                        SignalRemoved?.Invoke(this, new SignalEventArgs(removedSignal));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the signal keyed by msg.session, detaching the status handler first; an unknown
        /// key does nothing and raises no event.
        /// </summary>
        private void HandleSignalRemoval(chk msg)
        {
            if (signals.ContainsKey(msg.session))
            {
                signals[msg.session].StatusChanged -= this.OnSignalStatusChanged;
                TradingSignal removedSignal;

                if (signals.TryRemove(msg.session, out removedSignal))
                {
                    SignalRemoved?.Invoke(this, new SignalEventArgs(removedSignal));
                }
            }
        }

        /// <summary>
        /// Matches the message's StrategyId against signal ids, not strategy ids, and marks the
        /// first match through SetSeen; no match is ignored.
        /// </summary>
        private void HandleSignalSeen(Messages.SubscriptionMessage seenTradingSignalMessage)
        {
            var signal = Signals.Where(s => s.Id == seenTradingSignalMessage.StrategyId).FirstOrDefault();
            if (signal != null)
            {
                signal.SetSeen(false, true);
            }
        }

        /// <summary>
        /// Empties all three caches and resets the subscription flag, so the next
        /// BlockTransferFinished can subscribe to market signals again.
        /// </summary>
        internal void Clear()
        {
            marketSignalsSubscribed = false;
            signals.Clear();
            orders.Clear();
            strategies.Clear();
        }

        /// <summary>
        /// Binding a second order to the same signal id replaces the first.
        /// </summary>
        internal void BindTradingSignal(long tradingSignalId, ProtectiveOrder order)
        {
            orders[tradingSignalId] = order;
        }


        /// <summary>
        /// Sends a subscription request and derives the result from the same object once
        /// SendToVendor returns. A non-empty Description means refusal and shows a refused ticket;
        /// otherwise success needs a chj reply whose Status equals the requested status, e.g.
        /// Removed requested and Removed returned.
        /// </summary>
        private bool SendSubscriptionRequest(cft ht)
        {
            chj msg;

            dataCache.SendToVendor(ht);

            if (!string.IsNullOrEmpty(ht.Description))
            {
                List<TicketLine> texts = new List<TicketLine>() { new TicketLine(ht.Description, bug.Default, buh.Normal) };
                ShowRefusedTicket(texts);
                return false;
            }

            msg = ht.SourceMessage as chj;
            if (msg == null)
            {
                return false;
            }

            return (msg.Status == (byte)ht.Status);
        }

        /// <summary>
        /// Returns the order bound by BindTradingSignal, or null when none was bound.
        /// </summary>
        public ProtectiveOrder GetOrder(long tradingSignalId)
        {
            if (orders.ContainsKey(tradingSignalId))
            {
                return orders[tradingSignalId];
            }
            return null;
        }

        /// <summary>
        /// Time left until ActualTime by server time, clamped at zero: ActualTime 10:00:30 at
        /// server time 10:00:00 gives 30 seconds, while at 10:01:00 it gives zero instead of minus
        /// 30 seconds.
        /// </summary>
        public TimeSpan GetSignalTimeRemaining(TradingSignal signal)
        {
            TimeSpan ts = signal.ActualTime - Utils.ServerTime;
            if (ts.TotalSeconds > 0)
            {
                return ts;
            }
            return new TimeSpan();
        }

        /// <summary>
        /// Expires a signal only when no time remains and it is not a database signal. The status
        /// is set before removal, and SignalExpired fires only if the signal was still in the
        /// cache.
        /// </summary>
        public void ExpireSignal(TradingSignal signal)
        {
            TimeSpan ts = GetSignalTimeRemaining(signal);
            if (ts.TotalSeconds > 0 || signal.IsDbSignal)
            {
                return;
            }

            signal.Status = TradingIdeaSignalStatus.Expired;

            TradingSignal removedSignal;
            if (signals.TryRemove(signal.Id, out removedSignal))
            {
                SignalExpired?.Invoke(this, new SignalEventArgs(removedSignal));
            }
        }

        /// <summary>
        /// Suppressed entirely in analyst mode; otherwise shows the lines under a "Trading ideas"
        /// header with the refused flag set to false.
        /// </summary>
        private void ShowInfoTicket(List<TicketLine> text, long signalId = -1)
        {
            if (SignalUtils.IsTradingIdeasAnalystEnabled)
            {
                return;
            }
            SignalTicket args = new SignalTicket(new List<TicketLine>() { new TicketLine("Trading ideas") }, text, signalId, false);
            global::Charting.UserSession.Current.vmq(args);
        }

        /// <summary>
        /// Shown regardless of analyst mode, under a "Refused" header with no signal id and the
        /// refused flag set to true.
        /// </summary>
        private void ShowRefusedTicket(List<TicketLine> text)
        {
            SignalTicket args = new SignalTicket(new List<TicketLine>() { new TicketLine("Refused") }, text, -1, true);
            global::Charting.UserSession.Current.vmq(args);
        }
    }
}
