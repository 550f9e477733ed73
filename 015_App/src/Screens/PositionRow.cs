/*
 * Shows one trading position as a six-column table row, tied to an account and its asset balance.
 * The constructor stores the position and looks up the account's asset balance for the position's
 * side. getValue maps column numbers 0 to 5 to the active flag, quantity, close quantity, account
 * login and two balance figures. getColumnLabel reuses getValue but builds its own text for the
 * balance columns, and FormatTotal adds the currency name to their totals. Static arrays, built
 * once in the static constructor, hold each column's sort type and layout under the same column
 * numbers.
 */
using System;
using System.Windows.Forms;
using Position = OrderTypes.Position2;

namespace Screens
{
    public partial class PositionRow : Accounts.TableItemBase, ITableItem2.ITableItem
    {
        /// <summary>
        /// Shared by every instance and incremented in both constructors, so each row gets the next
        /// number as its id; the third row created in the process gets ItemId "3".
        /// </summary>
        private static int instanceCounter;

        /// <summary>
        /// Sort type for each column, indexed by column number; GetDataType falls back to NUMBER
        /// for indexes past its end.
        /// </summary>
        private static com.TalnoNor.Trading.util.QuickTableComparingType[] columnDataTypes;

        /// <summary>
        /// Layout parameters for each column; its length of six is what ColumnCount reports,
        /// matching getValue's cases 0 to 5.
        /// </summary>
        private static readonly AccountSelection.ColumnParams[] columnParams;

        private string itemId;

        /// <summary>
        /// The check box follows isActive: Checked while the row is active, Unchecked otherwise.
        /// </summary>
        public override CheckState CheckedState
        {
            get
            {
                if (!isActive)
                {
                    return CheckState.Unchecked;
                }
                return CheckState.Checked;
            }
            set
            {
            }
        }

        public string ItemId
        {
            get
            {
                return itemId;
            }
        }

        /// <summary>
        /// Builds a row with no session settings and no position; it is still marked active and
        /// given the next id.
        /// </summary>
        public PositionRow()
            : base(null)
        {
            isActive = true;
            instanceCounter++;
            itemId = instanceCounter.ToString();
        }

