/*
 * Models one row of a seven-column table on top of a HighLowData record and an optional
 * Instrument. getValue returns raw values and getColumnLabel formats them: the change percentage
 * with two decimals, the time through an optional TimeConverter, and the volume through
 * Utils.FormatVolume. GetDataType reads a static array that runs parallel to the static column
 * array, so the two arrays and getValue's switch must keep the same order. A static counter
 * numbers the rows.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using System;

namespace App.HighLowList
{
    using AppContext = global::Charting.AppContext;
    using TableItemBase = Accounts.TableItemBase;
    // ColumnParams(key, width, alignment, ..., kind, ...): these rows name the alignment ColumnKind and the kind ColumnAlignment.
    using ColumnKind = AccountSelection.ColumnAlignment;
    using ColumnAlignment = AccountSelection.ColumnAlignment2;
    public class HighLowTableItem : TableItemBase, ITableItem
    {
        /// <summary>
        /// Captured once from the static counter. ItemId turns it into a string on every read.
        /// </summary>
        private int itemNumber;
        private HighLowData highLowData;
        /// <summary>
        /// May be null. It only supplies a fallback name for column 0.
        /// </summary>
        private Instrument itemInstrument;

        public String ItemId
        {
            get { return itemNumber.ToString(); }
        }

        /// <summary>
        /// Takes the counter value and then increments it, so the first row is numbered 0.
        /// </summary>
        public HighLowTableItem(HighLowData data, Instrument instrument, SessionSettings sessionSettings) : base(sessionSettings)
        {
            itemNumber = itemCounter;
            itemCounter++;

            highLowData = data;
            itemInstrument = instrument;
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    // Column 0 prefers the data's own symbol. When that is null or empty it uses
                    // the instrument's display name, and when there is no instrument either it
                    // uses the localized N/A text.
                    if (!string.IsNullOrEmpty(highLowData.GetSymbol()))
                    {
                        return highLowData.GetSymbol();
                    }
                    else
                    {
                        if (itemInstrument == null)
                        {
                            return Resources.Localizer.GetString("general.N_A");
                        }
                        else
                        {
                            return itemInstrument.DisplayName;
                        }
                    }
                case 1:
                    return highLowData.GetChange();
                case 2:
                    return highLowData.GetChangePercentage();
                case 3:
                    return highLowData.GetLast();
                case 4:
                    return highLowData.GetTime();
                case 5:
                    return highLowData.GetVolume();
                case 6:
                    return highLowData.GetExchangeName();

            }
            // Indexes outside 0 to 6 yield null.
            return null;
        }
        public String getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 2:
                    // The cast unboxes, so GetChangePercentage must return exactly a double,
                    // because a boxed float or decimal would throw. F2 rounds to two decimals, so
                    // 1.2345 shows as 1.23 with the current culture's separator.
                    return ((System.Double)value).ToString("F2");
                case 4:
                    // TimeConverter comes from the base class. Without it only the time of day is
                    // shown, for example 14:05:30.
                    if (TimeConverter == null)
                        return highLowData.GetTime().TimeOfDay.ToString();
                    // The null-conditional chain passes a null cache when the context or the
                    // connection is missing. It does not stop the conversion.
                    return TimeConverter.ConvertTime(highLowData.GetTime(), AppContext.GetInstance()?.Connection?.DCache).ToString();
                case 5:
                    // Gets both the numeric volume and its plain string. The shared
                    // UseVolumeAbbreviation flag picks between the two presentations.
                    return Utils.FormatVolume(((System.Double)value), value.ToString(), Utils.UseVolumeAbbreviation);
            }
            // Columns without a special case print their raw value's ToString.
            return value.ToString();
        }

        #region Listeners

        /// <summary>
        /// Listener registration is accepted and ignored, so a row never sends change
        /// notifications.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {

        }
        public void removeItemListener(IItemListener listener)
        {

        }

        #endregion

        public int ColumnCount()
        {
            return columns.Length;
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        /// <summary>
        /// Indexes comparingTypes directly, so an index outside 0 to 6 throws.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return comparingTypes[columnIndex];
        }

        /// <summary>
        /// Shared by every row for the life of the process and never reset here.
        /// </summary>
        private static int itemCounter = 0;
        /// <summary>
        /// Entry i is the sort type of column i. It must have the same length and order as columns
        /// and as getValue's cases.
        /// </summary>
        private static QuickTableComparingType[] comparingTypes;
        private static ColumnParams[] columns;

        static HighLowTableItem()
        {
            // String for the name, Double for change, percentage and price, DateTime for the time,
            // Double for the volume, and String for the exchange.
            comparingTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.String,
                QuickTableComparingType.Double,
                QuickTableComparingType.Double,
                QuickTableComparingType.Double,
                QuickTableComparingType.DateTime,
                QuickTableComparingType.Double,
                QuickTableComparingType.String,
            };

            // The first argument is each column's key. The order here fixes the column indexes
            // used everywhere else in the class.
            columns = new ColumnParams[]
            {
                new ColumnParams("panel.watchlist.Instrument",
                                 40,
                                 ColumnKind.LEFT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Instrument,
                                 true),

                new ColumnParams("Externalpanels.HighLowList.Item.Change",
                                 40,
                                 ColumnKind.CENTER,
                                 false,
                                 false,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("Externalpanels.HighLowList.Item.ChangePr",
                                 40,
                                 ColumnKind.CENTER,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("Externalpanels.HighLowList.Item.Price",
                                 40,
                                 ColumnKind.CENTER,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("Externalpanels.HighLowList.Item.Time",
                                 40,
                                 ColumnKind.RIGHT,
                                 false,
                                 true,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 true),

                new ColumnParams("panel.watchlist.Volume",
                                 40,
                                 ColumnKind.CENTER,
                                 false,
                                 false,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 false),

                new ColumnParams("AdditionalProperty.Exchange",
                                 40,
                                 ColumnKind.LEFT,
                                 false,
                                 false,
                                 false,
                                 false,
                                 false,
                                 0.0,
                                 30,
                                 ColumnAlignment.Default,
                                 true)
            };
        }
    }
}
