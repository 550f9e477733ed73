/*
 * Shows one high/low record as a seven-column quick table row, optionally backed by an instrument
 * given at construction. getValue returns the raw value for each column, and for the instrument
 * column it falls back from the record's symbol to the instrument's display name and then to
 * translated N/A. getColumnLabel formats that value, converting the time through the session
 * settings when they exist. GetDataType reads a parallel seven-entry array, so the columns, the
 * value switch and the types share one index order.
 */
using com.TalnoNor.Trading.util;
using Accounts;
using AccountSelection;
using System;
using Resources;
using ITableItem2;

namespace App.HighLowList
{
    public class HighLowItem : TableItemBase, ITableItem2.ITableItem
    {
        /// <summary>
        /// Shared counter that gives each new item the next integer id, starting at 0.
        /// </summary>
        private static int nextId;
        private readonly int itemId;
        public string ItemId => itemId.ToString();

        private readonly HighLowData highLow;
        private readonly global::Trading.Orders.IInstrument fallbackInstrument;

        public HighLowItem(HighLowData data, global::Trading.Orders.IInstrument instrument, TradeHistory.SessionSettings sessionSettings) : base(sessionSettings)
        {
            itemId = nextId;
            nextId++;
            highLow = data;
            fallbackInstrument = instrument;
        }

        /// <summary>The high/low entry the row shows, and the instrument it was built with (may be null).</summary>
        public HighLowData Data => highLow;

        public global::Trading.Orders.IInstrument Instrument => fallbackInstrument;

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    // A null or empty symbol uses the instrument's display name, and with no
                    // instrument either the cell shows translated N/A.
                    if (!String.IsNullOrEmpty(highLow.Symbol))
                        return highLow.Symbol;
                    if (fallbackInstrument == null)
                        return global::Charting.Localization2.Translate("general.N_A");
                    return fallbackInstrument.DisplayName;

                case 1: return highLow.Change;
                case 2: return highLow.ChangePercentage;
                case 3: return highLow.Last;
                case 4: return highLow.Time;
                case 5: return highLow.Volume;
                case 6: return highLow.GetExchangeName();
                default: return null;
            }
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch(column)
            {
                case 2:
                    // The unboxing cast needs ChangePercentage to be boxed as a double; "F2"
                    // rounds to two decimals, so 3.456 shows as 3.46.
                    return ((double)value).ToString("F2");

                case 4:
                    // Without session settings only the raw time of day is shown. With them, the
                    // full converted local date and time is shown using the current user session's
                    // DCache, which is passed as null when there is no current session.
                    if (SessionSettings is null)
                        return highLow.Time.TimeOfDay.ToString();
                    return SessionSettings.ToLocalTime(highLow.Time, global::Charting.UserSession.Current?.DCache).ToString();

                // Passes both the double value and its default text, together with the shared
                // AbbreviateVolumes setting; the cast requires Volume to be boxed as a double.
                case 5: return Utils.FormatVolume((double)value, value.ToString(), com.TalnoNor.Trading.util.Utils.AbbreviateVolumes);

                default:
                    return value.ToString();
            }
        }

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }
        private static readonly ColumnParams[] columns = new ColumnParams[]{
            new ColumnParams("panel.watchlist.Instrument", 40, ColumnAlignment.STRING, false, true, false, false, false, 0.0, 30, ColumnAlignment2.straight, true),
            new ColumnParams("Externalpanels.HighLowList.Item.Change", 40, ColumnAlignment.INTEGER, false, false, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("Externalpanels.HighLowList.Item.ChangePr", 40, ColumnAlignment.INTEGER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("Externalpanels.HighLowList.Item.Price", 40, ColumnAlignment.INTEGER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("Externalpanels.HighLowList.Item.Time", 40, ColumnAlignment.CENTER, false, true, false, false, false, 0.0, 30, ColumnAlignment2.none, true),
            new ColumnParams("panel.watchlist.Volume", 40, ColumnAlignment.INTEGER, false, false, false, false, false, 0.0, 30, ColumnAlignment2.none, false),
            new ColumnParams("AdditionalProperty.Exchange", 40, ColumnAlignment.STRING, false, false, false, false, false, 0.0, 30, ColumnAlignment2.none, true)
        };

        public int ColumnCount() => columns.Length;

        public ColumnParams GetColumnParams(int i) => columns[i];
        private static readonly QuickTableComparingType[] dataTypes = new QuickTableComparingType[] { 
            QuickTableComparingType.STRING,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.DATE,
            QuickTableComparingType.NUMERIC,
            QuickTableComparingType.STRING
        };

        /// <summary>
        /// This is a direct lookup: columnIndex must be 0 to 6, or IndexOutOfRangeException is
        /// thrown.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex) => dataTypes[columnIndex];
    }
}