        public PositionRow(OrderTypes.Position2 position, bool UseAccCurr, TradeHistory.SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            isActive = true;
            instanceCounter++;
            itemId = instanceCounter.ToString();
            useAccountCurrency = UseAccCurr;
            if (position != null)
            {
                tradePosition = position;
                // When the instrument or account is missing, assetBalance is not assigned here,
                // and columns 4 and 5 then return 0.0 as long as it stays null.
                if (position.GetInstrument() != null && position.GetAccount() != null)
                {
                    // Side 10000 (buy) is passed as the isBuy flag to GetAssetBalanceCorrect.
                    assetBalance = position.GetAccount().GetAssetBalanceCorrect(position.GetInstrument(), position.GetSide() == 10000);
                }
            }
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

        /// <summary>
        /// Returns the raw cell value for a column. Any exception while reading the position is
        /// logged and turned into an empty string, and unknown column numbers also give an empty
        /// string.
        /// </summary>
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        return isActive;
                    // Quantity is the amount times the instrument's lot size unless quantities are
                    // shown in lots; amount 2 with lot size 100000 gives 200000, or 2 in lot mode.
                    case 1:
                        return (SessionSettings.IsQuantityInLots ? 1 : tradePosition.GetInstrument().LotSize) * tradePosition.GetAmount();
                    case 2:
                        return closeQuantity;
                    case 3:
                        return tradePosition.GetAccount().AccountLogin;
                    // Balance in account currency, or converted by the cross price, depending on
                    // useAccountCurrency; 0.0 when the balance or account is missing.
                    case 4:
                        if (assetBalance != null && tradePosition.GetAccount() != null)
                        {
                            if (useAccountCurrency)
                            {
                                return assetBalance.Balance;
                            }
                            return assetBalance.BalanceCrossPrice;
                        }
                        return 0.0;
                    // Current balance from the shared asset-value helper; outside account-currency
                    // mode it is multiplied by getCrossPrice, so 500 at a cross price of 1.2 gives
                    // 600.
                    case 5:
                        if (assetBalance != null && tradePosition.GetAccount() != null)
                        {
                            if (useAccountCurrency)
                            {
                                return com.TalnoNor.Trading.util.Utils.GetAssetValue(Instruments2.AssetField.CurrentBalance, tradePosition.GetAccount(), assetBalance, null);
                            }
                            return com.TalnoNor.Trading.util.Utils.GetAssetValue(Instruments2.AssetField.CurrentBalance, tradePosition.GetAccount(), assetBalance, null) * assetBalance.getCrossPrice();
                        }
                        return 0.0;
                    default:
                        return "";
                }
            }
            catch (Exception exc)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exc);
                return "";
            }
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            // Balance columns get their label from the asset's own price formatting instead of
            // value.ToString(), so the text can differ from the raw value used for sorting and
            // totals. Column 4's label formats the same Balance or BalanceCrossPrice figure that
            // getValue returns.
            if (column == 4)
            {
                if (assetBalance != null && tradePosition.GetAccount() != null)
                {
                    return assetBalance.formatTruncatePrice(useAccountCurrency ? assetBalance.Balance : assetBalance.BalanceCrossPrice);
                }
                return "0.0";
            }
            // In account-currency mode, column 5 is formatted directly by the helper; otherwise
            // the converted value already returned by getValue is formatted as a price.
            if (column == 5)
            {
                if (assetBalance != null && tradePosition.GetAccount() != null)
                {
                    return useAccountCurrency ? com.TalnoNor.Trading.util.Utils.FormatAssetValue(Instruments2.AssetField.CurrentBalance, tradePosition.GetAccount(), assetBalance, null) : assetBalance.formatTruncatePrice((double)value);
                }
                return "0.0";
            }
            // Other columns use plain ToString, and a null value gives an empty label.
            if (value == null)
            {
                return "";
            }
            return value.ToString();
        }

        /// <summary>
        /// Looks up the column's sort type: columns 0 and 3 give METHOD, column 2 gives NUMBER, and
        /// any index of 6 or more gives NUMBER.
        /// </summary>
        public override com.TalnoNor.Trading.util.QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < columnDataTypes.Length)
            {
                return columnDataTypes[columnIndex];
            }
            return com.TalnoNor.Trading.util.QuickTableComparingType.NUMBER;
        }

        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        /// <summary>
        /// Totals of the two balance columns get a space and the currency name added after whatever
        /// text the base class produces; other columns keep the base text unchanged.
        /// </summary>
        public override string FormatTotal(double result, int column)
        {
            string text = base.FormatTotal(result, column);
            if (column == 4 || column == 5)
            {
                return text + " " + currencyName;
            }
            return text;
        }

        /// <summary>
        /// Runs once before first use, resetting the counter and building both column tables.
        /// Entries in the two arrays must stay in the same column order as getValue's cases.
        /// </summary>
        static PositionRow()
        {
            instanceCounter = 0;
            columnDataTypes = new com.TalnoNor.Trading.util.QuickTableComparingType[6]
            {
                com.TalnoNor.Trading.util.QuickTableComparingType.METHOD, com.TalnoNor.Trading.util.QuickTableComparingType.NUMBER, com.TalnoNor.Trading.util.QuickTableComparingType.NUMBER, com.TalnoNor.Trading.util.QuickTableComparingType.METHOD, com.TalnoNor.Trading.util.QuickTableComparingType.NUMBER, com.TalnoNor.Trading.util.QuickTableComparingType.NUMBER
            };
            columnParams = new AccountSelection.ColumnParams[6]
            {
                new AccountSelection.ColumnParams("panel.MamManagerPanel.account.Active", 45, AccountSelection.ColumnAlignment.CHECKBOX, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.CENTER, true),
                new AccountSelection.ColumnParams("panel.MamManagerPanel.account.Qty", 70, AccountSelection.ColumnAlignment.TEXT, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.CENTER, true),
                new AccountSelection.ColumnParams("panel.MamManagerPanel.account.closeQty", 70, AccountSelection.ColumnAlignment.TEXT, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.CENTER, true),
                new AccountSelection.ColumnParams("panel.MamManagerPanel.account.Account", 70, AccountSelection.ColumnAlignment.CHECKBOX, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.CENTER, true),
                new AccountSelection.ColumnParams("panel.MamManagerPanel.account.Balance", 70, AccountSelection.ColumnAlignment.TEXT, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.CENTER, true),
                new AccountSelection.ColumnParams("panel.accounts.CurBalance", 70, AccountSelection.ColumnAlignment.TEXT, true, true, false, false, false, 0.0, 30, AccountSelection.ColumnAlignment2.CENTER, true)
            };
        }
    }
}
