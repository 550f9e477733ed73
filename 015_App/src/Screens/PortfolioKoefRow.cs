/*
 * Shows one line of a portfolio allocation table: the portfolio model's name, its ratio and the
 * instrument, plus decimals, operation, time in force and product type, each looked up by the
 * row's item key. getValue returns the raw value for each of seven columns, and getColumnLabel
 * turns it into display text. For the ratio column, getColumnLabel rebuilds the text from the
 * model's calculation parameters and account data instead of formatting the raw value. The static
 * constructor defines the seven columns with their translation keys, and the row id joins the
 * model name with the item key.
 */
using System;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Screens
{
    internal partial class PortfolioKoefRow : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        public string ItemId
        {
            // Rows of one model differ only by item key, so the key keeps their ids apart.
            get { return portfolioModel.Name + itemKey; }
        }
        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public void addItemListener(AccountSelection.IItemListener listener)
        {
        }
        public void removeItemListener(AccountSelection.IItemListener listener)
        {
        }

        public string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            // The ratio label is rebuilt here instead of being taken from o.
            if (column == 1)
            {
                string tag;
                if (portfolioModel.CalcParams == null)
                {
                    // A coefficient of -1 counts as unset and shows "1"; a coefficient of 2 shows
                    // "2".
                    tag = (coefficient == -1 ? "1" : coefficient.ToString());
                    return tag;
                }
                // For the two account-based allocation types, the account is found by the model's
                // name and its funds figure is formatted with the account's truncating price
                // format; an unknown account shows "1".
                if (portfolioModel.CalcParams.AllocationType == AllocationType.AvailableFunds)
                {
                    Account account = Core2.AppContext.AppSession().AccountData.GetAccountsCache().FindAccount(portfolioModel.Name);
                    tag = (account != null ? account.formatTruncatePrice((double)account.Balance) : "1");
                    return tag;
                }
                if (portfolioModel.CalcParams.AllocationType == AllocationType.Equity)
                {
                    Account account2 = Core2.AppContext.AppSession().AccountData.GetAccountsCache().FindAccount(portfolioModel.Name);
                    tag = ((account2 != null) ? account2.formatTruncatePrice((double)account2.AvailableFunds) : "1");
                    return tag;
                }
                // Otherwise the calculated amount is shown with two decimals, a percent sign for
                // percentage allocations, and the coefficient when set: an amount of 25 with
                // coefficient 3 under Percentage gives "25.00% * 3" in a culture using a dot.
                tag = portfolioModel.CalcParams.GetCalcAmount(portfolioModel.Name).ToString("N2") + ((portfolioModel.CalcParams.AllocationType == AllocationType.Percentage) ? ("%") : ("")) + ((coefficient != -1) ? (" * " + coefficient) : (""));
                return tag;
            }
            else if (column == 3)
            {
                // The decimals count is shown through a double conversion, so 2 becomes "2".
                return Convert.ToDouble(o).ToString();
            }
            else if (column == 5)
            {
                int timeInForce = Convert.ToInt32(o);
                // Code 0 is shown as an incorrect time in force, and the cell is painted red as a
                // side effect of building the label.
                if (timeInForce == 0)
                {
                    Row.Cells[5, true].ForeBrush = Core2.AppContext2.Current2().ThemeColors.Brushes.GetRedBrush();
                    return Resources.Localizer.GetString("GroupCoeficientScreen.Incorrect TIF"); 
                }
                // Valid codes reset the brush, so a cell that was red earlier returns to the
                // default.
                Row.Cells[5, true].ForeBrush = null;
                string expireDate = Resources.AppTitles.GetTifName(timeInForce);
                Instruments2.PortfolioAllocation selectedAllocation;
                // Only code 11003 appends the allocation's expiration date. The key is present
                // here because getValue returns a non-zero code only when FeedAllocations holds
                // it.
                if (timeInForce == 11003)
                {
                    selectedAllocation = portfolioModel.FeedAllocations[itemKey];
                    expireDate += " " + selectedAllocation.ExpirationDate.ToShortDateString();
                }
                return expireDate;
            }
            else if (column == 6)
            {
                // The raw product type is cast and named through the instrument formatter.
                return InstrumentFormatter.GetProductTypeName(instrument, (ProductType)o);
            }
            else if (o is string)
                return o.ToString();
            else if (o is double)
                return Utils.NumberFormat.doubleStringRepresent(Convert.ToInt64(o));
            return "";
        }


        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return portfolioModel.Name;
                
                case 1:
                    // Mirrors the ratio label: an unset coefficient of -1 reads as 1.
                    if (portfolioModel.CalcParams == null)
                    {
                        if (coefficient != -1)
                        return coefficient;
                    else
                        return 1;
                    }
                    // Account-based allocations return the found account's funds figure, or 1 when
                    // the account is missing.
                    if (portfolioModel.CalcParams.AllocationType == AllocationType.AvailableFunds)
                    {
                        Account account = Core2.AppContext.AppSession().AccountData.GetAccountsCache().FindAccount(portfolioModel.Name);
                        if (account != null)
                            return account.Balance;
                        return 1;
                    }
                    if (portfolioModel.CalcParams.AllocationType == AllocationType.Equity)
                    {
                        Account account2 = Core2.AppContext.AppSession().AccountData.GetAccountsCache().FindAccount(portfolioModel.Name);
                        if (account2 != null)
                            return account2.AvailableFunds;
                        return 1;
                    }
                    else
                    { 
                        // Other allocation types return the model's calculated amount for its
                        // name.
                        return portfolioModel.CalcParams.GetCalcAmount(portfolioModel.Name);
                    }
                case 2:
                    // A symbol error for the model replaces the instrument name with a localized
                    // message.
                    if (portfolioModel.ErrorWithSymbol)
                        return Resources.Localizer.GetString("screen.portfolioKoef.invalidSymbolForAccount");
                    return instrument.DisplayName;
                case 3:
                    // A missing key gives 0 decimals.
                    if (portfolioModel.CurrencyPrecisions.ContainsKey(itemKey))
                        return portfolioModel.CurrencyPrecisions[itemKey].DecimalsInt;
                    return 0;
                case 4:
                    int operation = 0;
                    if (portfolioModel.FeedOperations.ContainsKey(itemKey))
                    {
                        operation = portfolioModel.FeedOperations[itemKey];
                    }
                    // Missing or non-positive operations give empty text.
                    return (operation > 0) ? Resources.AppTitles.GetOperationName(operation) : "";
                case 5:
                    if (portfolioModel.FeedAllocations.ContainsKey(itemKey))
                        return portfolioModel.FeedAllocations[itemKey].TimeInForce;
                    // Gives 0 when no allocation exists, which getColumnLabel shows as an
                    // incorrect time in force.
                    return 0;
                case 6:
                    // Read by the key directly, with no fallback.
                    return portfolioModel.FeedProductTypes[itemKey];
            }
            return null;
        }

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        static PortfolioKoefRow()
        {
            // Seven columns matching getValue's indexes 0 to 6. Only the ratio and decimals
            // columns are right aligned and pass true as the fourth argument.
            columnParams = new AccountSelection.ColumnParams[]
            {
                new AccountSelection.ColumnParams("screen.portfolioKoef.name", 90, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
                new AccountSelection.ColumnParams("screen.portfolioKoef.ratio", 60, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
                new AccountSelection.ColumnParams("screen.portfolioKoef.symbol", 90, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
                new AccountSelection.ColumnParams("screen.portfolioKoef.calcAmount", 90, AccountSelection.ColumnAlignment.Right, true, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
                new AccountSelection.ColumnParams("screen.portfolioKoef.Operation", 90, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
                new AccountSelection.ColumnParams("screen.portfolioKoef.TIF", 90, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
                new AccountSelection.ColumnParams("screen.portfolioKoef.productType", 90, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true)
            };
        }
    }
}
