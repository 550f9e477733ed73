/*
 * Wraps one economic-calendar event as a row for a quick table, turning its date, country, period,
 * name, importance and figures into ten column values and display labels. Ten-entry static arrays
 * built once in the static constructor give each column's sort type and layout. The item listens
 * to the calendar's Changed event, moves the callback onto the UI thread when needed, and then
 * tells each registered listener to refresh the row. Dispose detaches that event handler.
 */
using System;
using System.Collections.Generic;
using Ui2;
using HotKeys;
using Calendar;
using Localization;
using Contracts;
using com.TalnoNor.Trading.util;
using IEconomicCalendar = OrderTypes.EconomicEventMessage;


namespace OrderEntry
{
    public class CalendarTableItem : Accounts.TableItemBase, ITableItem2.ITableItem, IDisposable
    {

        /// <summary>
        /// Shared by all instances and raised by each constructor, so every item gets a distinct
        /// ItemId; for example, the third item built gets "3".
        /// </summary>
        private static int instanceCounter;

        /// <summary>
        /// Listeners are told about changes in the order they were added; addItemListener keeps out
        /// duplicates.
        /// </summary>
        private List<IItemListener> listeners;

        /// <summary>
        /// One entry per column, filled by the static constructor; GetDataType returns NONE for
        /// indexes past the end.
        /// </summary>
        private static QuickTableComparingType[] dataTypes;

        private static ColumnParams[] columnParams;

        private string customLabel;

        private string itemId;

        private IEconomicCalendar calendar;

        public string CustomLabel
        {
            get { return customLabel; }
            set { customLabel = value; }
        }

        public string ItemId
        {
            get
            {
                return itemId;
            }
        }

        private string[] headers;

        private bool isVisible;

        /// <summary>
        /// The old calendar's handler is always removed first. A null value keeps the current
        /// calendar and attaches the handler to it again, so null does not detach; Dispose does
        /// that. Removing with a new delegate works because delegates compare equal when they wrap
        /// the same target and method.
        /// </summary>
        public IEconomicCalendar Calendar
        {
            get { return calendar; }
            set
            {
                if (calendar != null)
                    calendar.Changed -= new EventHandler(OnCalendarUpdated);
                if (value != null)
                    calendar = value;
                if (calendar != null)
                    calendar.Changed += new EventHandler(OnCalendarUpdated);

            }
        }

        /// <summary>
        /// Passes null session settings to the base class and has no calendar until Calendar is
        /// set; until then getValue gives the empty defaults.
        /// </summary>
        public CalendarTableItem()
            : base(null)
        {
            listeners = new List<IItemListener>();
            headers = new string[0];
            ++instanceCounter;
            itemId = instanceCounter.ToString();
        }

        public CalendarTableItem(IEconomicCalendar economicCalendar, SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            listeners = new List<IItemListener>();
            headers = new string[0];
            ++instanceCounter;
            itemId = instanceCounter.ToString();
            // Goes through the property so the Changed handler is attached.
            Calendar = economicCalendar;
        }


        /// <summary>
        /// Detaches the handler and clears the calendar, so the item no longer reacts to changes. A
        /// second call does nothing because calendar is already null.
        /// </summary>
        public void Dispose()
        {
            if (calendar != null)
            {
                calendar.Changed -= new EventHandler(OnCalendarUpdated);
                calendar = null;
            }
        }

        /// <summary>
        /// The Changed event can be raised off the UI thread. If the UI control needs Invoke, the
        /// same handler is queued on that thread with BeginInvoke and runs again there, where
        /// InvokeRequired is false, so listeners are then told. Without an app context or UI
        /// control, listeners are told on the calling thread.
        /// </summary>
        private void OnCalendarUpdated(object sender, EventArgs e)
        {
            if (Charting.AppContext.Instance != null && Bindings2.ComboBoxHelper.UiThreadControl != null && Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new EventHandler(OnCalendarUpdated), new object[] { sender, e });
            }
            else
            {
                fireUpdate();
            }
        }

