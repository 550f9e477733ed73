/*
 * Represents one strike in an option table with two columns: column 0 holds a per-instance id and
 * column 1 the strike price, optionally followed by a translated put or call word. Ids come from a
 * static counter, column settings are fixed in the static constructor, and the listener methods do
 * nothing.
 */
using AccountsPanel;
using com.TalnoNor.Trading.util;
using Contracts;
using HotKeys;
using Localization;

namespace OptionTraderPanels
{
    public class StrikeRow : ItemBase, IQuickTableItem
    {
        private static int nextId;
        private static readonly QuickTableComparingType[] comparingTypes;
        private static readonly ColumnParams[] columnParams;

        public string ItemId => itemId;
        internal string itemId;

        internal double strike;

        /// <summary>
        /// -1 adds no suffix, 1 adds the put text and any other value adds the call text.
        /// </summary>
        public int putCall;

        public StrikeRow(double strike, SessionSettings sessionSettings, int putCall = -1)
            : base(sessionSettings)
        {
            // The counter is post-incremented, so the first row created gets id "0" and the next
            // gets "1".
            var id = nextId++;
            itemId = id.ToString();
            this.strike = strike;
            this.putCall = putCall;
        }

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        /// <summary>
        /// Indexes other than 0 and 1 throw, since both arrays hold two entries.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return comparingTypes[columnIndex];
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return itemId;
                case 1:
                    return strike;
            }

            return null;
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            if (column == 1)
            {
                var text = string.Empty;
                if (putCall != -1)
                {
                    text = putCall != 1
                        ? $" {Localizer.__n8d65d341c7c2363f50df522e("OptionTraderPanel.Tab.Option chain.call")}"
                        : $" {Localizer.__n8d65d341c7c2363f50df522e("OptionTraderPanel.Tab.Option chain.put")}";
                }

                // For putCall 0 the result is the strike's ToString text, a space and the
                // translated call text; with -1 it is the strike text alone.
                return o + text;
            }

            // Columns other than 0 and 1 have no value and show as an empty string.
            if (o == null)
            {
                return "";
            }

            return o.ToString().ToString();
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        static StrikeRow()
        {
            nextId = 0;
            // Both comparing types stay at the enum's default value.
            comparingTypes = new QuickTableComparingType[2];
            columnParams = new ColumnParams[2]
            {
                new ColumnParams("strikePrice.Name", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.Number, true),
                new ColumnParams("strikePrice.Strike", 70, ColumnAlignment.Left, false, true, true, false, false, 0.0, 30, ColumnFormat.Number, true)
            };
        }
    }
}
