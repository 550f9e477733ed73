using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace Charting
{
	/// <summary>
	/// The logged-in user's session as the panels reach it through AppContext (AccountData, Session,
	/// Cache, Connection ...): the application's TradingDataManager and its active DataCache2, and the
	/// function rights of the user. Every member reads the current state, so the object stays valid
	/// across reconnects.
	/// </summary>
	public partial class UserSession
	{
		private static readonly UserSession current = new UserSession();

		protected UserSession()
		{
		}

		public static UserSession Current
		{
			get
			{
				return UserSession.current;
			}
		}

		/// <summary>
		/// The application's data manager (all connections); null before the application starts.
		/// </summary>
		public TradingDataManager Manager
		{
			get
			{
				return TradeApplication.Instance?.TradeManager;
			}
		}

		/// <summary>The data manager (Manager), and the user groups of all connections, parents first (its MessageList).</summary>
		public TradingDataManager GetCacheManager() { return this.Manager; }

		/// <summary>The user's portfolio instruments (the data manager's local store); null before the application starts.</summary>
		public App.DataSource.InstrumentLocalStore Portfolios() { return this.Manager?.PortfolioLookup as App.DataSource.InstrumentLocalStore; }

		/// <summary>Handlers of the active connection's account updates (DCache.AccountsUpdated): the withdrawal form refreshes its list.</summary>
		public void SubscribeAccountUpdated(AccountsEventHandler handler) { var cache = this.DCache; if (cache != null) cache.AccountsUpdated += handler; }

		public void UnsubscribeAccountUpdated(AccountsEventHandler handler) { var cache = this.DCache; if (cache != null) cache.AccountsUpdated -= handler; }

		/// <summary>The reports of all connections (the manager's report service).</summary>
		public Reports.MultiReportCache GetReportCache() { return this.Manager?.PositionsStore as Reports.MultiReportCache; }

		public List<App.Alerts.GroupMessage> GetUserGroupsList() { return this.Manager?.MessageList ?? new List<App.Alerts.GroupMessage>(); }

		#region the active connection's data cache

		public DataCache2 DCache
		{
			get
			{
				return this.Manager?.DCache;
			}
		}

		public DataCache2 GetDataCache() { return this.DCache; }
		public DataCache2 GetTradingData() { return this.DCache; }
		public DataCache2 GetCache() { return this.DCache; }
		public DataCache2 GetTradingState() { return this.DCache; }

		/// <summary>
		/// The data cache of one connection (vendor) of the user.
		/// </summary>
		public DataCache2 GetDataCache(string vendorName)
		{
			return this.Manager?.GetDataCache(vendorName);
		}

		public DataCache2 FindDataCache(string vendorName) { return this.GetDataCache(vendorName); }

		/// <summary>
		/// The data caches of all the user's connections.
		/// </summary>
		public List<DataCache2> GetDataCaches() { return this.Manager?.DataCaches ?? new List<DataCache2>(); }

		public bool IsConnected
		{
			get
			{
				DataCache2 dc = this.DCache;
				return dc != null && dc.isLoggedIn;
			}
		}

		/// <summary>The connection is down (no data cache or not logged in): !IsConnected.</summary>
		public bool IsDisconnected() { return !this.IsConnected; }

		/// <summary>The session itself, for callers that ask its connection state through it.</summary>
		public UserSession GetConnectionStatus() { return this; }

		public bool IsReady
		{
			get
			{
				TradingDataManager manager = this.Manager;
				return manager != null && manager.IsReady;
			}
		}

		#endregion

		#region rights: functions the server allows the user, feature flags

		public bool IsFunctionAllowed(string name)
		{
			TradingDataManager manager = this.Manager;
			return manager != null && manager.IsFunctionAllowed(name);
		}

		public bool IsFunctionAllowed(string name, Account account)
		{
			TradingDataManager manager = this.Manager;
			return manager != null && manager.IsFunctionAllowed(name, account);
		}

		public bool HasFunction(string name) { return this.IsFunctionAllowed(name); }
		public bool HasFunction(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsAllowed(string name) { return this.IsFunctionAllowed(name); }
		public bool IsAllowed(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool HasFunctionRights(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool checkFunction(string name) { return this.IsFunctionAllowed(name); }
		/// <summary>The user logged in on the active connection.</summary>
		public User GetActiveUser() { return this.DCache?.GetCurrentUser(); }
		public bool IsFunctionAllowedForAccount(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		// A switch the server's rules give the user (a function or a flag such as TERMINAL_HTML).
		public bool GetSetting(string name) { return this.IsFunctionAllowed(name); }
		public bool GetBoolProperty(string name) { return this.IsFunctionAllowed(name); }
		// The text of a server parameter (rule value) for the account.
		public string GetSetting(string name, Account account) { return this.DCache?.Rules?.GetRuleValue(name, account); }

		// Commission plan changes (TradingDataManager.CommissionPlanChanged).
		public void AddCommissionPlanListener(System.Action<com.TalnoNor.Trading.cache.Comissions.CommissionPlan> handler) { if (this.Manager != null) this.Manager.CommissionPlanChanged += handler; }
		public void RemoveCommissionPlanListener(System.Action<com.TalnoNor.Trading.cache.Comissions.CommissionPlan> handler) { if (this.Manager != null) this.Manager.CommissionPlanChanged -= handler; }
		public bool HasPermission(string name) { return this.IsFunctionAllowed(name); }
		public bool HasPermission(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsFunctionEnabled(string name) { return this.IsFunctionAllowed(name); }
		public bool IsFunctionEnabled(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsFunctionAvailable(string name) { return this.IsFunctionAllowed(name); }
		public bool IsFunctionAvailable(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool HasAccountFunction(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsEnabled(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsEnabled(string name) { return this.IsFunctionAllowed(name); }
		public bool IsForbidden(string name, Account account) { return !this.IsFunctionAllowed(name, account); }
		public bool AreFunctionsEnabled(string name) { return this.IsFunctionAllowed(name); }
		public bool IsOptionEnabled(string name) { return this.IsFunctionAllowed(name); }
		public bool IsFunctional(string name) { return this.IsFunctionAllowed(name); }
		public bool isGranted(string name, object account) { return this.IsFunctionAllowed(name, account as Account); }
		public bool IsEntitled(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool isFunctionAllowed(string name) { return this.IsFunctionAllowed(name); }
		public bool isFunctionAllowed(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsGranted(string name) { return this.IsFunctionAllowed(name); }
		public bool IsFlagSet(string name) { return this.IsFunctionAllowed(name); }
		public bool IsFunctionActive(string name) { return this.IsFunctionAllowed(name); }
		public bool IsServerFunctionAllowed(string name) { return this.IsFunctionAllowed(name); }
		public bool IsServerOptionEnabled(string name) { return this.IsFunctionAllowed(name); }
		public bool CheckAccess(string name) { return this.IsFunctionAllowed(name); }
		public bool CheckAccountAccess(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool UserInfo(string name) { return this.IsFunctionAllowed(name); }
		public bool Exists(string name) { return this.IsFunctionAllowed(name); }
		public bool SupportDependencyFunction(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool GetFunctionFlag(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool __n9d581b699a5ab479f645985c(string name) { return this.IsFunctionAllowed(name); }
		/// <summary>A company rule that switches something off (e.g. FUNCTION_CLOSE_POSITIONS_DISABLE) is set.</summary>
		public bool isCompanyFunctionDisable(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsModuleForbidden(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsRightForProduct(string name) { return this.IsFunctionAllowed(name); }
		public bool IsFunctionExists(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsGroupAllowed(string name) { return this.IsFunctionAllowed(name); }
		public bool HasGrant(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		/// <summary>The rule (e.g. PROTECTIVE_ORDERS) is not on for the user.</summary>
		public bool IsFeatureRestricted(string name) { return !this.IsFunctionAllowed(name); }
		public bool IsRestricted(string name) { return !this.IsFunctionAllowed(name); }
		public bool IsFunctionRestricted(string name) { return !this.IsFunctionAllowed(name); }
		/// <summary>The rule for the account (for the user's rule when account is null).</summary>
		public bool CheckAction(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		public bool IsAllowedAction(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		/// <summary>The user may trade (the FUNCTION_TRADING rule).</summary>
		public bool IsTradingAllowed() { return this.IsFunctionAllowed("FUNCTION_TRADING"); }
		/// <summary>A rule for another user: allowed when one of his accounts has it (Rules.isAllowedForUser).</summary>
		public bool IsAllowedForUser(string name, User user) { return this.DCache?.Rules?.isAllowedForUser(name, user) ?? false; }
		public bool HasUserGrant(string name, User user) { return this.IsAllowedForUser(name, user); }
		/// <summary>A panel the user may open (its FUNCTION_ right).</summary>
		public bool hasRightPanel(string name, Account account) { return this.IsFunctionAllowed(name, account); }
		/// <summary>A module the server enables for the user (its feature flag).</summary>
		public bool hasModule(string name) { return this.HasFeatureFlag(name); }

		public bool HasFeatureFlag(string name)
		{
			TradingDataManager manager = this.Manager;
			return manager != null && manager.HasFeatureFlag(name);
		}

		public bool vnx(string name) { return this.HasFeatureFlag(name); }

		/// <summary>
		/// A feature the server does not allow the user.
		/// </summary>
		public bool isFeatureDisabled(string name) { return !this.HasFeatureFlag(name); }

		/// <summary>
		/// A value the server sets for the user (a VALUE_* rule, e.g. a panel limit); null when not set.
		/// </summary>
		public string GetVariable(string name)
		{
			return this.Manager?.GetRuleValue(name, null);
		}

		/// <summary>
		/// A rule's numeric value for the account (a FUNCTION_ rule that is on is 1); 0 when no
		/// connection sets it.
		/// </summary>
		public double GetRuleValue(string name, Account account)
		{
			TradingDataManager manager = this.Manager;
			return manager != null ? manager.GetRuleDoubleForAccount(name, account) : 0d;
		}

		public double GetValue(string name, Account account) { return this.GetRuleValue(name, account); }

		/// <summary>
		/// A right of the user for the account (State("FUNCTION_TRADING", account)).
		/// </summary>
		public bool State(string name, Account account) { return this.IsFunctionAllowed(name, account); }

		/// <summary>
		/// Totals are shown in the accounts' (assets') own currency rather than the server's.
		/// </summary>
		public bool ShowInAccountCurrency
		{
			get
			{
				TradingDataManager manager = this.Manager;
				return manager != null && manager.ShowInAccountCurrency;
			}
		}

		public bool ShowInAssetCurrency { get { return this.ShowInAccountCurrency; } }

		public bool IsSingleAccount
		{
			get
			{
				TradingDataManager manager = this.Manager;
				return manager != null && manager.IsSingleAccountUser;
			}
		}

		#endregion

		#region the caches of the active connection

		public App.DataSource.InstrumentCache GetInstrumentCache() { return this.DCache?.Instruments; }
		public App.DataSource.InstrumentCache GetInstrumentsCache() { return this.GetInstrumentCache(); }
		public App.DataSource.InstrumentCache InstrumentsCache() { return this.GetInstrumentCache(); }
		public App.DataSource.InstrumentCache GetInstruments() { return this.GetInstrumentCache(); }
		public App.DataSource.InstrumentCache Instruments { get { return this.GetInstrumentCache(); } }
		public App.DataSource.InstrumentCache InstrumentCache { get { return this.GetInstrumentCache(); } }
		public App.DataSource.InstrumentCache instrumentCache { get { return this.GetInstrumentCache(); } }
		public App.DataSource.InstrumentCache GetInstrumentService() { return this.GetInstrumentCache(); }
		public App.DataSource.InstrumentCache InstrumentService { get { return this.GetInstrumentCache(); } }
		public App.DataSource.InstrumentCache axsq { get { return this.GetInstrumentCache(); } }
		public App.DataSource.InstrumentCache GetInstrumentCatalog() { return this.GetInstrumentCache(); }
		public App.DataSource.InstrumentCache GetDataProvider() { return this.GetInstrumentCache(); }
		public App.DataSource.InstrumentCache CacheProvider { get { return this.GetInstrumentCache(); } }
		public App.DataSource.InstrumentCache GetInstrumentSource() { return this.GetInstrumentCache(); }
		public App.DataSource.InstrumentCache GetInstrumentStorage() { return this.GetInstrumentCache(); }
		public App.DataSource.InstrumentCache GetCatalog() { return this.GetInstrumentCache(); }
		public App.DataSource.InstrumentCache __nd46f66c1183f27a705a3e7aa() { return this.GetInstrumentCache(); }

		/// <summary>
		/// A price on the instrument's tick grid.
		/// </summary>
		public double RoundPrice(IInstrument instrument, double price)
		{
			return instrument != null ? instrument.roundPrice(price) : price;
		}

		public string formatPrice(LorbeVik.Cache.Instruments.InstrumentDescription instrument, double price)
		{
			TradingDataManager manager = this.Manager;
			return manager != null ? manager.formatPrice(instrument, price) : price.ToString();
		}

		public ProjectModel.ErrorReporter GetIndicatorModule(string name)
		{
			return this.Manager?.GetIndicatorModule(name);
		}

		public IOrderBook GetTradingCache() { return this.DCache?.OpenOrdersCache; }
		public IOrderBook GetOrderCache() { return this.GetTradingCache(); }
		public IOrderBook GetPositionCache() { return this.GetTradingCache(); }
		public IOrderBook GetPositionManager() { return this.GetTradingCache(); }
		public IOrderBook GetTradeCache() { return this.GetTradingCache(); }
		public IOrderBook GetPositions() { return this.GetTradingCache(); }
		public IOrderBook GetPositionsCache() { return this.GetTradingCache(); }

		public Accounts2.IAccountRepository GetAccountCache() { return this.DCache?.AccountCache; }
		public Accounts2.IAccountRepository GetAccountsCache() { return this.GetAccountCache(); }
		public Accounts2.IAccountRepository __n0b99000dc1daeae97c2eac74() { return this.GetAccountCache(); }
		public Accounts2.IAccountRepository GetAccountsRegister() { return this.GetAccountCache(); }
		public Accounts2.IAccountRepository GetAccountStore() { return this.GetAccountCache(); }
		public Accounts2.IAccountRepository GetUsers() { return this.GetAccountCache(); }
		public Accounts2.IAccountRepository GetAccountList() { return this.GetAccountCache(); }
		/// <summary>The exchanges of the session's instruments (DataCache2.GetExchanges).</summary>
		public List<string> GetExchanges() { return this.DCache?.GetExchanges() ?? new List<string>(); }
		public Accounts2.IAccountRepository Accounts { get { return this.GetAccountCache(); } }
		public Accounts2.IAccountRepository axsl { get { return this.GetAccountCache(); } }
		public Accounts2.IAccountRepository GetAccountManager() { return this.GetAccountCache(); }
		public Accounts2.IAccountRepository GetAccountsDataCache() { return this.GetAccountCache(); }
		public Accounts2.IAccountRepository AccountManager { get { return this.GetAccountCache(); } }
		/// <summary>The main window's name of the account store (its account of the saved login: FindByLogin).</summary>
		public Accounts2.IAccountRepository GetAccountProvider() { return this.GetAccountCache(); }

		public User GetUserByLogin(string login) { return this.DCache?.AccountCache?.FindUserByLogin(login); }

		public IOrderBook GetOrders() { return this.GetTradingCache(); }

		/// <summary>
		/// The accounts of the logged-in user by account name.
		/// </summary>
		public Dictionary<string, Account> GetAccounts()
		{
			return this.Manager?.GetAccountsOfCurrentUser() ?? new Dictionary<string, Account>();
		}

		public RouteCaches.IRouteLookup GetRoutes() { return this.DCache?.RouteCache; }
		public RouteCaches.IRouteLookup Routes { get { return this.GetRoutes(); } }

		/// <summary>
		/// The instruments cache, asked which instruments are non-fixed (stand for a series).
		/// </summary>
		public App.DataSource.InstrumentCache NonFixedInstruments { get { return this.GetInstrumentCache(); } }

		public global::OrderTypes.OrderTypeCollection OrderTypes { get { return this.Manager?.sessionCalendar; } }
		public global::OrderTypes.OrderTypeCollection OrderTypeRegistry { get { return this.OrderTypes; } }
		public global::OrderTypes.OrderTypeCollection OrderTypesAll { get { return this.OrderTypes; } }
		public global::OrderTypes.OrderTypeCollection OrderTypeChecks { get { return this.OrderTypes; } }
		public global::OrderTypes.OrderTypeCollection ActionManager { get { return this.OrderTypes; } }

		public global::OrderTypes.AccountGroupManager AccountGroups { get { return this.Manager?.AccountGroups; } }
		public global::OrderTypes.AccountGroupManager GetGroupManager() { return this.AccountGroups; }

		public global::OrderTypes.EventLogger GetEventLog() { return this.Manager?.ReportLog; }

		public User GetCurrentUser() { return this.Manager?.CurrentUser; }
		public User User { get { return this.GetCurrentUser(); } }
		public User getUser() { return this.GetCurrentUser(); }
		/// <summary>The logged-in user (his PrimaryAccount and Accounts), as the positions and copy-trading panels reach him.</summary>
		public User __n5de8853def396fb0010a140a() { return this.GetCurrentUser(); }
		/// <summary>The client's accounts (the logged-in user's Accounts).</summary>
		public User GetClientAccounts() { return this.GetCurrentUser(); }
		/// <summary>The account data is ready (IsReady): the panels load nothing before.</summary>
		public bool __nc5ef53ce921c47719b9780a4() { return this.IsReady; }
		public bool IsInitializationCompleted() { return this.IsReady; }
		public bool IsIntegrationCompleted() { return this.IsReady; }
		public bool DCacheReady() { return this.IsReady; }
		public bool IsLoaded() { return this.IsReady; }
		/// <summary>The user has more than one account.</summary>
		public bool IsMultiAccount { get { return (this.GetAccountCache()?.AccountCount ?? 0) > 1; } }
		/// <summary>The connection's base currency (DataCache2.BaseCurrency).</summary>
		public string BaseCurrency { get { return this.DCache?.BaseCurrency; } }

		/// <summary>
		/// The manager raises the session's events (orders, accounts, messages).
		/// </summary>
		public TradingDataManager Hub { get { return this.Manager; } }
		public TradingDataManager Events { get { return this.Manager; } }
		public TradingDataManager GetEventHub() { return this.Manager; }
		public TradingDataManager GetEvents() { return this.Manager; }
		public TradingDataManager GetOrderEvents() { return this.Manager; }

		#endregion

		#region the periodic tick of the data

		/// <summary>
		/// The main window's 500 ms tick (its auto-refresh timer): every connection's data cache
		/// recalculates its balances and reports changed rules, deferred instruments are flushed
		/// and level 1 ticks (TradingDataManager.SyncAllCaches, which nothing else calls).
		/// </summary>
		public void ProcessProgramIniAutoSave()
		{
			this.Manager?.SyncAllCaches();
		}

		#endregion

		#region rights changed

		/// <summary>
		/// The user's rights changed (a connection's rules arrived anew: the manager's
		/// ConfigChanged).
		/// </summary>
		public event AdvancedControls.RefreshHandler OnIsAllowedChanged
		{
			add
			{
				TradingDataManager manager = this.Manager;
				if (manager != null && value != null)
					manager.ConfigChanged += (SettingsChangedHandler)System.Delegate.CreateDelegate(typeof(SettingsChangedHandler), value.Target, value.Method);
			}
			remove
			{
				TradingDataManager manager = this.Manager;
				if (manager != null && value != null)
					manager.ConfigChanged -= (SettingsChangedHandler)System.Delegate.CreateDelegate(typeof(SettingsChangedHandler), value.Target, value.Method);
			}
		}

		#endregion

		#region deal tickets

		/// <summary>
		/// A deal ticket (a trading idea's notice or refusal) for the deal-tickets pane, which
		/// subscribes here.
		/// </summary>
		public event System.Action<TradingIdeas.SignalTicket> DealTicketShown;

		public void vmq(TradingIdeas.SignalTicket ticket)
		{
			this.DealTicketShown?.Invoke(ticket);
		}

		#endregion

		#region the account linking of the panels

		private readonly AccountLinking accountLinking = new AccountLinking();

		public AccountLinking GetActionGate() { return this.accountLinking; }
		/// <summary>The filter the trades table applies to new trades (the accounts kept out of linking).</summary>
		public AccountLinking GetTradeFilter() { return this.accountLinking; }
		public AccountLinking GetAccountSelection() { return this.accountLinking; }
		public AccountLinking GetAccountLookup() { return this.accountLinking; }
		public Dictionary<string, Account> GetExcludedAccounts() { return this.accountLinking.GetExcludedAccounts(); }

		#endregion
	}
}
