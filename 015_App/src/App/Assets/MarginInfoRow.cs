/*
 * Represents one line of a margin summary table: a parameter name plus current, impact and
 * after-trade portfolio figures, with a group index and a sort index as two more columns that
 * GetColumnParams reports as hidden. getValue hands back raw values, and getColumnLabel formats
 * them. Doubles are formatted through the asset balance as truncated prices, or as percentages
 * when isFormatAsPrice is false. The group column shows the localized group string instead of its
 * index. Listeners are stored without duplicates and are told of changes only when NotifyListeners
 * is called.
 */
using HotKeys;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using Calendar;
using Contracts;
using Localization;
using System;
using System.Collections.Generic;

namespace App.Assets
{
    public class MarginInfoRow : ItemBase, IQuickTableItem
    {
        public string ItemId
        {
            get
            {
                return RowID;
            }
        }

        /// <summary>
        /// The group defaults to "General", and RowID stays null, so ItemId returns null for rows
        /// built this way.
        /// </summary>
        public MarginInfoRow()
            : base(null)
        {
            GroupStr = "General";
            OTableItems = new List<IItemListener>();
        }

        /// <summary>
        /// GroupStr is first set to "General" and then overwritten by the argument, so passing null
        /// leaves the group null. isFormatAsPrice defaults to true.
        /// </summary>
        public MarginInfoRow(string id, 
            RowKey rowKey,
            double RowCurrentPortfolio,
            double RowImpactOnPortfolio,
            double RowAfterTradePortfolio,
            string GroupStr,
            int SortIndex,
            int GroupIndex,
            SessionSettings sessionSettings,
            AssetBalance assetBalance, bool isFormatAsPrice = true)
            : base(sessionSettings)
        {
            this.GroupStr = "General";
            OTableItems = new List<IItemListener>();

            RowID = id;
            RowKey = rowKey;
            this.RowCurrentPortfolio = RowCurrentPortfolio;
            this.RowImpactOnPortfolio = RowImpactOnPortfolio;
            this.RowAfterTradePortfolio = RowAfterTradePortfolio;

            this.GroupStr = GroupStr;
            this.SortIndex = SortIndex;
            this.GroupIndex = GroupIndex;
            this.assetBalance = assetBalance;
            this.isFormatAsPrice = isFormatAsPrice;
        }

        private string RowID;
        private RowKey RowKey;
        private double RowCurrentPortfolio;
        private double RowImpactOnPortfolio;
        private double RowAfterTradePortfolio;
        private AssetBalance assetBalance;
        private bool isFormatAsPrice;
        private string GroupStr;
        private int SortIndex;
        private int GroupIndex;
        private List<IItemListener> OTableItems;

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        /// <summary>
        /// Calls updateItem(this) on each registered listener, in the order they were added.
        /// </summary>
        public void NotifyListeners()
        {
            for (int i = 0; i < OTableItems.Count; i++)
            {
                OTableItems[i].updateItem(this);
            }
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

        /// <summary>
        /// Column 0 is the localized RowID using DateFormatter.Prefix. Columns 1 to 3 are doubles
        /// and columns 4 and 5 are ints. Any other index, or an exception, gives "".
        /// </summary>
        public object getValue(int column)
        {
            try
            {
                switch (column)
                {
                    case 0:
                        return Localizer.GetValue(RowID, DateFormatter.Prefix);
                    case 1:
                        return RowCurrentPortfolio;
                    case 2:
                        return RowImpactOnPortfolio;
                    case 3:
                        return RowAfterTradePortfolio;
                    case 4:
                        return GroupIndex;
                    case 5:
                        return SortIndex;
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
            o = this.getValue(column);
            // The price branch needs a double value, an asset balance, and isFormatAsPrice set.
            // Only the impact column, 2, gets a "+" prefix, and only for values above zero. For
            // example, 12.5 becomes "+" plus the formatted price, while 0 and negative values get
            // no added sign.
            if (o != null && (o is double) && assetBalance != null && isFormatAsPrice)
            {
                double doublevalue = (double)o;
                if (column == 2)
                    return (doublevalue > 0 ? "+" : "") + assetBalance.formatTruncatePrice(doublevalue);
                else return assetBalance.formatTruncatePrice(doublevalue);
            }
            else if (o != null && (o is double) && assetBalance != null && !isFormatAsPrice)
            {
                // Percent mode appends " %" to the shared percent formatter's output. It applies
                // to every double column when an asset balance is present.
                return Utils.GetPercentFormatter().Format((double)o) + " %";
            }
            else if (o != null && (o is int) && column == 4)
            {
                // The group column's value is the int GroupIndex, but its text is the localized
                // GroupStr. The sort column, 5, is also an int and falls through to ToString.
                return Localizer.GetValue(GroupStr, DateFormatter.Prefix);
            }
            else if (o == null)
                return "";
            else return o.ToString();
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < dataTypes.Length)
                return dataTypes[columnIndex];
            else return QuickTableComparingType.NumberOrString;
        }

        /// <summary>
        /// Columns 4 and 5 are flagged Hidden before the params are returned, so they are reported
        /// as hidden whatever their stored flags say.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams param = columnParams[i];
            if (i == 4 || i == 5)
                param.Hidden = true;
            return param;
        }

        /// <summary>
        /// The group and sort indices are compared as numbers, and the first four columns as
        /// strings.
        /// </summary>
        private static QuickTableComparingType[] dataTypes = new QuickTableComparingType[]
        {QuickTableComparingType.String,QuickTableComparingType.String,QuickTableComparingType.String,QuickTableComparingType.String, QuickTableComparingType.Number, QuickTableComparingType.Number};

        /// <summary>
        /// There are six entries, matching the six cases in getValue; the last two carry the group
        /// and sort indices.
        /// </summary>
        private static ColumnParams[] columnParams = new ColumnParams[]
        {
            new ColumnParams("panel.MarginInfo.Parameter",40,ColumnAlignment.Left),
            new ColumnParams("panel.MarginInfo.CurrentPortfolio",40,ColumnAlignment.Left,false,false),
            new ColumnParams("panel.MarginInfo.ImpactOnPortfolio",40,ColumnAlignment.Left,false,false),
            new ColumnParams("panel.MarginInfo.AfterTradePortfolio",40,ColumnAlignment.Left),
            new ColumnParams("Group",80,ColumnAlignment.Left,false,false,true),
            new ColumnParams("SortIndex",80,ColumnAlignment.Left,false,false)
        };
    }
}
