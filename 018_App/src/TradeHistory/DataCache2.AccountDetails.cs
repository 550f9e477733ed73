using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace TradeHistory
{
	/// <summary>
	/// The account details panel's subscriptions on the connection: an account's cash (its balances) was loaded
	/// anew (the account store's AccountAssetsLoaded), and the removal of a risk-plan handler under its name.
	/// </summary>
	public partial class DataCache2
	{
		private readonly Dictionary<Action<Account>, Accounts2.AccountEventHandler> cashHandlers = new Dictionary<Action<Account>, Accounts2.AccountEventHandler>();

		public void AddCashReinitializedHandler(Action<Account> handler)
		{
			if (handler == null || accountCache == null)
				return;
			Accounts2.AccountEventHandler wrapper = (sender, account) => handler(account);
			lock (cashHandlers)
			{
				if (cashHandlers.ContainsKey(handler))
					return;
				cashHandlers[handler] = wrapper;
			}
			accountCache.AccountAssetsLoaded += wrapper;
		}

		public void RemoveCashReinitializedHandler(Action<Account> handler)
		{
			if (handler == null || accountCache == null)
				return;
			Accounts2.AccountEventHandler wrapper;
			lock (cashHandlers)
			{
				if (!cashHandlers.TryGetValue(handler, out wrapper))
					return;
				cashHandlers.Remove(handler);
			}
			accountCache.AccountAssetsLoaded -= wrapper;
		}
	}
}
