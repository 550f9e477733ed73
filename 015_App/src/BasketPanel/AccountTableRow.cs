/*
 * Turns one trading account, paired with one of its asset balances, into a row of an accounts
 * table. getValue returns a typed value per column for sorting and totals, getColumnLabel returns
 * the display text, and GetColumnParams decides for each column whether it is shown for the
 * current user, account and settings. Column numbers are positions in the static columnParams
 * array built in the static constructor, and every switch in the class, along with
 * columnDataTypes, fixedColumnIndexes and FormatTotal, uses those same positions. Most money
 * values come from Utils.GetAccountValue multiplied by CrossPriceFactor, which converts to the
 * connection's base currency unless AccountCurrencyMode is on. When results are restricted,
 * IsResultHidden makes value and label fall back to typed placeholders, and BuildAccountDetails
 * reuses the same row logic to build a label-to-text map for one account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BasketPanel
{
	public partial class AccountTableRow : QuickTableRowBase, BasketInterfaces.IBasketItem, IDisposable, TradeSelectors.IQuickTableItem
	{
		/// <summary>
		/// When true, values stay in the account's own currency: CrossPriceFactor returns 1.0, and
		/// the profit and fund-capital cases in getValue pick their plain fields instead of the
		/// CrossPrice variants. It is independent of Connection.ShowInAccountCurrency, which drives
		/// the margin, blocked-funds and swap cases instead, so the two switches can disagree for
		/// the same row.
		/// </summary>
		public bool AccountCurrencyMode
		{
			get
			{
				return accountCurrencyMode;
			}
			set
			{
				accountCurrencyMode = value;
			}
		}

		/// <summary>
		/// Multiplier that getValue applies to most money columns. It is 1.0 in account-currency
		/// mode or when no asset balance is set. Otherwise it asks the account's data cache for the
		/// mid cross price from the balance's asset to the connection's base currency, using the
		/// default rate source. For example, with a mid rate of 1.1 a balance of 100 is reported as
		/// 110. The getter computes the price again on each read, so values follow rate changes
		/// without rebuilding the row.
		/// </summary>
		private double CrossPriceFactor
		{
			get
			{
				if (AccountCurrencyMode || assetBalance == null)
				{
					return 1.0;
				}
				// The cast to DataCacheBusinessObject gives access to the account's FDataCache.
				// The base currency comes from the global application context, not from anything
				// stored on the row.
				return ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)account).FDataCache.CrossRates.GetCrossPrice(assetBalance.Asset.Name, Session.AppContext.GetInstance().Connection.DCache.BaseCurrency, Orders2.CrossPriceMode.Mid, Orders2.RateSource.Default);
			}
		}

		/// <summary>
		/// Builds a row for one account and asset balance. A non-null assetBalance argument wins;
		/// when it is null the account's default balance is used. The owner name is resolved once
		/// here from the user's group and stored, so the row keeps that name for its lifetime.
		/// EstimatedCurrency is kept for the estimate-value column and for the MaxDailyLossLimit
		/// label.
		/// </summary>
		public AccountTableRow(com.TalnoNor.Trading.cache.Account account, Session.SessionSettings sessionSettings, com.TalnoNor.Trading.cache.AssetBalance assetBalance, com.TalnoNor.Trading.cache.Asset EstimatedCurrency)
			: base(sessionSettings)
		{
			// Listener list starts empty with room for ten; addItemListener keeps duplicates out
			// of it.
			itemListeners = new ArrayList(10);
			// Holds a single empty header entry, so as constructed GetHeaderValue can read only
			// index 0.
			headerValues = new string[1] { "" };
			// The field is taken from the application-context singleton, not from the
			// sessionSettings argument, which reaches only the base constructor. getValue reads
			// Connection.ShowInAccountCurrency through this field.
			this.sessionSettings = Session.AppContext.GetInstance();
			this.account = account;
			estimatedCurrency = EstimatedCurrency;
			// Any exception while reading the default balance is logged and swallowed, leaving
			// assetBalance unset. Columns and helpers that read assetBalance then depend on it
			// being assigned before use.
			try
			{
				if (assetBalance != null)
				{
					this.assetBalance = assetBalance;
				}
				else if (this.account != null)
				{
					this.assetBalance = this.account.assetBalanceDefault;
				}
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.LogException(ex);
			}
			// The group lookup needs the account, its user and the data cache all present. If any
			// is missing, ownerName becomes an empty string. If all are present but GetGroupById
			// finds no group, ownerName stays unset, and getValue column 38 maps that null to an
			// empty string.
			if (this.account != null && this.account.User != null && ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)this.account).DataCache != null)
			{
				IOrderEntry.UserGroup userGroup = ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)this.account).DataCache.GetUserGroups().GetGroupById(this.account.User.GroupId);
				if (userGroup != null)
				{
					ownerName = userGroup.GetName();
				}
			}
			else
			{
				ownerName = "";
			}
		}

		/// <summary>
		/// Builds a row with no account, asset balance or owner name. GetCurrentAccount and
		/// AccountUser return null for such a row. getValue, getColumnLabel, ItemId and ToString
		/// dereference account, so they need an account before use.
		/// </summary>
		public AccountTableRow(Session.SessionSettings sessionSettings = null)
			: base(sessionSettings)
		{
			itemListeners = new ArrayList(10);
			headerValues = new string[1] { "" };
			this.sessionSettings = Session.AppContext.GetInstance();
		}

		public override com.TalnoNor.Trading.cache.Account GetCurrentAccount()
		{
			return account;
		}

		/// <summary>
		/// An account row is tied to no instrument, so this returns null for every row.
		/// </summary>
		public override Orders2.Instrument2 GetCurrentInstrument()
		{
			return null;
		}

		/// <summary>
		/// Returns null both when no account is set and when the account itself has no user.
		/// </summary>
		public com.TalnoNor.Trading.cache.User AccountUser
		{
			get
			{
				if (account == null)
				{
					return null;
				}
				return account.User;
			}
		}

		/// <summary>
		/// Joins the account login and the asset id with a colon, so an account listed once per
		/// asset balance gets a distinct id per row. For example, login 1001 with asset id 5 gives
		/// 1001:5. Both account and assetBalance must be set.
		/// </summary>
		public virtual string ItemId
		{
			get
			{
				return account.AccountLogin + ":" + assetBalance.Asset.Id;
			}
		}

		/// <summary>
		/// Counts the static column table shared by all rows. getColumnLabel consults
		/// overrideLabels only for indexes at or above this count.
		/// </summary>
		public virtual int ColumnCount()
		{
			return columnParams.Length;
		}

		/// <summary>
		/// The body is empty: disposing a row leaves its listeners and its account and balance
		/// references in place.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Adds a listener only if it is not already present by Equals, so repeated registration
		/// leaves a single entry.
		/// </summary>
		public virtual void addItemListener(AccountSelection.IItemListener listener)
		{
			if (!itemListeners.Contains(listener))
			{
				itemListeners.Add(listener);
			}
		}

		/// <summary>
		/// Removes the listener if present; removing one that was never added does nothing.
		/// </summary>
		public virtual void removeItemListener(AccountSelection.IItemListener listener)
		{
			if (itemListeners.Contains(listener))
			{
				itemListeners.Remove(listener);
			}
		}

		/// <summary>
		/// Maps the user's client type to a fixed English display name, not a localization key. Any
		/// enum value not listed maps to an empty string. getValue column 9 calls it only for users
		/// whose status is nonzero.
		/// </summary>
		public static string ClientTypeToString(Globals.EnumLocalizer.ClientType ClientType)
		{
			return ClientType switch
			{
				Globals.EnumLocalizer.ClientType.HtmlGateway => "Html", 
				Globals.EnumLocalizer.ClientType.JavaGateway => "Java", 
				Globals.EnumLocalizer.ClientType.Api => "Api", 
				Globals.EnumLocalizer.ClientType.SOAP => "SOAP or REST API`s", 
				Globals.EnumLocalizer.ClientType.CsvFileInput => "Csv", 
				Globals.EnumLocalizer.ClientType.InstrumentManager => "Instrument manager", 
				Globals.EnumLocalizer.ClientType.Ext => "Ext", 
				Globals.EnumLocalizer.ClientType.Web => "Web", 
				Globals.EnumLocalizer.ClientType.Dot_Net => ".Net", 
				Globals.EnumLocalizer.ClientType.Mac => "Mac", 
				Globals.EnumLocalizer.ClientType.EvoCode => "EvoCode", 
				Globals.EnumLocalizer.ClientType.IOS => "IOS", 
				Globals.EnumLocalizer.ClientType.Mobile => "Mobile", 
				Globals.EnumLocalizer.ClientType.TvWeb => "TV Web", 
				Globals.EnumLocalizer.ClientType.ServerAlerts => "Server alerts", 
				Globals.EnumLocalizer.ClientType.ClientAPI => "Client API", 
				_ => "", 
			};
		}

		/// <summary>
		/// Gives the comparison type used to sort a column and to choose GetEmptyValue's
		/// placeholder. Indexes past the end of columnDataTypes, such as override columns, are
		/// treated as Numeric.
		/// </summary>
		public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
		{
			if (columnIndex < columnDataTypes.Length)
			{
				return columnDataTypes[columnIndex];
			}
			return com.TalnoNor.Trading.util.QuickTableComparingType.Numeric;
		}

		/// <summary>
		/// Returns the raw typed value of one column: strings for text columns, and numbers for
		/// money, counts and percentages, so the table can sort and total them. getColumnLabel
		/// calls it and then formats most columns itself, falling back to formatting this value by
		/// type. When IsResultHidden is true, the typed placeholder from GetEmptyValue comes back
		/// instead. Indexes with no case, such as 51, 114 and anything at or past the column count,
		/// return null.
		/// </summary>
		public virtual object getValue(int column)
		{
			if (IsResultHidden(column))
			{
				return GetEmptyValue(column);
			}
			switch (column)
			{
			// Any nonzero user status counts as online. The English word returned also becomes the
			// suffix of the localization key in getColumnLabel column 0.
			case 0:
				if (account.User.Status != 0)
				{
					return "Online";
				}
				return "Offline";
			case 1:
				// The login is a fixed column, so IsResultHidden never masks it.
				return account.AccountLogin;
			case 2:
				// Column 2 is the only money column that IsResultHidden never masks. Like most
				// money cases it multiplies the GetAccountValue result by CrossPriceFactor; a
				// balance of 500 with a factor of 1.2 gives 600.
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.Balance, account, assetBalance) * CrossPriceFactor;
			case 3:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.LockedBalance, account, assetBalance) * CrossPriceFactor;
			case 4:
				// The profit columns 4 and 5 are not multiplied by CrossPriceFactor. Instead,
				// AccountCurrencyMode chooses between the plain field and the CrossPrice field.
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(AccountCurrencyMode ? Orders2.AccountField.ProfitNet : Orders2.AccountField.ProfitNetCrossPrice, account, assetBalance);
			case 5:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(AccountCurrencyMode ? Orders2.AccountField.Profit : Orders2.AccountField.ProfitCrossPrice, account, assetBalance);
			case 6:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.CurBalance, account, assetBalance) * CrossPriceFactor;
			case 7:
				return account.LockedBy;
			case 8:
				// Column 8 is a constant dash placeholder. GetColumnParams hides it from users
				// without admin rights.
				return " - ";
			case 9:
				// The client type is blank for offline users (status 0), using the same status
				// test as column 0.
				if (account.User.Status == 0)
				{
					return "";
				}
				return ClientTypeToString(account.User.ClientType);
			case 10:
				// Asset-type accounts count orders on the asset balance, and other account types
				// use the account-wide count. Column 11 applies the same rule to positions. Both
				// need assetBalance set for asset-type accounts.
				return (account.AccountType == com.TalnoNor.Trading.cache.AccountType.Asset) ? assetBalance.OpenOrdNumber : account.OpenOrdNumber;
			case 11:
				return (account.AccountType == com.TalnoNor.Trading.cache.AccountType.Asset) ? assetBalance.OpenPosNumber : account.OpenPosNumber;
			case 12:
				// Cases 12, 13, 44, 45, 46, 59, 60 and 83 choose between plain and CrossPrice
				// fields on Connection.ShowInAccountCurrency, not AccountCurrencyMode, and do not
				// apply CrossPriceFactor. For example, a MinMargin of 300 plus a MarginDeficiency
				// of 50 gives 350.
				return sessionSettings.Connection.ShowInAccountCurrency ? (assetBalance.MinMargin + assetBalance.MarginDeficiency) : (assetBalance.MinMarginCrossPrice + assetBalance.MarginDeficiencyCrossPrice);
			case 13:
				return sessionSettings.Connection.ShowInAccountCurrency ? assetBalance.BlockedForOrders : assetBalance.BlockedForOrdersCrossPrice;
			case 14:
				// Current and maintenance margin (columns 14 and 15) are returned unscaled, and
				// FormatTotal treats both as percentages.
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.CurMargin, account, assetBalance);
			case 15:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MaintMargin, account, assetBalance);
			case 16:
				// Columns 16 and 18 both return TradingLevel. Only their labels differ: column 16
				// is shown as leverage and column 18 as a percentage.
				return account.TradingLevel;
			case 17:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MarginWarnPercent, account, assetBalance);
			case 18:
				return account.TradingLevel;
			case 19:
				return account.MarginLevel;
			case 20:
				// Available margin, margin warning, stop-out and withdrawal-available columns all
				// follow the scaled pattern.
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.AvailableMargin, account, assetBalance) * CrossPriceFactor;
			case 21:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MarginWarning, account, assetBalance) * CrossPriceFactor;
			case 22:
				// Column 22 is a fixed 0.0 with an empty label, and GetColumnParams hides it once
				// a connection exists.
				return 0.0;
			case 23:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MarginStopOut, account, assetBalance) * CrossPriceFactor;
			case 24:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.WithdrawalAvailable, account, assetBalance) * CrossPriceFactor;
			case 25:
				return account.UserID;
			case 26:
				return account.UserLogin;
			case 27:
				return account.Owner;
			case 28:
				return account.Email;
			case 29:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.GrossPnl, account, assetBalance) * CrossPriceFactor;
			case 30:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.TodayFees, account, assetBalance) * CrossPriceFactor;
			case 31:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.BeginBalance, account, assetBalance) * CrossPriceFactor;
			case 32:
				// Volume and trade count may not have arrived yet. The value falls back to zero so
				// sorting still works, while getColumnLabel shows a Calculating text for the same
				// missing state.
				return assetBalance.TodayVolume.HasValue ? assetBalance.TodayVolume.Value : 0.0;
			case 33:
				return assetBalance.TodayTrades.HasValue ? assetBalance.TodayTrades.Value : 0;
			case 34:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.StocksValue, account, assetBalance) * CrossPriceFactor;
			case 35:
				// Column 35 is a constant integer 0 with an empty label, and GetColumnParams hides
				// it once a connection exists.
				return 0;
			case 36:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.CashBalance, account, assetBalance) * CrossPriceFactor;
			case 37:
				// Fund-capital columns 37, 39 and 40 switch fields on AccountCurrencyMode.
				// GetColumnParams hides all three once a connection exists.
				return AccountCurrencyMode ? account.StartPammCapital : account.StartPammCapitalCrossPrice;
			case 38:
				if (ownerName != null)
				{
					return ownerName;
				}
				return "";
			case 39:
				return AccountCurrencyMode ? account.CurrPammCapital : account.CurrPammCapitalCrossPrice;
			case 40:
			{
				// The gain is current capital minus start capital, and only for investor accounts;
				// for example, 1200 - 1000 = 200. Other accounts report 0.0.
				if (!account.IsInvestor)
				{
					return 0.0;
				}
				double currentCapital = (AccountCurrencyMode ? account.CurrPammCapital : account.CurrPammCapitalCrossPrice);
				double startCapital = (AccountCurrencyMode ? account.StartPammCapital : account.StartPammCapitalCrossPrice);
				return currentCapital - startCapital;
			}
			case 41:
				// An empty or missing phone number is replaced by a localized not-available text,
				// so this fixed column always yields a string.
				if (!string.IsNullOrEmpty(account.TelephoneNumber))
				{
					return account.TelephoneNumber;
				}
				return Globals.Localization.GetString("panel.accounts.N/A_TelephoneNumber");
			case 42:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MarginUsed, account, assetBalance) * CrossPriceFactor;
			case 43:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.BalancePlusAllRisks, account, assetBalance) * CrossPriceFactor;
			case 44:
				// Maintenance margin for column 44 reads MaintanceMargin in account currency but
				// MaintMarginForPositionCrossPrice otherwise.
				return sessionSettings.Connection.ShowInAccountCurrency ? assetBalance.MaintanceMargin : assetBalance.MaintMarginForPositionCrossPrice;
			case 45:
				return sessionSettings.Connection.ShowInAccountCurrency ? assetBalance.MarginDeficiency : assetBalance.MarginDeficiencyCrossPrice;
			case 46:
				return sessionSettings.Connection.ShowInAccountCurrency ? assetBalance.MarginSurplus : assetBalance.MarginSurplusCrossPrice;
			case 47:
				if (account.IntradayRiskManagement)
				{
					return "Enabled";
				}
				return "Disabled";
			case 48:
				// The account status text comes ready-made from AccountStatus. getColumnLabel
				// returns the same call unchanged.
				return Orders2.AccountStatus.GetStatusText(account);
			case 49:
				if (account.AllowTradingOnPrepostMarket)
				{
					return "Enabled";
				}
				return "Disabled";
			case 50:
			{
				// -1 marks an unset loss limit and becomes 0.0 instead of being scaled. A limit of
				// 1000 with a factor of 1.1 gives 1100, while -1 gives 0.0. Column 88 applies the
				// same rule to the weekly limit.
				double dailyLossLimit = com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MaxDailyLossLimit, account, assetBalance);
				return (dailyLossLimit != -1.0) ? (dailyLossLimit * CrossPriceFactor) : 0.0;
			}
			case 52:
				// Returns -1 when no account is set. getColumnLabel shows any value of zero or
				// below as empty.
				return (account != null) ? account.MaxOrdersPerDay : (-1);
			case 53:
				// Negative limits read as 0 here, while getColumnLabel shows them as empty. Column
				// 54 behaves the same way for pending orders.
				return (account.MaxPositions >= 0) ? account.MaxPositions : 0;
			case 54:
				return (account.MaxPendingOrders >= 0) ? account.MaxPendingOrders : 0;
			case 55:
			{
				// An absent value and -1 both mean no cap and give 0.0. Otherwise the cap is
				// scaled by CrossPriceFactor.
				if (!account.MaxOrderCapital.HasValue || account.MaxOrderCapital.Value == -1.0)
				{
					return 0.0;
				}
				return account.MaxOrderCapital * CrossPriceFactor;
			}
			case 56:
			case 57:
				// Columns 56 and 57 are constant 0.0 with empty labels, and GetColumnParams hides
				// them once a connection exists.
				return 0.0;
			case 58:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MarginAvailableReal, account, assetBalance) * CrossPriceFactor;
			case 59:
				// Funds used is minimum margin plus funds blocked for orders; for example, 300 +
				// 50 = 350.
				return sessionSettings.Connection.ShowInAccountCurrency ? (assetBalance.MinMargin + assetBalance.BlockedForOrders) : (assetBalance.MinMarginCrossPrice + assetBalance.BlockedForOrdersCrossPrice);
			case 60:
				// Funds used as a percentage of balance plus all risks, guarded against a zero
				// denominator: 350 used with 1400 in BalancePlusAllRisks gives 350 / 1400 * 100 =
				// 25.0. Here the denominator is the account-level figure, in its plain or
				// CrossPrice variant.
				if (sessionSettings.Connection.ShowInAccountCurrency)
				{
					return (account.BalancePlusAllRisks != 0.0) ? ((assetBalance.MinMargin + assetBalance.BlockedForOrders) / account.BalancePlusAllRisks * 100.0) : 0.0;
				}
				return (account.BalancePlusAllRisksCrossPrice != 0.0) ? ((assetBalance.MinMarginCrossPrice + assetBalance.BlockedForOrdersCrossPrice) / account.BalancePlusAllRisksCrossPrice * 100.0) : 0.0;
			case 61:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.CreditValue, account, assetBalance) * CrossPriceFactor;
			case 62:
				return string.Empty;
			case 63:
				// Demo and Live each get their own localized key, built from the enum name. Every
				// other seal type falls under the contest key.
				if (account.Type != com.TalnoNor.Trading.cache.AccountSeal.Demo && account.Type != com.TalnoNor.Trading.cache.AccountSeal.Live)
				{
					return Globals.Localization.GetString("panel.accounts.accountDetails.DemoOrLive.Contest");
				}
				return Globals.Localization.GetString("panel.accounts.accountDetails.DemoOrLive." + account.Type);
			case 64:
				// Asset name, description (column 65) and type (column 69) all need assetBalance
				// and its Asset set. All three are fixed columns.
				return assetBalance.Asset.Name;
			case 65:
				return assetBalance.Asset.Description;
			case 66:
				// Estimate value is the only GetAccountValue call that passes the row's estimated
				// currency. BuildAccountDetails sets that currency to the balance's own asset.
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.EstimateValue, account, assetBalance, estimatedCurrency) * CrossPriceFactor;
			case 67:
				// The account type is shown through a localization key built from the enum name.
				return Globals.Localization.GetString("enum.AccountType." + account.AccountType);
			case 68:
				// Today's turnover is read straight from the balance and scaled. getColumnLabel
				// leaves it blank unless the account is asset-type.
				return assetBalance.TodayTurnover * CrossPriceFactor;
			case 69:
				return assetBalance.Asset.Type;
			case 70:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.InterestRate, account, assetBalance);
			case 71:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.TodayRebates, account, assetBalance) * CrossPriceFactor;
			case 72:
				// Columns 72 and 73 divide by the account's own cross price instead of multiplying
				// by CrossPriceFactor. Column 73 is margin used minus the part blocked for stocks:
				// with a cross price of 2, (300 - 100) / 2 = 100, and getColumnLabel multiplies
				// back to show 200.
				return account.BlockedForStocksAccountCurrency / account.getCrossPrice();
			case 73:
				return (com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MarginUsed, account, assetBalance) - account.BlockedForStocksAccountCurrency) / account.getCrossPrice();
			case 74:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.BlockedForStocksNew, account, assetBalance) * CrossPriceFactor;
			case 75:
				// Plan columns 75 to 81 show a fixed English placeholder when the plan is missing,
				// and getColumnLabel repeats the same text. GetColumnParams hides all seven when
				// account linking is off.
				if (account.CommissionPlan == null)
				{
					return "<no commission>";
				}
				return account.CommissionPlan.Name;
			case 76:
				if (account.SwapPlan == null)
				{
					return "<no swap>";
				}
				return account.SwapPlan.PlanName;
			case 77:
				if (account.SpreadPlan == null)
				{
					return "<no spread>";
				}
				return account.SpreadPlan.Name;
			case 78:
				if (account.CrossratesPlan == null)
				{
					return "<no markups>";
				}
				return account.CrossratesPlan.Name;
			case 79:
				if (account.ChargingPlan == null)
				{
					return "<no Market data charging>";
				}
				return account.ChargingPlan.PlanName;
			case 80:
				if (account.interestPlan == null)
				{
					return "<no interest plan>";
				}
				return account.interestPlan.GetName();
			case 81:
				if (account.RiskPlan == null)
				{
					return "<no Margin and Risks>";
				}
				return account.RiskPlan.Name;
			case 82:
				return string.Empty;
			case 83:
				// Today's swaps follow Connection.ShowInAccountCurrency, not AccountCurrencyMode,
				// and are not scaled.
				return sessionSettings.Connection.ShowInAccountCurrency ? assetBalance.TodaySwaps : assetBalance.TodaySwapsCrossPrice;
			case 84:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.UnsettledCash, account, assetBalance) * CrossPriceFactor;
			case 85:
				// The pending-orders value limit is returned raw. Its label is empty for negatives
				// and otherwise formatted generically.
				return account.MaxPendingOrdersValue;
			case 86:
				// -1 means no trailing drawdown level is set and reads as 0.0.
				if (account.TrailingDrawdownLevel == -1.0)
				{
					return 0.0;
				}
				return account.TrailingDrawdownLevel * CrossPriceFactor;
			case 87:
				return account.TotalMaxPositionsQty;
			case 88:
			{
				double weeklyLossLimit = com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MaxWeeklyLossLimit, account, assetBalance);
				return (weeklyLossLimit != -1.0) ? (weeklyLossLimit * CrossPriceFactor) : 0.0;
			}
			case 89:
				// Current daily loss is reported only while a daily loss limit is set. With the
				// limit at -1, the loss reads as 0.0 whatever its amount. Column 90 applies the
				// same rule with the weekly limit.
				if (account.MaxDailyLossLimit == -1.0)
				{
					return 0.0;
				}
				return account.CurrentDailyLoss * CrossPriceFactor;
			case 90:
				if (account.MaxWeeklyLossLimit == -1.0)
				{
					return 0.0;
				}
				return account.CurrentWeeklyLoss * CrossPriceFactor;
			case 91:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.StocksOrdersReq, account, assetBalance) * CrossPriceFactor;
			case 92:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.OptionValue, account, assetBalance) * CrossPriceFactor;
			case 93:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.StocksLiquidity, account, assetBalance) * CrossPriceFactor;
			case 94:
				// Unrealized loss and its limit (column 95) are both 0.0 while the unrealized loss
				// limit is -1.
				if (account.MaxUrealizedLossLimit == -1.0)
				{
					return 0.0;
				}
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.UnrealizedLoss, account, assetBalance) * CrossPriceFactor;
			case 95:
				if (account.MaxUrealizedLossLimit == -1.0)
				{
					return 0.0;
				}
				return account.MaxUrealizedLossLimit * CrossPriceFactor;
			case 96:
				// The daily profit target comes from the account's rule set through the data
				// cache. A rule that yields no value gives 0.0.
				return ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)account).DataCache.GetRules().getRuleDoubleValue("VALUE_DAILY_PROFIT_TARGET", account) ?? 0.0;
			case 97:
				// Volume limits per instrument type come from InstrumentTypeVolumeLimit. Columns
				// 98, 99 and 124 repeat this for futures, options and all types, and
				// getColumnLabel uses the matching string helper for each.
				return com.TalnoNor.Trading.cache.InstrumentTypeVolumeLimit.GetLimitDoubleForAccount(account, LorbeVik.Cache.Instruments.InstrumentTypeEnum.Equities);
			case 98:
				return com.TalnoNor.Trading.cache.InstrumentTypeVolumeLimit.GetLimitDoubleForAccount(account, LorbeVik.Cache.Instruments.InstrumentTypeEnum.Futures);
			case 99:
				return com.TalnoNor.Trading.cache.InstrumentTypeVolumeLimit.GetLimitDoubleForAccount(account, LorbeVik.Cache.Instruments.InstrumentTypeEnum.Options);
			case 100:
				// Power of attorney and the AbBook column (125) are formatted strings already in
				// getValue, so their values sort as text.
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.PowerOfAttorney, account, assetBalance);
			case 101:
				return account.MaxOrderAmount;
			case 102:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.OptionPremiumReq, account, assetBalance) * CrossPriceFactor;
			case 103:
				// Max drawdown level and the warning-margin columns 107 to 110 return
				// GetAccountValue unscaled.
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MaxDrawdownLevel, account, assetBalance);
			case 104:
				return assetBalance.Collateral;
			case 105:
				// Waived margin passes through Utils.ValueOrDefault with 0.0 before scaling.
				// Columns 116 to 123 use the same helper but are not scaled.
				return com.TalnoNor.Trading.util.Utils.ValueOrDefault(com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.WaivedMargin, account, assetBalance), 0.0) * CrossPriceFactor;
			case 106:
				return "";
			case 107:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.WarnMarginReq, account, assetBalance);
			case 108:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.WarnMarginReqPercent, account, assetBalance);
			case 109:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MarginBeforeWarning, account, assetBalance);
			case 110:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.InitialMarginWithoutWaived, account, assetBalance);
			case 111:
				return "";
			case 112:
				return "";
			case 113:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.BuyingPower, account, assetBalance);
			case 115:
				// The object cast gives both branches of the conditional a common type, so an int
				// count and an empty string can share one expression. Accounts without the
				// day-trader pattern get an empty string.
				return account.DayTraderPattern ? ((object)account.AvailableDayTrades) : string.Empty;
			case 116:
				return com.TalnoNor.Trading.util.Utils.ValueOrDefault(com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.LiveLeverage, account, assetBalance), 0.0);
			case 117:
				return com.TalnoNor.Trading.util.Utils.ValueOrDefault(com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.DailyPnl, account, assetBalance), 0.0);
			case 118:
				return com.TalnoNor.Trading.util.Utils.ValueOrDefault(com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.GivenLeverage, account, assetBalance), 0.0);
			case 119:
				return com.TalnoNor.Trading.util.Utils.ValueOrDefault(com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.OpenBalance, account, assetBalance), 0.0);
			case 120:
				return com.TalnoNor.Trading.util.Utils.ValueOrDefault(com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MaxRelativeDrawDownLevel, account, assetBalance), 0.0);
			case 121:
				return com.TalnoNor.Trading.util.Utils.ValueOrDefault(com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.StopOutValue, account, assetBalance), 0.0);
			case 122:
				return com.TalnoNor.Trading.util.Utils.ValueOrDefault(com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.LossLimitPerTrade, account, assetBalance), 0.0);
			case 123:
				return com.TalnoNor.Trading.util.Utils.ValueOrDefault(com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.IncomingFunds, account, assetBalance), 0.0);
			case 124:
				return com.TalnoNor.Trading.cache.InstrumentTypeVolumeLimit.GetLimitDoubleForAccount(account, LorbeVik.Cache.Instruments.InstrumentTypeEnum.All);
			case 125:
				// AbBook is already text here. GetColumnParams decides its visibility from the
				// selected account rather than this row.
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.AbBook, account, assetBalance);
			case 126:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.EodTrailingDrawdownLevel, account, assetBalance);
			case 127:
			{
				double relativeLossLimit = com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.MaxRelativeDailyLossLimit, account, assetBalance);
				// This limit is tested for NaN rather than -1. NaN becomes 0.0, and anything else
				// is scaled.
				return (!double.IsNaN(relativeLossLimit)) ? (relativeLossLimit * CrossPriceFactor) : 0.0;
			}
			case 128:
				// Available cash and total positions value (columns 128 and 129) return
				// GetAccountValue unscaled.
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.AvailableCash, account, assetBalance);
			case 129:
				return com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.TotalPositionsValue, account, assetBalance);
			default:
				return null;
			}
		}

		/// <summary>
		/// Returns the display text for a column and passes the typed value out through value. A
		/// hidden result gives the localized not-available text with a placeholder value. An
		/// override label applies only to indexes past the static columns. Otherwise getValue is
		/// called once and the switch formats the result. Columns the switch does not handle, or
		/// leaves with break, are formatted by the value's runtime type at the end.
		/// </summary>
		public virtual string getColumnLabel(int column, out object value)
		{
			if (IsResultHidden(column))
			{
				value = GetEmptyValue(column);
				return Globals.Localization.GetString("general.N_A");
			}
			// overrideValues must hold an entry for every index present in overrideLabels, since
			// only overrideLabels is checked before both are read.
			if (column >= columnParams.Length && overrideLabels.ContainsKey(column))
			{
				value = overrideValues[column];
				return overrideLabels[column];
			}
			// value is filled before the switch, so callers receive the scaled, typed value even
			// where the text below is built from other fields.
			value = getValue(column);
			switch (column)
			{
			case 0:
				// The Online or Offline word from getValue becomes the suffix of a localization
				// key.
				return Globals.Localization.GetString("panel.accounts.accountDetails." + value);
			case 2:
				// Money labels come from Utils.FormatAccountValue on the field itself, not from
				// value, so the text is built apart from the CrossPriceFactor-scaled number
				// returned through value. Cases 4 and 5 format the plain Profit fields whatever
				// AccountCurrencyMode is.
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.Balance, account, assetBalance);
			case 3:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.LockedBalance, account, assetBalance);
			case 4:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.ProfitNet, account, assetBalance);
			case 5:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.Profit, account, assetBalance);
			case 6:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.CurBalance, account, assetBalance);
			case 12:
				// These margin labels format the plain balance fields even when
				// Connection.ShowInAccountCurrency makes getValue return the CrossPrice variants.
				return assetBalance.formatTruncatePrice(assetBalance.MinMargin + assetBalance.MarginDeficiency);
			case 13:
				return assetBalance.formatTruncatePrice(assetBalance.BlockedForOrders);
			case 14:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.CurMargin, account, assetBalance);
			case 15:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MaintMargin, account, assetBalance);
			case 16:
				// Leverage is 100 divided by TradingLevel, rounded to one decimal, followed by the
				// level rounded to two decimals in brackets with a percent sign. TradingLevel 20
				// gives 100 / 20 = 5, so the text starts with 5. A zero level shows 0 instead of
				// dividing.
				return Math.Round((double)((!(account.TradingLevel == 0.0)) ? (100.0 / account.TradingLevel) : 0.0), 1) + " (" + com.TalnoNor.Trading.util.Utils.RoundValue(account.TradingLevel, 2).ToString() + "%)";
			case 17:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MarginWarnPercent, account, assetBalance);
			case 18:
				// Same TradingLevel as column 16, shown only as a rounded percentage.
				return com.TalnoNor.Trading.util.Utils.RoundValue(account.TradingLevel, 2).ToString() + " %";
			case 19:
				return com.TalnoNor.Trading.util.Utils.RoundValue(account.MarginLevel, 2).ToString() + " %";
			case 20:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.AvailableMargin, account, assetBalance);
			case 21:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MarginWarning, account, assetBalance);
			case 22:
				return "";
			case 23:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MarginStopOut, account, assetBalance);
			case 24:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.WithdrawalAvailable, account, assetBalance);
			case 29:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.GrossPnl, account, assetBalance);
			case 30:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.TodayFees, account, assetBalance);
			case 31:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.BeginBalance, account, assetBalance);
			case 32:
				// A missing volume shows a Calculating text rather than a zero, while getValue
				// reports 0.0 for sorting.
				if (assetBalance.TodayVolume.HasValue)
				{
					return Orders2.PriceFormatter.FormatVolume(null, assetBalance.TodayVolume.Value, false, com.TalnoNor.Trading.cache.ProductType.General);
				}
				return Globals.Localization.GetString("general.Calculating");
			case 33:
				if (!assetBalance.TodayTrades.HasValue)
				{
					return Globals.Localization.GetString("general.Calculating");
				}
				return assetBalance.TodayTrades.Value.ToString();
			case 34:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.StocksValue, account, assetBalance);
			case 35:
				return string.Empty;
			case 36:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.CashBalance, account, assetBalance);
			case 37:
				// Fund-capital labels format the plain fields, while getValue follows
				// AccountCurrencyMode.
				return assetBalance.formatTruncatePrice(account.StartPammCapital);
			case 39:
				return assetBalance.formatTruncatePrice(account.CurrPammCapital);
			case 40:
				// Non-investors show a formatted zero, matching getValue's 0.0.
				if (!account.IsInvestor)
				{
					return assetBalance.formatTruncatePrice(0.0);
				}
				return assetBalance.formatTruncatePrice(account.CurrPammCapital - account.StartPammCapital);
			case 42:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MarginUsed, account, assetBalance);
			case 43:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.BalancePlusAllRisks, account, assetBalance);
			case 44:
				return assetBalance.formatTruncatePrice(assetBalance.MaintanceMargin);
			case 45:
				return assetBalance.formatTruncatePrice(assetBalance.MarginDeficiency);
			case 46:
				return assetBalance.formatTruncatePrice(assetBalance.MarginSurplus);
			case 47:
				if (account.IntradayRiskManagement)
				{
					return Globals.Localization.GetString("panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled");
				}
				return Globals.Localization.GetString("panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled");
			case 48:
				return Orders2.AccountStatus.GetStatusText(account);
			case 49:
				if (account.AllowTradingOnPrepostMarket)
				{
					return Globals.Localization.GetString("panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled");
				}
				return Globals.Localization.GetString("panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled");
			case 50:
				// This label passes estimatedCurrency to FormatAccountValue, while getValue does
				// not pass it for the same field.
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MaxDailyLossLimit, account, assetBalance, estimatedCurrency);
			case 52:
				// The unboxing cast relies on getValue returning an int here. Zero or negative
				// means no limit and shows as empty.
				if ((int)value <= 0)
				{
					return string.Empty;
				}
				return value.ToString();
			case 53:
				// A negative limit shows as empty. Otherwise break sends the int value to the
				// generic formatting at the end of the method; column 54 works the same way.
				if (account.MaxPositions < 0)
				{
					return "";
				}
				break;
			case 54:
				if (account.MaxPendingOrders < 0)
				{
					return "";
				}
				break;
			case 55:
				// An absent cap and -1 both show as empty, matching getValue's 0.0 for those
				// states.
				if (!account.MaxOrderCapital.HasValue || account.MaxOrderCapital.Value == -1.0)
				{
					return string.Empty;
				}
				return assetBalance.formatTruncatePrice(account.MaxOrderCapital.Value);
			case 56:
			case 57:
				return "";
			case 58:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MarginAvailableReal, account, assetBalance);
			case 59:
				return assetBalance.formatTruncatePrice(assetBalance.MinMargin + assetBalance.BlockedForOrders);
			case 60:
				// With 300 used and 1200 in the chosen BalancePlusAllRisks, the text is 25 %. A
				// zero denominator short-circuits to 0 %. The numerator uses the plain MinMargin
				// and BlockedForOrders fields regardless of Connection.ShowInAccountCurrency.
				if (((account.AccountType == com.TalnoNor.Trading.cache.AccountType.Asset) ? assetBalance.BalancePlusAllRisks : account.BalancePlusAllRisks) == 0.0)
				{
					return "0 %";
				}
				// Unlike getValue case 60, the label divides by the asset balance's
				// BalancePlusAllRisks for asset-type accounts. The zero check tests the same
				// figure.
				return Math.Round((assetBalance.MinMargin + assetBalance.BlockedForOrders) / ((account.AccountType == com.TalnoNor.Trading.cache.AccountType.Asset) ? assetBalance.BalancePlusAllRisks : account.BalancePlusAllRisks) * 100.0, 2).ToString() + " %";
			case 61:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.CreditValue, account, assetBalance);
			case 62:
				return string.Empty;
			case 66:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.EstimateValue, account, assetBalance, estimatedCurrency);
			case 68:
				// Turnover text appears only for asset-type accounts, and GetColumnParams hides
				// the column for other types when an account and data cache are present.
				if (account.AccountType != com.TalnoNor.Trading.cache.AccountType.Asset)
				{
					return "";
				}
				return assetBalance.formatTruncatePrice(assetBalance.TodayTurnover);
			case 69:
				// The asset type is localized through a key built from the enum value.
				return Globals.Localization.GetString("enum.AssetType." + assetBalance.Asset.Type);
			case 70:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.InterestRate, account, assetBalance);
			case 71:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.TodayRebates, account, assetBalance);
			case 72:
				return assetBalance.formatTruncatePrice(account.BlockedForStocksAccountCurrency);
			case 73:
				// Multiplies getValue's result back by the account cross price, undoing the
				// division there before formatting.
				return assetBalance.formatTruncatePrice((double)value * account.getCrossPrice());
			case 74:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.BlockedForStocksNew, account, assetBalance);
			case 75:
				if (account.CommissionPlan == null)
				{
					return "<no commission>";
				}
				return account.CommissionPlan.Name;
			case 76:
				if (account.SwapPlan == null)
				{
					return "<no swap>";
				}
				return account.SwapPlan.PlanName;
			case 77:
				if (account.SpreadPlan == null)
				{
					return "<no spread>";
				}
				return account.SpreadPlan.Name;
			case 78:
				if (account.CrossratesPlan == null)
				{
					return "<no markups>";
				}
				return account.CrossratesPlan.Name;
			case 79:
				if (account.ChargingPlan == null)
				{
					return "<no Market data charging>";
				}
				return account.ChargingPlan.PlanName;
			case 80:
				if (account.interestPlan == null)
				{
					return "<no interest plan>";
				}
				return account.interestPlan.GetName();
			case 81:
				if (account.RiskPlan == null)
				{
					return "<no Margin and Risks>";
				}
				return account.RiskPlan.Name;
			case 83:
				return assetBalance.formatTruncatePrice(assetBalance.TodaySwaps);
			case 84:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.UnsettledCash, account, assetBalance);
			case 85:
				// A negative value shows as empty. Otherwise break sends the value to the generic
				// formatting below.
				if (account.MaxPendingOrdersValue < 0.0)
				{
					return "";
				}
				break;
			case 86:
				if (account.TrailingDrawdownLevel == -1.0)
				{
					return string.Empty;
				}
				return assetBalance.formatTruncatePrice(account.TrailingDrawdownLevel);
			case 87:
				// -1 means no total position limit and shows as empty. Any other value uses its
				// plain ToString, with no number formatter.
				if (account.TotalMaxPositionsQty == -1.0)
				{
					return string.Empty;
				}
				return account.TotalMaxPositionsQty.ToString();
			case 88:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MaxWeeklyLossLimit, account, assetBalance);
			case 89:
				// The current loss label is empty while the matching limit is -1. Column 90 uses
				// the weekly limit in the same way.
				if (account.MaxDailyLossLimit == -1.0)
				{
					return string.Empty;
				}
				return assetBalance.formatTruncatePrice(account.CurrentDailyLoss);
			case 90:
				if (account.MaxWeeklyLossLimit == -1.0)
				{
					return string.Empty;
				}
				return assetBalance.formatTruncatePrice(account.CurrentWeeklyLoss);
			case 91:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.StocksOrdersReq, account, assetBalance);
			case 92:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.OptionValue, account, assetBalance);
			case 93:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.StocksLiquidity, account, assetBalance);
			case 94:
				// Both unrealized-loss labels are empty while the unrealized loss limit is -1,
				// matching getValue's 0.0.
				if (account.MaxUrealizedLossLimit == -1.0)
				{
					return string.Empty;
				}
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.UnrealizedLoss, account, assetBalance);
			case 95:
				if (account.MaxUrealizedLossLimit == -1.0)
				{
					return string.Empty;
				}
				return assetBalance.formatTruncatePrice(account.MaxUrealizedLossLimit);
			case 96:
				// The cast works because getValue returns a double for this column. A negative
				// target shows as empty. A missing rule value shows as a formatted zero, because
				// getValue already mapped it to 0.0.
				if (value != null && (double)value >= 0.0)
				{
					return assetBalance.formatTruncatePrice((double)value);
				}
				return string.Empty;
			case 97:
				return com.TalnoNor.Trading.cache.InstrumentTypeVolumeLimit.GetLimitStringForAccount(account, LorbeVik.Cache.Instruments.InstrumentTypeEnum.Equities);
			case 98:
				return com.TalnoNor.Trading.cache.InstrumentTypeVolumeLimit.GetLimitStringForAccount(account, LorbeVik.Cache.Instruments.InstrumentTypeEnum.Futures);
			case 99:
				return com.TalnoNor.Trading.cache.InstrumentTypeVolumeLimit.GetLimitStringForAccount(account, LorbeVik.Cache.Instruments.InstrumentTypeEnum.Options);
			case 100:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.PowerOfAttorney, account, assetBalance);
			case 101:
				// -1 means no maximum order amount and shows as empty.
				if (account.MaxOrderAmount != -1)
				{
					return string.Concat(account.MaxOrderAmount);
				}
				return string.Empty;
			case 102:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.OptionPremiumReq, account, assetBalance);
			case 103:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MaxDrawdownLevel, account, assetBalance);
			case 104:
				return assetBalance.formatTruncatePrice(assetBalance.Collateral);
			case 105:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.WaivedMargin, account, assetBalance);
			case 106:
				return "";
			case 107:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.WarnMarginReq, account, assetBalance);
			case 108:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.WarnMarginReqPercent, account, assetBalance);
			case 109:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MarginBeforeWarning, account, assetBalance);
			case 111:
				return "";
			case 112:
				return "";
			case 113:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.BuyingPower, account, assetBalance);
			case 114:
				// Three states: empty for accounts without the day-trader pattern, then Enabled or
				// Disabled by the protection flag.
				if (!account.DayTraderPattern)
				{
					return string.Empty;
				}
				if (!account.DayTraderPatternProtection)
				{
					return Globals.Localization.GetString("panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled");
				}
				return Globals.Localization.GetString("panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled");
			case 116:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.LiveLeverage, account, assetBalance);
			case 117:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.DailyPnl, account, assetBalance);
			case 118:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.GivenLeverage, account, assetBalance);
			case 119:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.OpenBalance, account, assetBalance);
			case 120:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MaxRelativeDrawDownLevel, account, assetBalance);
			case 121:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.StopOutValue, account, assetBalance);
			case 122:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.LossLimitPerTrade, account, assetBalance);
			case 123:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.IncomingFunds, account, assetBalance);
			case 124:
				return com.TalnoNor.Trading.cache.InstrumentTypeVolumeLimit.GetLimitStringForAccount(account, LorbeVik.Cache.Instruments.InstrumentTypeEnum.All);
			case 126:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.EodTrailingDrawdownLevel, account, assetBalance);
			case 127:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.MaxRelativeDailyLossLimit, account, assetBalance);
			case 128:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.AvailableCash, account, assetBalance);
			case 129:
				return com.TalnoNor.Trading.util.Utils.FormatAccountValue(Orders2.AccountField.TotalPositionsValue, account, assetBalance);
			}
			// Fallback for columns with no formatting case, such as 1, 25 or 110, and for break
			// cases. Strings pass through, ints use the shared number formatter, doubles use the
			// balance's truncating price format, DateTime and other objects use ToString, and
			// null, as for column 51, becomes an empty string.
			if (value is string)
			{
				return value.ToString();
			}
			if (value is int)
			{
				return com.TalnoNor.Trading.util.Utils.GetNumberFormatter().FormatInteger((int)value);
			}
			if (value is double)
			{
				return assetBalance.formatTruncatePrice((double)value);
			}
			if (value is DateTime)
			{
				return ((DateTime)value).ToString();
			}
			if (value != null)
			{
				return value.ToString();
			}
			return "";
		}

		/// <summary>
		/// Resolves a column by header key first, so a static column wins over asset additional
		/// info with the same key. A key that only the balance's additional info knows is formatted
		/// by that info entry. Anything else returns the literal text N\A, not the localized
		/// not-available string.
		/// </summary>
		public string GetLabelByHeaderKey(string headerKey)
		{
			int index = IndexOfHeaderKey(headerKey);
			if (index != -1)
			{
				// The discard drops the typed value, since only the text is wanted here.
				return getColumnLabel(index, out var _);
			}
			if (assetBalance?.AssetAdditionalInfo != null && assetBalance.AssetAdditionalInfo.TryGetValue(headerKey, out Orders2.IAdditionalInfo value))
			{
				return value.FormatValue(assetBalance);
			}
			return "N\\A";
		}

		/// <summary>
		/// Scans the static table in order with a case-sensitive ordinal comparison. It returns the
		/// first matching index, or -1 when no header key matches.
		/// </summary>
		public int IndexOfHeaderKey(string headerKey)
		{
			for (int i = 0; i < columnParams.Length; i++)
			{
				if (string.CompareOrdinal(columnParams[i].HeaderKey, headerKey) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Uses the account login alone, so rows for different asset balances of one account print
		/// the same. It needs account set.
		/// </summary>
		public override string ToString()
		{
			return account.AccountLogin;
		}

		/// <summary>
		/// headerValues is built with one entry, so as constructed any index other than 0 is out of
		/// range.
		/// </summary>
		protected virtual string GetHeaderValue(int column)
		{
			return headerValues[column];
		}

		/// <summary>
		/// Treats the header value as a localization key.
		/// </summary>
		protected virtual string GetHeaderColumnLabel(int column)
		{
			return Globals.Localization.GetString(GetHeaderValue(column));
		}

		public bool UseCustomColumns
		{
			get
			{
				return useCustomColumns;
			}
			set
			{
				useCustomColumns = value;
			}
		}

		/// <summary>
		/// Returns the column's parameters with MenuIndex and Hidden filled in for the current user
		/// and this row's account. The rules run in a fixed order and each later assignment
		/// overwrites Hidden, so the last rule that matches an index decides. Two early returns,
		/// for users without admin rights and for disabled account linking, skip every later rule.
		/// Without a connection, only MenuIndex is updated.
		/// </summary>
		public virtual AccountSelection.ColumnParams GetColumnParams(int i)
		{
			AccountSelection.ColumnParams rp = columnParams[i];
			rp.MenuIndex = GetMenuIndex(rp.HeaderKey);
			Session.TradingConnection connection = Session.AppContext.GetInstance().Connection;
			if (connection == null)
			{
				return rp;
			}
			com.TalnoNor.Trading.cache.User user = connection.DCache.GetUserManager().GetCurrentUser();
			// Admin rights are checked once and reused. Users without FUNCTION_USERSADMIN lose the
			// status, lock, role, client type and user group columns, and these are returned at
			// once.
			bool isUsersAdmin = connection.HasPermission("FUNCTION_USERSADMIN", user);
			if (!isUsersAdmin)
			{
				switch (i)
				{
				case 0:
				case 7:
				case 8:
				case 9:
				case 38:
					rp.Hidden = true;
					return rp;
				}
			}
			// With account linking off, the seven plan columns 75 to 81 are hidden and returned
			// before any rule below can change them.
			if (!Session.AccountLinkingSettings.IsEnabled())
			{
				switch (i)
				{
				case 75:
				case 76:
				case 77:
				case 78:
				case 79:
				case 80:
				case 81:
					rp.Hidden = true;
					return rp;
				}
			}
			// After this if/else, every index has had Hidden assigned, so the value stored in the
			// column table no longer decides. With an account and data cache, column 7 hides for
			// FUNCTION_SLAVE users or master accounts, and column 68 shows only for asset-type
			// accounts. Without them, column 68 is hidden.
			if (account != null && ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)account).DataCache != null)
			{
				switch (i)
				{
				case 0:
				case 7:
				case 8:
				case 9:
					if (!isUsersAdmin)
					{
						rp.Hidden = true;
					}
					break;
				}
				if (i == 7)
				{
					if (connection.HasPermission("FUNCTION_SLAVE", user) || account.IsMasterAccount)
					{
						rp.Hidden = true;
					}
					else
					{
						rp.Hidden = false;
					}
				}
				else
				{
					rp.Hidden = false;
				}
				if (i == 68)
				{
					rp.Hidden = account.AccountType != com.TalnoNor.Trading.cache.AccountType.Asset;
				}
			}
			else
			{
				switch (i)
				{
				case 0:
				case 7:
				case 8:
				case 9:
					if (!isUsersAdmin)
					{
						rp.Hidden = true;
					}
					break;
				}
				if (i == 7 && connection.HasPermission("FUNCTION_SLAVE", user))
				{
					rp.Hidden = true;
				}
				else
				{
					rp.Hidden = false;
				}
				if (i == 68)
				{
					rp.Hidden = true;
				}
			}
			try
			{
				// Column 1, the login, is forced visible here, though the FUNCTION_EXT_RISK rule
				// below can still hide it.
				if (i == 1)
				{
					rp.Hidden = false;
				}
				// Columns 18, 22, 45, 46 and 12, 13, 44 are hidden here on every path that reaches
				// this block.
				switch (i)
				{
				case 18:
				case 22:
				case 45:
				case 46:
					rp.Hidden = true;
					break;
				}
				if (i == 12 || i == 13 || i == 44)
				{
					rp.Hidden = true;
				}
			}
			catch
			{
			}
			// From here on, these unconditional rules hide their columns on every path that gets
			// this far. For example, column 7 ends hidden even when the slave and master checks
			// above left it visible.
			if (i == 47)
			{
				rp.Hidden = true;
			}
			if (i == 49)
			{
				rp.Hidden = true;
			}
			if (i == 7)
			{
				rp.Hidden = true;
			}
			if (i == 22 || i == 18)
			{
				rp.Hidden = true;
			}
			if (i == 59 || i == 60)
			{
				rp.Hidden = true;
			}
			if (i == 56 || i == 57)
			{
				rp.Hidden = true;
			}
			// Any column whose header key the localization reports as hidden is hidden here. Only
			// the later 105, 110, 114, 115 and 125 rules can set it back.
			if (Globals.Localization.IsHiddenKey(rp.HeaderKey))
			{
				rp.Hidden = true;
			}
			if (i == 35)
			{
				rp.Hidden = true;
			}
			if (i == 51)
			{
				rp.Hidden = true;
			}
			if (i == 16)
			{
				rp.Hidden = true;
			}
			if (i == 85)
			{
				rp.Hidden = true;
			}
			if (i == 66)
			{
				rp.Hidden = true;
			}
			if (i == 85)
			{
				rp.Hidden = true;
			}
			switch (i)
			{
			case 37:
			case 39:
			case 40:
				rp.Hidden = true;
				break;
			}
			// For columns 110 and 105 this rule both hides and unhides. They are hidden for
			// asset-type accounts and made visible for any other account or when no account is
			// set.
			if (i == 110 || i == 105)
			{
				rp.Hidden = account != null && account.AccountType == com.TalnoNor.Trading.cache.AccountType.Asset;
			}
			// Users with FUNCTION_EXT_RISK have every column other than 26, 27, 31 and 63 hidden
			// here. Only the 114, 115 and 125 rules below can show one of them again.
			if (i != 31 && i != 27 && i != 26 && i != 63 && connection.HasPermission("FUNCTION_EXT_RISK", user))
			{
				rp.Hidden = true;
			}
			if (i == 62)
			{
				rp.Hidden = true;
			}
			if (i == 106)
			{
				rp.Hidden = true;
			}
			if (i == 111 || i == 112)
			{
				rp.Hidden = true;
			}
			// Day-trader columns are visible when no account is set, and otherwise only for
			// pattern day-trader accounts.
			if (i == 115 || i == 114)
			{
				rp.Hidden = account != null && !account.DayTraderPattern;
			}
			// The AbBook column depends on the globally selected account, not this row's account.
			// It shows only with account linking on, a selected account present, and an AbBook
			// value other than -1 on that account's default balance.
			if (i == 125)
			{
				com.TalnoNor.Trading.cache.Account selectedAccount = Session.AppContext.GetInstance().Connection.GetAccountManager().GetSelectedAccount();
				rp.Hidden = !Session.AccountLinkingSettings.IsEnabled() || selectedAccount == null || com.TalnoNor.Trading.util.Utils.GetAccountValue(Orders2.AccountField.AbBook, selectedAccount, selectedAccount.assetBalanceDefault) == -1.0;
			}
			return rp;
		}

		public bool NeedSortMenu => true;

		/// <summary>
		/// Header keys missing from menuIndexes get 10000, above every listed value (the largest is
		/// 820). MaxDayVolume is one such key.
		/// </summary>
		public virtual int GetMenuIndex(string headerKey)
		{
			if (menuIndexes.ContainsKey(headerKey))
			{
				return menuIndexes[headerKey];
			}
			return 10000;
		}

		/// <summary>
		/// Formats a column total. The first group appends a space and a percent sign to the base
		/// formatting. The money group uses totalFormatter's truncating price format when one is
		/// set, and the base formatting otherwise. Every other column uses the base formatting
		/// unchanged, so a money column missing from the list gets no price formatting.
		/// </summary>
		public override string FormatTotal(double result, int column)
		{
			switch (column)
			{
			case 14:
			case 15:
			case 17:
			case 18:
			case 19:
			case 70:
				return base.FormatTotal(result, column) + " %";
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 12:
			case 13:
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
			case 29:
			case 30:
			case 31:
			case 34:
			case 35:
			case 36:
			case 37:
			case 39:
			case 40:
			case 42:
			case 43:
			case 44:
			case 50:
			case 55:
			case 58:
			case 59:
			case 61:
			case 66:
			case 71:
			case 74:
			case 84:
			case 86:
			case 88:
			case 89:
			case 90:
			case 91:
			case 92:
			case 93:
			case 94:
			case 95:
			case 102:
			case 105:
				if (totalFormatter != null)
				{
					return totalFormatter.formatTruncatePrice(result);
				}
				return base.FormatTotal(result, column);
			default:
				return base.FormatTotal(result, column);
			}
		}

		/// <summary>
		/// Builds a label-to-text map for one account, using the first asset balance, or the first
		/// whose asset name equals assetName when one is given. A temporary row is built for that
		/// balance, with the balance's own asset as estimated currency. Every column that
		/// GetColumnParams leaves visible is added under its Label with GetLabelByHeaderKey text.
		/// The balance's additional info follows under localized keys.
		/// </summary>
		public static Dictionary<string, string> BuildAccountDetails(com.TalnoNor.Trading.cache.Account account, string assetName = null)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			IEnumerable<KeyValuePair<string, com.TalnoNor.Trading.cache.AssetBalance>> assetBalances = (string.IsNullOrEmpty(assetName) ? account.assetBalances : account.assetBalances.Where((KeyValuePair<string, com.TalnoNor.Trading.cache.AssetBalance> a) => a.Value.Asset.Name == assetName));
			// assetBalances is null only when no assetName is given and the account has no balance
			// collection. Both null and no match return the empty map.
			if (assetBalances == null || assetBalances.ToList().Count() == 0)
			{
				return dictionary;
			}
			// Which balance counts as first follows the enumeration order of
			// account.assetBalances.
			KeyValuePair<string, com.TalnoNor.Trading.cache.AssetBalance> keyValuePair = assetBalances.FirstOrDefault();
			AccountTableRow row = new AccountTableRow(account, Session.AppContext.GetInstance().GetSessionSettings(), keyValuePair.Value, keyValuePair.Value.Asset);
			// Visibility is evaluated per column with the same rules the table uses, so the map
			// holds what the current user could see for this row.
			for (int i = 0; i < row.ColumnCount(); i++)
			{
				AccountSelection.ColumnParams columnParams = row.GetColumnParams(i);
				if (!columnParams.Hidden)
				{
					// Dictionary.Add throws on a repeated key, so the Label of every visible
					// column, and each localized additional-info key below, must be distinct.
					dictionary.Add(columnParams.Label, row.GetLabelByHeaderKey(columnParams.HeaderKey));
				}
			}
			foreach (KeyValuePair<string, Orders2.IAdditionalInfo> assetAdditionalInfo in row.assetBalance.AssetAdditionalInfo ?? Enumerable.Empty<KeyValuePair<string, Orders2.IAdditionalInfo>>())
			{
				// Each additional-info value is cast to AdditionalInfoItem and its raw Value
				// printed, unlike GetLabelByHeaderKey, which calls FormatValue. Any other
				// IAdditionalInfo implementation would fail the cast.
				dictionary.Add(Globals.Localization.GetString(assetAdditionalInfo.Key), ((com.TalnoNor.Trading.util.AdditionalInfoItem)assetAdditionalInfo.Value).Value.ToString());
			}
			return dictionary;
		}

		/// <summary>
		/// Fixed columns are the identity and descriptive ones listed in the static constructor,
		/// and IsResultHidden never masks them.
		/// </summary>
		internal static bool IsFixedColumn(int columnIndex)
		{
			return fixedColumnIndexes.Contains(columnIndex);
		}

		/// <summary>
		/// Masks a column only when all four conditions hold: the Utils check on the current user
		/// returns false, FUNCTION_DISPLAY_RESULTS is allowed for this account, the column is not
		/// fixed, and it is not column 2. It reads the current user and rules from the global
		/// connection on each call. getValue and getColumnLabel both consult it first.
		/// </summary>
		private bool IsResultHidden(int column)
		{
			return !com.TalnoNor.Trading.util.Utils.__nac6ef720efcc6c0c9d62fcce(Session.AppContext.GetInstance().Connection.DCache.GetUserManager().GetCurrentUser()) && Session.AppContext.GetInstance().Connection.DCache.GetRules().IsAllowed("FUNCTION_DISPLAY_RESULTS", account) && !IsFixedColumn(column) && column != 2;
		}

		/// <summary>
		/// Placeholder chosen by the column's comparison type: an empty string for text and
		/// unrecognised types, a zero for the numeric kinds, and DateTime.MinValue for dates.
		/// </summary>
		private object GetEmptyValue(int column)
		{
			switch (GetDataType(column))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.String:
				return string.Empty;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Integer:
				return 0;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Numeric:
				return 0.0;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return 0;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Decimal:
				return 0.0;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				return DateTime.MinValue;
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// Builds the shared tables once for the type. Each entry's position in columnDataTypes and
		/// columnParams is the column number used by every switch in the class. Inserting, removing
		/// or reordering an entry shifts the meaning of all later cases. New columns go at the end,
		/// with matching entries in both arrays and, where needed, in menuIndexes, FormatTotal and
		/// fixedColumnIndexes.
		/// </summary>
		static AccountTableRow()
		{
			// Columns 1, 25 to 28, 41, 63 to 65, 67 and 69 (login, user, owner, email, phone,
			// account mode, asset and type columns) are exempt from result masking.
			fixedColumnIndexes = new HashSet<int> { 1, 25, 26, 27, 28, 41, 63, 64, 65, 67, 69 };
			// One comparison type per column, ten per source row, in the same order as
			// columnParams. Text columns are String, counts such as 10, 11 and 33 are Integer, and
			// most of the rest are Numeric.
			columnDataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[]
			{
				com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.Integer, com.TalnoNor.Trading.util.QuickTableComparingType.Integer, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
				com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
				com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Integer, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
				com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Integer, com.TalnoNor.Trading.util.QuickTableComparingType.Integer, com.TalnoNor.Trading.util.QuickTableComparingType.Integer, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Integer, com.TalnoNor.Trading.util.QuickTableComparingType.Integer, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
				com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String,
				com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
				com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
				com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Integer, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
				com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric,
				com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.String, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric, com.TalnoNor.Trading.util.QuickTableComparingType.Numeric
			};
			// Static column definitions; the entry at position n describes column n. Each entry
			// starts with its header key, which IndexOfHeaderKey, GetMenuIndex and the
			// localization hidden-key test all look up.
			columnParams = new AccountSelection.ColumnParams[]
			{
				new AccountSelection.ColumnParams("panel.accounts.Status", 60, AccountSelection.ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Login", 130, AccountSelection.ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Balance", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.LockedBalance", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.ProfitNet", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Profit", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.CurBalance", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.LockedBy", 60, AccountSelection.ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Role", 60, AccountSelection.ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.ClientType", 60, AccountSelection.ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Orders", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Positions", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MinMargin", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.BlockedByOrders", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.CurMargin", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaintMargin", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.Leverage", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.marginWarnPercent", 75, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.stopTradingPercent", 75, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.stopOutPercent", 75, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.AvailableMargin", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarginWarning", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MarginStopTrade", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarginStopOut", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.WithdrawalAvailable", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.UserID", 75, AccountSelection.ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.UserLogin", 75, AccountSelection.ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Owner", 75, AccountSelection.ColumnAlignment.Left, false, false, true, false, true, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Email", 75, AccountSelection.ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.GrossPNL", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, true, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.TodayFees", 75, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.BeginBalance", 75, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.TodayVolume", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.TodayTrades", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.StocksValue", 75, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.AccountValue", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.CashBalance", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.BlockedByPamm", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.UserGroup", 70, AccountSelection.ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.CurrentFundCapital", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, true, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.FundCapitalGain", 75, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.TelephoneNumber", 75, AccountSelection.ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarginUsedNew", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.BalancePlusAllRisks", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarginRequirement", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarginDeficiency", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarginSurplus", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.IntradayRiskManagement", 60, AccountSelection.ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.CurrentStatus", 60, AccountSelection.ColumnAlignment.Left, false, false, false, false, true, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.AllowTradingPrePost", 60, AccountSelection.ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MaxDailyLossLimit", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, -1.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaxDayVolume", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, -1.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MaxOrdersPerDay", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaxPositions", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaxPendingOrders", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaxOrderCapital", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, -1.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaximumLot", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MaxPositionQtyPerSymbol", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarginAvailableReal", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.FundsUsed", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, true, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.FundsUsedPercent", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.CreditValue", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.AllowOvernightTrading", 60, AccountSelection.ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.AccountMode", 60, AccountSelection.ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Asset", 60, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.AssetDescription", 60, AccountSelection.ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Estimate value", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.AccountType", 60, AccountSelection.ColumnAlignment.Left, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.TodayTurnover", 60, AccountSelection.ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.AssetType", 60, AccountSelection.ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.InterestRate", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.TodayRebates", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.BlockedForStocks", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarginForOthers", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.BlockedForStocksNew", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Commissions", 60, AccountSelection.ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Swap", 60, AccountSelection.ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Spreads", 60, AccountSelection.ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.Murkups", 60, AccountSelection.ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarketDataCharging", 60, AccountSelection.ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.InsertOnBalance", 60, AccountSelection.ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MarginAndRisks", 60, AccountSelection.ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.AccountDescription", 60, AccountSelection.ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.TodaySwaps", 60, AccountSelection.ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.UnsettledCash", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MaxPendingOrdersValue", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.TrailingDrawdownLevel", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.TotalMaxPositionsQty", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaxWeekLostLimit", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.CurrentDailyLoss", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.CurrentWeeklyLoss", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.StocksOrdersReq", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.OptionValue", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.StocksLiquidity", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.UnrealizedLoss", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.UnrealizedLossLimit", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaxDailyProfit", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.VolumeLimitForEquities", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.VolumeLimitForFutures", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.VolumeLimitForOptions", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.PowerOfAttorney", 60, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaxOrderAmount", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.OptionPremiumReq", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MaxDrawdownLevel", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.Collateral", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.WaivedMargin", 60, AccountSelection.ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.SpreadName", 60, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.WarnMarginReq", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.WarnMarginReq%", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MarginBeforeWarning", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.InitialMarginWithoutWaived", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.Active", 60, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.Remove", 60, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.BuyingPower", 60, AccountSelection.ColumnAlignment.Left, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.DayTraderPatternProtection", 60, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.AvailableDayTrades", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.LiveLeverage", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.DailyPnl", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.GivenLeverage", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.OpenBalance", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.MaxRelativeDrawDownLevel", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.StopOutValue", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.LossLimitPerTrade", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.IncomingFunds", 60, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.VolumeLimitForAll", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.ABBook", 60, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.EODTrailingDrawdownLevel", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.MaxRelativeDailyLossLimit", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, false),
				new AccountSelection.ColumnParams("panel.accounts.AvailableCash", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true),
				new AccountSelection.ColumnParams("panel.accounts.TotalPositionsValue", 60, AccountSelection.ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.None, true)
			};
			// Menu position per header key. Values are spaced by tens, with in-between values such
			// as 91 or 161 placing a column directly after its neighbour. Keys must match header
			// keys exactly, because string keys use the default ordinal, case-sensitive comparer.
			// Absent keys fall back to 10000 in GetMenuIndex.
			menuIndexes = new Dictionary<string, int>
			{
				{ "panel.accounts.Balance", 0 },
				{ "panel.accounts.CurBalance", 10 },
				{ "panel.accounts.BalancePlusAllRisks", 20 },
				{ "panel.accounts.AccountValue", 30 },
				{ "panel.accounts.CreditValue", 40 },
				{ "panel.accounts.AvailableMargin", 50 },
				{ "panel.accounts.stopOutPercent", 60 },
				{ "panel.accounts.LockedBalance", 70 },
				{ "panel.accounts.CashBalance", 80 },
				{ "panel.accounts.UnsettledCash", 90 },
				{ "panel.accounts.IncomingFunds", 91 },
				{ "panel.accounts.WithdrawalAvailable", 100 },
				{ "panel.accounts.InterestRate", 110 },
				{ "panel.accounts.Estimate value", 120 },
				{ "panel.accounts.FundsUsed", 130 },
				{ "panel.accounts.FundsUsedPercent", 140 },
				{ "panel.accounts.MarginUsedNew", 150 },
				{ "panel.accounts.CurMargin", 160 },
				{ "panel.accounts.InitialMarginWithoutWaived", 161 },
				{ "panel.accounts.MaintMargin", 170 },
				{ "panel.accounts.Leverage", 180 },
				{ "panel.accounts.MarginAvailableReal", 190 },
				{ "panel.accounts.marginWarnPercent", 200 },
				{ "panel.accounts.MarginWarning", 210 },
				{ "panel.accounts.MarginStopOut", 220 },
				{ "panel.accounts.MarginRequirement", 230 },
				{ "panel.accounts.MinMargin", 240 },
				{ "panel.accounts.BlockedByOrders", 250 },
				{ "panel.accounts.BlockedForStocksNew", 260 },
				{ "panel.accounts.BlockedForStocks", 270 },
				{ "panel.accounts.StocksValue", 280 },
				{ "panel.accounts.OptionValue", 281 },
				{ "panel.accounts.MarginForOthers", 290 },
				{ "panel.accounts.StocksOrdersReq", 300 },
				{ "panel.accounts.StocksLiquidity", 301 },
				{ "panel.accounts.OptionPremiumReq", 302 },
				{ "panel.accounts.WaivedMargin", 303 },
				{ "panel.accounts.Collateral", 304 },
				{ "panel.accounts.WarnMarginReq", 305 },
				{ "panel.accounts.WarnMarginReq%", 306 },
				{ "panel.accounts.MarginBeforeWarning", 307 },
				{ "panel.accounts.BuyingPower", 308 },
				{ "panel.accounts.GivenLeverage", 309 },
				{ "panel.accounts.CurrentFundCapital", 310 },
				{ "panel.accounts.FundCapitalGain", 320 },
				{ "panel.accounts.Profit", 330 },
				{ "panel.accounts.ProfitNet", 340 },
				{ "panel.accounts.StopOutValue", 341 },
				{ "panel.accounts.Positions", 350 },
				{ "panel.accounts.Orders", 360 },
				{ "panel.accounts.BlockedByPamm", 370 },
				{ "panel.accounts.GrossPNL", 380 },
				{ "panel.accounts.BeginBalance", 390 },
				{ "panel.accounts.TodayFees", 400 },
				{ "panel.accounts.TodayVolume", 410 },
				{ "panel.accounts.TodayTrades", 420 },
				{ "panel.accounts.TodayTurnover", 430 },
				{ "panel.accounts.TodayRebates", 440 },
				{ "panel.accounts.CurrentStatus", 450 },
				{ "panel.accounts.AllowTradingPrePost", 460 },
				{ "panel.accounts.MaxDailyLossLimit", 470 },
				{ "panel.accounts.LossLimitPerTrade", 471 },
				{ "panel.accounts.MaxWeekLostLimit", 480 },
				{ "panel.accounts.TotalMaxPositionsQty", 490 },
				{ "panel.accounts.TrailingDrawdownLevel", 500 },
				{ "panel.accounts.CurrentDailyLoss", 510 },
				{ "panel.accounts.CurrentWeeklyLoss", 520 },
				{ "panel.accounts.MaxDrawdownLevel", 530 },
				{ "panel.accounts.MaxRelativeDrawDownLevel", 535 },
				{ "panel.accounts.MaxOrdersPerDay", 540 },
				{ "panel.accounts.MaxPositions", 550 },
				{ "panel.accounts.MaxPendingOrders", 560 },
				{ "panel.accounts.MaxOrderAmount", 565 },
				{ "panel.accounts.MaxOrderCapital", 570 },
				{ "panel.accounts.MaximumLot", 580 },
				{ "panel.accounts.MaxPositionQtyPerSymbol", 590 },
				{ "panel.accounts.AllowOvernightTrading", 600 },
				{ "panel.accounts.VolumeLimitForAll", 604 },
				{ "panel.accounts.VolumeLimitForEquities", 605 },
				{ "panel.accounts.VolumeLimitForFutures", 606 },
				{ "panel.accounts.VolumeLimitForOptions", 607 },
				{ "panel.accounts.DayTraderPatternProtection", 608 },
				{ "panel.accounts.AvailableDayTrades", 609 },
				{ "panel.accounts.Owner", 610 },
				{ "panel.accounts.UserID", 620 },
				{ "panel.accounts.UserLogin", 630 },
				{ "panel.accounts.UserGroup", 640 },
				{ "panel.accounts.Email", 650 },
				{ "panel.accounts.Login", 660 },
				{ "panel.accounts.AccountType", 670 },
				{ "panel.accounts.LockedBy", 680 },
				{ "panel.accounts.AccountMode", 690 },
				{ "panel.accounts.ClientType", 700 },
				{ "panel.accounts.Status", 710 },
				{ "panel.accounts.TelephoneNumber", 720 },
				{ "panel.accounts.Asset", 730 },
				{ "panel.accounts.AssetDescription", 740 },
				{ "panel.accounts.AssetType", 750 },
				{ "panel.accounts.Role", 760 },
				{ "panel.accounts.stopTradingPercent", 770 },
				{ "panel.accounts.MarginStopTrade", 780 },
				{ "panel.accounts.MarginDeficiency", 790 },
				{ "panel.accounts.MarginSurplus", 800 },
				{ "panel.accounts.IntradayRiskManagement", 810 },
				{ "panel.accounts.EODTrailingDrawdownLevel", 820 }
			};
		}
	}
}
