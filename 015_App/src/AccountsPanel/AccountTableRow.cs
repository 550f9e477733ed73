/*
 * Represents one row of an accounts table: one account paired with one of its asset balances. The
 * constructor captures the account (gro), the balance (grp), an estimated-currency asset (grn) and
 * the current user (grl). getValue turns a column index into a raw value for sorting and totals,
 * and converts many money columns with CurrencyRate. getColumnLabel calls getValue and turns the
 * result into display text, and GetColumnText reaches it from a header key. GetColumnParams sets
 * each column's flags from the user's rights and the account type. Every per-column member relies
 * on the same index order as the static tables grr, gru and grv, which the static constructor
 * fills once for all rows.
 */
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Contracts;
using HotKeys;
using Localization;
using System;
using System.Collections.Generic;
using System.Linq;


namespace AccountsPanel;


/// <summary>
/// Class AccountTableRow
/// </summary>
/// <seealso cref="ItemBase" />
/// <seealso cref="IQuickTableItem" />
/// <seealso cref="System.IDisposable" />
/// <seealso cref="IQuickTableModel" />
public partial class AccountTableRow : ItemBase, IQuickTableItem, IDisposable, IQuickTableModel
{
    /// <summary>
    /// Gets a value indicating whether values are shown in the account currency.
    /// </summary>
    private bool UseAccountCurrency
    {
        // Nothing is cached here. The flag is read again through the current user on every call,
        // so a change to that setting shows up on the next getValue, FormatTotal or CurrencyRate
        // call.
        get
        {
            return AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n0ea20e6cdbd1886a19173883().__na0c3268dbcf14f6da3759834;
        }
    }
    /// <summary>
    /// Gets the rate that converts values of the asset into the base currency.
    /// </summary>
    private double CurrencyRate
    {
        get
        {
            // The rate is 1 in two cases: when values stay in the account currency, or when grp is
            // null, as it is after the parameterless constructor. In both cases multiplied values
            // pass through unchanged.
            if (UseAccountCurrency || grp == null)
            {
                return 1.0;
            }
            // Otherwise the account's data cache supplies the Bid cross price from the balance's
            // asset to the asset named on the current user's DCache. Every column that multiplies
            // by CurrencyRate does this lookup again. For example, at a rate of 1.1 a balance of
            // 100 shows as 110.
            return gro.FDataCache.__n8ab96ee93b28a8d6f429de0e.GetCrossPrice(grp.Asset.Name, AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n7052c4515a6a25f9b6b656bc, PriceType.Bid);
        }
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="AccountTableRow"/> class.
    /// </summary>
    /// <param name="account">The account.</param>
    /// <param name="sessionSettings">The session settings.</param>
    /// <param name="assetBalance">The asset balance.</param>
    /// <param name="EstimatedCurrency">The estimated currency.</param>
    public AccountTableRow(Account account, SessionSettings sessionSettings, AssetBalance assetBalance, Asset EstimatedCurrency) : base(sessionSettings)
    {
        // Listeners are kept in this list. addItemListener and removeItemListener keep it free of
        // duplicates, and the capacity of 10 is only a starting size.
        grq = new System.Collections.ArrayList(10);
        // GetHeaderValue reads this array by column index, and here it is set to a single empty
        // entry.
        grs = [""];
        // The current user is taken once, when the row is built. The grl checks in getValue use
        // this snapshot, while UseAccountCurrency, CurrencyRate and GetColumnParams read the
        // current user again on each call.
        grl = AppContext2.AppContext.CurrentUser();
        gro = account;
        // grn is read only by column 66 (estimated value), in both getValue and getColumnLabel.
        grn = EstimatedCurrency;
        // An explicit balance argument takes priority. Without one, the account's default balance
        // is used. If neither the argument nor the account is given, grp stays unset.
        try
        {
            if (assetBalance != null) {
                grp = assetBalance;
            } else if (gro != null) {
                grp = gro.assetBalanceDefault;
            }
        }
        catch (Exception ex)
        {
            // An exception while reading the default balance is logged and then swallowed, so
            // construction goes on with grp possibly unset.
            Utils.__n78510eb8c502b5d74fec6973(ex);
        }
        // The group name is looked up only when the account, its user and its data cache are all
        // present. If the lookup finds no group, grm stays unset, and column 38 then shows an
        // empty string.
        if (gro != null && gro.User != null && gro.DataCache != null)
        {
            IOrderEntryView.ComboItem2 groupById = gro.DataCache.__n8c798912ac16713cda0c983d().__n8df0315e0528a398e0f9bc35(gro.User.GroupId);
            if (groupById != null)
            {
                grm = groupById.__n76b08bc1c70cd67d6566c8c9();
            }
        }
        else
        {
            // This branch runs only when the account, its user or its data cache is missing, and
            // it gives grm an empty name.
            grm = "";
        }
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="AccountTableRow"/> class.
    /// </summary>
    /// <param name="sessionSettings">The session settings.</param>
    public AccountTableRow(SessionSettings sessionSettings = null) : base(sessionSettings)
    {
        // This constructor sets only the listener list, the header array and the user. Members
        // that read gro or grp (getValue, getColumnLabel, ItemId, ToString) need the account
        // constructor first.
        grq = new System.Collections.ArrayList(10);
        grs = [""];
        grl = AppContext2.AppContext.CurrentUser();
    }
    /// <summary>
    /// Gets the account required for calculation of dynamic data.
    /// </summary>
    /// <returns>Account.</returns>
    public override Account? GetCurrentAccount()
    {
        // Hands the row's account to the base class, which uses it to compute dynamic data. After
        // the parameterless constructor this returns null.
        return gro;
    }
    /// <summary>
    /// No instrument is needed to calculate dynamic data.
    /// </summary>
    /// <returns>Instrument.</returns>
    public override Instrument2? GetCurrentInstrument()
    {
        return null;
    }

    /// <summary>
    /// Gets the user.
    /// </summary>
    /// <value>The user.</value>
    public User? AccountUser
    {
        get
        {
            // Unlike most members, this getter does not throw when there is no account; it returns
            // null instead.
            if (gro == null) {
                return null;
            }
            return gro.User;
        }
    }
    /// <summary>
    /// get item id
    /// </summary>
    /// <value>The item identifier.</value>
    public virtual string ItemId
    {
        get
        {
            // Joins the account login and the balance's asset Id with a colon. For example, login
            // "A1" with asset Id 7 gives "A1:7", so one account yields a separate id for each
            // asset balance it is shown with.
            return gro.AccountLogin + ":" + grp.Asset.Id;
        }
    }

    /// <summary>
    /// columns count
    /// </summary>
    /// <returns>int.</returns>
    public virtual int ColumnCount()
    {
        // The count is the length of the shared gru array, so it is the same for every row. It
        // does not include any extra columns stored in extraLabels.
        return gru.Length;
    }
    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// add item listener
    /// </summary>
    /// <param name="listener">The listener.</param>
    public virtual void addItemListener(IItemListener listener)
    {
        // ArrayList.Contains compares with Equals, so adding a listener that is already present is
        // ignored.
        if (!grq.Contains(listener))
        {
            grq.Add(listener);
        }
    }
    /// <summary>
    /// remove item listener
    /// </summary>
    /// <param name="listener">The listener.</param>
    public virtual void removeItemListener(IItemListener listener)
    {
        // Removing a listener that was never added does nothing.
        if (grq.Contains(listener))
        {
            grq.Remove(listener);
        }
    }
    /// <summary>
    /// get client platform from client type number
    /// </summary>
    /// <param name="ClientType">Type of the client.</param>
    /// <returns>System.String.</returns>
    public static string ClientTypeName(int ClientType)
    {
        // Codes with no case here, such as 4 or 7, give an empty string. Column 9 shows this text
        // only for users whose status is non-zero.
        switch (ClientType) {
            case 5:
                return ".Net";
            case 0:
                return "Html";
            case 2:
                return "Web";
            case 8:
                return "Api";
            case 1:
                return "Java";
            case 3:
                return "Pocket";
            case 6:
                return "Mobile";
            default:
                return "";
        }
    }
    /// <summary>
    /// Gets the data type.
    /// </summary>
    /// <param name="columnIndex">Index of the column.</param>
    /// <returns>QuickTableComparingType.</returns>
    public override QuickTableComparingType GetDataType(int columnIndex)
    {
        // Indexes past the end of grr fall back to DOUBLE. grr has fewer entries than gru, so the
        // last gru columns (from 111) are compared as doubles.
        if (columnIndex < grr.Length) {
            return grr[columnIndex];
        }
        return QuickTableComparingType.DOUBLE;
    }
    /// <summary>
    /// get account column value
    /// </summary>
    /// <param name="column">The column.</param>
    /// <returns>System.Object.</returns>
    public virtual object getValue(int column)
    {
        // The column index must match the position of the header key in gru. Columns with no case
        // here, such as 51 or anything above 113, return null, and getColumnLabel turns null into
        // an empty string.
        switch (column)
        {
            case 0:
                // Any non-zero user status counts as online. getColumnLabel column 0 then builds a
                // localization key from the literal "Online" or "Offline".
                if (gro.User.Status != 0)
                {
                    return "Online";
                }
                return "Offline";
            case 1:
                return gro.AccountLogin;
            case 2:
                // Columns that go through RowKey get their number from the Utils helper, computed
                // from the account and the balance. Most of them are then multiplied by
                // CurrencyRate; columns 14, 15, 17, 70, 97–99, 103 and 107–113 are not.
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.Balance, gro, grp, null) * CurrencyRate;
            case 3:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.LockedBalance, gro, grp, null) * CurrencyRate;
            case 4:
                // Column 4 picks ProfitNetBase or ProfitNet by the currency setting instead of
                // multiplying by CurrencyRate. A null value counts as 0.0.
                return !UseAccountCurrency ? (!gro.ProfitNetBase.HasValue ? 0.0 : gro.ProfitNetBase.Value) : (!gro.ProfitNet.HasValue ? 0.0 : gro.ProfitNet.Value);
            case 5:
                if (UseAccountCurrency)
                {
                    // Column 5 also switches fields rather than scaling: Profit when the account
                    // currency is used, ProfitBase otherwise.
                    return gro.Profit;
                }
                return gro.ProfitBase;
            case 6:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.CurrentBalance, gro, grp, null) * CurrencyRate;
            case 7:
                return gro.LockedBy;
            case 8:
                // Column 8 is a constant placeholder.
                return " - ";
            case 9:
                // Offline users (status 0) show no client type.
                if (gro.User.Status == 0)
                {
                    return "";
                }
                return ClientTypeName(gro.User.ClientType);
            case 10:
                // Sub-accounts take their open order and position counts from the balance; all
                // other account types take them from the account.
                if (gro.AccountType == AccountType.SUB_ACCOUNT)
                {
                    return grp.OpenOrdNumber;
                }
                return gro.OpenOrdNumber;
            case 11:
                if (gro.AccountType == AccountType.SUB_ACCOUNT)
                {
                    return grp.OpenPosNumber;
                }
                return gro.OpenPosNumber;
            case 12:
                // For columns 12, 13, 34, 35, 44–46, 59, 60 and 83, the choice between the plain
                // fields and the CrossPrice fields depends on this flag on grl's object, not on
                // UseAccountCurrency. When the flag is true, the plain fields are used.
                if (grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    // For example, a MinMargin of 200 plus a MarginDeficiency of 50 gives 250.
                    return grp.MinMargin + grp.MarginDeficiency;
                }
                return grp.MinMarginCrossPrice + grp.MarginDeficiencyCrossPrice;
            case 13:
                if (grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    return grp.BlockedForOrders;
                }
                return grp.BlockedForOrdersCrossPrice;
            case 14:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.CurrentMargin, gro, grp, null);
            case 15:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.MaintenanceMargin, gro, grp, null);
            case 16:
                // Columns 16 and 18 return the same TradingLevel number. Only getColumnLabel tells
                // them apart: 16 is shown as a ratio and 18 as a percent.
                return gro.TradingLevel;
            case 17:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.MarginWarningPercent, gro, grp, null);
            case 18:
                return gro.TradingLevel;
            case 19:
                return gro.MarginLevel;
            case 20:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.AvailableMargin, gro, grp, null) * CurrencyRate;
            case 21:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.MarginWarning, gro, grp, null) * CurrencyRate;
            case 22:
                // Column 22 is always 0.0 here, and its label is always empty.
                return 0.0;
            case 23:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.MarginStopOut, gro, grp, null) * CurrencyRate;
            case 24:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.WithdrawalAvailable, gro, grp, null) * CurrencyRate;
            case 25:
                return gro.UserID;
            case 26:
                return gro.UserLogin;
            case 27:
                return gro.Owner;
            case 28:
                return gro.Email;
            case 29:
                if (UseAccountCurrency)
                {
                    return grp.TodayGrossPNL;
                }
                return grp.TodayGrossPNLCrossPrice;
            case 30:
                if (UseAccountCurrency)
                {
                    return grp.TodayFees;
                }
                return grp.TodayFeesCrossPrice;
            case 31:
                if (UseAccountCurrency)
                {
                    return grp.TodayRealizedPNL;
                }
                return grp.TodayRealizedPNLCrossPrice;
            case 32:
                // A null TodayVolume or TodayTrades counts as 0 for sorting and totals, while
                // getColumnLabel shows the localized "Calculating" text for it.
                return grp.TodayVolume.HasValue ? grp.TodayVolume.Value : 0.0;
            case 33:
                return grp.TodayTrades.HasValue ? grp.TodayTrades.Value : 0;
            case 34:
                if (grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    return gro.StockValue;
                }
                return gro.StockValueCrossPrice;
            case 35:
                if (grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    // For example, PositionsValue 1000, AvailableMargin 300, CurrPammCapital 50
                    // and BlockedForPAMM 20 add up to 1370. The CrossPrice branch adds the
                    // matching converted fields.
                    return gro.PositionsValue + grp.AvailableMargin + (gro.CurrPammCapital + grp.BlockedForPAMM);
                }
                return gro.PositionsValueCrossPrice + grp.MarginAvailableCrossPrice + (gro.CurrPammCapitalCrossPrice + grp.BlockedForPammCrossPrice);
            case 36:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.CashBalance, gro, grp, null) * CurrencyRate;
            case 37:
                if (UseAccountCurrency)
                {
                    return grp.BlockedForPAMM + gro.StartPammCapital;
                }
                return grp.BlockedForPammCrossPrice + gro.StartPammCapitalCrossPrice;
            case 38:
                // grm is null when the group lookup in the constructor found no group, and the
                // column then shows an empty string.
                if (grm != null)
                {
                    return grm;
                }
                return "";
            case 39:
                if (UseAccountCurrency)
                {
                    return gro.CurrPammCapital;
                }
                return gro.CurrPammCapitalCrossPrice;
            case 40:
                // Accounts that are not investors always show a gain of 0.
                if (!gro.IsInvestor)
                {
                    return 0.0;
                }
                if (UseAccountCurrency)
                {
                    // The gain is current capital minus starting capital. For example, 1200 − 1000
                    // = 200.
                    return gro.CurrPammCapital - gro.StartPammCapital;
                }
                return gro.CurrPammCapitalCrossPrice - gro.StartPammCapitalCrossPrice;
            case 41:
                // A null or empty phone number is replaced by a localized not-available text.
                if (!string.IsNullOrEmpty(gro.TelephoneNumber))
                {
                    return gro.TelephoneNumber;
                }
                return Localizer.__n8d65d341c7c2363f50df522e("panel.accounts.N/A_TelephoneNumber");
            case 42:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.MarginUsed, gro, grp, null) * CurrencyRate;
            case 43:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.BalancePlusAllRisks, gro, grp, null) * CurrencyRate;
            case 44:
                if (grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    return grp.MaintanceMargin;
                }
                return grp.MaintMarginForPositionCrossPrice;
            case 45:
                if (grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    return grp.MarginDeficiency;
                }
                return grp.MarginDeficiencyCrossPrice;
            case 46:
                if (grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    return grp.MarginSurplus;
                }
                return grp.MarginSurplusCrossPrice;
            case 47:
                if (gro.IntradayRiskManagement)
                {
                    return "Enabled";
                }
                return "Disabled";
            case 48:
                return gro.GetCurrentTradingStatusLocalized("en");
            case 49:
                if (gro.AllowTradingOnPrepostMarket)
                {
                    return "Enabled";
                }
                return "Disabled";
            case 50:
                // The limit is scaled as it is. getColumnLabel shows empty text when the limit is
                // −1.
                return gro.MaxDailyLossLimit * CurrencyRate;
            case 52:
                return gro != null ? gro.MaxOrdersPerDay : -1;
            case 53:
                // Negative limits count as 0 for sorting, while the label leaves them blank.
                if (gro.MaxPositions >= 0)
                {
                    return gro.MaxPositions;
                }
                return 0;
            case 54:
                if (gro.MaxPendingOrders >= 0)
                {
                    return gro.MaxPendingOrders;
                }
                return 0;
            case 55:
                // A missing limit or −1 gives 0.0. Otherwise the limit is scaled; for example,
                // 5000 at a rate of 1.2 gives 6000.
                if (!gro.MaxOrderCapital.HasValue || !(gro.MaxOrderCapital != -1.0))
                {
                    return 0.0;
                }
                return gro.MaxOrderCapital.GetValueOrDefault() * CurrencyRate;
            case 56:
            // Columns 56 and 57 are always the double 0.0. The label's check for an int −1 never
            // matches them, so they are formatted as prices.
            case 57:
                return 0.0;
            case 58:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.MarginAvailableReal, gro, grp, null) * CurrencyRate;
            case 59:
                if (grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    return grp.MinMargin + grp.BlockedForOrders;
                }
                return grp.MinMarginCrossPrice + grp.BlockedForOrdersCrossPrice;
            case 60:
                if (!grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    // Percentage of funds used: for example, (150 + 50) / 1000 × 100 = 20. A total
                    // of zero gives 0.0 instead of dividing.
                    return gro.BalancePlusAllRisksCrossPrice != 0.0 ? (grp.MinMarginCrossPrice + grp.BlockedForOrdersCrossPrice) / gro.BalancePlusAllRisksCrossPrice * 100.0 : 0.0;
                }
                return gro.BalancePlusAllRisks != 0.0 ? (grp.MinMargin + grp.BlockedForOrders) / gro.BalancePlusAllRisks * 100.0 : 0.0;
            case 61:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.CreditValue, gro, grp, null) * CurrencyRate;
            case 62:
                return string.Empty;
            case 63:
                // The enum is returned as an int so it sorts as a number. The label turns it into
                // localized text.
                return (int)gro.DemoOrLive;
            case 64:
                return grp.Asset.Name;
            case 65:
                return grp.Asset.Description;
            case 66:
                // Column 66 is the only column that passes grn to the helper, so the estimate is
                // made in that asset.
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.EstimatedValue, gro, grp, grn) * CurrencyRate;
            case 67:
                // The localization key is built from the enum name, for example
                // "enum.AccountType." followed by the AccountType value.
                return Localizer.__n8d65d341c7c2363f50df522e("enum.AccountType." + gro.AccountType.ToString(), DateFormatter.__ncdc5944de0b5e10a735c4cdf);
            case 68:
                return grp.TodayTurnover * CurrencyRate;
            case 69:
                return grp.Asset.Type;
            case 70:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.InterestRate, gro, grp, null);
            case 71:
                if (UseAccountCurrency)
                {
                    return grp.TodayRebates;
                }
                return grp.TodayRebatesCrossPrice;
            case 72:
                // The blocked amount is divided by the account's cross price. For example, 500 / 2
                // = 250.
                return gro.BlockedForStocksAccountCurrency / gro.getCrossPrice();
            case 73:
                // Margin used minus blocked-for-stocks, divided by the cross price. For example,
                // (800 − 500) / 2 = 150. Label 73 multiplies back, so it shows 300.
                return (Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.MarginUsed, gro, grp, null) - gro.BlockedForStocksAccountCurrency) / gro.getCrossPrice();
            case 74:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.BlockedForStocks, gro, grp, null) * CurrencyRate;
            case 75:
                // Plan columns 75–81 return a fixed placeholder text when the plan is null.
                // getColumnLabel repeats the same texts.
                if (gro.CommissionPlan == null)
                {
                    return "<no commission>";
                }
                return gro.CommissionPlan.Name;
            case 76:
                if (gro.SwapPlan == null)
                {
                    return "<no swap>";
                }
                return gro.SwapPlan.__nd6311e24982c6bad1bfc2fc5;
            case 77:
                if (gro.SpreadPlan == null)
                {
                    return "<no spread>";
                }
                return gro.SpreadPlan.Name;
            case 78:
                if (gro.CrossratesPlan == null)
                {
                    return "<no markups>";
                }
                return gro.CrossratesPlan.Name;
            case 79:
                if (gro.ChargingPlan == null)
                {
                    return "<no Market data charging>";
                }
                return gro.ChargingPlan.__nd6311e24982c6bad1bfc2fc5;
            case 80:
                if (gro.interestPlan == null)
                {
                    return "<no interest plan>";
                }
                return gro.interestPlan.__ne6dd7e985056fd04bd2630ed();
            case 81:
                if (gro.RiskPlan == null)
                {
                    return "<no Margin and Risks>";
                }
                return gro.RiskPlan.Name;
            case 82:
                return gro.AccountDescription;
            case 83:
                if (grl.__n9da5bb750a8199ca7dc13853.__n50a0ae786917ca06b7201078)
                {
                    return grp.TodaySwaps;
                }
                return grp.TodaySwapsCrossPrice;
            case 84:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.UnsettledCash, gro, grp, null) * CurrencyRate;
            case 85:
                return gro.MaxPendingOrdersValue;
            case 86:
                // −1 means no level is set, and it shows as 0.0.
                if (gro.TrailingDrawdownLevel == -1.0)
                {
                    return 0.0;
                }
                return gro.TrailingDrawdownLevel * CurrencyRate;
            case 87:
                return gro.TotalMaxPositionsQty;
            case 88:
                if (gro.MaxWeeklyLossLimit == -1.0)
                {
                    return 0.0;
                }
                return gro.MaxWeeklyLossLimit * CurrencyRate;
            case 89:
                // The current daily loss is shown only when a daily limit is set, meaning
                // MaxDailyLossLimit is not −1. Column 90 does the same with the weekly limit.
                if (gro.MaxDailyLossLimit == -1.0)
                {
                    return 0.0;
                }
                return gro.CurrentDailyLoss * CurrencyRate;
            case 90:
                if (gro.MaxWeeklyLossLimit == -1.0)
                {
                    return 0.0;
                }
                return gro.CurrentWeeklyLoss * CurrencyRate;
            case 91:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.StocksOrdersReq, gro, grp, null) * CurrencyRate;
            case 92:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.OptionValue, gro, grp, null) * CurrencyRate;
            case 93:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.StocksLiquidity, gro, grp, null) * CurrencyRate;
            case 94:
                if (gro.MaxUrealizedLossLimit == -1.0)
                {
                    return 0.0;
                }
                // Only a loss counts here: a positive ProfitBase gives 0, and a negative one is
                // flipped in sign. For example, −40 at a rate of 1 gives 40. The column shows a
                // value only when an unrealized-loss limit is set.
                return gro.ProfitBase > 0.0 ? 0.0 : -gro.ProfitBase * CurrencyRate;
            case 95:
                if (gro.MaxUrealizedLossLimit == -1.0)
                {
                    return 0.0;
                }
                return gro.MaxUrealizedLossLimit * CurrencyRate;
            case 96:
                // The value comes from a named rule in the account's data cache. getColumnLabel
                // shows it only when it is a non-negative double.
                return gro.DataCache.__n7022926e06a0f9862871e01d().getRuleDoubleValue("VALUE_DAILY_PROFIT_TARGET", gro);
            case 97:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.VolumeLimitForEquities, gro, grp, null);
            case 98:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.VolumeLimitForFutures, gro, grp, null);
            case 99:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.VolumeLimitForOptions, gro, grp, null);
            case 100:
                // Column 100 calls the text helper that getColumnLabel uses, so its raw value is
                // already text rather than a number.
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.PowerOfAttorney, gro, grp, null);
            case 101:
                return gro.MaxOrderAmount;
            case 102:
                return grp.OptionPremiumReq;
            case 103:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.MaxDrawdownLevel, gro, grp, null);
            case 104:
                return grp.Collateral;
            case 105:
                // A NaN or −1 waived margin counts as 0.0.
                return !double.IsNaN(gro.WaivedMargin) && gro.WaivedMargin != -1.0 ? gro.WaivedMargin : 0.0;
            case 106:
                return "";
            case 107:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.WarnMarginReq, gro, grp, null);
            case 108:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.WarnMarginReqPercent, gro, grp, null);
            case 109:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.MarginBeforeWarning, gro, grp, null);
            case 110:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.InitialMarginWithoutWaived, gro, grp, null);
            case 111:
                return "";
            case 112:
                return "";
            case 113:
                return Utils.__nf3e1c26523ac14bb9dbd62bd(RowKey.BuyingPower, gro, grp, null);
            default:
                return null;
        }
    }
    /// <summary>
    /// get column lable
    /// </summary>
    /// <param name="column">The column.</param>
    /// <param name="value">The value.</param>
    /// <returns>System.String.</returns>
    public virtual string getColumnLabel(int column, out object value)
    {
        // Columns at or past gru.Length that have an extraLabels entry return their stored label
        // and value without calling getValue. Any other index falls through to getValue.
        if (column >= gru.Length && extraLabels.ContainsKey(column))
        {
            value = extraValues[column];
            return extraLabels[column];
        }
        // getValue is called once, and its result is handed back through the out parameter on
        // every later path. Columns 52, 56, 57, 73 and 96 also reuse it for their label.
        value = getValue(column);
        switch (column)
        {
            case 0:
                // The second argument comes from DateFormatter when one is set, otherwise from the
                // current user's settings object. Column 48 passes this same value where getValue
                // passes "en".
                return Localizer.__n8d65d341c7c2363f50df522e("panel.accounts.accountDetails." + value, DateFormatter != null ? DateFormatter.__ncdc5944de0b5e10a735c4cdf : AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__ncdc5944de0b5e10a735c4cdf);
            case 2:
                // These columns are formatted by the text helper with the same RowKey, not from
                // the number getValue returned.
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.Balance, gro, grp, null);
            case 3:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.LockedBalance, gro, grp, null);
            case 4:
                // A null ProfitNet shows the localized "Calculating" text. Labels 4, 5, 12, 13,
                // 29–31 and similar always format the plain fields, while getValue may pick the
                // CrossPrice fields.
                if (!gro.ProfitNet.HasValue)
                {
                    return Localizer.__n8d65d341c7c2363f50df522e("general.Calculating");
                }
                return grp.formatTruncatePrice(gro.ProfitNet.Value);
            case 5:
                return grp.formatTruncatePrice(gro.Profit);
            case 6:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.CurrentBalance, gro, grp, null);
            case 12:
                return grp.formatTruncatePrice(grp.MinMargin + grp.MarginDeficiency);
            case 13:
                return grp.formatTruncatePrice(grp.BlockedForOrders);
            case 14:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.CurrentMargin, gro, grp, null);
            case 15:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.MaintenanceMargin, gro, grp, null);
            case 16:
                // The leverage label is 100 / TradingLevel rounded to one decimal, followed by
                // TradingLevel with two decimals and % in parentheses. For example, a level of 20
                // gives 5 followed by the percent. A level of zero gives 0 instead of dividing.
                return Math.Round(gro.TradingLevel != 0.0 ? 100.0 / gro.TradingLevel : 0.0, 1) + " (" + Utils.__ne1edc4b05b37f56fca86d238(gro.TradingLevel, 2) + "%)";
            case 17:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.MarginWarningPercent, gro, grp, null);
            case 18:
                return Utils.__ne1edc4b05b37f56fca86d238(gro.TradingLevel, 2) + " %";
            case 19:
                return Utils.__ne1edc4b05b37f56fca86d238(gro.MarginLevel, 2) + " %";
            case 20:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.AvailableMargin, gro, grp, null);
            case 21:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.MarginWarning, gro, grp, null);
            case 22:
                return "";
            case 23:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.MarginStopOut, gro, grp, null);
            case 24:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.WithdrawalAvailable, gro, grp, null);
            case 29:
                return grp.formatTruncatePrice(grp.TodayGrossPNL);
            case 30:
                return grp.formatTruncatePrice(grp.TodayFees);
            case 31:
                return grp.formatTruncatePrice(grp.TodayRealizedPNL);
            case 32:
                if (grp.TodayVolume.HasValue)
                {
                    // The volume is formatted by the balance's data cache helper. Without a volume
                    // the column shows "Calculating".
                    return grp.DataCache.__n177c2ccbe72c56f5c7c290ab(null, grp.TodayVolume.Value);
                }
                return Localizer.__n8d65d341c7c2363f50df522e("general.Calculating");
            case 33:
                if (!grp.TodayTrades.HasValue)
                {
                    return Localizer.__n8d65d341c7c2363f50df522e("general.Calculating");
                }
                return grp.TodayTrades.Value.ToString();
            case 34:
                return grp.formatTruncatePrice(gro.StockValue);
            case 35:
                return grp.formatTruncatePrice(gro.PositionsValue + grp.AvailableMargin + gro.CurrPammCapital + grp.BlockedForPAMM);
            case 36:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.CashBalance, gro, grp, null);
            case 37:
                return grp.formatTruncatePrice(grp.BlockedForPAMM + gro.StartPammCapital);
            case 39:
                return grp.formatTruncatePrice(gro.CurrPammCapital);
            case 40:
                if (!gro.IsInvestor)
                {
                    return grp.formatTruncatePrice(0.0);
                }
                return grp.formatTruncatePrice(gro.CurrPammCapital - gro.StartPammCapital);
            case 42:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.MarginUsed, gro, grp, null);
            case 43:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.BalancePlusAllRisks, gro, grp, null);
            case 44:
                return grp.formatTruncatePrice(grp.MaintanceMargin);
            case 45:
                return grp.formatTruncatePrice(grp.MarginDeficiency);
            case 46:
                return grp.formatTruncatePrice(grp.MarginSurplus);
            case 47:
                if (gro.IntradayRiskManagement)
                {
                    return Localizer.__n8d65d341c7c2363f50df522e("panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled", DateFormatter != null ? DateFormatter.__ncdc5944de0b5e10a735c4cdf : AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__ncdc5944de0b5e10a735c4cdf);
                }
                return Localizer.__n8d65d341c7c2363f50df522e("panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled", DateFormatter != null ? DateFormatter.__ncdc5944de0b5e10a735c4cdf : AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__ncdc5944de0b5e10a735c4cdf);
            case 48:
                return gro.GetCurrentTradingStatusLocalized(DateFormatter != null ? DateFormatter.__ncdc5944de0b5e10a735c4cdf : AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__ncdc5944de0b5e10a735c4cdf);
            case 49:
                if (gro.AllowTradingOnPrepostMarket)
                {
                    return Localizer.__n8d65d341c7c2363f50df522e("panel.accounts.accountDetails.RiskManagement.Trading.State.Enabled", DateFormatter != null ? DateFormatter.__ncdc5944de0b5e10a735c4cdf : AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__ncdc5944de0b5e10a735c4cdf);
                }
                return Localizer.__n8d65d341c7c2363f50df522e("panel.accounts.accountDetails.RiskManagement.Trading.State.Disabled", DateFormatter != null ? DateFormatter.__ncdc5944de0b5e10a735c4cdf : AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__ncdc5944de0b5e10a735c4cdf);
            case 50:
                if (gro.MaxDailyLossLimit == -1.0)
                {
                    return string.Empty;
                }
                return grp.formatTruncatePrice(gro.MaxDailyLossLimit);
            case 52:
                // Zero or a negative count gives empty text. Any other count is shown with plain
                // ToString.
                if ((int)value <= 0)
                {
                    return string.Empty;
                }
                return value.ToString();
            case 53:
                // Non-negative limits break out of the switch to the generic int formatting at the
                // end. Negative limits show as empty text.
                if (gro.MaxPositions < 0)
                {
                    return "";
                }
                break;
            case 54:
                if (gro.MaxPendingOrders < 0)
                {
                    return "";
                }
                break;
            case 55:
                if (!gro.MaxOrderCapital.HasValue || !(gro.MaxOrderCapital.Value != -1.0))
                {
                    return string.Empty;
                }
                return grp.formatTruncatePrice(gro.MaxOrderCapital.Value);
            case 56:
            case 57:
                // Only an int −1 is blanked here. Anything else falls through to formatting by
                // runtime type.
                if (value is int && (int)value == -1)
                {
                    return "";
                }
                break;
            case 58:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.MarginAvailableReal, gro, grp, null);
            case 59:
                return grp.formatTruncatePrice(grp.MinMargin + grp.BlockedForOrders);
            case 60:
                // A zero total shows "0 %" before any division is tried. For example, (150 + 50) /
                // 1000 gives "20 %".
                if (((gro.AccountType == AccountType.SUB_ACCOUNT) ? grp.BalancePlusAllRisks : gro.BalancePlusAllRisks) == 0.0)
                {
                    return "0 %";
                }
                // Sub-accounts divide by the balance's total, other accounts by the account's
                // total. The zero check above looks at the same total that is divided by.
                return Math.Round((grp.MinMargin + grp.BlockedForOrders) / ((gro.AccountType == AccountType.SUB_ACCOUNT) ? grp.BalancePlusAllRisks : gro.BalancePlusAllRisks) * 100.0, 2) + " %";
            case 61:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.CreditValue, gro, grp, null);
            case 62:
                return string.Empty;
            case 63:
                // Any seal other than DEMO or LIVE is labelled with the contest text. DEMO and
                // LIVE each get a key built from their own name.
                if (gro.DemoOrLive != AccountSeal.DEMO && gro.DemoOrLive != AccountSeal.LIVE)
                {
                    return Localizer.__n8d65d341c7c2363f50df522e("panel.accounts.accountDetails.DemoOrLive.Contest", DateFormatter != null ? DateFormatter.__ncdc5944de0b5e10a735c4cdf : AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__ncdc5944de0b5e10a735c4cdf);
                }
                return Localizer.__n8d65d341c7c2363f50df522e("panel.accounts.accountDetails.DemoOrLive." + gro.DemoOrLive, DateFormatter != null ? DateFormatter.__ncdc5944de0b5e10a735c4cdf : AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02().__ncdc5944de0b5e10a735c4cdf);
            case 66:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.EstimatedValue, gro, grp, grn);
            case 68:
                // The turnover text is filled only for sub-accounts. GetColumnParams flags column
                // 68 for other account types.
                if (gro.AccountType != AccountType.SUB_ACCOUNT)
                {
                    return "";
                }
                return grp.formatTruncatePrice(grp.TodayTurnover);
            case 69:
                return Localizer.__n8d65d341c7c2363f50df522e("enum.AssetType." + grp.Asset.Type, DateFormatter.__ncdc5944de0b5e10a735c4cdf);
            case 70:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.InterestRate, gro, grp, null);
            case 71:
                return grp.formatTruncatePrice(grp.TodayRebates);
            case 72:
                return grp.formatTruncatePrice(gro.BlockedForStocksAccountCurrency);
            case 73:
                // The value from getValue column 73 is multiplied back by the cross price, so the
                // label shows the amount before the division.
                return grp.formatTruncatePrice((double)value * gro.getCrossPrice());
            case 74:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.BlockedForStocks, gro, grp, null);
            case 75:
                if (gro.CommissionPlan == null)
                {
                    return "<no commission>";
                }
                return gro.CommissionPlan.Name;
            case 76:
                if (gro.SwapPlan == null)
                {
                    return "<no swap>";
                }
                return gro.SwapPlan.__nd6311e24982c6bad1bfc2fc5;
            case 77:
                if (gro.SpreadPlan == null)
                {
                    return "<no spread>";
                }
                return gro.SpreadPlan.Name;
            case 78:
                if (gro.CrossratesPlan == null)
                {
                    return "<no markups>";
                }
                return gro.CrossratesPlan.Name;
            case 79:
                if (gro.ChargingPlan == null)
                {
                    return "<no Market data charging>";
                }
                return gro.ChargingPlan.__nd6311e24982c6bad1bfc2fc5;
            case 80:
                if (gro.interestPlan == null)
                {
                    return "<no interest plan>";
                }
                return gro.interestPlan.__ne6dd7e985056fd04bd2630ed();
            case 81:
                if (gro.RiskPlan == null)
                {
                    return "<no Margin and Risks>";
                }
                return gro.RiskPlan.Name;
            case 83:
                return grp.formatTruncatePrice(grp.TodaySwaps);
            case 84:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.UnsettledCash, gro, grp, null);
            case 85:
                // A negative value is blanked. Otherwise the value falls through to formatting by
                // runtime type.
                if (gro.MaxPendingOrdersValue < 0.0)
                {
                    return "";
                }
                break;
            case 86:
                if (gro.TrailingDrawdownLevel == -1.0)
                {
                    return string.Empty;
                }
                return grp.formatTruncatePrice(gro.TrailingDrawdownLevel);
            case 87:
                // −1 gives empty text. Any other quantity is shown with ToString, not with price
                // formatting.
                if (gro.TotalMaxPositionsQty == -1.0)
                {
                    return string.Empty;
                }
                return gro.TotalMaxPositionsQty.ToString();
            case 88:
                if (gro.MaxWeeklyLossLimit == -1.0)
                {
                    return string.Empty;
                }
                return grp.formatTruncatePrice(gro.MaxWeeklyLossLimit);
            case 89:
                if (gro.MaxDailyLossLimit == -1.0)
                {
                    return string.Empty;
                }
                return grp.formatTruncatePrice(gro.CurrentDailyLoss);
            case 90:
                if (gro.MaxWeeklyLossLimit == -1.0)
                {
                    return string.Empty;
                }
                return grp.formatTruncatePrice(gro.CurrentWeeklyLoss);
            case 91:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.StocksOrdersReq, gro, grp, null);
            case 92:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.OptionValue, gro, grp, null);
            case 93:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.StocksLiquidity, gro, grp, null);
            case 94:
                if (gro.MaxUrealizedLossLimit != -1.0)
                {
                    // Uses the same loss expression as getValue, but without the CurrencyRate
                    // factor.
                    return grp.formatTruncatePrice(gro.ProfitBase > 0.0 ? 0.0 : -gro.ProfitBase);
                }
                return string.Empty;
            case 95:
                if (gro.MaxUrealizedLossLimit == -1.0)
                {
                    return string.Empty;
                }
                return grp.formatTruncatePrice(gro.MaxUrealizedLossLimit);
            case 96:
                // The value is cast to double, so a null rule value or a negative value gives
                // empty text.
                if (value != null && (double)value >= 0.0)
                {
                    return grp.formatTruncatePrice((double)value);
                }
                return string.Empty;
            case 97:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.VolumeLimitForEquities, gro, grp, null);
            case 98:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.VolumeLimitForFutures, gro, grp, null);
            case 99:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.VolumeLimitForOptions, gro, grp, null);
            case 100:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.PowerOfAttorney, gro, grp, null);
            case 101:
                if (gro.MaxOrderAmount != -1)
                {
                    return gro.MaxOrderAmount.ToString();
                }
                return string.Empty;
            case 102:
                return grp.formatTruncatePrice(grp.OptionPremiumReq);
            case 103:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.MaxDrawdownLevel, gro, grp, null);
            case 104:
                return grp.formatTruncatePrice(grp.Collateral);
            case 105:
                if (double.IsNaN(gro.WaivedMargin) || gro.WaivedMargin == -1.0)
                {
                    return "N/A";
                }
                // Formatted with the account's default balance rather than grp, so the number of
                // digits follows that balance.
                return gro.assetBalanceDefault.formatTruncatePrice(gro.WaivedMargin);
            case 106:
                return "";
            case 107:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.WarnMarginReq, gro, grp, null);
            case 108:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.WarnMarginReqPercent, gro, grp, null);
            case 109:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.MarginBeforeWarning, gro, grp, null);
            case 111:
                return "";
            case 112:
                return "";
            case 113:
                return Utils.__n3a5dee89f7efa910a14b4dbf(RowKey.BuyingPower, gro, grp, null);
        }
        // Cases that break, or have no case, are formatted by runtime type: strings as they are,
        // ints through the Utils number formatter after widening to long, doubles through grp's
        // price format, DateTime with its default ToString, other objects with ToString, and null
        // as an empty string.
        if (value is string)
        {
            return value.ToString();
        }
        if (value is int)
        {
            return Utils.__n97ca22cbb0be73f0db639440().__nd176640b16ec0ade5cc86a5b((long)(int)value);
        }
        if (value is double)
        {
            return grp.formatTruncatePrice((double)value);
        }
        if (value is DateTime dateTime)
        {
            return dateTime.ToString();
        }
        if (value != null)
        {
            return value.ToString();
        }
        return "";
    }
    /// <summary>
    /// get row value for header
    /// </summary>
    /// <param name="headerKey">The header key.</param>
    /// <returns>System.String.</returns>
    public string GetColumnText(string headerKey)
    {
        // Lookup order is: a column key from gru first, then the account's additional info, then
        // the balance's additional info. A key found nowhere gives the literal text N\A.
        int columnIndexByHeaderKey = FindColumnIndex(headerKey);
        if (columnIndexByHeaderKey != -1)
        {
            return getColumnLabel(columnIndexByHeaderKey, out _);
        }
        if (gro?.AccountAdditionalInfo != null && gro.AccountAdditionalInfo.TryGetValue(headerKey, out var value))
        {
            // Additional-info entries are formatted against the row's balance.
            return value.__n909461779cecfc1230c4f2ab(grp);
        }
        if (grp?.AssetAdditionalInfo != null && grp.AssetAdditionalInfo.TryGetValue(headerKey, out var value2))
        {
            return value2.__n909461779cecfc1230c4f2ab(grp);
        }
        return "N\\A";
    }

    /// <summary>
    /// get index of column by header key
    /// </summary>
    /// <param name="headerKey">The header key.</param>
    /// <returns>System.Int32.</returns>
    public int FindColumnIndex(string headerKey)
    {
        // Linear, case-sensitive ordinal search over the gru keys. The first match wins, and −1
        // means the key is not a column.
        for (int i = 0; i < gru.Length; i++)
        {
            if (string.CompareOrdinal(gru[i].ira, headerKey) == 0)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
        // Shows the account login, so it needs the account constructor.
        return gro.AccountLogin;
    }
    /// <summary>
    /// get header value for column
    /// </summary>
    /// <param name="column">The column.</param>
    /// <returns>System.String.</returns>
    protected virtual string GetHeaderValue(int column)
    {
        return grs[column];
    }
    /// <summary>
    /// get header label
    /// </summary>
    /// <param name="column">The column.</param>
    /// <returns>System.String.</returns>
    protected virtual string GetHeaderColumnLabel(int column)
    {
        // The header text is the localized form of the value GetHeaderValue returns for that
        // column.
        return Localizer.__n8d65d341c7c2363f50df522e(GetHeaderValue(column));
    }
    /// <summary>
    /// Gets or sets a value indicating whether the row is filtered.
    /// </summary>
    public bool IsFiltered
    {
        get
        {
            return grt;
        }
        set
        {
            grt = value;
        }
    }
    /// <summary>
    /// get current property of the column
    /// </summary>
    /// <param name="i">The i.</param>
    /// <returns>ColumnParams.</returns>
    public virtual ColumnParams GetColumnParams(int i)
    {
        // Takes the column's entry from the shared gru array, sets its menu order and decides its
        // iri flag. The rules below run in order and later ones override earlier ones.
        // BuildAccountDetails skips every column that ends with iri set.
        ColumnParams bVar = gru[i];
        // Keys missing from grv get 10000, which places them after every listed entry.
        bVar.irm = GetMenuIndex(bVar.ira);
        // Without this object on the current user, the entry is returned with whatever iri it
        // already holds.
        if (AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853 == null)
        {
            return bVar;
        }
        User user = null;
        // Permission checks use the user from DateFormatter when it has one, otherwise the user
        // from the current DCache.
        if (DateFormatter == null || DateFormatter.__nc8ee54cd68e7e25dea6232a1 == null)
        {
            user = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__nc8ee54cd68e7e25dea6232a1;
        }
        else
        {
            user = DateFormatter.__nc8ee54cd68e7e25dea6232a1;
        }
        // Without FUNCTION_USERSADMIN, columns 0, 7, 8, 9 and 38 are flagged and returned at once,
        // skipping every rule below.
        if (!AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nfad4f8bcff13180e0375ff4f("FUNCTION_USERSADMIN", user))
        {
            switch (i)
            {
                case 0:
                case 7:
                case 8:
                case 9:
                case 38:
                    bVar.iri = true;
                    return bVar;
            }
        }
        // When this branding check fails, the plan columns 75–81 are flagged and returned at once.
        if (!BrandingSettings.__n2ae09ab3596a3c2e706aa2a1() && (i == 75 || i == 76 || i == 77 || i == 78 || i == 79 || i == 80 || i == 81))
        {
            bVar.iri = true;
            return bVar;
        }
        // With an account and data cache, every column except 7 is reset to false here, clearing
        // any earlier flag. Column 7 follows FUNCTION_SLAVE or the master-account setting, and
        // column 68 is flagged unless the account is a sub-account.
        if (gro != null && gro.DataCache != null)
        {
            switch (i)
            {
                case 7:
                    if (AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nfad4f8bcff13180e0375ff4f("FUNCTION_SLAVE", user) || gro.IsMasterAccount)
                    {
                        bVar.iri = true;
                    }
                    else
                    {
                        bVar.iri = false;
                    }
                    break;
                default:
                    bVar.iri = false;
                    break;
            }
            if (i == 68)
            {
                bVar.iri = gro.AccountType != AccountType.SUB_ACCOUNT;
            }
        }
        else
        {
            // Without an account, column 68 is flagged unless at least one account in the current
            // user's list is a sub-account. The loop stops at the first sub-account it finds.
            switch (i)
            {
                case 7:
                    if (AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nfad4f8bcff13180e0375ff4f("FUNCTION_SLAVE", user))
                    {
                        bVar.iri = true;
                    }
                    else
                    {
                        bVar.iri = false;
                    }
                    break;
                default:
                    bVar.iri = false;
                    break;
            }
            if (i == 68)
            {
                bool flag = false;
                foreach (Account item in AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n3d81d068e3257c14fb59f8d2().__n4bbb290d82abaeef3edd5410())
                {
                    if (item.AccountType == AccountType.SUB_ACCOUNT)
                    {
                        flag = true;
                        break;
                    }
                }
                bVar.iri = !flag;
            }
        }
        try
        {
            // Column 1 is always cleared. Columns 12, 13, 18, 22, 44, 45 and 46 are flagged, and
            // any exception in this block is ignored.
            if (i == 1)
            {
                bVar.iri = false;
            }
            switch (i)
            {
                case 18:
                case 22:
                case 45:
                case 46:
                case 12:
                case 13:
                case 44:
                    bVar.iri = true;
                    break;
            }
        }
        catch
        {
        }
        // Whatever the earlier rules gave, these unconditional checks leave columns 47, 49, 7, 18,
        // 22, 59, 60, 56 and 57 flagged.
        if (i == 47)
        {
            bVar.iri = true;
        }
        if (i == 49)
        {
            bVar.iri = true;
        }
        if (i == 7)
        {
            bVar.iri = true;
        }
        if (i == 22 || i == 18)
        {
            bVar.iri = true;
        }
        if (i == 59 || i == 60)
        {
            bVar.iri = true;
        }
        if (i == 56 || i == 57)
        {
            bVar.iri = true;
        }
        // Any column whose key passes this Localizer check is flagged as well.
        if (Localizer.__nfd425c7f5da1fc3f95feb648(bVar.ira))
        {
            bVar.iri = true;
        }
        // Columns 6, 10, 11 and 66 also get their iqx flag set, which is separate from iri.
        if (i == 66 || i == 10 || i == 11 || i == 6)
        {
            bVar.iqx = true;
        }
        // Columns 35, 51, 16, 85, 66, 37, 39 and 40 are flagged unconditionally.
        if (i == 35)
        {
            bVar.iri = true;
        }
        if (i == 51)
        {
            bVar.iri = true;
        }
        if (i == 16)
        {
            bVar.iri = true;
        }
        if (i == 85)
        {
            bVar.iri = true;
        }
        if (i == 66)
        {
            bVar.iri = true;
        }
        if (i == 85)
        {
            bVar.iri = true;
        }
        if (i == 37 || i == 40 || i == 39)
        {
            bVar.iri = true;
        }
        // Columns 105 and 110 are flagged only for sub-accounts. The FUNCTION_EXT_RISK rule
        // below can still flag them.
        if (i == 110 || i == 105)
        {
            // This assignment replaces the earlier flag in both directions, so it can also clear a
            // flag set by the Localizer check.
            bVar.iri = gro != null && gro.AccountType == AccountType.SUB_ACCOUNT;
        }
        // With FUNCTION_EXT_RISK, every column except 26, 27, 31 and 63 is flagged.
        if (i != 31 && i != 27 && i != 26 && i != 63 && AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__nfad4f8bcff13180e0375ff4f("FUNCTION_EXT_RISK", user))
        {
            bVar.iri = true;
        }
        // Columns 62, 106, 111 and 112 are always flagged, as the very last rule.
        if (i == 62)
        {
            bVar.iri = true;
        }
        if (i == 106)
        {
            bVar.iri = true;
        }
        if (i == 111 || i == 112)
        {
            bVar.iri = true;
        }
        return bVar;
    }
    /// <summary>
    /// to sort colums or not
    /// </summary>
    /// <value><c>true</c> if [need sort menu]; otherwise, <c>false</c>.</value>
    public bool NeedSortMenu
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// get column index of correct order
    /// </summary>
    /// <param name="headerKey">The header key.</param>
    /// <returns>System.Int32.</returns>
    public virtual int GetMenuIndex(string headerKey)
    {
        // The highest menu value listed is 810, so the fallback of 10000 always sorts after the
        // listed keys.
        if (grv.ContainsKey(headerKey))
        {
            return grv[headerKey];
        }
        return 10000;
    }
    /// <summary>
    /// format total row value for column
    /// </summary>
    /// <param name="result">The result.</param>
    /// <param name="column">The column.</param>
    /// <returns>System.String.</returns>
    public override string FormatTotal(double result, int column)
    {
        // Percentage columns use the base formatting with " %" added.
        if (column == 14 || column == 15 || column == 17 || column == 18 || column == 19 || column == 70)
        {
            return base.FormatTotal(result, column) + " %";
        }
        if (column == 2 || column == 3 || column == 4 || column == 5 || column == 6 || column == 12 || column == 13 || column == 20 || column == 21 || column == 22 || column == 23 || column == 24 || column == 29 || column == 30 || column == 31 || column == 34 || column == 35 || column == 36 || column == 37 || column == 39 || column == 40 || column == 42 || column == 43 || column == 44 || column == 50 || column == 55 || column == 58 || column == 59 || column == 61 || column == 66 || column == 71 || column == 74 || column == 84 || column == 86 || column == 88 || column == 89 || column == 90 || column == 91 || column == 92 || column == 93 || column == 94 || column == 95)
        {
            // The asset for money totals is the DCache asset name when values are not shown in the
            // account currency or the user's list is empty. Otherwise it is the first entry in
            // that list.
            string assetName = ((!UseAccountCurrency || AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n0ea20e6cdbd1886a19173883().__n321a5f70c6664962842ad345.Count < 1) ? AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n7052c4515a6a25f9b6b656bc : AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.__n0ea20e6cdbd1886a19173883().__n321a5f70c6664962842ad345[0]);
            Asset asset = AppContext2.AppContext.CurrentUser().__n9da5bb750a8199ca7dc13853.DCache.__n4fcb0a7929ec81e8afe2fbd6(assetName);
            if (asset != null)
            {
                // When the asset is known, its own rules format the total. When it is not, the
                // asset name is added to the base text, for example base text plus " USD".
                return asset.formatTruncatePrice(result);
            }
            return base.FormatTotal(result, column) + " " + assetName;
        }
        // Any other column uses the base class formatting unchanged.
        return base.FormatTotal(result, column);
    }

    /// <summary>
    /// Builds the labels and texts of the visible columns of the account.
    /// </summary>
    /// <param name="account">The account.</param>
    /// <param name="assetName">Name of the asset.</param>
    /// <returns>Dictionary&lt;System.String, System.String&gt;.</returns>
    public static Dictionary<string, string> BuildAccountDetails(Account account, string assetName = null)
    {
        var dictionary = new Dictionary<string, string>();
        // With an asset name, only balances whose asset has exactly that name are kept. Without
        // one, all of the account's balances are used.
        IEnumerable<KeyValuePair<string, AssetBalance>> enumerable = !string.IsNullOrEmpty(assetName)
            ? account.assetBalances.Where((KeyValuePair<string, AssetBalance> a) => a.Value.Asset.Name == assetName)
            : account.assetBalances;
        if (enumerable == null || enumerable.ToList().Count() == 0)
        {            
            // When no balance matches, an empty dictionary is returned and no row is built.
            return dictionary;
        }
        // Only the first matching balance is used. Its own asset is also passed as the estimated
        // currency, so column 66 is estimated in that same asset.
        var keyValuePair = enumerable.FirstOrDefault();
        AccountTableRow accountItem = new AccountTableRow(account, AppContext2.AppContext.CurrentUser().__ne4c9b87fb64783130bfcac02(), keyValuePair.Value, keyValuePair.Value.Asset);
        // Each column's flags are computed in turn, and only unflagged columns are added, keyed by
        // the column's aonq value. Dictionary.Add throws if two columns share the same key.
        for (int i = 0; i < accountItem.ColumnCount(); i++)
        {
            ColumnParams columnParams = accountItem.GetColumnParams(i);
            if (!columnParams.iri)
            {
                dictionary.Add(columnParams.aonq, accountItem.GetColumnText(columnParams.ira));
            }
        }
        // Then the balance's additional-info entries are added under localized keys. Each entry
        // must be an AdditionalInfoItem for the cast to succeed, and no key may repeat an earlier
        // one, or Add throws.
        foreach (KeyValuePair<string, IAdditionalInfo> item in accountItem.grp.AssetAdditionalInfo)
        {
            dictionary.Add(Localizer.__n8d65d341c7c2363f50df522e(item.Key), ((AdditionalInfoItem)item.Value).Value.ToString());
        }
        return dictionary;
    }

    /// <summary>
    /// Initializes the column types, the column parameters and the menu order.
    /// </summary>
    static AccountTableRow()
    {
        // grr sets how each column is compared, by position, and must follow the same column order
        // as gru. For example, column 1 (Login) is STRING and column 10 (Orders) is INT.
        grr = new QuickTableComparingType[]
        {
            QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING,
            QuickTableComparingType.INT, QuickTableComparingType.INT, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.INT, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.INT, QuickTableComparingType.INT, QuickTableComparingType.INT,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.INT, QuickTableComparingType.INT, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.INT, QuickTableComparingType.STRING,
            QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.INT,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.STRING,
            QuickTableComparingType.STRING, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.STRING, QuickTableComparingType.INT, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE,
            QuickTableComparingType.DOUBLE
        };
        // The position of each entry is the column index that getValue, getColumnLabel,
        // GetColumnParams and FormatTotal switch on. Inserting or removing an entry shifts every
        // later column, and all of those switches must be shifted to match.
        gru = new ColumnParams[]
        {
            new ColumnParams("panel.accounts.Status", 60, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Login", 130, ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Balance", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.LockedBalance", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.ProfitNet", 75, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Profit", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.CurBalance", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.LockedBy", 60, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Role", 60, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.ClientType", 60, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Orders", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Positions", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MinMargin", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.BlockedByOrders", 75, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.CurMargin", 60, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MaintMargin", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.Leverage", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.marginWarnPercent", 75, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.stopTradingPercent", 75, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.stopOutPercent", 75, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.AvailableMargin", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarginWarning", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MarginStopTrade", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarginStopOut", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.WithdrawalAvailable", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.UserID", 75, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.UserLogin", 75, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Owner", 75, ColumnAlignment.Left, false, false, true, false, true, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Email", 75, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.GrossPNL", 75, ColumnAlignment.Right, true, false, false, false, true, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.TodayFees", 75, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.BeginBalance", 75, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.TodayVolume", 75, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.TodayTrades", 75, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.StocksValue", 75, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.AccountValue", 75, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.CashBalance", 75, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.BlockedByPamm", 75, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.UserGroup", 70, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.CurrentFundCapital", 75, ColumnAlignment.Right, true, false, false, false, true, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.FundCapitalGain", 75, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.TelephoneNumber", 75, ColumnAlignment.Left, false, false, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarginUsedNew", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.BalancePlusAllRisks", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarginRequirement", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarginDeficiency", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarginSurplus", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.IntradayRiskManagement", 60, ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.CurrentStatus", 60, ColumnAlignment.Left, false, false, false, false, true, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.AllowTradingPrePost", 60, ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MaxDailyLossLimit", 60, ColumnAlignment.Right, false, false, false, false, false, -1.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MaxDayVolume", 60, ColumnAlignment.Right, false, false, false, false, false, -1.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MaxOrdersPerDay", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MaxPositions", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MaxPendingOrders", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MaxOrderCapital", 60, ColumnAlignment.Right, false, false, false, false, false, -1.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MaximumLot", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MaxPositionQtyPerSymbol", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarginAvailableReal", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.FundsUsed", 60, ColumnAlignment.Right, true, false, false, false, true, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.FundsUsedPercent", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.CreditValue", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.AllowOvernightTrading", 60, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.AccountMode", 60, ColumnAlignment.Left, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Asset", 60, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.AssetDescription", 60, ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Estimate value", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.AccountType", 60, ColumnAlignment.Left, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.TodayTurnover", 60, ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.AssetType", 60, ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.InterestRate", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.TodayRebates", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.BlockedForStocks", 60, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarginForOthers", 60, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.BlockedForStocksNew", 60, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Commissions", 60, ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Swap", 60, ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Spreads", 60, ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.Murkups", 60, ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarketDataCharging", 60, ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.InsertOnBalance", 60, ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MarginAndRisks", 60, ColumnAlignment.Left, true, true, true, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.AccountDescription", 60, ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.TodaySwaps", 60, ColumnAlignment.Left, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.UnsettledCash", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MaxPendingOrdersValue", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.TrailingDrawdownLevel", 60, ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.TotalMaxPositionsQty", 60, ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MaxWeekLostLimit", 60, ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.CurrentDailyLoss", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.CurrentWeeklyLoss", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.StocksOrdersReq", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.OptionValue", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.StocksLiquidity", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.UnrealizedLoss", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.UnrealizedLossLimit", 60, ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MaxDailyProfit", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.VolumeLimitForEquities", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.VolumeLimitForFutures", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.VolumeLimitForOptions", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.PowerOfAttorney", 60, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MaxOrderAmount", 60, ColumnAlignment.Right, true, true, false, false, false, -1.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.OptionPremiumReq", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.MaxDrawdownLevel", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.Collateral", 60, ColumnAlignment.Right, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.WaivedMargin", 60, ColumnAlignment.Right, true, false, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.SpreadName", 60, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true),
            new ColumnParams("panel.accounts.WarnMarginReq", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.WarnMarginReq%", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.MarginBeforeWarning", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.InitialMarginWithoutWaived", 60, ColumnAlignment.Right, false, false, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.Active", 60, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.Remove", 60, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, false),
            new ColumnParams("panel.accounts.BuyingPower", 60, ColumnAlignment.Left, true, true, false, false, false, 0.0, 30, ColumnFormat.Default, true)
        };
        // grv maps header keys to menu order. Steps of 10 leave room for entries in between, such
        // as 161, 281, 301–308, 565 and 605–607. Keys must match the gru strings exactly, since
        // the default string comparer is ordinal. Keys not listed here, such as MaxDayVolume,
        // Commissions or TodaySwaps, get 10000 from GetMenuIndex.
        grv = new Dictionary<string, int>()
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
            { "panel.accounts.CurrentFundCapital", 310 },
            { "panel.accounts.FundCapitalGain", 320 },
            { "panel.accounts.Profit", 330 },
            { "panel.accounts.ProfitNet", 340 },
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
            { "panel.accounts.MaxWeekLostLimit", 480 },
            { "panel.accounts.TotalMaxPositionsQty", 490 },
            { "panel.accounts.TrailingDrawdownLevel", 500 },
            { "panel.accounts.CurrentDailyLoss", 510 },
            { "panel.accounts.CurrentWeeklyLoss", 520 },
            { "panel.accounts.MaxDrawdownLevel", 530 },
            { "panel.accounts.MaxOrdersPerDay", 540 },
            { "panel.accounts.MaxPositions", 550 },
            { "panel.accounts.MaxPendingOrders", 560 },
            { "panel.accounts.MaxOrderAmount", 565 },
            { "panel.accounts.MaxOrderCapital", 570 },
            { "panel.accounts.MaximumLot", 580 },
            { "panel.accounts.MaxPositionQtyPerSymbol", 590 },
            { "panel.accounts.AllowOvernightTrading", 600 },
            { "panel.accounts.VolumeLimitForEquities", 605 },
            { "panel.accounts.VolumeLimitForFutures", 606 },
            { "panel.accounts.VolumeLimitForOptions", 607 },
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
            { "panel.accounts.IntradayRiskManagement", 810 }
        };
    }
}
