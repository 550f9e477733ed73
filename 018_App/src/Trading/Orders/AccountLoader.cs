/*
 * Merges per-account counts and money figures into AccountRow objects on a background thread and
 * hands the list to DataLoaded subscribers. Load aborts any running loader before starting
 * LoadAccounts through TaskRunner.wpv, and keeps the returned thread for StopLoader and Dispose.
 * Handlers run on that worker thread, not on the caller's.
 */
using hv;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Trading.Orders
{
	public class AccountLoader : IDisposable
	{
		private Thread loaderThread;
		private MultiDataCache multiDataCache;
		private Action<List<AccountRow>> dataLoaded;

		/// <summary>
		/// Add and remove retry a compare-and-swap until no other thread has changed the delegate
		/// in between, so concurrent subscriptions are not lost.
		/// </summary>
		public event Action<List<AccountRow>> DataLoaded
		{
			add
			{
				Action<List<AccountRow>> action = this.dataLoaded;
				Action<List<AccountRow>> action2;
				do
				{
					action2 = action;
					Action<List<AccountRow>> value2 = (Action<List<AccountRow>>)Delegate.Combine(action2, value);
					action = Interlocked.CompareExchange(ref this.dataLoaded, value2, action2);
				}
				while ((object)action != action2);
			}
			remove
			{
				Action<List<AccountRow>> action = this.dataLoaded;
				Action<List<AccountRow>> action2;
				do
				{
					action2 = action;
					Action<List<AccountRow>> value2 = (Action<List<AccountRow>>)Delegate.Remove(action2, value);
					action = Interlocked.CompareExchange(ref this.dataLoaded, value2, action2);
				}
				while ((object)action != action2);
			}
		}

		public AccountLoader(MultiDataCache multiDataCache)
		{
			this.multiDataCache = multiDataCache;
		}

		public void Load(List<string> omnibusAccounts)
		{
			this.StopLoader();
			this.loaderThread = TaskRunner.wpv(this.LoadAccounts, omnibusAccounts);
		}

		private void LoadAccounts(object param)
		{
			List<string> list = param as List<string>;
			List<AccountRow> list2 = new List<AccountRow>();
			Dictionary<string, AccountSummary2> dictionary = this.multiDataCache.axnm.QgoB(list);
			Dictionary<string, AccountFigures> dictionary2 = this.multiDataCache.axnm.QwoB(list);
			// One row is built per list entry, in list order.
			foreach (string item in list)
			{
				// An id missing from either dictionary gets an empty object. For example, if only
				// A has figures in ["A","B"], row B shows zeros and, with a null TradableId, the
				// not-available text in its money columns.
				AccountSummary2 value = default(AccountSummary2);
				if (!dictionary.TryGetValue(item, out value))
				{
					value = new AccountSummary2();
				}
				AccountFigures value2 = default(AccountFigures);
				if (!dictionary2.TryGetValue(item, out value2))
				{
					value2 = new AccountFigures();
				}
				AccountRow row = new AccountRow(this.multiDataCache);
				row.AccountId = item;
				row.CashBalance = value2.CashBalance;
				row.AvailableFunds = value2.AvailableFunds;
				row.MarginUsed = value2.MarginUsed;
				row.MarginAvailable = value2.MarginAvailable;
				row.PortfolioValue = value2.PortfolioValue;
				row.NetWorth = value2.NetWorth;
				row.UnrealizedPnl = value2.UnrealizedPnl;
				row.RealizedPnl = value2.RealizedPnl;
				row.DayPnl = value2.DayPnl;
				row.OrderCount = value.OrderCount;
				row.PositionCount = value.PositionCount;
				row.TradableId = value2.TradableId;
				list2.Add(row);
			}
			// The local copy keeps a concurrent unsubscribe from nulling the delegate between the
			// check and the call.
			Action<List<AccountRow>> handler = this.dataLoaded;
			if (handler != null)
			{
				handler(list2);
			}
			// Cleared only while it still holds this worker, so a newer load is not lost.
			Interlocked.CompareExchange<Thread>(ref this.loaderThread, null, Thread.CurrentThread);
		}

		private void StopLoader()
		{
			if (this.loaderThread != null)
			{
				// Any exception from Abort is swallowed, and the reference then stays set.
				try
				{
					this.loaderThread.Abort();
					this.loaderThread = null;
				}
				catch
				{
				}
			}
		}

		public void Dispose()
		{
			this.StopLoader();
		}
	}
}
