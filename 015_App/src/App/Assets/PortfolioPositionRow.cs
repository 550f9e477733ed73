/*
 * Presents one portfolio position as a seven-column table row, built from an account, an
 * instrument and a quantity into a PortfolioPosition. The columns are symbol, signed quantity,
 * initial and maintenance margin, two columns with empty text, and product type. getValue computes
 * raw values, and getColumnLabel turns them into text, formatting margins through an asset balance
 * taken from the position's account. The quantity depends on the current user's accounting mode:
 * in netting mode it is the position quantity, otherwise quantity times lot size. The row owns the
 * position and disposes of it, and listeners are told of changes only when fireUpdate runs.
 */
using HotKeys;
using OrderEntry;
using com.TalnoNor.Trading.cache;
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using Calendar;
using Contracts;
using Localization;

namespace App.Assets
{
    public class PortfolioPositionRow : ItemBase, IQuickTableItem, IDisposable
    {
        /// <summary>
        /// Builds the PortfolioPosition that every later getter reads from.
        /// </summary>
        public PortfolioPositionRow(Account account, Instrument2 instrument, double quantity, SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            OTableItems = new List<IItemListener>();
            columnKeys = new string[0];
            proto = new PortfolioPosition(account, instrument, quantity);
        }
        
        /// <summary>
        /// Leaves proto null; ItemId dereferences proto directly, so it needs a position to be
        /// present.
        /// </summary>
        public PortfolioPositionRow()
            : base(null)
        {
            OTableItems = new List<IItemListener>();
            columnKeys = new string[0];
        }

        /// <summary>
        /// Disposes of the position once; the null check makes repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (proto != null)
            {
                proto.Dispose();
                proto = null;
            }
        }
        
        public string ItemId
        {
            get
            {
                return proto.id;
            }
        }

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public virtual void addItemListener(IItemListener listener)
        {
            if (!OTableItems.Contains(listener))
                OTableItems.Add(listener);
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (OTableItems.Contains(listener))
                OTableItems.Remove(listener);
        }

        public virtual void fireUpdate()
        {
            for (int i = 0; i < OTableItems.Count; i++)
            {
                OTableItems[i].updateItem(this);
            }
        }

