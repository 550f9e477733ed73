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
		/// <summary>The server's number format (its DOUBLE_FORMAT rule, the one Utils.ResolveDoubleFormat applies); null when unset.</summary>
		public string GetNumberFormat() { return Rules?.GetRuleValue("DOUBLE_FORMAT", null); }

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

		/// <summary>The connection's quote cache (the quote controller as a QuoteCache, as PortfolioInstrument reads it); null for another controller.</summary>
		public QuoteCache ReturnQuoteCache() { return quoteController as QuoteCache; }
		/// <summary>The connection's level-2 books (its one book, the quote cache, id 0); null without a quote cache.</summary>
		public BookSource GetBookSource() { QuoteCache book = ReturnQuoteCache(); return book == null ? null : new BookSource(book); }
		public int GetSelectedBookId() { return 0; }

		public DataCache2 GetUsers() { return this; }
		public User GetCurrentUser() { return LoginInfo?.CurrentUser; }

		public com.TalnoNor.Trading.cache.Account FindAccount(string id) { return AccountCache?.FindAccount(id); }

		/// <summary>The current portfolio group's accounts that no account group holds yet (one provider per connection).</summary>
		public App.Portfolio.FreeAccounts GetFreeAccounts() { return freeAccounts ?? (freeAccounts = new App.Portfolio.FreeAccounts(DepthCache)); }
		private App.Portfolio.FreeAccounts freeAccounts;

		/// <summary>The connection's report store (the reports the user may run, the trades and order-book reports) under the panels' names.</summary>
		public Reports.ReportCache GetReportManager() { return reportService; }

		/// <summary>The exchanges' list settings the high / low list reads (none come from the server: the defaults).</summary>
		public Algorithms.ExchangeConfig GetExchangeConfig() { return new Algorithms.ExchangeConfig(); }
		public Connections.OrderResult SendClosePosition(App.Messages.OrderDetailsMessage message) { return ConnectionManager.ClosePositionOnVendor(message); }

	}
}
