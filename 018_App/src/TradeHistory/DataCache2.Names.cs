using Accounts2;
using com.TalnoNor.Trading.cache;
using Connections;
using Trading.Routing;

namespace TradeHistory
{
	/// <summary>
	/// The other names the panels reach the connection's caches by: its rules (the user's rights),
	/// its assets, its order and position cache, its accounts, its routes and its connection.
	/// </summary>
	public partial class DataCache2
	{
		public com.TalnoNor.Trading.cache.Rules GetPermissions() { return Rules; }
		public com.TalnoNor.Trading.cache.Rules Permissions() { return Rules; }
		public com.TalnoNor.Trading.cache.Rules GetRules() { return Rules; }
		public com.TalnoNor.Trading.cache.Rules GetRulesManager() { return Rules; }
		public com.TalnoNor.Trading.cache.Rules GetAccessRules() { return Rules; }
		public com.TalnoNor.Trading.cache.Rules getAccessManager() { return Rules; }
		public com.TalnoNor.Trading.cache.Rules __nfe0dab164762fa59bab76427() { return Rules; }
		public com.TalnoNor.Trading.cache.Rules GetCachedWarehouseData() { return Rules; }
		public com.TalnoNor.Trading.cache.Rules GetFunctionControl() { return Rules; }
		public com.TalnoNor.Trading.cache.Rules RulesProvider() { return Rules; }

		/// <summary>The server's number format (its DOUBLE_FORMAT rule, the one Utils.ResolveDoubleFormat applies); null when unset.</summary>
		public string GetNumberFormat() { return Rules?.GetRuleValue("DOUBLE_FORMAT", null); }

		/// <summary>The connection's assets (GetAssets).</summary>
		public Asset[] Assets { get { return GetAssets(); } }

		public IOrderBook GetOrders() { return OpenOrdersCache; }
		public IOrderBook RequestTable() { return OpenOrdersCache; }
		public IOrderBook GetPositionCache() { return OpenOrdersCache; }
		public IOrderBook GetPositions() { return OpenOrdersCache; }
		public IOrderBook GetTradeHistory() { return OpenOrdersCache; }
		public IOrderBook GetCache() { return OpenOrdersCache; }
		public IOrderBook GetOrderCache() { return OpenOrdersCache; }

		/// <summary>The connection's open position of that id (null when there is none).</summary>
		public OrderTypes.Position2 FindPosition(string positionId) { return OpenOrdersCache?.FindPositionById(positionId); }

		/// <summary>The connection's working order of that id (null when there is none).</summary>
		public OrderTypes.ProtectiveOrder FindOrder(string orderId) { return OpenOrdersCache?.FindOrder(orderId); }

		/// <summary>The connection's omnibus accounts (the account cache's omnibus store) and its change notification.</summary>
		public Accounts.AccountOmnibusCache GetOmnibusCache() { return accountCache?.Omnibus as Accounts.AccountOmnibusCache; }

		// The orders panel's subscriptions, on the connection's book: a position's take-profit / stop-loss
		// order added or removed, and an order's state changed.
		public void AddTakeOrderAddedHandler(System.Action<DataCache2, OrderTypes.Position2> handler) { OpenOrdersCache?.AddTakeProfitAddedHandler(handler); }
		public void RemoveTakeOrderAddedHandler(System.Action<DataCache2, OrderTypes.Position2> handler) { OpenOrdersCache?.RemoveTakeProfitAddedHandler(handler); }
		public void AddTakeOrderRemovedHandler(System.Action<DataCache2, OrderTypes.Position2> handler) { OpenOrdersCache?.AddTakeProfitRemovedHandler(handler); }
		public void RemoveTakeOrderRemovedHandler(System.Action<DataCache2, OrderTypes.Position2> handler) { OpenOrdersCache?.RemoveTakeProfitRemovedHandler(handler); }
		public void AddStopOrderAddedHandler(System.Action<DataCache2, OrderTypes.Position2> handler) { OpenOrdersCache?.AddStopLossAddedHandler(handler); }
		public void RemoveStopOrderAddedHandler(System.Action<DataCache2, OrderTypes.Position2> handler) { OpenOrdersCache?.RemoveStopLossAddedHandler(handler); }
		public void AddStopOrderRemovedHandler(System.Action<DataCache2, OrderTypes.Position2> handler) { OpenOrdersCache?.AddStopLossRemovedHandler(handler); }
		public void RemoveStopOrderRemovedHandler(System.Action<DataCache2, OrderTypes.Position2> handler) { OpenOrdersCache?.RemoveStopLossRemovedHandler(handler); }
		public void AddOrderChangedHandler(System.Action<DataCache2, OrderTypes.ProtectiveOrder> handler) { positionOrderCache?.AddOrderChangedHandler(handler); }
		public void RemoveOrderChangedHandler(System.Action<DataCache2, OrderTypes.ProtectiveOrder> handler) { positionOrderCache?.RemoveOrderChangedHandler(handler); }

