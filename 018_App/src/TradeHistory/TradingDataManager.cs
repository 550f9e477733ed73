/*
 * Acts as one front for several per-connection trading caches. Each vendor name maps to a
 * QuoteCache and DataCache2 pair, one pair is active, and a separate pair serves offline mode.
 * ApplyActiveConnections and AddVendor create, reuse or drop pairs; WireDataCache connects each
 * pair to the aggregating stores and to small handlers that re-raise the cache's events on this
 * class. Queries either go to the active pair or fan out over every pair and merge or OR the
 * results. The class also keeps named basket order lists, the running strategy list with its XML
 * save and load, and per-instrument-type settings exposed as editable properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
    public partial class TradingDataManager : IDisposable, App.Alerts.QuoteController
    {
        /// <summary>
        /// The aggregating stores below are all built with this manager in the constructor;
        /// WireDataCache later hands each of them every data cache, and the public ...Store
        /// properties expose them only through interfaces.
        /// </summary>
        private Accounts2.AggregatedCache accountCache;
        private RouteCaches.MultiRouteCache routeProvider;
        private Reports.MultiReportCache reportService;
        private readonly DataSources.MultiOrderCache priceFeedSource;
        private readonly App.Caching.AggregatedOrderCache orderCache;
        private readonly App.DataSource.InstrumentLookupAggregator instrumentStore;
        private readonly OrderBook orderBook;
        private readonly App.Portfolio.MultiCacheRelay portfolioRelay;
        public Charting4.ChartPeriods MinuteRange;
        /// <summary>
        /// Basket order lists keyed by basket name. BasketOrderXml replaces the whole content,
        /// while SetBasket, RenameBasket and DeleteBasket edit single entries in place.
        /// </summary>
        private Dictionary<string, List<OrderTypes.BasketOrder>> baskets;
        /// <summary>
        /// Becomes true when any data cache reports BlockTransferFinished. ApplyActiveConnections
        /// and ResetConnectionState set it back to false, and OnCommonCacheLoaded only raises
        /// ReadyForTrading while it is true.
        /// </summary>
        private bool isReady;
        /// <summary>
        /// Explicitly assigned user. When it is set, the CurrentUser getter returns it without any
        /// lookup; ApplyActiveConnections clears it so the next read resolves the user again.
        /// </summary>
        private User currentUser;
        /// <summary>
        /// Written by UpdateActiveVendor from strategyInfo.IsSingle; it is public, so other code
        /// may also read or overwrite it.
        /// </summary>
        public bool isSingleVendorMode;
        /// <summary>
        /// While true, ChangeStrategy removes a strategy without asking the user; RemoveStrategy
        /// sets it only around its own Remove call.
        /// </summary>
        public bool skipRemoveConfirm;
        /// <summary>
        /// Static, so only the first LoadStrategies call in the process reads the strategies file,
        /// across all instances of this class; later calls reload the strategies already held in
        /// memory.
        /// </summary>
        private static bool strategiesLoaded;
        /// <summary>
        /// The active pair. ApplyActiveConnections points both at the first connection, both are
        /// nulled when that vendor is dropped, and turning offline mode on swaps in the offline
        /// pair. Members that query a single cache read these fields.
        /// </summary>
        private QuoteCache activeQuoteCache;
        private DataCache2 activeDataCache;
        private Charting3.ChartDataManager historyController;
        private IndicatorManager moduleStore;
        /// <summary>
        /// The offline pair is built once in the constructor. GetQuoteCache and GetDataCache return
        /// it whenever IsOfflineMode is true, and route id -1000 reaches it through
        /// GetCacheByRoute.
        /// </summary>
        private QuoteCache offlineCache;
        private DataCache2 offlineDataCache;
        private bool isOfflineMode;
        /// <summary>
        /// The shared EventLogger instance. AddVendor clears it when a known vendor reconnects, and
        /// DisposeVendors flushes it and then clears it.
        /// </summary>
        private OrderTypes.EventLogger reportLog;
        private OrderTypes.AccountGroupManager accountGroups;
        private OrderTypes.NewsStorage newsStorage;
        public OrderTypes.OrderTypeCollection sessionCalendar;

        /// <summary>
        /// The order types of the session (sessionCalendar) under the name the order cache asks for.
        /// </summary>
        public OrderTypes.OrderTypeCollection OrderTypeRegistry => sessionCalendar;

        /// <summary>
        /// Holds the distinct asset names collected by RefreshAssets; UpdateActiveVendor reads its
        /// IsSingle flag and its first item.
        /// </summary>
        private OrderTypes.StringSelection strategyInfo = new OrderTypes.StringSelection();
        public string activeVendor = "";
        /// <summary>
        /// The running strategies. The list object itself is the lock taken by StrategyList,
        /// ChangeStrategy and RemoveAllStrategies.
        /// </summary>
        private List<Indicators.CustomColumnFactory> strategies = new List<Indicators.CustomColumnFactory>();
        public ExceptionLog workspace = new ExceptionLog();
        /// <summary>
        /// The two per-vendor dictionaries share their keys. AddVendor fills both under the
        /// connection name, ApplyActiveConnections removes stale names from both, and offline mode
        /// replaces both with a single entry.
        /// </summary>
        private Dictionary<string, DataCache2> dataCaches = new Dictionary<string, DataCache2>();
        private Dictionary<string, QuoteCache> quoteCaches = new Dictionary<string, QuoteCache>();
        private ConnectionManager connectionManager = new ConnectionManager();
        /// <summary>
        /// Receivers of every message that passes through RouteMessage; AddListener keeps the
        /// entries distinct.
        /// </summary>
        private List<App.Alerts.ConnectionBase> listeners = new List<App.Alerts.ConnectionBase>();

        /// <summary>
        /// The events below are raised by the Raise... and On... methods further down. Each method
        /// checks the delegate for null first, so raising an event that has no subscribers does
        /// nothing.
        /// </summary>
        public event Charting.BasketListHandler BasketUpdated;
        public event Charting.BasketListHandler BasketRemoved;
        public event SymbolResolver InstrumentRequested;
        public event Charting.ItemChangedHandler StrategyChanged;
        public event Action CacheRefreshed;
        public event TextMessageEventHandler TextMessageReceived;
        public event EventHandler Connected;
        public event EventHandler<MessageHolder> ProfileUpdated;
        public event EventHandler<StatusEventArgs> StatusChanged;
        public event EventHandler SourceChanged;
        public event Action<OrderTypes.NewsItem> NewsReceived;
        public event AccountsEventHandler AccountsUpdated;
        public event ReportMessageEventHandler ReportReceived;
        public event FundamentalInfoEventHandler FundamentalsReceived;
        public event EventHandler DataReset;
        public event HighLowMessageEventHandler HighLowReceived;
        public event TopListMessageEventHandler TopListReceived;
        public event OrderTypes.AccountGroupHandler AccountGroupAdded;
        public event Charting.RenameEventHandler AccountGroupRenamed;
        public event OrderTypes.AccountGroupHandler AccountGroupRemoved;
        public event OrderTypes.AccountHandler AccountAddedToGroup;
        public event OrderTypes.AccountHandler AccountRemovedFromGroup;
        internal event OrderTypes.AccountOperationHandler AccountOperationInfo;
        public event AccountOperationEventHandler AccountOperationReceived;
        public event Action<CommissionPlan> CommissionPlanChanged;
        public event Charting.SettingsChangedHandler ConfigChanged;
        public event Action<Events2.ParametersData> ParametersChanged;
        public event Action<string> ErrorReceived;
        public event Action<App.Messages2.DetailMessage> MessageReceived;
        public event EventHandler<int> CountChanged;
        public event Action<int> CountNotified;
        public event Action<OrderTypes.IpoEntry> MessageInfoReceived;
        public event Action<string> MessageIdReceived;
        public event NamesHandler VendorsRemoved;
        public event NamesHandler VendorsAdded;
        public event EventHandler VendorDataUpdated;
        public event Charting3.HistoryLoadingHandler HistoryRequested;
        public event SubscribeVendorHandler VendorSubscribeRequested;
        public event SubscribeVendorHandler VendorSubscribed;
        public event TradingDataManager.StrategyStartingHandler StrategyStarting;
        public event AssetEventHandler AssetChanged;
        public event Action ReadyForTrading;

        /// <summary>
        /// Builds the aggregating stores first and then the offline pair. The offline pair is
        /// linked both ways: the data cache wraps the quote cache, and the quote cache's
        /// vendorCatalog points back at that data cache. The offline pair is not passed to
        /// WireDataCache here; that only happens when IsOfflineMode is turned on. initObserver is
        /// used only by the IndicatorManager.
        /// </summary>
        public TradingDataManager(bool initObserver)
        {
            this.accountCache = new Accounts2.AggregatedCache(this);
            this.routeProvider = new RouteCaches.MultiRouteCache(this);
            this.reportService = new Reports.MultiReportCache(this);
            this.priceFeedSource = new DataSources.MultiOrderCache(this);
            this.orderCache = new App.Caching.AggregatedOrderCache(this);
            this.instrumentStore = new App.DataSource.InstrumentLookupAggregator(this);
            this.orderBook = new OrderBook(this);
            this.portfolioRelay = new App.Portfolio.MultiCacheRelay(this);
            this.moduleStore = new IndicatorManager(initObserver);
            // The offline quote cache gets this manager as its DataProvider before the data cache
            // is built around it, matching what WireDataCache does for vendor caches.
            this.offlineCache = new QuoteCache();
            this.offlineCache.DataProvider = this;
            this.offlineDataCache = new DataCache2(this.offlineCache);
            this.offlineDataCache.TradeConnection = this;
            this.offlineCache.vendorCatalog = this.offlineDataCache;
            this.MinuteRange = new Charting4.ChartPeriods(new int[] { 0, 1, 1440 });
            this.reportLog = OrderTypes.EventLogger.Instance;
            this.accountGroups = new OrderTypes.AccountGroupManager(this);
            // The account group manager's five events are re-raised unchanged through the public
            // RaiseAccountGroup... methods, so subscribers only need to listen on this class.
            this.accountGroups.GroupCreated += new OrderTypes.AccountGroupHandler(this.RaiseAccountGroupAdded);
            this.accountGroups.GroupRemoved += new OrderTypes.AccountGroupHandler(this.RaiseAccountGroupRemoved);
            this.accountGroups.GroupRenamed += new Charting.RenameEventHandler(this.RaiseAccountGroupRenamed);
            this.accountGroups.AccountAdded += new OrderTypes.AccountHandler(this.RaiseAccountAddedToGroup);
            this.accountGroups.AccountRemoved += new OrderTypes.AccountHandler(this.RaiseAccountRemovedFromGroup);
            this.newsStorage = new OrderTypes.NewsStorage(this);
            this.baskets = new Dictionary<string, List<OrderTypes.BasketOrder>>();
            // ModuleStore returns the moduleStore built above, so this needs that earlier line.
            // OnIndicatorChanged then marks strategies for reload when their source file changes.
            this.ModuleStore.IndicatorChanged += new ModeHandler(this.OnIndicatorChanged);
            // The history controller is created last, once every store it may reach through this
            // manager exists.
            this.historyController = new Charting3.ChartDataManager(this);
        }

        public Accounts2.IAccountRepository AccountsStore
        {
            get { return this.accountCache; }
        }

        public RouteCaches.IRouteLookup OrdersStore
        {
            get { return this.routeProvider; }
        }

        public Reports.IReportService PositionsStore
        {
            get { return this.reportService; }
        }

        public DataSources.IDataSource QuotesStore
        {
            get { return this.priceFeedSource; }
        }

        public App.Caching.CacheHandlerBase HistoryStore
        {
            get { return this.orderCache; }
        }

        /// <summary>
        /// The user's portfolio (synthetic) instruments, kept beside the connections' ones.
        /// </summary>
        public App.DataSource.IInstrumentRegistry PortfolioLookup => (this.PortfolioStore as App.DataSource.InstrumentLookupAggregator)?.LocalInstruments;

        /// <summary>
        /// The instruments of all connections (indexed by description) as the chart data reads them.
        /// </summary>
        public App.DataSource.InstrumentLookupAggregator Instruments => this.instrumentStore;

        public App.DataSource.InstrumentCache2 PortfolioStore
        {
            get { return this.instrumentStore; }
        }

        /// <summary>
        /// Null when there is no active data cache.
        /// </summary>
        public InstrumentTypeLookup.IInstrumentTypeCache DataCacheSettings
        {
            get { return this.DCache?.InstrumentTypeCache; }
        }

        /// <summary>
        /// Taken from the instrument store, so it exists even before any connection is made.
        /// </summary>
        public App.DataSource.InstrumentPreferences PortfolioSummary
        {
            get { return this.instrumentStore.Preferences; }
        }

        public IOrderBook LayerStore
        {
            get { return this.orderBook; }
        }

        public App.Portfolio.INotificationSource DepthStore
        {
            get { return this.portfolioRelay; }
        }

        /// <summary>
        /// Re-links every stored basket order to current data: each order resolves its account
        /// again and re-sets its instrument from the Description it carries. BasketNames is rebuilt
        /// and sorted on every check of the loop condition, so the names are visited in sorted
        /// order. GetBasket cannot return null here because every name comes from the keys. When
        /// baskets is null, BasketNames is null and the loop throws.
        /// </summary>
        public void RefreshBaskets()
        {
            for (int i = 0; i < this.BasketNames.Count; i++)
            {
                List<OrderTypes.BasketOrder> list = this.GetBasket(this.BasketNames[i]);
                for (int j = 0; j < list.Count; j++)
                {
                    list[j].ResolveAccount();
                    list[j].SetInstrument(list[j].Description);
                }
            }
        }

        /// <summary>
        /// Serializes every basket into one BasketOrderSettings element holding one
        /// basketListElement per name, in sorted name order. Each basketListElement carries a Name
        /// attribute and the XML of each order; an order whose ToXml returns null is left out. The
        /// elements are created from the shared settings XmlDocumentProvider, so the result belongs
        /// to that document. On an exception the error is logged and the partly filled element is
        /// still returned.
        /// </summary>
        public XmlNode BasketOrderXml
        {
            get
            {
                XmlElement xmlElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("BasketOrderSettings");
                try
                {
                    // BasketNames is null only when baskets is null; in that case an empty
                    // BasketOrderSettings element is returned.
                    if (this.BasketNames == null)
                    {
                        return xmlElement;
                    }
                    for (int i = 0; i < this.BasketNames.Count; i++)
                    {
                        XmlElement xmlElement2 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("basketListElement");
                        xmlElement2.SetAttribute("Name", this.BasketNames[i]);
                        xmlElement.AppendChild(xmlElement2);
                        List<OrderTypes.BasketOrder> list = this.GetBasket(this.BasketNames[i]);
                        for (int j = 0; j < list.Count; j++)
                        {
                            XmlElement xmlElement3 = list[j].ToXml();
                            if (xmlElement3 != null)
                            {
                                xmlElement2.AppendChild(xmlElement3);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "MultiDataCache::BasketOrderSettings(get)");
                }
                return xmlElement;
            }
            // Replaces every basket from an element in the getter's format. Null input, or a null
            // dictionary, leaves the existing baskets untouched. Otherwise the existing baskets
            // are cleared first, so an exception part way through, which is logged, leaves only
            // the baskets read before it. No BasketUpdated event is raised.
            set
            {
                try
                {
                    if (value == null)
                    {
                        return;
                    }
                    if (this.baskets == null)
                    {
                        return;
                    }
                    this.baskets.Clear();
                    foreach (XmlNode xmlNode in value.ChildNodes)
                    {
                        if (xmlNode.Attributes["Name"] != null)
                        {
                            string key = xmlNode.Attributes["Name"].Value;
                            List<OrderTypes.BasketOrder> list = new List<OrderTypes.BasketOrder>();
                            foreach (object child in xmlNode.ChildNodes)
                            {
                                // Each child is cast to XmlElement, so a child node of another
                                // kind throws and stops the restore at that point. FromXml results
                                // that are null are dropped; for example, three children where one
                                // returns null give a list of two orders.
                                OrderTypes.BasketOrder basketOrder = OrderTypes.BasketOrder.FromXml((XmlElement)child);
                                if (basketOrder != null)
                                {
                                    list.Add(basketOrder);
                                }
                            }
                            this.baskets[key] = list;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex, "MultiDataCache::BasketOrderSettings(set)");
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Changes made through it raise no BasketUpdated
        /// or BasketRemoved event.
        /// </summary>
        public Dictionary<string, List<OrderTypes.BasketOrder>> BasketLists
        {
            get
            {
                return this.baskets;
            }
        }

        /// <summary>
        /// Returns the stored list itself, or null when the name is unknown or the dictionary is
        /// null.
        /// </summary>
        public List<OrderTypes.BasketOrder> GetBasket(string nameList)
        {
            if (this.baskets != null && this.baskets.ContainsKey(nameList))
            {
                return this.baskets[nameList];
            }
            return null;
        }

        /// <summary>
        /// Builds a new sorted copy of the keys on each call, so callers may change it freely. For
        /// example, keys Zeta and Alpha give [Alpha, Zeta]. Returns null only when the dictionary
        /// is null.
        /// </summary>
        public List<string> BasketNames
        {
            get
            {
                if (this.baskets != null)
                {
                    List<string> list = new List<string>(this.baskets.Keys);
                    list.Sort();
                    return list;
                }
                return null;
            }
        }

        /// <summary>
        /// Adds or replaces a basket and raises BasketUpdated with its name. Nothing happens, and
        /// no event is raised, when the name is null or empty or the list is null. The dictionary
        /// keeps the caller's list instance as given.
        /// </summary>
        public void SetBasket(string nameList, List<OrderTypes.BasketOrder> listBasket)
        {
            if (this.baskets != null && !string.IsNullOrEmpty(nameList) && listBasket != null)
            {
                this.baskets[nameList] = listBasket;
                if (this.BasketUpdated != null)
                {
                    this.BasketUpdated(nameList);
                }
            }
        }

        /// <summary>
        /// Moves the list to newName and overwrites any basket already stored under that name. No
        /// event is raised, and nothing happens when oldName is absent.
        /// </summary>
        public void RenameBasket(string newName, string oldName)
        {
            if (this.baskets != null && this.baskets.ContainsKey(oldName))
            {
                this.baskets[newName] = this.baskets[oldName];
                this.baskets.Remove(oldName);
            }
        }

        /// <summary>
        /// BasketRemoved is raised whenever the dictionary exists, even if the name was not
        /// present, so listeners can get removals for names they never saw.
        /// </summary>
        public void DeleteBasket(string nameList)
        {
            if (this.baskets != null)
            {
                if (this.baskets.ContainsKey(nameList))
                {
                    this.baskets.Remove(nameList);
                }
                if (this.BasketRemoved != null)
                {
                    this.BasketRemoved(nameList);
                }
            }
        }

        /// <summary>
        /// Returns the instrument's own LastQuote, not a lookup in any quote cache; a null
        /// instrument gives null.
        /// </summary>
        public Quote1Message GetInstrumentLastQuote(IInstrument ins)
        {
            if (ins == null)
            {
                return null;
            }
            return ins.LastQuote;
        }

        /// <summary>
        /// Leaves name resolution to whoever handles InstrumentRequested and casts the result to
        /// TradeSession; with no handler it returns null. With several handlers, only the last
        /// handler's return value is used, as with any multicast delegate.
        /// </summary>
        public Connections.TradeSession RequestInstrument(string name)
        {
            if (this.InstrumentRequested == null)
            {
                return null;
            }
            return (Connections.TradeSession)this.InstrumentRequested(name);
        }

        /// <summary>
        /// Concatenates each data cache's SortedGroups in the dictionary's enumeration order. Each
        /// block stays sorted, but the combined list is not sorted again.
        /// </summary>
        public List<App.Alerts.GroupMessage> MessageList
        {
            get
            {
                List<App.Alerts.GroupMessage> list = new List<App.Alerts.GroupMessage>();
                foreach (DataCache2 current in this.dataCaches.Values)
                {
                    list.AddRange(current.OrderCache.SortedGroups);
                }
                return list;
            }
        }

        /// <summary>
        /// Finds the vendor through GetVendorOf and asks that vendor's quote cache. GetQuoteCache
        /// falls back to the active cache (or the offline one in offline mode) for an unknown
        /// vendor, so the default of 1 is only returned when that fallback is null too.
        /// </summary>
        public virtual int GetHistoryType(InstrumentDescription instrDescr)
        {
            QuoteCache quoteCache = this.GetQuoteCache(GetVendorOf(instrDescr));
            if (quoteCache != null)
            {
                return quoteCache.GetHistoryType(instrDescr);
            }
            return 1;
        }

        /// <summary>
        /// Uses a new NumberFormatter per call with the symbol's precision as its decimal count.
        /// With no active data cache, getPrecision returns 4.
        /// </summary>
        public virtual string formatPrice(InstrumentDescription symbol, double price)
        {
            NumberFormatter numberFormatter = new NumberFormatter();
            numberFormatter.SetDecimals(getPrecision(symbol));
            return numberFormatter.FormatNumber(price);
        }

        /// <summary>
        /// Formats the integer through FormatLong, with no precision lookup.
        /// </summary>
        public virtual string formatPrice(int price)
        {
            NumberFormatter numberFormatter = new NumberFormatter();
            return numberFormatter.FormatLong(price);
        }

        /// <summary>
        /// Rounds through the instrument found in PortfolioStore. When no instrument matches the
        /// description, the price is returned unchanged.
        /// </summary>
        public virtual double RoundPrice(InstrumentDescription instrDescr, double price)
        {
            IInstrument instrument = this.PortfolioStore.FindInstrument(instrDescr);
            if (instrument == null)
            {
                return price;
            }
            return (double)instrument.RoundPriceToNearestPointSize(price);
        }

        /// <summary>
        /// The precision always comes from the active data cache, whatever vendor the symbol
        /// belongs to; the fallback is 4 when no cache is active.
        /// </summary>
        public virtual int getPrecision(InstrumentDescription symbol)
        {
            if (this.DCache != null)
            {
                return this.DCache.GetPrecisionBySymbol(symbol);
            }
            return 4;
        }

        /// <summary>
        /// Quotes are requested only on the active data cache; without one, the call is dropped
        /// silently.
        /// </summary>
        public void SubscribeQuote(string tradableId, int quoteRouteId, int delay, bool? isSnapshot, bool? isAllowSubscribeL1, int service)
        {
            if (this.activeDataCache != null)
            {
                this.activeDataCache.SubscribeQuotes(tradableId, quoteRouteId, delay, isSnapshot, isAllowSubscribeL1, service);
            }
        }

        /// <summary>
        /// Reads a user property of the active data cache, or returns null when none is active.
        /// </summary>
        public object GetCacheProperty(string propName)
        {
            if (this.DCache != null)
            {
                return this.DCache.GetUserProperty(propName);
            }
            return null;
        }

        /// <summary>
        /// Concatenates the TextMessages of all data caches into an untyped ArrayList, in
        /// dictionary enumeration order.
        /// </summary>
        public ArrayList RawMessages
        {
            get
            {
                ArrayList array = new ArrayList();
                foreach (DataCache2 current in this.dataCaches.Values)
                {
                    array.AddRange(current.TextMessages);
                }
                return array;
            }
        }

        /// <summary>
        /// Uses the dictionary indexer directly, so an unknown vendor name throws
        /// KeyNotFoundException. Unlike GetDataCache, there is no fallback to the active or offline
        /// cache.
        /// </summary>
        public void SendVendorMessage(string vendorName, Hashtable message)
        {
            this.dataCaches[vendorName].ApplyHashtableSettings(message);
        }

        public bool IsReady
        {
            get { return this.isReady; }
        }

        /// <summary>
        /// Collects the accounts of the given pin from every data cache and sorts them with
        /// AccountComparer. An account reported by two caches appears twice.
        /// </summary>
        public List<Account> GetAccountsByPin(string userPin)
        {
            List<Account> list = new List<Account>();
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                list.AddRange(current.GetAccountsByPin(userPin));
            }
            list.Sort(new AccountComparer());
            return list;
        }

        /// <summary>
        /// Resolves the user through the global TradeApplication's trade manager. If that user is
        /// null, it looks up the user name of the first active connection instead. With no user it
        /// returns an empty dictionary. Results are keyed by AccountLogin, so when two caches
        /// report the same login, the one enumerated later wins.
        /// </summary>
        public Dictionary<string, Account> GetAccountsOfCurrentUser()
        {
            Dictionary<string, Account> dictionary = new Dictionary<string, Account>();
            User user = TradeApplication.Instance.TradeManager.CurrentUser;
            if (user == null && TradeApplication.Instance.Connections != null && TradeApplication.Instance.Connections.activeConnections != null && TradeApplication.Instance.Connections.activeConnections.Count > 0 && !string.IsNullOrEmpty(TradeApplication.Instance.Connections.activeConnections[0].UserName))
            {
                user = TradeApplication.Instance.TradeManager.AccountsStore.FindUserByLogin(TradeApplication.Instance.Connections.activeConnections[0].UserName);
            }
            if (user == null)
            {
                return dictionary;
            }
            string pin = user.Id;
            List<Account> list = new List<Account>();
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                list.AddRange(current.GetAccountsByPin(pin));
            }
            foreach (Account current2 in list)
            {
                dictionary[current2.AccountLogin] = current2;
            }
            return dictionary;
        }

        /// <summary>
        /// A null user is resolved the same way as in GetAccountsOfCurrentUser. The result is true
        /// as soon as one data cache holds accounts for that user's Id; with no user or no caches
        /// it is false.
        /// </summary>
        public bool IsUserConnected(User user)
        {
            if (user == null)
            {
                user = TradeApplication.Instance.TradeManager.CurrentUser;
                if (user == null && TradeApplication.Instance.Connections != null && TradeApplication.Instance.Connections.activeConnections != null && TradeApplication.Instance.Connections.activeConnections.Count > 0 && !string.IsNullOrEmpty(TradeApplication.Instance.Connections.activeConnections[0].UserName))
                {
                    user = TradeApplication.Instance.TradeManager.AccountsStore.FindUserByLogin(TradeApplication.Instance.Connections.activeConnections[0].UserName);
                }
            }
            if (user == null)
            {
                return false;
            }
            string userPin = user.Id;
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                if (current.HasPinAccounts(userPin))
                {
                    return true;
                }
            }
            return false;
        }

        public OrderTypes.StringSelection StrategyInfo
        {
            get { return this.strategyInfo; }
        }

        /// <summary>
        /// Rebuilds strategyInfo from the distinct asset names across all accounts, in order of
        /// first appearance. For example, accounts holding assets X and Y, and Y and Z, give [X, Y,
        /// Z]. Null accounts, balances and assets are skipped. OnAccountAdded and OnAccountRemoved
        /// call it after every change to an account list.
        /// </summary>
        public void RefreshAssets()
        {
            List<string> list = new List<string>();
            List<Account> list2 = this.accountCache.GetAccounts();
            for (int i = 0; i < list2.Count; i++)
            {
                Account account = list2[i];
                if (account != null)
                {
                    foreach (AssetBalance assetBalance in account.assetBalances.Values)
                    {
                        if (assetBalance != null && assetBalance.Asset != null)
                        {
                            string name = assetBalance.Asset.Name;
                            if (!list.Contains(name))
                            {
                                list.Add(name);
                            }
                        }
                    }
                }
            }
            this.strategyInfo.SetItems(list);
        }

        /// <summary>
        /// Resolution order: the explicitly set user, then the active data cache's login user, then
        /// a lookup by the active cache's login name, then the user of the first account returned
        /// by GetFilteredAccounts. Any exception gives null. Only the setter writes the field, so
        /// each getter call repeats the lookup.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                if (this.currentUser != null)
                {
                    return this.currentUser;
                }
                try
                {
                    User result = null;
                    // The null-conditional operator covers only activeDataCache; a null LoginInfo
                    // throws and is caught below, giving null.
                    if (this.activeDataCache?.LoginInfo.CurrentUser != null)
                    {
                        return this.activeDataCache?.LoginInfo.CurrentUser;
                    }
                    if (result == null && this.DCache != null)
                    {
                        result = this.accountCache.FindUserByLogin(this.DCache.LoginInfo.Login);
                    }
                    if (result == null)
                    {
                        List<Account> list = this.accountCache.GetFilteredAccounts(true, true, false);
                        if (list.Count > 0)
                        {
                            result = list[0].User;
                        }
                    }
                    return result;
                }
                catch
                {
                    return null;
                }
            }
            set { this.currentUser = value; }
        }

        /// <summary>
        /// When strategyInfo has a single item, activeVendor becomes that item. Otherwise it takes
        /// the active data cache's BaseCurrency, and it stays unchanged when no cache is active.
        /// Exceptions are logged, not thrown.
        /// </summary>
        internal void UpdateActiveVendor()
        {
            try
            {
                this.isSingleVendorMode = this.strategyInfo.IsSingle;
                if (this.isSingleVendorMode)
                {
                    this.activeVendor = this.strategyInfo.Items[0];
                }
                else if (this.activeDataCache != null)
                {
                    this.activeVendor = this.activeDataCache.BaseCurrency;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Gathers GetOptionOrders from every data cache into one list, in dictionary enumeration
        /// order.
        /// </summary>
        public List<OrderTypes.EconomicEventMessage> CollectTradeItems()
        {
            List<OrderTypes.EconomicEventMessage> list = new List<OrderTypes.EconomicEventMessage>();
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                list.AddRange(current.GetOptionOrders());
            }
            return list;
        }

        /// <summary>
        /// Flattens the values of each cache's TradeLogCache into one new list; the order within
        /// each cache follows that cache's dictionary.
        /// </summary>
        public List<OrderTypes.AccountOperationRecord> CollectAccountOperationInfos()
        {
            return this.dataCaches.Values.SelectMany((DataCache2 x) => x.TradeLogCache.Items.Values).ToList();
        }

        /// <summary>
        /// Returns a copy made under the list lock, so callers can iterate it while other threads
        /// add or remove strategies.
        /// </summary>
        public List<Indicators.CustomColumnFactory> StrategyList
        {
            get
            {
                object obj = this.strategies;
                lock (obj)
                {
                    List<Indicators.CustomColumnFactory> list = new List<Indicators.CustomColumnFactory>();
                    for (int i = 0; i < this.strategies.Count; i++)
                    {
                        list.Add(this.strategies[i]);
                    }
                    return list;
                }
            }
        }

        /// <summary>
        /// Called when an indicator module changes. Strategies whose module, found by name through
        /// the global trade manager's ModuleStore, has an OriginalFileName equal to fileName
        /// ignoring case are flagged NeedsReload. It iterates the StrategyList snapshot, so the
        /// list lock is not held during the lookups.
        /// </summary>
        private void OnIndicatorChanged(Charting.ModuleMode mode, string fileName, string moduleName)
        {
            foreach (Indicators.CustomColumnFactory current in this.StrategyList)
            {
                ProjectModel.ProjectEntry module = TradeApplication.Instance.TradeManager.ModuleStore.FindByKey(current.ModuleName, Runtime.Shared.ProjectType.Strategy);
                if (module != null && string.Compare(module.OriginalFileName, fileName, true) == 0)
                {
                    current.NeedsReload = true;
                }
            }
        }

        /// <summary>
        /// Applies one list operation to the strategies. A removal may first need the user's
        /// confirmation, StrategyChanged is raised next, and the list is changed last, under the
        /// list lock.
        /// </summary>
        public void ChangeStrategy(Indicators.CustomColumnFactory strat, Charting.ItemAction action, Charting.ChangeType changesType)
        {
            // Remove shows a Yes/No dialog unless skipRemoveConfirm is set. Any answer other than
            // Yes returns before the event is raised and before the list changes.
            if (action == Charting.ItemAction.Remove && !this.skipRemoveConfirm)
            {
                string str = Charting.Localization2.Translate("screen.strategy.removeStrategy");
                string str2 = Charting.Localization2.Translate("screen.strategy.confirmation");
                if (Dialogs.MessageBoxes.ShowMessage(str + " " + strat.Name + "?", str2, Dialogs.PromptButtons.YesNo, Dialogs.PromptIcon.Question, true, null, null, true) != Dialogs.PromptResult.Yes)
                {
                    return;
                }
            }
            // StrategyChanged is raised before the list changes and for every action that gets
            // this far, including an Add of a strategy that is already listed.
            if (this.StrategyChanged != null)
            {
                this.StrategyChanged(this, action, strat, changesType);
            }
            object obj = this.strategies;
            lock (obj)
            {
                switch (action)
                {
                    // Add is idempotent: a strategy already in the list is neither added again nor
                    // logged as Started.
                    case Charting.ItemAction.Add:
                        if (!this.strategies.Contains(strat))
                        {
                            this.strategies.Add(strat);
                            strat.LogEvent(Indicators.ScriptPriority.Started);
                        }
                        break;
                    // RemoveAll disposes each strategy before removing it, starting from the
                    // front, until the list is empty. The strat argument is not used here, which
                    // is why LoadStrategies can pass null.
                    case Charting.ItemAction.RemoveAll:
                        while (this.strategies.Count > 0)
                        {
                            this.strategies[0].Dispose();
                            this.strategies.RemoveAt(0);
                        }
                        break;
                    // Remove logs Stopped and disposes the strategy only when it was in the list.
                    case Charting.ItemAction.Remove:
                        if (this.strategies.Contains(strat))
                        {
                            this.strategies.Remove(strat);
                            strat.LogEvent(Indicators.ScriptPriority.Stopped);
                            strat.Dispose();
                        }
                        break;
                    // Update only restamps StatusStart with the server UTC time; the list is
                    // unchanged.
                    case Charting.ItemAction.Update:
                        strat.StatusStart = Utils.ServerUtcTime;
                        break;
                    // Clear empties the list without disposing the strategies or logging them,
                    // unlike RemoveAll.
                    case Charting.ItemAction.Clear:
                        this.strategies.Clear();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the strategies file only when some data cache allows FUNCTION_BUILDER. It starts
        /// from the Scripts template and appends the global script values as JSON in a
        /// GlobalDataStorage element, the global parameters as a DynProperty named Magic, and one
        /// Strategy element per strategy with its Name and SaveToXml output. All errors are logged
        /// and nothing is thrown.
        /// </summary>
        public void SaveStrategies()
        {
            try
            {
                if (!this.IsFunctionAllowed("FUNCTION_BUILDER", null))
                {
                    return;
                }
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(Charting.SettingsXmlStore.GetTemplate(Charting.SettingsTemplate.Scripts));
                XmlNode xmlNode = xmlDocument.GetElementsByTagName("settings")[0];
                XmlElement xmlElement = xmlDocument.CreateElement("GlobalDataStorage");
                xmlElement.SetAttribute("Data", Charting.JsonFallbackParser.Serialize(ScriptEngine.ScriptContext.GlobalValues));
                xmlNode.AppendChild(xmlElement);
                Hashtable hashtable = new Hashtable();
                try
                {
                    foreach (KeyValuePair<string, string> keyValuePair in Indicators.CustomColumnFactory.GlobalParameters)
                    {
                        hashtable[keyValuePair.Key] = new Charting.DynProperty(keyValuePair.Key, keyValuePair.Value, 0, "property.hidden");
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
                finally
                {
                    // The Magic property is built in finally, so it is appended even when reading
                    // GlobalParameters throws. In that case it holds the entries copied before the
                    // exception.
                    Charting.DynProperty property = new Charting.DynProperty("Magic", hashtable, 52, "property.hidden");
                    xmlNode.AppendChild(xmlDocument.ImportNode(property.ToXmlNode(), true));
                }
                for (int i = 0; i < this.strategies.Count; i++)
                {
                    Indicators.CustomColumnFactory strategy = this.strategies[i];
                    XmlElement xmlElement2 = xmlDocument.CreateElement("Strategy");
                    xmlElement2.SetAttribute("Name", strategy.Name);
                    xmlElement2.AppendChild(xmlDocument.ImportNode(strategy.SaveToXml(), true));
                    xmlNode.AppendChild(xmlElement2);
                }
                // Overwrites the file at ScriptsFilePath; LoadStrategies reads the same path.
                xmlDocument.Save(Charting.AppConfig.ScriptsFilePath);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "SaveScripts");
            }
        }

        /// <summary>
        /// Without FUNCTION_BUILDER, every strategy is removed and disposed. With it, the first
        /// call in the process removes all strategies and rebuilds them from the strategies file,
        /// and later calls only reload the ones in memory. A missing file leaves the list empty. A
        /// failing Strategy entry is logged and skipped, while other failures are logged under
        /// LoadScripts::Global.
        /// </summary>
        public void LoadStrategies()
        {
            try
            {
                if (!this.IsFunctionAllowed("FUNCTION_BUILDER", null))
                {
                    this.ChangeStrategy(null, Charting.ItemAction.RemoveAll, Charting.ChangeType.All);
                }
                else
                {
                    if (strategiesLoaded)
                    {
                        this.ReloadStrategies();
                    }
                    else
                    {
                        // The static flag is set before the file is read, so a failing or missing
                        // file still counts as loaded, and the next call goes to ReloadStrategies.
                        strategiesLoaded = true;
                        this.ChangeStrategy(null, Charting.ItemAction.RemoveAll, Charting.ChangeType.All);
                        if (!System.IO.File.Exists(Charting.AppConfig.ScriptsFilePath))
                        {
                            return;
                        }
                        XmlDocument xmlDocument = new XmlDocument();
                        // Turning off the resolver keeps XmlDocument from fetching external DTDs
                        // or entities named in the file.
                        xmlDocument.XmlResolver = null;
                        xmlDocument.Load(Charting.AppConfig.ScriptsFilePath);
                        XmlNode xmlNode = xmlDocument.GetElementsByTagName("settings")[0];
                        // Each child of settings is dispatched by kind: Strategy elements, the
                        // GlobalDataStorage element written by SaveStrategies, or a node whose
                        // name attribute is Magic. Other nodes are ignored.
                        for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
                        {
                            XmlNode xmlNode2 = xmlNode.ChildNodes[i];
                            if (xmlNode2.Name == "Strategy")
                            {
                                try
                                {
                                    // The strategy is rebuilt from the first child of its Strategy
                                    // element and named after the element's Name attribute. The
                                    // try around each entry keeps one broken strategy from
                                    // stopping the rest.
                                    Indicators.CustomColumnFactory strategy = Indicators.CustomColumnFactory.RestoreStrategy(TradeApplication.Instance, xmlNode2.ChildNodes[0], xmlNode2.Attributes["Name"].Value);
                                    if (strategy != null)
                                    {
                                        int historyType = 0;
                                        // A restored strategy takes its history type from its
                                        // saved TimeFrameInfo; when it has none, AttachStrategy is
                                        // given 1.
                                        if (strategy.TimeFrameInfo != null)
                                        {
                                            this.AttachStrategy(strategy, strategy.InstrumentDescription, strategy.Period, strategy.TimeFrameInfo.HistoryType);
                                        }
                                        else
                                        {
                                            this.AttachStrategy(strategy, strategy.InstrumentDescription, strategy.Period, 1);
                                        }
                                        strategy.LoadState = historyType;
                                        this.ChangeStrategy(strategy, Charting.ItemAction.Update, Charting.ChangeType.All);
                                        if (strategy.State != Indicators.ChartSide.Running && strategy.LoadState == 2)
                                        {
                                            strategy.Init(true);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Utils.LogException(ex, "LoadScripts");
                                }
                            }
                            else
                            {
                                if (xmlNode2.Name == "GlobalDataStorage")
                                {
                                    // The JSON saved by SaveStrategies is turned back into the
                                    // global value list; a null result leaves the current values
                                    // in place.
                                    object obj = Charting.JsonFallbackParser.Deserialize(xmlNode2.Attributes["Data"].Value);
                                    if (obj != null)
                                    {
                                        ScriptEngine.ScriptContext.GlobalValues = (List<Runtime.ScriptSystem.GlobalValue>)obj;
                                    }
                                }
                                else
                                {
                                    if (xmlNode2.Attributes["name"] != null && xmlNode2.Attributes["name"].Value == "Magic")
                                    {
                                        // Rebuilds the Magic DynProperty and copies each entry
                                        // back into GlobalParameters by name. Errors here are
                                        // swallowed, so entries copied before a failure stay.
                                        Charting.DynProperty property = new Charting.DynProperty(xmlNode2);
                                        Hashtable hashtable = property.Value as Hashtable;
                                        if (hashtable != null)
                                        {
                                            try
                                            {
                                                foreach (Charting.DynProperty property2 in hashtable.Values)
                                                {
                                                    Indicators.CustomColumnFactory.GlobalParameters[property2.Name] = (string)property2.Value;
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "LoadScripts::Global");
            }
        }

        /// <summary>
        /// Iterates a copy, so changes to the list during the reload do not disturb the loop. Each
        /// strategy is reinitialized, taken out of its quote cache and added again (to the offline
        /// cache in offline mode), its properties are applied again through callBack, and it is
        /// marked updated.
        /// </summary>
        public void ReloadStrategies()
        {
            foreach (Indicators.CustomColumnFactory current in new List<Indicators.CustomColumnFactory>(this.strategies))
            {
                bool flag = false;
                // A strategy set to start (LoadState 2) and not paused is remembered in flag and
                // set to 0 while it reloads. It is then put back to 2 and started with Init(true)
                // at the end; a failure there is logged.
                if (current.LoadState == 2)
                {
                    current.LoadState = 0;
                    flag = !current.IsPaused;
                }
                current.Reinitialize();
                // Reads CurrentBar and drops the value, so only the getter's own effect remains.
                _ = current.CurrentBar;
                this.RemoveIndicator(current, false);
                this.AddIndicator(current, this.IsOfflineMode, false);
                current.callBack(current.Properties);
                this.ChangeStrategy(current, Charting.ItemAction.Update, Charting.ChangeType.All);
                try
                {
                    if (flag)
                    {
                        current.LoadState = 2;
                        current.Init(true);
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Public trigger for ParametersChanged; nothing in the shown code calls it.
        /// </summary>
        public void RaiseParametersChanged(Events2.ParametersData parameters)
        {
            if (this.ParametersChanged != null)
            {
                this.ParametersChanged(parameters);
            }
        }

        /// <summary>
        /// Despite its name, this raises MessageReceived, not ReportReceived; OnReportReceived
        /// raises that one.
        /// </summary>
        public void RaiseReportMessage(App.Messages2.DetailMessage parameters)
        {
            if (this.MessageReceived != null)
            {
                this.MessageReceived(parameters);
            }
        }

        /// <summary>
        /// Passes the error text to ErrorReceived subscribers.
        /// </summary>
        public void RaiseError(string errorText)
        {
            if (this.ErrorReceived != null)
            {
                this.ErrorReceived(errorText);
            }
        }

        /// <summary>
        /// WireDataCache hooks this to each data cache's CustomMessageReceived, and the cache is
        /// passed on as sender.
        /// </summary>
        public void RaiseHighLow(DataCache2 sender, App.Alerts.HighLowDataMessage highLowMessage)
        {
            if (this.HighLowReceived != null)
            {
                this.HighLowReceived(sender, highLowMessage);
            }
        }

        /// <summary>
        /// WireDataCache hooks this to each data cache's ServiceMessageReceived, and it is
        /// re-raised as TopListReceived.
        /// </summary>
        public void RaiseTopList(DataCache2 sender, App.Alerts.TopListMessage topListMessage)
        {
            if (this.TopListReceived != null)
            {
                this.TopListReceived(sender, topListMessage);
            }
        }

        /// <summary>
        /// Hooked to each cache's TradeLogCache.ItemChanged; it feeds the internal
        /// AccountOperationInfo event, which is visible only inside this assembly.
        /// </summary>
        public void RaiseAccountOperationInfo(DataCache2 sender, OrderTypes.AccountOperationRecord accOperInfo)
        {
            if (this.AccountOperationInfo != null)
            {
                this.AccountOperationInfo(sender, accOperInfo);
            }
        }

        /// <summary>
        /// Hooked to each cache's PositionCache.PlanUpdated.
        /// </summary>
        public void RaiseCommissionPlanChanged(CommissionPlan commissionPlan)
        {
            if (this.CommissionPlanChanged != null)
            {
                this.CommissionPlanChanged(commissionPlan);
            }
        }

        /// <summary>
        /// Hooked to each cache's AccountOperation event.
        /// </summary>
        public void RaiseAccountOperation(DataCache2 sender, AccountOperationMessage accOperMessage)
        {
            if (this.AccountOperationReceived != null)
            {
                this.AccountOperationReceived(sender, accOperMessage);
            }
        }

        /// <summary>
        /// Hooked to each cache's StaticDataChanged. It reports this manager as sender instead of
        /// the cache and passes null event arguments.
        /// </summary>
        public void OnDataReset(object sender, EventArgs e)
        {
            if (this.DataReset != null)
            {
                this.DataReset(this, null);
            }
        }

        /// <summary>
        /// Hooked to each cache's FundamentalReceived.
        /// </summary>
        public void RaiseFundamentals(DataCache2 sender, OrderTypes.MarketMessageBase fundamentInfo)
        {
            if (this.FundamentalsReceived != null)
            {
                this.FundamentalsReceived(sender, fundamentInfo);
            }
        }

        /// <summary>
        /// Adds a line to the trade event log (the Event Log panel), stamped with the server time.
        /// </summary>
        public void LogMessage(string text)
        {
            // Null or empty text is ignored, so no blank log entries are made.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            this.reportLog.AddEntry(new OrderTypes.LogEntry(Utils.ServerUtcTime, string.Empty, text, OrderTypes.QuoteField2.Information));
        }

        /// <summary>
        /// Hooked to each cache's ChatGroupMessage. It writes the message to the event log before
        /// raising ReportReceived, so handlers see the entry already logged.
        /// </summary>
        public void OnReportReceived(DataCache2 sender, App.Messages2.DetailMessage reportMessage)
        {
            this.reportLog.AddEntry(OrderTypes.EventLogger.CreateFromMessage(reportMessage));
            if (this.ReportReceived != null)
            {
                this.ReportReceived(sender, reportMessage);
            }
        }

        /// <summary>
        /// Tells the listeners that a connection's account list changed (an account came or went).
        /// </summary>
        public void vkg()
        {
            // Uses only the active data cache and does nothing when none is active.
            DataCache2 cache = this.DCache;
            if (cache != null)
            {
                this.OnAccountsUpdated(cache, cache.AccountCache.GetAccounts().ToArray());
            }
        }

        /// <summary>
        /// Also hooked directly to each cache's AccountsUpdated, so pushes from the caches and
        /// calls to vkg reach subscribers the same way.
        /// </summary>
        private void OnAccountsUpdated(DataCache2 sender, object[] accounts)
        {
            if (this.AccountsUpdated != null)
            {
                this.AccountsUpdated(sender, accounts);
            }
        }

        /// <summary>
        /// Hooked to each cache's tradeSessionManager.NewsReceived.
        /// </summary>
        private void OnNewsReceived(OrderTypes.NewsItem news)
        {
            if (this.NewsReceived != null)
            {
                this.NewsReceived(news);
            }
        }

        /// <summary>
        /// Readiness is not tracked per cache: the first cache to finish its block transfer marks
        /// the manager ready. isReady is set before Connected is raised, so handlers already see
        /// IsReady as true.
        /// </summary>
        private void OnBlockTransferFinished(object sender, EventArgs e)
        {
            this.isReady = true;
            if (this.Connected != null)
            {
                this.Connected(sender, e);
            }
        }

        /// <summary>
        /// Hooked to each cache's NewMessageReceived and re-raised as ProfileUpdated.
        /// </summary>
        private void OnNewMessage(object sender, MessageHolder e)
        {
            if (this.ProfileUpdated != null)
            {
                this.ProfileUpdated(sender, e);
            }
        }

        /// <summary>
        /// Hooked to each cache's TradingUnlocked and re-raised as StatusChanged.
        /// </summary>
        private void OnStatusChanged(object sender, StatusEventArgs e)
        {
            if (this.StatusChanged != null)
            {
                this.StatusChanged(sender, e);
            }
        }

        /// <summary>
        /// Hooked to each cache's SyncCallback and re-raised as ConfigChanged.
        /// </summary>
        private void OnSyncCallback()
        {
            if (this.ConfigChanged != null)
            {
                this.ConfigChanged();
            }
        }

        /// <summary>
        /// Hooked to each data cache's quoteCache.SignalCountChanged.
        /// </summary>
        private void OnCountChanged(object sender, int count)
        {
            if (this.CountChanged != null)
            {
                this.CountChanged(sender, count);
            }
        }

        /// <summary>
        /// Hooked to each cache's EventCache.UnreadCountChanged.
        /// </summary>
        private void OnCountNotified(int count)
        {
            if (this.CountNotified != null)
            {
                this.CountNotified(count);
            }
        }

        /// <summary>
        /// Hooked to each cache's EventCache.MessageInfoReceived.
        /// </summary>
        private void OnMessageInfo(OrderTypes.IpoEntry messageInfo)
        {
            if (this.MessageInfoReceived != null)
            {
                this.MessageInfoReceived(messageInfo);
            }
        }

        /// <summary>
        /// Hooked to each cache's EventCache.MessageMarkedRead.
        /// </summary>
        private void OnMessageId(string messageID)
        {
            if (this.MessageIdReceived != null)
            {
                this.MessageIdReceived(messageID);
            }
        }

        /// <summary>
        /// Passes the given data cache as sender, so handlers can tell which source changed.
        /// </summary>
        internal void RaiseSourceChanged(DataCache2 dc)
        {
            if (this.SourceChanged != null)
            {
                this.SourceChanged(dc, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hooked to each cache's TextMessageReceived.
        /// </summary>
        private void OnTextMessage(DataCache2 sender, com.TalnoNor.Trading.xmlmessage.TextMessage textMessage)
        {
            if (this.TextMessageReceived != null)
            {
                this.TextMessageReceived(sender, textMessage);
            }
        }

        /// <summary>
        /// The removed account is not used; the whole asset list is rebuilt from every account.
        /// </summary>
        private void OnAccountRemoved(DataCache2 sender, Account acc)
        {
            this.RefreshAssets();
        }

        /// <summary>
        /// As with removal, any added account triggers a full rebuild of the asset list.
        /// </summary>
        private void OnAccountAdded(DataCache2 sender, Account acc)
        {
            this.RefreshAssets();
        }

        /// <summary>
        /// Order per call: each data cache's Syncronizer, then flushing the instrument store's
        /// pending instruments, then Level1Calculator.Tick. Every exception is swallowed, so one
        /// failing step skips the steps after it for that call only.
        /// </summary>
        public void SyncAllCaches()
        {
            try
            {
                foreach (DataCache2 current in this.dataCaches.Values)
                {
                    current.Syncronizer();
                }
                this.instrumentStore.FlushPendingInstruments();
                Level1Calculator.Tick();
            }
            catch
            {
            }
        }

        /// <summary>
        /// True for zero caches as well as one.
        /// </summary>
        public bool HasSingleVendor
        {
            get { return this.dataCaches.Count <= 1; }
        }

        /// <summary>
        /// Returns a new list on each call, so callers can iterate it while vendors are added or
        /// removed.
        /// </summary>
        public List<DataCache2> DataCaches
        {
            get { return new List<DataCache2>(this.dataCaches.Values); }
        }

        /// <summary>
        /// Route id -1000 selects the offline quote cache; every other id gives the active quote
        /// cache, whatever route it names, and that cache may be null.
        /// </summary>
        public QuoteCache GetCacheByRoute(int routeId)
        {
            if (routeId == -1000)
            {
                return this.offlineCache;
            }
            return this.activeQuoteCache;
        }

        /// <summary>
        /// In offline mode, always returns the offline data cache. Otherwise it returns the named
        /// cache, or the active one when the name is null or unknown, which may itself be null.
        /// </summary>
        public DataCache2 GetDataCache(string vendorName)
        {
            if (!this.IsOfflineMode)
            {
                if (vendorName != null && this.dataCaches.ContainsKey(vendorName))
                {
                    return this.dataCaches[vendorName];
                }
                return this.DCache;
            }
            return this.offlineDataCache;
        }

        /// <summary>
        /// Static; it looks the instrument up through the global TradeApplication's trade manager,
        /// not through this instance. It returns an empty string for a null description or an
        /// unknown instrument, and otherwise the RouteName of the instrument's data cache.
        /// </summary>
        public static string GetVendorOf(InstrumentDescription instrDescr)
        {
            if (instrDescr == null)
            {
                return string.Empty;
            }
            IInstrument instrument = TradeApplication.Instance.TradeManager.PortfolioStore.FindInstrument(instrDescr.TradableId, instrDescr.RouteId);
            if (instrument == null)
            {
                return "";
            }
            return instrument.DataCache.RouteName;
        }

        /// <summary>
        /// Same rule as GetDataCache: the offline cache in offline mode, otherwise the named cache
        /// or the active one as fallback.
        /// </summary>
        public QuoteCache GetQuoteCache(string vendorName)
        {
            if (!this.IsOfflineMode)
            {
                if (vendorName != null && this.quoteCaches.ContainsKey(vendorName))
                {
                    return this.quoteCaches[vendorName];
                }
                return this.ActiveCache;
            }
            return this.offlineCache;
        }

        /// <summary>
        /// The live dictionary; changes made through it bypass the data cache dictionary that
        /// shares its keys.
        /// </summary>
        public Dictionary<string, QuoteCache> QuoteCaches
        {
            get { return this.quoteCaches; }
        }

        /// <summary>
        /// A function counts as allowed when any data cache's rules allow it; with no caches the
        /// answer is false. The other permission checks below follow the same OR rule.
        /// </summary>
        public bool IsFunctionAllowed(string name, Account account)
        {
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                if (current.Rules.IsAllowed(name, account))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same any-cache rule without an account argument.
        /// </summary>
        public bool IsFunctionAllowed(string name)
        {
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                if (current.Rules.IsAllowed(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any cache's rules allow the name for that cache's own user.
        /// </summary>
        public bool IsAllowedForCurrentUser(string name)
        {
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                if (current.Rules.isAllowedForMyUser(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any cache's rules allow the name for the given user.
        /// </summary>
        public bool IsAllowedForUser(string name, User u)
        {
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                if (current.Rules.isAllowedForUser(name, u))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any cache's rules enable the feature flag.
        /// </summary>
        public bool HasFeatureFlag(string ruleName)
        {
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                if (current.Rules.IsAllowedFeautreFlag(ruleName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the current user has exactly one account and the rules of that user's own data
        /// cache do not grant FUNCTION_DEALER_ADMIN. It reads CurrentUser twice, and each read
        /// repeats the lookup.
        /// </summary>
        public bool IsSingleAccountUser
        {
            get
            {
                return this.CurrentUser.Accounts.Count == 1 && !this.CurrentUser.DataCache.Rules.isAllowedForMyUser("FUNCTION_DEALER_ADMIN");
            }
        }

        /// <summary>
        /// Returns the first non-null value, checking caches in the dictionary's enumeration order,
        /// or null when no cache defines the rule.
        /// </summary>
        public string GetRuleValue(string name, Account specTable)
        {
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                string value = current.Rules.GetRuleValue(name, specTable);
                if (value != null)
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// The fallback is -1 when no cache defines the rule, while GetRuleDoubleForAccount falls
        /// back to 0. Callers cannot treat the two fallbacks alike.
        /// </summary>
        public double GetRuleDouble(string name)
        {
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                double? value = current.Rules.getRuleDoubleValue(name);
                if (value.HasValue)
                {
                    return value.Value;
                }
            }
            return -1d;
        }

        /// <summary>
        /// First cache that has a value for this account wins; otherwise the result is 0.
        /// </summary>
        public double GetRuleDoubleForAccount(string name, Account specTable)
        {
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                double? value = current.Rules.getRuleDoubleValue(name, specTable);
                if (value.HasValue)
                {
                    return value.Value;
                }
            }
            return 0d;
        }

        public ConnectionManager UserSettings
        {
            get { return this.connectionManager; }
            private set { this.connectionManager = value; }
        }

        public QuoteCache ActiveCache
        {
            get { return this.activeQuoteCache; }
        }

        /// <summary>
        /// Virtual, so subclasses can change which cache the members reading DCache use (precision,
        /// user lookup, offline switch).
        /// </summary>
        public virtual DataCache2 DCache
        {
            get { return this.activeDataCache; }
        }

        /// <summary>
        /// Makes the vendor caches match the given connection list. It finds names that disappeared
        /// and names that are new, rebuilds or creates caches for connections not in Disconnected
        /// state, drops caches of vanished names, raises VendorsRemoved and VendorsAdded, and makes
        /// the first connection active. The instrument-type settings are captured first and applied
        /// again last, because AddVendor resets caches. Current user and readiness are reset at the
        /// end.
        /// </summary>
        public void ApplyActiveConnections(List<Connections.VendorConnection> activeConnList)
        {
            // History subscriptions are cleared first, before any cache they might refer to is
            // reset or dropped.
            this.historyController.ClearSubscriptions();
            // Captures the current instrument-type values as properties before any cache is reset.
            // ApplyInstrumentTypeSettings then writes them back by key, with each setting's
            // current value as the fallback.
            ArrayList arrayList = this.BuildSettingsList();
            List<string> list = new List<string>();
            foreach (string item in this.quoteCaches.Keys)
            {
                list.Add(item);
            }
            List<string> list2 = new List<string>();
            // Diff example: existing keys {A, B} and connections [B, C]. B is found and leaves the
            // stale list, C is new and goes to list2, and A is left over, so A is removed and
            // VendorsRemoved gets [A] while VendorsAdded gets [C].
            for (int i = 0; i < activeConnList.Count; i++)
            {
                bool found = false;
                string key = activeConnList[i].Name;
                foreach (string text in list)
                {
                    if (text == key)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    list.Remove(key);
                }
                else
                {
                    list2.Add(key);
                }
                // A listed connection in Disconnected state is neither rebuilt nor dropped: its
                // name still leaves the stale list, so any existing caches for it stay as they
                // are.
                if (activeConnList[i].State != Connections.ConnectionState.Disconnected)
                {
                    this.AddVendor(key);
                }
            }
            // Each vanished vendor's data cache is cleared before both dictionaries drop it. The
            // active fields are nulled if they pointed at it, so nothing keeps using a dropped
            // cache.
            foreach (string key2 in list)
            {
                QuoteCache quoteCache = this.quoteCaches.ContainsKey(key2) ? this.quoteCaches[key2] : null;
                this.quoteCaches.Remove(key2);
                DataCache2 dataCache = this.dataCaches.ContainsKey(key2) ? this.dataCaches[key2] : null;
                if (dataCache != null)
                {
                    dataCache.clear(true);
                }
                this.dataCaches.Remove(key2);
                if (quoteCache == this.activeQuoteCache)
                {
                    this.activeQuoteCache = null;
                }
                if (dataCache == this.activeDataCache)
                {
                    this.activeDataCache = null;
                }
            }
            if (this.VendorsRemoved != null && list.Count > 0)
            {
                this.VendorsRemoved(this, list.ToArray());
            }
            if (this.VendorsAdded != null && list2.Count > 0)
            {
                this.VendorsAdded(this, list2.ToArray());
            }
            // The first connection becomes active through GetQuoteCache and GetDataCache. For a
            // name with no cache, for example a new connection in Disconnected state, they fall
            // back to the current active pair, which may be null; in offline mode they return the
            // offline pair.
            if (activeConnList.Count > 0)
            {
                this.activeQuoteCache = this.GetQuoteCache(activeConnList[0].Name);
                this.activeDataCache = this.GetDataCache(activeConnList[0].Name);
            }
            else
            {
                this.activeQuoteCache = null;
                this.activeDataCache = null;
            }
            // Failures while reloading news are ignored, so they never stop the reconfiguration.
            try
            {
                this.newsStorage.Reload();
            }
            catch
            {
            }
            this.currentUser = null;
            this.ApplyInstrumentTypeSettings(arrayList);
            // isReady stays false until a cache raises BlockTransferFinished again.
            this.isReady = false;
        }

        /// <summary>
        /// Applies login parameters only when both the cache and the table exist. VendorDataUpdated
        /// is raised either way, with the resolved cache as sender, which can be null.
        /// </summary>
        public void UpdateVendorData(string name, Hashtable pTable)
        {
            DataCache2 dataCache = this.GetDataCache(name);
            if (dataCache != null && pTable != null)
            {
                dataCache.ApplyLoginParams(pTable);
            }
            if (this.VendorDataUpdated != null)
            {
                this.VendorDataUpdated(dataCache, null);
            }
        }

        /// <summary>
        /// Connects one cache pair to the manager. All five aggregating stores subscribe to the
        /// data cache, then this class's handlers attach to the quote cache's and data cache's
        /// events. Every call adds another set of subscriptions, so wiring the same pair twice
        /// makes each handler run twice. AddVendor calls it once per new vendor, and the
        /// IsOfflineMode setter calls it on each switch to offline.
        /// </summary>
        internal void WireDataCache(QuoteCache quoteCache, DataCache2 dataCache)
        {
            this.accountCache.SubscribeToCache(dataCache);
            this.priceFeedSource.SubscribeToCache(dataCache);
            this.orderCache.AttachTo(dataCache);
            this.instrumentStore.SubscribeDataCache(dataCache);
            this.portfolioRelay.Subscribe(dataCache);
            quoteCache.DataProvider = this;
            // Only the offline quote cache gets its vendorCatalog set here; AddVendor creates
            // other quote caches without one.
            if (quoteCache == this.OfflineCache)
            {
                quoteCache.vendorCatalog = this.OfflineDataCache;
            }
            quoteCache.SubscribeRequested += new SubscribeVendorHandler(this.OnSubscribeRequested);
            quoteCache.UnsubscribeRequested += new SubscribeVendorHandler(this.OnUnsubscribeRequested);
            quoteCache.DataReloaded += new Charting3.HistoryLoadingHandler(this.OnDataReloaded);
            dataCache.TradeConnection = this;
            dataCache.AccountCache.AccountRemoved += new Accounts2.AccountEventHandler(this.OnAccountRemoved);
            dataCache.AccountCache.AccountAdded += new Accounts2.AccountEventHandler(this.OnAccountAdded);
            dataCache.TextMessageReceived += new TextMessageEventHandler(this.OnTextMessage);
            dataCache.PinChanged += new Action(this.OnPinChanged);
            dataCache.BlockTransferFinished += new EventHandler(this.OnBlockTransferFinished);
            dataCache.NewMessageReceived += new EventHandler<MessageHolder>(this.OnNewMessage);
            dataCache.TradingUnlocked += new EventHandler<StatusEventArgs>(this.OnStatusChanged);
            dataCache.tradeSessionManager.NewsReceived += new Action<OrderTypes.NewsItem>(this.OnNewsReceived);
            dataCache.AccountsUpdated += new AccountsEventHandler(this.OnAccountsUpdated);
            // The order book attaches at this point in the sequence, after the account and message
            // handlers.
            this.orderBook.AttachTo(dataCache);
            dataCache.ChatGroupMessage += new ReportMessageEventHandler(this.OnReportReceived);
            dataCache.AssetChanged += new AssetEventHandler(this.OnAssetChanged);
            dataCache.FundamentalReceived += new FundamentalInfoEventHandler(this.RaiseFundamentals);
            dataCache.StaticDataChanged += new EventHandler(this.OnDataReset);
            dataCache.CustomMessageReceived += new HighLowMessageEventHandler(this.RaiseHighLow);
            dataCache.ServiceMessageReceived += new TopListMessageEventHandler(this.RaiseTopList);
            dataCache.TradeLogCache.ItemChanged += new OrderTypes.AccountOperationHandler(this.RaiseAccountOperationInfo);
            dataCache.AccountOperation += new AccountOperationEventHandler(this.RaiseAccountOperation);
            dataCache.PositionCache.PlanUpdated += new Action<CommissionPlan>(this.RaiseCommissionPlanChanged);
            dataCache.SyncCallback += new Charting.SettingsChangedHandler(this.OnSyncCallback);
            dataCache.CommonCache.Changed += new Action(this.OnCommonCacheLoaded);
            dataCache.quoteCache.SignalCountChanged += new EventHandler<int>(this.OnCountChanged);
            dataCache.EventCache.UnreadCountChanged += new Action<int>(this.OnCountNotified);
            dataCache.EventCache.MessageInfoReceived += new Action<OrderTypes.IpoEntry>(this.OnMessageInfo);
            dataCache.EventCache.MessageMarkedRead += new Action<string>(this.OnMessageId);
        }

        /// <summary>
        /// Hooked to each cache's PinChanged and re-raised as CacheRefreshed.
        /// </summary>
        private void OnPinChanged()
        {
            if (this.CacheRefreshed != null)
            {
                this.CacheRefreshed();
            }
        }

        public Charting3.ChartDataManager HistoryController
        {
            get { return this.historyController; }
        }

        /// <summary>
        /// For a known vendor, it keeps the existing wiring: it clears the data cache with
        /// clear(true), resets the quote cache and empties the shared event log. For a new vendor,
        /// it creates a quote cache named after the vendor and a data cache around it with the same
        /// RouteName, clears that data cache, stores both under the vendor name and wires them. The
        /// known check looks only at quoteCaches and then indexes dataCaches, relying on both
        /// holding the same keys.
        /// </summary>
        public void AddVendor(string vendorName)
        {
            if (this.quoteCaches.ContainsKey(vendorName))
            {
                this.dataCaches[vendorName].clear(true);
                this.quoteCaches[vendorName].ResetCaches(false);
                this.reportLog.Clear();
                return;
            }
            QuoteCache quoteCache = new QuoteCache();
            quoteCache.VendorName = vendorName;
            this.quoteCaches[vendorName] = quoteCache;
            DataCache2 dataCache = new DataCache2(quoteCache);
            dataCache.RouteName = vendorName;
            dataCache.clear(true);
            this.dataCaches[vendorName] = dataCache;
            this.WireDataCache(quoteCache, dataCache);
        }

        /// <summary>
        /// Disposes every vendor quote cache and empties both dictionaries; the data caches are
        /// dropped without being disposed. The offline pair and the active fields are not touched.
        /// The event log is flushed before it is cleared.
        /// </summary>
        public void DisposeVendors()
        {
            foreach (QuoteCache current in this.quoteCaches.Values)
            {
                current.Dispose();
            }
            this.quoteCaches.Clear();
            this.dataCaches.Clear();
            this.reportLog.Flush();
            this.reportLog.Clear();
            this.newsStorage.Dispose();
        }

        /// <summary>
        /// Clears each vendor data cache with clear(false) and marks the manager not ready; no
        /// cache is dropped.
        /// </summary>
        public void ResetConnectionState()
        {
            this.isReady = false;
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                current.clear(false);
            }
        }

        /// <summary>
        /// data is passed by ref, so a HistoryRequested handler can replace the list the quote
        /// cache goes on to use.
        /// </summary>
        private void OnDataReloaded(App.Alerts.QuoteController quoteController, ref List<Charting3.BaseInterval> data, Charting3.HistoryRequest historyParams)
        {
            if (this.HistoryRequested != null)
            {
                this.HistoryRequested(quoteController, ref data, historyParams);
            }
        }

        /// <summary>
        /// An unsubscribe request from a quote cache is re-raised as VendorSubscribeRequested.
        /// </summary>
        private void OnUnsubscribeRequested(App.Alerts.QuoteController sender, App.Messages.SubscriptionList subscribeVendorMessage)
        {
            if (this.VendorSubscribeRequested != null)
            {
                this.VendorSubscribeRequested(sender, subscribeVendorMessage);
            }
        }

        /// <summary>
        /// A subscribe request from a quote cache is re-raised as VendorSubscribed.
        /// </summary>
        private void OnSubscribeRequested(App.Alerts.QuoteController sender, App.Messages.SubscriptionList subscribeVendorMessage)
        {
            if (this.VendorSubscribed != null)
            {
                this.VendorSubscribed(sender, subscribeVendorMessage);
            }
        }

        /// <summary>
        /// Adding a listener twice has no effect, so each listener gets every message once.
        /// </summary>
        public void AddListener(App.Alerts.ConnectionBase listener)
        {
            if (this.listeners.Contains(listener))
            {
                return;
            }
            this.listeners.Add(listener);
        }

        /// <summary>
        /// Removing a listener that is not registered does nothing.
        /// </summary>
        public void RemoveListener(App.Alerts.ConnectionBase listener)
        {
            if (this.listeners.Contains(listener))
            {
                this.listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Each listener gets this manager as sender, in the order the listeners were added.
        /// </summary>
        internal void NotifyListeners(Message message)
        {
            for (int i = 0; i < this.listeners.Count; i++)
            {
                this.listeners[i].newMessage(this, message);
            }
        }

        /// <summary>
        /// Sends a message to the right caches and then to every listener. Quote messages go to
        /// quote caches, time zone messages set the quote caches' time offset, and every other
        /// message goes to data caches. A named sender selects one cache through the usual
        /// fallbacks, and the message's VendorName is set to that sender. A null sender broadcasts
        /// to all caches of that kind. Listeners are notified in every case, after the caches.
        /// </summary>
        public void RouteMessage(string sender, Message message)
        {
            QuoteMessage quoteMessage = message as QuoteMessage;
            if (quoteMessage != null)
            {
                if (sender != null)
                {
                    QuoteCache quoteCache = this.GetQuoteCache(sender);
                    if (quoteCache != null)
                    {
                        quoteMessage.VendorName = sender;
                        quoteCache.newMessage(this, quoteMessage);
                    }
                }
                else
                {
                    // In a broadcast, the same quote message object is reused, and its VendorName
                    // is overwritten with each cache's name before that cache gets it.
                    foreach (QuoteCache current in this.quoteCaches.Values)
                    {
                        quoteMessage.VendorName = current.VendorName;
                        current.newMessage(this, quoteMessage);
                    }
                }
            }
            else
            {
                QuoteTimeZoneMessage quoteTimeZoneMessage = message as QuoteTimeZoneMessage;
                if (quoteTimeZoneMessage != null)
                {
                    this.ApplyTimeZone(sender, quoteTimeZoneMessage);
                }
                else
                {
                    if (sender != null)
                    {
                        DataCache2 dataCache = this.GetDataCache(sender);
                        if (dataCache != null)
                        {
                            message.VendorName = sender;
                            dataCache.newMessage(this, message);
                        }
                    }
                    else
                    {
                        // A broadcast non-quote message keeps whatever VendorName it had.
                        foreach (DataCache2 current2 in this.dataCaches.Values)
                        {
                            current2.newMessage(this, message);
                        }
                    }
                }
            }
            this.NotifyListeners(message);
        }

        /// <summary>
        /// A named sender sets the offset on one quote cache (with the GetQuoteCache fallbacks); a
        /// null sender sets it on every vendor quote cache.
        /// </summary>
        private void ApplyTimeZone(string sender, QuoteTimeZoneMessage timeZoneMessage)
        {
            if (sender != null)
            {
                QuoteCache quoteCache = this.GetQuoteCache(sender);
                if (quoteCache != null)
                {
                    quoteCache.serverTimeZoneOffset = timeZoneMessage.TimeZone;
                }
            }
            else
            {
                foreach (QuoteCache current in this.quoteCaches.Values)
                {
                    current.serverTimeZoneOffset = timeZoneMessage.TimeZone;
                }
            }
        }

        /// <summary>
        /// Disposing only tears down the vendor caches through DisposeVendors; the offline pair and
        /// the stores stay alive.
        /// </summary>
        public void Dispose()
        {
            this.DisposeVendors();
        }

        public IndicatorManager ModuleStore
        {
            get { return this.moduleStore; }
        }

        /// <summary>
        /// Wraps the text as a DetailMessage stamped with the server time, whose Data is one row
        /// with one cell. It is delivered to the sender's data cache or to every cache. The sender
        /// string, not this manager, is passed as the message source. Listeners are not notified.
        /// </summary>
        public void SendSystemMessage(string sender, string messageName, string messageContent)
        {
            App.Messages2.DetailMessage message = new App.Messages2.DetailMessage();
            message.Time = Utils.ServerTime;
            message.Name = messageName;
            message.Data = new string[1][];
            message.Data[0] = new string[]
            {
                messageContent
            };
            if (sender != null)
            {
                DataCache2 dataCache = this.GetDataCache(sender);
                if (dataCache != null)
                {
                    message.VendorName = sender;
                    dataCache.newMessage(sender, message);
                }
            }
            else
            {
                foreach (DataCache2 current in this.dataCaches.Values)
                {
                    current.newMessage(sender, message);
                }
            }
        }

        /// <summary>
        /// The active data cache's route name, or an empty string when none is active.
        /// </summary>
        public string VendorName
        {
            get
            {
                if (this.activeDataCache == null)
                {
                    return "";
                }
                return this.activeDataCache.RouteName;
            }
        }

        /// <summary>
        /// 0 when no quote cache is active.
        /// </summary>
        public int ServerTimeZone
        {
            get
            {
                if (this.activeQuoteCache == null)
                {
                    return 0;
                }
                return this.activeQuoteCache.ServerTimeZone;
            }
        }

        /// <summary>
        /// Reads only the active quote cache, whatever vendor the symbol belongs to; null without
        /// one.
        /// </summary>
        public Charting3.SpreadBook GetLevel2Cash(InstrumentDescription symbol)
        {
            QuoteCache quoteCache = this.activeQuoteCache;
            if (quoteCache != null)
            {
                return quoteCache.GetLevel2Cash(symbol);
            }
            return null;
        }

        /// <summary>
        /// Reads only the active quote cache; null without one.
        /// </summary>
        public Quote1Message GetLastQuote(InstrumentDescription symbol)
        {
            QuoteCache quoteCache = this.activeQuoteCache;
            if (quoteCache != null)
            {
                return quoteCache.GetLastQuote(symbol);
            }
            return null;
        }

        /// <summary>
        /// Goes through GetCacheByRoute, so route -1000 reads the offline cache and every other
        /// route reads the active one.
        /// </summary>
        public Quote1Message GetLastQuote(string tradableId, int routeId)
        {
            QuoteCache quoteCache = this.GetCacheByRoute(routeId);
            if (quoteCache != null)
            {
                return quoteCache.GetLastQuote(tradableId, routeId);
            }
            return null;
        }

        /// <summary>
        /// Reads only the active quote cache; null without one.
        /// </summary>
        public Quote3Message GetLastTrade(InstrumentDescription symbol)
        {
            QuoteCache quoteCache = this.activeQuoteCache;
            if (quoteCache != null)
            {
                return quoteCache.GetLastTrade(symbol);
            }
            return null;
        }

        /// <summary>
        /// Same route rule as the GetLastQuote overload above.
        /// </summary>
        public Quote3Message GetLastTrade(string tradableId, int routeId)
        {
            QuoteCache quoteCache = this.GetCacheByRoute(routeId);
            if (quoteCache != null)
            {
                return quoteCache.GetLastTrade(tradableId, routeId);
            }
            return null;
        }

        /// <summary>
        /// Uses the active data cache, and falls back to the offline data cache when none is active
        /// or its FormatPrice returns null.
        /// </summary>
        public string FormatInstrumentPrice(double price, InstrumentDescription instr)
        {
            return this.activeDataCache?.FormatPrice(instr, price) ?? this.OfflineDataCache.FormatPrice(instr, price);
        }

        /// <summary>
        /// loadOffline selects the offline quote cache, otherwise the active one; null when the
        /// chosen cache is missing.
        /// </summary>
        public Charting3.ChartHost ReloadIndicator(InstrumentDescription instrDescr, int tictype, int maxx, EventHandler callBack, bool loadOffline, Charting3.HistoryRequest historyParams)
        {
            QuoteCache quoteCache = loadOffline ? this.offlineCache : this.activeQuoteCache;
            if (quoteCache == null)
            {
                return null;
            }
            return quoteCache.ReloadIndicator(instrDescr, tictype, maxx, callBack, historyParams);
        }

        /// <summary>
        /// The offline flag picks the target quote cache and is also passed on to it. With no
        /// active cache, an online add returns null.
        /// </summary>
        public Indicators.IScriptItem AddIndicator(Indicators.IScriptItem indicator, bool offline, bool refreshInNewThread)
        {
            QuoteCache quoteCache = offline ? this.offlineCache : this.activeQuoteCache;
            if (quoteCache != null)
            {
                return quoteCache.AddIndicator(indicator, offline, refreshInNewThread);
            }
            return null;
        }

        /// <summary>
        /// Finds the strategy module by name and loads a new strategy instance from its file and
        /// document on each call; null for an unknown name.
        /// </summary>
        public Indicators.CustomColumnFactory GetStrategyByName(string name)
        {
            ProjectModel.ProjectEntry module = this.ModuleStore.FindByKey(name, Runtime.Shared.ProjectType.Strategy);
            if (module == null)
            {
                return null;
            }
            return Indicators.CustomColumnFactory.Load(module.FileName, module.Document);
        }

        /// <summary>
        /// Loads a new instance and attaches it. It returns null when the name is unknown or when a
        /// StrategyStarting handler refuses it.
        /// </summary>
        public Indicators.CustomColumnFactory StartStrategy(string name, InstrumentDescription symbol, int period, int historyType)
        {
            Indicators.CustomColumnFactory strategy = this.GetStrategyByName(name);
            if (strategy == null)
            {
                return null;
            }
            if (this.AttachStrategy(strategy, symbol, period, historyType))
            {
                return strategy;
            }
            return null;
        }

        /// <summary>
        /// Any StrategyStarting handler can veto the start by returning false; with several
        /// handlers, only the last one's answer counts. Otherwise the time frame keeps its period
        /// but takes the new history type, and LoadState is reset. The Symbol property is set when
        /// a description is given and the Period property when present, then callBack applies the
        /// properties. An AutoStart strategy gets LoadState 2, which the reload code treats as a
        /// strategy to start. Finally it is added through ChangeStrategy.
        /// </summary>
        public bool AttachStrategy(Indicators.CustomColumnFactory strat, InstrumentDescription instrumentDescription, int period, int historyType)
        {
            if (this.StrategyStarting != null && !this.StrategyStarting(strat, true))
            {
                return false;
            }
            strat.TimeFrameInfo = strat.TimeFrameInfo.CopyWith(strat.TimeFrameInfo.Period, historyType);
            strat.LoadState = 0;
            ArrayList arrayList = strat.Properties;
            Charting.DynProperty property = Charting.DynProperty.FindProperty(arrayList, "Symbol");
            if (property != null && instrumentDescription != null)
            {
                property.Value = instrumentDescription;
            }
            property = Charting.DynProperty.FindProperty(arrayList, "Period");
            if (property != null)
            {
                property.Value = period;
            }
            strat.callBack(arrayList);
            if (strat.AutoStart)
            {
                strat.LoadState = 2;
            }
            this.ChangeStrategy(strat, Charting.ItemAction.Add, Charting.ChangeType.All);
            return true;
        }

        /// <summary>
        /// Switches a running strategy off, resets it and disposes it. It then removes it through
        /// the global trade manager with skipRemoveConfirm set around the call, so no confirmation
        /// dialog is shown. A null strategy is ignored.
        /// </summary>
        public void RemoveStrategy(Indicators.CustomColumnFactory strat)
        {
            if (strat == null)
            {
                return;
            }
            if (strat.State == Indicators.ChartSide.Running)
            {
                strat.Mode = Indicators.CustomColumnFactory.ModeOff;
            }
            strat.LoadState = 0;
            strat.Reset(-1);
            strat.Dispose();
            TradeApplication.Instance.TradeManager.skipRemoveConfirm = true;
            TradeApplication.Instance.TradeManager.ChangeStrategy(strat, Charting.ItemAction.Remove, Charting.ChangeType.All);
            TradeApplication.Instance.TradeManager.skipRemoveConfirm = false;
        }

        /// <summary>
        /// Removes strategies one at a time from the front through ChangeStrategy, so each removal
        /// raises StrategyChanged and may ask for confirmation. The nested lock taken inside
        /// ChangeStrategy succeeds because Monitor locks are reentrant on the same thread. Returns
        /// the number of removals made.
        /// </summary>
        public int RemoveAllStrategies()
        {
            int num = 0;
            object obj = this.strategies;
            lock (obj)
            {
                while (this.strategies.Count > 0)
                {
                    this.ChangeStrategy(this.strategies[0], Charting.ItemAction.Remove, Charting.ChangeType.All);
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Saves only the first active connection, and nothing at all when none is active.
        /// SavePassword is forced on while the connection's XML is taken, then restored to its old
        /// value. The version label falls back to 1.0 when it cannot be read. Alongside the
        /// connection list go the global script values and the Magic parameters, in the same format
        /// as SaveStrategies, all under a body root. Errors while writing the file are swallowed.
        /// </summary>
        public static void SaveConnectionConfig(string path)
        {
            Connections.ConnectionList connectionList = TradeApplication.Instance.Connections;
            if (connectionList.activeConnections.Count == 0)
            {
                return;
            }
            Connections.VendorConnection connection = connectionList.activeConnections[0];
            bool savePassword = connection.SavePassword;
            connection.SavePassword = true;
            XmlDocument xmlDocument = new XmlDocument();
            // These nodes are created from the shared settings document, not from xmlDocument.
            // That is why the final document is assembled from OuterXml strings instead of
            // appending the nodes directly, since a node cannot be appended to a document it does
            // not belong to.
            XmlNode elt = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("connectionList");
            elt.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("activeConnection"));
            elt.Attributes["activeConnection"].Value = connection.Name;
            elt.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("clientVersion"));
            try
            {
                elt.Attributes["clientVersion"].Value = Utils.GetVersionLabel();
            }
            catch
            {
                elt.Attributes["clientVersion"].Value = "1.0";
            }
            List<XmlNode> list = new List<XmlNode>(1);
            list.Add(global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(connection.XmlConnection, true));
            for (int i = 0; i < list.Count; i++)
            {
                elt.AppendChild(list[i]);
            }
            XmlElement xmlElement = xmlDocument.CreateElement("GlobalDataStorage");
            xmlElement.SetAttribute("Data", Charting.JsonFallbackParser.Serialize(ScriptEngine.ScriptContext.GlobalValues));
            Hashtable hashtable = new Hashtable();
            try
            {
                foreach (KeyValuePair<string, string> keyValuePair in Indicators.CustomColumnFactory.GlobalParameters)
                {
                    hashtable[keyValuePair.Key] = new Charting.DynProperty(keyValuePair.Key, keyValuePair.Value, 0, "property.hidden");
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                // Built in finally so the document is still produced with the entries copied so
                // far when reading GlobalParameters throws.
                Charting.DynProperty magicNode = new Charting.DynProperty("Magic", hashtable, 52, "property.hidden");
                xmlDocument.LoadXml("<?xml version=\"1.0\"?><body>" + elt.OuterXml + xmlElement.OuterXml + magicNode.ToXmlNode().OuterXml + "</body>");
            }
            try
            {
                if (System.IO.File.Exists(path))
                {
                    // Setting the attributes to Normal clears a read-only flag, so Save can
                    // overwrite an existing file.
                    System.IO.File.SetAttributes(path, System.IO.FileAttributes.Normal);
                }
                xmlDocument.Save(path);
            }
            catch
            {
            }
            connection.SavePassword = savePassword;
        }

        /// <summary>
        /// Removes the indicator from the quote cache it is attached to through its parent, not
        /// from the active cache. It returns null when it has no parent or its parent has no quote
        /// cache.
        /// </summary>
        public Indicators.IScriptItem RemoveIndicator(Indicators.IScriptItem indicator, bool dispose)
        {
            QuoteCache quoteCache = indicator.Parent != null ? indicator.Parent.Quotes : null;
            if (quoteCache == null)
            {
                return null;
            }
            return quoteCache.RemoveIndicator(indicator, dispose);
        }

        /// <summary>
        /// A direct cast, so a module item of another type throws InvalidCastException instead of
        /// returning null.
        /// </summary>
        public ProjectModel.ErrorReporter GetIndicatorModule(string name)
        {
            return (ProjectModel.ErrorReporter)this.ModuleStore.GetItem(name);
        }

        public ProjectModel.ErrorReporter GetIndicatorModule(string name, Runtime.Shared.ProjectType projType)
        {
            return (ProjectModel.ErrorReporter)this.ModuleStore.GetItem(name, projType);
        }

        /// <summary>
        /// The offline flag selects the quote cache as in AddIndicator; null when the chosen cache
        /// is missing.
        /// </summary>
        public Indicators.IScriptItem ReplaceIndicator(Indicators.IScriptItem indicator, InstrumentDescription instrDescr, Charting3.TimeFrameInfo tfInfo, bool offline, bool refreshInNewThread)
        {
            QuoteCache quoteCache = offline ? this.offlineCache : this.activeQuoteCache;
            if (quoteCache != null)
            {
                return quoteCache.ReplaceIndicator(indicator, instrDescr, tfInfo, offline, refreshInNewThread);
            }
            return null;
        }

        /// <summary>
        /// Subscriptions go only to the active quote cache; without one the call does nothing.
        /// </summary>
        public void SubscribeListener(InstrumentDescription instrDescr, App.Alerts.IQuoteListener listener, SubscriptionFlags flag, SubscriptionSource source = SubscriptionSource.Default)
        {
            QuoteCache quoteCache = this.activeQuoteCache;
            if (quoteCache != null)
            {
                quoteCache.SubscribeListener(instrDescr, listener, flag, SubscriptionSource.Default);
            }
        }

        /// <summary>
        /// Unsubscribes from the active quote cache only, so a listener subscribed before the
        /// active cache changed stays on the previous cache.
        /// </summary>
        public void UnsubscribeListener(InstrumentDescription instrDescr, App.Alerts.IQuoteListener listener, SubscriptionFlags flag, SubscriptionSource source = SubscriptionSource.Default)
        {
            QuoteCache quoteCache = this.activeQuoteCache;
            if (quoteCache != null)
            {
                quoteCache.UnsubscribeListener(instrDescr, listener, flag, SubscriptionSource.Default);
            }
        }

        public QuoteCache OfflineCache
        {
            get { return this.offlineCache; }
        }

        public DataCache2 OfflineDataCache
        {
            get { return this.offlineDataCache; }
        }

        /// <summary>
        /// Only the switch from off to on does work. The route name of the active data cache is
        /// copied to the offline data cache, and that active data cache is cleared. Both
        /// dictionaries are replaced by a single entry holding the offline pair, keyed by that
        /// route name (an empty name when no cache was active). The active quote cache is reset and
        /// replaced only if one existed. The offline pair is then wired. Switching off only changes
        /// the flag, so the offline pair stays in the dictionaries until ApplyActiveConnections
        /// rebuilds them.
        /// </summary>
        public bool IsOfflineMode
        {
            get { return this.isOfflineMode; }
            set
            {
                if (this.isOfflineMode != value && value)
                {
                    string text = "";
                    if (this.DCache != null)
                    {
                        this.offlineDataCache.RouteName = this.DCache.RouteName;
                        text = this.DCache.RouteName;
                        this.DCache.clear(true);
                        this.activeDataCache = this.offlineDataCache;
                    }
                    this.dataCaches.Clear();
                    this.dataCaches[text] = this.offlineDataCache;
                    this.offlineCache.VendorName = text;
                    this.quoteCaches.Clear();
                    if (this.ActiveCache != null)
                    {
                        this.ActiveCache.ResetCaches(false);
                        this.activeQuoteCache = this.offlineCache;
                    }
                    this.quoteCaches[text] = this.offlineCache;
                    this.WireDataCache(this.offlineCache, this.offlineDataCache);
                }
                this.isOfflineMode = value;
            }
        }

        public OrderTypes.EventLogger ReportLog
        {
            get { return this.reportLog; }
        }

        public OrderTypes.AccountGroupManager AccountGroups
        {
            get { return this.accountGroups; }
        }

        /// <summary>
        /// The five RaiseAccountGroup... methods are subscribed to the account group manager in the
        /// constructor, and they are public so other code can raise the same events.
        /// </summary>
        public void RaiseAccountGroupAdded(OrderTypes.AccountGroup accGroup)
        {
            if (this.AccountGroupAdded != null)
            {
                this.AccountGroupAdded(accGroup);
            }
        }

        public void RaiseAccountGroupRenamed(string oldName, string newName)
        {
            if (this.AccountGroupRenamed != null)
            {
                this.AccountGroupRenamed(oldName, newName);
            }
        }

        public void RaiseAccountGroupRemoved(OrderTypes.AccountGroup accGroup)
        {
            if (this.AccountGroupRemoved != null)
            {
                this.AccountGroupRemoved(accGroup);
            }
        }

        public void RaiseAccountAddedToGroup(OrderTypes.AccountGroup accGroup, string account)
        {
            if (this.AccountAddedToGroup != null)
            {
                this.AccountAddedToGroup(accGroup, account);
            }
        }

        public void RaiseAccountRemovedFromGroup(OrderTypes.AccountGroup accGroup, string account)
        {
            if (this.AccountRemovedFromGroup != null)
            {
                this.AccountRemovedFromGroup(accGroup, account);
            }
        }

        public OrderTypes.NewsStorage NewsStore
        {
            get { return this.newsStorage; }
        }

        private void OnAssetChanged(DataCache2 sender, Asset asset)
        {
            if (this.AssetChanged != null)
            {
                this.AssetChanged(sender, asset);
            }
        }

        /// <summary>
        /// Builds the editable instrument-type properties for every data cache. The list starts
        /// with a blank entry naming the group, which is hidden without FUNCTION_TRADING. For each
        /// instrument type, each property is added unless its locale key is hidden. Property names
        /// are "instrType" + type name + field. With two or more caches, " (route)" is appended;
        /// for type T on route R the quantity key is "instrTypeTQtyInc (R)", and with a single
        /// cache it is "instrTypeTQtyInc". ApplyInstrumentTypeSettings reads the same keys back.
        /// </summary>
        public ArrayList BuildSettingsList()
        {
            ArrayList arrayList = new ArrayList();
            string groupName = "property.Instrument Types";
            if (!this.IsFunctionAllowed("FUNCTION_TRADING", null))
            {
                groupName = "property.hidden";
            }
            arrayList.Add(new Charting.DynProperty("", "", 3, groupName));
            bool flag = this.DataCaches.Count < 2;
            foreach (DataCache2 current in this.DataCaches)
            {
                foreach (InstrumentTypeSettings instrumentTypeSettings in current.InstrumentTypeCache.InstrumentTypeSettingsList)
                {
                    string text = " (" + current.RouteName + ")";
                    if (flag)
                    {
                        text = "";
                    }
                    if (!Charting.Localization2.IsHiddenLocale("property.instrType" + instrumentTypeSettings.Name + "QtyInc"))
                    {
                        // The quantity increment is stored as a double and carries the type's lot
                        // step, amount precision and min/max amounts as editor limits.
                        Charting.DynProperty property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "QtyInc" + text, (double)instrumentTypeSettings.QtyInc, 1, instrumentTypeSettings.Name + text);
                        property.LocalizedName = Charting.Localization2.Translate("property.instrType" + instrumentTypeSettings.Name + "QtyInc");
                        property.Increment = (double)instrumentTypeSettings.LotStep;
                        property.DecimalPlaces = instrumentTypeSettings.GetAmountPrecision();
                        property.MinValue = (double)instrumentTypeSettings.MinimalAmount;
                        property.MaxValue = (double)instrumentTypeSettings.MaximalAmount;
                        property.SortIndex = 1;
                        arrayList.Add(property);
                    }
                    if (!Charting.Localization2.IsHiddenLocale("property.instrType" + instrumentTypeSettings.Name + "PriceInc"))
                    {
                        Charting.DynProperty property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "PriceInc" + text, (int)instrumentTypeSettings.PriceIncKoef, 0, instrumentTypeSettings.Name + text);
                        property.LocalizedName = Charting.Localization2.Translate("property.instrType" + instrumentTypeSettings.Name + "PriceInc");
                        property.MinValue = 0d;
                        property.SortIndex = 101;
                        arrayList.Add(property);
                    }
                    if (!Charting.Localization2.IsHiddenLocale("property.instrType" + instrumentTypeSettings.Name + "PriceIncCtrl"))
                    {
                        Charting.DynProperty property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "PriceIncCtrl" + text, (int)instrumentTypeSettings.PriceIncCtrl, 0, instrumentTypeSettings.Name + text);
                        property.LocalizedName = Charting.Localization2.Translate("property.instrType" + instrumentTypeSettings.Name + "PriceIncCtrl");
                        property.MinValue = 0d;
                        property.SortIndex = 102;
                        arrayList.Add(property);
                    }
                    if (!Charting.Localization2.IsHiddenLocale("property.instrType" + instrumentTypeSettings.Name + "PriceIncAlt"))
                    {
                        Charting.DynProperty property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "PriceIncAlt" + text, (int)instrumentTypeSettings.PriceIncAlt, 0, instrumentTypeSettings.Name + text);
                        property.LocalizedName = Charting.Localization2.Translate("property.instrType" + instrumentTypeSettings.Name + "PriceIncAlt");
                        property.MinValue = 0d;
                        property.SortIndex = 103;
                        arrayList.Add(property);
                    }

                    // The stop-loss, take-profit and trigger properties go into the type's group
                    // only when the global trade manager allows FUNCTION_TRAILING_STOP; otherwise
                    // their group is the hidden one.
                    string instrumentType = TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_TRAILING_STOP", null) ? instrumentTypeSettings.Name : "property.hidden";

                    if (!Charting.Localization2.IsHiddenLocale("property.instrType" + instrumentTypeSettings.Name + "DefaultValueSL"))
                    {
                        Charting.DynProperty property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "DefaultValueSL" + text, instrumentTypeSettings.DefaultValueSL, 0, instrumentType + text);
                        property.LocalizedName = Charting.Localization2.Translate("property.instrType" + instrumentTypeSettings.Name + "DefaultValueSL");
                        arrayList.Add(property);
                    }
                    if (!Charting.Localization2.IsHiddenLocale("property.instrType" + instrumentTypeSettings.Name + "DefaultValueTP"))
                    {
                        Charting.DynProperty property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "DefaultValueTP" + text, instrumentTypeSettings.DefaultValueTP, 0, instrumentType + text);
                        property.LocalizedName = Charting.Localization2.Translate("property.instrType" + instrumentTypeSettings.Name + "DefaultValueTP");
                        arrayList.Add(property);
                    }

                    // The four trigger choosers are added only when IsSltpAllowedFor finds the
                    // type allowed. Each chooser offers Bid stored as 2 and Ask stored as 1.
                    if (this.IsSltpAllowedFor(InstrumentTypeSettings.GetInstrumentTypeByName(instrumentTypeSettings.Name)))
                    {
                        Charting.DynProperty property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "BuyTPTriggerPriceNew" + text, (int)instrumentTypeSettings.SLTPTriggerParameters.BuyTPTriggerNew, 225, instrumentType + text);
                        property.Items = new object[]
                        {
                            new Utils.ComboItem(Charting.Localization2.Translate("property.Bid"), 2),
                            new Utils.ComboItem(Charting.Localization2.Translate("property.Ask"), 1)
                        };
                        arrayList.Add(property);
                        property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "SellTPTriggerPriceNew" + text, (int)instrumentTypeSettings.SLTPTriggerParameters.SellTPTriggerNew, 225, instrumentType + text);
                        property.Items = new object[]
                        {
                            new Utils.ComboItem(Charting.Localization2.Translate("property.Bid"), 2),
                            new Utils.ComboItem(Charting.Localization2.Translate("property.Ask"), 1)
                        };
                        arrayList.Add(property);
                        property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "BuySLTriggerPriceNew" + text, (int)instrumentTypeSettings.SLTPTriggerParameters.BuySLTriggerNew, 225, instrumentType + text);
                        property.Items = new object[]
                        {
                            new Utils.ComboItem(Charting.Localization2.Translate("property.Bid"), 2),
                            new Utils.ComboItem(Charting.Localization2.Translate("property.Ask"), 1)
                        };
                        arrayList.Add(property);
                        property = new Charting.DynProperty("instrType" + instrumentTypeSettings.Name + "SellSLTriggerPriceNew" + text, (int)instrumentTypeSettings.SLTPTriggerParameters.SellSLTriggerNew, 225, instrumentType + text);
                        property.Items = new object[]
                        {
                            new Utils.ComboItem(Charting.Localization2.Translate("property.Bid"), 2),
                            new Utils.ComboItem(Charting.Localization2.Translate("property.Ask"), 1)
                        };
                        arrayList.Add(property);
                    }
                }
            }
            return arrayList;
        }

        /// <summary>
        /// Recomputes each instrument type's MinimalAmount and LotStep from the instruments of that
        /// type in each data cache. Both start at 1 and only a smaller positive value replaces
        /// them. For example, minimum lots 0.5, 0.01 and 0 give 0.01, lot steps 0.1 and 2 give 0.1,
        /// and values that are all 1 or more leave 1. A type with no instruments is reset to 1 and
        /// 1. A failure on one type is logged and the loop moves on to the next type.
        /// </summary>
        public void UpdateInstrumentAmounts()
        {
            foreach (DataCache2 current in this.DataCaches)
            {
                Dictionary<InstrumentTypeSettings, List<Trading.Orders.CachedInstrument>> dictionary = new Dictionary<InstrumentTypeSettings, List<Trading.Orders.CachedInstrument>>();
                List<IInstrument> list = current.Instruments.GetInstrumentsByType(SymbolOptions.SymbolOptions2.All);
                for (int j = 0; j < list.Count; j++)
                {
                    InstrumentTypeSettings instrumentTypeSttings = list[j].getInstrumentTypeSettings();
                    if (instrumentTypeSttings != null)
                    {
                        if (!dictionary.ContainsKey(instrumentTypeSttings))
                        {
                            dictionary[instrumentTypeSttings] = new List<Trading.Orders.CachedInstrument>();
                        }
                        // Instruments are grouped by their settings object, and each is cast to
                        // CachedInstrument so its LotStep can be read.
                        dictionary[instrumentTypeSttings].Add((Trading.Orders.CachedInstrument)list[j]);
                    }
                }
                foreach (InstrumentTypeSettings instrumentTypeSettings2 in current.InstrumentTypeCache.InstrumentTypeSettingsList)
                {
                    try
                    {
                        decimal minimalAmount = 1m;
                        decimal lotStep = 1m;
                        List<Trading.Orders.CachedInstrument> list2;
                        if (dictionary.TryGetValue(instrumentTypeSettings2, out list2))
                        {
                            for (int k = 0; k < list2.Count; k++)
                            {
                                double num = Trading.Orders.LotLimits.GetMinLots(list2[k], Utils.ActiveProductType);
                                if (num < (double)minimalAmount && num > 0.0)
                                {
                                    minimalAmount = (decimal)num;
                                }
                                if (list2[k].LotStep < lotStep && list2[k].LotStep > 0m)
                                {
                                    lotStep = list2[k].LotStep;
                                }
                            }
                        }
                        instrumentTypeSettings2.MinimalAmount = minimalAmount;
                        instrumentTypeSettings2.LotStep = lotStep;
                    }
                    catch (Exception ex)
                    {
                        Utils.LogError("Error NetTrder.callBack " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the recalculation on the thread pool; an exception from it is stored in the
        /// returned Task instead of being thrown to the caller.
        /// </summary>
        public Task RunUpdateInstrumentAmountsAsync()
        {
            return Task.Run(delegate ()
            {
                this.UpdateInstrumentAmounts();
            });
        }

        /// <summary>
        /// Writes the property values from BuildSettingsList back into each instrument type, using
        /// the same key scheme and the same rule for the route suffix. Each field's current value
        /// is passed as GetValue's fallback. Quantity and price fields are unboxed with direct
        /// casts, which need the exact boxed type. Trigger fields go through Convert.ToInt32, which
        /// accepts any numeric box. A failure is logged and ends the updates for that type only,
        /// leaving the fields set before it changed.
        /// </summary>
        public void ApplyInstrumentTypeSettings(ArrayList properties)
        {
            bool flag = this.DataCaches.Count < 2;
            foreach (DataCache2 current in this.DataCaches)
            {
                foreach (InstrumentTypeSettings instrumentTypeSettings in current.InstrumentTypeCache.InstrumentTypeSettingsList)
                {
                    string text = " (" + current.RouteName + ")";
                    if (flag)
                    {
                        text = "";
                    }
                    try
                    {
                        instrumentTypeSettings.QtyInc = (decimal)(double)Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "QtyInc" + text, (double)instrumentTypeSettings.QtyInc);
                        instrumentTypeSettings.PriceIncKoef = (int)Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "PriceInc" + text, (int)instrumentTypeSettings.PriceIncKoef);
                        instrumentTypeSettings.PriceIncCtrl = (int)Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "PriceIncCtrl" + text, (int)instrumentTypeSettings.PriceIncCtrl);
                        instrumentTypeSettings.PriceIncAlt = (int)Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "PriceIncAlt" + text, (int)instrumentTypeSettings.PriceIncAlt);
                        instrumentTypeSettings.DefaultValueSL = (int)Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "DefaultValueSL" + text, instrumentTypeSettings.DefaultValueSL);
                        instrumentTypeSettings.DefaultValueTP = (int)Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "DefaultValueTP" + text, instrumentTypeSettings.DefaultValueTP);
                        instrumentTypeSettings.SLTPTriggerParameters.BuyTPTriggerNew = (TriggerPrice)Convert.ToInt32(Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "BuyTPTriggerPriceNew" + text, (int)instrumentTypeSettings.SLTPTriggerParameters.BuyTPTriggerNew));
                        instrumentTypeSettings.SLTPTriggerParameters.SellTPTriggerNew = (TriggerPrice)Convert.ToInt32(Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "SellTPTriggerPriceNew" + text, (int)instrumentTypeSettings.SLTPTriggerParameters.SellTPTriggerNew));
                        instrumentTypeSettings.SLTPTriggerParameters.BuySLTriggerNew = (TriggerPrice)Convert.ToInt32(Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "BuySLTriggerPriceNew" + text, (int)instrumentTypeSettings.SLTPTriggerParameters.BuySLTriggerNew));
                        instrumentTypeSettings.SLTPTriggerParameters.SellSLTriggerNew = (TriggerPrice)Convert.ToInt32(Charting.DynProperty.GetValue(properties, "instrType" + instrumentTypeSettings.Name + "SellSLTriggerPriceNew" + text, (int)instrumentTypeSettings.SLTPTriggerParameters.SellSLTriggerNew));
                    }
                    catch (Exception ex)
                    {
                        Utils.LogError("Error NetTrder.callBack " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// True only when the static user-level permission is on and at least one instrument of
        /// that type allows custom SL/TP trigger prices.
        /// </summary>
        public bool IsSltpAllowedFor(InstrumentTypeEnum instrumentType)
        {
            return SLTPTriggerParameters.IsAllowedForUser && this.PortfolioStore.GetAllInstruments().FirstOrDefault((IInstrument instrument) => instrument.InstrType == instrumentType && instrument.IsAllowCustomSLTPTriggerPrice) != null;
        }

        /// <summary>
        /// Concatenates each data cache's sorted links; the combined list is not sorted again.
        /// </summary>
        public List<ExternalLinkBase> GetExternalLinks()
        {
            List<ExternalLinkBase> list = new List<ExternalLinkBase>();
            foreach (DataCache2 current in this.dataCaches.Values)
            {
                list.AddRange(current.CommonCache.GetSortedLinks());
            }
            return list;
        }

        /// <summary>
        /// Hooked to each cache's CommonCache.Changed. ReadyForTrading is raised only after some
        /// cache has finished its block transfer; earlier changes are ignored.
        /// </summary>
        private void OnCommonCacheLoaded()
        {
            if (!this.IsReady)
            {
                return;
            }
            if (this.ReadyForTrading != null)
            {
                this.ReadyForTrading();
            }
        }

        /// <summary>
        /// Exchanges of the active data cache only, or a new empty list when none is active.
        /// </summary>
        public List<string> GetVendorNames()
        {
            if (this.activeDataCache != null)
            {
                return this.activeDataCache.GetExchanges();
            }
            return new List<string>();
        }

        /// <summary>
        /// Return false to stop AttachStrategy before it changes the strategy; AttachStrategy
        /// always passes true for showMessages.
        /// </summary>
        public delegate bool StrategyStartingHandler(Indicators.ScriptIndicator indicator, bool showMessages);
    }
}
