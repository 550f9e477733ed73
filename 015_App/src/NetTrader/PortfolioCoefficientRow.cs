/*
 * Presents one account/instrument pair of a portfolio allocation as a table row with seven
 * columns: account, ratio, symbol, calculated amount, operation, time in force and product type.
 * getValue returns raw values from the row's portfolioKoeff entry keyed by instrumentKey.
 * getColumnLabel turns them into display text, and for the ratio column rebuilds the text from the
 * same rules. The ratio depends on the allocation type: Balance and AvailableMargin read live
 * figures of the named account from account storage; other types use GetRatio. A multiplier is
 * shown only when it is not -1. ItemId joins the account name and instrument key with no
 * separator, e.g. "ACC1" and "XYZ" give "ACC1XYZ".
 */
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using Calendar;
using Contracts;
using HotKeys;
using Localization;

namespace NetTrader
{
    internal partial class PortfolioCoefficientRow : ItemBase, IQuickTableItem
    {
        static readonly ColumnParams[] columnsParams;

        public string ItemId
        {
            get { return portfolioKoeff.AccountName + instrumentKey; }
        }

        public int ColumnCount() { return columnsParams.Length; }

        public void addItemListener(IItemListener listener) { }
        public void removeItemListener(IItemListener listener) { }

        public string getColumnLabel(int column, out object o)
        {
            o = getValue(column);

            // The ratio label is built from the coefficient directly rather than from o, so
            // Balance and AvailableMargin get the account's price formatting.
            if (column == 1)
            {
                // Without a coefficient the label is the multiplier if one is set, otherwise "1".
                if (portfolioKoeff.Coefficient == null)
                {
                    if (multiplier != -1d)
                        return multiplier.ToString();
                    return "1";
                }

                if (portfolioKoeff.Coefficient.AllocationType == AllocationType.Balance)
                {
                    // Balance allocation shows the account balance in the account's truncated
                    // price format. A name not found in storage falls back to "1".
                    Account account = AppContext2.AppContext.CurrentUser().Trade.GetAccountStorage().GetAccount(portfolioKoeff.AccountName);
                    if (account != null)
                        return account.formatTruncatePrice((double)account.Balance);
                    return "1";
                }

                if (portfolioKoeff.Coefficient.AllocationType == AllocationType.AvailableMargin)
                {
                    Account account = AppContext2.AppContext.CurrentUser().Trade.GetAccountStorage().GetAccount(portfolioKoeff.AccountName);
                    if (account != null)
                        return account.formatTruncatePrice((double)account.MarginAvailable);
                    return "1";
                }

                // Example: a Percentage ratio of 12.5 with multiplier 2 gives "12.50% * 2" ("N2"
                // follows the current culture). A non-percentage ratio of 3 with no multiplier
                // gives "3.00".
                string ratioText = portfolioKoeff.Coefficient.GetRatio(portfolioKoeff.AccountName).ToString("N2")
                                   + (portfolioKoeff.Coefficient.AllocationType == AllocationType.Percentage ? "%" : "");
                if (multiplier != -1d)
                    ratioText = ratioText + " * " + multiplier.ToString();
                return ratioText;
            }

            if (column == 3)
                return Convert.ToDouble(o).ToString();

            if (column == 5)
            {
                // getValue returns 0 when no time in force is stored, so 0 is treated as missing.
                // That case is drawn with the table's "value down" brush and a localized
                // "Incorrect TIF" text.
                int timeInForce = Convert.ToInt32(o);
                if (timeInForce != 0)
                {
                    // A valid value resets the column's brush, so a row drawn after an invalid one
                    // goes back to the default colour.
                    columnStyles.Styles[5].ForeBrush = null;
                    string timeInForceName = TradeTexts.GetTimeInForceName(timeInForce);
                    string expiry;
                    // Only code 11003 gets an expiry date appended. The indexer below cannot miss,
                    // because a non-zero o means getValue found this key in TimeInForces.
                    if (timeInForce != 11003)
                    {
                        expiry = "";
                    }
                    else
                    {
                        TimeInForceInfo info = portfolioKoeff.TimeInForces[instrumentKey];
                        expiry = " " + info.ExpireDate.ToShortDateString();
                    }
                    return timeInForceName + expiry;
                }

                columnStyles.Styles[5].ForeBrush = ThemeManager.Current2().ThemePalette.TableValueDownForeColorBrush;
                return Localizer.GetString("GroupCoeficientScreen.Incorrect TIF");
            }

            // Relies on getValue(6) returning a ProductType; the cast fails for anything else.
            if (column == 6)
                return NumberFormat.FormatProductType(instrument, (ProductType)o);

            if (o is string)
                return o.ToString();

            // Convert.ToInt64 rounds to the nearest whole number with ties to even, so 2.5 is
            // shown as the amount 2.
            if (o is double)
                return Utils.Formatter.FormatAmount(Convert.ToInt64(o));

            // Null and any other value type give an empty label.
            return "";
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return portfolioKoeff.AccountName;
                case 1:
                    {
                        // The value's type depends on the branch: an int 1 in the fallbacks, the
                        // multiplier double, the account's Balance or MarginAvailable, or the
                        // GetRatio result.
                        if (portfolioKoeff.Coefficient == null)
                        {
                            if (multiplier != -1d)
                                return multiplier;
                            return 1;
                        }

                        if (portfolioKoeff.Coefficient.AllocationType == AllocationType.Balance)
                        {
                            Account account = AppContext2.AppContext.CurrentUser().Trade.GetAccountStorage().GetAccount(portfolioKoeff.AccountName);
                            if (account != null)
                                return account.Balance;
                            return 1;
                        }

                        if (portfolioKoeff.Coefficient.AllocationType == AllocationType.AvailableMargin)
                        {
                            Account account = AppContext2.AppContext.CurrentUser().Trade.GetAccountStorage().GetAccount(portfolioKoeff.AccountName);
                            if (account != null)
                                return account.MarginAvailable;
                            return 1;
                        }

                        return portfolioKoeff.Coefficient.GetRatio(portfolioKoeff.AccountName);
                    }
                case 2:
                    // A symbol flagged invalid for the account shows a localized message instead
                    // of the instrument name.
                    if (portfolioKoeff.IsInvalidSymbol)
                        return Localizer.GetString("screen.portfolioKoef.invalidSymbolForAccount");
                    return instrument.DisplayName;
                case 3:
                    // A missing calculated amount reads as 0 rather than null.
                    if (portfolioKoeff.CalculatedAmounts.ContainsKey(instrumentKey))
                        return portfolioKoeff.CalculatedAmounts[instrumentKey].Amount;
                    return 0;
                case 4:
                    {
                        // A missing operation, or a code of 0 or below, gives an empty string.
                        int operation = 0;
                        if (portfolioKoeff.Operations.ContainsKey(instrumentKey))
                            operation = portfolioKoeff.Operations[instrumentKey];
                        if (operation > 0)
                            return TradeTexts.GetOperationName(operation);
                        return "";
                    }
                case 5:
                    if (portfolioKoeff.TimeInForces.ContainsKey(instrumentKey))
                        return portfolioKoeff.TimeInForces[instrumentKey].TimeInForce;
                    return 0;
                case 6:
                    // Unlike columns 3–5 there is no ContainsKey check here, so an entry for
                    // instrumentKey must exist.
                    return portfolioKoeff.ProductTypes[instrumentKey];
                default:
                    return null;
            }
        }