        public virtual void fireUpdate()
        {
            if (listeners == null)
            {
                return;
            }
            // Indexed loop over the live list; each listener gets this item so it can redraw this
            // row.
            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].updateItem(this);
            }
        }

        /// <summary>
        /// Always ten, the length of the static column table.
        /// </summary>
        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        /// <summary>
        /// Removing a listener that was never added is a no-op.
        /// </summary>
        public void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < dataTypes.Length)
            {
                return dataTypes[columnIndex];
            }
            return QuickTableComparingType.NONE;
        }


        /// <summary>
        /// Columns 0 and 1 both give the raw event DateTime; getColumnLabel formats one as a full
        /// date-time and the other as a short time. With no calendar, date columns give
        /// DateTime.MinValue and the others give an empty string, as do any unknown indexes.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    {
                        return calendar != null ? calendar.Date : DateTime.MinValue;
                    }
                case 1:
                    {
                        return calendar != null ? calendar.Date : DateTime.MinValue;
                    }
                case 2:
                    {
                        if (calendar != null)
                        {
                            return calendar.Country;
                        }
                        return "";
                    }
                case 3:
                    {
                        if (calendar != null)
                        {
                            return calendar.Period;
                        }
                        return "";
                    }
                case 4:
                    {
                        if (calendar != null)
                        {
                            return calendar.EventName;
                        }
                        return "";
                    }
                case 5:
                    {
                        if (calendar != null)
                        {
                            return calendar.Importance;
                        }
                        return "";
                    }
                case 6:
                    {
                        if (calendar != null)
                        {
                            return calendar.Actual;
                        }
                        return "";
                    }
                case 7:
                    {
                        if (calendar != null)
                        {
                            return calendar.Forecast;
                        }
                        return "";
                    }
                case 8:
                    {
                        if (calendar != null)
                        {
                            return calendar.Previous;
                        }
                        return "";
                    }
                case 9:
                    {
                        if (calendar != null)
                        {
                            return calendar.Remark;
                        }
                        return "";
                    }
            }
            return "";
        }

        /// <summary>
        /// The cast to DateTime in cases 0 and 1 is valid because getValue always returns a
        /// DateTime for those columns. MinValue, meaning no calendar, shows as an empty cell.
        /// Formatting uses the current culture. Other columns show their value's ToString, and null
        /// values show as an empty string.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            o = getValue(column);
            if (o == null)
            {
                return "";
            }
            switch (column)
            {
                case 0:
                    {
                        DateTime dateTime = (DateTime)o;
                        return dateTime != DateTime.MinValue ? dateTime.ToString() : "";
                    }
                case 1:
                    {
                        DateTime dateTime2 = (DateTime)o;
                        return dateTime2 != DateTime.MinValue ? dateTime2.ToShortTimeString() : "";
                    }
            }

            if (o == null)
            {
                return "";
            }
            return o.ToString();
        }

        /// <summary>
        /// i must be 0 to 9. Each call for column 1 sets IsTimeColumn on the entry before returning
        /// it.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams quVar = columnParams[i];
            if (i == 1)
            {
                quVar.IsTimeColumn = true;
            }
            return quVar;
        }

        /// <summary>
        /// Reads the headers array, which both constructors set to an empty array; subclasses can
        /// override this to supply header keys.
        /// </summary>
        protected virtual string GetHeaderValue(int column)
        {
            return headers[column];
        }

        /// <summary>
        /// Header text is passed through Translate each time, unlike the column titles, which are
        /// translated once.
        /// </summary>
        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        /// <summary>
        /// Runs once before first use, so column titles are translated in the language active at
        /// that moment. The two date/time columns sort as DOUBLE and are right-aligned; the other
        /// eight do not compare and are left-aligned. The date column is 80 wide and the rest 110.
        /// Both arrays must keep the same order as the cases in getValue.
        /// </summary>
        static CalendarTableItem()
        {
            instanceCounter = 0;
            dataTypes = new QuickTableComparingType[] {
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.DOUBLE,
                QuickTableComparingType.NONE,
                QuickTableComparingType.NONE,
                QuickTableComparingType.NONE,
                QuickTableComparingType.NONE,
                QuickTableComparingType.NONE,
                QuickTableComparingType.NONE,
                QuickTableComparingType.NONE,
                QuickTableComparingType.NONE
            };
            columnParams = new ColumnParams[] {
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Date"), 80, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Time"), 110, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Country"), 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Period"), 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Event"), 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Importance"), 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Actual"), 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Forecast"), 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Previous"), 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
                new ColumnParams(Charting.Localization2.Translate("EconomicCalendar.Remark"), 110, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnAlignment2.None, true),
            };
        }



    }


}