		/// <summary>The connection's user groups (the registry the server's group messages fill).</summary>
		public OrderTypes.GroupRegistry UserGroups() { return OrderCache; }
		public OrderTypes.GroupRegistry GetUserGroupCache() { return OrderCache; }
		public OrderTypes.GroupRegistry accountGroups() { return OrderCache; }
		/// <summary>The connection's quote cache (the quote controller as a QuoteCache, as PortfolioInstrument reads it); null for another controller.</summary>
		public QuoteCache ReturnQuoteCache() { return quoteController as QuoteCache; }
		/// <summary>The connection's level-2 books (its one book, the quote cache, id 0); null without a quote cache.</summary>
		public BookSource GetBookSource() { QuoteCache book = ReturnQuoteCache(); return book == null ? null : new BookSource(book); }
		public int GetSelectedBookId() { return 0; }
		/// <summary>The dividends calendar's source: the connection's dividends query (NotificationCache).</summary>
		public App.Requests.DividendsQuery GetCalendarCache() { return NotificationCache; }

		public DataCache2 GetUsers() { return this; }
		public DataCache2 GetUserManager() { return this; }
		public User GetCurrentUser() { return LoginInfo?.CurrentUser; }

		/// <summary>The connection's login session (who is logged in).</summary>
		public OrderTypes.LoginSession GetCurrentSession() { return LoginInfo; }
		public OrderTypes.LoginSession GetLoginInfo() { return LoginInfo; }
		public OrderTypes.LoginSession GetAccountInfo() { return LoginInfo; }

		public IAccountRepository GetAccounts() { return AccountCache; }
		public IAccountRepository Accounts() { return AccountCache; }
		public IAccountRepository accounts() { return AccountCache; }
		public IAccountRepository GetAccountCache() { return AccountCache; }

		/// <summary>The block transfer has finished (IsReady).</summary>
		public bool IsLoaded() { return IsReady; }
		public IAccountRepository GetAccountData() { return AccountCache; }

		public RouteCaches.IRouteLookup GetRoutes() { return RouteCache; }
		public RouteCaches.IRouteLookup GetRouteCache() { return RouteCache; }
		public RouteCaches.IRouteLookup Routes() { return RouteCache; }
		public RouteCaches.IRouteLookup GetRoutesCache() { return RouteCache; }
		public com.TalnoNor.Trading.cache.Account FindAccount(string id) { return AccountCache?.FindAccount(id); }

		/// <summary>The connection's portfolio manager: its portfolio-management cache (= DepthCache).</summary>
		public App.Portfolio.PortfolioCache GetPortfolioManager() { return DepthCache; }
		/// <summary>The current portfolio group's accounts that no account group holds yet (one provider per connection).</summary>
		public App.Portfolio.FreeAccounts GetFreeAccounts() { return freeAccounts ?? (freeAccounts = new App.Portfolio.FreeAccounts(DepthCache)); }
		private App.Portfolio.FreeAccounts freeAccounts;

		/// <summary>The connection's report store (the reports the user may run, the trades and order-book reports) under the panels' names.</summary>
		public Reports.ReportCache GetReportManager() { return reportService; }
		public Reports.ReportCache Allowed() { return reportService; }
		public Reports.ReportCache GetReportsCache() { return reportService; }
		public DataCache2 Connection() { return this; }
		public TradeSession ReportsService() { return VendorStream; }

		/// <summary>
		/// The connection (session) the data cache talks to the server through; null while not
		/// connected.
		/// </summary>
		public TradeSession GetConnection() { return VendorStream; }
		public TradeSession getCurrentConnection() { return VendorStream; }
		/// <summary>The connection requests go out through (the news panel's summary request).</summary>
		public TradeSession GetSender() { return VendorStream; }
		public TradeSession GetVendorConnection() { return VendorStream; }
		/// <summary>The connection's order store, as the modify panel asks whether an order is managed: this cache.</summary>
		public DataCache2 GetTradingStore() { return this; }
		/// <summary>The exchanges' list settings the high / low list reads (none come from the server: the defaults).</summary>
		public Algorithms.ExchangeConfig GetExchangeConfig() { return new Algorithms.ExchangeConfig(); }
		/// <summary>The connection's notification messages (their counter and requests) and its products (the entitlements), as the notifications panel names them.</summary>
		public NotificationsModule.NotificationCounter GetMessageCache() { return EventCache; }
		public EntitlementSubscriptions.ProductManager GetProductCache() { return TradeRiskCache; }
		/// <summary>The same product entitlements under the names the calendars and lists take them by (the user's entitled products and exchanges).</summary>
		public EntitlementSubscriptions.ProductManager GetInstrumentFilter() { return TradeRiskCache; }
		public EntitlementSubscriptions.ProductManager GetUserCache() { return TradeRiskCache; }
		/// <summary>The connection's order executor (ConnectionManager) under the names the close and cancel paths use, and a position's close request sent through it.</summary>
		public Indicators.OrderExecutor GetOrderService() { return ConnectionManager; }
		public Indicators.OrderExecutor GetOrderManager() { return ConnectionManager; }
		public Connections.OrderResult SendClosePosition(App.Messages.OrderDetailsMessage message) { return ConnectionManager.ClosePositionOnVendor(message); }
		/// <summary>The order is managed (worked by the server for its parent: its IsManaged).</summary>
		public bool IsManaged(OrderTypes.ProtectiveOrder order) { return order != null && order.IsManaged; }
		public TradeSession GetVendor() { return VendorStream; }

		/// <summary>
		/// The name the connection's caches are kept under (the route name of the connection).
		/// </summary>
		public string GetKey() { return RouteName; }

		/// <summary>
		/// The market-data entitlements (products) of the user on the connection.
		/// </summary>
		public EntitlementSubscriptions.ProductManager GetEntitlementCache() { return TradeRiskCache; }
	}
}
