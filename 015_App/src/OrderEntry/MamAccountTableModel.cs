/*
 * Supplies one row of an account table. Each instance wraps an AccountGroupItem and turns it into
 * twenty column values, display labels, sort types and column layout entries. The constructor that
 * takes an item subscribes to its Changed event, and OnAccountGroupChanged passes each change on
 * to the registered IItemListeners, which then re-read the row through getValue and
 * getColumnLabel. Money columns are either converted with the asset balance's cross price or shown
 * as they are, depending on the connection's currency settings. When the item has no AssetBalance,
 * the account's assetBalanceDefault is used instead. Dispose detaches the row from the item, and
 * from then on every column reports its fallback value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using Calendar;
using Contracts;
using HotKeys;
using Localization;
using AppContext = AppContext2.AppContext;

namespace OrderEntry
{
	/// <summary>
	/// Acts as both the row item (IQuickTableItem) and the model that describes its columns
	/// (IQuickTableModel), so column metadata and row data come from the same object.
	/// </summary>
	public class MamAccountTableModel : ItemBase, IQuickTableItem, IDisposable, IQuickTableModel
	{
		public string Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;
			}
		}

		public string ItemId
		{
			get
			{
				return this.itemId;
			}
		}

		public AccountGroupItem Account
		{
			get
			{
				return this.accountGroupItem;
			}
		}

		/// <summary>
		/// Builds a row with no AccountGroupItem, so every column takes its fallback branch (false,
		/// 0.0 or an empty string) until nothing else changes it. Each construction bumps the
		/// shared counter, so the first row ever created gets ItemId "1", the next "2", and so on.
		/// </summary>
		public MamAccountTableModel() : base(null)
		{
			this.listeners = new List<IItemListener>();
			this.headerValues = new string[0];
			MamAccountTableModel.idCounter++;
			this.itemId = MamAccountTableModel.idCounter.ToString();
			this.sessionSettings = AppContext.CurrentUser();
		}

		/// <summary>
		/// The sessionSettings parameter is passed only to the base class; the sessionSettings
		/// field is taken from AppContext.CurrentUser(), the same as in the parameterless
		/// constructor. The Changed subscription keeps this row reachable from the group item until
		/// Dispose removes it.
		/// </summary>
		public MamAccountTableModel(AccountGroupItem accountsGroupItem, SessionSettings sessionSettings) : base(sessionSettings)
		{
			this.listeners = new List<IItemListener>();
			this.headerValues = new string[0];
			MamAccountTableModel.idCounter++;
			this.itemId = MamAccountTableModel.idCounter.ToString();
			this.accountGroupItem = accountsGroupItem;
			accountsGroupItem.Changed += new EventHandler(this.OnAccountGroupChanged);
			this.sessionSettings = AppContext.CurrentUser();
		}

		/// <summary>
		/// Runs on every Changed event of the wrapped group item and asks each listener to refresh
		/// this row. Listeners must not add or remove themselves from inside updateItem, because a
		/// foreach over a List&lt;T&gt; throws InvalidOperationException when the list changes
		/// during the loop.
		/// </summary>
		private void OnAccountGroupChanged(object sender, EventArgs ee)
		{
			foreach (IItemListener listener in this.listeners)
			{
				listener.updateItem(this);
			}
		}

		/// <summary>
		/// Can be called more than once: the null check makes later calls do nothing. Removing a
		/// newly created delegate for the same target and method unsubscribes the handler added in
		/// the constructor, because delegates compare by target and method.
		/// </summary>
		public void Dispose()
		{
			if (this.accountGroupItem == null)
			{
				return;
			}
			this.accountGroupItem.Changed -= new EventHandler(this.OnAccountGroupChanged);
			this.accountGroupItem = null;
		}

		/// <summary>
		/// Always 20, the length of columnParams; columnTypes has the same length.
		/// </summary>
		public int ColumnCount()
		{
			return MamAccountTableModel.columnParams.Length;
		}

		/// <summary>
		/// Ignores duplicates, so a listener is notified at most once per change even if it
		/// registers twice.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
			if (!this.listeners.Contains(listener))
			{
				this.listeners.Add(listener);
			}
		}

		public void removeItemListener(IItemListener listener)
		{
			if (this.listeners.Contains(listener))
			{
				this.listeners.Remove(listener);
			}
		}

		/// <summary>
		/// Indexes beyond columnTypes fall back to DOUBLE instead of throwing. Negative indexes are
		/// not guarded and throw.
		/// </summary>
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < MamAccountTableModel.columnTypes.Length)
			{
				return MamAccountTableModel.columnTypes[columnIndex];
			}
			return QuickTableComparingType.DOUBLE;
		}

		/// <summary>
		/// Returns the raw value used for sorting and totals, boxed as bool, double or string
		/// depending on the column. Columns past 19 return an empty string. Most money columns need
		/// both the group item and its account; without them they return 0.0.
		/// </summary>
		public object getValue(int column)
		{
			switch (column)
			{
			case 0:
				if (this.accountGroupItem != null)
				{
					return this.accountGroupItem.Active;
				}
				return false;
			// Quantity is shown in units unless lots are selected. For example, with quantity 2
			// and LotSize 100000 the value is 200000. The product is taken in decimal and then
			// cast to double to avoid binary rounding in the multiplication. Without an
			// instrument, the raw quantity is returned.
			case 1:
				if (this.accountGroupItem != null)
				{
					if (this.accountGroupItem.GetInstrument() != null)
					{
						if (!DateFormatter.ShowInLots())
						{
							return (double)((decimal)this.accountGroupItem.GetQuantity() * (decimal)this.accountGroupItem.GetInstrument().LotSize);
						}
						return this.accountGroupItem.GetQuantity();
					}
					else
					{
						return this.accountGroupItem.GetQuantity();
					}
				}
				else
				{
					return 0.0;
				}
			// Follows the same lots-versus-units rule as column 1, applied to MaxQuantity.
			case 2:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					if (this.accountGroupItem.GetInstrument() == null)
					{
						return this.accountGroupItem.MaxQuantity;
					}
					else
					{
						if (!DateFormatter.ShowInLots())
						{
							return (double)((decimal)this.accountGroupItem.MaxQuantity * (decimal)this.accountGroupItem.GetInstrument().LotSize);
						}
						return (double)this.accountGroupItem.MaxQuantity;
					}
				}
				else
				{
					return 0.0;
				}
			case 3:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					return this.accountGroupItem.GetAccount().UserLogin;
				}
				return "";
			case 4:
				if (this.accountGroupItem != null)
				{
					return this.accountGroupItem.GetAccountName();
				}
				return "";
			case 5:
				if (this.accountGroupItem != null)
				{
					return this.accountGroupItem.GetCoefficient();
				}
				return 0.0;
			case 6:
				if (this.accountGroupItem != null)
				{
					return this.accountGroupItem.Percent;
				}
				return 0.0;
			// The currency setting chooses between the account-currency Balance and the
			// cross-price converted BalanceCrossPrice. Either comes from the item's AssetBalance
			// when it has one, otherwise from the account itself.
			case 7:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					if (this.sessionSettings.Connection.GetCurrencySettings().UseAccountCurrency)
					{
						return (this.accountGroupItem.AssetBalance != null) ? this.accountGroupItem.AssetBalance.Balance : this.accountGroupItem.GetAccount().Balance;
					}
					return (this.accountGroupItem.AssetBalance != null) ? this.accountGroupItem.AssetBalance.BalanceCrossPrice : this.accountGroupItem.GetAccount().BalanceCrossPrice;
				}
				else
				{
					return 0.0;
				}
			// Current balance is Profit plus balance, converted by the cross price unless account
			// currency is in use. For example, profit 50 plus balance 1000 at cross price 1.1
			// gives 1155.
			case 8:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					var balance8 = (this.accountGroupItem.AssetBalance != null) ? this.accountGroupItem.AssetBalance.Balance : this.accountGroupItem.GetAccount().Balance;
					if (this.sessionSettings.Connection.GetCurrencySettings().UseAccountCurrency)
					{
						return this.accountGroupItem.GetAccount().Profit + balance8;
					}
					return (this.accountGroupItem.GetAccount().Profit + balance8) * (this.accountGroupItem.AssetBalance ?? this.accountGroupItem.GetAccount().assetBalanceDefault).getCrossPrice();
				}
				else
				{
					return 0.0;
				}
			// This column and columns 11 to 14 read ShowInAccountCurrency from
			// AppContext.CurrentUser() rather than from the sessionSettings field. A multiplier of
			// 1.0 leaves the amount in account currency.
			case 9:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					var assetBalance9 = this.accountGroupItem.AssetBalance ?? this.accountGroupItem.GetAccount().assetBalanceDefault;
					return assetBalance9.AvailableMargin * (AppContext.CurrentUser().Connection.ShowInAccountCurrency ? 1.0 : assetBalance9.getCrossPrice());
				}
				return 0.0;
			// For MARGIN accounts the asset balance's own figures are always converted by the
			// cross price. For example, (5000 - (1200 + 300)) * 1.1 = 3850. For other account
			// types the account's BalancePlusAllRisks is used as is when ShowInAccountCurrency is
			// set; otherwise the precomputed cross-price fields are used without a further
			// multiplication.
			case 10:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					var assetBalance10v = this.accountGroupItem.AssetBalance ?? this.accountGroupItem.GetAccount().assetBalanceDefault;
					if (this.accountGroupItem.GetAccount().AccountType == AccountType.MARGIN)
					{
						return (assetBalance10v.BalancePlusAllRisks - (assetBalance10v.MaintanceMargin + assetBalance10v.BlockedForOrders)) * assetBalance10v.getCrossPrice();
					}
					if (this.sessionSettings.Connection.ShowInAccountCurrency)
					{
						return this.accountGroupItem.GetAccount().BalancePlusAllRisks - (assetBalance10v.MaintanceMargin + assetBalance10v.BlockedForOrders);
					}
					return this.accountGroupItem.GetAccount().BalancePlusAllRisksCrossPrice - (assetBalance10v.MaintMarginForPositionCrossPrice + assetBalance10v.BlockedForOrdersCrossPrice);
				}
				else
				{
					return 0.0;
				}
			case 11:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					return this.accountGroupItem.InitialMargin * (AppContext.CurrentUser().Connection.ShowInAccountCurrency ? 1.0 : (this.accountGroupItem.AssetBalance ?? this.accountGroupItem.GetAccount().assetBalanceDefault).getCrossPrice());
				}
				return 0.0;
			case 12:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					return this.accountGroupItem.MaintenanceMargin * (AppContext.CurrentUser().Connection.ShowInAccountCurrency ? 1.0 : (this.accountGroupItem.AssetBalance ?? this.accountGroupItem.GetAccount().assetBalanceDefault).getCrossPrice());
				}
				return 0.0;
			case 13:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					return this.accountGroupItem.ImpactOnPortfolio * (AppContext.CurrentUser().Connection.ShowInAccountCurrency ? 1.0 : (this.accountGroupItem.AssetBalance ?? this.accountGroupItem.GetAccount().assetBalanceDefault).getCrossPrice());
				}
				return 0.0;
			case 14:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					return this.accountGroupItem.AfterTradeFunds * (AppContext.CurrentUser().Connection.ShowInAccountCurrency ? 1.0 : (this.accountGroupItem.AssetBalance ?? this.accountGroupItem.GetAccount().assetBalanceDefault).getCrossPrice());
				}
				return 0.0;
			// The Remove column has no data value; its content is left empty here.
			case 15:
				return "";
			// The fee columns check only accountGroupItem for null.
			case 16:
				if (this.accountGroupItem != null)
				{
					return this.accountGroupItem.ManagementFeeType.ToString();
				}
				return "";
			case 17:
				if (this.accountGroupItem != null)
				{
					return this.accountGroupItem.ManagementFee;
				}
				return 0.0;
			case 18:
				if (this.accountGroupItem != null)
				{
					return this.accountGroupItem.PerformanceFee;
				}
				return 0.0;
			// Unlike the other money columns, this one also requires an AssetBalance and does not
			// fall back to assetBalanceDefault. The value comes from Utils.GetAccountValue with
			// the MaintenanceMargin row key.
			case 19:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null && this.accountGroupItem.AssetBalance != null)
				{
					return Utils.GetAccountValue(RowKey.MaintenanceMargin, this.accountGroupItem.GetAccount(), this.accountGroupItem.AssetBalance, null);
				}
				return 0.0;
			default:
				return "";
			}
		}

		/// <summary>
		/// Builds the display text for a column and returns the raw value through o, which is
		/// always getValue's result for the same column. For several columns the text is formatted
		/// from unconverted amounts, so it can differ from o when cross-price conversion applies.
		/// </summary>
		public virtual string getColumnLabel(int column, out object o)
		{
			o = this.getValue(column);
			double a = 0.0;
			switch (column)
			{
			// Quantity text is formatted by the instrument's data cache, with lots or units
			// following the same setting as getValue. Without an instrument, the boxed value's
			// ToString is used.
			case 1:
				if (this.accountGroupItem != null && this.accountGroupItem.GetInstrument() != null)
				{
					return ((ICachedInstrument)this.accountGroupItem.GetInstrument()).DataCache.FormatQuantity(this.accountGroupItem.GetInstrument(), (double)o, DateFormatter.ShowInLots(), Utils.QuantityFormat);
				}
				return o.ToString();
			// The text always uses the plain Balance, whatever the currency setting. It is
			// formatted by the AssetBalance when present, otherwise by the account.
			case 7:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					double num = (this.accountGroupItem.AssetBalance != null) ? this.accountGroupItem.AssetBalance.Balance : this.accountGroupItem.GetAccount().Balance;
					if (this.accountGroupItem.AssetBalance != null)
					{
						return this.accountGroupItem.AssetBalance.formatTruncatePrice(num);
					}
					return this.Account.GetAccount().formatTruncatePrice(num);
				}
				else
				{
					return "0.0";
				}
			case 8:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					double num = this.accountGroupItem.GetAccount().Profit + ((this.accountGroupItem.AssetBalance != null) ? this.accountGroupItem.AssetBalance.Balance : this.accountGroupItem.GetAccount().Balance);
					if (this.accountGroupItem.AssetBalance != null)
					{
						return this.accountGroupItem.AssetBalance.formatTruncatePrice(num);
					}
					return this.Account.GetAccount().formatTruncatePrice(num);
				}
				return "0.0";
			// Formats AvailableMargin without the cross-price factor that getValue applies. The
			// formatter belongs to whichever balance supplied the amount.
			case 9:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					if (this.accountGroupItem.AssetBalance == null)
					{
						a = this.accountGroupItem.GetAccount().assetBalanceDefault.AvailableMargin;
						return this.accountGroupItem.GetAccount().assetBalanceDefault.formatTruncatePrice(a);
					}
					a = this.accountGroupItem.AssetBalance.AvailableMargin;
					return this.accountGroupItem.AssetBalance.formatTruncatePrice(a);
				}
				else
				{
					return "0.0";
				}
			// Recomputes the free margin from columns 10 without any cross-price conversion.
			// MARGIN accounts use the asset balance's BalancePlusAllRisks, and other account types
			// use the account's.
			case 10:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					var assetBalance10 = this.accountGroupItem.AssetBalance ?? this.Account.GetAccount().assetBalanceDefault;
					double num = (this.Account.GetAccount().AccountType == AccountType.MARGIN) ? (assetBalance10.BalancePlusAllRisks - (assetBalance10.MaintanceMargin + assetBalance10.BlockedForOrders)) : (this.Account.GetAccount().BalancePlusAllRisks - (assetBalance10.MaintanceMargin + assetBalance10.BlockedForOrders));
					if (this.accountGroupItem.AssetBalance == null)
					{
						return this.Account.GetAccount().formatTruncatePrice(num);
					}
					return this.accountGroupItem.AssetBalance.formatTruncatePrice(num);
				}
				else
				{
					return "0.0";
				}
			// Columns 11 to 14 share one pattern: the item's raw amount is formatted by its
			// AssetBalance, or by the account's default balance when it has none.
			case 11:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					a = this.accountGroupItem.InitialMargin;
					if (this.accountGroupItem.AssetBalance == null)
					{
						return this.accountGroupItem.GetAccount().assetBalanceDefault.formatTruncatePrice(a);
					}
					return this.accountGroupItem.AssetBalance.formatTruncatePrice(a);
				}
				else
				{
					return "0.0";
				}
			case 12:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					a = this.accountGroupItem.MaintenanceMargin;
					if (this.accountGroupItem.AssetBalance == null)
					{
						return this.accountGroupItem.GetAccount().assetBalanceDefault.formatTruncatePrice(a);
					}
					return this.accountGroupItem.AssetBalance.formatTruncatePrice(a);
				}
				else
				{
					return "0.0";
				}
			case 13:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					a = this.accountGroupItem.ImpactOnPortfolio;
					if (this.accountGroupItem.AssetBalance == null)
					{
						return this.accountGroupItem.GetAccount().assetBalanceDefault.formatTruncatePrice(a);
					}
					return this.accountGroupItem.AssetBalance.formatTruncatePrice(a);
				}
				else
				{
					return "0.0";
				}
			case 14:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					a = this.accountGroupItem.AfterTradeFunds;
					if (this.accountGroupItem.AssetBalance == null)
					{
						return this.accountGroupItem.GetAccount().assetBalanceDefault.formatTruncatePrice(a);
					}
					return this.accountGroupItem.AssetBalance.formatTruncatePrice(a);
				}
				else
				{
					return "0.0";
				}
			// Shows the fee type's enum name passed through Localizer, so the text follows the UI
			// language.
			case 16:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					return Localizer.GetString(this.accountGroupItem.ManagementFeeType.ToString());
				}
				return "";
			// The fee is a percentage except for LIKE_PRICE, where it is a fixed amount in
			// FeeCurrency. For example, 2.5 becomes "2.5 %", or "2.5 " followed by the currency
			// for LIKE_PRICE.
			case 17:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					a = this.accountGroupItem.ManagementFee;
					if (this.accountGroupItem.ManagementFeeType != EMamManagementFeeType.LIKE_PRICE)
					{
						return a + " %";
					}
					return a + " " + this.accountGroupItem.FeeCurrency;
				}
				else
				{
					return "0.0 %";
				}
			case 18:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null)
				{
					return this.accountGroupItem.PerformanceFee + " %";
				}
				return "0.0 %";
			// Formatted by Utils.FormatAccountValue under the same AssetBalance requirement as
			// getValue; the fallback text is "0.0 %".
			case 19:
				if (this.accountGroupItem != null && this.accountGroupItem.GetAccount() != null && this.accountGroupItem.AssetBalance != null)
				{
					return Utils.FormatAccountValue(RowKey.MaintenanceMargin, this.accountGroupItem.GetAccount(), this.accountGroupItem.AssetBalance, null);
				}
				return "0.0 %";
			// Reached by columns 0, 2 to 6, 15 and any index past 19. A double is rounded to two
			// places, so 1.23456 shows as "1.23". Booleans and strings use ToString, and null
			// becomes an empty string.
			default:
				if (o is double)
				{
					a = Math.Round((double)o, 2);
					if (column == 11 || column == 12 || column == 13 || column == 14)
					{
						if (this.accountGroupItem.AssetBalance == null)
						{
							return this.accountGroupItem.GetAccount().assetBalanceDefault.formatTruncatePrice(a);
						}
						return this.accountGroupItem.AssetBalance.formatTruncatePrice(a);
					}
					else
					{
						if (column != 9)
						{
							return a.ToString();
						}
						return "";
					}
				}
				else
				{
					if (o == null)
					{
						return "";
					}
					return o.ToString();
				}
			}
		}

		/// <summary>
		/// Adds a currency name to totals of money columns (index 7 and above) once the conversion
		/// table holds at least one rate. A missing cache or table makes num null, and a null
		/// comparison is false, so the base text is returned unchanged. With account currency in
		/// use, the first configured currency name is used; otherwise the cache's cross currency.
		/// </summary>
		public override string FormatTotal(double result, int column)
		{
			string result2 = base.FormatTotal(result, column);
			var num = this.sessionSettings.Connection.DCache?.GetConversionTable()?.GetRateCount();
			if (num > 0 && column >= 7)
			{
				CurrencySettings y = this.sessionSettings.Connection.GetCurrencySettings();
				string arg = y.UseAccountCurrency ? y.CurrencyNames[0] : AppContext.CurrentUser().Connection.DCache.CrossCurrency;
				return result2 + " " + arg;
			}
			return result2;
		}

		/// <summary>
		/// Copies the layout entry for column i and sets its MenuIndex from headerKeys before
		/// returning it. An i outside 0 to 19 throws IndexOutOfRangeException.
		/// </summary>
		public ColumnParams GetColumnParams(int i)
		{
			ColumnParams quickTableColumnLayoutParams = MamAccountTableModel.columnParams[i];
			quickTableColumnLayoutParams.MenuIndex = this.GetMenuIndex(quickTableColumnLayoutParams.HeaderKey);
			return quickTableColumnLayoutParams;
		}

		/// <summary>
		/// The value read back always reflects the group item's Active flag, not what was last
		/// assigned. A row without an item reads as Unchecked.
		/// </summary>
		public override CheckState CheckedState
		{
			get
			{
				if (this.accountGroupItem != null && this.accountGroupItem.Active)
				{
					return CheckState.Checked;
				}
				return CheckState.Unchecked;
			}
			set
			{
				base.CheckedState = value;
			}
		}

		public bool NeedSortMenu
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gives a column's position in the column menu order. For example,
		/// "panel.MamManagerPanel.account.Remove" maps to 1. Keys missing from headerKeys, such as
		/// MaxQty or the fee columns, get 1000, which places them after all listed keys.
		/// </summary>
		public int GetMenuIndex(string headerKey)
		{
			if (MamAccountTableModel.headerKeys.Contains(headerKey))
			{
				return MamAccountTableModel.headerKeys.IndexOf(headerKey);
			}
			return 1000;
		}

		/// <summary>
		/// headerValues starts as an empty array and nothing in this class assigns it again, so
		/// this base version throws for any column unless a subclass overrides it.
		/// </summary>
		protected virtual string GetHeaderValue(int column)
		{
			return this.headerValues[column];
		}

		/// <summary>
		/// Looks up the header value through Localizer; it inherits GetHeaderValue's behaviour on
		/// an empty array.
		/// </summary>
		protected virtual string GetHeaderColumnLabel(int column)
		{
			return Localizer.GetString(this.GetHeaderValue(column));
		}

		public bool IsSelected
		{
			get
			{
				return this.isSelected;
			}
			set
			{
				this.isSelected = value;
			}
		}

		/// <summary>
		/// Null both before a group item is given and after Dispose; every column method checks it
		/// before reading anything.
		/// </summary>
		private AccountGroupItem accountGroupItem = null;

		private string label;

		/// <summary>
		/// Shared by all instances and only ever incremented, so ItemIds are unique within one
		/// process run.
		/// </summary>
		private static int idCounter = 0;

		private string itemId;

		/// <summary>
		/// Keeps insertion order, and addItemListener keeps entries unique.
		/// </summary>
		private List<IItemListener> listeners;

		/// <summary>
		/// Sort type for each of the 20 columns, in the same order as getValue's cases.
		/// </summary>
		private static QuickTableComparingType[] columnTypes = new QuickTableComparingType[]
		{
			QuickTableComparingType.BOOLEAN,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.BOOLEAN,
			QuickTableComparingType.BOOLEAN,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.BOOLEAN,
			QuickTableComparingType.BOOLEAN,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE,
			QuickTableComparingType.DOUBLE
		};

		private string[] headerValues;

		/// <summary>
		/// Layout entries in display column order; index n here describes getValue's case n, and
		/// the first argument is the localization and menu key.
		/// </summary>
		private static ColumnParams[] columnParams = new ColumnParams[]
		{
			new ColumnParams("panel.MamManagerPanel.account.Active", 80, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.Qty", 80, ColumnAlignment.RIGHT, false, true, false, false, true, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.MaxQty", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.UserLogin", 80, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.Account", 80, ColumnAlignment.CENTER, false, true, false, false, true, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.Coefficient", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, false),
			new ColumnParams("panel.MamManagerPanel.account.Percent", 80, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, false),
			new ColumnParams("panel.MamManagerPanel.account.Balance", 80, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.accounts.CurBalance", 80, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.accounts.AvailableMargin", 60, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.accounts.MarginAvailableReal", 80, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.InitialMargin", 80, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.MaintenanceMargin", 80, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.ImpactOnPortfolio", 80, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.AfterTradeFunds", 80, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.Remove", 40, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.EMamManagementFeeType", 40, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.managementFee", 40, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.MamManagerPanel.account.performanceFee", 40, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true),
			new ColumnParams("panel.accounts.MaintMargin", 40, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnFormat.ORDER, true)
		};

		/// <summary>
		/// Menu order for the column keys. A column's position here, not its position in
		/// columnParams, becomes its MenuIndex.
		/// </summary>
		private static List<string> headerKeys = new List<string>
		{
			"panel.MamManagerPanel.account.Active",
			"panel.MamManagerPanel.account.Remove",
			"panel.MamManagerPanel.account.Account",
			"panel.MamManagerPanel.account.UserLogin",
			"panel.MamManagerPanel.account.Qty",
			"panel.MamManagerPanel.account.Coefficient",
			"panel.MamManagerPanel.account.Percent",
			"panel.MamManagerPanel.account.Balance",
			"panel.accounts.CurBalance",
			"panel.accounts.AvailableMargin",
			"panel.MamManagerPanel.account.AfterTradeFunds",
			"panel.MamManagerPanel.account.ImpactOnPortfolio",
			"panel.accounts.MarginAvailableReal",
			"panel.MamManagerPanel.account.InitialMargin",
			"panel.MamManagerPanel.account.MaintenanceMargin",
			"panel.accounts.MaintMargin"
		};

		/// <summary>
		/// Holds the current user's context captured at construction. FormatTotal, columns 7, 8 and
		/// 10 read the connection settings through it.
		/// </summary>
		private AppContext sessionSettings;

		private bool isSelected;
	}
}
