/*
 * Extends the base account row for the portfolio accounts table with two extra columns, 111 and
 * 112, tied to a PmAccount, while every other column defers to the base. For both columns the
 * label is empty and the value comes from getValue: the account's Active flag for 111 and an empty
 * string for 112. GetColumnParams marks those two columns as not comparable and right-aligns
 * column 2. ApplyRowColumns styles and disables those two cells once a row exists.
 * PortfolioAccount must be set before getValue(111) runs, because it is read without a null check.
 */
using com.TalnoNor.Trading.PortfolioManagement.Groups;
using System.Linq;
using com.TalnoNor.Trading.cache;
using AccountSelection;
using Core2;
using QuickTableControls;

namespace App.PortfolioManagement
{
    internal class AccountRow : global::Accounts.AccountRow
    {
        /// <summary>
        /// The portfolio account this row stands for. It is null on the template row that the panel
        /// binds to its table, and both ApplyRowColumns and the panel's handlers check for that.
        /// </summary>
        private PmAccount portfolioAccount;

        public PmAccount PortfolioAccount
        {
            get
            {
                return portfolioAccount;
            }
            set
            {
                portfolioAccount = value;
            }
        }

        /// <summary>
        /// The adjusted entries are taken from this class's columnParams array. The same values are
        /// written into them on every call, so repeated calls give the same result.
        /// </summary>
        public override ColumnParams GetColumnParams(int i)
        {
            ColumnParams original = columnParams[i];
            if (i == 111 || i == 112)
            {
                original.IsComparable = false;
            }
            else if (i == 2)
            {
                original.Alignment = ColumnAlignment.Right;
            }
            else
            {
                return base.GetColumnParams(i);
            }

            return original;
        }
        
        /// <summary>
        /// For 111 and 112 the value goes out through o rather than as text, so column 111 hands
        /// its bool to the table.
        /// </summary>
        public override string getColumnLabel(int column, out object o)
        {
            if (column != 111 && column != 112)
            {
                return base.getColumnLabel(column, out o);
            }
            o = getValue(column);
            return "";
        }

        public override object getValue(int column)
        {
            if (column != 111 && column != 112)
            {
                return base.getValue(column);
            }
            if (column == 111)
            {
                return PortfolioAccount.Active;
            }

            return "";
        }
        
        /// <summary>
        /// Only a row whose item is an AccountRow with a PortfolioAccount gets styled. The loop
        /// visits every table column, but only 111 and 112 receive a style, and those cells are
        /// also disabled.
        /// </summary>
        public static void ApplyRowColumns(QuickTable quickTable, TableRow row)
        {
            if ((row?.Item as AccountRow)?.PortfolioAccount == null)
            {
                return;
            }
            for (int i = 0; i < quickTable.tableColumns.Count; i++)
            {
                CellStyle style = null;
                switch (i)
                {
                    case 111:
                        style = new CellStyle();
                        style.Kind = 4;
                        break;
                    case 112:
                        style = new CellStyle();
                        style.Kind = 174;
                        style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                        style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                        break;
                }
                if (style != null)
                {
                    row.Cells[i, true].IsEnabled = false;
                    row.Cells[i, true].Style = style;
                }
            }
        }
        
        /// <summary>
        /// Puts the Active header at menu position 0 and Remove at 500; any other key keeps the
        /// base order.
        /// </summary>
        public override int GetMenuIndex(string headerKey)
        {
            if (headerKey == "panel.accounts.Active")
            {
                return 0;
            }

            if (headerKey == "panel.accounts.Remove")
            {
                return 500;
            }
            return base.GetMenuIndex(headerKey);
        }

        
        /// <summary>
        /// Built once by cloning each entry of columns, so GetColumnParams edits entries of this
        /// array, not of columns itself.
        /// </summary>
        private static readonly ColumnParams[] columnParams = columns.Select(p => (ColumnParams) p.Clone()).ToArray();
        
        

        public AccountRow(Account account, SessionSettings sessionSettings, AssetBalance assetBalance, Asset EstimatedCurrency) : base(account, sessionSettings, assetBalance, EstimatedCurrency)
        {
        }
        
        /// <summary>
        /// The panel binds this form as its table's template; it carries no account.
        /// </summary>
        public AccountRow(SessionSettings sessionSettings = null) : base(sessionSettings)
        {
        }
    }
}
