/*
 * Presents one account of a MAM group as a row of a table with twenty columns. The row wraps a
 * settings object (accountItem) and relays its Changed event to every registered IItemListener, so
 * the table can refresh the row. For each column index, getValue returns the raw value and
 * getColumnLabel turns it into display text. GetDataType, columnParams and comparingTypes supply
 * the per-column metadata, and all of them share the order of the Column* constants. Money amounts
 * from getValue are multiplied by ConversionRate, while the labels show the account's own amounts.
 * headerKeys gives a separate order that is used only for the column menu index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.message;
using AccountSelection;
using Accounts;
using Core2;
using Instruments2;
using System.Linq;
using AccountsGroupItem = OrderTypes.MamAccountSettings;

namespace OrderEntry2
{
    public partial class MamAccountItem : TableItemBase, ITableItem2.ITableItem, IDisposable, App.Grid.IMenuSortable

    {
        /// <summary>
        /// Column indexes used by getValue, getColumnLabel and GetDataType. Each must equal the
        /// position of its entry in columnParams and comparingTypes, so inserting a column means
        /// shifting every later constant and both arrays together.
        /// </summary>
        private const int ColumnActive = 0;
        private const int ColumnQty = 1;
        private const int ColumnMaxQty = 2;
        private const int ColumnUserLogin = 3;
        private const int ColumnAccount = 4;
        private const int ColumnCoefficient = 5;
        private const int ColumnPercent = 6;
        private const int ColumnBalance = 7;
        private const int ColumnCurBalance = 8;
        private const int ColumnAvailableMargin = 9;
        private const int ColumnMarginAvailableReal = 10;
        private const int ColumnInitialMargin = 11;
        private const int ColumnMaintenanceMargin = 12;
        private const int ColumnImpactOnPortfolio = 13;
        private const int ColumnAfterTradeFunds = 14;
        private const int ColumnRemove = 15;
        private const int ColumnFeeType = 16;
        private const int ColumnManagementFee = 17;
        private const int ColumnPerformanceFee = 18;
        private const int ColumnMaintMargin = 19;

        /// <summary>
        /// Free-form label set from outside; nothing in this class reads it.
        /// </summary>
        private string itemLabel;
        private string itemId;
        /// <summary>
        /// The wrapped MAM account settings. The parameterless constructor leaves it null and
        /// Dispose clears it, which is why every getValue and getColumnLabel branch checks it for
        /// null first.
        /// </summary>
        private AccountsGroupItem accountItem;
        private Charting.AppContext session;
        /// <summary>
        /// When true, ConversionRate is 1, so money columns stay in the account asset's own
        /// currency.
        /// </summary>
        private bool isBaseCurrency;
        private Asset priceFormatter;
        /// <summary>
        /// Subscribers told about every change of accountItem. addItemListener keeps each listener
        /// at most once.
        /// </summary>
        private List<IItemListener> listeners = new List<IItemListener>();
        private string[] headerValues = new string[0];
        private bool isVisible;

        public string ItemLabel { get { return itemLabel; } set { itemLabel = value; } }
        public string ItemId {

            get { return itemId; }

        }

        public AccountsGroupItem AccountItem { get { return accountItem; } }

        public bool IsBaseCurrency { get { return isBaseCurrency; } set { isBaseCurrency = value; } }

        /// <summary>
        /// Factor that turns asset amounts into the session's base currency. It is 1 when
        /// IsBaseCurrency is set or there is no asset balance, because the account amount is then
        /// already what getValue reports. Otherwise it is the cross price from the asset's name to
        /// the base currency; for example, a balance of 1000 with a cross price of 1.1 becomes
        /// 1100.
        /// </summary>
        private double ConversionRate { get { if (IsBaseCurrency || accountItem.AssetBalance == null) return 1; else return (double)accountItem.LinkedAccount.FDataCache.CrossRates.GetCrossPrice(accountItem.AssetBalance.Asset.Name, global::Charting.UserSession.Current.DCache.BaseCurrency); /* the mid rate (AVG_MID): the cache's default table */ } }
        /// <summary>
        /// Builds an empty row. With accountItem null, getValue falls back to false, 0.0 or an
        /// empty string for every column.
        /// </summary>
        public MamAccountItem() : base(null)
        {
            // instanceCounter is static and shared by all rows. The first row created gets the id
            // "1", the next "2", and so on, so ids stay unique within the process.
            instanceCounter++;
            itemId = instanceCounter.ToString();
            session = Charting.AppContext.Instance;
        }

        /// <summary>
        /// Wraps a settings object and subscribes to its Changed event. Dispose must later detach
        /// the handler, otherwise the settings object keeps notifying this row's listeners.
        /// </summary>
        public MamAccountItem(AccountsGroupItem accountsGroupItem, SessionSettings sessionSettings) : base(sessionSettings)
        {
            instanceCounter++;
            itemId = instanceCounter.ToString();

            accountItem = accountsGroupItem;
            accountsGroupItem.Changed += OnAccountItemChanged;
            session = Charting.AppContext.Instance;
        }

        /// <summary>
        /// Relays one settings change to each listener in registration order, passing this row so
        /// the listener knows which row to redraw.
        /// </summary>
        private void OnAccountItemChanged(object sender, EventArgs ee)
        {
            foreach (IItemListener listener in listeners)
            {
                listener.updateItem(this);
            }
        }


        /// <summary>
        /// Detaches from the settings' Changed event before dropping the reference, so later
        /// changes no longer reach this row's listeners.
        /// </summary>
        public void Dispose()
        {
            accountItem.Changed -= OnAccountItemChanged;
            accountItem = null;
        }

        /// <summary>
        /// The column count comes from the static columnParams table, so it is the same (twenty)
        /// for every row.
        /// </summary>
        public int ColumnCount()
        {
            return columnParams.Length;
        }


        /// <summary>
        /// Registering the same listener twice has no effect, so one change never redraws a row
        /// twice for one listener.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        /// <summary>
		/// Removes the specified item listener.
		/// </summary>
		/// <param name="listener">Listener.</param>
        public void removeItemListener(IItemListener listener)
        {
            // Removing a listener that was never added does nothing.
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }
        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <returns>
        /// see available types.
        /// </returns>
        /// <param name="columnIndex">Column index.</param>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Columns past the end of comparingTypes are treated as numeric rather than throwing.
            if (columnIndex < comparingTypes.Length)
            {
                return comparingTypes[columnIndex];
            }
            return QuickTableComparingType.NUMERIC;
        }

        /// <summary>
        /// Gets the prepared value for a specific <paramref name="column"/>
        /// </summary>
        /// <returns>
        /// The value.
        /// </returns>
        /// <param name="column">Column.</param>
        public object getValue(int column)
        {
            // Each case returns null-safe defaults: 0.0 for numeric columns, an empty string for
            // text columns and false for the active flag. Money columns also require LinkedAccount
            // before reading anything.
            switch (column)
            {
                case ColumnActive:
                    if (accountItem != null)
                        return accountItem.IsActive;
                    return false;

                case ColumnQty:

                    if (accountItem != null)
                    {
                        if (accountItem.Instrument != null)
                        {
                            // With quantities in lots, the raw lot quantity is returned. Otherwise
                            // (the setting is anything but true) lots are multiplied by the
                            // instrument's lot size in decimal so no binary rounding creeps in;
                            // for example, 0.1 lots times 100000 gives exactly 10000.
                            return (SessionSettings.IsQuantityInLots == true) ? accountItem.GetQuantity() : (double)((decimal)accountItem.GetQuantity() * (decimal)accountItem.Instrument.LotSize);
                        }
                        return accountItem.GetQuantity();
                    }
                    return 0.0;

                case ColumnMaxQty:

                    // MaxQty uses the same lots-or-units rule as Qty, applied to the account's
                    // Limit.
                    if (accountItem != null && accountItem.LinkedAccount != null)
                    {
                        if (accountItem.Instrument != null)
                        {
                            return (SessionSettings.IsQuantityInLots == true) ? accountItem.Limit : (double)((decimal)accountItem.Limit * (decimal)accountItem.Instrument.LotSize);
                        }
                        return accountItem.Limit;
                    }
                    return 0.0;
                case ColumnUserLogin:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return accountItem.LinkedAccount.UserLogin;
                    return "";

                case ColumnAccount:
                    if (accountItem != null)
                        return accountItem.AccountLogin;
                    return "";

                case ColumnCoefficient:
                    if (accountItem != null)
                        return accountItem.Ratio;
                    return 0.0;
                case ColumnPercent:
                    if (accountItem != null)
                        return accountItem.Percent;
                    return 0.0;

                case ColumnBalance:

                    // The balance, funds and margin columns read an asset field through
                    // Utils.GetAssetValue and scale it by ConversionRate. The matching labels are
                    // formatted without that factor.
                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return Utils.GetAssetValue(AssetField.BALANCE, accountItem.LinkedAccount, accountItem.AssetBalance, null) * ConversionRate;
                    return 0.0;
                case ColumnCurBalance:

                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return Utils.GetAssetValue(AssetField.CUR_BALANCE, accountItem.LinkedAccount, accountItem.AssetBalance, null) * ConversionRate;
                    return 0.0;


                case ColumnAvailableMargin:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return Utils.GetAssetValue(AssetField.FUNDS, accountItem.LinkedAccount, accountItem.AssetBalance, null) * ConversionRate;
                    return 0.0;
                case ColumnMarginAvailableReal:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return Utils.GetAssetValue(AssetField.FUNDS_AVAILABLE_REAL, accountItem.LinkedAccount, accountItem.AssetBalance, null) * ConversionRate;
                    return 0.0;
                case ColumnInitialMargin:

                    // Initial margin, maintenance margin, impact and after-trade funds come
                    // straight from the settings object and are converted with the same
                    // ConversionRate.
                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return accountItem.MarginRequirement * ConversionRate;
                    return 0.0;

                case ColumnMaintenanceMargin:

                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return accountItem.MaintenanceMargin * ConversionRate;
                    return 0.0;

                case ColumnImpactOnPortfolio:

                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return accountItem.ImpactOnPortfolio * ConversionRate;
                    return 0.0;

                case ColumnAfterTradeFunds:

                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return accountItem.AfterTradeFunds * ConversionRate;
                    return 0.0;
                // The Remove column carries no data; its cell is empty.
                case ColumnRemove:
                    return "";
                case ColumnFeeType:
                    // Returns the fee type's raw enum name untranslated; getColumnLabel translates
                    // it for display.
                    if (accountItem != null)
                        return accountItem.ManagementFeeType.ToString();
                    return "";

                case ColumnManagementFee:
                    if (accountItem != null)
                        return accountItem.ManagementFee;
                    return 0.0;
                case ColumnPerformanceFee:
                    if (accountItem != null)
                        return accountItem.PerformanceFee;
                    return 0.0;
                case ColumnMaintMargin:
                    // This column shows the PL_PERCENT asset field and needs an asset balance as
                    // well as a linked account. It is not converted, because it is a percentage.
                    if (accountItem != null && accountItem.LinkedAccount != null && accountItem.AssetBalance != null)
                        return Utils.GetAssetValue(AssetField.PL_PERCENT, accountItem.LinkedAccount, accountItem.AssetBalance, null);
                    return 0.0;
                default:
                    return "";
            }
        }

        /// <summary>
        ///  Gets the label string and initial value for a specific <paramref name="column"/>.
        ///  <paramref name="o"/> can get "value" out of method for use it in higher logic
        /// </summary>
        /// <remarks>This implementation uses getValue(int) method to get a value to show.</remarks>
        public virtual string getColumnLabel(int column, out object o)
        {
            // The raw value is computed first and handed back through o even when the label is
            // built from other data. For example, money labels ignore o and format the account's
            // unconverted amount.
            o = getValue(column);
            double value = 0;
            switch (column)
            {
                case ColumnQty:

                    // With an instrument, the volume is formatted with the instrument's lot rules.
                    // Without one, the plain number is printed, so a missing account shows "0".
                    if (accountItem != null && accountItem.Instrument != null)
                        return Trading.Orders.LotLimits.FormatVolume(accountItem.Instrument, (double)o, SessionSettings.IsQuantityInLots, Utils.QuantityFormat);

                    return o.ToString();

                case ColumnBalance:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                    {
                        // Without an asset balance, the linked account's own balance and formatter
                        // are used. With one, the asset's balance and the asset's formatter are
                        // used. This differs from getValue, which reads the BALANCE asset field.
                        double balance = (accountItem.AssetBalance != null) ? accountItem.AssetBalance.Balance : accountItem.LinkedAccount.Balance;
                        if (accountItem.AssetBalance == null)
                            return AccountItem.LinkedAccount.formatTruncatePrice(balance);
                        return accountItem.AssetBalance.formatTruncatePrice(balance);
                    }

                    return "0.0";

                case ColumnCurBalance:
                    // Uses the same asset field as getValue but lets Utils format it, so decimals
                    // follow the asset's settings.
                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return Utils.FormatAssetValue(AssetField.CUR_BALANCE, accountItem.LinkedAccount, accountItem.AssetBalance, null);
                    return "0.0";

                case ColumnAvailableMargin:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                    {
                        // Uses the asset balance's AvailableMargin, or 0 when there is no asset
                        // balance; the zero is then formatted with the account's default asset.
                        // getValue reads the FUNDS field instead.
                        value = accountItem.AssetBalance?.AvailableMargin ?? 0d;
                        if (accountItem.AssetBalance == null)
                            return accountItem.LinkedAccount.assetBalanceDefault.formatTruncatePrice(value);
                        return accountItem.AssetBalance.formatTruncatePrice(value);
                    }
                    return "0.0";

                case ColumnMarginAvailableReal:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return Utils.FormatAssetValue(AssetField.FUNDS_AVAILABLE_REAL, accountItem.LinkedAccount, accountItem.AssetBalance, null);
                    return "0.0";

                case ColumnInitialMargin:
                    // Each margin, impact and after-trade label picks the asset balance's
                    // formatter when there is one, otherwise the linked account's default asset
                    // formatter. The value is formatted in the account's currency, not converted.
                    if (accountItem != null && accountItem.LinkedAccount != null)
                    {
                        value = accountItem.MarginRequirement;
                        if (accountItem.AssetBalance == null)
                            return accountItem.LinkedAccount.assetBalanceDefault.formatTruncatePrice(value);
                        return accountItem.AssetBalance.formatTruncatePrice(value);
                    }
                    return "0.0";

                case ColumnMaintenanceMargin:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                    {
                        value = accountItem.MaintenanceMargin;
                        if (accountItem.AssetBalance == null)
                            return accountItem.LinkedAccount.assetBalanceDefault.formatTruncatePrice(value);
                        return accountItem.AssetBalance.formatTruncatePrice(value);
                    }
                    return "0.0";

                case ColumnImpactOnPortfolio:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                    {
                        value = accountItem.ImpactOnPortfolio;
                        if (accountItem.AssetBalance == null)
                            return accountItem.LinkedAccount.assetBalanceDefault.formatTruncatePrice(value);
                        return accountItem.AssetBalance.formatTruncatePrice(value);
                    }
                    return "0.0";

                case ColumnAfterTradeFunds:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                    {
                        value = accountItem.AfterTradeFunds;
                        if (accountItem.AssetBalance == null)
                            return accountItem.LinkedAccount.assetBalanceDefault.formatTruncatePrice(value);
                        return accountItem.AssetBalance.formatTruncatePrice(value);
                    }
                    return "0.0";

                case ColumnFeeType:
                    // Unlike getValue, the fee type, fee and performance fee labels also require a
                    // linked account. Without one they fall back to "" or "0.0 %".
                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return Charting.Localization2.Translate(accountItem.ManagementFeeType.ToString());
                    return "";

                case ColumnManagementFee:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                    {
                        value = accountItem.ManagementFee;
                        // Any fee type other than FLAT_FEE is a percentage, so 2.5 renders as "2.5
                        // %". A flat fee is an amount in the fee asset, so 100 renders as 100
                        // followed by FeeAssetName.
                        if (accountItem.ManagementFeeType != EMamManagementFeeType.FLAT_FEE)
                            return $"{value} %";
                        return $"{value} {accountItem.FeeAssetName}";
                    }
                    return "0.0 %";

                case ColumnPerformanceFee:
                    if (accountItem != null && accountItem.LinkedAccount != null)
                        return $"{accountItem.PerformanceFee} %";
                    return "0.0 %";

                case ColumnMaintMargin:
                    // Formats the PL_PERCENT field through Utils under the same conditions as
                    // getValue. Without an asset balance, the label is "0.0 %".
                    if (accountItem != null && accountItem.LinkedAccount != null && accountItem.AssetBalance != null)
                        return Utils.FormatAssetValue(AssetField.PL_PERCENT, accountItem.LinkedAccount, accountItem.AssetBalance, null);
                    return "0.0 %";

                default:

                    // Columns without their own case arrive here (Active, MaxQty, UserLogin,
                    // Account, Coefficient, Percent and Remove). Doubles are rounded to two
                    // places, so 1.23456 prints as "1.23".
                    if (o is double)
                    {
                        value = System.Math.Round((double)o, 2);
                        if (column == ColumnInitialMargin || column == ColumnMaintenanceMargin || column == ColumnImpactOnPortfolio || column == ColumnAfterTradeFunds)
                        {
                            if (accountItem.AssetBalance == null)
                                return accountItem.LinkedAccount.assetBalanceDefault.formatTruncatePrice(value);
                            return accountItem.AssetBalance.formatTruncatePrice(value);
                        }
                        else if (column == ColumnAvailableMargin)
                            return "";

                        return value.ToString();
                    }
                    // Other values print through ToString, so the Active flag shows as True or
                    // False, and a null value shows as an empty string.
                    if (o == null)
                        return "";

                    return o.ToString();
            }


        }

        /// <summary>
        /// Walks the session's available account groups and stops at the first one holding at least
        /// one account. A missing session or group manager at any step yields false.
        /// </summary>
        private bool HasMamAccounts()
        {
            // Each null-conditional step makes groups null when the session or its group manager
            // is missing, so the loop below never runs on a missing list.
            var groups = global::Charting.UserSession.Current?.AccountGroups?.GetAvailableGroups();
            if (groups == null)
            {
                return false;
            }
            foreach (var group in groups)
            {
                if (group != null && group.AccountsCount > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public override string FormatTotal(double result, int column)
        {

            string r = base.FormatTotal(result, column);
            // Totals from the Balance column onward are money amounts, so they get a currency
            // suffix, but only while at least one MAM account is loaded (a member of one of the
            // session's MAM groups); a missing group manager compares as false.
            if (HasMamAccounts() && column >= ColumnBalance)
            {

                // When a price formatter is set, it formats the raw total and no currency suffix
                // is added.
                if (priceFormatter != null)
                    return priceFormatter.formatTruncatePrice(result);

                // The connection's base currency names the total (this version configures no
                // separate price currencies, which the other version put first).
                string pps = global::Charting.UserSession.Current.DCache.BaseCurrency;

                // The base-formatted text gets the currency appended; for example, "1,234.50"
                // becomes "1,234.50 EUR".
                return $"{r} {pps}";
            }
            return r;
        }

        /// <summary>
        /// Gets the parameters of a specific <paramref name="i"/> column with its menu index set
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            // MenuIndex is filled in on every call from the key's position in headerKeys, so
            // callers always get the current menu order.
            ColumnParams param = columnParams[i];

            param.MenuIndex = GetMenuIndex(param.HeaderKey);

            return param;
        }

        /// <summary>
        /// The check state mirrors the account's IsActive flag. Assigning a value passes it to the
        /// base class, but the getter still reports only IsActive.
        /// </summary>
        public override CheckState CheckedState
        {
            get
            {
                if (accountItem != null && accountItem.IsActive)
                    return CheckState.Checked;
                return CheckState.Unchecked;
            }
            set
            {
                base.CheckedState = value;
            }
        }
        /// <summary>
        /// Always true, so the column menu is sorted, using the MenuIndex values from GetMenuIndex.
        /// </summary>
        public bool NeedSortMenu
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// One entry per Column* constant, in the same order. Index 0 is Active and index 19 is the
        /// PL_PERCENT column, and ColumnCount returns this array's length. The first argument is
        /// the header key that GetMenuIndex looks up in headerKeys.
        /// </summary>
        readonly static protected ColumnParams[] columnParams = {
                new ColumnParams(
                    "panel.MamManagerPanel.account.Active",
                    80,
                    ColumnAlignment.STRING,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.Qty",
                    80,
                    ColumnAlignment.NUMBER,
                    false,
                    true,
                    false,
                    false,
                    true,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.MaxQty",
                    80,
                    ColumnAlignment.NUMBER,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.UserLogin",
                    80,
                    ColumnAlignment.STRING,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.Account",
                    80,
                    ColumnAlignment.STRING,
                    false,
                    true,
                    false,
                    false,
                    true,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.Coefficient",
                    80,
                    ColumnAlignment.NUMBER,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    false),
                new ColumnParams(
                    "panel.MamManagerPanel.account.Percent",
                    80,
                    ColumnAlignment.NUMBER,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    false),
                new ColumnParams(
                    "panel.MamManagerPanel.account.Balance",
                    80,
                    ColumnAlignment.NUMBER,
                    true,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.accounts.CurBalance",
                    80,
                    ColumnAlignment.NUMBER,
                    true,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.accounts.AvailableMargin",
                    60,
                    ColumnAlignment.NUMBER,
                    true,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.accounts.MarginAvailableReal",
                    80,
                    ColumnAlignment.NUMBER,
                    true,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.InitialMargin",
                    80,
                    ColumnAlignment.NUMBER,
                    true,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.MaintenanceMargin",
                    80,
                    ColumnAlignment.NUMBER,
                    true,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.ImpactOnPortfolio",
                    80,
                    ColumnAlignment.NUMBER,
                    true,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.AfterTradeFunds",
                    80,
                    ColumnAlignment.NUMBER,
                    true,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.Remove",
                    40,
                    ColumnAlignment.STRING,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.EMamManagementFeeType",
                    40,
                    ColumnAlignment.STRING,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.managementFee",
                    40,
                    ColumnAlignment.STRING,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.MamManagerPanel.account.performanceFee",
                    40,
                    ColumnAlignment.STRING,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true),
                new ColumnParams(
                    "panel.accounts.MaintMargin",
                    40,
                    ColumnAlignment.STRING,
                    false,
                    true,
                    false,
                    false,
                    false,
                    0d,
                    30,
                    ColumnAlignment2.CENTER,
                    true)
            };


        /// <summary>
        /// Order of columns in the column menu, which differs from the table order; for example,
        /// Remove comes second. Keys missing from this list, such as MaxQty and the fee columns,
        /// get the menu index 1000.
        /// </summary>
        static List<string> headerKeys = new List<string>()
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
        /// Comparing type per column index, parallel to columnParams. GetDataType falls back to
        /// NUMERIC past its end.
        /// </summary>
        static protected QuickTableComparingType[] comparingTypes = {
           QuickTableComparingType.STRING,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.STRING,
            QuickTableComparingType.STRING,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.STRING,
            QuickTableComparingType.STRING,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC


        };

        /// <summary>
        /// Shared counter behind itemId; each constructor increments it before use.
        /// </summary>
        static int instanceCounter = 0;

        /// <summary>
        /// Returns the key's position in headerKeys; for example, the Qty key gives 4. An unknown
        /// key gives 1000, which is past every listed position.
        /// </summary>
        public int GetMenuIndex(string headerKey)
        {
            if (headerKeys.Contains(headerKey))
                return headerKeys.IndexOf(headerKey);
            else
                return 1000;

        }
        /// <summary>
        /// Gets the string representing the column header value
        /// </summary>
        /// <returns>The header value.</returns>
        /// <param name="column">Column.</param>
        protected virtual string GetHeaderValue(int column)
        {
            // Reads the header text for a column by index from headerValues.
            return headerValues[column];
        }
        /// <summary>
        /// Gets the header label.
        /// </summary>
        /// <returns> label string for column </returns>
        /// <param name="column">Column.</param>
        protected virtual string GetHeaderColumnLabel(int column)
        {
            // The header text is looked up in the localization table, so the label follows the UI
            // language.
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }
        /// <summary>
        /// Plain visibility flag set from outside; nothing in this class reads it.
        /// </summary>
        public bool IsVisible { get { return isVisible; } set { isVisible = value; } }
    }
}
