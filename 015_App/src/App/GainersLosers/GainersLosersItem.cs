/*
 * Presents one gainers/losers parameter record as a five-column quick table row. getValue returns
 * each column's raw value, with missing volume and minimum change turned into NaN, and
 * getColumnLabel formats that value for display. GetDataType gives the comparison type from a
 * parallel array, so the column table, the value switch and the type array share one index order.
 * The row is built without session settings and ignores item listeners.
 */
using ITableItem2;
using Accounts;
using AccountSelection;
using com.TalnoNor.Trading.util;
using System.Collections.Generic;
using System.Text;
using GainersLosersData = AlgorithmSettings.GainersLosersParameters;

namespace App.GainersLosers
{
    public class GainersLosersItem : TableItemBase, ITableItem
    {
        /// <summary>
        /// Shared counter: each new item stores the current value as its id and then increments it,
        /// starting at 0.
        /// </summary>
        private static int nextId;
        private readonly int itemId;
        public string ItemId => itemId.ToString();

        private readonly GainersLosersData entry;

        public GainersLosersItem(GainersLosersData data) : base(null)
        {
            itemId = nextId;
            nextId++;
            entry = data;
        }

        /// <summary>
        /// The row's instrument as the panel links and reselects it: the record's tradable id, the route
        /// (exchange code) it trades on and its symbol.
        /// </summary>
        public GainersLosersTradable Tradable => new GainersLosersTradable((int)entry.AlgorithmId, entry.Interval, entry.Name);

        public object getValue(int column)
        {
            switch (column)
            {
                case 0: return entry.Name;
                case 1: return entry.Threshold;
                // Nullable values become NaN so the numeric sort type always receives a double and
                // the label can tell a missing value apart.
                case 2: return entry.Volume.GetValueOrDefault(double.NaN);
                case 3: return entry.Market;
                case 4: return entry.MinimumChange.GetValueOrDefault(double.NaN);
                default: return string.Empty;
            }
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 2:
                    // The unboxing casts rely on getValue returning a double for these columns.
                    // "N" uses the current culture's group separators and two decimals, so 12345.6
                    // shows as 12,345.60 under en-US.
                    if (!double.IsNaN((double)value))
                        return ((double)value).ToString("N");
                    return global::Charting.Localization2.Translate("general.N_A");

                case 4:
                    // Unlike column 2, the minimum change is printed unformatted, and NaN shows as
                    // translated N/A.
                    if(!double.IsNaN((double)value))
                        return value.ToString();
                    return global::Charting.Localization2.Translate("general.N_A");

                default: return value.ToString();
            }
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        private static readonly ColumnParams[] columns = new ColumnParams[]{
            new ColumnParams("AdditionalProperty.Symbol", 40, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
            new ColumnParams("Externalpanels.GainersLosersList.Item.Change", 40, ColumnAlignment.INTEGER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.clockwiseArrow, true),
            new ColumnParams("Externalpanels.GainersLosersList.Item.Volume", 40, ColumnAlignment.INTEGER, false, false, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
            new ColumnParams("AdditionalProperty.Exchange", 40, ColumnAlignment.STRING, false, false, true, true, false, 0.0, 30, ColumnAlignment2.none, true),
            new ColumnParams("Externalpanels.GainersLosersList.Item.Last", 40, ColumnAlignment.INTEGER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.crossAlphaOffArrow, true)
        };

        public int ColumnCount() => columns.Length;

        public ColumnParams GetColumnParams(int i) => columns[i];

        private static readonly QuickTableComparingType[] dataTypes = new QuickTableComparingType[] {
            QuickTableComparingType.STRING,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.STRING,
            QuickTableComparingType.NUMERIC,
        };
        /// <summary>
        /// This is a direct array lookup: columnIndex must be 0 to 4, otherwise
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex) => dataTypes[columnIndex];
    }
}
