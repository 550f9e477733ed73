using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using LorbeVik.Cache.Routes;
using LorbeVik.Connection;
using cache = com.TalnoNor.Trading.cache;
using connection = com.TalnoNor.Trading.commons.connection;
using message = com.TalnoNor.Trading.message;
using util = com.TalnoNor.Trading.util;
using ConnectionHandler = Connections.ConnectionHandler;
using QuoteHolder = Charting.QuoteSnapshot;
using QuoteSubscription = App.Messages.SubscriptionList;
using HistoryParams = Charting3.HistoryRequest;
using PlaceOrderRequest = App.Messages.OrderRequestMessage;
using ReportParams = App.Messages.ReportDefinition;
using OrderReport = Trading.Orders.QuickTableSet;
using Order = CashPricing.Order;
using IOrderManager = CashPricing.IOrderStore;
using IBalanceEngine = CashPricing.IPortfolio;
using IVendorObject = App.Trading.Gateway.IVendorObject;
using TradingInstrument = Trading.Orders.IInstrument;
using OrderTriggerModeEnum = Builder.OrderTriggerMode;
using Connectivity;
using Emulation;
using OrderIdHelper = OrderTypes.ProtectiveOrder;
using OrderStatusHelper = OrderTypes.OrderStatusMapper;
using LimitMode = App.Alerts.OffsetType;
using RecalcMode = CashPricing.PositionFlags;
using ConnectSuccess = Connections.ConnectionStatus;
using TradeApplication = TradeHistory.TradeApplication;
using OrderReportMessage = App.Alerts.OrderDetailsMessage2;
using ServerPropertiesMessage = App.Messages2.PropertyMessage;

namespace App.IxmevoHistory
{
    public class SimulatedTradeServer : IVendorObject, global::Connections.IQuoteSession, global::Connections.ConnectionEndpoint, IDisposable, global::Connections.TradeSession, global::Connections.VendorConnection2, IDynPropertiesHolder, IBalanceEngine, IOrderManager, EmulatorHandle
    {
        private const int EmulatorRouteId = -200;

        // The application the tester runs in (its TESTER connection is this server's): it holds
        // the instruments the back-tester copies onto the tester's route.
        private static TradeApplication TesterApplication => TradeApplication.TradePanel ?? TradeApplication.Instance;

        private const int SideBuy = 10000;
        private const int SideSell = 10001;

        private const int TypeTrailingStop = 10031;
        private const int TypeStopLimit = 10033;
        private const int TypeTakeProfit = 10071;
        private const int TypeStopLoss = 10072;
        private const int TypeStop = 10073;
        private const int TypeTrailingStopLimit = 10076;

        private const int TifGoodTillCancel = 10008;
        private const int TifOpening = 10010;
        private const int TifDay = 10011;
        private const int TifClosing = 11000;
        private const int TifGoodTillTime = 11003;
        private const int TifOnOpen = 11008;

        private static string serverPropertiesTag;
        private static SimulatedTradeServer instance;

        private OrderCheckDispatcher orderExecutor;
        private OrderExecutor orderEventHub;
        private Thread balanceThread;
        private bool pauseUpdateBalance;
        private QuoteHolder lastQuoteHolder;
        private string vendorName;
        private Dictionary<string, LoginAccount> userSessions;
        private LoginAccount activeUser;
        private RealTimeUpdater realTimeUpdater;
        private string modellingSchema;
        private int orderCounter;
        private int tradeCounter;
        private ConcurrentDictionary<string, Order> orders;
        private List<Order> positions;
        private Dictionary<string, QuoteHolder> lastQuotes;
        private bool emptyBalance;
        private double marginCallLevel;
        private HistoryEmulateVendor historyVendor;
        private Dictionary<string, List<string>> symbolLists;
        private EmulationClock clock;
        private QuoteHolder fixedQuoteHolder;
        private message.InstrumentMessage defaultInstrument;
        private bool multiAsset;
        private OrderTriggerModeEnum triggerMode;
        private TimeSpan cancelDayOrdersTime;
        private bool connected;
        private string failReason;
        private byte role;
        private string pin;
        private string sessionId;
        private string[] symbols;
        private bool useSSL;
        private string user;
        private string hostName;
        private int timeOut;
        private Hashtable instruments;
        private ServerConnectionMode mode;
        private cache.Rules rules;
        private bool tradingEnabled;
        private App.Alerts.ConnectionBase listener;
        private string usersPropertyName;

        protected void ClearCaches()
        {
            orders.Clear();
            positions.Clear();
            lastQuotes.Clear();
        }

        bool IBalanceEngine.PauseUpdateBalance { get => pauseUpdateBalance; set => pauseUpdateBalance = value; }

        private void UpdateBalanceLoop(object obj)
        {
            while (true)
            {
                // The loop idles while paused or in multi-asset mode. Otherwise it recalculates
                // equity from the latest quote about every 10 ms, and exceptions are swallowed so
                // the thread keeps running.
                if (pauseUpdateBalance || multiAsset)
                {
                    Thread.Sleep(200);
                    continue;
                }

                try
                {
                    if (lastQuoteHolder != null)
                        UpdateBalance(lastQuoteHolder);
                }
                catch { }

                Thread.Sleep(10);
            }
        }

        protected SimulatedTradeServer()
        {
            // Balance updates begin paused, and a Disconnect message pauses them again.
            pauseUpdateBalance = true;
            cancelDayOrdersTime = new TimeSpan(16, 0, 0);
            failReason = global::Charting.Localization2.Translate("connect.connection.ok");
            pin = "0";
            sessionId = "0";
            user = Environment.UserName;
            hostName = "localhost";
            timeOut = 50000;
            tradingEnabled = true;
            usersPropertyName = "Users";

            orderCounter = 0;
            tradeCounter = 0;

            userSessions = new Dictionary<string, LoginAccount>();
            instruments = new Hashtable();

            orders = new ConcurrentDictionary<string, Order>();
            positions = new List<Order>();

            lastQuotes = new Dictionary<string, QuoteHolder>();

            orderExecutor = new OrderCheckDispatcher(this);
            orderEventHub = new OrderExecutor(this);
        }

        public string VendorName
        {
            get { return vendorName; }
        }

        public void LoadPropertiesFromFile()
        {
            // get connection settings
            string szFile = util.Utils.SettingsPath;
            if (!File.Exists(szFile)) return;

            ArrayList props = new ArrayList();

            XmlDocument xdConfig = new XmlDocument();
            // A null resolver keeps the settings load from fetching external entities or DTDs.
            xdConfig.XmlResolver = null;
            xdConfig.Load(szFile);

            XmlNode nServerProps = xdConfig.GetElementsByTagName(serverPropertiesTag)[0];
            if (nServerProps != null)
            {
                // fill properties
                foreach (XmlNode nProp in nServerProps.ChildNodes)
                    props.Add(new DynProperty(nProp));
                callBack(props);
            }
        }

        public static SimulatedTradeServer Instance
        {
            get
            {
                // A lazy singleton with no locking. Dispose clears it, so the next access builds a
                // new instance.
                if (instance == null)
                {
                    instance = new SimulatedTradeServer();
                    instance.vendorName = RouteNames.TESTER.ToString();
                    instance.historyVendor = new HistoryEmulateVendor();
                }

                return instance;
            }
        }

        public void Dispose()
        {
            if (balanceThread != null)
            {
                balanceThread.Abort();
                balanceThread = null;
            }

            if (Connected)
                Disconnect(connection.DisconnectReason.ByUser);

            if (historyVendor != null)
            {
                ((global::Connections.ConnectionEndpoint)historyVendor).Disconnect(connection.DisconnectReason.ByUser);
                historyVendor.Dispose();
            }
            historyVendor = null;
            instance = null;
        }

        internal Dictionary<string, LoginAccount> UserSessions
        {
            get { return userSessions; }
        }

        internal Hashtable SessionProperties
        {
            get
            {
                Hashtable tblUsers = new Hashtable();
                // The "__INIT__" entry carries default account properties. The setter skips it.
                tblUsers["__INIT__"] = LoginAccount.DefaultProperties;// add initial method

                foreach (LoginAccount account in UserSessions.Values)
                    tblUsers[account.Login] = account.Properties;

                return tblUsers;
            }
            set
            {
                foreach (string login in value.Keys)
                {
                    if (login == "__INIT__")
                        // initial method
                        continue;
                    if (userSessions.ContainsKey(login))
                        userSessions[login].callBack((ArrayList)value[login]);
                    else
                    {
                        // The new account is not added to userSessions here.
                        var account = new LoginAccount(login, this);
                        account.callBack((ArrayList)value[login]);
                    }
                }
            }
        }

        private LoginAccount CurrentUser
        {
            get { return activeUser; }
            set { activeUser = value; }
        }

        LoginAccount IBalanceEngine.ActiveUser
        {
            get { return activeUser; }
        }

        private bool UseSimpleModelling(message.Quote3Message lastQuote)
        {
            // Simple modelling is used when no schema is configured or when the trade quote size
            // is at most 1.
            return string.IsNullOrEmpty(modellingSchema) || lastQuote.Size <= 1;
        }

        ConcurrentDictionary<string, Order> IOrderManager.Orders
        {
            get { return orders; }
        }

        List<Order> IBalanceEngine.Positions
        {
            get { return positions; }
        }

