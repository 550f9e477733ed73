using System.Collections.Generic;
using OrderTypes;

namespace Charting
{
	/// <summary>The orders panel's list of the session's orders: the working ones only, or all of them (the active connection's order book).</summary>
	public class SessionOrderList
	{
		private readonly TradeHistory.IOrderBook book;

		public SessionOrderList(TradeHistory.IOrderBook book)
		{
			this.book = book;
		}

		public List<ProtectiveOrder> GetOrders(bool activeOnly)
		{
			if (book == null)
				return new List<ProtectiveOrder>();
			return activeOnly ? book.GetActiveOrders() : book.GetOrders();
		}
	}

	public partial class UserSession
	{
		public SessionOrderList GetOrderCacheHandler() { return new SessionOrderList(this.DCache?.OpenOrdersCache); }

		/// <summary>The session's accounts as the watchlist asks them: this session (its selected account).</summary>
		public UserSession GetAccountsStorage() { return this; }

		/// <summary>The account selected in the session when it passes the filter; null otherwise.</summary>
		public com.TalnoNor.Trading.cache.Account GetSelectedAccount(System.Func<com.TalnoNor.Trading.cache.Account, bool> filter)
		{
			var account = TradeHistory.TradeApplication.Instance?.Session?.SelectedAccount;
			return account != null && (filter == null || filter(account)) ? account : null;
		}
	}
}
