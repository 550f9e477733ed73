using System;
using System.Collections.Generic;
using TradeHistory;

namespace Charting
{
	/// <summary>
	/// Plain callbacks on the account list of the session's trade manager: each handler is wrapped into
	/// the manager's AccountsUpdated handler once and kept, so that removing the same handler takes the
	/// same wrapper off. The account list raises no change of an account's type of its own, so those
	/// handlers hear the same account-list changes.
	/// </summary>
	public partial class UserSession
	{
		private readonly Dictionary<Delegate, AccountsEventHandler> accountsHandlers = new Dictionary<Delegate, AccountsEventHandler>();

		public void AddAccountsChangedHandler(Action handler)
		{
			this.AddAccountsHandler(handler, (sender, accounts) => handler());
		}

		public void RemoveAccountsChangedHandler(Action handler)
		{
			this.RemoveAccountsHandler(handler);
		}

		public void AddAccountTypeChangedHandler(EventHandler handler)
		{
			this.AddAccountsHandler(handler, (sender, accounts) => handler(sender, EventArgs.Empty));
		}

		public void RemoveAccountTypeChangedHandler(EventHandler handler)
		{
			this.RemoveAccountsHandler(handler);
		}

		/// <summary>An account added to the active connection's account store (its AccountAdded).</summary>
		public void AddAccountAddedHandler(Accounts2.AccountEventHandler handler)
		{
			Accounts2.IAccountRepository accounts = this.GetAccountCache();
			if (accounts != null)
			{
				accounts.AccountAdded += handler;
			}
		}

		public void RemoveAccountAddedHandler(Accounts2.AccountEventHandler handler)
		{
			Accounts2.IAccountRepository accounts = this.GetAccountCache();
			if (accounts != null)
			{
				accounts.AccountAdded -= handler;
			}
		}

		private void AddAccountsHandler(Delegate handler, AccountsEventHandler wrapper)
		{
			TradingDataManager manager = this.Manager;
			if (handler == null || manager == null || this.accountsHandlers.ContainsKey(handler))
			{
				return;
			}
			this.accountsHandlers[handler] = wrapper;
			manager.AccountsUpdated += wrapper;
		}

		private void RemoveAccountsHandler(Delegate handler)
		{
			if (handler == null || !this.accountsHandlers.TryGetValue(handler, out AccountsEventHandler wrapper))
			{
				return;
			}
			this.accountsHandlers.Remove(handler);
			TradingDataManager manager = this.Manager;
			if (manager != null)
			{
				manager.AccountsUpdated -= wrapper;
			}
		}
	}
}