        public void ProcessQuote(QuoteHolder quoteHolder)
        {
            message.Quote1Message lastQuote = quoteHolder?.Quote1;
            message.Quote3Message lastQuote3 = quoteHolder?.Quote3;

            if (lastQuote == null || lastQuote3 == null) return;

            InstrumentDescription instrument = lastQuote.quoteAdditionalInfo.InstrumentDescription;

            this.lastQuoteHolder = quoteHolder;

            // With a fixed quote holder set, every position and order is evaluated against that
            // one quote, and the symbol filters below are skipped.
            QuoteHolder preQuote = fixedQuoteHolder;
            if (preQuote == null)
            {
                lastQuotes.TryGetValue(instrument.InstrumentName, out preQuote);
                if (preQuote == null)
                {
                    preQuote = new QuoteHolder(lastQuote, lastQuote3);
                    lastQuotes[instrument.InstrumentName] = preQuote;
                }
            }

            if (lastQuote.quoteAdditionalInfo.NewDayQuote)
            {
                message.InstrumentMessage instrMsg = defaultInstrument;
                if (instrMsg == null)
                    instrMsg = instruments[instrument.TradableId] as message.InstrumentMessage;
                if (instrMsg != null)
                {
                    double preAsk = lastQuote?.Ask ?? double.NaN;
                    double preBid = lastQuote?.Bid ?? double.NaN;
                    double preLast = lastQuote3?.Price ?? double.NaN;
                    double nextAsk = double.NaN;
                    double nextBid = double.NaN;
                    double nextLast = double.NaN;

                    if (preQuote != null)
                    {
                        message.Quote1Message nextQuote = preQuote.Quote1;
                        message.Quote3Message nextLast3 = preQuote.Quote3;

                        nextAsk = nextQuote?.Ask ?? double.NaN;
                        nextBid = nextQuote?.Bid ?? double.NaN;
                        nextLast = nextLast3?.Price ?? double.NaN;
                    }

                    // Open, High and Low take the incoming quote's value, and PreviousClosePrice
                    // takes the last stored quote for the symbol. Bar types 4, 1000 and 1 carry
                    // the last, ask and bid series respectively.
                    message.InstrumentDayBarMessage dailyBarLast = new message.InstrumentDayBarMessage() { TradableId = lastQuote.TradableId, QuoteRouteId = lastQuote.QuoteRouteId, InstrumentBarType = 4, High = preLast, Low = preLast, Open = preLast, Volume = 0, PreviousClosePrice = nextLast };
                    message.InstrumentDayBarMessage dailyBarAsk = new message.InstrumentDayBarMessage() { TradableId = lastQuote.TradableId, QuoteRouteId = lastQuote.QuoteRouteId, InstrumentBarType = 1000, High = preAsk, Low = preAsk, Open = preAsk, Volume = 0, PreviousClosePrice = nextAsk };
                    message.InstrumentDayBarMessage dailyBarBid = new message.InstrumentDayBarMessage() { TradableId = lastQuote.TradableId, QuoteRouteId = lastQuote.QuoteRouteId, InstrumentBarType = 1, High = preBid, Low = preBid, Open = preBid, Volume = 0, PreviousClosePrice = nextBid };

                    quoteHolder.DayBars = new List<message.InstrumentDayBarMessage> { dailyBarLast, dailyBarAsk, dailyBarBid };
                }

                // Swaps are charged once per position at each new-day quote, regardless of the
                // position's symbol. Each charged position is re-sent to the terminal with code
                // 17.
                if (positions.Count > 0)
                {
                    foreach (Order pos in positions)
                    {
                        message.SwapType swapsMode = pos.Instrument.SwapType;
                        double swapRate = (pos.BuySell == SideBuy ? pos.Instrument.SwapBuy : pos.Instrument.SwapSell);
                        if (swapRate == 0) continue;

                        if (swapsMode == message.SwapType.SWAP_IN_PIPS)
                            swapRate *= pos.Amount;
                        else if (swapsMode == message.SwapType.SWAP_IN_PERCENT)
                            swapRate *= ((pos.BuySell == SideBuy ? lastQuote.Bid : lastQuote.Ask) * pos.Amount * pos.LotSize * lastQuote.quoteAdditionalInfo.CrossPrice / 36500);
                        else if (swapsMode == message.SwapType.SWAP_IN_CURRENCY)
                            swapRate *= (pos.Instrument.PointSize * pos.Amount * pos.LotSize * lastQuote.quoteAdditionalInfo.CrossPrice);
                        else
                            continue;

                        pos.Swaps += swapRate;
                        SendMessage(17, pos, quoteHolder);
                    }
                }

                // Daily statistics reset at each new-day quote. activeUser must be set, which
                // Connect ensures.
                var dailyStats = activeUser.DailyStats;
                for (int i = 0; i < dailyStats.Count; i++)
                {
                    var stats = dailyStats[i];
                    stats.TodayPnl = 0;
                    stats.TodayFees = 0;
                    stats.TodayTrades = 0;
                    stats.TodayVolume = 0;
                }
            }

            // The stored quote for the symbol is overwritten only after the new-day block. That
            // block needs the previous quote to fill PreviousClosePrice, so the two steps cannot
            // be swapped.
            preQuote.Quote1 = lastQuote;
            preQuote.Quote3 = lastQuote3;

            if (orders.Count > 0)
                ProcessOrders(instrument.InstrumentName, quoteHolder);

            if (positions.Count > 0)
            {
                for (int posIndex = 0; posIndex < positions.Count; posIndex++)
                {
                    Order position = positions[posIndex];
                    if (fixedQuoteHolder == null && position.Symbol != instrument.InstrumentName)
                        continue;

                    bool isBuy = position.BuySell == SideBuy;
                    bool closing = false;
                    // Last-price mode uses the trade price when a positive, non-NaN one exists.
                    // Otherwise a long position is tested on the bid and a short position on the
                    // ask, which are the prices it would close at.
                    if (position.StopLossLimit > 0)
                    {
                        if (triggerMode == OrderTriggerModeEnum.Trades && lastQuote3 != null && !double.IsNaN(lastQuote3.Price) && lastQuote3.Price > 0)
                            closing = isBuy ? lastQuote3.Price <= position.StopLossLimit : lastQuote3.Price >= position.StopLossLimit;
                        else
                            closing = isBuy ? lastQuote.Bid <= position.StopLossLimit : lastQuote.Ask >= position.StopLossLimit;

                        if (closing)
                        {
                            position.StopLossStatus = OrderStatus.STATUS_FILLED;
                            SendMessage(TypeStopLoss, position, quoteHolder);
                        }
                    }
                    // Take-profit is checked only when stop-loss has not already fired, so a
                    // single quote never reports both limits as filled.
                    if (position.TakeProfitLimit > 0 && !closing)
                    {
                        if (triggerMode == OrderTriggerModeEnum.Trades && lastQuote3 != null && !double.IsNaN(lastQuote3.Price) && lastQuote3.Price > 0)
                            closing = isBuy ? lastQuote3.Price >= position.TakeProfitLimit : lastQuote3.Price <= position.TakeProfitLimit;
                        else
                            closing = isBuy ? lastQuote.Bid >= position.TakeProfitLimit : lastQuote.Ask <= position.TakeProfitLimit;

                        if (closing)
                        {
                            position.TakeProfitStatus = OrderStatus.STATUS_FILLED;
                            SendMessage(TypeTakeProfit, position, quoteHolder);
                        }
                    }

                    if (closing)
                    {
                        ClosePositionInternal(position, -1, quoteHolder, null);
                        // ClosePositionInternal removes the position from the list on a full
                        // close, so the index steps back to avoid skipping the next element. A
                        // partial close never happens here because -1 always means the whole
                        // amount.
                        posIndex--;
                    }
                }
            }
        }

        internal static double CalculateTriggerPrice(Order order, message.Quote1Message lastQuote, double offset)
        {
            double orderLimit = 0;
            if (order.OrderType == TypeTrailingStop)
                orderLimit = order.BuySell == SideBuy ? lastQuote.Bid - offset : lastQuote.Ask + offset;
            else
                orderLimit = order.BuySell == SideBuy ? order.LimitLevel - offset : order.LimitLevel + offset;
            return orderLimit;
        }

        bool IBalanceEngine.IsUnderMarginCall
        {
            get { return emptyBalance; }
        }

        public bool IsEmptyBalance
        {
            get { return emptyBalance; }
        }

        public int ActiveUserLevel
        {
            get
            {
                if (activeUser == null) return 0;
                return activeUser.Level;
            }
        }

        /// <summary>
        /// The parallel ForAll means ProcessOrder runs concurrently for different orders. The
        /// dictionary is concurrent, but the executor and event hub receive calls from several
        /// threads.
        /// </summary>
        private void ProcessOrders(string symbol, QuoteHolder quoteHolder)
        {
            Action<Order> process = order => ProcessOrder(order, symbol, quoteHolder);

            // Without an explicit quote, the last stored quote for the symbol is used. If it lacks
            // either part, nothing is processed.
            if (quoteHolder == null)
            {
                QuoteHolder preQuote = null;
                lastQuotes.TryGetValue(symbol, out preQuote);
                if ((preQuote?.Quote1 is message.Quote1Message lastQuote) && (preQuote.Quote3 is message.Quote3Message lastQuote3))
                {
                    quoteHolder = preQuote;
                }
                else
                    return;
            }

            orders.Values.AsParallel().ForAll(process);
        }

        private void ProcessOrder(Order order, string symbol, QuoteHolder quoteHolder)
        {
            if (fixedQuoteHolder == null && order.Symbol != symbol)
                return;

            // Expired orders are cancelled, except opening and closing orders in last-price mode
            if (!((order.TimeInForce == TifOpening || order.TimeInForce == TifClosing) && triggerMode == OrderTriggerModeEnum.Trades) && order.ExpiryTime < quoteHolder.Quote1.cTime)
            {
                CancelOrderInternal(order.Id, quoteHolder, null);
                return;
            }

            OrderCheckResult executionResult = orderExecutor.Evaluate(new OrderCheckParams { Order = order, MarketQuote = quoteHolder, Side = triggerMode });
            orderEventHub.ApplyPosition(new ExecutionParams { TargetOrder = order, MarketQuote = quoteHolder, CheckResult = executionResult });
        }