        public ColumnParams GetColumnParams(int i)
        { return columnsParams[i]; }

        /// <summary>
        /// The array order matches the column indices used in getValue and getColumnLabel, and the
        /// header texts are localization keys. The ratio and amount columns are right-aligned.
        /// </summary>
        static PortfolioCoefficientRow()
        {
            columnsParams = new ColumnParams[]
                            {
                                new ColumnParams("screen.portfolioKoef.name", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.AGGR_FUN_NONE, true),
                                new ColumnParams("screen.portfolioKoef.ratio", 60, ColumnAlignment.Right, true, true, false, false, false, 0, 30, ColumnFormat.AGGR_FUN_NONE, true),
                                new ColumnParams("screen.portfolioKoef.symbol", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.AGGR_FUN_NONE, true),
                                new ColumnParams("screen.portfolioKoef.calcAmount", 90, ColumnAlignment.Right, true, true, false, false, false, 0, 30, ColumnFormat.AGGR_FUN_NONE, true),
                                new ColumnParams("screen.portfolioKoef.Operation", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.AGGR_FUN_NONE, true),
                                new ColumnParams("screen.portfolioKoef.TIF", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.AGGR_FUN_NONE, true),
                                new ColumnParams("screen.portfolioKoef.productType", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnFormat.AGGR_FUN_NONE, true)
                            };
        }
    }
}
