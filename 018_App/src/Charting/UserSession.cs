using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace Charting
{
	/// <summary>
	/// The logged-in user's session as the panels reach it through AppContext (Session, Cache,
	/// Connection ...): the application's TradingDataManager and its active DataCache2, and the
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

		/// <summary>The user's portfolio instruments (the data manager's local store); null before the application starts.</summary>
		public App.DataSource.IInstrumentRegistry Portfolios() { return this.Manager?.PortfolioLookup; }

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

		/// <summary>
		/// The data cache of one connection (vendor) of the user.
		/// </summary>
		public DataCache2 GetDataCache(string vendorName)
		{
			return this.Manager?.GetDataCache(vendorName);
		}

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
		/// <summary>The user logged in on the active connection.</summary>
		public User GetActiveUser() { return this.DCache?.GetCurrentUser(); }
		// The text of a server parameter (rule value) for the account.
		public string GetSetting(string name, Account account) { return this.DCache?.Rules?.GetRuleValue(name, account); }

		// Commission plan changes (TradingDataManager.CommissionPlanChanged).
		public void AddCommissionPlanListener(System.Action<com.TalnoNor.Trading.cache.Comissions.CommissionPlan> handler) { if (this.Manager != null) this.Manager.CommissionPlanChanged += handler; }
		public void RemoveCommissionPlanListener(System.Action<com.TalnoNor.Trading.cache.Comissions.CommissionPlan> handler) { if (this.Manager != null) this.Manager.CommissionPlanChanged -= handler; }
		public bool IsForbidden(string name, Account account) { return !this.IsFunctionAllowed(name, account); }
		public bool isGranted(string name, object account) { return this.IsFunctionAllowed(name, account as Account); }
		/// <summary>The rule (e.g. PROTECTIVE_ORDERS) is not on for the user.</summary>
		public bool IsRestricted(string name) { return !this.IsFunctionAllowed(name); }
		/// <summary>The user may trade (the FUNCTION_TRADING rule).</summary>
		public bool IsTradingAllowed() { return this.IsFunctionAllowed("FUNCTION_TRADING"); }
		/// <summary>A rule for another user: allowed when one of his accounts has it (Rules.isAllowedForUser).</summary>
		public bool IsAllowedForUser(string name, User user) { return this.DCache?.Rules?.isAllowedForUser(name, user) ?? false; }

		public bool HasFeatureFlag(string name)
		{
			TradingDataManager manager = this.Manager;
			return manager != null && manager.HasFeatureFlag(name);
		}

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

		/// <summary>
		/// Totals are shown in the accounts' (assets') own currency rather than the server's.
		/// </summary>
		public bool ShowInAccountCurrency
		{
			get
			{
				TradingDataManager manager = this.Manager;
				return manager != null && manager.IsFunctionAllowed(global::com.TalnoNor.Trading.RulesSet.FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY);
			}
		}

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

		public Accounts2.IAccountRepository GetAccountCache() { return this.DCache?.AccountCache; }
		/// <summary>The exchanges of the session's instruments (DataCache2.GetExchanges).</summary>
		public List<string> GetExchanges() { return this.DCache?.GetExchanges() ?? new List<string>(); }

		public User GetUserByLogin(string login) { return this.DCache?.AccountCache?.FindUserByLogin(login); }

		/// <summary>
		/// The accounts of the logged-in user by account name.
		/// </summary>
		public Dictionary<string, Account> GetAccounts()
		{
			return this.Manager?.GetAccountsOfCurrentUser() ?? new Dictionary<string, Account>();
		}

		public RouteCaches.IRouteLookup GetRoutes() { return this.DCache?.RouteCache; }

		public global::OrderTypes.OrderTypeCollection OrderTypes { get { return this.Manager?.sessionCalendar; } }

		public global::OrderTypes.AccountGroupManager AccountGroups { get { return this.Manager?.AccountGroups; } }

		public global::OrderTypes.EventLogger GetEventLog() { return this.Manager?.ReportLog; }

		public User GetCurrentUser() { return this.Manager?.CurrentUser; }
		/// <summary>The user has more than one account.</summary>
		public bool IsMultiAccount { get { return (this.GetAccountCache()?.AccountCount ?? 0) > 1; } }
		/// <summary>The connection's base currency (DataCache2.BaseCurrency).</summary>
		public string BaseCurrency { get { return this.DCache?.BaseCurrency; } }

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

		/// <summary>The filter the trades table applies to new trades (the accounts kept out of linking).</summary>
		public AccountLinking GetAccountSelection() { return this.accountLinking; }
		public Dictionary<string, Account> GetExcludedAccounts() { return this.accountLinking.GetExcludedAccounts(); }

		#endregion
	}
}
