using System;
using AccountsPanel;
using Contracts;
using HotKeys;
using com.TalnoNor.Trading.util;

namespace NetTrader
{
    public partial class TimeZoneTableItem : ItemBase, IQuickTableItem, IDisposable
    {
        /// <summary>
        /// Throws if columnIndex is outside the six-slot columnTypes array, which the static
        /// constructor fills with default values.
        /// </summary>
        public override QuickTableComparingType GetDataType(Int32 columnIndex)
        {
            return columnTypes[columnIndex];
        }
        ///<summary><para>The quick item id.</para></summary>
        public string ItemId
        {
            get
            {
                return itemId;
            }
        }
        ///<summary><para>Returns count of project's columns.</para></summary>
        public int ColumnCount()
        {
            // Two columns: the use-time-zone check box and the time zone name.
            return columnParams.Length;
        }
        ///<summary><para>Method registers a listener to listen when item's properties are changed.</para><param name="listener">The <see cref="IItemListener">IItemListener</see> object that will listen properties changes.</param></summary>
        public void addItemListener(IItemListener listener)
        {
            // Duplicate registrations are ignored, so a listener is notified at most once per
            // change.
            if (!itemListeners.Contains(listener))
                itemListeners.Add(listener);
        }

        ///<summary><para>Method unregisters a listener.</para><param name="listener">The <see cref="IItemListener">IItemListener</see> object to unregister.</param></summary>
        public void removeItemListener(IItemListener listener)
        {
            if (itemListeners.Contains(listener))
                itemListeners.Remove(listener);
        }

        ///<summary><para>Returns value for column.</para><param name="column">Number of column.</param></summary>
        ///<returns>Returns label value for the define columnn.</returns>
        public string getColumnLabel(Int32 column, out Object value)
        {
            // Throws if getValue returns null; for columns 0, 1 and out-of-range indexes it
            // returns a bool, a translation result or an empty string.
            value = getValue(column);
            return value.ToString();
        }

        ///<summary><para>Returns value for column.</para><param name="column">Number of column.</param></summary>
        ///<returns>Returns value for the define column.</returns>
        public Object getValue(Int32 column)
        {
            switch (column)
            {
                // Column 0 is computed from the panel's current selection each time it is read, so
                // it follows changes without item events.
                case 0: return TimeZonesPanel.Instance.SelectedTimeZoneIds.Contains(timeZone.Id);
                case 1: return Utils.TryTranslate(timeZone, null);
                // Any other column gives an empty string rather than throwing, unlike
                // GetColumnParams.
                default: return "";
            }
        }

        ///<summary>Returns the parameters of column.</summary>
        /// <param name="i">index of column.</param>
        public ColumnParams GetColumnParams(Int32 i)
        {
            // Throws for any index other than 0 or 1, since columnParams holds exactly two
            // entries.
            return columnParams[i];
        }

        ///<summary>Releases un managed resources.</summary>
        public void Dispose()
        {
        }

        static TimeZoneTableItem()
        {
            defaultIndex = 0;
            // Sized for six columns although only two column parameter sets exist, so indexes 2 to
            // 5 give default comparing types.
            columnTypes = new QuickTableComparingType[6];
            // Default widths are 85 and 500; the first value in each set is a localization key for
            // the column header.
            columnParams = new ColumnParams[]{new ColumnParams("screen.TimeZoneSelector.table.UseTimeZone", 85, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("screen.TimeZoneSelector.table.TimeZone", 500, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true)};
        }
    }
}
