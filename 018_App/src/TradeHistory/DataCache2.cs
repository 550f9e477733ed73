/*
 * Holds the client-side trading state for one connection: accounts, instruments, orders, plans,
 * assets, sessions, rules and server properties. The constructor builds every sub-cache around
 * this instance, and newMessage then routes each incoming vendor message by its Code to a
 * sub-cache or to a local Apply/Handle method. A "startblocktransfer" property clears readiness. A
 * "finishblocktransfer" property reads rule settings, links plans to accounts, sets IsReady (which
 * raises BlockTransferFinished once) and starts a background thread for the remaining load steps.
 * GetCacheItem and SetCacheItem write and restore chosen parts of this state as strings keyed by
 * CacheItemKind, and clear empties nearly all of it for a new login.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using AlertSettings;
using Algorithms;
using App.Alerts;
using App.Caching;
using App.DataSource;
using App.Feeds;
using App.Messages;
using App.Messages2;
using App.Portfolio;
using App.Requests;
using Accounts2;
using Charting;
using Charting4;
using Connections;
using Dialogs;
using EntitlementSubscriptions;
using Events2;
using ExternalLinks;
using Indicators;
using InstrumentTypes;
using Interop;
using NotificationsModule;
using OrderTypes;
using Reports;
using SymbolLists;
using Trading.CommissionSettings;
using Trading.Events;
using Trading.History;
using HistoryProvider = Trading.History.HistoryProvider;
using Trading.Routing;
using RouteProvider = RouteCaches.RouteCache;
using InstrumentTypeRepository = InstrumentTypeLookup.InstrumentTypeCacheStore;
using IInstrumentTypeRepository = InstrumentTypeLookup.IInstrumentTypeCache;
using IRouteProvider = RouteCaches.IRouteLookup;
using PriceFeedSource = DataSources.OrderCache;
using IPriceFeedSource = DataSources.IDataSource;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.xmlmessage;

namespace TradeHistory
{
    using Session = com.TalnoNor.Trading.cache.Session;
    using AccountCache = Accounts2.AccountCache;
    using InstrumentCache = App.DataSource.InstrumentCache;
    using GroupRegistry = OrderTypes.GroupRegistry;
    using ChartPeriods = Charting4.ChartPeriods;
    using OrderRequestMessage = App.Alerts.OrderRequestMessage;
    using Rules = com.TalnoNor.Trading.cache.Rules;
    using TradeDirection = Trading.Orders.OptionStyleKind;
    using ViewMode = OrderTypes.ViewMode;
    using ExternalLinkCache = ExternalLinking.ExternalLinkCache;
    using ReportService = Reports.ReportCache;
    using QuoteStore = TradingIdeas.TradingIdeaCache;
    using AlertManager = AlertManagement.AlertManager;
    using InstrumentDayInfo = Trading.Orders.InstrumentQuoteState3;
    using SymbolListItem = CbRates.CbRateInfo;
    using QuoteField = Trading.Orders.QuoteField;
    using TextMessage = com.TalnoNor.Trading.xmlmessage.TextMessage;
	public partial class DataCache2 : ConnectionBase
	{
		/// <summary>
		/// Invoked by Syncronizer only while the cache is ready and only after a RULE or
		/// feature-flag property has arrived since the last call; rulesChanged is reset only after
		/// the callback has run.
		/// </summary>
		public SettingsChangedHandler SyncCallback;
		/// <summary>
		/// Set by HandleServerProperty for RULE and feature-flag properties and cleared by
		/// Syncronizer once SyncCallback has run; with no callback attached it stays true.
		/// </summary>
		private bool rulesChanged;
		/// <summary>
		/// Recomputed at each finishblocktransfer from the account rule; true only when the rule
		/// value equals exactly 1.0.
		/// </summary>
		public bool ignoreTradeSessionTime;
		/// <summary>
		/// SetCacheItem can replace this instance, and CrossPrices and CrossRates read the field on
		/// each access, so a caller that kept an earlier reference still holds the previous object.
		/// </summary>
		public CrossRatesCache crossRatesCache;
		public CrossRatesCache CrossPrices => crossRatesCache;
		public CrossRatesCache CrossRates => crossRatesCache;
		public QuoteStore quoteCache;
		public AlgorithmCache marketDepthCache;
		/// <summary>
		/// Recomputed at each finishblocktransfer the same way as ignoreTradeSessionTime: a rule
		/// value of exactly 1.0 turns it on and any other value turns it off.
		/// </summary>
		public bool plInQuoteCurrency;
		/// <summary>
		/// The type of the prices the cache holds; the back tester gives its cache the tested
		/// instrument's cache's type.
		/// </summary>
		public int PriceType;
		private bool optimizationMode;
		/// <summary>
		/// Raised by ApplyRiskPlan after each risk plan message has been applied, before
		/// RiskPlanChanged.
		/// </summary>
		public Action RiskPlanUpdated;
		/// <summary>
		/// Backing delegate of AccountChanged; SetAccountRiskPlan raises it after giving an account
		/// a new risk plan.
		/// </summary>
		private Action<Account> accountChanged;
		public Action<PlanRates> DialogRequested;

		/// <summary>Whether the cache serves an optimization (the back tester sets it on each run).</summary>
		public void SetOptimizationMode(bool optimizationMode)
		{
			this.optimizationMode = optimizationMode;
		}

		/// <summary>
		/// The sub-caches are built before anything can read them. instrumentCache must exist
		/// before productManager, which receives it. ResetProductTypes must run before any risk
		/// plan message, because ApplyRiskPlan writes into productTypes. sessionInfos is created
		/// here rather than at its declaration. The constructor ends by indexing the .dat files
		/// under the databases folder.
		/// </summary>
		public DataCache2(QuoteController quoteController)
		{
			accountCache = new AccountCache(this);
			messageItemCache = new MessageItemCache(this);
			groupRegistry = new GroupRegistry(this);
			planCache = new PlanCache(this);
			planRateCache = new PlanRateCache();
			routeProvider = new RouteProvider(this);
			reportService = new ReportService(this);
			priceFeedSource = new PriceFeedSource(this);
			orderHistoryCache = new OrderHistoryCache(this);
			instrumentCache = new InstrumentCache(this);
			instrumentTypeRepository = new InstrumentTypeRepository(this);
			rules = new Rules(this);
			positionOrderCache = new PositionOrderCache(this);
			this.quoteController = quoteController;
			orderExecutor = new OrderExecutor(this, quoteController);
			crossRatesCache = new CrossRatesCache(this);
			quoteCache = new QuoteStore(this);
			marketDepthCache = new AlgorithmCache(this);
			tradeSessionManager = new NewsSubscriptions(this);
			portfolioCache = new PortfolioCache(this);
			// The quote controller is passed through an "as" cast, so a controller that does not
			// implement IResubscribable reaches the data provider as null.
			productManager = new ProductManager(new ProductDataProvider(instrumentCache, quoteController as IResubscribable));
			externalLinkCache = new ExternalLinkCache();
			DealTicketCache = new IpoService(new DataCacheAdapter(this));
			NotificationCache = new DividendsQuery(new DividendsRequester(this));
			EventCache = new NotificationCounter(new NotificationCommands(this));
			// Starts with every ProductType marked false, so ProductTypes stays empty until risk
			// plan items mark their types.
			ResetProductTypes();
			sessionInfos = new ConcurrentDictionary<long, SessionInfo>();
			LoadCacheFiles(AppConfig.MyDatabasesFolder);
		}

		/// <summary>
		/// Each add and remove below uses the same lock-free loop. It reads the current delegate,
		/// builds the combined (or reduced) one and swaps it in with CompareExchange only if the
		/// field still holds the value it read; otherwise it retries with the newer value, so
		/// concurrent subscribers are not lost.
		/// </summary>
		public event Action<Account> AccountChanged
		{
			add
			{
				Action<Account> action = accountChanged;
				Action<Account> action2;
				do
				{
					action2 = action;
					Action<Account> value2 = (Action<Account>)Delegate.Combine(action2, value);
					// CompareExchange returns the field's value before the call; when that differs
					// from action2, another thread changed the list in the meantime and the loop
					// runs again.
					action = System.Threading.Interlocked.CompareExchange(ref accountChanged, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				Action<Account> action = accountChanged;
				Action<Account> action2;
				do
				{
					action2 = action;
					Action<Account> value2 = (Action<Account>)Delegate.Remove(action2, value);
					action = System.Threading.Interlocked.CompareExchange(ref accountChanged, value2, action2);
				}
				while (action != action2);
			}
		}

		/// <summary>
		/// Set by ApplyLoginParams whatever keys the table holds; clear does not reset it.
		/// </summary>
		public bool isLoggedIn;

		/// <summary>
		/// Written from the "serverTimeZone" property through int.Parse, so a non-integer value
		/// throws out of HandleServerProperty.
		/// </summary>
		public int serverTimeZone;

		/// <summary>
		/// Hours from UTC to the server's time.
		/// </summary>
		public int TimeZoneOffset => serverTimeZone;

		public string serverTimeZoneId;

		/// <summary>
		/// HistoryFolder is derived from the directory part of this path; while it is null or empty
		/// there is no history folder.
		/// </summary>
		public string settingsPath;

		/// <summary>
		/// Written and restored under CacheItemKind.TimeZoneOffset as plain integer text, not JSON,
		/// so it round-trips through int.Parse.
		/// </summary>
		public int displayMode;

		/// <summary>
		/// Replaced by the "baseCurrency" property and by SetCacheItem; GetBaseAsset finds the
		/// asset whose name equals this text.
		/// </summary>
		public string BaseCurrency = "USD";

		private string userName = "";

		private string clientCode = "";

		private string hostName = "";

		private string passwordHash = "";

		private PlanCache planCache;

		private PlanRateCache planRateCache;

		private ReportService reportService;

		public string UserName => userName;

		public string ClientCode => clientCode;

		public string HostName => hostName;

		public string PasswordHash => passwordHash;

		private LoginSession loginInfo = new LoginSession();

		public LoginSession LoginInfo
		{
			get
			{
				return loginInfo;
			}
			set
			{
				loginInfo = value;
			}
		}

		/// <summary>
		/// SetCacheItem replaces this list instance when the stored JSON parses to a list, so a
		/// reference taken before a restore keeps the old entries.
		/// </summary>
		public List<InstrumentHistoryInfo> instrumentHistory = new List<InstrumentHistoryInfo>();

		/// <summary>
		/// Rebuilt as a new list by SetCacheItem(InstrumentXml), holding one DynProperty for each
		/// stored XML string that parses.
		/// </summary>
		public ArrayList propertyNodes;

		/// <summary>
		/// Saved and restored whole under CacheItemKind.Properties; a restore that parses to null
		/// empties it in place.
		/// </summary>
		public Dictionary<string, string> properties = new Dictionary<string, string>();

		/// <summary>
		/// Maps the full path of each .dat file to its name without the extension; LoadCacheFiles
		/// fills it.
		/// </summary>
		public Dictionary<string, string> cacheFiles = new Dictionary<string, string>();

		private const string HistoryFolderName = "history";

		/// <summary>
		/// The password is applied only when its value is non-null, while a present "user" key with
		/// a null value would throw on ToString. isLoggedIn becomes true even when neither key is
		/// present.
		/// </summary>
		public void ApplyLoginParams(Hashtable pTable)
		{
			if (pTable.ContainsKey("user"))
			{
				LoginInfo.SetLogin(pTable["user"].ToString());
			}
			if (pTable.ContainsKey("password") && pTable["password"] != null)
			{
				LoginInfo.SetPassword(pTable["password"].ToString());
			}
			isLoggedIn = true;
		}

		/// <summary>
		/// Returns null when the account or instrument is null, or when the margin request throws;
		/// the exception is logged. Otherwise the arguments are copied into a MarginCalculation and
		/// its RequestMargin result is returned.
		/// </summary>
		internal PriceRange GetTotalMargin(Account acc, IInstrument newInstrument, double newAmount, int newOperation, double orderPrice, int orderType = 10031, double? stopPrice = null, ProductType productType = ProductType.General)
		{
			if (acc == null || newInstrument == null)
			{
				return null;
			}
			try
			{
				return new MarginCalculation
				{
					Account = acc,
					Instrument = newInstrument,
					Price = newAmount,
					Direction = newOperation,
					Commission = orderPrice,
					Product = productType,
					Kind = orderType,
					Limit = stopPrice
				}.RequestMargin();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "DataCache.getTotalMargin()");
				return null;
			}
		}

		/// <summary>
		/// Clears only order, position, trade and MAM group data plus the allowed history types;
		/// instruments, plans, assets, rules and sessions stay, unlike in clear.
		/// </summary>
		public void ResetCaches()
		{
			positionOrderCache.ClearAll();
			allowedHistoryTypeIds.Clear();
			accountCache.ClearAccountNumbers();
			orderHistoryCache.ResetOrders();
			priceFeedSource.ClearOrders();
			mamGroups.Clear();
		}

		/// <summary>
		/// TimeZoneOffset and DirectOptionsSelecting are returned as plain integer text and every
		/// other known kind as JSON. Null comes back for unknown kinds and where there is nothing
		/// to write. For plan kinds, a selected account that has its own plan narrows the output to
		/// that one plan.
		/// </summary>
		public string GetCacheItem(CacheItemKind descr)
		{
			Account account = TradeApplication.Instance.Session.SelectedAccount;
			switch (descr)
			{
			case CacheItemKind.TimeZoneOffset:
				return displayMode.ToString();
			case CacheItemKind.DirectOptionsSelecting:
				return ((int)Utils.CurrentSession).ToString();
			case CacheItemKind.BaseCurrency:
				return JsonFallbackParser.Serialize(BaseCurrency);
			case CacheItemKind.Assets:
				return JsonFallbackParser.Serialize(assets);
			case CacheItemKind.CrossRates:
				return JsonFallbackParser.Serialize(crossRatesCache);
			case CacheItemKind.Sessions:
				return JsonFallbackParser.Serialize(sessions);
			case CacheItemKind.InstrumentXml:
			{
				// Only the first active connection's properties are written, each as the outer XML
				// of its node; properties that are null or yield no node are left out.
				List<VendorConnection> connections = TradeApplication.Instance.Connections?.ActiveConnections;
				if (connections == null || connections.Count == 0)
				{
					return null;
				}
				List<string> nodes = new List<string>();
				foreach (DynProperty property in connections[0].Properties)
				{
					if (property != null)
					{
						XmlNode node = property.ToXmlNode();
						if (node != null)
						{
							nodes.Add(node.OuterXml);
						}
					}
				}
				return JsonFallbackParser.Serialize(nodes);
			}
			case CacheItemKind.Instruments:
				return JsonFallbackParser.Serialize(instrumentCache.GetInstrumentMessages());
			case CacheItemKind.InstrumentHistory:
				return JsonFallbackParser.Serialize(instrumentHistory);
			case CacheItemKind.Routes:
				return JsonFallbackParser.Serialize(routeProvider.Routes2);
			case CacheItemKind.InstrumentTypes:
				return JsonFallbackParser.Serialize(instrumentTypeRepository.InstrumentTypes);
			case CacheItemKind.InstrumentTypeSettings:
				return JsonFallbackParser.Serialize(instrumentTypeRepository.InstrumentTypeSettingsList);
			case CacheItemKind.CommissionPlans:
			{
				ConcurrentDictionary<int, CommissionPlan> commissionPlans;
				// Example: a selected account with CommisionId 7 and a plan produces a dictionary
				// holding only key 7; with no account or no plan, the whole commission plan table
				// is written.
				if (account?.CommissionPlan != null)
				{
					commissionPlans = new ConcurrentDictionary<int, CommissionPlan>();
					commissionPlans[account.CommisionId] = account.CommissionPlan;
				}
				else
				{
					commissionPlans = PositionCache.Plans;
				}
				return JsonFallbackParser.Serialize(commissionPlans);
			}
			case CacheItemKind.SpreadPlans:
			{
				ConcurrentDictionary<int, SpreadPlan> plans;
				if (account?.SpreadPlan != null)
				{
					plans = new ConcurrentDictionary<int, SpreadPlan>();
					plans[account.SpreadPlanId] = account.SpreadPlan;
				}
				else
				{
					plans = spreadPlans;
				}
				return JsonFallbackParser.Serialize(plans);
			}
			case CacheItemKind.CrossratesPlans:
			{
				ConcurrentDictionary<long, CrossratesPlan> plans;
				if (account?.CrossratesPlan != null)
				{
					plans = new ConcurrentDictionary<long, CrossratesPlan>();
					plans[account.CrossratesPlanId] = account.CrossratesPlan;
				}
				else
				{
					plans = crossratesPlans;
				}
				return JsonFallbackParser.Serialize(plans);
			}
			case CacheItemKind.RiskPlan:
				// Writes one plan, not a dictionary: the selected account's own risk plan, or else
				// the first value GetRiskPlans yields, which is whichever plan the dictionary
				// enumerates first.
				if (riskPlans.Count > 0)
				{
					return JsonFallbackParser.Serialize((account != null && account.RiskPlan != null) ? account.RiskPlan : GetRiskPlans()[0]);
				}
				return null;
			case CacheItemKind.Rules:
				return JsonFallbackParser.Serialize(rules);
			case CacheItemKind.Reports:
				return JsonFallbackParser.Serialize(reportService.GetReportKeys());
			case CacheItemKind.ReportDetails:
				return JsonFallbackParser.Serialize(reportService.GetReports());
			case CacheItemKind.Properties:
				return JsonFallbackParser.Serialize(properties);
			default:
				return null;
			}
		}

		/// <summary>
		/// Null or empty data leaves the current state untouched. Otherwise, for most kinds, data
		/// that deserializes to null resets the target. The direct casts throw when the stored
		/// value has another type, and int.Parse throws on non-numeric text; neither is caught
		/// here.
		/// </summary>
		public void SetCacheItem(CacheItemKind descr, string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return;
			}
			object value;
			switch (descr)
			{
			case CacheItemKind.TimeZoneOffset:
				displayMode = int.Parse(data);
				break;
			case CacheItemKind.DirectOptionsSelecting:
				Utils.CurrentSession = (InstrumentMode)int.Parse(data);
				break;
			case CacheItemKind.BaseCurrency:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					BaseCurrency = (string)value;
				}
				break;
			case CacheItemKind.Assets:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					// Each asset gets its formatter before the table is published; the name index
					// is then rebuilt from the new table. Two assets sharing a name make
					// ToDictionary throw after assets has already been replaced.
					ConcurrentDictionary<int, Asset> loadedAssets = (ConcurrentDictionary<int, Asset>)value;
					foreach (Asset asset in loadedAssets.Values)
					{
						asset.CreateFormatter();
					}
					assets = loadedAssets;
					Dictionary<string, int> idsByName = assets.ToDictionary((KeyValuePair<int, Asset> x) => x.Value.Name, (KeyValuePair<int, Asset> x) => x.Key);
					assetIdsByName = new ConcurrentDictionary<string, int>(idsByName);
				}
				else
				{
					ClearAssets();
				}
				break;
			case CacheItemKind.CrossRates:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					crossRatesCache = (CrossRatesCache)value;
					// A restored cache must point back to this instance, the same link the
					// constructor gives a new CrossRatesCache.
					crossRatesCache.DataCache = this;
				}
				else
				{
					crossRatesCache = new CrossRatesCache(this);
				}
				break;
			case CacheItemKind.Sessions:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					// Accepts either a ConcurrentDictionary or a plain Dictionary of sessions; any
					// other type ends up as an empty dictionary rather than a reset of the
					// existing one.
					ConcurrentDictionary<int, Session> loadedSessions = value as ConcurrentDictionary<int, Session>;
					if (loadedSessions == null)
					{
						loadedSessions = new ConcurrentDictionary<int, Session>();
						if (value is Dictionary<int, Session> sessionDictionary)
						{
							foreach (KeyValuePair<int, Session> pair in sessionDictionary)
							{
								loadedSessions.TryAdd(pair.Key, pair.Value);
							}
						}
					}
					sessions = loadedSessions;
				}
				else
				{
					sessions.Clear();
				}
				break;
			case CacheItemKind.InstrumentXml:
			{
				List<string> nodes = JsonFallbackParser.Deserialize(data) as List<string>;
				propertyNodes = new ArrayList();
				if (nodes != null)
				{
					foreach (string node in nodes)
					{
						// Each XML string is parsed on its own, so a malformed one is logged and
						// skipped while the others are still loaded.
						try
						{
							DynProperty property = new DynProperty(LoadXmlNode(node));
							propertyNodes.Add(property);
						}
						catch (Exception ex)
						{
							Utils.LogException(ex);
						}
					}
				}
				break;
			}
			case CacheItemKind.Instruments:
			{
				// Existing instruments are disposed before the restored messages are added; when
				// the data does not parse to a message list, null is passed to AddMessages.
				instrumentCache.DisposeAll();
				List<InstrumentMessage> messages = JsonFallbackParser.Deserialize(data) as List<InstrumentMessage>;
				instrumentCache.AddMessages(messages);
				break;
			}
			case CacheItemKind.InstrumentHistory:
			{
				// Cleared before parsing, so data that does not parse to a list leaves the history
				// empty instead of unchanged.
				instrumentHistory.Clear();
				List<InstrumentHistoryInfo> history = JsonFallbackParser.Deserialize(data) as List<InstrumentHistoryInfo>;
				if (history != null)
				{
					instrumentHistory = history;
				}
				break;
			}
			case CacheItemKind.Routes:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					routeProvider.SetRoutes((ConcurrentDictionary<string, Route>)value);
				}
				else
				{
					routeProvider.ResetCaches();
				}
				break;
			case CacheItemKind.InstrumentTypes:
				value = JsonFallbackParser.Deserialize(data);
				instrumentTypeRepository.ReplaceTypes(value as List<InstrumentType>);
				break;
			case CacheItemKind.InstrumentTypeSettings:
				value = JsonFallbackParser.Deserialize(data);
				instrumentTypeRepository.ReplaceSettings(value as List<InstrumentTypeSettings>);
				break;
			case CacheItemKind.CommissionPlans:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					PositionCache.ReplacePlans((ConcurrentDictionary<int, CommissionPlan>)value);
				}
				else
				{
					PositionCache.Reset();
				}
				break;
			case CacheItemKind.SpreadPlans:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					spreadPlans = (ConcurrentDictionary<int, SpreadPlan>)value;
				}
				else
				{
					spreadPlans.Clear();
				}
				// The session always receives the first spread plan the dictionary enumerates, or
				// null when the table is empty.
				TradeApplication.Instance.Session.SetSpreadPlan(spreadPlans.Values.FirstOrDefault());
				break;
			case CacheItemKind.CrossratesPlans:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					crossratesPlans = (ConcurrentDictionary<long, CrossratesPlan>)value;
					foreach (CrossratesPlan plan in crossratesPlans.Values)
					{
						// Restored plans need the back reference that ApplyCrossratesPlan gives
						// plans it creates from messages.
						plan.DataCache = this;
					}
				}
				else
				{
					crossratesPlans.Clear();
				}
				break;
			case CacheItemKind.RiskPlan:
				value = JsonFallbackParser.Deserialize(data);
				// All risk plans are dropped first, and at most the single restored plan is stored
				// again under its own Id.
				riskPlans.Clear();
				if (value != null)
				{
					RiskPlan plan = (RiskPlan)value;
					riskPlans[plan.Id] = plan;
				}
				break;
			case CacheItemKind.Rules:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					rules = (Rules)value;
				}
				break;
			case CacheItemKind.Reports:
				value = JsonFallbackParser.Deserialize(data);
				reportService.SetReportKeys(value as Hashtable);
				break;
			case CacheItemKind.ReportDetails:
				value = JsonFallbackParser.Deserialize(data);
				reportService.SetReports(value as Hashtable);
				break;
			case CacheItemKind.Properties:
				value = JsonFallbackParser.Deserialize(data);
				if (value != null)
				{
					properties = (Dictionary<string, string>)value;
				}
				else
				{
					properties.Clear();
				}
				break;
			}
		}

		/// <summary>
		/// With XmlResolver set to null, the document does not resolve external DTDs or entities
		/// the text refers to; malformed text throws XmlException, which SetCacheItem catches per
		/// node.
		/// </summary>
		private XmlNode LoadXmlNode(string xmlContent)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.LoadXml(xmlContent);
			return document.DocumentElement;
		}

		/// <summary>
		/// Example: settingsPath "D:\data\settings.xml" gives "D:\data\history"; a null or empty
		/// path gives null.
		/// </summary>
		public string HistoryFolder
		{
			get
			{
				if (string.IsNullOrEmpty(settingsPath))
				{
					return null;
				}
				return Path.GetDirectoryName(settingsPath) + "\\history";
			}
		}

		/// <summary>
		/// Only the subdirectories of sDir are scanned for *.dat files, each level recursing with
		/// initCache false so the same dictionary keeps growing. Files lying directly in the
		/// starting folder are not collected. Any exception, including a duplicate key from Add,
		/// ends the scan with the entries found so far.
		/// </summary>
		private void LoadCacheFiles(string sDir, bool initCache = true)
		{
			// Creates the databases folder whatever sDir is, so the first scan from the
			// constructor has a folder to read.
			AppConfig.EnsureDirectory(AppConfig.MyDatabasesFolder);
			if (initCache)
			{
				cacheFiles = new Dictionary<string, string>();
			}
			try
			{
				string[] directories = Directory.GetDirectories(sDir);
				foreach (string path in directories)
				{
					string[] files = Directory.GetFiles(path, "*.dat");
					string[] array = files;
					foreach (string text in array)
					{
						cacheFiles.Add(text, Path.GetFileNameWithoutExtension(text));
					}
					LoadCacheFiles(path, initCache: false);
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		private Hashtable tradeStatuses = new Hashtable();

		public ICollection TradeStatuses => tradeStatuses.Values;

		/// <summary>
		/// Example: with a precision of 5, a price of 1.234567 is formatted with five decimals by
		/// the NumberFormatter.
		/// </summary>
		public string FormatPrice(InstrumentDescription symbol, double price)
		{
			NumberFormatter formatter = new NumberFormatter();
			formatter.SetDecimals(GetPrecisionBySymbol(symbol));
			return formatter.FormatNumber(price);
		}

		/// <summary>
		/// Multiplies the minimum delta by the type setting's price increment factor in decimal
		/// arithmetic. Example: MinDelta 0.01 with factor 5 gives 0.05. A null instrument yields
		/// 0.0001.
		/// </summary>
		public double GetMinPriceStep(IInstrument ins)
		{
			if (ins != null)
			{
				return (double)((decimal)ins.MinDelta * ins.getInstrumentTypeSettings().PriceIncKoef);
			}
			return 0.0001;
		}

		/// <summary>
		/// Looks in the instrument cache first and then in the trade connection's portfolio store;
		/// GetPrecision falls back to 4 when neither has the symbol.
		/// </summary>
		public int GetPrecisionBySymbol(InstrumentDescription symbol)
		{
			IInstrument instrument = instrumentCache.FindLoadedInstrument(symbol);
			if (instrument == null && TradeConnection != null)
			{
				instrument = TradeConnection.PortfolioStore.FindLoadedInstrument(symbol);
			}
			return GetPrecision(instrument);
		}

		public int GetPrecision(IInstrument ins)
		{
			if (ins != null)
			{
				return ins.getPrecision();
			}
			return 4;
		}

		/// <summary>
		/// Routes through the application's TradeManager cache, which need not be this instance,
		/// and from there to its VendorStream.
		/// </summary>
		public void SendVendorMessage(TerminalMessage message)
		{
			TradeApplication.Instance.TradeManager.DCache.SendToVendor(message);
		}

		public void SendToVendor(TerminalMessage outputVendorMessage)
		{
			// Drops the message silently while VendorStream is null.
			VendorStream?.SendMessageToVendor(outputVendorMessage);
		}

		private Hashtable settingsTable = new Hashtable();

		/// <summary>
		/// Only the keys present change anything. AllowedPeriods is taken only when it has the
		/// right type. AllowedHistoryTypes goes through an "as" cast, so a value of another type
		/// becomes null, which AllowedHistoryTypeIds reads as empty. InstrumentTypeSettings is cast
		/// directly and throws on another type.
		/// </summary>
		public void ApplyHashtableSettings(Hashtable message)
		{
			if (message.ContainsKey("InstrumentTypeSettings"))
			{
				InstrumentSettings[] inTs = (InstrumentSettings[])message["InstrumentTypeSettings"];
				instrumentTypeRepository.ApplyLimits(inTs);
			}
			if (message.ContainsKey("AllowedPeriods") && message["AllowedPeriods"] is ChartPeriods chartPeriods)
			{
				allowedPeriods = chartPeriods;
			}
			if (message.ContainsKey("AllowedHistoryTypes"))
			{
				allowedHistoryTypeIds = (message["AllowedHistoryTypes"] as List<int>);
			}
		}

		private ChartPeriods allowedPeriods = ChartPeriods.DefaultPeriods;

		public ChartPeriods AllowedPeriods => allowedPeriods;

		private List<int> allowedHistoryTypeIds = new List<int>();

		/// <summary>
		/// Returns a fresh copy on each call, and an empty array while the list is null.
		/// </summary>
		public int[] AllowedHistoryTypeIds
		{
			get
			{
				if (allowedHistoryTypeIds == null)
				{
					return new int[0];
				}
				return allowedHistoryTypeIds.ToArray();
			}
		}

		/// <summary>
		/// A non-zero period returns all allowed ids. A zero period keeps only the first id that is
		/// 1 or 1000, plus every id equal to 4. Example: allowed [1000, 1, 4, 7] gives [1000, 4]
		/// for period 0 and all four for period 5.
		/// </summary>
		public int[] GetHistoryPeriods(int period)
		{
			List<int> list = new List<int>();
			try
			{
				int[] array = AllowedHistoryTypeIds;
				bool tickAdded = false;
				for (int i = 0; i < array.Length; i++)
				{
					if (period != 0)
					{
						list.Add(array[i]);
					}
					else
					{
						// Later ids of 1 or 1000 fall through to the check for 4, which they fail,
						// so they are skipped.
						if (!tickAdded && (array[i] == 1 || array[i] == 1000))
						{
							list.Add(array[i]);
							tickAdded = true;
							continue;
						}
						if (array[i] == 4)
						{
							list.Add(array[i]);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list.ToArray();
		}

		private QuoteController quoteController;

		public QuoteController QuoteController => quoteController;

		private Rules rules;

		public Rules Rules
		{
			get
			{
				return rules;
			}
			set
			{
				rules = value;
			}
		}

		private string routeName = "";

		public string RouteName
		{
			get
			{
				return routeName;
			}
			set
			{
				routeName = value;
			}
		}

		private TradingDataManager tradeConnection;

		public TradingDataManager TradeConnection
		{
			get
			{
				return tradeConnection;
			}
			set
			{
				tradeConnection = value;
			}
		}

		private TradeSession vendorStream;

		/// <summary>
		/// While a TradeConnection is set, the stored vendorStream is ignored and the stream is
		/// requested by RouteName on every read; the setter only matters when there is no
		/// TradeConnection.
		/// </summary>
		public TradeSession VendorStream
		{
			get
			{
				if (TradeConnection != null)
				{
					return TradeConnection.RequestInstrument(RouteName);
				}
				return vendorStream;
			}
			set
			{
				vendorStream = value;
			}
		}

		/// <summary>
		/// Keyed by message Num, so a message with a repeated number replaces the earlier one, yet
		/// the received event is still raised for it.
		/// </summary>
		protected Hashtable textMessages = Hashtable.Synchronized(new Hashtable());

		public ICollection TextMessages => textMessages.Values;

		public void AddTextMessage(TextMessage mess)
		{
			textMessages[mess.Num] = mess;
			OnAddTextMessage(mess);
		}

		private TextMessageEventHandler textMessageReceived;

		/// <summary>
		/// Overrides decide whether TextMessageReceived fires; one that does not call this base
		/// method suppresses the event.
		/// </summary>
		protected virtual void OnAddTextMessage(TextMessage mess)
		{
			if (textMessageReceived != null)
			{
				textMessageReceived(this, mess);
			}
		}

		public event TextMessageEventHandler TextMessageReceived
		{
			add
			{
				TextMessageEventHandler handler = textMessageReceived;
				TextMessageEventHandler handler2;
				do
				{
					handler2 = handler;
					TextMessageEventHandler value2 = (TextMessageEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref textMessageReceived, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				TextMessageEventHandler handler = textMessageReceived;
				TextMessageEventHandler handler2;
				do
				{
					handler2 = handler;
					TextMessageEventHandler value2 = (TextMessageEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref textMessageReceived, value2, handler2);
				}
				while (handler != handler2);
			}
		}

		private RouteProvider routeProvider;

		public IRouteProvider RouteCache => routeProvider;

		/// <summary>
		/// The broker lists of the routes, by route id; a list is indexed by broker id.
		/// </summary>
		private readonly ConcurrentDictionary<int, List<BrokerEntry>> brokersByRoute = new ConcurrentDictionary<int, List<BrokerEntry>>();

		/// <summary>
		/// Stores the brokers of a route (index = broker id; gaps hold null).
		/// </summary>
		public void SetBrokers(int routeId, IEnumerable<BrokerEntry> brokers)
		{
			List<BrokerEntry> list = new List<BrokerEntry>();
			if (brokers != null)
			{
				foreach (BrokerEntry broker in brokers)
				{
					if (broker == null || broker.Id < 0)
					{
						continue;
					}

					// Pads the list with nulls until the broker's id is a valid index. Example:
					// brokers with ids 0 and 3 give [b0, null, null, b3]. A later broker with an
					// id already used overwrites the earlier one.
					while (list.Count <= broker.Id)
					{
						list.Add(null);
					}

					list[broker.Id] = broker;
				}
			}

			// The route's whole list is replaced, not merged with what it held before.
			brokersByRoute[routeId] = list;
		}

		/// <summary>
		/// The broker list of the instrument's route (indexed by the broker ids its trades carry),
		/// or null when the route has none.
		/// </summary>
		public List<BrokerEntry> GetBrokers(IInstrument instrument)
		{
			if (instrument == null || instrument.InstrumentDescription == null)
			{
				return null;
			}

			return brokersByRoute.TryGetValue(instrument.InstrumentDescription.RouteId, out List<BrokerEntry> brokers) ? brokers : null;
		}

		private readonly AccountCache accountCache;

		public IAccountRepository AccountCache => accountCache;

		private readonly MessageItemCache messageItemCache;

		internal MessageItemCache TradeLogCache => messageItemCache;

		private readonly GroupRegistry groupRegistry;

		internal GroupRegistry OrderCache => groupRegistry;

		internal PlanCache PositionCache => planCache;

		internal PlanRateCache DialogCache => planRateCache;

		public IReportService ReportCache => reportService;

		private PriceFeedSource priceFeedSource;

		public IPriceFeedSource TradeCache => priceFeedSource;

		private OrderHistoryCache orderHistoryCache;

		public CacheHandlerBase ClosePositionCache => orderHistoryCache;

		private InstrumentCache instrumentCache;

		public virtual InstrumentCache Instruments => instrumentCache;

		private InstrumentTypeRepository instrumentTypeRepository;

		public IInstrumentTypeRepository InstrumentTypeCache => instrumentTypeRepository;

		public IInstrumentTypeRepository InstrumentTypes => instrumentTypeRepository;

		private readonly PositionOrderCache positionOrderCache;

		public IOrderBook OpenOrdersCache => positionOrderCache;

		private readonly PortfolioCache portfolioCache;

		public PortfolioCache DepthCache => portfolioCache;

		private readonly ProductManager productManager;

		public ProductManager TradeRiskCache => productManager;

		private readonly ExternalLinkCache externalLinkCache;

		public ExternalLinkCache CommonCache => externalLinkCache;

		private IpoService ipoService;

		public IpoService DealTicketCache
		{
			get
			{
				return ipoService;
			}
			private set
			{
				ipoService = value;
			}
		}

		private DividendsQuery dividendsQuery;

		public DividendsQuery NotificationCache
		{
			get
			{
				return dividendsQuery;
			}
			private set
			{
				dividendsQuery = value;
			}
		}

		private NotificationCounter notificationCounter;

		public NotificationCounter EventCache
		{
			get
			{
				return notificationCounter;
			}
			private set
			{
				notificationCounter = value;
			}
		}

		/// <summary>
		/// False for a null or empty pin, for an unknown pin and for a group with no allocations.
		/// </summary>
		public bool HasPinAccounts(string userPin)
		{
			MamGroupMessage mamGroup = FindUserPin(userPin);
			if (mamGroup == null)
			{
				return false;
			}
			return mamGroup.Allocations.Count > 0;
		}

		/// <summary>
		/// The out flag copies the group's IsEnabled and stays false for an unknown pin, which also
		/// yields an empty array.
		/// </summary>
		public MamFeeAllocation[] GetUserPinBindings(string userPin, out bool activateMamFee)
		{
			ArrayList arrayList = new ArrayList();
			MamGroupMessage mamGroup = FindUserPin(userPin);
			activateMamFee = false;
			if (mamGroup != null)
			{
				activateMamFee = mamGroup.IsEnabled;
				foreach (MamFeeAllocation item in mamGroup.Allocations)
				{
					arrayList.Add(item);
				}
			}
			return (MamFeeAllocation[])arrayList.ToArray(typeof(MamFeeAllocation));
		}

		/// <summary>
		/// Allocations whose account name is not found in the trade connection's account store are
		/// skipped; a known pin with allocations needs TradeConnection to be set.
		/// </summary>
		public Account[] GetAccountsByPin(string userPin)
		{
			ArrayList arrayList = new ArrayList();
			MamGroupMessage mamGroup = FindUserPin(userPin);
			if (mamGroup != null)
			{
				foreach (MamFeeAllocation item in mamGroup.Allocations)
				{
					Account account = TradeConnection.AccountsStore.FindAccountByNumber(item.AccountName);
					if (account != null)
					{
						arrayList.Add(account);
					}
				}
			}
			return (Account[])arrayList.ToArray(typeof(Account));
		}

		/// <summary>
		/// Stops the background loading thread first, so FinishDataLoading is not running while the
		/// caches it reads are emptied. When reinitRules is false, the rules received so far
		/// survive. Product types go back to all-false and the alert manager singleton is cleared
		/// as well.
		/// </summary>
		public virtual void clear(bool reinitRules)
		{
			StopLoadingThread();
			positionOrderCache.ClearAll();
			instrumentCache.DisposeAll();
			accountCache.Reset();
			reportService.Clear();
			priceFeedSource.Clear();
			orderHistoryCache.ClearOrders();
			instrumentCache.Reset();
			instrumentTypeRepository.ClearTypes();
			OrderCache.Clear();
			textMessages.Clear();
			spreadPlans.Clear();
			PositionCache.Reset();
			crossratesPlans.Clear();
			riskPlans.Clear();
			planRateCache.Clear();
			ClearAssets();
			tradeSessionManager.ClearAll();
			mamGroups.Clear();
			portfolioCache.ClearGroups();
			productManager.Reset();
			externalLinkCache.ClearLinks();
			if (crossRatesCache != null)
			{
				crossRatesCache.Clear();
			}
			routeProvider.ClearRoutes();
			instrumentItems.Clear();
			orderItems.Clear();
			optionOrders.Clear();
			spreadItems.Clear();
			accountItems.Clear();
			futureItems.Clear();
			accountOperations.Clear();
			futureOrders.Clear();
			securityItems.Clear();
			TradeLogCache.Clear();
			sessions.Clear();
			if (reinitRules)
			{
				rules.Clear();
			}
			quoteCache.Clear();
			marketDepthCache.Reset();
			// Writes the field, not IsReady, so no event fires here; the next IsReady = true then
			// counts as a rising edge and raises BlockTransferFinished again.
			isReady = false;
			ResetProductTypes();
			sessionInfos.Clear();
			AlertManager.Instance.Clear();
		}

		/// <summary>
		/// Runs two passes. The first updates each instrument reached through a tradable route of
		/// the quote route, changing its own day info. The second updates instruments that take
		/// their data source from this tradable id and quote route, changing their data source
		/// tracker instead.
		/// </summary>
		public void SubscribeQuotes(string tradableId, int quoteRouteId, int delay, bool? isSnapshot, bool? isAllowSubscribeL1, int service)
		{
			foreach (IInstrument item in RouteCache.GetRouteIdsForQuoteRoute(quoteRouteId).Select((int r) => Instruments.GetInstrumentByTradableRoute(tradableId, r)))
			{
				this.UpdateSubscription(item, delay, isSnapshot, isAllowSubscribeL1, service, updateDataSource: false);
			}
			foreach (IInstrument item2 in Instruments.GetInstrumentsByDataSource(tradableId, quoteRouteId))
			{
				this.UpdateSubscription(item2, delay, isSnapshot, isAllowSubscribeL1, service, updateDataSource: true);
			}
		}

		/// <summary>
		/// Compares the old settings with the new ones before writing them, so InstrumentUpdated is
		/// raised only when something changed. The L1 flag is compared and written only when a
		/// value is given. An instrument with a continuous contract passes the same settings on to
		/// that contract on the same route.
		/// </summary>
		private void UpdateSubscription(IInstrument instr, int delay, bool? isSnapshot, bool? isAllowSubscribeL1, int service, bool updateDataSource)
		{
			if (instr == null)
			{
				return;
			}
			try
			{
				InstrumentDayInfo dayInfo = ((!updateDataSource) ? instr.InstrumentDayInfo : instr.DataSourceCalculator.DayBarTracker);
				// Example: a stored delay of 0 and a new delay of 15 for the same service set the
				// flag, as does any change of the snapshot flag.
				bool flag = dayInfo.DayStats.GetDelayForLevel(service) != delay || dayInfo.IsSnapshot != isSnapshot || (isAllowSubscribeL1.HasValue && dayInfo.AllowSubscribeL1 != isAllowSubscribeL1.Value);
				dayInfo.DayStats.SetDelay(delay, service);
				dayInfo.IsSnapshot = isSnapshot;
				if (isAllowSubscribeL1.HasValue)
				{
					dayInfo.AllowSubscribeL1 = isAllowSubscribeL1.Value;
				}
				if (flag)
				{
					instrumentCache.RaiseInstrumentUpdated(instr);
				}
				if (instr.HaveContiniousContract)
				{
					instr = instrumentCache.GetInstrumentByTradableRoute(instr.InstrumentDescription.GetContiniousTradableId(), instr.RouteId);
					if (instr != null)
					{
						UpdateSubscription(instr, delay, isSnapshot, isAllowSubscribeL1, service, updateDataSource);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		private Hashtable userProperties = new Hashtable();

		public Hashtable UserProperties => userProperties;

		/// <summary>
		/// Returns null for a name that was never stored, since Hashtable's indexer does not throw
		/// on a missing key.
		/// </summary>
		public object GetUserProperty(string propName)
		{
			return userProperties[propName];
		}

		/// <summary>
		/// Falls back to an empty list when there is no instrument cache or it returns null.
		/// </summary>
		public List<string> GetExchanges()
		{
			return instrumentCache?.GetExchanges() ?? new List<string>();
		}

		public void SelectExchange(string exchange)
		{
			instrumentCache?.RegisterExchange(exchange);
		}

		/// <summary>
		/// Runs on the loading thread, from FinishDataLoading, after the portfolio summary has been
		/// recalculated.
		/// </summary>
		public virtual void DataLoadingFinished()
		{
			positionOrderCache.RefreshAll();
		}

		private Thread loadingThread;

		/// <summary>
		/// Aborts a running loading thread and forgets it; an exception from Abort is swallowed
		/// before the field is cleared, so the field then keeps the thread.
		/// </summary>
		private void StopLoadingThread()
		{
			try
			{
				if (loadingThread != null)
				{
					loadingThread.Abort();
					loadingThread = null;
				}
			}
			catch
			{
			}
		}

		public bool allowTrailingStopOnQuote;

		/// <summary>
		/// Report properties are matched by prefix before any exact name is tested. Names this
		/// method does not recognise end up in userProperties, except "saveFilesOnServer", which is
		/// dropped.
		/// </summary>
		protected void HandleServerProperty(PropertyMessage propMsg)
		{
			if (propMsg.name.StartsWith("_REPORTKEY_") || propMsg.name.StartsWith("_TECHNICALREPORTKEY_"))
			{
				reportService.AddReport(propMsg);
			}
			else if (propMsg.name.StartsWith("_REPORTDETAILS_") || propMsg.name.StartsWith("_TECHNICALREPORTDETAILS_"))
			{
				reportService.ApplyReportDetails(propMsg);
			}
			else if (propMsg.name == "startblocktransfer")
			{
				// Marks the cache as not ready and, when the quote controller is a QuoteCache,
				// resets its caches before the new block of data arrives.
				IsReady = false;
				if (quoteController is QuoteCache quoteCache2)
				{
					quoteCache2.ResetCaches(true);
				}
			}
			else if (propMsg.name == "finishblocktransfer")
			{
				// Everything up to IsReady = true runs before the ready event, so handlers of
				// BlockTransferFinished see the new rule settings, linked account plans and user.
				HistoryProvider.ClearVendorHistory(RouteName);
				if (TradeConnection != null)
				{
					ignoreTradeSessionTime = TradeConnection.GetRuleDoubleForAccount("FUNCTION_IGNORE_TRADE_SESSION_TIME", null) == 1.0;
					plInQuoteCurrency = TradeConnection.GetRuleDoubleForAccount("FUNCTION_PL_IN_QUOTE_CURRENCY", null) == 1.0;
				}
				Utils.LastSyncTime = Utils.ServerTime;
				allowTrailingStopOnQuote = Rules.isAllowedForMyUser("FUNCTION_UPDATE_TRAILING_STOP_ON_NEWQUOTE");
				// Example: a missing or zero rule gives a RetryCount of 100, while a rule value of
				// 25 gives 25.
				int num = (int)Rules.getRuleDoubleValue("FUNCTION_LIMIT_OPTIONS_SERIES").GetValueOrDefault();
				Utils.RetryCount = ((num != 0) ? num : 100);
				Utils.RefreshIntervalSeconds = (int)Rules.getRuleDoubleValue("FUNCTION_OPTIONS_SUBSCRIBING_DELAY").GetValueOrDefault();
				Utils.IsOffsetModeLocked = Rules.IsAllowed("FUNCTION_ALWAYS_ALLOW_EXTENDED_SESSIONS");
				_ = ProductTypes.Count;
				// ShowProductType depends on the product types the risk plans marked;
				// EnsureActiveProductType then moves the active type into that list when needed.
				Utils.ShowProductType = RiskPlan.IsUseProductType(ProductTypes);
				EnsureActiveProductType();
				Utils.ActiveDisplayMode = (Utils.DisplayMode)(int)Rules.getRuleDoubleValue("FUNCTION_FORCE_SLTP_MODE").GetValueOrDefault();
				Utils.LastSymbol = Rules.GetRuleValue("DOUBLE_FORMAT");
				Utils.ResolveDoubleFormat(Rules, ref NumberFormatter.format);
				// Applied only when the route is not the tester route; IsSecure is true when fewer
				// than two accounts are cached.
				if (routeName != LorbeVik.Cache.Routes.RouteNames.TESTER.ToString())
				{
					Utils.IsRightToLeft = true;
					Utils.IsSecure = accountCache.GetAccounts().Count < 2;
				}
				positionOrderCache.UpdatePositionsState();
				if (TradeConnection != null)
				{
					TradeConnection.RefreshAssets();
					TradeConnection.UpdateActiveVendor();
				}
				// When no login has arrived as a property, the vendor stream is asked for its
				// properties, which ApplyLoginParams applies; this also sets isLoggedIn.
				if (string.IsNullOrEmpty(LoginInfo.Login) && VendorStream != null)
				{
					ApplyLoginParams(GetVendorProperties(VendorStream));
				}
				// The user is looked up by login after any login from the vendor properties has
				// been applied, and the plans are linked before LoginInfo gets the user.
				User user = accountCache.FindUserByLogin(LoginInfo.Login);
				AssignAccountPlans();
				LoginInfo.SetUser(user, routeName == LorbeVik.Cache.Routes.RouteNames.TESTER.ToString());
				// Setting IsReady raises the ready event once; any earlier loading thread is then
				// stopped before a new one starts FinishDataLoading.
				IsReady = true;
				StopLoadingThread();
				loadingThread = ThreadRunner.StartBackground(FinishDataLoading);
			}
			else if (propMsg.name == "serverTimeZone")
			{
				// int.Parse throws on non-integer text, which ends this call without changing
				// serverTimeZone.
				int num2 = int.Parse(propMsg.value);
				serverTimeZone = num2;
			}
			else if (propMsg.name == "serverTimeZoneId")
			{
				// Stores the id first, because the session's time zone methods run right after it.
				serverTimeZoneId = propMsg.value.ToString();
				TradeApplication.Instance.Session.ApplyTimeZone();
				TradeApplication.Instance.Session.SetServerTimeZone(serverTimeZoneId);
			}
			else if (propMsg.name == "baseCurrency")
			{
				BaseCurrency = propMsg.value;
			}
			else if (propMsg.name == "login")
			{
				LoginInfo.SetLogin(propMsg.value);
			}
			else if (propMsg.name == "IB_LOGIN")
			{
				// A null or empty value becomes an empty string; any other value is stored
				// trimmed.
				Utils.IbLogin = (string.IsNullOrEmpty(propMsg.value) ? "" : propMsg.value.Trim());
			}
			else
			{
				if (propMsg.name == "saveFilesOnServer")
				{
					return;
				}
				if (propMsg.name == "useCert")
				{
					// bool.Parse accepts only "true" or "false" in any case; other text throws.
					Utils.IsSplitterLocked = bool.Parse(propMsg.value);
				}
				else if (propMsg.name == "requestTimeOut")
				{
					// TryParse writes straight into the field and sets it to 0 when the text is
					// not an integer; on success int.Parse writes the same number again.
					if (int.TryParse(propMsg.value, out Utils.SelectedTabIndex))
					{
						Utils.SelectedTabIndex = int.Parse(propMsg.value);
					}
				}
				else if (propMsg.name == "MAX_PRECISION_ON_SERVER")
				{
					// Only positive values are applied; zero or negative values leave the current
					// maximum.
					int num3 = int.Parse(propMsg.value);
					if (num3 > 0)
					{
						Trading.Orders.CachedInstrument.MaxDecimalPlaces = num3;
					}
				}
				else if (propMsg.name == "FUNCTION_DIRECT_OPTIONS_SELECTING")
				{
					Utils.CurrentSession = (InstrumentMode)int.Parse(propMsg.value);
				}
				else if (propMsg.name == "FUNCTION_NON_FIXED_LIST")
				{
					instrumentCache.UseRemoteLookup = bool.Parse(propMsg.value);
				}
				else if (propMsg.name == "USE_ONE-TIME_PASSWORD")
				{
					Utils.IsEnabled = true;
				}
				else if (propMsg.name == "TRADING_UNLOCK_RESPONSE")
				{
					// A value of "true" turns Utils.IsEnabled off and raises TradingUnlocked with
					// HasChanged true; the event's sender is null.
					StatusEventArgs obj = new StatusEventArgs
					{
						HasChanged = bool.Parse(propMsg.value)
					};
					Utils.IsEnabled = !obj.HasChanged;
					tradingUnlocked?.Invoke(null, obj);
				}
				else if (propMsg.name == "AVAILABLE_NUMBER_OF_SNAPSHOT_REQUESTS")
				{
					rules.ApplyAvailableNumbersOfSnapshotRequests(propMsg);
				}
				else if (propMsg.name == "RULE")
				{
					rules.AddRule(propMsg);
					rulesChanged = true;
				}
				else if (propMsg.propertyKind == ErrorCodeB.FeatureFlag)
				{
					rules.AddFeautreFlag(propMsg);
					rulesChanged = true;
				}
				else
				{
					userProperties[propMsg.name] = propMsg.value;
				}
			}
		}

		/// <summary>
		/// Example: with ProductTypes [Delivery] and an active General, the active type becomes
		/// Delivery. An empty list leaves the active type as it is.
		/// </summary>
		private void EnsureActiveProductType()
		{
			List<ProductType> list = ProductTypes;
			if (list.Count != 0 && !list.Contains(Utils.ActiveProductType))
			{
				Utils.ActiveProductType = list[0];
			}
		}

		private EventHandler blockTransferFinished;

		public event EventHandler BlockTransferFinished
		{
			add
			{
				EventHandler eventHandler = blockTransferFinished;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref blockTransferFinished, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = blockTransferFinished;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref blockTransferFinished, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		public ConcurrentDictionary<int, Session> sessions = new ConcurrentDictionary<int, Session>();

		/// <summary>
		/// Returns null for an unknown calendar id.
		/// </summary>
		public Session GetSession(int id)
		{
			Session value = null;
			sessions.TryGetValue(id, out value);
			return value;
		}

		/// <summary>
		/// Creates the session the first time its calendar id appears, then updates it from the
		/// message and hands it to the instrument cache, so repeated messages update one Session
		/// object.
		/// </summary>
		private void ApplySessionMessage(SessionCalendarMessage msg)
		{
			try
			{
				Session session = GetSession(msg.CalendarId);
				if (session == null)
				{
					session = new Session(msg.CalendarId, msg.CalendarName);
					sessions[session.Id] = session;
				}
				session.UpdateByMessage(msg);
				instrumentCache.ApplySession(session);
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		public delegate void MessageReceivedHandler(OvernightMarginMessage msg);

		public List<OvernightMarginMessage> pendingChatMessages = new List<OvernightMarginMessage>();

		private MessageReceivedHandler messageReceived;

		public event MessageReceivedHandler MessageReceived
		{
			add
			{
				MessageReceivedHandler handler = messageReceived;
				MessageReceivedHandler handler2;
				do
				{
					handler2 = handler;
					MessageReceivedHandler value2 = (MessageReceivedHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref messageReceived, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				MessageReceivedHandler handler = messageReceived;
				MessageReceivedHandler handler2;
				do
				{
					handler2 = handler;
					MessageReceivedHandler value2 = (MessageReceivedHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref messageReceived, value2, handler2);
				}
				while (handler != handler2);
			}
		}

		/// <summary>
		/// With no subscriber attached, the message is kept in pendingChatMessages instead of being
		/// dispatched.
		/// </summary>
		private void HandleOvernightMargin(OvernightMarginMessage msg)
		{
			if (this.messageReceived != null)
			{
				this.messageReceived(msg);
			}
			else
			{
				pendingChatMessages.Add(msg);
			}
		}

		private AccountsEventHandler accountsUpdated;

		public event AccountsEventHandler AccountsUpdated
		{
			add
			{
				AccountsEventHandler handler = accountsUpdated;
				AccountsEventHandler handler2;
				do
				{
					handler2 = handler;
					AccountsEventHandler value2 = (AccountsEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref accountsUpdated, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				AccountsEventHandler handler = accountsUpdated;
				AccountsEventHandler handler2;
				do
				{
					handler2 = handler;
					AccountsEventHandler value2 = (AccountsEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref accountsUpdated, value2, handler2);
				}
				while (handler != handler2);
			}
		}

		protected void RaiseAccountsUpdated(object[] accs)
		{
			if (accountsUpdated != null)
			{
				accountsUpdated(this, accs);
			}
		}

		/// <summary>
		/// Skipped while there is no vendor stream or it is disconnected. A recalculation that
		/// throws is logged and raises no event; otherwise the result is passed on as an array of
		/// accounts.
		/// </summary>
		private void RecalculateBalances()
		{
			if (VendorStream == null || !VendorStream.Connected)
			{
				return;
			}
			object obj = null;
			try
			{
				obj = positionOrderCache.RecalculateAccountTotals();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex, "InvokeRecalculateBalances()");
				obj = null;
			}
			if (obj != null)
			{
				RaiseAccountsUpdated((object[])obj);
			}
		}

		/// <summary>
		/// Does nothing until the cache is ready; then it recalculates balances and runs
		/// SyncCallback if rules changed.
		/// </summary>
		public virtual void Syncronizer()
		{
			if (isReady)
			{
				RecalculateBalances();
				if (rulesChanged && SyncCallback != null)
				{
					SyncCallback();
					rulesChanged = false;
				}
			}
		}

		/// <summary>
		/// Raises BlockTransferFinished first, then recalculates symbols and refreshes the
		/// connection's layers.
		/// </summary>
		protected void RaiseReady()
		{
			blockTransferFinished?.Invoke(this, EventArgs.Empty);
			positionOrderCache.RecalculateSymbols();
			TradeConnection?.LayerStore.Refresh();
		}

		private bool isReady;

		public bool IsReady
		{
			get
			{
				return isReady;
			}
			// Only a change from false to true raises the ready steps: false to true raises them,
			// true to true and true to false do not.
			set
			{
				if (!isReady && value)
				{
					RaiseReady();
				}
				isReady = value;
			}
		}

		private OrderExecutor orderExecutor;

		public OrderExecutor ConnectionManager => orderExecutor;

		private HighLowMessageEventHandler customMessageReceived;

		public event HighLowMessageEventHandler CustomMessageReceived
		{
			add
			{
				HighLowMessageEventHandler handler = customMessageReceived;
				HighLowMessageEventHandler handler2;
				do
				{
					handler2 = handler;
					HighLowMessageEventHandler value2 = (HighLowMessageEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref customMessageReceived, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				HighLowMessageEventHandler handler = customMessageReceived;
				HighLowMessageEventHandler handler2;
				do
				{
					handler2 = handler;
					HighLowMessageEventHandler value2 = (HighLowMessageEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref customMessageReceived, value2, handler2);
				}
				while (handler != handler2);
			}
		}

		/// <summary>
		/// Sets the message's bounds to this cache before handlers see it; a null message is
		/// ignored, and a handler exception is logged instead of reaching the caller.
		/// </summary>
		public void RaiseCustomMessage(HighLowDataMessage message)
		{
			try
			{
				if (message != null)
				{
					message.bounds = this;
					customMessageReceived?.Invoke(this, message);
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		private TopListMessageEventHandler serviceMessageReceived;

		public event TopListMessageEventHandler ServiceMessageReceived
		{
			add
			{
				TopListMessageEventHandler handler = serviceMessageReceived;
				TopListMessageEventHandler handler2;
				do
				{
					handler2 = handler;
					TopListMessageEventHandler value2 = (TopListMessageEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref serviceMessageReceived, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				TopListMessageEventHandler handler = serviceMessageReceived;
				TopListMessageEventHandler handler2;
				do
				{
					handler2 = handler;
					TopListMessageEventHandler value2 = (TopListMessageEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref serviceMessageReceived, value2, handler2);
				}
				while (handler != handler2);
			}
		}

		public void HandleServiceMessage(TopListMessage message)
		{
			try
			{
				if (message != null)
				{
					serviceMessageReceived?.Invoke(this, message);
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		private AccountOperationEventHandler accountOperation;

		public event AccountOperationEventHandler AccountOperation
		{
			add
			{
				AccountOperationEventHandler handler = accountOperation;
				AccountOperationEventHandler handler2;
				do
				{
					handler2 = handler;
					AccountOperationEventHandler value2 = (AccountOperationEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref accountOperation, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				AccountOperationEventHandler handler = accountOperation;
				AccountOperationEventHandler handler2;
				do
				{
					handler2 = handler;
					AccountOperationEventHandler value2 = (AccountOperationEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref accountOperation, value2, handler2);
				}
				while (handler != handler2);
			}
		}

		protected void RaiseAccountOperation(AccountOperationMessage message)
		{
			if (message != null)
			{
				this.accountOperation?.Invoke(this, message);
			}
		}

		/// <summary>
		/// Trackers are kept per plan id. An entry under that id that is not an InterestTracker is
		/// replaced by a new tracker, and the message is then applied to it.
		/// </summary>
		protected void UpdateFundamentals(InterestsOnBalanceMessage message)
		{
			if (message == null)
			{
				return;
			}
			if (!(fundamentalInfos[message.PlanId] is InterestTracker tracker))
			{
				tracker = new InterestTracker();
				fundamentalInfos[message.PlanId] = tracker;
			}
			tracker.Apply(message);
		}

		public Hashtable fundamentalInfos = new Hashtable();

		private FundamentalInfoEventHandler fundamentalReceived;

		public event FundamentalInfoEventHandler FundamentalReceived
		{
			add
			{
				FundamentalInfoEventHandler handler = fundamentalReceived;
				FundamentalInfoEventHandler handler2;
				do
				{
					handler2 = handler;
					FundamentalInfoEventHandler value2 = (FundamentalInfoEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref fundamentalReceived, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				FundamentalInfoEventHandler handler = fundamentalReceived;
				FundamentalInfoEventHandler handler2;
				do
				{
					handler2 = handler;
					FundamentalInfoEventHandler value2 = (FundamentalInfoEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref fundamentalReceived, value2, handler2);
				}
				while (handler != handler2);
			}
		}

		protected void RaiseFundamental(MarketMessageBase fundamentInfo)
		{
			if (fundamentalReceived != null)
			{
				fundamentalReceived(this, fundamentInfo);
			}
		}

		/// <summary>
		/// These tables are keyed by message Symbol. HandleOrderMessage fills most of them and the
		/// Get methods below read them, each filtering by message type.
		/// </summary>
		public IndexedHashtable instrumentItems = IndexedHashtable.Synchronized(new IndexedHashtable());

		public IndexedHashtable orderItems = IndexedHashtable.Synchronized(new IndexedHashtable());

		public IndexedHashtable optionOrders = IndexedHashtable.Synchronized(new IndexedHashtable());

		public IndexedHashtable spreadItems = IndexedHashtable.Synchronized(new IndexedHashtable());

		public IndexedHashtable futureItems = IndexedHashtable.Synchronized(new IndexedHashtable());

		public IndexedHashtable accountItems = IndexedHashtable.Synchronized(new IndexedHashtable());

		public IndexedHashtable accountOperations = IndexedHashtable.Synchronized(new IndexedHashtable());

		public IndexedHashtable futureOrders = IndexedHashtable.Synchronized(new IndexedHashtable());

		public IndexedHashtable securityItems = IndexedHashtable.Synchronized(new IndexedHashtable());

		public readonly NewsSubscriptions tradeSessionManager;

		private EventHandler staticDataChanged;

		public event EventHandler StaticDataChanged
		{
			add
			{
				EventHandler eventHandler = staticDataChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref staticDataChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = staticDataChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref staticDataChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		protected void RaiseStaticDataChanged()
		{
			if (staticDataChanged != null)
			{
				staticDataChanged(this, null);
			}
		}

		/// <summary>
		/// The width selects both the message type and the table. 0 stores a PriceChangeMessage in
		/// orderItems, 7 an EconomicEventMessage in optionOrders, 3 an OrderBookMessage and 8 a
		/// TurnoverMessage. 4, 5 and 6 store BrokerTransactionMessages in futureItems, spreadItems
		/// and accountItems. Any other width stores a base message in instrumentItems.
		/// </summary>
		public void HandleOrderMessage(ParameterSetMessage message)
		{
			try
			{
				if (message == null)
				{
					return;
				}
				IndexedHashtable indexedHashtable = null;
				MarketMessageBase marketMessage = null;
				switch (message.width)
				{
				case 0:
					marketMessage = new PriceChangeMessage(message);
					indexedHashtable = orderItems;
					break;
				case 7:
					marketMessage = new EconomicEventMessage(message);
					indexedHashtable = optionOrders;
					break;
				case 3:
					marketMessage = new OrderBookMessage(message);
					indexedHashtable = instrumentItems;
					// An empty symbol becomes "1", so every such message with no symbol shares one
					// entry in its table.
					if (marketMessage.Symbol == "")
					{
						marketMessage.Symbol = "1";
					}
					break;
				case 8:
					marketMessage = new TurnoverMessage(message);
					indexedHashtable = securityItems;
					if (marketMessage.Symbol == "")
					{
						marketMessage.Symbol = "1";
					}
					break;
				default:
					switch (message.width)
					{
					case 4:
					case 5:
					case 6:
						marketMessage = new BrokerTransactionMessage(message);
						switch (message.width)
						{
						case 4:
							indexedHashtable = futureItems;
							break;
						case 5:
							indexedHashtable = spreadItems;
							break;
						case 6:
							indexedHashtable = accountItems;
							break;
						}
						break;
					default:
						marketMessage = new MarketMessageBase(message);
						indexedHashtable = instrumentItems;
						break;
					}
					break;
				}
				if (marketMessage != null && indexedHashtable != null)
				{
					// A known symbol copies the new data into the stored object, keeping
					// references held elsewhere and raising no event; only a new symbol is stored
					// and raised through FundamentalReceived.
					if (indexedHashtable.ContainsKey(marketMessage.Symbol))
					{
						((MarketMessageBase)indexedHashtable[marketMessage.Symbol]).CopyFrom(marketMessage);
					}
					else
					{
						indexedHashtable[marketMessage.Symbol] = marketMessage;
						RaiseFundamental(marketMessage);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Returns only entries that are CompanyProfile objects; on an error the items collected so
		/// far are returned after logging.
		/// </summary>
		public List<CompanyProfile> GetAccountOperations()
		{
			List<CompanyProfile> list = new List<CompanyProfile>();
			try
			{
				if (accountOperations == null)
				{
					return list;
				}
				foreach (string key in accountOperations.Keys)
				{
					if (accountOperations[key] is CompanyProfile)
					{
						list.Add((CompanyProfile)accountOperations[key]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		public List<CalendarRecord> GetFutureOrders()
		{
			List<CalendarRecord> list = new List<CalendarRecord>();
			try
			{
				if (futureOrders == null)
				{
					return list;
				}
				foreach (string key in futureOrders.Keys)
				{
					if (futureOrders[key] is CalendarRecord)
					{
						list.Add((CalendarRecord)futureOrders[key]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		/// <summary>
		/// Both bounds are inclusive. Example: a range from the first to the fifth of a month keeps
		/// records dated exactly on the first and on the fifth.
		/// </summary>
		public List<CalendarRecord> GetFutureOrdersByDate(DateTime fromDate, DateTime toDate)
		{
			List<CalendarRecord> list = new List<CalendarRecord>();
			try
			{
				List<CalendarRecord> list2 = GetFutureOrders();
				for (int i = 0; i < list2.Count; i++)
				{
					if (list2[i].Date >= fromDate && list2[i].Date <= toDate)
					{
						list.Add(list2[i]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		public List<PriceChangeMessage> GetOrderItems()
		{
			List<PriceChangeMessage> list = new List<PriceChangeMessage>();
			try
			{
				if (orderItems == null)
				{
					return list;
				}
				foreach (string key in orderItems.Keys)
				{
					if (orderItems[key] is PriceChangeMessage)
					{
						list.Add((PriceChangeMessage)orderItems[key]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		public List<EconomicEventMessage> GetOptionOrders()
		{
			List<EconomicEventMessage> list = new List<EconomicEventMessage>();
			try
			{
				if (optionOrders == null)
				{
					return list;
				}
				foreach (string key in optionOrders.Keys)
				{
					if (optionOrders[key] is EconomicEventMessage)
					{
						list.Add((EconomicEventMessage)optionOrders[key]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		public List<EconomicEventMessage> GetOptionOrdersByDate(DateTime fromDate, DateTime toDate)
		{
			List<EconomicEventMessage> list = new List<EconomicEventMessage>();
			try
			{
				List<EconomicEventMessage> list2 = GetOptionOrders();
				for (int i = 0; i < list2.Count; i++)
				{
					if (list2[i].Date >= fromDate && list2[i].Date <= toDate)
					{
						list.Add(list2[i]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		public List<BrokerTransactionMessage> GetSpreadItems()
		{
			List<BrokerTransactionMessage> list = new List<BrokerTransactionMessage>();
			try
			{
				if (spreadItems == null)
				{
					return list;
				}
				foreach (string key in spreadItems.Keys)
				{
					if (spreadItems[key] is BrokerTransactionMessage)
					{
						list.Add((BrokerTransactionMessage)spreadItems[key]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		public List<BrokerTransactionMessage> GetAccountItems()
		{
			List<BrokerTransactionMessage> list = new List<BrokerTransactionMessage>();
			try
			{
				if (accountItems == null)
				{
					return list;
				}
				foreach (string key in accountItems.Keys)
				{
					if (accountItems[key] is BrokerTransactionMessage)
					{
						list.Add((BrokerTransactionMessage)accountItems[key]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		public List<BrokerTransactionMessage> GetFutureItems()
		{
			List<BrokerTransactionMessage> list = new List<BrokerTransactionMessage>();
			try
			{
				if (futureItems == null)
				{
					return list;
				}
				foreach (string key in futureItems.Keys)
				{
					if (futureItems[key] is BrokerTransactionMessage)
					{
						list.Add((BrokerTransactionMessage)futureItems[key]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		/// <summary>
		/// instrumentItems also holds base messages from unlisted widths; the type test leaves
		/// those out and returns only OrderBookMessage entries.
		/// </summary>
		public List<OrderBookMessage> GetInstrumentItems()
		{
			List<OrderBookMessage> list = new List<OrderBookMessage>();
			try
			{
				if (instrumentItems == null)
				{
					return list;
				}
				foreach (string key in instrumentItems.Keys)
				{
					if (instrumentItems[key] is OrderBookMessage)
					{
						list.Add((OrderBookMessage)instrumentItems[key]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		public List<TurnoverMessage> GetSecurityItems()
		{
			List<TurnoverMessage> list = new List<TurnoverMessage>();
			try
			{
				if (securityItems == null)
				{
					return list;
				}
				foreach (string key in securityItems.Keys)
				{
					if (securityItems[key] is TurnoverMessage)
					{
						list.Add((TurnoverMessage)securityItems[key]);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
			return list;
		}

		/// <summary>
		/// The plan tables below are filled by their Apply methods from messages;
		/// AssignAccountPlans and the Find methods look accounts' plans up in them by id.
		/// </summary>
		private ConcurrentDictionary<int, SpreadPlan> spreadPlans = new ConcurrentDictionary<int, SpreadPlan>();

		private ConcurrentDictionary<long, CrossratesPlan> crossratesPlans = new ConcurrentDictionary<long, CrossratesPlan>();

		private ConcurrentDictionary<long, RiskPlan> riskPlans = new ConcurrentDictionary<long, RiskPlan>();

		private ConcurrentDictionary<long, AccountInfo> swapPlans = new ConcurrentDictionary<long, AccountInfo>();

		private ConcurrentDictionary<long, SequencedState> chargingPlans = new ConcurrentDictionary<long, SequencedState>();

		/// <summary>
		/// Keyed by group code, which FindUserPin looks up as the pin; a later message for the same
		/// code replaces the stored group.
		/// </summary>
		private Dictionary<string, MamGroupMessage> mamGroups = new Dictionary<string, MamGroupMessage>();

		internal SpreadPlan FindSpreadPlan(int id)
		{
			spreadPlans.TryGetValue(id, out var value);
			return value;
		}

		internal CrossratesPlan FindCrossratesPlan(long id)
		{
			crossratesPlans.TryGetValue(id, out var value);
			return value;
		}

		internal RiskPlan FindRiskPlan(long id)
		{
			riskPlans.TryGetValue(id, out var value);
			return value;
		}

		internal AccountInfo FindSwapPlan(long id)
		{
			swapPlans.TryGetValue(id, out var value);
			return value;
		}

		internal SequencedState FindChargingPlan(long id)
		{
			chargingPlans.TryGetValue(id, out var value);
			return value;
		}

		public RiskPlan[] GetRiskPlans()
		{
			return riskPlans.Values.ToArray();
		}

		private Action pinChanged;

		internal event Action PinChanged
		{
			add
			{
				Action action = pinChanged;
				Action action2;
				do
				{
					action2 = action;
					Action value2 = (Action)Delegate.Combine(action2, value);
					action = System.Threading.Interlocked.CompareExchange(ref pinChanged, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				Action action = pinChanged;
				Action action2;
				do
				{
					action2 = action;
					Action value2 = (Action)Delegate.Remove(action2, value);
					action = System.Threading.Interlocked.CompareExchange(ref pinChanged, value2, action2);
				}
				while (action != action2);
			}
		}

		/// <summary>
		/// Returns null for a null or empty pin without touching the dictionary.
		/// </summary>
		internal MamGroupMessage FindUserPin(string userPin)
		{
			MamGroupMessage value = null;
			if (!string.IsNullOrEmpty(userPin))
			{
				mamGroups.TryGetValue(userPin, out value);
			}
			return value;
		}

		/// <summary>
		/// Before the cache is ready, every message builds a fresh plan that replaces any stored
		/// one, and accounts are linked later by AssignAccountPlans. Once ready, a new plan id is
		/// created and linked at once to every account with that id, with an update notice for
		/// each. A known plan is re-initialised in place, so accounts keep their reference.
		/// </summary>
		private void ApplySpreadPlan(CommissionPlanMessage message)
		{
			try
			{
				if (!IsReady)
				{
					SpreadPlan spreadPlan = new SpreadPlan(this);
					spreadPlan.InitBy(message, this);
					spreadPlans[message.planId] = spreadPlan;
					return;
				}
				if (!spreadPlans.TryGetValue(message.planId, out var value))
				{
					spreadPlans[message.planId] = value = new SpreadPlan(this);
					value.InitBy(message, this);
					// The accounts are copied into an array first, so the loop works on a snapshot
					// while accounts are updated and notified.
					Account[] array = new Account[accountCache.GetAccounts().Count];
					accountCache.GetAccounts().CopyTo(array, 0);
					Account[] array2 = array;
					foreach (Account account in array2)
					{
						if (account.SpreadPlanId == message.planId)
						{
							account.SpreadPlan = value;
							accountCache.NotifyAccountUpdated(account);
						}
					}
				}
				else
				{
					value.InitBy(message, this);
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Updates a known plan in place, so accounts holding it see the change; an unknown id gets
		/// a new plan linked to this cache.
		/// </summary>
		private void ApplyCrossratesPlan(CrossRatesPlanMessage message)
		{
			if (crossratesPlans.TryGetValue(message.PlanId, out var value))
			{
				value.Update(message);
			}
			else
			{
				crossratesPlans[message.PlanId] = new CrossratesPlan(message, this);
			}
		}

		/// <summary>
		/// Each item marks its product type as present; nothing but ResetProductTypes sets one back
		/// to false. The plan is updated before both notifications fire, so handlers see its new
		/// state.
		/// </summary>
		private void ApplyRiskPlan(RiskPlanMessage message)
		{
			if (!riskPlans.TryGetValue(message.PlanId, out var value))
			{
				value = (riskPlans[message.PlanId] = new RiskPlan());
			}
			foreach (RiskPlanData riskPlanList in message.PlanItems)
			{
				productTypes[riskPlanList.Item.ProductType] = true;
			}
			value.Update(this, message);
			RiskPlanUpdated?.Invoke();
			RiskPlanChanged?.Invoke(value);
		}

		private void ApplySwapPlan(SwapPlanMessage message)
		{
			if (!swapPlans.TryGetValue(message.PlanId, out var value))
			{
				value = (swapPlans[message.PlanId] = new AccountInfo());
			}
			value.Update(message);
		}

		private void ApplyChargingPlan(ChargingPlanMessage message)
		{
			if (!chargingPlans.TryGetValue(message.PlanId, out var value))
			{
				value = (chargingPlans[message.PlanId] = new SequencedState());
			}
			value.CopyFrom(message);
		}

		/// <summary>
		/// Replaces any stored group with the same code and then tells PinChanged subscribers.
		/// </summary>
		private void ApplyMamGroup(MamGroupMessage message)
		{
			mamGroups[message.GroupCode] = message;
			pinChanged?.Invoke();
		}

		/// <summary>
		/// The spread plan is always looked up again, becoming null when the id is unknown. The
		/// other plans are filled in only while the account has none. Example: an account that
		/// already holds a risk plan keeps it even if riskPlans now has another plan under its id.
		/// </summary>
		private void AssignAccountPlans()
		{
			Account[] array = new Account[accountCache.GetAccounts().Count];
			accountCache.GetAccounts().CopyTo(array, 0);
			Account[] array2 = array;
			foreach (Account account in array2)
			{
				account.SpreadPlan = FindSpreadPlan(account.SpreadPlanId);
				if (account.CommissionPlan == null)
				{
					account.CommissionPlan = PositionCache.GetPlan(account.CommisionId);
				}
				if (account.CrossratesPlan == null)
				{
					account.CrossratesPlan = FindCrossratesPlan(account.CrossratesPlanId);
				}
				if (account.RiskPlan == null)
				{
					account.RiskPlan = FindRiskPlan(account.RiskPlanId);
				}
				if (account.SwapPlan == null)
				{
					account.SwapPlan = FindSwapPlan(account.SwapPlanId);
				}
				if (account.ChargingPlan == null)
				{
					account.ChargingPlan = FindChargingPlan(account.ChargingPlanId);
				}
			}
		}

		/// <summary>
		/// Needs both ids and a risk plan id that parses as a long. An unknown plan id still stores
		/// the new id but sets RiskPlan to null, and AccountChanged is raised either way.
		/// </summary>
		internal void SetAccountRiskPlan(string accountId, string riskPlanId)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(riskPlanId))
			{
				return;
			}
			Account account = AccountCache.FindAccountById(accountId);
			if (account != null && long.TryParse(riskPlanId, out var result))
			{
				account.RiskPlanId = result;
				account.RiskPlan = FindRiskPlan(result);
				accountChanged?.Invoke(account);
			}
		}

		private ConcurrentDictionary<int, Asset> assets = new ConcurrentDictionary<int, Asset>();

		private ConcurrentDictionary<string, int> assetIdsByName = new ConcurrentDictionary<string, int>();

		/// <summary>
		/// Returns a copied array, so callers can enumerate it while the asset table changes.
		/// </summary>
		public Asset[] GetAssets()
		{
			Asset[] array = new Asset[assets.Count];
			assets.Values.CopyTo(array, 0);
			return array;
		}

		/// <summary>
		/// A null type returns every asset name; a given type keeps only the assets of that type.
		/// </summary>
		public List<string> GetAssetNames(AssetType? type = null)
		{
			Asset[] array = GetAssets();
			List<string> list = ((array != null) ? new List<string>() : null);
			if (array != null)
			{
				for (int i = 0; i < array.Length; i++)
				{
					if (!type.HasValue || array[i].Type == type.GetValueOrDefault())
					{
						list.Add(array[i].Name);
					}
				}
			}
			return list;
		}

		public Asset FindAsset(int id)
		{
			Asset value = null;
			assets.TryGetValue(id, out value);
			return value;
		}

		/// <summary>
		/// Looks up the id by name and then the asset by id; a null name makes ConcurrentDictionary
		/// throw ArgumentNullException.
		/// </summary>
		public Asset FindAssetByName(string name)
		{
			if (assetIdsByName.TryGetValue(name, out var value) && assets.TryGetValue(value, out var value2))
			{
				return value2;
			}
			return null;
		}

		/// <summary>
		/// For a buy, or for any future or option, the asset is found by the instrument's Exp2
		/// name; otherwise by its Exp1 name. Null when no assets are loaded or the instrument is
		/// null.
		/// </summary>
		public Asset FindAssetForInstrument(IInstrument instrument, bool isBuy)
		{
			Asset[] array = GetAssets();
			if (array == null || array.Length == 0)
			{
				return null;
			}
			if (instrument != null && (isBuy || instrument.isFutureOrOption()))
			{
				return FindAssetByName(instrument.Exp2);
			}
			if (instrument != null)
			{
				return FindAssetByName(instrument.Exp1);
			}
			return null;
		}

		public AssetBalance GetAssetBalance(Account account, IInstrument instrument, bool isBuy)
		{
			if (account == null)
			{
				return null;
			}
			return account.GetAssetBalanceCorrect(instrument, isBuy);
		}

		public Asset GetBaseAsset()
		{
			return FindAssetByName(BaseCurrency);
		}

		public void ClearAssets()
		{
			assets.Clear();
			assetIdsByName.Clear();
		}

		private Dictionary<string, string> keyValueMap = new Dictionary<string, string>();

		/// <summary>
		/// HandleStopConnect takes this lock with TryEnter, so a stop-connect that arrives while
		/// another is being handled is dropped, not queued.
		/// </summary>
		private object connectLock = new object();

		protected ArrayList cachedNodes = new ArrayList();

		/// <summary>
		/// Keyed by the request id of InstrumentsMessage, which FindQuoteRouteInfo looks up as a
		/// route or quote route id.
		/// </summary>
		private ConcurrentDictionary<int, InstrumentCollection> instrumentCollections = new ConcurrentDictionary<int, InstrumentCollection>();

		private EventHandler<MessageHolder> newMessageReceived;

		/// <summary>
		/// Messages with codes not listed are ignored. Most cases cast directly, so a message whose
		/// type does not match its code throws to the caller. Codes 13, 39 and 45 swallow any
		/// exception.
		/// </summary>
		public void newMessage(object sender, Message message)
		{
			StringMapMessage stringMapMessage;
			switch (message.Code)
			{
			case 2:
				instrumentCache.CreateInstrumentFromMessage((InstrumentMessage)message);
				break;
			case 31:
				instrumentTypeRepository.UpdateType((InstrumentTypeMessage)message);
				break;
			case 41:
				OrderCache.Register((GroupMessage)message);
				break;
			case 14:
				accountCache.OnAccountUpdate((TradingRequestMessage)message);
				break;
			case 78:
				TradeLogCache.Update((PositionMessage2)message);
				break;
			case 446:
				accountCache.OnOmnibusMessage((OmnibusAccountMessage)message);
				break;
			case 88:
				RaiseAccountOperation((AccountOperationMessage)message);
				break;
			case 423:
				UpdateFundamentals((InterestsOnBalanceMessage)message);
				break;
			case 301:
				AddTextMessage((TextMessage)message);
				break;
			case 174:
				// The map is replaced only when the message carries values; a message without
				// values keeps the previous map.
				stringMapMessage = (message as StringMapMessage);
				if (stringMapMessage != null && stringMapMessage.Values != null)
				{
					keyValueMap = stringMapMessage.Values;
				}
				break;
			case 314:
				HandleServerProperty((PropertyMessage)message);
				break;
			case 302:
				tradeSessionManager.PublishNews((NewsMessage)message);
				break;
			case 27:
				positionOrderCache.AddOpenOrder((OpenOrderMessage)message);
				break;
			case 405:
				positionOrderCache.ChangeOrderStatus((OrderStatusMessage)message);
				break;
			case 17:
				positionOrderCache.AddPosition((PositionMessage)message);
				break;
			case 26:
				positionOrderCache.CancelOrder((OrderDialogMessage)message);
				break;
			case 18:
				positionOrderCache.ClosePosition((ClosePositionMessage)message);
				break;
			case 313:
				HandleAdditionalProperty((DetailMessage)message);
				break;
			case 50:
				priceFeedSource.ProcessTrade((TradeMessage)message);
				break;
			case 110:
				ProcessChatGroupMessage((DetailRequestMessage)message);
				break;
			case 13:
				try
				{
					OnMarginCall((StopOutMessage)message);
				}
				catch
				{
				}
				break;
			case 39:
				try
				{
					OrderRequestMessage scm = (OrderRequestMessage)message;
					// A message with no account, or one whose account equals its order id, starts
					// stop-connect handling on a background thread unless a refresh is under way.
					// Any other message only goes through the multi-login check on this thread.
					if (string.IsNullOrEmpty(scm.Account) || scm.Account == scm.OrderId)
					{
						if (!Utils.IsRefreshing)
						{
							ThreadRunner.StartBackground(HandleStopConnect, message);
						}
					}
					else
					{
						HandleMultiLoginPolicy(scm);
					}
				}
				catch
				{
				}
				break;
			case 45:
				try
				{
					ParameterSetMessage message2 = (ParameterSetMessage)message;
					HandleOrderMessage(message2);
				}
				catch
				{
				}
				break;
			case 409:
			{
				CommissionPlanMessage message3 = message as CommissionPlanMessage;
				if (message3 == null)
				{
					break;
				}
				// Commission plans go to the plan cache and spread plans to ApplySpreadPlan; other
				// plan types and messages of another type are ignored.
				if (message3.planType == CommissionPlanType.Commission)
				{
					planCache.ApplyPlanMessage(message3);
				}
				else if (message3.planType == CommissionPlanType.Spread)
				{
					ApplySpreadPlan(message3);
				}
				break;
			}
			case 85:
				ApplySessionMessage((SessionCalendarMessage)message);
				break;
			case 86:
				HandleOvernightMargin((OvernightMarginMessage)message);
				break;
			case 87:
				crossRatesCache.Update((CrossRatesMessage)message);
				break;
			case 414:
			{
				AssetTypeMessage assetMessage = (AssetTypeMessage)message;
				Asset value = null;
				// Assets are keyed by MinValue. A known asset is refilled in place and keeps its
				// name index entry. A new one is added to the name index with TryAdd, so a name
				// already indexed keeps pointing at its first id. RaiseAssetChanged fires only
				// once the cache is ready.
				if (assets.TryGetValue(assetMessage.MinValue, out value))
				{
					value.FillByMessage(assetMessage);
				}
				else
				{
					value = new Asset(assetMessage);
					assets[assetMessage.MinValue] = value;
					assetIdsByName.TryAdd(value.Name, value.Id);
				}
				RaiseAssetChanged(value);
				break;
			}
			case 415:
				ApplyCrossratesPlan((CrossRatesPlanMessage)message);
				break;
			case 417:
				ApplyRiskPlan((RiskPlanMessage)message);
				break;
			case 477:
				planRateCache.ApplyMessage((CustodialPlanMessage)message);
				break;
			case 416:
				ApplyMamGroup((MamGroupMessage)message);
				break;
			case 430:
				ApplySwapPlan((SwapPlanMessage)message);
				break;
			case 431:
				ApplyChargingPlan((ChargingPlanMessage)message);
				break;
			case 435:
				instrumentCache.ProcessYieldUpdate((YtmMessage)message);
				break;
			case 92:
				reportService.RegisterReports(message as ReportRequestMessage);
				break;
			case 443:
				HandleRiskWarning(message as RiskWarningMessage);
				break;
			case 95:
			case 96:
			case 97:
			case 99:
			case 100:
			case 101:
				quoteCache.HandleMessage(message);
				break;
			case 449:
			{
				Action<List<SymbolListItem>> action = symbolListChanged;
				if (action != null)
				{
					// Subscribers receive null when the message is not a
					// CbRateInformationResponseMessage.
					action((message as CbRateInformationResponseMessage)?.Rates);
				}
				break;
			}
			case 91:
				ApplyInstrumentsMessage(message as InstrumentsMessage);
				break;
			case 119:
				ApplySessionOperations(message as SessionOperationsMessage);
				break;
			case 105:
				routeProvider.UpdateRoute((RouteMessage)message);
				break;
			case 106:
				orderHistoryCache.OnOrderHistoryMessage((OrderDetailsMessage2)message);
				break;
			case 441:
				instrumentCache.ProcessInstrumentUpdate(message as InstrumentSnapshotMessage);
				break;
			case 124:
				instrumentCache.ProcessTradeSessionSwitch(message as ScopeMessage);
				break;
			case 442:
			{
				EventHandler<MessageHolder> handler = this.newMessageReceived;
				if (handler != null)
				{
					// The raw message is wrapped in a MessageHolder for NewMessageReceived
					// subscribers; with no subscriber it is dropped.
					MessageHolder e = new MessageHolder
					{
						Message = message
					};
					handler(this, e);
				}
				break;
			}
			case 123:
				BrandingManager.OnVendorMessage(message as KeyValueRequestMessage);
				break;
			case 482:
			{
				MetadataControlMessage metadataMessage = (MetadataControlMessage)message;
				// Only portfolio group metadata is handled; other metadata keys are ignored.
				if (metadataMessage.MetadataKey == MetadataScope.PortfolioGroup)
				{
					portfolioCache.HandleGroupUpdate(metadataMessage);
				}
				break;
			}
			case 483:
				AlertManager.Instance.HandleAlert((AlertMessage)message);
				break;
			case 463:
			case 464:
			case 467:
			case 468:
			case 469:
			case 475:
			case 481:
				portfolioCache.HandleMessage(message);
				break;
			case 125:
			case 129:
				productManager.Dispatch(message);
				break;
			case 492:
			case 493:
				externalLinkCache.ApplyMessage(message);
				break;
			case 494:
				instrumentCache.StoredData.ApplyCustomList((CustomListMessage)message);
				break;
			case 453:
			case 454:
			case 455:
			case 456:
			case 501:
			case 505:
			case 510:
				marketDepthCache.HandleMessage(message);
				break;
			case 509:
				EventCache.LoadPopupMessages((BmCounterMessage)message);
				break;
			case 546:
				RaiseCustomMessage(message as HighLowDataMessage);
				break;
			case 547:
				HandleServiceMessage(message as TopListMessage);
				break;
			}
		}

		public event EventHandler<MessageHolder> NewMessageReceived
		{
			add
			{
				EventHandler<MessageHolder> eventHandler = newMessageReceived;
				EventHandler<MessageHolder> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<MessageHolder> value2 = (EventHandler<MessageHolder>)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref newMessageReceived, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<MessageHolder> eventHandler = newMessageReceived;
				EventHandler<MessageHolder> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<MessageHolder> value2 = (EventHandler<MessageHolder>)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref newMessageReceived, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		private EventHandler<StatusEventArgs> tradingUnlocked;

		public event EventHandler<StatusEventArgs> TradingUnlocked
		{
			add
			{
				EventHandler<StatusEventArgs> eventHandler = tradingUnlocked;
				EventHandler<StatusEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<StatusEventArgs> value2 = (EventHandler<StatusEventArgs>)Delegate.Combine(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref tradingUnlocked, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler<StatusEventArgs> eventHandler = tradingUnlocked;
				EventHandler<StatusEventArgs> eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler<StatusEventArgs> value2 = (EventHandler<StatusEventArgs>)Delegate.Remove(eventHandler2, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref tradingUnlocked, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		public Dictionary<string, string> KeyValueMap => keyValueMap;

		/// <summary>
		/// Runs on a background thread. The connection is looked up by RouteName, and a second call
		/// returns at once while one is running. A partial disconnect re-registers the vendor and
		/// reconnects. Success skips the login screen; failure disconnects and switches the active
		/// connection, showing the login screen only if the switch returns a connection. Any other
		/// message just disconnects.
		/// </summary>
		private void HandleStopConnect(object stopConnectMessage)
		{
			if (!(stopConnectMessage is OrderRequestMessage requestMessage))
			{
				return;
			}
			VendorConnection connection = TradeApplication.Instance.Connections[RouteName];
			if (!Monitor.TryEnter(connectLock))
			{
				return;
			}
			try
			{
				bool showLogin = true;
				if (connection != null)
				{
					bool? isPartial = requestMessage.IsPartial;
					if (isPartial == true)
					{
						TradeConnection.ApplyActiveConnections(TradeApplication.Instance.Connections.ActiveConnections);
						TradeConnection.AddVendor(connection.Name);
						if (connection.Reconnect() == "connected.ok")
						{
							showLogin = false;
						}
						else
						{
							connection.Disconnect(requestMessage.Symbol);
							showLogin = TradeApplication.Instance.Connections.SwitchActiveConnection(connection.Name, true) != null;
						}
					}
					else
					{
						connection.Disconnect(requestMessage.Symbol);
					}
				}
				HandleMultiLoginPolicy(requestMessage);
				if (showLogin)
				{
					LoginScreenHandler.LoginRequested?.Invoke();
				}
			}
			catch
			{
			}
			finally
			{
				// Released in finally, so an exception in the handling cannot leave the lock held.
				Monitor.Exit(connectLock);
			}
		}

		private void HandleMultiLoginPolicy(OrderRequestMessage scm)
		{
			// Acts only on the multi-login policy error code. The message's Symbol is overwritten
			// with the translated text, which is then logged and shown in a warning box from any
			// thread.
			if (scm != null && scm.ErrorCode.HasValue)
			{
				if (scm.ErrorCode == ConnectionErrorCode.MultiLoginPolicy)
				{
					scm.Symbol = Localization2.Translate("logoutMessage.MultiPolicy.LastIsValid");
					LogEntry eventItem = new LogEntry(Utils.ServerUtcTime, "panel.EventLog.eventType.disconnect", scm.Symbol, QuoteField2.Disconnect);
					TradeApplication.Instance.TradeManager.ReportLog.AddEntry(eventItem);
					MessageBoxes.ShowMessageThreadSafe(scm.Symbol, Localization2.Translate("panel.EventLog.eventType.disconnect"), PromptButtons.OK, PromptIcon.Warning);
				}
			}
		}

		public void OnMarginCall(StopOutMessage marginCallMessage)
		{
		}

		public virtual void ProcessChatGroupMessage(DetailRequestMessage mess)
		{
		}

		public event ReportMessageEventHandler ChatGroupMessage
		{
			add
			{
				ReportMessageEventHandler handler = chatGroupMessage;
				ReportMessageEventHandler handler2;
				do
				{
					handler2 = handler;
					ReportMessageEventHandler value2 = (ReportMessageEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref chatGroupMessage, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				ReportMessageEventHandler handler = chatGroupMessage;
				ReportMessageEventHandler handler2;
				do
				{
					handler2 = handler;
					ReportMessageEventHandler value2 = (ReportMessageEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref chatGroupMessage, value2, handler2);
				}
				while (handler != handler2);
			}
		}

		private ReportMessageEventHandler chatGroupMessage;

		protected void RaiseAdditionalProperty(DetailMessage mess)
		{
			if (chatGroupMessage != null)
			{
				chatGroupMessage(this, mess);
			}
		}

		/// <summary>
		/// Skipped when the locale hides the property's name or Utils.IsScaled is set. The
		/// instrument is parsed before the event, so handlers see the message's Instrument filled.
		/// </summary>
		public void HandleAdditionalProperty(DetailMessage mess)
		{
			if (!Localization2.IsHiddenLocale("AdditionalProperty." + mess.Name) && !Utils.IsScaled)
			{
				ParseDetailInstrument(mess);
				RaiseAdditionalProperty(mess);
			}
		}

		private void ParseDetailInstrument(DetailMessage mess)
		{
			if (mess != null && mess.Data != null)
			{
				instrumentCache.ParseInstrumentFromRows(mess.Data, out mess.Instrument);
			}
		}

		private bool isHeadless;

		private AssetEventHandler assetChanged;

		public bool IsHeadless
		{
			get
			{
				return isHeadless;
			}
			set
			{
				isHeadless = value;
			}
		}

		/// <summary>
		/// Changes nothing until the cache is ready, and only for an instrument with an asset name
		/// whose account has that asset entry. The entry's view mode must match the trade's product
		/// type, or be All.
		/// </summary>
		internal void UpdateAssetBalance(TradeMessage message)
		{
			if (!IsReady || message == null)
			{
				return;
			}
			IInstrument instrument = instrumentCache.GetInstrumentByTradableRoute(message.TradableId, message.RouteId);
			if (instrument == null)
			{
				return;
			}
			string assetName = instrument.AssetName;
			if (!string.IsNullOrEmpty(assetName))
			{
				Account account = accountCache.FindAccountById(message.AccountId);
				if (account != null)
				{
					ExposureEntry assetDataInfoByName = account.GetAssetDataInfoByName(assetName);
					if (assetDataInfoByName != null)
					{
						ViewMode mode = assetDataInfoByName.ViewMode;
						ProductType productType = message.ProductType;
						if ((mode == ViewMode.General && productType == ProductType.General) || (mode == ViewMode.Delivery && productType == ProductType.Delivery) || mode == ViewMode.All)
						{
							// Example: Amount 2 and LotSize 100 give 200, added when BuySell is
							// 10000 and subtracted for any other value.
							double num = message.Amount * instrument.LotSize;
							assetDataInfoByName.Amount += ((message.BuySell == 10000) ? num : (0.0 - num));
						}
					}
				}
			}
		}

		public event AssetEventHandler AssetChanged
		{
			add
			{
				AssetEventHandler handler = assetChanged;
				AssetEventHandler handler2;
				do
				{
					handler2 = handler;
					AssetEventHandler value2 = (AssetEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref assetChanged, value2, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				AssetEventHandler handler = assetChanged;
				AssetEventHandler handler2;
				do
				{
					handler2 = handler;
					AssetEventHandler value2 = (AssetEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref assetChanged, value2, handler2);
				}
				while (handler != handler2);
			}
		}

		/// <summary>
		/// Suppressed until the cache is ready, so assets received during the initial block
		/// transfer raise no AssetChanged.
		/// </summary>
		protected void RaiseAssetChanged(Asset asset)
		{
			if (assetChanged != null && IsReady)
			{
				assetChanged(this, asset);
			}
		}

		/// <summary>
		/// Example: tradable id "T1", account "ACC" and route 3 give "T1:ACC:3".
		/// </summary>
		public static string MakeTradableKey(string tradableId, string account, int route)
		{
			return tradableId + ":" + account + ":" + route;
		}

		/// <summary>
		/// Uses the route's quote route id when it has one and its own route id otherwise; null
		/// when the instrument or its route is missing or no collection is stored under that id.
		/// </summary>
		public InstrumentCollection FindQuoteRouteInfo(IInstrument instrument)
		{
			InstrumentCollection value = null;
			if (instrument == null)
			{
				return value;
			}
			Route route = Route.FindRouteForSources(instrument);
			if (route == null)
			{
				return value;
			}
			if (route.QuoteRouteId.HasValue)
			{
				instrumentCollections.TryGetValue(route.QuoteRouteId.Value, out value);
			}
			else
			{
				instrumentCollections.TryGetValue(route.RouteId, out value);
			}
			return value;
		}

		/// <summary>
		/// A message for a known route adds its instruments (the route's sources: its brokers) to the
		/// existing collection; the first message for a route creates the collection. The route's
		/// brokers (GetBrokers, GetSeriesEntry) are the collection's sources: the broker's name is the
		/// source's external id, its text the source's name.
		/// </summary>
		private void ApplyInstrumentsMessage(InstrumentsMessage msg)
		{
			if (msg != null)
			{
				InstrumentCollection value = null;
				if (instrumentCollections.TryGetValue(msg.RequestId, out value))
				{
					// Each stream's messages come on its own thread: the route's brokers are added and
					// read under the collection's lock, so one message does not read them while another adds.
					lock (value)
					{
						value.AddAll(msg.Instruments);
					}
				}
				else
				{
					instrumentCollections.TryAdd(msg.RequestId, value = new InstrumentCollection(msg.Instruments));
				}
				lock (value)
				{
					// The route's broker list is rebuilt from every source the collection holds so
					// far, not only from this message, because SetBrokers replaces the whole list.
					SetBrokers(msg.RequestId, value.InstrumentsById.Values.Select(source => new BrokerEntry(source.Id, source.ExternalId, source.Name)));
				}
			}
		}

		private ConcurrentDictionary<long, SessionInfo> sessionInfos;

		/// <summary>
		/// Lookup uses the message's RequestId, while a new SessionInfo is stored under its own Id;
		/// a later message updates the stored entry in place.
		/// </summary>
		private void ApplySessionOperations(SessionOperationsMessage msg)
		{
			if (sessionInfos.TryGetValue(msg.RequestId, out var value))
			{
				value.UpdateFrom(msg);
				return;
			}
			value = new SessionInfo(msg);
			sessionInfos.TryAdd(value.Id, value);
		}

		public SessionInfo FindOptionSeries(long id)
		{
			if (sessionInfos.TryGetValue(id, out var value))
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// Builds a three-row detail message. The user and account rows are filled only when an
		/// account is found and stay null otherwise; the text row is always set. The detail goes to
		/// the trade connection, which must be set, and the log line joins the lines with "; ".
		/// </summary>
		private void HandleRiskWarning(RiskWarningMessage message)
		{
			string text = "RiskRuleWarning.Header";
			string str = Localization2.Translate("dealticket.RiskRuleWarning.UserName");
			string str2 = Localization2.Translate("dealticket.RiskRuleWarning.AccountName");
			string msgWithValues = Localization2.Translate("AdditionalProperty.Message");
			Account account = accountCache.FindAccountByNumber(message.WarningCount.ToString());
			StringBuilder stringBuilder = new StringBuilder();
			DetailMessage detailMessage = new DetailMessage();
			detailMessage.Name = text;
			detailMessage.Data = new string[3][];
			if (account != null)
			{
				detailMessage.Data[0] = new string[2] { str, account.User.ToString() };
				detailMessage.Data[1] = new string[2] { str2, account.ToString() };
				stringBuilder.AppendLine($"{str}: {account.User}");
				stringBuilder.AppendLine($"{str2}: {account}");
			}
			detailMessage.Data[2] = new string[2] { msgWithValues, message.Text };
			detailMessage.Severity = message.Level;
			stringBuilder.AppendLine("; " + msgWithValues + ": " + message.Text);
			TradeConnection.RaiseReportMessage(detailMessage);
			Utils.Log("RiskRuleWarning.Header", stringBuilder.Replace(Environment.NewLine, "; ").ToString(), QuoteField2.Warning, QuoteField.RiskWarning, false);
		}

		/// <summary>
		/// Returns 0 for a null instrument, a non-option or an option whose style is neither 0 nor
		/// European. Example: quantity 2, LotSize 100 and contract factor 1 give 200 for BuySell
		/// 10000 and -200 otherwise. Price 3.5 then gives 700, multiplied by the cross price from
		/// Exp2 to the asset.
		/// </summary>
		public double GetOptionMargin(IInstrument instr, double quantity, int buySell, double currentPrice, string assetName)
		{
			if (instr == null)
			{
				return 0.0;
			}
			if (!instr.isOptionSymbol() || (instr.OptionTradingStyle != 0 && instr.OptionTradingStyle != TradeDirection.European))
			{
				return 0.0;
			}
			double num = ((buySell == 10000) ? 1 : (-1)) * quantity * instr.LotSize * Position2.GetContractFactor(instr);
			return currentPrice * num * crossRatesCache.GetCrossPrice(instr.Exp2, assetName);
		}

		public List<ProductType> ProductTypes
		{
			get
			{
				// Lists only the types a risk plan has marked true; the list is built anew on each
				// read.
				return productTypes.Where((KeyValuePair<ProductType, bool> pt) => pt.Value).Select((KeyValuePair<ProductType, bool> pt) => pt.Key).ToList();
			}
		}

		private Dictionary<ProductType, bool> productTypes;

		public int? selectedRouteId;

		/// <summary>
		/// Replaces the table with one entry per ProductType value, each false, so ProductTypes
		/// becomes empty.
		/// </summary>
		private void ResetProductTypes()
		{
			productTypes = new Dictionary<ProductType, bool>();
			ProductType[] array = (ProductType[])Enum.GetValues(typeof(ProductType));
			foreach (ProductType key in array)
			{
				productTypes.Add(key, value: false);
			}
		}

		private Action<List<SymbolListItem>> symbolListChanged;

		public event Action<List<SymbolListItem>> SymbolListChanged
		{
			add
			{
				Action<List<SymbolListItem>> action = symbolListChanged;
				Action<List<SymbolListItem>> action2;
				do
				{
					action2 = action;
					Action<List<SymbolListItem>> value2 = (Action<List<SymbolListItem>>)Delegate.Combine(action2, value);
					action = System.Threading.Interlocked.CompareExchange(ref symbolListChanged, value2, action2);
				}
				while (action != action2);
			}
			remove
			{
				Action<List<SymbolListItem>> action = symbolListChanged;
				Action<List<SymbolListItem>> action2;
				do
				{
					action2 = action;
					Action<List<SymbolListItem>> value2 = (Action<List<SymbolListItem>>)Delegate.Remove(action2, value);
					action = System.Threading.Interlocked.CompareExchange(ref symbolListChanged, value2, action2);
				}
				while (action != action2);
			}
		}

		/// <summary>
		/// Sends a new property bag through the stream and returns the bag's Properties after the
		/// send call; with a null stream nothing is sent and the new bag's own table comes back.
		/// </summary>
		public static Hashtable GetVendorProperties(ConnectionEndpoint stream)
		{
			PropertyBagMessage propertyBag = new PropertyBagMessage();
			stream?.SendMessageToVendor(propertyBag);
			return propertyBag.Properties;
		}

		/// <summary>
		/// Exceptions from these steps are not caught here, but loadingThread is cleared in
		/// finally, so a later StopLoadingThread never aborts a finished thread.
		/// </summary>
		private void FinishDataLoading(object empty)
		{
			try
			{
				TradeConnection.PortfolioSummary.Recalculate();
				DataLoadingFinished();
				InstrumentTypeVolumeLimit.ApplyPropertiesToAccounts(this);
				TickHistoryLoader.Instance.RequestTickLoading();
			}
			finally
			{
				loadingThread = null;
			}
		}

		/// <summary>
		/// Each value selects one branch in both GetCacheItem and SetCacheItem; TimeZoneOffset
		/// carries displayMode, not serverTimeZone.
		/// </summary>
		public enum CacheItemKind
		{
			TimeZoneOffset = 0,
			DirectOptionsSelecting = 1,
			BaseCurrency = 2,
			Assets = 3,
			CrossRates = 4,
			Sessions = 5,
			InstrumentXml = 6,
			Instruments = 7,
			InstrumentHistory = 8,
			Routes = 9,
			InstrumentTypes = 10,
			InstrumentTypeSettings = 11,
			CommissionPlans = 12,
			SpreadPlans = 13,
			CrossratesPlans = 14,
			RiskPlan = 15,
			Rules = 16,
			Reports = 17,
			ReportDetails = 18,
			Properties = 19
		}
	}
}