        private void UpdateBalance(QuoteHolder quoteHolder)
        {
            // Once equity hits zero, emptyBalance latches and balance updates stop. It is cleared
            // only when a Connect message with user properties arrives.
            if (emptyBalance) return;

            message.Quote1Message lastQuote = quoteHolder?.Quote1;
            // Equity starts from balance. It adds a fresh recalculation for positions in the
            // quoted instrument and the last cached unrealized PnL for all others.
            double mainPnL = activeUser.Balance;
            try
            {
                for (int index = 0; index < positions.Count; index++)
                {
                    Order pos = positions[index];
                    if (pos != null && lastQuote != null)
                        mainPnL += lastQuote.TradableId == pos.TradableId ? RecalcPosition(pos, RecalcMode.Balance, quoteHolder) : pos.UnrealizedPnL;
                }

                activeUser.Equity = mainPnL;
            }
            catch { }

            if (realTimeUpdater != null)
                realTimeUpdater.OnUpdateRealTimeData();

            if (activeUser.Equity <= 0)
            {
                try
                {
                    var quoteCache = TesterApplication.TradeManager.ActiveCache;
                    // The final quote is pushed into the quote cache if the cache does not already
                    // hold it, so the terminal shows the price that caused the zero equity.
                    if (quoteCache != null && lastQuote != null && quoteCache.GetLastQuote(lastQuote.TradableId, lastQuote.QuoteRouteId) != lastQuote)
                        quoteCache.ProcessQuote(lastQuote);
                }
                catch { }

                emptyBalance = true;
            }
        }

        private double RecalcPosition(Order position, RecalcMode recalcMode, QuoteHolder quoteHolder)
        {
            double balance = 0;
            bool isLong = position.BuySell == SideBuy;
            message.Quote1Message quote = quoteHolder?.Quote1;
            message.Quote3Message quote3 = quoteHolder?.Quote3;
            if (quote != null)
            {
                double price = isLong ? quote.Bid : quote.Ask;
                // Bid and ask are replaced by the last trade price in last-price mode, or when the
                // side price is zero, but only if a positive trade price exists.
                if (price == 0 || triggerMode == OrderTriggerModeEnum.Trades)
                {
                    if (quote3 != null && !double.IsNaN(quote3.Price) && quote3.Price > 0)
                        price = quote3.Price;
                }
                position.UnrealizedPnL = balance = RecalcBalance(isLong, position.OpenPrice, price, position.Instrument, recalcMode, position.Amount, quote.quoteAdditionalInfo.CrossPrice, position.Swaps);
            }
            return balance;
        }

        double IBalanceEngine.RecalcBalance(bool isLong, double price, double lastPrice, TradingInstrument instrument, RecalcMode recalcMode, double volume, double crossPrice, double swaps)
        {
            return RecalcBalance(isLong, price, lastPrice, instrument, recalcMode, volume, crossPrice, swaps);
        }

        private double RecalcBalance(bool isLong, double price, double lastPrice, TradingInstrument instrument, RecalcMode recalcMode, double volume, double crossPrice, double swaps)
        {
            double balance = 0;
            if ((recalcMode & RecalcMode.Balance) == RecalcMode.Balance)
            {
                // Profit equals price change × lots × cross price × lot size × tick cost, rounded
                // to cents. For example, long from 1.1000 to 1.1050 with 1 lot, lot size 100000,
                // cross price 1 and tick cost 1 gives 500.00.
                double profit = ((isLong ? lastPrice - price : price - lastPrice) * volume * crossPrice * instrument.LotSize * OrderTypes.Position2.GetContractFactor(instrument));
                balance += Math.Round(profit, 2);
            }

            if ((recalcMode & RecalcMode.Margin) == RecalcMode.Margin)
            {
                // Commission is either a flat amount per trade or a per-lot rate, and it is
                // subtracted. Swaps are added, so a negative swap lowers the result.
                balance -= activeUser.FixedCommission ? activeUser.Commission : activeUser.Commission * volume;
                balance += swaps;
            }

            return balance;
        }

        Order IOrderManager.GetPosition(string id)
        {
            return FindPosition(id);
        }

        private Order FindPosition(string id)
        {
            for (int i = 0; i < positions.Count; i++)
            {
                Order pos = positions[i];
                if (pos.Id == id)
                    return pos;
            }

            return null;
        }

        string IBalanceEngine.ClosePosition(Order closingOrder, double closingLots, QuoteHolder quoteHolder, OrderResult parameter = null)
        {
            return ClosePositionInternal(closingOrder, closingLots, quoteHolder, parameter);
        }

        private string ClosePositionInternal(Order closingOrder, double closingLots, QuoteHolder quoteHolder, OrderResult parameter = null)
        {
            string newOrderId = string.Empty;

            #region pre checks
            if (closingOrder == null)
            {
                newOrderId = "";
                if (parameter != null)
                    parameter.SetFailure(newOrderId);
                return newOrderId;
            }

            // Without an explicit quote, the stored quote for the symbol is used. It must have
            // both parts, or the call fails with "NO_QUOTES_" and nothing changes.
            if (quoteHolder == null || quoteHolder.Quote1 == null)
            {
                QuoteHolder preQuote = null;
                lastQuotes.TryGetValue(closingOrder.Symbol, out preQuote);
                if (preQuote == null || preQuote.Quote1 == null || preQuote.Quote3 == null)
                {
                    newOrderId = "NO_QUOTES_";
                    if (parameter != null)
                        parameter.SetFailure(newOrderId);
                    return newOrderId;
                }
                quoteHolder = preQuote;
            }

            message.Quote1Message lastQuote = quoteHolder.Quote1;
            message.Quote3Message lastQuote3 = quoteHolder.Quote3;
            bool isLong = closingOrder.BuySell == SideBuy;

            double lots = closingOrder.Amount;
            // A non-positive or oversized lot count means close everything. Both -1 from the
            // internal callers and an amount larger than the position end up as a full close.
            if (closingLots <= 0 || closingLots > lots)
                closingLots = lots;

            double incomePrice = double.NaN;
            // In last-price mode the trade price is used unless it is NaN. Otherwise a long
            // position closes at the bid and a short at the ask. A NaN side price falls back to
            // the trade price.
            if (triggerMode == OrderTriggerModeEnum.Trades && !double.IsNaN(lastQuote3.Price))
                incomePrice = lastQuote3.Price;
            else
                incomePrice = isLong ? lastQuote.Bid : lastQuote.Ask;
            if (double.IsNaN(incomePrice) && !double.IsNaN(lastQuote3.Price))
                incomePrice = lastQuote3.Price;
            #endregion

            // A full close is detected by exact equality with the position amount, so any partial
            // amount equal to the whole position takes this branch.
            if (closingLots == lots)
            {
                closingOrder.ClosePrice = incomePrice;
                closingOrder.CloseTime = lastQuote.cTime;

                positions.Remove(closingOrder);

                double pnl = RecalcPosition(closingOrder, RecalcMode.Balance, quoteHolder);
                activeUser.Balance += pnl;
                // Margin mode with zero prices and zero cross price makes the profit term vanish,
                // so this returns only the commission and the accumulated swaps. It is booked as
                // fees, not as PnL.
                double swaps = RecalcBalance(false, 0, 0, closingOrder.Instrument, RecalcMode.Margin, closingOrder.Amount, 0, closingOrder.Swaps);
                activeUser.Balance += swaps;

                closingOrder.ClosePnL = pnl;
                var stats = activeUser.DailyStats[0];
                stats.TodayVolume += closingLots;
                stats.TodayTrades += 1;
                stats.TodayFees += swaps;
                stats.TodayPnl += closingOrder.ClosePnL;

                closingOrder.LastPositionAmount = 0;

                // Swap Commission *****************
                closingOrder.PositionId = closingOrder.Id;
                // The closing trade gets a fresh order id, while PositionId keeps the old id so
                // the terminal can match the close to its open position. The new id is also what
                // the method returns.
                closingOrder.Id = (++orderCounter).ToString();

                // PositionSide is 1 for a sell position and 0 for a buy position.
                closingOrder.PositionSide = closingOrder.BuySell != SideBuy ? 1 : 0;
                closingOrder.TradeCommission = swaps;
                closingOrder.CommissionSum += closingOrder.TradeCommission;
                // *********************************

                SendMessage(50, closingOrder, quoteHolder);
                SendMessage(18, closingOrder, quoteHolder);
            }
            else
            {
                Order bookClose = closingOrder.Clone();
                bookClose.Amount = closingLots;

                // The subtraction goes through decimal so that lot fractions do not leave binary
                // residue. In double, 0.3 minus 0.1 is 0.19999999999999998; in decimal it is
                // exactly 0.2, which keeps later equality checks against Amount meaningful.
                closingOrder.Amount = (double)((decimal)closingOrder.Amount - (decimal)closingLots);

                //pnl
                double pnl = RecalcPosition(bookClose, RecalcMode.Balance, quoteHolder);
                activeUser.Balance += pnl;
                // Swaps are passed as zero here, so a partial close charges commission only. The
                // accumulated swaps stay on the remaining position and are settled when it is
                // fully closed.
                double swaps = RecalcBalance(false, 0, 0, bookClose.Instrument, RecalcMode.Margin, bookClose.Amount, 0, 0);
                activeUser.Balance += swaps;

                // LastPositionAmount is what is left open after this partial close, already
                // reduced on the line above.
                bookClose.LastPositionAmount = closingOrder.Amount;
                bookClose.PositionId = closingOrder.Id;
                bookClose.PositionSide = closingOrder.BuySell != SideBuy ? 1 : 0;
                bookClose.ClosePrice = incomePrice;
                bookClose.CloseTime = lastQuote.cTime;
                bookClose.ClosePnL = pnl;
                bookClose.TradeCommission = swaps;
                closingOrder.CommissionSum += bookClose.TradeCommission;

                var stats = activeUser.DailyStats[0];
                stats.TodayVolume += closingLots;
                stats.TodayTrades += 1;
                stats.TodayFees += swaps;
                stats.TodayPnl += bookClose.ClosePnL;

                SendMessage(50, bookClose, quoteHolder);
                SendMessage(17, closingOrder, quoteHolder);
            }
            newOrderId = closingOrder.Id ?? closingOrder.PositionId;

            if (parameter != null)
                parameter.SetSuccess(newOrderId);
            return newOrderId;
        }

