/*
 * Turns one trading account, or one asset balance of a multi-asset account, into a row of an
 * accounts table. Every column is an integer that the code casts to AccountValueId, and the static
 * tables built in the static constructor are read by the same integer, so their positions have to
 * follow the enum order. getValue returns a raw value that is often scaled by CrossRate,
 * getColumnLabel calls getValue and turns its result into display text, and GetColumnParams
 * decides per column whether it is hidden, based on rules, user rights, terminal mode and account
 * type. BuildAccountDetails builds a temporary row and runs these same steps to turn one account
 * into a dictionary from header key to text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using AccountColumns;
using AccountSelection;
using Core2;
using Instruments2;
using Resources;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using InstrumentItem = Trading.Orders.IInstrument;
using ApplicationHost = Charting.UserSession;
using RuleKey = System.String;
namespace Accounts
{
    public partial class AccountRow : TableItemBase, ITableItem2.ITableItem, System.IDisposable, App.Grid.IMenuSortable
    {
        /// <summary>
        /// The row-level switch behind CrossRate and the profit and PAMM capital cases in getValue.
        /// When true, CrossRate is 1 and those cases read the plain fields instead of their
        /// CrossPrice variants. Several other cases ignore this property and test the session's
        /// ShowInAccountCurrency flag instead, so a row can mix both modes.
        /// </summary>
        public bool UseAccountCurrency
        {
            get
            {
                return useAccountCurrency;
            }
            set
            {
                useAccountCurrency = value;
            }
        }
        double CrossRate
        {
            get
            {
                // The factor is 1 when account currency is shown or when there is no data cache to
                // quote from. Otherwise it converts the asset's currency into the session's base
                // currency at the mid price. For example, a balance of 100 at a cross price of 1.1
                // shows as 110. The mid rate is the cache's default rate kind (AlertLevel.Default, the
                // last/mid rate), read for the direct pair asset/base currency.
                return UseAccountCurrency || assetBalance?.FDataCache == null ? 1d : assetBalance.FDataCache.CrossRates.GetCrossPrice(assetBalance.Asset.Name, global::Charting.UserSession.Current.DCache.BaseCurrency, AlertLevel.Default);
            }
        }
        /// <summary>
        /// Main constructor. It stores the account, balance and estimated currency, then fills
        /// currencyName from the user's group. Callers may pass a null assetBalance and the row
        /// then falls back to the account's default balance.
        /// </summary>
        public AccountRow(com.TalnoNor.Trading.cache.Account account, SessionSettings sessionSettings, com.TalnoNor.Trading.cache.AssetBalance assetBalance, com.TalnoNor.Trading.cache.Asset EstimatedCurrency) : base(sessionSettings)
        {
            // The listener list starts with room for ten entries. addItemListener and
            // removeItemListener only add to it and remove from it.
            listeners = new System.Collections.ArrayList(10);
            // A single empty header value, so GetHeaderValue only has an entry for column 0 and
            // any other index is out of range.
            headerValues = new string[1]
            {
                ""
            };
            this.account = account;
            estimatedCurrency = EstimatedCurrency;
            // Reading the account's default balance can throw. The exception is logged and
            // swallowed, which leaves assetBalance null, and the balance-based cases in getValue
            // then depend on that null.
            try
            {
                if (assetBalance != null)
                    this.assetBalance = assetBalance;
                else if (this.account != null)
                    this.assetBalance = this.account.assetBalanceDefault;
            }
            catch (System.Exception ex)
            {
                Utils.LogException(ex);
            }

            // The group lookup needs the account, its user and its data cache. The group found by
            // the user's GroupId gives its GroupName to currencyName, the field that the UserGroup
            // column later shows.
            if (this.account != null && this.account.User != null && this.account.DataCache != null)
            {
                var group = this.account.DataCache.OrderCache.FindGroup(this.account.User.GroupId);
                if (group != null)
                {
                    currencyName = group.GroupName;
                    // Returning early skips the else branch. If no group is found, currencyName
                    // keeps its default value, and getValue's UserGroup case turns a null into an
                    // empty string.
                    return;
                }
            }
            else
            {
                // This branch runs only when the account, its user or its data cache is missing,
                // so the group column shows empty text.
                currencyName = "";
            }
        }
        /// <summary>
        /// Builds a row with no account, balance or group. GetCurrentAccount then returns null and
        /// ItemId renders as just ":" because both of its parts are empty.
        /// </summary>
        public AccountRow(SessionSettings sessionSettings = null) : base(sessionSettings)
        {
            listeners = new System.Collections.ArrayList(10);
            headerValues = new string[1]
            {
                ""
            };
        }
        public override com.TalnoNor.Trading.cache.Account GetCurrentAccount()
        {
            return account;
        }
        /// <summary>
        /// Account rows never refer to one instrument, so base-class code that asks for the row's
        /// instrument always gets null here.
        /// </summary>
        public override InstrumentItem GetCurrentInstrument()
        {
            return null;
        }
        public com.TalnoNor.Trading.cache.User AccountUser
        {
            get
            {
                return account?.User;
            }
        }
        /// <summary>
        /// Identifies the row by account login and asset id joined with a colon. For example, login
        /// A1 with asset id 7 gives "A1:7". Two rows for the same account but different assets
        /// therefore get different ids.
        /// </summary>
        public virtual string ItemId
        {
            get
            {
                return $"{account?.AccountLogin}:{assetBalance?.Asset?.Id}";
            }
        }
        /// <summary>
        /// Counts only the static column definitions. Extra columns served by getColumnLabel from
        /// ExtraLabels use indexes at or above this count.
        /// </summary>
        public virtual int ColumnCount()
        {
            return columns.Length;
        }
        /// <summary>
        /// The finalizer runs the same cleanup with disposing false. The flag is not checked in
        /// Dispose(bool), so both paths only drop the two references.
        /// </summary>
        ~AccountRow()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            // SuppressFinalize follows the explicit dispose, so the finalizer does not run again
            // for an object that is already cleaned up.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Idempotent: the disposed flag makes a second call return at once. Afterwards account and
        /// assetBalance are null, so value lookups that reach them directly will fail.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            account = null;
            assetBalance = null;
            disposed = true;
        }
        /// <summary>
        /// Adding a listener that is already in the list does nothing, so each listener is stored
        /// at most once. ArrayList.Contains compares entries with Equals.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }
        public virtual void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
                listeners.Remove(listener);
        }
        /// <summary>
        /// Maps a client kind to a fixed, untranslated display name. Any kind not listed in the
        /// switch falls through to an empty string, and getValue's ClientType column shows that
        /// string.
        /// </summary>
        public static string GetClientTypeName(AppTitles.ClientKind ClientType)
        {
            switch (ClientType)
            {
                case AppTitles.ClientKind.Html:
                    return "Html";
                case AppTitles.ClientKind.Java:
                    return "Java";
                case AppTitles.ClientKind.Api:
                    return "Api";
                case AppTitles.ClientKind.SoapRest:
                    return "SOAP or REST API`s";
                case AppTitles.ClientKind.Csv:
                    return "Csv";
                case AppTitles.ClientKind.InstrumentManager:
                    return "Instrument manager";
                case AppTitles.ClientKind.Ext:
                    return "Ext";
                case AppTitles.ClientKind.Web:
                    return "Web";
                case AppTitles.ClientKind.DotNet:
                    return ".Net";
                case AppTitles.ClientKind.Mac:
                    return "Mac";
                case AppTitles.ClientKind.EvoCode:
                    return "EvoCode";
                case AppTitles.ClientKind.Ios:
                    return "IOS";
                case AppTitles.ClientKind.Mobile:
                    return "Mobile";
                case AppTitles.ClientKind.TvWeb:
                    return "TV Web";
                case AppTitles.ClientKind.ServerAlerts:
                    return "Server alerts";
                case AppTitles.ClientKind.ClientApi:
                    return "Client API";
            }

            return "";
        }
        /// <summary>
        /// Returns the comparison type for a column by index. Indexes beyond the columnTypes table,
        /// such as extra columns, are treated as Decimal, and GetEmptyValue then gives such columns
        /// 0.0 as their empty value.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < columnTypes.Length)
            {
                return columnTypes[columnIndex];
            }

            return QuickTableComparingType.Decimal;
        }
        /// <summary>
        /// Raw value for one column, used for sorting and totals and as the input to
        /// getColumnLabel. Most money columns are multiplied by CrossRate. A few read CrossPrice
        /// fields directly, chosen by UseAccountCurrency or by the session's ShowInAccountCurrency.
        /// Limits stored as -1, or as NaN for the relative loss limit, count as not set and become
        /// 0.
        /// </summary>
        public virtual object getValue(int column)
        {
            // The column index is cast straight to the enum, so index i here means the same column
            // as columns[i] and columnTypes[i].
            AccountValueId valueId = (AccountValueId)column;
            // For users whose results are hidden by IsValueHidden, the real value is replaced by
            // the typed empty value of the column: an empty string for String, 0 for Int and 0.0
            // for Decimal. Sorting and totals then work on those values.
            if (IsValueHidden(valueId))
            {
                return GetEmptyValue(valueId);
            }

            switch (valueId)
            {
                // Any user status other than UserStatusOffline counts as online. getColumnLabel
                // turns the resulting word into a translation key.
                case AccountValueId.Status:
                    if (account.User.Status != UserStatusOffline)
                        return "Online";
                    else
                        return "Offline";
                case AccountValueId.Login:
                    return account.AccountLogin;
                // Balance-style columns take the value from Utils.GetAssetValue and then multiply
                // it by CrossRate. For example, 250 at a cross rate of 1.2 gives 300. With
                // UseAccountCurrency set, the factor is 1 and the value stays 250.
                case AccountValueId.Balance:
                    return Utils.GetAssetValue(AssetField.Balance, account, assetBalance, null) * CrossRate;
                case AccountValueId.LockedBalance:
                    return Utils.GetAssetValue(AssetField.LockedBalance, account, assetBalance, null) * CrossRate;
                // Profit columns do not use CrossRate. They switch the requested field to its
                // CrossPrice form when account currency is off.
                case AccountValueId.ProfitNet:
                    return Utils.GetAssetValue(UseAccountCurrency ? AssetField.ProfitNet : AssetField.ProfitNetCrossPrice, account, assetBalance, null);
                case AccountValueId.Profit:
                    return Utils.GetAssetValue(UseAccountCurrency ? AssetField.Profit : AssetField.ProfitCrossPrice, account, assetBalance, null);
                case AccountValueId.CurBalance:
                    return Utils.GetAssetValue(AssetField.CurrentBalance, account, assetBalance, null) * CrossRate;
                case AccountValueId.LockedBy:
                    return account?.LockedBy;
                case AccountValueId.Role:
                    return " - ";
                // An offline user shows no client type, even though the user record still holds
                // one.
                case AccountValueId.ClientType:
                    {
                        if (account.User.Status == UserStatusOffline)
                        {
                            return "";
                        }

                        return GetClientTypeName((AppTitles.ClientKind)account.User.ClientType);
                    }

                // Multi-asset accounts count open orders on this row's asset balance. Other
                // account types use the account-wide count. With no account the column shows 0.
                case AccountValueId.Orders:
                    if (account != null)
                    {
                        if (account.AccountType == AccountType.MultiAsset)
                            return assetBalance.OpenOrdNumber;
                        else
                            return account.OpenOrdNumber;
                    }

                    return 0;
                case AccountValueId.Positions:
                    if (account != null)
                    {
                        if (account.AccountType == AccountType.MultiAsset)
                            return assetBalance.OpenPosNumber;
                        else
                            return account.OpenPosNumber;
                    }

                    return 0;
                // These cases follow the session's ShowInAccountCurrency flag, not
                // UseAccountCurrency. The minimum margin includes the margin deficiency. For
                // example, a MinMargin of 100 with a deficiency of 20 shows 120. A missing balance
                // gives 0.
                case AccountValueId.MinMargin:
                    return assetBalance != null ? (global::Charting.UserSession.Current.ShowInAccountCurrency ? assetBalance.MinMargin + assetBalance.MarginDeficiency : assetBalance.MinMarginCrossPrice + assetBalance.MarginDeficiencyCrossPrice) : 0d;
                case AccountValueId.BlockedByOrders:
                    return assetBalance != null ? (global::Charting.UserSession.Current.ShowInAccountCurrency ? assetBalance.BlockedForOrders : assetBalance.BlockedForOrdersCrossPrice) : 0d;
                case AccountValueId.CurMargin:
                    return Utils.GetAssetValue(AssetField.CurrentMargin, account, assetBalance, null);
                case AccountValueId.MaintMargin:
                    return Utils.GetAssetValue(AssetField.MaintMargin, account, assetBalance, null);
                // Leverage and StopTradingPercent both return the account's TradingLevel. Only
                // getColumnLabel shows them differently: leverage as 100 divided by the level, the
                // other as a percentage.
                case AccountValueId.Leverage:
                    return account.TradingLevel;
                case AccountValueId.MarginWarnPercent:
                    return Utils.GetAssetValue(AssetField.MarginWarnPercent, account, assetBalance, null);
                case AccountValueId.StopTradingPercent:
                    return account.TradingLevel;
                case AccountValueId.StopOutPercent:
                    return account.MarginLevel;
                case AccountValueId.AvailableMargin:
                    return Utils.GetAssetValue(AssetField.AvailableMargin, account, assetBalance, null) * CrossRate;
                case AccountValueId.MarginWarning:
                    return Utils.GetAssetValue(AssetField.MarginWarning, account, assetBalance, null) * CrossRate;
                // MarginStopTrade always has the raw value 0, and its label is always empty.
                case AccountValueId.MarginStopTrade:
                    return 0d;
                case AccountValueId.MarginStopOut:
                    return Utils.GetAssetValue(AssetField.MarginStopOut, account, assetBalance, null) * CrossRate;
                case AccountValueId.WithdrawalAvailable:
                    return Utils.GetAssetValue(AssetField.WithdrawalAvailable, account, assetBalance, null) * CrossRate;
                case AccountValueId.UserId:
                    return account.UserID;
                case AccountValueId.UserLogin:
                    return account.UserLogin;
                case AccountValueId.Owner:
                    return account.Owner;
                case AccountValueId.Email:
                    return account.Email;
                case AccountValueId.GrossPnl:
                    return Utils.GetAssetValue(AssetField.GrossPnl, account, assetBalance, null) * CrossRate;
                case AccountValueId.TodayFees:
                    return Utils.GetAssetValue(AssetField.TodayFees, account, assetBalance, null) * CrossRate;
                case AccountValueId.BeginBalance:
                    return Utils.GetAssetValue(AssetField.BeginBalance, account, assetBalance, null) * CrossRate;
                // A balance whose TodayVolume or TodayTrades is not yet known gives 0 here, while
                // getColumnLabel shows a translated "Calculating" text for the same state.
                case AccountValueId.TodayVolume:
                    return assetBalance != null ? (assetBalance.TodayVolume.HasValue ? assetBalance.TodayVolume.Value : 0d) : 0d;
                case AccountValueId.TodayTrades:
                    return assetBalance != null ? (assetBalance.TodayTrades.HasValue ? assetBalance.TodayTrades.Value : 0) : 0;
                case AccountValueId.StocksValue:
                    return Utils.GetAssetValue(AssetField.StocksValue, account, assetBalance, null) * CrossRate;
                case AccountValueId.AccountValue:
                    return 0;
                case AccountValueId.CashBalance:
                    return Utils.GetAssetValue(AssetField.CashBalance, account, assetBalance, null) * CrossRate;
                // The PAMM capital columns pick between the account-currency field and its
                // CrossPrice field using UseAccountCurrency. They do not multiply by CrossRate.
                case AccountValueId.BlockedByPamm:
                    return UseAccountCurrency ? account.StartPammCapital : account.StartPammCapitalCrossPrice;
                // currencyName holds the group name set by the main constructor. It is null when
                // no group was found, and that null shows as empty text.
                case AccountValueId.UserGroup:
                    {
                        if (this.currencyName != null)
                        {
                            return this.currencyName;
                        }

                        return "";
                    }

                case AccountValueId.CurrentFundCapital:
                    return UseAccountCurrency ? account.CurrPammCapital : account.CurrPammCapitalCrossPrice;
                // Only investor accounts have a capital gain. The gain is current PAMM capital
                // minus start capital, both in the same currency mode. For example, 1200 minus
                // 1000 gives 200. Other accounts show 0.
                case AccountValueId.FundCapitalGain:
                    if (!account.IsInvestor)
                    {
                        return 0d;
                    }

                    var x = UseAccountCurrency ? account.CurrPammCapital : account.CurrPammCapitalCrossPrice;
                    var y = UseAccountCurrency ? account.StartPammCapital : account.StartPammCapitalCrossPrice;
                    return x - y;
                // An empty or null phone number is replaced by a translated not-available text, so
                // the column is never blank.
                case AccountValueId.TelephoneNumber:
                    if (!string.IsNullOrEmpty(account.TelephoneNumber))
                    {
                        return account.TelephoneNumber;
                    }

                    return Charting.Localization2.Translate("panel.accounts.N/A_TelephoneNumber");
                case AccountValueId.MarginUsedNew:
                    return Utils.GetAssetValue(AssetField.MarginUsed, account, assetBalance, null) * CrossRate;
                case AccountValueId.BalancePlusAllRisks:
                    return Utils.GetAssetValue(AssetField.BalancePlusAllRisks, account, assetBalance, null) * CrossRate;
                // These margin breakdown columns also follow the session's ShowInAccountCurrency
                // flag and read assetBalance without a null check.
                case AccountValueId.MarginRequirement:
                    return global::Charting.UserSession.Current.ShowInAccountCurrency ? assetBalance.MaintanceMargin : assetBalance.MaintMarginForPositionCrossPrice;
                case AccountValueId.MarginDeficiency:
                    return global::Charting.UserSession.Current.ShowInAccountCurrency ? assetBalance.MarginDeficiency : assetBalance.MarginDeficiencyCrossPrice;
                case AccountValueId.MarginSurplus:
                    return global::Charting.UserSession.Current.ShowInAccountCurrency ? assetBalance.MarginSurplus : assetBalance.MarginSurplusCrossPrice;
                case AccountValueId.IntradayRiskManagement:
                    {
                        if (account.IntradayRiskManagement)
                            return "Enabled";
                        return "Disabled";
                    }

                case AccountValueId.CurrentStatus:
                    return OrderTypes.AccountStatusText.GetTradeStatusText(account);
                case AccountValueId.AllowTradingPrePost:
                    {
                        if (account.AllowTradingOnPrepostMarket)
                        {
                            return "Enabled";
                        }

                        return "Disabled";
                    }

                // A limit of -1 means no daily loss limit and shows as 0. Any other value is
                // converted with CrossRate. For example, a limit of 500 at a rate of 2 gives 1000.
                case AccountValueId.MaxDailyLossLimit:
                    {
                        var limit = Utils.GetAssetValue(AssetField.MaxDailyLossLimit, account, assetBalance, null);

                        return limit != -1 ? limit * CrossRate : 0d;
                    }

                // With no account this returns -1. getColumnLabel then shows an empty cell for any
                // value of 0 or below.
                case AccountValueId.MaxOrdersPerDay:
                    return account != null ? account.MaxOrdersPerDay : -1;
                // Negative maximums, which mean unlimited, are clamped to 0 in the raw value.
                // getColumnLabel shows them as empty text.
                case AccountValueId.MaxPositions:
                    return account.MaxPositions >= 0 ? account.MaxPositions : 0;
                case AccountValueId.MaxPendingOrders:
                    return account.MaxPendingOrders >= 0 ? account.MaxPendingOrders : 0;
                // An unset (null) or -1 order capital gives 0. Otherwise the nullable value is
                // multiplied by CrossRate.
                case AccountValueId.MaxOrderCapital:
                    return !account.MaxOrderCapital.HasValue || account.MaxOrderCapital.Value == -1 ? 0d : account.MaxOrderCapital * CrossRate;
                case AccountValueId.MaximumLot:
                    return 0.0;
                case AccountValueId.MaxPositionQtyPerSymbol:
                    return 0.0;
                case AccountValueId.MarginAvailableReal:
                    return Utils.GetAssetValue(AssetField.MarginAvailableReal, account, assetBalance, null) * CrossRate;
                case AccountValueId.FundsUsed:
                    return global::Charting.UserSession.Current.ShowInAccountCurrency ? assetBalance.MinMargin + assetBalance.BlockedForOrders : assetBalance.MinMarginCrossPrice + assetBalance.BlockedForOrdersCrossPrice;
                case AccountValueId.FundsUsedPercent:
                    {
                        if (global::Charting.UserSession.Current.ShowInAccountCurrency)
                        {
                            return account.BalancePlusAllRisks != 0 ? (((assetBalance.MinMargin + assetBalance.BlockedForOrders) / account.BalancePlusAllRisks) * 100) : 0d;
                        }
                        return account.BalancePlusAllRisksCrossPrice != 0 ? (((assetBalance.MinMarginCrossPrice + assetBalance.BlockedForOrdersCrossPrice) / account.BalancePlusAllRisksCrossPrice) * 100) : 0d;
                    }

                case AccountValueId.CreditValue:
                    return Utils.GetAssetValue(AssetField.CreditValue, account, assetBalance, null) * CrossRate;
                case AccountValueId.AllowOvernightTrading:
                    return string.Empty;
                case AccountValueId.AccountMode:
                    // The translation key is built from the account's Type, so each Type value
                    // needs a matching key under the DemoOrLive group.
                    return Charting.Localization2.Translate($"panel.accounts.accountDetails.DemoOrLive.{account.Type}");
                case AccountValueId.Asset:
                    return assetBalance.Asset.Name;
                case AccountValueId.AssetDescription:
                    return assetBalance.Asset.Description;
                case AccountValueId.EstimateValue:
                    return Utils.GetAssetValue(AssetField.EstimateValue, account, assetBalance, estimatedCurrency) * CrossRate;
                case AccountValueId.AccountType:
                    return Charting.Localization2.Translate($"enum.AccountType.{account.AccountType}");
                case AccountValueId.TodayTurnover:
                    return assetBalance.TodayTurnover * CrossRate;
                case AccountValueId.AssetType:
                    return assetBalance.Asset.Type;
                case AccountValueId.InterestRate:
                    return Utils.GetAssetValue(AssetField.InterestRate, account, assetBalance, null);
                case AccountValueId.TodayRebates:
                    return Utils.GetAssetValue(AssetField.TodayRebates, account, assetBalance, null) * CrossRate;
                // BlockedForStocks divides the account-currency amount by the account's own cross
                // price. It does not use CrossRate.
                case AccountValueId.BlockedForStocks:
                    return account.BlockedForStocksAccountCurrency / account.getCrossPrice();
                // Margin for other instruments is the used margin minus the amount blocked for
                // stocks, divided by the account's cross price. For example, (500 − 100) / 2 gives
                // 200. getColumnLabel multiplies this back by the same price before formatting.
                case AccountValueId.MarginForOthers:
                    return (Utils.GetAssetValue(AssetField.MarginUsed, account, assetBalance, null) - account.BlockedForStocksAccountCurrency) / account.getCrossPrice();
                case AccountValueId.BlockedForStocksNew:
                    return Utils.GetAssetValue(AssetField.BlockedForStocksNew, account, assetBalance, null) * CrossRate;
                // The plan columns give a fixed placeholder in angle brackets when no plan is
                // assigned. Otherwise they show the plan's name, or its Description or Source for
                // swaps and data charging. getColumnLabel repeats the same choices.
                case AccountValueId.Commissions:
                    return account.CommissionPlan == null ? "<no commission>" : account.CommissionPlan.Name;
                case AccountValueId.Swap:
                    return account.SwapPlan == null ? "<no swap>" : account.SwapPlan.Description;
                case AccountValueId.Spreads:
                    return account.SpreadPlan == null ? "<no spread>" : account.SpreadPlan.Name;
                case AccountValueId.Markups:
                    return account.CrossratesPlan == null ? "<no markups>" : account.CrossratesPlan.Name;
                case AccountValueId.MarketDataCharging:
                    return account.ChargingPlan == null ? "<no Market data charging>" : account.ChargingPlan.Source;
                case AccountValueId.InsertOnBalance:
                    return account.interestPlan == null ? "<no interest plan>" : account.interestPlan.getName();
                case AccountValueId.MarginAndRisks:
                    return account.RiskPlan == null ? "<no Margin and Risks>" : account.RiskPlan.Name;
                case AccountValueId.AccountDescription:
                    return string.Empty;
                case AccountValueId.TodaySwaps:
                    return global::Charting.UserSession.Current.ShowInAccountCurrency ? assetBalance.TodaySwaps : assetBalance.TodaySwapsCrossPrice;
                case AccountValueId.UnsettledCash:
                    return Utils.GetAssetValue(AssetField.UnsettledCash, account, assetBalance, null) * CrossRate;
                case AccountValueId.MaxPendingOrdersValue:
                    return account.MaxPendingOrdersValue;
                // A trailing drawdown level of -1 means not set and gives 0. Any other value is
                // converted with CrossRate.
                case AccountValueId.TrailingDrawdownLevel:
                    {
                        if (account.TrailingDrawdownLevel == -1)
                        {
                            return 0.0;
                        }

                        return account.TrailingDrawdownLevel * CrossRate;
                    }

                case AccountValueId.TotalMaxPositionsQty:
                    {
                        return account.TotalMaxPositionsQty;
                    }

                // Reads the weekly loss limit through GetAssetValue, unlike the daily loss case
                // further down, which reads account fields directly. The -1 sentinel again gives
                // 0.
                case AccountValueId.MaxWeekLostLimit:
                    var weeklyLoss = Utils.GetAssetValue(AssetField.MaxWeekLostLimit, account, assetBalance, null);

                    if (weeklyLoss == -1)
                    {
                        return 0d;
                    }

                    return weeklyLoss * CrossRate;
                // The current daily loss is shown only when an absolute or a relative daily limit
                // exists. It gives 0 only when the absolute limit is -1 and the relative limit on
                // the balance is NaN.
                case AccountValueId.CurrentDailyLoss:
                    if (account.MaxDailyLossLimit == -1 && double.IsNaN(assetBalance.MaxRelativeDailyLossLimit))
                    {
                        return 0d;
                    }

                    return account.CurrentDailyLoss * CrossRate;
                case AccountValueId.CurrentWeeklyLoss:
                    {
                        if (account.MaxWeeklyLossLimit == -1)
                        {
                            return 0.0;
                        }

                        return account.CurrentWeeklyLoss * CrossRate;
                    }

                case AccountValueId.StocksOrdersReq:
                    return Utils.GetAssetValue(AssetField.StocksOrdersReq, account, assetBalance, null) * CrossRate;
                case AccountValueId.OptionValue:
                    return Utils.GetAssetValue(AssetField.OptionValue, account, assetBalance, null) * CrossRate;
                case AccountValueId.StocksLiquidity:
                    return Utils.GetAssetValue(AssetField.StocksLiquidity, account, assetBalance, null) * CrossRate;
                // Unrealized loss and its limit are both blanked to 0 when MaxUrealizedLossLimit
                // is -1, that is, when the account has no unrealized loss limit.
                case AccountValueId.UnrealizedLoss:
                    {
                        if (account.MaxUrealizedLossLimit == -1)
                        {
                            return 0.0;
                        }

                        return Utils.GetAssetValue(AssetField.UnrealizedLoss, account, assetBalance, null) * CrossRate;
                    }

                case AccountValueId.UnrealizedLossLimit:
                    {
                        if (account.MaxUrealizedLossLimit == -1)
                        {
                            return 0d;
                        }

                        return account.MaxUrealizedLossLimit * CrossRate;
                    }

                // The daily profit target comes from the rule value VALUE_DAILY_PROFIT_TARGET.
                // When the account has no data cache, the null-conditional chain gives null and ??
                // turns it into 0.
                case AccountValueId.MaxDailyProfit:
                    return account.DataCache?.Rules.getRuleDoubleValue("VALUE_DAILY_PROFIT_TARGET", account) ?? 0d;
                // GetLimitValues returns a pair, and only its second element is used as the
                // sortable value. getColumnLabel joins both parts of the string form.
                case AccountValueId.VolumeLimitForEquities:
                    return InstrumentTypeVolumeLimit.GetLimitValues(account, assetBalance, InstrumentTypeEnum.EQUITIES).Item2;
                case AccountValueId.VolumeLimitForFutures:
                    return InstrumentTypeVolumeLimit.GetLimitValues(account, assetBalance, InstrumentTypeEnum.FUTURES).Item2;
                case AccountValueId.VolumeLimitForOptions:
                    return InstrumentTypeVolumeLimit.GetLimitValues(account, assetBalance, InstrumentTypeEnum.OPTIONS).Item2;
                // PowerOfAttorney and ABBook already give formatted text from FormatAssetValue, so
                // their raw value is a string.
                case AccountValueId.PowerOfAttorney:
                    return Utils.FormatAssetValue(AssetField.PowerOfAttorney, account, assetBalance, null);
                case AccountValueId.MaxOrderAmount:
                    return account.MaxOrderAmount;
                case AccountValueId.OptionPremiumReq:
                    return Utils.GetAssetValue(AssetField.OptionPremiumReq, account, assetBalance, null) * CrossRate;
                case AccountValueId.MaxDrawdownLevel:
                    return Utils.GetAssetValue(AssetField.MaxDrawdownLevel, account, assetBalance, null);
                case AccountValueId.Collateral:
                    return assetBalance.Collateral;
                // ValueOrDefault replaces the looked-up value with 0 when it is a default or
                // missing value, before it is converted. The next group of cases uses it the same
                // way but without CrossRate.
                case AccountValueId.WaivedMargin:
                    return Utils.ValueOrDefault(Utils.GetAssetValue(AssetField.WaivedMargin, account, assetBalance, null), 0d) * CrossRate;
                case AccountValueId.SpreadName:
                    return "";
                case AccountValueId.WarnMarginReq:
                    return Utils.GetAssetValue(AssetField.WarnMarginReq, account, assetBalance, null);
                case AccountValueId.WarnMarginReqPercent:
                    return Utils.GetAssetValue(AssetField.WarnMarginReqPercent, account, assetBalance, null);
                case AccountValueId.MarginBeforeWarning:
                    return Utils.GetAssetValue(AssetField.MarginBeforeWarning, account, assetBalance, null);
                case AccountValueId.InitialMarginWithoutWaived:
                    return Utils.GetAssetValue(AssetField.InitialMarginWithoutWaived, account, assetBalance, null);
                case AccountValueId.Active:
                    return "";
                case AccountValueId.Remove:
                    return "";
                case AccountValueId.BuyingPower:
                    return Utils.GetAssetValue(AssetField.BuyingPower, account, assetBalance, null);
                // Available day trades apply only to accounts flagged as pattern day traders. For
                // all others the cell is an empty string, not 0.
                case AccountValueId.AvailableDayTrades:
                    {
                        if (!account.DayTraderPattern)
                        {
                            return string.Empty;
                        }

                        return account.AvailableDayTrades;
                    }

                case AccountValueId.LiveLeverage:
                    return Utils.ValueOrDefault(Utils.GetAssetValue(AssetField.LiveLeverage, account, assetBalance, null), 0d);
                case AccountValueId.DailyPnl:
                    return Utils.ValueOrDefault(Utils.GetAssetValue(AssetField.DailyPnl, account, assetBalance, null), 0d);
                case AccountValueId.GivenLeverage:
                    return Utils.ValueOrDefault(Utils.GetAssetValue(AssetField.GivenLeverage, account, assetBalance, null), 0d);
                case AccountValueId.OpenBalance:
                    return Utils.ValueOrDefault(Utils.GetAssetValue(AssetField.OpenBalance, account, assetBalance, null), 0d);
                case AccountValueId.MaxRelativeDrawDownLevel:
                    return Utils.ValueOrDefault(Utils.GetAssetValue(AssetField.MaxRelativeDrawDownLevel, account, assetBalance, null), 0d);
                case AccountValueId.StopOutValue:
                    return Utils.ValueOrDefault(Utils.GetAssetValue(AssetField.StopOutValue, account, assetBalance, null), 0d);
                case AccountValueId.LossLimitPerTrade:
                    return Utils.ValueOrDefault(Utils.GetAssetValue(AssetField.LossLimitPerTrade, account, assetBalance, null), 0d);
                case AccountValueId.IncomingFunds:
                    return Utils.ValueOrDefault(Utils.GetAssetValue(AssetField.IncomingFunds, account, assetBalance, null), 0d);
                case AccountValueId.VolumeLimitForAll:
                    return InstrumentTypeVolumeLimit.GetLimitValues(account, assetBalance, InstrumentTypeEnum.GENERAL).Item2;
                case AccountValueId.ABBook:
                    return Utils.FormatAssetValue(AssetField.AbBook, account, assetBalance, null);
                case AccountValueId.EodTrailingDrawdownLevel:
                    return Utils.GetAssetValue(AssetField.EodTrailingDrawdownLevel, account, assetBalance, null);
                // In this lookup NaN means no relative daily loss limit and gives 0. Any real
                // number is converted with CrossRate.
                case AccountValueId.MaxRelativeDailyLossLimit:
                    {
                        var value = Utils.GetAssetValue(AssetField.MaxRelativeDailyLossLimit, account, assetBalance, null);
                        return !double.IsNaN(value) ? value * CrossRate : 0d;
                    }

                case AccountValueId.AvailableCash:
                    return Utils.GetAssetValue(AssetField.AvailableCash, account, assetBalance, null);
                case AccountValueId.TotalPositionsValue:
                    return Utils.GetAssetValue(AssetField.TotalPositionsValue, account, assetBalance, null);
                case AccountValueId.FreeCommission:
                    return Utils.GetAssetValue(AssetField.FreeCommission, account, assetBalance, null);
                case AccountValueId.CurrentTotalPositionQty:
                    return account.CurrentTotalPositionQty;
                case AccountValueId.CurrentOrdersCountPerDay:
                    return account.CurrentOrdersCountPerDay;
                case AccountValueId.CurrentPositions:
                    return account.OpenPosNumber;
                case AccountValueId.CurrentPendingOrders:
                    return account.OpenOrdNumber;
                case AccountValueId.CurrentDailyProfit:
                    return account.CurrentDailyProfit;
                case AccountValueId.FixedIncomeValue:
                    return Utils.GetAssetValue(AssetField.FixedIncomeValue, account, assetBalance, null);
                case AccountValueId.BlockedForFixedIncome:
                    return Utils.GetAssetValue(AssetField.BlockedForFixedIncome, account, assetBalance, null);
                case AccountValueId.FixedIncomeOrdersReq:
                    return Utils.GetAssetValue(AssetField.FixedIncomeOrdersReq, account, assetBalance, null);
                case AccountValueId.NegativeInterestRate:
                    return Utils.GetAssetValue(AssetField.NegativeInterestRate, account, assetBalance, null);
                // Column ids without a case here, for example DayTraderPatternProtection, give
                // null. getColumnLabel either handles them itself or turns null into an empty
                // string.
                default:
                    return null;
            }
        }
        /// <summary>
        /// Display text for one column. The out parameter receives the same raw value as getValue,
        /// so the caller can sort on it. Hidden values, extra columns and special cases come first.
        /// Anything not handled by the switch, or leaving it with break, is formatted by its
        /// runtime type at the end.
        /// </summary>
        public virtual string getColumnLabel(int column, out object value)
        {
            AccountValueId valueId = (AccountValueId)column;
            // Hidden results return the typed empty value in value together with a translated N/A
            // label, so the grid shows a placeholder but can still sort.
            if (IsValueHidden(valueId))
            {
                value = this.GetEmptyValue(valueId);
                return Charting.Localization2.Translate("general.N_A");
            }

            // Indexes past the static columns are served from ExtraLabels and ExtraValues, keyed
            // by the same column number. Both dictionaries are read without a second check, so
            // ExtraValues must hold every key that ExtraLabels holds.
            if (column >= columns.Length && ExtraLabels.ContainsKey(column))
            {
                value = ExtraValues[column];
                return ExtraLabels[column];
            }

            // getValue runs before the switch because several cases below cast value (to int or
            // double) or build text from it.
            value = this.getValue(column);
            switch (valueId)
            {
                // The translation key is built from the raw Online or Offline word, for example
                // panel.accounts.accountDetails.Online.
                case AccountValueId.Status:
                    return Charting.Localization2.Translate($"panel.accounts.accountDetails.{value}");
                case AccountValueId.Balance:
                    return Utils.FormatAssetValue(AssetField.Balance, account, assetBalance, null);
                case AccountValueId.LockedBalance:
                    return Utils.FormatAssetValue(AssetField.LockedBalance, account, assetBalance, null);
                case AccountValueId.ProfitNet:
                    return Utils.FormatAssetValue(AssetField.ProfitNet, account, assetBalance, null);
                case AccountValueId.Profit:
                    return Utils.FormatAssetValue(AssetField.Profit, account, assetBalance, null);
                case AccountValueId.CurBalance:
                    return Utils.FormatAssetValue(AssetField.CurrentBalance, account, assetBalance, null);
                // The label always formats the account-currency MinMargin plus deficiency,
                // whatever ShowInAccountCurrency says. Only the raw value in getValue switches to
                // the CrossPrice fields.
                case AccountValueId.MinMargin:
                    return assetBalance.formatTruncatePrice(assetBalance.MinMargin + assetBalance.MarginDeficiency);
                case AccountValueId.BlockedByOrders:
                    return assetBalance.formatTruncatePrice(assetBalance.BlockedForOrders);
                case AccountValueId.CurMargin:
                    return Utils.FormatAssetValue(AssetField.CurrentMargin, account, assetBalance, null);
                case AccountValueId.MaintMargin:
                    return Utils.FormatAssetValue(AssetField.MaintMargin, account, assetBalance, null);
                // Shows leverage as 100 divided by TradingLevel, rounded to one decimal, followed
                // by the level itself as a percentage in parentheses. A level of 20 gives 5 and
                // then 20% in parentheses. A level of 0 shows 0 instead of dividing.
                case AccountValueId.Leverage:
                    return Math.Round((account.TradingLevel != 0 ? 100d / account.TradingLevel : 0), 1) + " (" + Utils.Round(account.TradingLevel, 2) + "%)";
                case AccountValueId.MarginWarnPercent:
                    return Utils.FormatAssetValue(AssetField.MarginWarnPercent, account, assetBalance, null);
                case AccountValueId.StopTradingPercent:
                    return Utils.Round(account.TradingLevel, 2) + " %";
                case AccountValueId.StopOutPercent:
                    return Utils.Round(account.MarginLevel, 2) + " %";
                case AccountValueId.AvailableMargin:
                    return Utils.FormatAssetValue(AssetField.AvailableMargin, account, assetBalance, null);
                case AccountValueId.MarginWarning:
                    return Utils.FormatAssetValue(AssetField.MarginWarning, account, assetBalance, null);
                case AccountValueId.MarginStopTrade:
                    return "";
                case AccountValueId.MarginStopOut:
                    return Utils.FormatAssetValue(AssetField.MarginStopOut, account, assetBalance, null);
                case AccountValueId.WithdrawalAvailable:
                    return Utils.FormatAssetValue(AssetField.WithdrawalAvailable, account, assetBalance, null);
                case AccountValueId.GrossPnl:
                    return Utils.FormatAssetValue(AssetField.GrossPnl, account, assetBalance, null);
                case AccountValueId.TodayFees:
                    return Utils.FormatAssetValue(AssetField.TodayFees, account, assetBalance, null);
                case AccountValueId.BeginBalance:
                    return Utils.FormatAssetValue(AssetField.BeginBalance, account, assetBalance, null);
                // A missing TodayVolume or TodayTrades shows a translated Calculating text instead
                // of 0, so the user can tell pending data from a real zero.
                case AccountValueId.TodayVolume:
                    return assetBalance.TodayVolume.HasValue ? Trading.Orders.LotLimits.FormatVolume(null, assetBalance.TodayVolume.Value, false, ProductType.General) : Charting.Localization2.Translate("general.Calculating");
                case AccountValueId.TodayTrades:
                    return assetBalance.TodayTrades.HasValue ? assetBalance.TodayTrades.Value.ToString() : Charting.Localization2.Translate("general.Calculating");
                case AccountValueId.StocksValue:
                    return Utils.FormatAssetValue(AssetField.StocksValue, account, assetBalance, null);
                case AccountValueId.AccountValue:
                    return string.Empty;
                case AccountValueId.CashBalance:
                    return Utils.FormatAssetValue(AssetField.CashBalance, account, assetBalance, null);
                case AccountValueId.BlockedByPamm:
                    return assetBalance.formatTruncatePrice(account.StartPammCapital);
                case AccountValueId.CurrentFundCapital:
                    return assetBalance.formatTruncatePrice(account.CurrPammCapital);
                case AccountValueId.FundCapitalGain:
                    {
                        if (!account.IsInvestor)
                        {
                            return assetBalance.formatTruncatePrice(0d);
                        }

                        return assetBalance.formatTruncatePrice(account.CurrPammCapital - account.StartPammCapital);
                    }

                case AccountValueId.MarginUsedNew:
                    return Utils.FormatAssetValue(AssetField.MarginUsed, account, assetBalance, null);
                case AccountValueId.BalancePlusAllRisks:
                    return Utils.FormatAssetValue(AssetField.BalancePlusAllRisks, account, assetBalance, null);
                case AccountValueId.MarginRequirement:
                    return assetBalance.formatTruncatePrice(assetBalance.MaintanceMargin);
                case AccountValueId.MarginDeficiency:
                    return assetBalance.formatTruncatePrice(assetBalance.MarginDeficiency);
                case AccountValueId.MarginSurplus:
                    return assetBalance.formatTruncatePrice(assetBalance.MarginSurplus);
                case AccountValueId.IntradayRiskManagement:
                    {
                        if (account.IntradayRiskManagement)
                            return Charting.Localization2.Translate("panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled");
                        return Charting.Localization2.Translate("panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled");
                    }

                case AccountValueId.CurrentStatus:
                    return OrderTypes.AccountStatusText.GetTradeStatusText(account);
                case AccountValueId.AllowTradingPrePost:
                    {
                        if (account.AllowTradingOnPrepostMarket)
                        {
                            return Charting.Localization2.Translate("panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled");
                        }

                        return Charting.Localization2.Translate("panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled");
                    }

                case AccountValueId.MaxDailyLossLimit:
                    return Utils.FormatAssetValue(AssetField.MaxDailyLossLimit, account, assetBalance, estimatedCurrency);
                // value is the boxed int from getValue, so any count of 0 or below, including the
                // -1 given for a missing account, shows as an empty cell.
                case AccountValueId.MaxOrdersPerDay:
                    {
                        if ((int)value <= 0)
                            return string.Empty;
                        return value.ToString();
                    }

                // Negative limits show as empty text. Non-negative ones leave the switch with
                // break and are formatted by the int branch below through the number formatter.
                case AccountValueId.MaxPositions:
                    {
                        if (this.account?.MaxPositions < 0)
                        {
                            return "";
                        }

                        break;
                    }

                case AccountValueId.MaxPendingOrders:
                    {
                        if (account?.MaxPendingOrders < 0)
                        {
                            return "";
                        }

                        break;
                    }

                // An account without a usable order capital shows empty text here, while its raw
                // value is 0. A set value is formatted with the balance's price format, not
                // multiplied by CrossRate.
                case AccountValueId.MaxOrderCapital:
                    if (account == null)
                    {
                        return string.Empty;
                    }

                    if (!account.MaxOrderCapital.HasValue || account.MaxOrderCapital.Value == -1)
                    {
                        return string.Empty;
                    }

                    return assetBalance.formatTruncatePrice(account.MaxOrderCapital.Value);
                case AccountValueId.MaximumLot:
                case AccountValueId.MaxPositionQtyPerSymbol:
                    return "";
                case AccountValueId.MarginAvailableReal:
                    return Utils.FormatAssetValue(AssetField.MarginAvailableReal, account, assetBalance, null);
                case AccountValueId.FundsUsed:
                    return assetBalance.formatTruncatePrice(assetBalance.MinMargin + assetBalance.BlockedForOrders);
                // The zero check keeps the division safe. For example, margin 200 plus orders 50
                // over a total of 1000 gives 25, shown as 25 followed by a percent sign. A zero
                // total shows 0 %.
                case AccountValueId.FundsUsedPercent:
                    {
                        if ((account.AccountType == AccountType.MultiAsset ? assetBalance.BalancePlusAllRisks : account.BalancePlusAllRisks) == 0)
                        {
                            return "0 %";
                        }

                        // For trading accounts the denominator comes from the asset balance; the
                        // zero check above tests the same total that is divided by.
                        return Math.Round(((assetBalance.MinMargin + assetBalance.BlockedForOrders) / (account.AccountType == AccountType.MultiAsset ? assetBalance.BalancePlusAllRisks : account.BalancePlusAllRisks) * 100), 2) + " %";
                    }

                case AccountValueId.CreditValue:
                    return Utils.FormatAssetValue(AssetField.CreditValue, account, assetBalance, null);
                case AccountValueId.AllowOvernightTrading:
                    return string.Empty;
                case AccountValueId.EstimateValue:
                    return Utils.FormatAssetValue(AssetField.EstimateValue, account, assetBalance, estimatedCurrency);
                // Turnover is shown only for multi-asset accounts. GetColumnParams also hides the
                // whole column for other account types.
                case AccountValueId.TodayTurnover:
                    {
                        if (account.AccountType != AccountType.MultiAsset)
                        {
                            return "";
                        }

                        return assetBalance.formatTruncatePrice(assetBalance.TodayTurnover);
                    }

                case AccountValueId.AssetType:
                    return Charting.Localization2.Translate($"enum.AssetType.{assetBalance.Asset.Type}");
                case AccountValueId.InterestRate:
                    return Utils.FormatAssetValue(AssetField.InterestRate, account, assetBalance, null);
                case AccountValueId.TodayRebates:
                    return Utils.FormatAssetValue(AssetField.TodayRebates, account, assetBalance, null);
                case AccountValueId.BlockedForStocks:
                    return assetBalance.formatTruncatePrice(account.BlockedForStocksAccountCurrency);
                // Reverses the division by the account's cross price done in getValue, so the
                // formatted text is in account currency. For example, a raw 200 at a price of 2 is
                // shown as 400.
                case AccountValueId.MarginForOthers:
                    return assetBalance.formatTruncatePrice((double)value * account.getCrossPrice());
                case AccountValueId.BlockedForStocksNew:
                    return Utils.FormatAssetValue(AssetField.BlockedForStocksNew, account, assetBalance, null);
                case AccountValueId.Commissions:
                    return account.CommissionPlan == null ? "<no commission>" : account.CommissionPlan.Name;
                case AccountValueId.Swap:
                    return account.SwapPlan == null ? "<no swap>" : account.SwapPlan.Description;
                case AccountValueId.Spreads:
                    return account.SpreadPlan == null ? "<no spread>" : account.SpreadPlan.Name;
                case AccountValueId.Markups:
                    return account.CrossratesPlan == null ? "<no markups>" : account.CrossratesPlan.Name;
                case AccountValueId.MarketDataCharging:
                    return account.ChargingPlan == null ? "<no Market data charging>" : account.ChargingPlan.Source;
                case AccountValueId.InsertOnBalance:
                    return account.interestPlan == null ? "<no interest plan>" : account.interestPlan.getName();
                case AccountValueId.MarginAndRisks:
                    return account.RiskPlan == null ? "<no Margin and Risks>" : account.RiskPlan.Name;
                case AccountValueId.TodaySwaps:
                    return assetBalance.formatTruncatePrice(assetBalance.TodaySwaps);
                case AccountValueId.UnsettledCash:
                    return Utils.FormatAssetValue(AssetField.UnsettledCash, account, assetBalance, null);
                case AccountValueId.MaxPendingOrdersValue:
                    {
                        if (account.MaxPendingOrdersValue < 0)
                        {
                            return "";
                        }

                        break;
                    }

                case AccountValueId.TrailingDrawdownLevel:
                    {
                        if (account.TrailingDrawdownLevel == -1)
                        {
                            return string.Empty;
                        }

                        return assetBalance.formatTruncatePrice(account.TrailingDrawdownLevel);
                    }

                case AccountValueId.TotalMaxPositionsQty:
                    {
                        if (account.TotalMaxPositionsQty == -1)
                        {
                            return string.Empty;
                        }

                        return account.TotalMaxPositionsQty.ToString();
                    }

                case AccountValueId.MaxWeekLostLimit:
                    return Utils.FormatAssetValue(AssetField.MaxWeekLostLimit, account, assetBalance, null);
                case AccountValueId.CurrentDailyLoss:
                    if (account.MaxDailyLossLimit == -1 && double.IsNaN(assetBalance.MaxRelativeDailyLossLimit))
                    {
                        return string.Empty;
                    }

                    return assetBalance.formatTruncatePrice(account.CurrentDailyLoss);
                case AccountValueId.CurrentWeeklyLoss:
                    {
                        if (account.MaxWeeklyLossLimit == -1)
                        {
                            return string.Empty;
                        }

                        return assetBalance.formatTruncatePrice(account.CurrentWeeklyLoss);
                    }

                case AccountValueId.StocksOrdersReq:
                    return Utils.FormatAssetValue(AssetField.StocksOrdersReq, account, assetBalance, null);
                case AccountValueId.OptionValue:
                    return Utils.FormatAssetValue(AssetField.OptionValue, account, assetBalance, null);
                case AccountValueId.StocksLiquidity:
                    return Utils.FormatAssetValue(AssetField.StocksLiquidity, account, assetBalance, null);
                case AccountValueId.UnrealizedLoss:
                    {
                        if (account.MaxUrealizedLossLimit == -1)
                        {
                            return string.Empty;
                        }

                        return Utils.FormatAssetValue(AssetField.UnrealizedLoss, account, assetBalance, null);
                    }

                case AccountValueId.UnrealizedLossLimit:
                    {
                        if (account.MaxUrealizedLossLimit == -1)
                        {
                            return string.Empty;
                        }

                        return assetBalance.formatTruncatePrice(account.MaxUrealizedLossLimit);
                    }

                case AccountValueId.MaxDailyProfit:
                    // A null value, or a negative profit target, shows as empty text. Only targets
                    // of zero or more are formatted.
                    if (value != null && (double)value >= 0d)
                    {
                        return assetBalance.formatTruncatePrice((double)value);
                    }

                    return string.Empty;
                // The string form of the volume limit gives two parts, and ConcatLimitValuesStr
                // joins them into a single cell text.
                case AccountValueId.VolumeLimitForEquities:
                    var stockLimit = InstrumentTypeVolumeLimit.GetLimitValuesStr(account, assetBalance, InstrumentTypeEnum.EQUITIES);
                    return InstrumentTypeVolumeLimit.ConcatLimitValuesStr(stockLimit.Item1, stockLimit.Item2);
                case AccountValueId.VolumeLimitForFutures:
                    var futuresLimit = InstrumentTypeVolumeLimit.GetLimitValuesStr(account, assetBalance, InstrumentTypeEnum.FUTURES);
                    return InstrumentTypeVolumeLimit.ConcatLimitValuesStr(futuresLimit.Item1, futuresLimit.Item2);
                case AccountValueId.VolumeLimitForOptions:
                    var optionLimit = InstrumentTypeVolumeLimit.GetLimitValuesStr(account, assetBalance, InstrumentTypeEnum.OPTIONS);
                    return InstrumentTypeVolumeLimit.ConcatLimitValuesStr(optionLimit.Item1, optionLimit.Item2);
                case AccountValueId.PowerOfAttorney:
                    return Utils.FormatAssetValue(AssetField.PowerOfAttorney, account, assetBalance, null);
                // -1 means no maximum order amount and shows as empty text. Any other value is
                // shown with plain ToString, not through the price format.
                case AccountValueId.MaxOrderAmount:
                    {
                        if (account.MaxOrderAmount != -1)
                        {
                            return account.MaxOrderAmount.ToString();
                        }

                        return string.Empty;
                    }

                case AccountValueId.OptionPremiumReq:
                    return Utils.FormatAssetValue(AssetField.OptionPremiumReq, account, assetBalance, null);
                case AccountValueId.MaxDrawdownLevel:
                    return Utils.FormatAssetValue(AssetField.MaxDrawdownLevel, account, assetBalance, null);
                case AccountValueId.Collateral:
                    return assetBalance.formatTruncatePrice(assetBalance.Collateral);
                case AccountValueId.WaivedMargin:
                    return Utils.FormatAssetValue(AssetField.WaivedMargin, account, assetBalance, null);
                case AccountValueId.SpreadName:
                    return "";
                case AccountValueId.WarnMarginReq:
                    return Utils.FormatAssetValue(AssetField.WarnMarginReq, account, assetBalance, null);
                case AccountValueId.WarnMarginReqPercent:
                    return Utils.FormatAssetValue(AssetField.WarnMarginReqPercent, account, assetBalance, null);
                case AccountValueId.MarginBeforeWarning:
                    return Utils.FormatAssetValue(AssetField.MarginBeforeWarning, account, assetBalance, null);
                case AccountValueId.Active:
                    return "";
                case AccountValueId.Remove:
                    return "";
                case AccountValueId.BuyingPower:
                    return Utils.FormatAssetValue(AssetField.BuyingPower, account, assetBalance, null);
                // This column exists only as a label. The text is empty for accounts that are not
                // pattern day traders and otherwise a translated Enabled or Disabled state of the
                // protection.
                case AccountValueId.DayTraderPatternProtection:
                    {
                        if (!account.DayTraderPattern)
                        {
                            return string.Empty;
                        }

                        if (!account.DayTraderPatternProtection)
                        {
                            return Charting.Localization2.Translate("panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled");
                        }

                        return Charting.Localization2.Translate("panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled");
                    }

                case AccountValueId.LiveLeverage:
                    return Utils.FormatAssetValue(AssetField.LiveLeverage, account, assetBalance, null);
                case AccountValueId.DailyPnl:
                    return Utils.FormatAssetValue(AssetField.DailyPnl, account, assetBalance, null);
                case AccountValueId.GivenLeverage:
                    return Utils.FormatAssetValue(AssetField.GivenLeverage, account, assetBalance, null);
                case AccountValueId.OpenBalance:
                    return Utils.FormatAssetValue(AssetField.OpenBalance, account, assetBalance, null);
                case AccountValueId.MaxRelativeDrawDownLevel:
                    return Utils.FormatAssetValue(AssetField.MaxRelativeDrawDownLevel, account, assetBalance, null);
                case AccountValueId.StopOutValue:
                    return Utils.FormatAssetValue(AssetField.StopOutValue, account, assetBalance, null);
                case AccountValueId.LossLimitPerTrade:
                    return Utils.FormatAssetValue(AssetField.LossLimitPerTrade, account, assetBalance, null);
                case AccountValueId.IncomingFunds:
                    return Utils.FormatAssetValue(AssetField.IncomingFunds, account, assetBalance, null);
                case AccountValueId.VolumeLimitForAll:
                    var otcLimit = InstrumentTypeVolumeLimit.GetLimitValuesStr(account, assetBalance, InstrumentTypeEnum.GENERAL);
                    return InstrumentTypeVolumeLimit.ConcatLimitValuesStr(otcLimit.Item1, otcLimit.Item2);
                case AccountValueId.EodTrailingDrawdownLevel:
                    return Utils.FormatAssetValue(AssetField.EodTrailingDrawdownLevel, account, assetBalance, null);
                case AccountValueId.MaxRelativeDailyLossLimit:
                    return Utils.FormatAssetValue(AssetField.MaxRelativeDailyLossLimit, account, assetBalance, null);
                case AccountValueId.AvailableCash:
                    return Utils.FormatAssetValue(AssetField.AvailableCash, account, assetBalance, null);
                case AccountValueId.TotalPositionsValue:
                    return Utils.FormatAssetValue(AssetField.TotalPositionsValue, account, assetBalance, null);
                case AccountValueId.FreeCommission:
                    return Utils.FormatAssetValue(AssetField.FreeCommission, account, assetBalance, null);
                case AccountValueId.FixedIncomeValue:
                    return Utils.FormatAssetValue(AssetField.FixedIncomeValue, account, assetBalance, null);
                case AccountValueId.BlockedForFixedIncome:
                    return Utils.FormatAssetValue(AssetField.BlockedForFixedIncome, account, assetBalance, null);
                case AccountValueId.FixedIncomeOrdersReq:
                    return Utils.FormatAssetValue(AssetField.FixedIncomeOrdersReq, account, assetBalance, null);
                case AccountValueId.NegativeInterestRate:
                    return Utils.FormatAssetValue(AssetField.NegativeInterestRate, account, assetBalance, null);
                // These counters show the raw number with plain ToString, so they skip the number
                // formatter that the int branch below would use.
                case AccountValueId.CurrentTotalPositionQty:
                case AccountValueId.CurrentOrdersCountPerDay:
                case AccountValueId.CurrentPositions:
                case AccountValueId.CurrentPendingOrders:
                    return value.ToString();
            }

            // Fallback formatting by runtime type. Strings are returned as they are, ints go
            // through the shared number formatter, and doubles use the balance's truncating price
            // format, or plain ToString when the row has no balance. DateTime and any other object
            // use ToString, and null gives an empty string.
            if (value is string)
            {
                return value.ToString();
            }
            if (value is int)
            {
                return Utils.GetNumberFormatter().FormatNumber((int)value);
            }

            if (value is double)
            {
                return this.assetBalance?.formatTruncatePrice((double)value) ?? value.ToString();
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
        /// Looks up a column by its header key and returns its label. A key that is not a column is
        /// tried against the balance's additional-info entries. When both fail, the method returns
        /// the literal text N\A.
        /// </summary>
        public string GetLabelByHeader(string headerKey)
        {
            var index = this.GetColumnIndex(headerKey);
            if (index != -1)
                return this.getColumnLabel(index, out _);

            // Additional-info entries format themselves against this balance, so their text
            // follows the same balance as the rest of the row.
            if (this.assetBalance?.AssetAdditionalInfo != null && this.assetBalance.AssetAdditionalInfo.TryGetValue(headerKey, out var info))
            {
                return info.FormatValue(this.assetBalance);
            }

            return "N\\A";
        }
        /// <summary>
        /// A linear, case-sensitive ordinal scan over the static columns. The first match wins, and
        /// -1 means the key is not a column.
        /// </summary>
        public int GetColumnIndex(string headerKey)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                if (string.CompareOrdinal(columns[i].HeaderKey, headerKey) == 0)
                    return i;
            }

            return -1;
        }
        /// <summary>
        /// Rows print as their account login, or null when there is no account.
        /// </summary>
        public override string ToString()
        {
            return account?.AccountLogin;
        }
        protected virtual string GetHeaderValue(int column)
        {
            return headerValues[column];
        }
        /// <summary>
        /// Header text is the translation of the stored header value. With the array built by the
        /// constructors, only column 0 exists, and its value is empty.
        /// </summary>
        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }
        public bool ShowAllColumns
        {
            get
            {
                return showAllColumns;
            }
            set
            {
                showAllColumns = value;
            }
        }
        /// <summary>
        /// Builds the display settings for column i by starting from the static definition and then
        /// applying visibility rules in a fixed order. Later assignments overwrite earlier ones, so
        /// moving a block changes the result. Several blocks return early, and every rule after
        /// them is then skipped.
        /// </summary>
        public virtual ColumnParams GetColumnParams(int i)
        {
            RuleKey ruleKey = default;
            ColumnParams columnParam = columns[i];
            AccountValueId valueId = (AccountValueId)i;
            // The current-state counters start hidden. The account-dependent block below reassigns
            // Hidden for every column, so this starting value is what callers get only on the
            // early returns before that block.
            columnParam.Hidden = currentStateColumns.Contains(valueId);
            // The menu index comes from the static menuIndexes table by header key. Keys not in it
            // get 10000.
            columnParam.MenuIndex = this.GetMenuIndex(columnParam.HeaderKey);
            ApplicationHost host = global::Charting.UserSession.Current;
            // Without a current session, no permission rule can be checked, so the column keeps
            // its static settings plus the flags set above.
            if (host == null)
            {
                return columnParam;
            }
            // Columns mapped to a rule key in ColumnRuleMap are hidden, and the method returns at
            // once, when RulesSet does not allow that key. Columns with no mapping skip this
            // check.
            if (ColumnRuleMap.TryGetRule(valueId, ref ruleKey) && !RulesSet.IsColumnAllowed(ruleKey))
            {
                columnParam.Hidden = true;
                return columnParam;
            }

            User currentUser = host.DCache.GetUsers().GetCurrentUser();
            // Users without the FUNCTION_USERSADMIN right lose the status, lock, role, client-type
            // and group columns, and the method returns before any later rule can show them again.
            bool isUsersAdmin = host.IsAllowedForUser("FUNCTION_USERSADMIN", currentUser);
            if (!isUsersAdmin)
            {
                if (valueId == AccountValueId.Status || valueId == AccountValueId.LockedBy || valueId == AccountValueId.Role || valueId == AccountValueId.ClientType || valueId == AccountValueId.UserGroup)
                {
                    columnParam.Hidden = true;
                    return columnParam;
                }
            }
            // Outside dealer mode, the pricing and plan columns (commissions, swaps, spreads,
            // markups, data charging, interest plan, margin plan) are always hidden.
            if (!TradeHistory.TerminalModeState.IsDealer)
            {
                if (valueId == AccountValueId.Commissions || valueId == AccountValueId.Swap || valueId == AccountValueId.Spreads || valueId == AccountValueId.Markups || valueId == AccountValueId.MarketDataCharging || valueId == AccountValueId.InsertOnBalance || valueId == AccountValueId.MarginAndRisks)
                {
                    columnParam.Hidden = true;
                    return columnParam;
                }
            }

            // These personal columns are checked again against the admin right. Because non-admins
            // already returned above for them, this branch mostly decides LockedBy and the else
            // branch for everyone else.
            bool isPersonalColumn = valueId == AccountValueId.Status || valueId == AccountValueId.LockedBy || valueId == AccountValueId.Role || valueId == AccountValueId.ClientType;
            if (account != null && account.DataCache != null)
            {
                if (isPersonalColumn && !isUsersAdmin)
                {
                    columnParam.Hidden = true;
                }
                else if (valueId == AccountValueId.LockedBy)
                {
                    // With an account, LockedBy is hidden for users who have the FUNCTION_SLAVE
                    // right and for master accounts. It is hidden again unconditionally further
                    // down.
                    columnParam.Hidden = host.IsAllowedForUser("FUNCTION_SLAVE", currentUser) || account.IsMasterAccount;
                }
                else
                {
                    columnParam.Hidden = false;
                }

                // Turnover is visible only for multi-asset accounts. The no-account branch below
                // always hides it.
                if (valueId == AccountValueId.TodayTurnover)
                {
                    columnParam.Hidden = account.AccountType != AccountType.MultiAsset;
                }
            }
            else
            {
                // Without an account or data cache, the same personal and FUNCTION_SLAVE checks
                // apply, but master status cannot be checked.
                if (isPersonalColumn && !isUsersAdmin)
                {
                    columnParam.Hidden = true;
                }
                else if (valueId == AccountValueId.LockedBy && host.IsAllowedForUser("FUNCTION_SLAVE", currentUser))
                {
                    columnParam.Hidden = true;
                }
                else
                {
                    columnParam.Hidden = false;
                }

                if (valueId == AccountValueId.TodayTurnover)
                {
                    columnParam.Hidden = true;
                }
            }
            // Login is made visible again here even if an earlier rule hid it. The EXT_RISK rule
            // further down can still hide it. The remaining lines in this block hide the
            // stop-trade and margin breakdown columns.
            try
            {
                if (valueId == AccountValueId.Login)
                    columnParam.Hidden = false;
                if (valueId == AccountValueId.StopTradingPercent || valueId == AccountValueId.MarginStopTrade || valueId == AccountValueId.MarginDeficiency || valueId == AccountValueId.MarginSurplus)
                {
                    columnParam.Hidden = true;
                }

                if (valueId == AccountValueId.MinMargin || valueId == AccountValueId.BlockedByOrders || valueId == AccountValueId.MarginRequirement)
                {
                    columnParam.Hidden = true;
                }
            }
            catch
            {
            }

            // From here on, a run of unconditional rules hides columns such as intraday risk,
            // pre/post-market trading, LockedBy, funds used, lot limits, account value, leverage
            // and estimate value, whatever the earlier blocks decided.
            if (valueId == AccountValueId.IntradayRiskManagement)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.AllowTradingPrePost)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.LockedBy)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.MarginStopTrade || valueId == AccountValueId.StopTradingPercent)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.FundsUsed || valueId == AccountValueId.FundsUsedPercent)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.MaximumLot || valueId == AccountValueId.MaxPositionQtyPerSymbol)
            {
                columnParam.Hidden = true;
            }
            // The localizer can also hide a column by its header key, for example when it has no
            // visible text set up.
            if (Localizer.IsHidden(columnParam.HeaderKey))
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.AccountValue)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.MaxDayVolume)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.Leverage)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.MaxPendingOrdersValue)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.EstimateValue)
            {
                columnParam.Hidden = true;
            }
            switch (valueId)
            {
                case AccountValueId.BlockedByPamm:
                case AccountValueId.FundCapitalGain:
                case AccountValueId.CurrentFundCapital:
                    columnParam.Hidden = true;
                    break;
            }
            // For these two margin columns, Hidden is assigned directly: hidden for multi-asset
            // accounts and visible otherwise. This overwrites any value set by the rules above.
            if (valueId == AccountValueId.InitialMarginWithoutWaived || valueId == AccountValueId.WaivedMargin)
            {
                columnParam.Hidden = account != null && account.AccountType == AccountType.MultiAsset;
            }
            // Users with the FUNCTION_EXT_RISK right see only BeginBalance, Owner, UserLogin and
            // AccountMode. Every other column reaching this line is hidden.
            if (valueId != AccountValueId.BeginBalance && valueId != AccountValueId.Owner && valueId != AccountValueId.UserLogin && valueId != AccountValueId.AccountMode && host.IsAllowedForUser("FUNCTION_EXT_RISK", currentUser))
            {
                columnParam.Hidden = true;
            }

            if (valueId == AccountValueId.AllowOvernightTrading)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.SpreadName)
            {
                columnParam.Hidden = true;
            }
            if (valueId == AccountValueId.Active || valueId == AccountValueId.Remove)
            {
                columnParam.Hidden = true;
            }
            // The day-trade columns are hidden only when an account exists and is not a pattern
            // day trader. Rows without an account leave them visible.
            if (valueId == AccountValueId.AvailableDayTrades || valueId == AccountValueId.DayTraderPatternProtection)
            {
                columnParam.Hidden = account != null && !account.DayTraderPattern;
            }
            // The AB-book column depends on the session's current account, not on this row's
            // account. It is shown only in dealer mode, when that account exists and when its
            // default balance gives an AbBook value other than -1.
            if (valueId == AccountValueId.ABBook)
            {
                var acc = global::Charting.UserSession.Current.GetAccountCache().GetCurrentAccount();
                columnParam.Hidden = !TradeHistory.TerminalModeState.IsDealer || acc == null ||
                                     Utils.GetAssetValue(AssetField.AbBook, acc, acc.assetBalanceDefault, null) == -1;
            }
            return columnParam;
        }
        /// <summary>
        /// Always true, so the grid offers its sort menu for this row type, ordered by
        /// GetMenuIndex.
        /// </summary>
        public bool NeedSortMenu
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Unknown header keys get 10000, above every index in menuIndexes (the highest is 850), so
        /// they always come after the listed columns.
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
        /// Formats a column total. Percentage columns get the base text plus a percent sign. Money
        /// columns use totalFormatter's truncating price format when one is set. All other columns,
        /// and money columns without a formatter, use the base formatting.
        /// </summary>
        public override string FormatTotal(double result, int column)
        {
            switch ((AccountValueId)column)
            {
                case AccountValueId.CurMargin:
                case AccountValueId.MaintMargin:
                case AccountValueId.MarginWarnPercent:
                case AccountValueId.StopTradingPercent:
                case AccountValueId.StopOutPercent:
                case AccountValueId.InterestRate:
                    return base.FormatTotal(result, column) + " %";
                case AccountValueId.Balance:
                case AccountValueId.LockedBalance:
                case AccountValueId.ProfitNet:
                case AccountValueId.Profit:
                case AccountValueId.CurBalance:
                case AccountValueId.MinMargin:
                case AccountValueId.BlockedByOrders:
                case AccountValueId.AvailableMargin:
                case AccountValueId.MarginWarning:
                case AccountValueId.MarginStopTrade:
                case AccountValueId.MarginStopOut:
                case AccountValueId.WithdrawalAvailable:
                case AccountValueId.GrossPnl:
                case AccountValueId.TodayFees:
                case AccountValueId.BeginBalance:
                case AccountValueId.StocksValue:
                case AccountValueId.AccountValue:
                case AccountValueId.CashBalance:
                case AccountValueId.BlockedByPamm:
                case AccountValueId.CurrentFundCapital:
                case AccountValueId.FundCapitalGain:
                case AccountValueId.MarginUsedNew:
                case AccountValueId.BalancePlusAllRisks:
                case AccountValueId.MarginRequirement:
                case AccountValueId.MaxDailyLossLimit:
                case AccountValueId.MaxOrderCapital:
                case AccountValueId.MarginAvailableReal:
                case AccountValueId.FundsUsed:
                case AccountValueId.CreditValue:
                case AccountValueId.EstimateValue:
                case AccountValueId.TodayRebates:
                case AccountValueId.BlockedForStocksNew:
                case AccountValueId.UnsettledCash:
                case AccountValueId.TrailingDrawdownLevel:
                case AccountValueId.MaxWeekLostLimit:
                case AccountValueId.CurrentDailyLoss:
                case AccountValueId.CurrentWeeklyLoss:
                case AccountValueId.StocksOrdersReq:
                case AccountValueId.OptionValue:
                case AccountValueId.StocksLiquidity:
                case AccountValueId.UnrealizedLoss:
                case AccountValueId.UnrealizedLossLimit:
                case AccountValueId.OptionPremiumReq:
                case AccountValueId.WaivedMargin:
                    // Without a totalFormatter, break leads to the base call after the switch, so
                    // money totals then look exactly like the default case.
                    if (totalFormatter != null)
                    {
                        return totalFormatter.formatTruncatePrice(result);
                    }

                    break;
                default:
                    return base.FormatTotal(result, column);
            }

            return base.FormatTotal(result, column);
        }
        /// <summary>
        /// Builds a dictionary from header key to display text for one account, limited to one
        /// asset when assetName is given. If no balance matches, the result is empty. Only visible
        /// columns are included, and additional-info entries are appended under their translated
        /// keys.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> BuildAccountDetails(Account account, string assetName = null)
        {
            var result = new System.Collections.Generic.Dictionary<string, string>();

            // With an asset name, balances are filtered by the asset's Name, so a name that
            // matches nothing gives an empty result, not an exception.
            var assetBalances = string.IsNullOrEmpty(assetName) ? account.assetBalances : account.assetBalances.Where(a => a.Value.Asset.Name == assetName);
            if (assetBalances == null || assetBalances.ToList().Count == 0)
                return result;

            // the first asset balance supplies the header columns
            var assetBalance = assetBalances.FirstOrDefault();

            // The temporary row uses the chosen balance's own asset as the estimated currency, so
            // EstimateValue is computed against that same asset.
            AccountRow headers = new AccountRow(account, Charting.AppContext.Instance.GetSettings(),
              assetBalance.Value, assetBalance.Value.Asset);

            for (int i = 0; i < headers.ColumnCount(); i++)
            {
                var columnInfo = headers.GetColumnParams(i);
                var colName = columnInfo.HeaderKey;
                // Hidden columns are skipped, and a header key already present is not added twice.
                // The keys stay untranslated, unlike the additional-info keys added below.
                if (result.ContainsKey(colName) || columnInfo.Hidden)
                    continue;
                result.Add(colName, headers.GetLabelByHeader(columnInfo.HeaderKey));
            }
            foreach (var item in headers.assetBalance.AssetAdditionalInfo)
            {
                // Additional-info keys are translated before being added. Dictionary.Add throws if
                // a translated key equals a key already in the result.
                result.Add(Charting.Localization2.Translate(item.Key), item.Value.Value.ToString());
            }

            return result;
        }
        /// <summary>
        /// Summary columns are the identity columns, such as login, user, owner, contact data and
        /// asset. IsValueHidden never hides them.
        /// </summary>
        internal static bool IsSummaryColumn(AccountValueId column)
        {
            return AccountRow.summaryColumns.Contains(column);
        }
        /// <summary>
        /// A value is hidden only when all three hold: the current user is not privileged, the
        /// FUNCTION_DISPLAY_RESULTS rule is allowed for this account, and the column is neither a
        /// summary column nor Balance. For a privileged user nothing is hidden.
        /// </summary>
        bool IsValueHidden(AccountValueId column)
        {
            return !Utils.IsPrivilegedUser(global::Charting.UserSession.Current.DCache.GetUsers().GetCurrentUser()) && global::Charting.UserSession.Current.DCache.Rules.IsAllowed("FUNCTION_DISPLAY_RESULTS", account) && !(AccountRow.IsSummaryColumn(column) || column == AccountValueId.Balance);
        }
        /// <summary>
        /// Gives the placeholder that stands in for a hidden value, typed to match the column's
        /// comparison type, so sorting compares like with like. DateTime columns use
        /// DateTime.MinValue, and unknown types fall back to an empty string.
        /// </summary>
        object GetEmptyValue(AccountValueId column)
        {
            var columnType = GetDataType((int)column);
            switch (columnType)
            {
                case QuickTableComparingType.String:
                    return string.Empty;
                case QuickTableComparingType.Int:
                    return 0;
                case QuickTableComparingType.Decimal:
                    return 0.0;
                case QuickTableComparingType.Long:
                    return 0;
                case QuickTableComparingType.DateTime:
                    return System.DateTime.MinValue;
                case QuickTableComparingType.Profit:
                    return 0.0;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the shared lookup tables once for all rows. columns and columnTypes are read by
        /// position, so an entry added to AccountValueId needs an entry at the same position in
        /// both arrays, or GetColumnParams reads the wrong definition.
        /// </summary>
        static AccountRow()
        {
            // The identity columns that IsValueHidden always shows, together with Balance.
            summaryColumns = new System.Collections.Generic.HashSet<AccountValueId>
      {
        AccountValueId.Login, AccountValueId.UserId, AccountValueId.UserLogin, AccountValueId.Owner, AccountValueId.Email, AccountValueId.TelephoneNumber, AccountValueId.AccountMode, AccountValueId.Asset, AccountValueId.AssetDescription, AccountValueId.AccountType, AccountValueId.AssetType
      };
            // The comparison type for each column position. GetDataType reads it, and
            // GetEmptyValue uses it to choose the placeholder for hidden values. Positions beyond
            // its end count as Decimal.
            columnTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Int, QuickTableComparingType.Int, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal,
                QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Int, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal,
                QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.String, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.String, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.String, QuickTableComparingType.String,
                QuickTableComparingType.String, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Int, QuickTableComparingType.Int, QuickTableComparingType.Int, QuickTableComparingType.Decimal, QuickTableComparingType.Int, QuickTableComparingType.Int, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal,
                QuickTableComparingType.Decimal, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Decimal, QuickTableComparingType.String, QuickTableComparingType.Decimal, QuickTableComparingType.String, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal,
                QuickTableComparingType.Decimal, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.String,
                QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal,
                QuickTableComparingType.String, QuickTableComparingType.Int, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.String,
                QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal,
                QuickTableComparingType.String, QuickTableComparingType.String, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal, QuickTableComparingType.Decimal
            };
            // Static column definitions in enum order. The first argument becomes HeaderKey, and
            // GetColumnIndex, GetMenuIndex and the Localizer check all look up this key.
            // GetColumnParams starts from entry i and then sets Hidden and MenuIndex.
            columns = new ColumnParams[]
            {
                new ColumnParams("panel.accounts.Status", 60, ColumnAlignment.Text, false, false, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Login", 130, ColumnAlignment.Text, true, true, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Balance", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.LockedBalance", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.ProfitNet", 75, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Profit", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurBalance", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.LockedBy", 60, ColumnAlignment.Text, false, false, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Role", 60, ColumnAlignment.Text, false, false, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.ClientType", 60, ColumnAlignment.Text, false, false, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Orders", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Positions", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MinMargin", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.BlockedByOrders", 75, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurMargin", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaintMargin", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.Leverage", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.marginWarnPercent", 75, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.stopTradingPercent", 75, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.stopOutPercent", 75, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.AvailableMargin", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarginWarning", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MarginStopTrade", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarginStopOut", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.WithdrawalAvailable", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.UserID", 75, ColumnAlignment.Text, false, false, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.UserLogin", 75, ColumnAlignment.Text, false, false, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Owner", 75, ColumnAlignment.Text, false, false, true, false, true, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Email", 75, ColumnAlignment.Text, false, false, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.GrossPNL", 75, ColumnAlignment.Amount, true, false, false, false, true, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.TodayFees", 75, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.BeginBalance", 75, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.TodayVolume", 75, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.TodayTrades", 75, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.StocksValue", 75, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.AccountValue", 75, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CashBalance", 75, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.BlockedByPamm", 75, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.UserGroup", 70, ColumnAlignment.Text, false, false, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurrentFundCapital", 75, ColumnAlignment.Amount, true, false, false, false, true, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.FundCapitalGain", 75, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.TelephoneNumber", 75, ColumnAlignment.Text, false, false, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarginUsedNew", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.BalancePlusAllRisks", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarginRequirement", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarginDeficiency", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarginSurplus", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.IntradayRiskManagement", 60, ColumnAlignment.Text, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurrentStatus", 60, ColumnAlignment.Text, false, false, false, false, true, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.AllowTradingPrePost", 60, ColumnAlignment.Text, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MaxDailyLossLimit", 60, ColumnAlignment.Amount, false, false, false, false, false, -1.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaxDayVolume", 60, ColumnAlignment.Amount, false, false, false, false, false, -1.0, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MaxOrdersPerDay", 60, ColumnAlignment.Amount, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaxPositions", 60, ColumnAlignment.Amount, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaxPendingOrders", 60, ColumnAlignment.Amount, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaxOrderCapital", 60, ColumnAlignment.Amount, false, false, false, false, false, -1.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaximumLot", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MaxPositionQtyPerSymbol", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarginAvailableReal", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.FundsUsed", 60, ColumnAlignment.Amount, true, false, false, false, true, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.FundsUsedPercent", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CreditValue", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.AllowOvernightTrading", 60, ColumnAlignment.Text, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.AccountMode", 60, ColumnAlignment.Text, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Asset", 60, ColumnAlignment.Text, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.AssetDescription", 60, ColumnAlignment.Text, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Estimate value", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.AccountType", 60, ColumnAlignment.Text, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.TodayTurnover", 60, ColumnAlignment.Text, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.AssetType", 60, ColumnAlignment.Text, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.InterestRate", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.TodayRebates", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.BlockedForStocks", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarginForOthers", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.BlockedForStocksNew", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Commissions", 60, ColumnAlignment.Text, true, true, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Swap", 60, ColumnAlignment.Text, true, true, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Spreads", 60, ColumnAlignment.Text, true, true, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.Murkups", 60, ColumnAlignment.Text, true, true, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarketDataCharging", 60, ColumnAlignment.Text, true, true, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.InsertOnBalance", 60, ColumnAlignment.Text, true, true, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MarginAndRisks", 60, ColumnAlignment.Text, true, true, true, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.AccountDescription", 60, ColumnAlignment.Text, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.TodaySwaps", 60, ColumnAlignment.Text, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.UnsettledCash", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MaxPendingOrdersValue", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.TrailingDrawdownLevel", 60, ColumnAlignment.Amount, true, true, false, false, false, -1.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.TotalMaxPositionsQty", 60, ColumnAlignment.Amount, true, true, false, false, false, -1.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaxWeekLostLimit", 60, ColumnAlignment.Amount, true, true, false, false, false, -1.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.CurrentDailyLoss", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurrentWeeklyLoss", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.StocksOrdersReq", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.OptionValue", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.StocksLiquidity", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.UnrealizedLoss", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.UnrealizedLossLimit", 60, ColumnAlignment.Amount, true, true, false, false, false, -1.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaxDailyProfit", 60, ColumnAlignment.Amount, true, true, false, false, false, 0.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.VolumeLimitForEquities", 60, ColumnAlignment.Amount, true, true, false, false, false, 0.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.VolumeLimitForFutures", 60, ColumnAlignment.Amount, true, true, false, false, false, 0.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.VolumeLimitForOptions", 60, ColumnAlignment.Amount, true, true, false, false, false, 0.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.PowerOfAttorney", 60, ColumnAlignment.Text, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaxOrderAmount", 60, ColumnAlignment.Amount, true, true, false, false, false, -1.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.OptionPremiumReq", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MaxDrawdownLevel", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.Collateral", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.WaivedMargin", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.SpreadName", 60, ColumnAlignment.Text, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.WarnMarginReq", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.WarnMarginReq%", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MarginBeforeWarning", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.InitialMarginWithoutWaived", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.Active", 60, ColumnAlignment.Text, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.Remove", 60, ColumnAlignment.Text, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.BuyingPower", 60, ColumnAlignment.Text, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.DayTraderPatternProtection", 60, ColumnAlignment.Text, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.AvailableDayTrades", 60, ColumnAlignment.Amount, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.LiveLeverage", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.DailyPnl", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.GivenLeverage", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.OpenBalance", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.MaxRelativeDrawDownLevel", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.StopOutValue", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.LossLimitPerTrade", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.IncomingFunds", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.VolumeLimitForAll", 60, ColumnAlignment.Amount, true, true, false, false, false, 0.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.ABBook", 60, ColumnAlignment.Text, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.EODTrailingDrawdownLevel", 60, ColumnAlignment.Amount, true, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.MaxRelativeDailyLossLimit", 60, ColumnAlignment.Amount, false, false, false, false, false, 0.0, 30, ColumnAlignment2.Auto, false),
                new ColumnParams("panel.accounts.AvailableCash", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.TotalPositionsValue", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.FreeCommission", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurrentTotalPositionQty", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurrentOrdersCountPerDay", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurrentPositions", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurrentPendingOrders", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.CurrentDailyProfit", 60, ColumnAlignment.Amount, false, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.FixedIncomeValue", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.BlockedForFixedIncome", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.FixedIncomeOrdersReq", 60, ColumnAlignment.Amount, false, true, false, false, false, 0d, 30, ColumnAlignment2.Auto, true),
                new ColumnParams("panel.accounts.NegativeInterestRate", 60, ColumnAlignment.Amount, true, false, false, false, false, 0d, 30, ColumnAlignment2.Auto, false)
            };
            // Current-state counters, hidden at the start of GetColumnParams and formatted with
            // plain ToString in getColumnLabel.
            currentStateColumns = new System.Collections.Generic.HashSet<AccountValueId>
      {
        AccountValueId.CurrentTotalPositionQty, AccountValueId.CurrentOrdersCountPerDay, AccountValueId.CurrentPositions, AccountValueId.CurrentPendingOrders, AccountValueId.CurrentDailyProfit
      };
            // Menu order by header key, mostly in steps of ten. In-between numbers such as 91, 111
            // and 161 place a column between two neighbours without renumbering the rest.
            menuIndexes = new System.Collections.Generic.Dictionary<string, int>()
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
                { "panel.accounts.NegativeInterestRate", 111 },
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
                { "panel.accounts.FreeCommission", 371 },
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
                { "panel.accounts.EODTrailingDrawdownLevel", 820 },
                { "panel.accounts.FixedIncomeValue", 830 },
                { "panel.accounts.BlockedForFixedIncome", 840 },
                { "panel.accounts.FixedIncomeOrdersReq", 850 }
            };

        }

    }
}
