using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Charting
{
	/// <summary>
	/// The account linking of the panels in the user's session: the accounts the linked panels
	/// show, the primary account among them (the one a new order goes to), and the accounts kept out
	/// of linking by account number.
	/// </summary>
	public class AccountLinking
	{
		private readonly List<Account> linkedAccounts = new List<Account>();

		private readonly Dictionary<string, Account> excludedAccounts = new Dictionary<string, Account>();

		private Account primaryAccount;

		public void SetLinkedAccounts(List<Account> accounts)
		{
			lock (this.linkedAccounts)
			{
				this.linkedAccounts.Clear();
				if (accounts != null)
				{
					this.linkedAccounts.AddRange(accounts);
				}
			}
		}

		public List<Account> GetLinkedAccounts()
		{
			return this.linkedAccounts;
		}

		/// <summary>Raised when the primary account changes to another account (sender: that account's data cache).</summary>
		public event Accounts2.AccountEventHandler CurrentAccountChanged;

		public void SetPrimaryAccount(Account account)
		{
			bool changed = !ReferenceEquals(this.primaryAccount, account);
			this.primaryAccount = account;
			if (changed)
			{
				this.CurrentAccountChanged?.Invoke(account?.DataCache, account);
			}
		}

		/// <summary>
		/// The primary account; without one, the account the user selected in the session.
		/// </summary>
		public Account GetCurrentAccount()
		{
			return this.primaryAccount ?? TradeHistory.TradeApplication.Instance?.Session?.SelectedAccount;
		}

		public Dictionary<string, Account> GetExcludedAccounts()
		{
			return this.excludedAccounts;
		}

		/// <summary>
		/// The account is one of the accounts kept out (the trade and order tables drop its rows).
		/// The flag the tables pass (false at every caller) asks nothing more here: the excluded
		/// accounts are the whole filter.
		/// </summary>
		public bool IsFiltered(Account account, bool refresh)
		{
			if (account == null)
				return false;
			return this.excludedAccounts.ContainsValue(account);
		}
	}
}
