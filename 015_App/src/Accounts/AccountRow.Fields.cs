using System.Collections;
using System.Collections.Generic;
using AccountColumns;
using AccountSelection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Accounts
{
	/// <summary>
	/// The state of an accounts-table row: the account and asset balance it shows and the
	/// column set shared by all rows.
	/// </summary>
	public partial class AccountRow
	{
		private static HashSet<AccountValueId> summaryColumns;

		// User.Status of a user who is not signed in (any other value reads as online, as the other
		// account-table renderings test it against 0).
		private const int UserStatusOffline = 0;

		private static QuickTableComparingType[] columnTypes;

		protected static ColumnParams[] columns;

		private static HashSet<AccountValueId> currentStateColumns;

		private static Dictionary<string, int> menuIndexes;

		/// <summary>The asset whose precision money totals are truncated to; null formats them plainly.</summary>
		private Asset totalFormatter;
		// The asset balances panel sets it on its totals row as Asset (the rows' common asset).
		public Asset Asset
		{
			get { return totalFormatter; }
			set { totalFormatter = value; }
		}

		private Account account;

		private AssetBalance assetBalance;
		// The account details panel points a row at the balance of the asset the user picked.
		public AssetBalance currentAssetBalance
		{
			get { return assetBalance; }
			set { assetBalance = value; }
		}
		// The row's asset is the asset of its balance; setting another asset switches the row to the
		// account's balance in that asset (kept as it is when the account has none).
		public Asset currentAsset
		{
			get { return assetBalance?.Asset; }
			set
			{
				if (value == null || account == null || (assetBalance != null && assetBalance.Asset == value))
					return;
				AssetBalance balance = account.GetAssetBalanceByName(value.Name);
				if (balance != null)
					assetBalance = balance;
			}
		}

		private Asset estimatedCurrency;


		private ArrayList listeners;

		private string[] headerValues;

		private string currencyName;

		private bool useAccountCurrency;

		private bool showAllColumns;

		private bool disposed;
	}
}