        public void CloseAllPositions()
        {
            ArrayList keys = null;
            // The key snapshot is retried up to five times because copying the live keys can throw
            // while other threads modify the dictionary. If all five attempts throw, keys stays
            // null.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    keys = new ArrayList((ICollection)orders.Keys);
                }
                catch { continue; }
                break;
            }

            foreach (string key in keys)
                CancelOrderInternal(key, fixedQuoteHolder, null);

            // The positions are copied to an array first, because each close removes its entry
            // from the live list.
            Order[] currentPositionPool = positions.ToArray();
            for (int i = 0; i < currentPositionPool.Length; i++)
            {
                Order position = currentPositionPool[i];
                ClosePositionInternal(position, -1, fixedQuoteHolder, null);
            }
        }

        string IOrderManager.CancelOrder(string orderId, QuoteHolder quoteHolder, OrderResult parameter = null)
        {
            return CancelOrderInternal(orderId, quoteHolder, parameter);
        }

        private string CancelOrderInternal(string orderId, QuoteHolder quoteHolder, OrderResult parameter = null)
        {
            string realOrderId;
            bool isStopLoss;
            // Ids built by OrderIdHelper.BuildBoundOrderId refer to the stop-loss or take-profit of a
            // pending order or a position. Cancelling one clears the limit to zero, after the
            // report is sent, but the parent stays alive.
            if (OrderIdHelper.TryParseBoundOrderId(orderId, out realOrderId, out isStopLoss))
            {
                Order order;
                orders.TryGetValue(realOrderId, out order);

                if (order != null)
                {
                    if (isStopLoss)
                    {
                        order.StopLossStatus = OrderStatus.STATUS_CANCELED;
                        SendMessage(TypeStopLoss, order, quoteHolder);
                        order.StopLossLimit = 0;
                    }
                    else
                    {
                        order.TakeProfitStatus = OrderStatus.STATUS_CANCELED;
                        SendMessage(TypeTakeProfit, order, quoteHolder);
                        order.TakeProfitLimit = 0;
                    }

                    // The parent is re-sent as an open order (27) for a pending order, or as a
                    // position (17) at the next branch, so the terminal drops the cancelled limit.
                    SendMessage(27, order, quoteHolder);
                }
                else
                {
                    order = FindPosition(realOrderId);
                    if (order != null)
                    {
                        if (isStopLoss)
                        {
                            order.StopLossStatus = OrderStatus.STATUS_CANCELED;
                            SendMessage(TypeStopLoss, order, quoteHolder);
                            order.StopLossLimit = 0;
                        }
                        else
                        {
                            order.TakeProfitStatus = OrderStatus.STATUS_CANCELED;
                            SendMessage(TypeTakeProfit, order, quoteHolder);
                            order.TakeProfitLimit = 0;
                        }
                        SendMessage(17, order, quoteHolder);
                    }
                }

                if (parameter != null)
                    parameter.SetSuccess(orderId);
                return orderId;
            }

            Order value;
            // Only an order still present in the dictionary is cancelled. A second cancel of the
            // same id falls through to the not-found reply.
            if (orders.TryRemove(orderId, out value))
            {
                value.Status = OrderStatus.STATUS_CANCELED;
                SendMessage(26, value, quoteHolder);
                SendMessage(106, value, quoteHolder);

                if (parameter != null)
                    parameter.SetSuccess(orderId);
                return orderId;
            }

            if (parameter != null)
                parameter.SetFailure("ORDER_DOES_NOT_EXISTS_");
            return "ORDER_DOES_NOT_EXISTS_";
        }

        private string CancelAllOrders(cache.Account account, string tradableId, OrderResult parameter = null)
        {
            if (account == null)
            {
                if (parameter != null)
                    parameter.SetFailure("ORDER_DOES_NOT_EXISTS_");
                return "ORDER_DOES_NOT_EXISTS_";
            }
            bool orderCancelled = false;
            // The keys are snapshotted because CancelOrderInternal removes entries during the
            // loop. A null tradableId matches every instrument of the account.
            var keys = new ArrayList((ICollection)orders.Keys);

            foreach (string key in keys)
            {
                Order order = orders[key];
                if (order.TradableId == tradableId || tradableId == null)
                {
                    if (order.Account == account)
                    {
                        CancelOrderInternal(key, null, null);
                        orderCancelled = true;
                    }
                }
            }

            string res = string.Empty;

            if (orderCancelled)
            {
                res = "<accepted/>";
                if (parameter != null)
                    parameter.SetSuccess(res);
            }
            else
            {
                res = "ORDER_DOES_NOT_EXISTS_";
                if (parameter != null)
                    parameter.SetFailure("ORDER_DOES_NOT_EXISTS_");
            }

            return res;
        }

        public OrderResult PlaceOrder(PlaceOrderRequest placeOrderMessage)
        {
            OrderResult commandResult = new OrderResult(placeOrderMessage);

            if (clock == null)
            {
                commandResult.SetFailure("<error code=\"-1\">No quotes</error>");
                return commandResult;
            }
            // The clock is told the current replay time before any trading command. The earlier
            // null check guards only the clock, not lastQuoteHolder.
            clock.TimeRequested?.Invoke(this.lastQuoteHolder.Quote1.cTime);

            Order newOrder = Order.FromPlaceOrderMessage(placeOrderMessage);

            string symbol = newOrder.Symbol;

            QuoteHolder preQuote = null;
            lastQuotes.TryGetValue(symbol, out preQuote);
            if (preQuote == null || preQuote.Quote1 == null)
            {
                commandResult.SetFailure($"<error code=\"-1\">No price available for {symbol}</error>");
                return commandResult;
            }
            message.Quote1Message lastQuote = preQuote.Quote1;

            var provider = TesterApplication.TradeManager;
            newOrder.Instrument = provider.DCache.Instruments.FindInstrument(newOrder.TradableId, EmulatorRouteId);
            if (newOrder.Instrument == null)
            {
                commandResult.SetFailure($"<error code=\"-1\">No trading instrument for {symbol}</error>");
                return commandResult;
            }
            newOrder.LotSize = newOrder.Instrument.LotSize;

            decimal lots = (decimal)newOrder.Amount;
            // The amount must be positive and, when a lot step is set, an exact multiple of it.
            // Decimal is used so that 0.3 with step 0.1 passes; with step 0.1, 0.15 is rejected.
            if (lots <= 0 || (newOrder.Instrument.LotStep != 0 && (lots % newOrder.Instrument.LotStep) != 0))
            {
                commandResult.SetFailure($"<error code=\"-1\">Invalid amount '{newOrder.Amount}' </error>");
                return commandResult;
            }

            newOrder.LimitLevel = newOrder.Instrument.RoundFloatPrice(newOrder.LimitLevel);
            newOrder.StopLevel = newOrder.Instrument.RoundFloatPrice(newOrder.StopLevel);
            newOrder.OpenTime = lastQuote.cTime;

            // For stop orders the open price is the stop price; for all other types it is the
            // limit price.
            newOrder.OpenPrice = newOrder.OrderType != TypeStop ? newOrder.LimitLevel : newOrder.StopLevel;
            DateTime expireTime = lastQuote.cTime;
            switch (newOrder.TimeInForce)
            {
                case TifDay:
                    DateTime expireDateTime = new DateTime(expireTime.Year, expireTime.Month, expireTime.Day, cancelDayOrdersTime.Hours, cancelDayOrdersTime.Minutes, cancelDayOrdersTime.Seconds, DateTimeKind.Utc);
                    // Day orders expire at the configured cutoff on the quote's date, or on the
                    // next day if the quote time is already past the cutoff. For example, with a
                    // 16:00 cutoff, an order placed at 17:30 expires at 16:00 the next day, and
                    // one placed at 10:00 expires at 16:00 the same day.
                    if (expireTime.Hour > expireDateTime.Hour || (expireTime.Hour == expireDateTime.Hour && expireTime.Minute > expireDateTime.Minute)) expireDateTime = expireDateTime.AddDays(1);
                    expireTime = expireDateTime;
                    break;
                case TifGoodTillCancel:
                    expireTime = new DateTime(3000, 1, 1);
                    break;
                case TifGoodTillTime:
                    expireTime = placeOrderMessage.ValidFrom.Value;
                    break;
                case TifOnOpen:
                    throw new NotSupportedException($"{(global::Charting.Localization2.Translate("IsAllowedResponceReason.NotSupportedTIF"))} in VelnoNix");
                default:
                    break;
            }

            CalculateLimitPrices(placeOrderMessage, out double slPrice, out double tpPrice, out double trPrice, out double trStopAbsoluteValue);

            newOrder.StopLossLimit = newOrder.Instrument.RoundFloatPrice(slPrice);
            newOrder.TakeProfitLimit = newOrder.Instrument.RoundFloatPrice(tpPrice);
            newOrder.ExpiryTime = expireTime;
            newOrder.Id = (++orderCounter).ToString();
            newOrder.Status = OrderStatus.STATUS_PENDING_NEW;

            // The id is already consumed by this point, so a rejection for empty balance leaves a
            // gap in the order numbering.
            if (emptyBalance)
            {
                commandResult.SetFailure("<error code=\"-1\">Not enough balance to open position</error>");
                return commandResult;
            }

            SendMessage(27, newOrder, preQuote);
            SendMessage(106, newOrder, preQuote);

            // Stop-loss and take-profit orders get no child limit reports of their own.
            if (newOrder.OrderType != TypeStopLoss && newOrder.OrderType != TypeTakeProfit)
            {
                if (slPrice > 0)
                    SendMessage(TypeStopLoss, newOrder, preQuote);
                if (tpPrice > 0)
                    SendMessage(TypeTakeProfit, newOrder, preQuote);
            }

            orders[newOrder.Id] = newOrder;

            // In last-price mode only trailing stops are evaluated immediately. Other orders wait
            // for the next quote.
            if (newOrder.OrderType == TypeTrailingStop || triggerMode != OrderTriggerModeEnum.Trades)
                ProcessOrder(newOrder, symbol, preQuote);

            // Execution may have cancelled the order. The reply then carries the most specific
            // reason available.
            if (newOrder.Status != OrderStatus.STATUS_CANCELED)
                commandResult.SetSuccess($"<order-id>{newOrder.Id}</order-id>");
            else if (emptyBalance)
                commandResult.SetFailure("<error code=\"-1\">Not enough balance to open position</error>");
            else if (!string.IsNullOrEmpty(newOrder.RejectReason))
                commandResult.SetFailure($"<error code=\"-1\">{newOrder.RejectReason}</error>");
            else
                commandResult.SetFailure("<error code=\"-1\">Rejected</error>");

            return commandResult;
        }

        private bool CalculateLimitPrices(PlaceOrderRequest placeOrderMessage, out double slPrice, out double tpPrice, out double trPrice, out double trStopAbsoluteValue)
        {
            slPrice = 0;
            tpPrice = 0;
            trPrice = 0;
            trStopAbsoluteValue = 0;

            if (!placeOrderMessage.Priority.HasValue)
                return false;
            int orderType = placeOrderMessage.Priority.Value;

            if (!placeOrderMessage.DisplayQuantity.HasValue)
                return false;
            int buySell = placeOrderMessage.DisplayQuantity.Value;

            var limits = placeOrderMessage.ExecutionStyle;
            if (limits == null)
                return false;

            TradingInstrument instrument = placeOrderMessage.Contract;
            // The base of offset limits is the order's price, and for a stop-limit the stop price
            // as well.
            decimal basePrice = placeOrderMessage.StopPrice.HasValue ? (decimal)placeOrderMessage.StopPrice.Value : 0m;
            decimal? stopBasePrice = placeOrderMessage.LimitPrice.HasValue ? (decimal?)placeOrderMessage.LimitPrice.Value : null;

            double effective = (double)basePrice;
            double? stopEffective = stopBasePrice.HasValue ? (double?)(double)stopBasePrice.Value : null;

            double stopLossValue = limits.StopPrice;
            double trailingOffset = 0;
            // Offset mode places the stop-loss below the entry for a buy and above it for a sell.
            // For stop-limit orders the stop base price, when present, overrides the base price.
            if (limits.StopTriggerType == LimitMode.Offset)
            {
                if (effective > 0 && !double.IsNaN(stopLossValue))
                    slPrice = (double)instrument.CalculatePrice(effective, (decimal)stopLossValue * (buySell == SideBuy ? -1 : 1), false);
                if (orderType == TypeStopLimit && stopEffective.HasValue && !double.IsNaN(stopLossValue))
                    slPrice = (double)instrument.CalculatePrice(stopEffective.Value, (decimal)stopLossValue * (buySell == SideBuy ? -1 : 1), false);
            }
            else if (limits.StopTriggerType == LimitMode.TrailingOffset)
            {
                if (!double.IsNaN(stopLossValue) && effective > 0)
                {
                    trailingOffset = (double)instrument.CalculateOffset(effective, (decimal)stopLossValue * (buySell == SideBuy ? 1 : -1), false);
                    // For trailing mode the absolute level is the entry minus the offset for a buy
                    // and the entry plus the offset for a sell. trPrice keeps the offset itself.
                    trStopAbsoluteValue = buySell == SideBuy ? effective - trailingOffset : effective + trailingOffset;
                    trPrice = trailingOffset;
                }
            }
            else
                slPrice = stopLossValue;

            double takeProfitValue = limits.TrailingPrice;
            if (limits.LimitTriggerType == LimitMode.Offset)
            {
                if (effective > 0 && !double.IsNaN(takeProfitValue))
                    tpPrice = (double)instrument.CalculatePrice(effective, (decimal)takeProfitValue * (buySell == SideBuy ? 1 : -1), false);
            }
            else
                tpPrice = takeProfitValue;

            // The method returns true if any of the three values is not NaN. trailingOffset is
            // never NaN, so once limits exist the result is true.
            return (!double.IsNaN(takeProfitValue) || !double.IsNaN(stopLossValue) || !double.IsNaN(trailingOffset));
        }

        public OrderResult CancelOrder(App.Messages.GroupedOrderMessage cancelOrderMessage)
        {
            OrderResult commandResult = new OrderResult(cancelOrderMessage);

            if (clock == null)
            {
                commandResult.SetFailure("<error code=\"-1\">No quotes</error>");
                return commandResult;
            }
            clock.TimeRequested?.Invoke(this.lastQuoteHolder.Quote1.cTime);

            List<App.Messages.GroupedOrderMessage> cancelRequests = cancelOrderMessage.GroupedOrders;

            if (cancelRequests != null)
            {
                // The reply is pre-filled with not-found, and a successful cancel turns it into an
                // accepted one.
                commandResult.SetFailure("ORDER_DOES_NOT_EXISTS_");
                foreach (App.Messages.GroupedOrderMessage order in cancelRequests)
                {
                    string orderId = order.Comment;
                    if (orderId == null)
                        continue;
                    if (CancelOrderInternal(orderId, null, commandResult) != "ORDER_DOES_NOT_EXISTS_")
                        commandResult.SetSuccess("<accepted/>");
                }
                return commandResult;
            }

            if (cancelOrderMessage.Comment != null)
            {
                CancelOrderInternal(cancelOrderMessage.Comment, null, commandResult);
                return commandResult;
            }

            cache.Account account = cancelOrderMessage.Account;
            string tradableId = cancelOrderMessage.Instrument.TradableId;
            CancelAllOrders(account, tradableId, commandResult);
            return commandResult;
        }

        public OrderResult ReplaceOrder(App.Messages.ModifyOrderMessage replaceOrderMessage)
        {
            OrderResult commandResult = new OrderResult(replaceOrderMessage);

            if (clock == null)
            {
                commandResult.SetFailure("<error code=\"-1\">No quotes</error>");
                return commandResult;
            }
            clock.TimeRequested?.Invoke(this.lastQuoteHolder.Quote1.cTime);

            Order editingOrder = null;
            string editingOrderId = replaceOrderMessage.Comment;

            string orderId;
            bool isStopLoss;
            if (OrderIdHelper.TryParseBoundOrderId(editingOrderId, out orderId, out isStopLoss))
            {
                Order value;
                orders.TryGetValue(orderId, out value);

                double price = replaceOrderMessage.StopPrice.Value;

                if (value != null)
                {
                    price = value.Instrument.RoundFloatPrice(price);
                    // A limit is replaced only when the rounded price differs. Its status becomes
                    // PendingReplace, and the parent is re-sent either way.
                    if (isStopLoss && value.StopLossLimit != price)
                    {
                        value.StopLossLimit = price;
                        value.StopLossStatus = OrderStatus.STATUS_PENDING_REPLACE;
                        SendMessage(TypeStopLoss, value, null);
                    }
                    if (!isStopLoss && value.TakeProfitLimit != price)
                    {
                        value.TakeProfitLimit = price;
                        value.TakeProfitStatus = OrderStatus.STATUS_PENDING_REPLACE;
                        SendMessage(TypeTakeProfit, value, null);
                    }
                    SendMessage(27, value, null);
                }
                else
                {
                    Order position = FindPosition(orderId);
                    if (position != null)
                    {
                        price = position.Instrument.RoundFloatPrice(price);
                        if (isStopLoss && position.StopLossLimit != price)
                        {
                            position.StopLossLimit = price;
                            position.StopLossStatus = OrderStatus.STATUS_PENDING_REPLACE;
                            SendMessage(TypeStopLoss, position, null);
                        }
                        if (!isStopLoss && position.TakeProfitLimit != price)
                        {
                            position.TakeProfitLimit = price;
                            position.TakeProfitStatus = OrderStatus.STATUS_PENDING_REPLACE;
                            SendMessage(TypeTakeProfit, position, null);
                        }
                        SendMessage(17, position, null);
                    }
                }

                commandResult.SetSuccess(editingOrderId);
                return commandResult;
            }

            if (!orders.TryGetValue(editingOrderId, out editingOrder))
            {
                commandResult.SetFailure("ORDER_DOES_NOT_EXISTS_");
                return commandResult;
            }

            // Amount, price and TIF are read with .Value, so the request must carry them. Type,
            // side and stop price are optional.
            editingOrder.Amount = replaceOrderMessage.Price.Value;

            if (replaceOrderMessage.Priority.HasValue)
                editingOrder.OrderType = replaceOrderMessage.Priority.Value;

            if (replaceOrderMessage.DisplayQuantity.HasValue)
                editingOrder.BuySell = replaceOrderMessage.DisplayQuantity.Value;

            if (editingOrder.OrderType == TypeStop)
                editingOrder.StopLevel = editingOrder.Instrument.RoundFloatPrice(replaceOrderMessage.StopPrice.Value);
            else
            {
                editingOrder.LimitLevel = editingOrder.Instrument.RoundFloatPrice(replaceOrderMessage.StopPrice.Value);
                if (replaceOrderMessage.LimitPrice.HasValue)
                    editingOrder.StopLevel = editingOrder.Instrument.RoundFloatPrice(replaceOrderMessage.LimitPrice.Value);
            }

            editingOrder.OpenPrice = editingOrder.OrderType != TypeStop ?
                                            editingOrder.LimitLevel :
                                            editingOrder.StopLevel;

            editingOrder.TimeInForce = replaceOrderMessage.TimeInForce.Value;

            editingOrder.BoundToId = replaceOrderMessage.Notes;

            if (editingOrder.TimeInForce == TifGoodTillTime)
            {
                if (replaceOrderMessage.ValidFrom.HasValue)
                    editingOrder.ExpiryTime = editingOrder.ExpirationTime = replaceOrderMessage.ValidFrom.Value;
            }

            editingOrder.Status = OrderStatus.STATUS_PENDING_REPLACE;

            SendMessage(27, editingOrder, null);
            SendMessage(106, editingOrder, null);

            // After the edit, all orders of the symbol are re-evaluated against the stored quote,
            // so the edited order can fill at once.
            ProcessOrders(editingOrder.Symbol, null);

            commandResult.SetSuccess(editingOrderId);
            return commandResult;
        }

        public OrderResult ClosePosition(App.Messages.OrderDetailsMessage closePositionMessage)
        {
            OrderResult commandResult = new OrderResult(closePositionMessage);

            if (clock == null)
            {
                commandResult.SetFailure("<error code=\"-1\">No quotes</error>");
                return commandResult;
            }
            clock.TimeRequested?.Invoke(this.lastQuoteHolder.Quote1.cTime);

            if (closePositionMessage == null)
            {
                commandResult.SetFailure("POSITION_WASNT_OPENED_");
                return commandResult;
            }

            string idToClose = closePositionMessage.Comment;

            if (!string.IsNullOrEmpty(idToClose))
            {
                var positionToClose = FindPosition(idToClose);

                if (positionToClose != null)
                {
                    double closingLots = closePositionMessage.Price.HasValue ? closePositionMessage.Price.Value : -1;
                    ClosePositionInternal(positionToClose, closingLots, null, commandResult);
                }
                else
                    commandResult.SetFailure("<error code=\"4108\">Position was not found</error>");
            }
            else
            {
                bool operationCompleted = false;
                InstrumentDescription instrument = closePositionMessage.Instrument;
                cache.Account cAccount = closePositionMessage.Account;

                for (int i = 0; i < positions.Count; i++)
                {
                    Order pos = positions[i];
                    // Instrument and account are compared by reference.
                    if (instrument == pos.Instrument.InstrumentDescription && cAccount == pos.Account)
                    {
                        string closedId = ClosePositionInternal(pos, -1, null, commandResult);
                        if (!closedId.EndsWith("_"))
                        {
                            operationCompleted = true;
                            // A successful full close removes the position from the list, so the
                            // index steps back to revisit the element that moved into this slot.
                            // Error replies from ClosePositionInternal end with an underscore, for
                            // example "NO_QUOTES_", and a successful reply is an order id, which
                            // the EndsWith check relies on.
                            i--;
                        }
                    }
                }

                if (operationCompleted)
                    commandResult.SetSuccess("<accepted/>");
                else
                    commandResult.SetFailure("POSITION_WASNT_OPENED_");
            }

            return commandResult;
        }

        public OrderReport GetReport(ReportParams paramsTable)
        {
            return null;
        }

        /// <summary>
        /// The simulated server keeps no margin service, so margin requests get no answer.
        /// </summary>
        public void GetMargin(OrderParameters.OrderParameterSet requests)
        {
        }

        public OrderResult RollbackPosition(App.Messages.DefaultSideOrderMessage rollbackPositionMessage)
        {
            return new OrderResult("Not supported", rollbackPositionMessage, false);
        }

        public bool SubscribeQuote(QuoteSubscription subscribeVendorMessage)
        {
            return historyVendor.SubscribeQuote(subscribeVendorMessage);
        }

        public bool UnSubscribeQuote(QuoteSubscription subscribeVendorMessage)
        {
            return historyVendor.UnSubscribeQuote(subscribeVendorMessage);
        }

        internal List<string> GetSymbolList(string symbol)
        {
            if (!symbolLists.ContainsKey(symbol))
                return new List<string>();
            return symbolLists[symbol];
        }

        private Hashtable CreateInstrumentTable()
        {
            symbolLists = new Dictionary<string, List<string>>();
            return new Hashtable();
        }

        private void LoadInstruments()
        {
            var provider = TesterApplication?.TradeManager;
            if (provider?.DCache == null) return;
            var allInstruments = provider.DCache.Instruments.GetAllInstruments();

            foreach (TradingInstrument instr in allInstruments)
            {
                instr.CurPriceSource = triggerMode == OrderTriggerModeEnum.BidAsk ? cache.CurPriceSource.Level1 : cache.CurPriceSource.Trades;
                instruments[instr.TradableId] = instr.CreateInstrumentMessage();
            }
        }

        public List<Charting3.BaseInterval> GetHistory(HistoryParams historyParams)
        {
            return new List<Charting3.BaseInterval>();
        }

        public void SendMessageToVendor(global::Connections.TerminalMessage message)
        {
            // The session's property bag (its login) is answered from the connection's properties.
            if (message is global::Connections.PropertyBagMessage propertyBag)
                propertyBag.Properties = GetConnectionProperties();
            switch ((message as EmulatorMessage)?.GetMessageType())
            {
                case MessageType.Disconnect:
                    pauseUpdateBalance = true;
                    break;
                case MessageType.Connect:
                    ConnectMessage connectMessage = (ConnectMessage)message;
                    if (connectMessage.GetUserProperties() != null)
                    {
                        ClearCaches();
                        LoadInstruments();

                        this.CurrentUser.callBack(connectMessage.GetUserProperties());
                        // Margin-call level is the part of the deposit left after the level
                        // percentage. For example, level 20 and deposit 10000 give 8000.
                        marginCallLevel = (100 - this.CurrentUser.Level) * this.CurrentUser.Deposit / 100d;

                        // The stop-loss/take-profit function is disabled in multi-asset mode. The
                        // balance loop is also idle in that mode.
                        if (rules != null)
                            this.rules.AddGlobalRule("FUNCTION_SLTP", multiAsset ? "0" : "1");

                        SendMessage(14, null, null);
                        // Connecting with user properties starts a fresh session: caches are
                        // cleared, instruments are reloaded, the empty-balance latch is reset and
                        // the fixed quote is dropped.
                        emptyBalance = false;
                        if (connectMessage.GetRealTimeUpdater() != null)
                            realTimeUpdater = connectMessage.GetRealTimeUpdater();
                        fixedQuoteHolder = null;
                    }
                    break;
                case MessageType.VendorOptions:
                    ArrayList propsList = ((VendorOptionsMessage)message).GetProperties();
                    if (propsList.Count > 0)
                        callBack(propsList);
                    if (historyVendor != null)
                        ((global::Connections.ConnectionEndpoint)historyVendor).SendMessageToVendor(message);
                    break;
                case MessageType.ServerProperties:
                    ServerPropsMessage serverPropsMessage = (ServerPropsMessage)message;
                    Hashtable props = GetConnectionProperties();
                    // Properties from this server win, and those of the history vendor fill only
                    // keys not yet present.
                    foreach (DynProperty prop in Properties)
                        props.Add(prop.Name, prop);

                    if (historyVendor != null)
                    {
                        // The history vendor answers its parameters (symbols, periods, the
                        // modelling scheme ...) to a parameters request.
                        CustomBody derivativeVendorMsg = new CustomBody();
                        ((global::Connections.ConnectionEndpoint)historyVendor).SendMessageToVendor(derivativeVendorMsg);
                        Hashtable serverProperties = derivativeVendorMsg.getParameters();
                        foreach (object key in serverProperties.Keys)
                        {
                            if (!props.ContainsKey(key))
                                props[key] = serverProperties[key];
                        }
                    }

                    props["MultiAsset"] = new DynProperty("MultiAsset", multiAsset, 4, "property.appearance");
                    props["MultiAsset"] = new DynProperty("MultiAsset", multiAsset, 4, "property.appearance");
                    props["OrderTriggerMode"] = new DynProperty("OrderTriggerMode", triggerMode, 0, "property.appearance");
                    // The day-order cutoff is sent as ticks in a double. callBack reads it back
                    // the same way.
                    props["CancelDayOrdersTime"] = new DynProperty("CancelDayOrdersTime", (double)cancelDayOrdersTime.Ticks, 8, "property.appearance");
                    serverPropsMessage.SetServerProperties(props);

                    return;
            }

            // Message types that do not return earlier are forwarded to the history vendor as
            // well. The clock is kept only from a Connect message and cleared by any other
            // forwarded message, which makes trading commands reply "No quotes".
            if (historyVendor != null)
            {
                ((global::Connections.ConnectionEndpoint)historyVendor).SendMessageToVendor(message);

                ConnectMessage msg = message as ConnectMessage;
                if (msg != null)
                    clock = msg.GetClock();
                else
                    clock = null;
            }
        }

        private void AddInstrument(message.InstrumentMessage instrMessage)
        {
            if (instrMessage == null)
                return;

            instruments[instrMessage.TradableId] = instrMessage;
            instrMessage.Name = "TEST_INSTRUMENT";
        }

        public event global::Connections.ConnectionMessageHandler VendorMessage;

        protected void RaiseVendorMessage(Hashtable message)
        {
            if (VendorMessage != null)
                VendorMessage(this, message);
        }

        private Hashtable GetConnectionProperties()
        {
            return new Hashtable()
            {
                { "role", 0 },
                { "pin", pin },
                { "sessionId", sessionId },
                { "useSSL", useSSL },
                { "user", user },
                { "hostName", hostName },
                { "timeOut", timeOut },
                { "failReason", failReason }
            };
        }

        bool IBalanceEngine.MultiAsset
        {
            get { return multiAsset; }
        }

        public bool Connected
        {
            get { return connected; }
            set
            {
                bool oldValue = connected;
                connected = value;
                // ConnectedEvent fires only on a change from false to true.
                if (oldValue != value && value && ConnectedEvent != null)
                    ConnectedEvent(this);
            }
        }

        private event ConnectionHandler ConnectedEvent;

        public event ConnectionHandler OnConnect
        {
            add { this.ConnectedEvent += value; }
            remove
            {
                if (ConnectedEvent != null)
                    this.ConnectedEvent -= value;
            }
        }

        public global::Connections.StatusBase Reconnect()
        {
            throw new NotSupportedException();
        }

        public global::Connections.StatusBase Connect(global::Connections.ParamsBase parameters)
        {
            if (Connected)
                return new ConnectSuccess(true);
            Connected = true;

            if (this.UserSessions.ContainsKey(user))
                this.CurrentUser = this.UserSessions[user];
            else
                this.CurrentUser = new LoginAccount(user, this);

            if (historyVendor != null)
                ((global::Connections.ConnectionEndpoint)historyVendor).Connect(parameters);

            this.instruments = this.CreateInstrumentTable();

            SendMessage(31, null, null);
            SendMessage(2, null, null);
            SendMessage(14, null, null);
            SendServerProperty("finishblocktransfer", true);

            return new ConnectSuccess(true);
        }

        private event ConnectionHandler DisconnectedEvent;

        public event ConnectionHandler OnDisconnect
        {
            add { this.DisconnectedEvent += value; }
            remove
            {
                if (DisconnectedEvent != null)
                    this.DisconnectedEvent -= value;
            }
        }

        public void Disconnect(connection.DisconnectReason reason)
        {
            Connected = false;
        }

        public bool SupportsReconnect
        {
            get { return false; }
        }

        public ServerConnectionMode Mode
        {
            get => mode;
            set => mode = value;
        }

        public void InitRules(cache.Rules rs)
        {
            rules = rs;

            if (historyVendor != null)
                ((global::Connections.ConnectionEndpoint)historyVendor).InitRules(rs);

            rs.AddGlobalRule("FUNCTION_POSITIONSADMIN", "0");
            rs.AddGlobalRule("FUNCTION_USERSADMIN", "0");
            rs.AddGlobalRule("FUNCTION_CONNECTIONSSADMIN", "0");
            rs.AddGlobalRule("FUNCTION_LEVEL2", "0");
            rs.AddGlobalRule("FUNCTION_TRADING", "1");
            rs.AddGlobalRule("FUNCTION_CHART", "0");
            rs.AddGlobalRule("FUNCTION_CHAT", "0");
            rs.AddGlobalRule("FUNCTION_NEWS", "0");
            rs.AddGlobalRule("FUNCTION_BUILDER", "0");
            rs.AddGlobalRule("FUNCTION_BASKET", "0");
            rs.AddGlobalRule("FUNCTION_REPORT", "0");
            rs.AddGlobalRule("FUNCTION_SHOW_ORDERS", "0");
            rs.AddGlobalRule("FUNCTION_SHOW_POSITIONS", "0");
            rs.AddGlobalRule("FUNCTION_ACCOUNTS", "0");
            rs.AddGlobalRule("FUNCTION_SLTP", "1");
            rs.AddGlobalRule("FUNCTION_BINDEDORDERS", "0");
            rs.AddGlobalRule("FUNCTION_ROUTESADMIN", "1");
            rs.AddGlobalRule("FUNCTION_MODIFY_ORDERTYPE", "1");
            rs.AddGlobalRule("FUNCTION_MODIFY_AMOUNT", "1");
            rs.AddGlobalRule("FUNCTION_MODIFY_PRICE", "1");
            rs.AddGlobalRule("FUNCTION_MODIFY_TIF", "1");
            rs.AddGlobalRule("FUNCTION_PARTIAL_CLOSE", "1");
        }

        public bool TradingEnabled
        {
            get { return tradingEnabled; }
            set { tradingEnabled = value; }
        }

        public void AddListener(App.Alerts.ConnectionBase listener)
        {
            this.listener = listener;
        }

        public void RemoveListener(App.Alerts.ConnectionBase listener)
        {
        }

        private void SendToListener(message.Message message)
        {
            if (listener == null)
                return;

            listener.newMessage(this, message);
        }

        private void SendToListener(message.Message[] messages)
        {
            if (listener == null)
                return;

            foreach (message.Message msg in messages)
                listener.newMessage(this, msg);
        }

        bool IOrderManager.SendSystemMessage(int code, Order argument, QuoteHolder quoteHolder)
        {
            return SendMessage(code, argument, quoteHolder);
        }

        string IOrderManager.GetFreeOrderID()
        {
            return (++orderCounter).ToString();
        }

        private bool SendMessage(int code, Order argument, QuoteHolder quoteHolder)
        {
            // Unknown codes return false and send nothing. Code 31 sends an empty batch.
            message.Message[] messages = new message.Message[0];
            message.Quote1Message lastQuote = quoteHolder?.Quote1;
            QuoteHolder preQuote = null;

            switch (code)
            {
                case 2: // Instruments
                    if (this.instruments != null)
                    {
                        messages = new message.Message[this.instruments.Count];

                        int index = 0;
                        foreach (message.InstrumentMessage instrMsg in this.instruments.Values)
                            messages[index++] = instrMsg;
                    }
                    break;
                case 14: // Accounts
                    messages = new message.Message[] { this.activeUser.AccountInfo };
                    break;
                case 17: // Open position message
                    message.PositionMessage position = new message.PositionMessage();
                    position.OperationType = argument.BuySell;
                    double tradedamt = argument.Amount;
                    position.Amount = tradedamt;
                    position.TradableId = argument.TradableId;
                    position.OpenOrderId = argument.Id;
                    position.PositionId = argument.PositionId;
                    position.OpenPrice = argument.OpenPrice;
                    position.OpenCrossPrice = argument.OpenCrossPrice;
                    position.OpenTime = argument.OpenTime;

                    position.CloseOrderId = "-1";
                    position.CloseTime = new DateTime(1970, 01, 01);
                    // Commission is flat per trade or proportional to the position amount,
                    // matching RecalcBalance.
                    position.Commission = activeUser.FixedCommission ? activeUser.Commission : activeUser.Commission * position.Amount;
                    position.StopLossLimit = argument.StopLossLimit;
                    // Limit order ids are derived from the position id only when the limit is set.
                    // Otherwise "-1" marks it absent.
                    if (position.StopLossLimit > 0)
                        position.StopLossOrderId = OrderIdHelper.BuildBoundOrderId(position.PositionId, true);
                    else
                        position.StopLossOrderId = "-1";
                    position.TakeProfitLimit = argument.TakeProfitLimit;
                    if (position.TakeProfitLimit > 0)
                        position.TakeProfitOrderId = OrderIdHelper.BuildBoundOrderId(position.PositionId, false);
                    else
                        position.TakeProfitOrderId = "-1";
                    position.Account = argument.Account.AccountId;
                    position.Swaps = argument.Swaps;
                    position.RouteId = EmulatorRouteId;
                    position.Comment = argument.Comment;
                    position.ProductType = argument.ProductType;
                    messages = new message.Message[] { position, this.activeUser.AccountInfo };
                    break;
                case 18: // CloseTrade message
                    message.ClosePositionMessage closeMessage = new message.ClosePositionMessage();
                    closeMessage.Id = argument.PositionId;
                    closeMessage.CloseOrderId = argument.Id;
                    closeMessage.ClosePrice = argument.ClosePrice;
                    closeMessage.CloseTime = argument.CloseTime;
                    closeMessage.Pnl = argument.ClosePnL;
                    closeMessage.Commission = argument.CommissionSum;
                    messages = new message.Message[] { closeMessage, this.activeUser.AccountInfo };
                    break;
                case 50: // Trade message
                    message.TradeMessage tradeMessage = new message.TradeMessage();
                    tradeMessage.AccountId = argument.Account.AccountId;
                    tradeMessage.BuySell = argument.BuySell;
                    tradeMessage.Amount = argument.Amount;
                    tradeMessage.TradableId = argument.TradableId;
                    tradeMessage.ExtId = String.Empty;
                    tradeMessage.TradeId = (++tradeCounter).ToString();
                    tradeMessage.OrderId = argument.Id;
                    tradeMessage.Price = !double.IsNaN(argument.ClosePrice) ? argument.ClosePrice : argument.OpenPrice;
                    tradeMessage.OrderType = argument.OrderType;

                    // A set close price marks a closing trade, whose side is reversed relative to
                    // the position.
                    if (!double.IsNaN(argument.ClosePrice))
                        tradeMessage.BuySell = (tradeMessage.BuySell == SideBuy) ? SideSell : SideBuy;

                    tradeMessage.Time = argument.OpenTime;
                    if (lastQuote != null)
                        tradeMessage.Time = lastQuote.cTime;

                    // The profit goes with the trades that close a position, with every trade of a netting instrument
                    // and with every trade in multi-asset mode.
                    if (!double.IsNaN(argument.ClosePrice) || (argument.Instrument != null && argument.Instrument.TradingPositionType == cache.TradingPositionType.OnePosition || this.multiAsset))
                    {
                        tradeMessage.PnL = argument.ClosePnL;
                        tradeMessage.IsClosing = true;
                    }

                    tradeMessage.Comission = Math.Abs(argument.TradeCommission);
                    tradeMessage.PositionID = argument.PositionId;
                    tradeMessage.PositionSide = argument.PositionSide;
                    tradeMessage.LastPositionAmount = argument.LastPositionAmount;
                    tradeMessage.OpenCrossPrise = argument.OpenCrossPrice;
                    tradeMessage.RouteId = EmulatorRouteId;
                    tradeMessage.ProductType = argument.ProductType;
                    messages = new message.Message[] { tradeMessage };
                    break;
                case 27: // Open order message
                    message.OpenOrderMessage orderMessage = new message.OpenOrderMessage();
                    orderMessage.OrderNumber = argument.Id;
                    orderMessage.OrderType = argument.OrderType;
                    orderMessage.BuySell = argument.BuySell;
                    orderMessage.Quantity = argument.Amount;
                    if (argument.Status == OrderStatus.STATUS_FILLED)
                        orderMessage.SharesFilled = argument.Amount;
                    orderMessage.TradableId = argument.TradableId;

                    if (argument.OrderType == TypeStop)
                        orderMessage.Price = argument.StopLevel;
                    else if (argument.OrderType != TypeStopLimit && argument.OrderType != TypeTrailingStopLimit)
                        orderMessage.Price = argument.LimitLevel;
                    else
                    {
                        orderMessage.Price = argument.LimitLevel;
                        orderMessage.StopLimit = argument.StopLevel;
                    }

                    orderMessage.StopLossLimit = argument.StopLossLimit;
                    orderMessage.TakeProfitLimit = argument.TakeProfitLimit;
                    if (argument.ExpirationTime > DateTime.MinValue)
                        orderMessage.ExpireTime = argument.ExpirationTime;
                    orderMessage.TimeInForce = argument.TimeInForce;
                    orderMessage.BoundToOrderId = argument.BoundToId;
                    orderMessage.UTCDateTime = argument.OpenTime;
                    orderMessage.LastUpdateTime = lastQuote != null ? lastQuote.cTime : orderMessage.UTCDateTime;
                    orderMessage.Account = argument.Account.AccountId;
                    orderMessage.Token = "-1";
                    orderMessage.Comment = argument.Comment;
                    orderMessage.OrderStatus = argument.Status;
                    bool isLimitOrder = argument.OrderType == TypeStopLoss || argument.OrderType == TypeTakeProfit;
                    orderMessage.Active = !isLimitOrder;
                    orderMessage.RouteID = EmulatorRouteId;
                    orderMessage.Replaceable = true;
                    orderMessage.ProductType = argument.ProductType;
                    orderMessage.ExecutionType = OrderStatusHelper.MapStatusToExecutionType(argument.Status);

                    messages = new message.Message[] { orderMessage };
                    break;
                case 26: // Order cancelled dialog
                    message.OrderDialogMessage ordD = new message.OrderDialogMessage();
                    ordD.Code = message.Message.CODE_CANCEL_ORDER;
                    ordD.DialogId = 19940501;
                    ordD.OrderId = argument.Id;
                    ordD.Price = argument.LimitLevel;
                    ordD.BoundToOrderId = argument.BoundToId;
                    ordD.OrderType = argument.OrderType;
                    ordD.ProductType = argument.ProductType;

                    if (lastQuote != null)
                    {
                        // For a cancel triggered by a quote, the cancel time comes from the stored
                        // quote of the order's own symbol.
                        this.lastQuotes.TryGetValue(argument.Symbol, out preQuote);
                        if (preQuote != null)
                            lastQuote = preQuote.Quote1;
                    }

                    ordD.CancelTime = ordD.CloseTime = lastQuote != null ? lastQuote.cTime : argument.CloseTime;

                    messages = new message.Message[] { ordD };
                    break;
                case 106: // Order report
                    OrderReportMessage orderReport = new OrderReportMessage();
                    orderReport.Account = argument.Account.AccountId;
                    orderReport.Symbol = argument.TradableId;
                    orderReport.Status = argument.Status;
                    orderReport.ExecutionType = OrderStatusHelper.MapStatusToExecutionType(argument.Status);
                    orderReport.UtcDateTime = lastQuote != null ? lastQuote.cTime : argument.OpenTime;
                    orderReport.BuySell = argument.BuySell;
                    orderReport.OrderNumber = argument.Id;
                    orderReport.OrderType = argument.OrderType;
                    orderReport.IsActive = true;
                    orderReport.OcoGroupId = argument.BoundToId;
                    if (argument.OrderType == TypeStop)
                        orderReport.Price = argument.StopLevel;
                    else
                    {
                        orderReport.Price = argument.LimitLevel;
                        orderReport.StopLimit = argument.StopLevel;
                    }
                    orderReport.Quantity = argument.Amount;
                    orderReport.RouteId = EmulatorRouteId;
                    orderReport.TimeInForce = argument.TimeInForce;
                    orderReport.LastUpdateTime = lastQuote != null ? lastQuote.cTime : orderReport.UtcDateTime;
                    orderReport.Product = argument.ProductType;
                    messages = new message.Message[] { orderReport };
                    break;
                case TypeStopLoss: // Stop loss order report
                    OrderReportMessage stopLossReport = new OrderReportMessage();
                    stopLossReport.OrderNumber = OrderIdHelper.BuildBoundOrderId(argument.Id, true);
                    stopLossReport.OrderType = TypeStopLoss;
                    stopLossReport.OcoGroupId = argument.Id;
                    stopLossReport.Price = argument.StopLossLimit;
                    stopLossReport.IsActive = false;
                    stopLossReport.Status = argument.StopLossStatus;
                    stopLossReport.ExecutionType = OrderStatusHelper.MapStatusToExecutionType(argument.StopLossStatus);
                    // Protective limit reports carry the side opposite the parent, since they
                    // would close it.
                    stopLossReport.BuySell = (argument.BuySell == SideBuy) ? SideSell : SideBuy;
                    stopLossReport.Account = argument.Account.AccountId;
                    stopLossReport.Symbol = argument.TradableId;
                    stopLossReport.UtcDateTime = argument.OpenTime;
                    stopLossReport.Quantity = argument.Amount;
                    stopLossReport.RouteId = EmulatorRouteId;
                    stopLossReport.TimeInForce = argument.TimeInForce;
                    stopLossReport.LastUpdateTime = lastQuote != null ? lastQuote.cTime : stopLossReport.UtcDateTime;
                    stopLossReport.Product = argument.ProductType;

                    messages = new message.Message[] { stopLossReport };
                    break;
                case TypeTakeProfit: // Take profit order report
                    OrderReportMessage takeProfitReport = new OrderReportMessage();
                    takeProfitReport.OrderNumber = OrderIdHelper.BuildBoundOrderId(argument.Id, false);
                    takeProfitReport.OrderType = TypeTakeProfit;
                    takeProfitReport.OcoGroupId = argument.Id;
                    takeProfitReport.Price = argument.TakeProfitLimit;
                    takeProfitReport.IsActive = false;
                    takeProfitReport.Status = argument.TakeProfitStatus;
                    takeProfitReport.ExecutionType = OrderStatusHelper.MapStatusToExecutionType(argument.TakeProfitStatus);
                    takeProfitReport.BuySell = (argument.BuySell == SideBuy) ? SideSell : SideBuy;
                    takeProfitReport.Account = argument.Account.AccountId;
                    takeProfitReport.Symbol = argument.TradableId;
                    takeProfitReport.UtcDateTime = argument.OpenTime;
                    takeProfitReport.Quantity = argument.Amount;
                    takeProfitReport.RouteId = EmulatorRouteId;
                    takeProfitReport.TimeInForce = argument.TimeInForce;
                    takeProfitReport.LastUpdateTime = lastQuote != null ? lastQuote.cTime : takeProfitReport.UtcDateTime;
                    takeProfitReport.Product = argument.ProductType;

                    messages = new message.Message[] { takeProfitReport };
                    break;
                case 31: // End of block
                    break;
                default:
                    return false;
            }

            SendToListener(messages);
            return true;
        }

        private void SendServerProperty(string property, object value)
        {
            ServerPropertiesMessage message = new ServerPropertiesMessage();
            message.name = property;
            message.value = value.ToString();
            SendToListener(message);
        }

        public event global::Connections.TraceMessageHandler OnMessageSndRcv;

        public ArrayList Properties
        {
            get
            {
                return new ArrayList { new DynProperty(usersPropertyName, this.SessionProperties,
                    52, usersPropertyName) };
            }
        }

        public void callBack(ArrayList props)
        {
            modellingSchema = (DynProperty.GetValue(props, "Modelling shema", "") as string);

            DynProperty prop = DynProperty.FindProperty(props, usersPropertyName);
            if (prop != null && prop.Value != null && prop.Value is Hashtable)
                SessionProperties = (Hashtable)prop.Value;

            prop = DynProperty.FindProperty(props, "OrderTriggerMode");
            if (prop != null && prop.Value != null)
                triggerMode = (OrderTriggerModeEnum)(int)prop.Value;

            prop = DynProperty.FindProperty(props, "CancelDayOrdersTime");
            if (prop != null && prop.Value != null)
            {
                // The cutoff arrives either as a TimeSpan or as ticks in a double. It is converted
                // from local time to cache time using today's date, so only its time of day is
                // kept.
                TimeSpan time = prop.Value is TimeSpan ? (TimeSpan)prop.Value : new TimeSpan((long)(double)prop.Value);
                var now = util.Utils.ServerTime;
                var expireTime = global::Charting.AppContext.Instance.GetSettings().ToServerTime(new DateTime(now.Year, now.Month, now.Day, time.Hours, time.Minutes, time.Seconds), TradeApplication.Instance.TradeManager.DCache, false);
                cancelDayOrdersTime = new TimeSpan(expireTime.Hour, expireTime.Minute, expireTime.Second);
            }

            prop = DynProperty.FindProperty(props, "MultiAsset");
            if (prop != null && prop.Value != null)
                multiAsset = (bool)prop.Value;

            prop = DynProperty.FindProperty(props, "user");
            if (prop != null) user = (string)prop.Value;
            prop = DynProperty.FindProperty(props, "role");
            if (prop != null) role = (byte)prop.Value;
            prop = DynProperty.FindProperty(props, "pin");
            if (prop != null) pin = (string)prop.Value;
            prop = DynProperty.FindProperty(props, "sessionId");
            if (prop != null) sessionId = (string)prop.Value;
            prop = DynProperty.FindProperty(props, "symbols");
            if (prop != null) symbols = (string[])prop.Value;
            prop = DynProperty.FindProperty(props, "useSSL");
            if (prop != null) useSSL = (bool)prop.Value;
            prop = DynProperty.FindProperty(props, "hostName");
            if (prop != null) hostName = (string)prop.Value;
            prop = DynProperty.FindProperty(props, "timeOut");
            if (prop != null) { timeOut = Convert.ToInt32(prop.Value); }
            // The balance thread is started once, on the first settings callback. It stays paused
            // until pauseUpdateBalance is cleared through IBalanceEngine.
            if (balanceThread == null)
            {
                balanceThread = TradeCluster.ThreadHelper.StartThread(new WaitCallback(this.UpdateBalanceLoop), null);
                balanceThread.Name = "TradeServerEmulator.UpdateBalances";
            }
        }

        static SimulatedTradeServer()
        {
            serverPropertiesTag = "ServerProperties";
        }
    }
}