        /// <summary>
        /// Column 5 has no case and returns "". Indices past 6, and any exception raised while
        /// reading the position, also give "".
        /// </summary>
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        return proto.Instrument.DisplayName;
                    case 1:
                        // The sign is +1 when BuySell equals 10000 and -1 otherwise. For example,
                        // quantity 2 with lot size 100 and a BuySell other than 10000 gives -2 in
                        // netting mode and -200 otherwise.
                        return (proto.BuySell == 10000 ? 1 : -1) * (AppContext2.AppContext.CurrentUser().SessionParameters().isAccountingModeNetting() ? proto.Quantity : proto.Quantity * proto.Instrument.LotSize);
                    case 2:
                        return proto.InitialMargin;
                    case 3:
                        return proto.MaintenanceMargin;
                    case 4:
                        return proto.Analyze;
                    case 6:
                        return proto.ProductType;
                }
            }
            catch (Exception ex)
            {
                Utils.ProcessException(ex);
            }
            return "";
        }
        
        public virtual string getColumnLabel(int column, out object o)
        {
            // Columns past the fixed seven that have an extraLabels entry are answered from the
            // base dictionaries before any position data is read.
            if (column >= columnParams.Length && extraLabels.ContainsKey(column)) {
                o = extraValues[column];
                return extraLabels[column];
            }
            o = this.getValue(column);
            AssetBalance assetBalance = null;
            if (proto != null && proto.Account != null)
            {
                // When the position has a quote asset balance and the account type is M, the
                // balance is looked up by that name on the account; otherwise the account's
                // default balance is used. It stays null when the position or its account is null.
                assetBalance = proto.QuoteAssetBalance != null && proto.Account.AccountType == AccountType.M ? proto.Account.GetAssetBalanceByName(proto.QuoteAssetBalance.Name) : proto.Account.assetBalanceDefault;
            }
            // Text is produced only when both the value and the position are present; otherwise
            // the result is "".
            if (o != null && proto != null)
            {
                switch (column)
                {
                    case 0:
                        return proto.Instrument.DisplayName;
                    case 1:
                        // The quantity text is recomputed from the position instead of taken from
                        // o, with "+" or "-" chosen by the same BuySell test. For example, 2 lots
                        // of size 100 outside netting mode give "+200" or "-200".
                        return (proto.BuySell == 10000 ? "+" : "-") + (AppContext2.AppContext.CurrentUser().SessionParameters().isAccountingModeNetting() ? proto.Quantity.ToString() : (proto.Quantity * proto.Instrument.LotSize).ToString());
                    case 2:
                        // Without an asset balance, the margin falls back to the double's plain
                        // ToString.
                        if (assetBalance == null)
                            return o.ToString();
                        return assetBalance.formatTruncatePrice((double)o);
                    case 3:
                        if (assetBalance == null)
                            return o.ToString();
                        return assetBalance.formatTruncatePrice((double)o);
                    case 4:
                        // Column 4 still carries Analyze in o, but its text is empty; column 5 has
                        // empty text as well.
                        return "";
                    case 5:
                        return "";
                    case 6:
                        // o is cast to ProductType, so column 6 relies on getValue returning the
                        // position's ProductType.
                        return NumberFormat.getProductTypeLiteral(proto.Instrument, (ProductType)o);
                    default:
                        // This reaches columns past 6 without extra labels, where getValue gives
                        // "" and so the text is "" too.
                        if (o == null)
                            return "";
                        else return o.ToString();
                }
            }
            return "";
        }

        protected virtual string GetHeaderValue(int column)
        {
            return columnKeys[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Localizer.GetValue(GetHeaderValue(column));
        }
        private PortfolioPosition proto = null;
        private List<IItemListener> OTableItems;
        private string[] columnKeys;

        public bool IsEnabled
        {
            get { return _isAllSelected; }
            set { _isAllSelected = value; }
        }
        private bool _isAllSelected = false;

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < dataTypes.Length)
                return dataTypes[columnIndex];
            else return QuickTableComparingType.NumberOrString;
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        /// <summary>
        /// There are seven entries in column order. The product type column compares as a number,
        /// and the analyse and remove columns compare as strings.
        /// </summary>
        private static QuickTableComparingType[] dataTypes = new QuickTableComparingType[]
        {QuickTableComparingType.String, QuickTableComparingType.NumberOrString, QuickTableComparingType.NumberOrString, QuickTableComparingType.NumberOrString, QuickTableComparingType.String, QuickTableComparingType.String,QuickTableComparingType.Number};

        /// <summary>
        /// The order of these entries is the column order used by both switches above, and the
        /// array length is what ColumnCount returns.
        /// </summary>
        private static ColumnParams[] columnParams = new ColumnParams[]
        {
            new ColumnParams("panel.MarginInfo.PortfolioPositions.Symbol",40,ColumnAlignment.Left),
            new ColumnParams("panel.MarginInfo.PortfolioPositions.Quantity",40,ColumnAlignment.Right),
            new ColumnParams("panel.MarginInfo.PortfolioPositions.InitialMargin",40,ColumnAlignment.Right,false,false),
            new ColumnParams("panel.MarginInfo.PortfolioPositions.MaintainceMargin",40,ColumnAlignment.Right,false,false),
            new ColumnParams("panel.MarginInfo.PortfolioPositions.Analyse",40,ColumnAlignment.Left),
            new ColumnParams("panel.MarginInfo.PortfolioPositions.Remove",40,ColumnAlignment.Left),
            new ColumnParams("panel.MarginInfo.PortfolioPositions.ProductType",40,ColumnAlignment.Left)
        };

    }

}                                                       
