/*
 * Represents one row of a quick table showing economic-calendar data: ten columns whose values are
 * read from the attached Orders2.__ndded8a14816a9a984f65b710 object, turned into labels by
 * getColumnLabel and described by a static column-parameter table. Assigning EconomicCalendar
 * passes OnEconomicCalendarUpdated to one method of the old calendar and then to another method of
 * the new one. When that handler runs, it moves itself to the thread of av.ControlUtils.athp if
 * needed and then calls fireUpdate, which calls updateItem on every registered listener. Dispose
 * hands the handler back to the calendar and drops it, after which every column label reads as
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.TalnoNor.Trading.util;

namespace AccountDetails2
{
    /// <summary>
    /// Base class for informational items
    /// </summary>
    public class EconomicCalendarItem : BasketPanel.QuickTableRowBase, BasketInterfaces.__ne5670adeff6bfd89b6977ab2, IDisposable
    {
        /// <summary>
        /// Column indexes used by getValue and getColumnLabel. They must stay in step with the
        /// order of columnParams and columnDataTypes, so ITime (1) is the second entry in both.
        /// </summary>
        private const int IColumnV = 0;
        private const int ITime = 1;
        private const int ICountry = 2;
        private const int IPeriod = 3;
        private const int IEvent = 4;
        private const int IImportance = 5;
        private const int IActual = 6;
        private const int IForecast = 7;
        private const int IPrevious = 8;
        private const int IRemark = 9;

        /// <summary>
        /// Shared by every instance and increased in each constructor, so the first item created
        /// gets ItemId "1", the second "2", and so on. Ids are not reused after Dispose.
        /// </summary>
        private static uint itemCounter = 0;
        private string note;

        public string Note {
            get { return note; }
            set { note = value; }
        }

        private string itemId;

        public string ItemId {
            get { return itemId; }
        }

        private Orders2.__ndded8a14816a9a984f65b710 calendar;
        public Orders2.__ndded8a14816a9a984f65b710 EconomicCalendar {
            get { return calendar; }
            // The handler is passed to __n3422c89140e6eadd3b69dd17 on the calendar held before the
            // assignment, and then to __n5aa936d0326be3550fa8d303 on the calendar held after it. A
            // replaced calendar therefore gets the first call and the new one the second.
            set {
                if (calendar != null) {
                    calendar.__n3422c89140e6eadd3b69dd17(OnEconomicCalendarUpdated);
                }
                if (value != null) {
                    calendar = value; 
                }
                if (calendar != null) {
                    calendar.__n5aa936d0326be3550fa8d303(OnEconomicCalendarUpdated);
                }
            }
        }

        /// <summary>
        /// Leaves calendar null, so until EconomicCalendar is assigned every date column yields
        /// DateTime.MinValue and every text column an empty string.
        /// </summary>
        public EconomicCalendarItem() : base(null)
        {
            itemCounter++;
            itemId = itemCounter.ToString(CultureInfo.CurrentCulture);
        }

        public EconomicCalendarItem(
            Orders2.__ndded8a14816a9a984f65b710 economicCalendar,
            Session.SessionSettings sessionSettings) : base(sessionSettings)
        {
            itemCounter++;
            itemId = itemCounter.ToString(CultureInfo.CurrentCulture);
            // Goes through the property rather than the field, so the update handler is also
            // passed to the calendar.
            EconomicCalendar = economicCalendar;
        }

        /// <summary>
        /// Releases resourses
        /// </summary>
        public void Dispose()
        {
            // The null check makes a second Dispose do nothing. Registered listeners are left in
            // place.
            if (calendar != null) {
                calendar.__n3422c89140e6eadd3b69dd17(OnEconomicCalendarUpdated);
                calendar = null;
            }
        }

        private void OnEconomicCalendarUpdated(object sender, EventArgs e)
        {
            // When athp reports a call from another thread, the same handler is queued on athp's
            // thread with the original sender and arguments, and this call returns. The queued
            // call then finds InvokeRequired false and reaches fireUpdate. If the AppContext call
            // or athp yields null, listeners are notified on the calling thread.
            if (Session.AppContext.__n8ceecee6df540fa968839fd6() != null && av.ControlUtils.athp != null &&
                av.ControlUtils.athp.InvokeRequired)
            {
                av.ControlUtils.athp.BeginInvoke(new EventHandler(OnEconomicCalendarUpdated), new[] { sender, e });
                return;
            }
            fireUpdate();
        }

        private List<AccountSelection.IItemListener> listeners = new List<AccountSelection.IItemListener>();

        /// <summary>
        /// Notify listeners
        /// </summary>
        public virtual void fireUpdate()
        {
            if (listeners == null)
            {
                return;
            }
            // The loop runs over a copy taken before the first call. A listener that removes
            // itself during updateItem does not make the next listener be skipped, and a listener
            // added during the loop is first notified on the next update.
            var snapshot = listeners.ToArray();
            for (var i = 0; i < snapshot.Length; i++)
            {
                snapshot[i].updateItem(this);
            }
        }

        #region TableItem Members

        /// <summary>
        /// Number of columns
        /// </summary>
        /// <returns></returns>
        public int ColumnCount()
        {
            // Always 10, the number of entries in columnParams.
            return columnParams.Length;
        }

        /// <summary>
        /// Add item listener
        /// </summary>
        /// <param name="listener"></param>
        public void addItemListener(AccountSelection.IItemListener listener)
        {
            // The Contains check keeps a listener from being stored twice, so it is notified once
            // per update however often it is added.
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void removeItemListener(AccountSelection.IItemListener listener)
        {
            // Removing a listener that was never added does nothing.
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Only the first two columns (date and time) compare as DateTime; the other eight compare
        /// as text.
        /// </summary>
        private static readonly QuickTableComparingType[] columnDataTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.DateTime,
            QuickTableComparingType.DateTime,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String,
            QuickTableComparingType.String
        };

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Indexes of 10 or more fall back to String. A negative index throws
            // IndexOutOfRangeException from the array access.
            if (columnIndex < columnDataTypes.Length)
            {
                return columnDataTypes[columnIndex];
            }
            return QuickTableComparingType.String;
        }

        /// <summary>
        /// Returns Value
        /// </summary>
        /// <param name="column">ColumnIndex</param>
        /// <returns>Text value</returns>
        public object getValue(int column)
        {
            // Columns 0 and 1 both return the same calendar value and differ only in how
            // getColumnLabel formats it. For example, column 5 with no calendar gives "", and an
            // unknown index such as 12 also gives "".
            switch (column)
            {
                case IColumnV:
                    return calendar != null ? calendar.__n24106844725c1145b23bd368() : DateTime.MinValue;
                case ITime:
                    return calendar != null ? calendar.__n24106844725c1145b23bd368() : DateTime.MinValue;
                case ICountry:
                    return calendar == null ? "" : calendar.__n0ff38b626f584174fd8373dc();
                case IPeriod:
                    return calendar == null ? "" : calendar.__na7945d589cd68a506c1ea499();
                case IEvent:
                    return calendar == null ? "" : calendar.__n6f45bb1f64dbee8060831a99();
                case IImportance:
                    return calendar == null ? "" : calendar.__n0bcdfb0c75f06bcb41231d48();
                case IActual:
                    return calendar == null ? "" : calendar.__n9228f4096e0b84734b0a312d();
                case IForecast:
                    return calendar == null ? "" : calendar.__nde95d2d750d35f34241955f7();
                case IPrevious:
                    return calendar == null ? "" : calendar.__nc38703833a6d2cbdfabdfb5d();
                case IRemark:
                    return calendar == null ? "" : calendar.__ne1e9a072f6bb7b8f9ad0443c();
            }
            return "";
        }

        /// <summary>
        /// Retuns column label
        /// </summary>
        /// <param name="column">Column index</param>
        /// <param name="value">Cell value</param>
        /// <returns>CellLable as string</returns>
        public virtual string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            // Only a text column can yield null here, since the date columns always produce a
            // DateTime.
            if (value == null)
            {
                return "";
            }
            switch (column)
            {
                case IColumnV:
                {
                    // The cast holds because getValue returns a boxed DateTime for columns 0 and
                    // 1. MinValue, the value used when there is no calendar, is shown as blank.
                    var val = (DateTime) value;
                    if (val == DateTime.MinValue)
                    {
                        return "";
                    }
                    // The date column shows the full date and time in the current culture's
                    // default format.
                    return val.ToString(CultureInfo.CurrentCulture);
                }
                case ITime:
                {
                    var val = (DateTime) value;
                    if (val == DateTime.MinValue)
                    {
                        return "";
                    }
                    // The time column uses the current culture's short time pattern, so only the
                    // time part appears.
                    return val.ToShortTimeString();
                }
            }

            // Text columns show the string returned by the calendar as it is.
            return value.ToString();
        }

        /// <summary>
        /// Returns parameters for named column
        /// </summary>
        /// <param name="i">Index of column</param>
        /// <returns>Column params</returns>
        public AccountSelection.ColumnParams GetColumnParams(int i)
        {
            // Only the time column gets itz set to true before it is returned. An index outside 0
            // to 9 throws IndexOutOfRangeException.
            AccountSelection.ColumnParams cp = columnParams[i];
            if (i == ITime)
            {
                cp.itz = true;
            }
            return cp;
        }

        /// <summary>
        /// One entry per column in index order. The date column is 80 wide and the rest are 110.
        /// Date and time are right-aligned and the rest left-aligned. Each header text comes from
        /// passing an "EconomicCalendar.*" key to __n01c83de7c1aac08453d55a2f.
        /// </summary>
        private static readonly AccountSelection.ColumnParams[] columnParams = new AccountSelection.ColumnParams[]
        {
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Date"), 80, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Time"), 110, AccountSelection.ColumnAlignment.Right, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Country"), 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Period"), 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Event"), 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Importance"), 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Actual"), 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Forecast"), 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Previous"), 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true),
            new AccountSelection.ColumnParams(Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f("EconomicCalendar.Remark"), 110, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.Left, true)
        };

        /// <summary>
        /// Returns name of column
        /// </summary>
        /// <param name="column">The column index</param>
        /// <returns>Column value name</returns>
        /// <exception cref="IndexOutOfRangeException"></exception>
        protected virtual string GetHeaderValue(int column)
        {
            // headerValues is empty, so this base version throws IndexOutOfRangeException for
            // every column index, as the exception tag states.
            return headerValues[column];
        }

        private readonly string[] headerValues = new string[0];

        /// <summary>
        /// Returns lable of column
        /// </summary>
        /// <param name="column">Column index</param>
        /// <returns>Column lable</returns>
        protected virtual string GetHeaderColumnLabel(int column)
        {
            // Passes the header value to the same method that builds the column labels, so this
            // throws whenever GetHeaderValue does.
            return Globals.__ncfbf4520ddaead025cb19016.__n01c83de7c1aac08453d55a2f(GetHeaderValue(column));
        }

        #endregion

        #region Sortable Members

        private bool isSelected;

        /// <summary>
        /// Only stored and returned; nothing in this class reads it.
        /// </summary>
        public bool IsSelected {
            get { return isSelected; }
            set { isSelected = value; }
        }
        #endregion
    }
}
