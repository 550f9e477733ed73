/*
 * Shows one log entry as a four-column table row. The full constructor stores the entry, its data
 * cache and the row colours. getValue derives each column from the entry: type name, time
 * converted to local, translated action and flattened display text. getColumnLabel turns those
 * values into display strings. ResetColors writes the stored colours back onto the whole row or
 * onto chosen cells.
 */
using System;
using System.Collections;
using System.Drawing;
using AccountSelection;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using ITableItem2;
using Resources;
using AlertMessage = OrderTypes.LogEntry;

namespace Accounts
{
    public partial class EventLogItem : TableItemBase, ITableItem
    {
        /// <summary>
        /// Indexed by column number; any column past the fourth sorts as double through
        /// GetDataType.
        /// </summary>
        private static readonly QuickTableComparingType[] orderTypes;
        private static readonly ColumnParams[] columns;

        private readonly ArrayList listeners = new ArrayList();
        private readonly string[] headerValues = new string[0];
        private readonly string itemId = "";
        /// <summary>
        /// Only the full constructor sets this; getValue reads it for every fixed column.
        /// </summary>
        private AlertMessage fEvent;
        private TradeHistory.DataCache2 fDatacache;
        /// <summary>
        /// Both colours stay Color.Empty unless the full constructor sets them, and ResetColors
        /// applies them as they are.
        /// </summary>
        private Color fForeColor = Color.Empty;
        private Color fBackColor = Color.Empty;
        private bool isSelected;
        private bool fCustomColors;

        static EventLogItem()
        {
            orderTypes = new[]
                          {
                              QuickTableComparingType.string_type,
                              QuickTableComparingType.datetime_type,
                              QuickTableComparingType.string_type,
                              QuickTableComparingType.string_type,
                          };

            columns = new[]
                               {
                                   new ColumnParams("panel.EventLog.Type", 100, ColumnAlignment.LEFT, false, true, true, false, false, 0d, 30, ColumnAlignment2.String, true),
                                   new ColumnParams("panel.EventLog.Date", 175, ColumnAlignment.CENTER, false, true, false, false, false, 0d, 30, ColumnAlignment2.String, true),
                                   new ColumnParams("panel.EventLog.Action", 300, ColumnAlignment.LEFT, false, true, true, false, false, 0d, 30, ColumnAlignment2.String, true),
                                   new ColumnParams("panel.EventLog.Message", 82, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.String, true)
                               };
        }

        /// <summary>
        /// The item id is taken from the entry's Id, so rows for the same entry share an id.
        /// </summary>
        public EventLogItem(AlertMessage ev, SessionSettings settings, TradeHistory.DataCache2 dataCache, Color foreColor, Color backColor) : base(settings)
        {
            fDatacache = dataCache;
            fEvent = ev;
            itemId = ev.Id;
            fForeColor = foreColor;
            fBackColor = backColor;
            fCustomColors = true;
        }

        /// <summary>
        /// Passes null settings to the base and leaves the entry, cache and id unset.
        /// </summary>
        public EventLogItem():base(null)
        {
        }

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < orderTypes.Length) return orderTypes[columnIndex];
            return QuickTableComparingType.double_type;
        }

        public string ItemId
        {
            get { return itemId; }
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        public void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }

        public void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
                listeners.Remove(listener);
        }

        public object getValue(int column)
        {
            if (column >= columns.Length && ExtraValues.ContainsKey(column))
            {
                return ExtraValues[column];
            }

            switch (column)
            {
                case 0:
                    return fEvent.GetEventTypeName();
                case 1:
                    // Returns a DateTime, which getColumnLabel unboxes for column 1.
                    return SessionSettings.ToLocalTime(fEvent.dateTime, fDatacache);
                case 2:
                    // Translates the raw action first; when that returns the text unchanged,
                    // retries with it trimmed and line breaks turned into spaces, so "a\nb " is
                    // retried as "a b".
                    string action = Charting.Localization2.Translate(fEvent.action);
                    if (action != fEvent.action)
                        return action;
                    else
                        return Charting.Localization2.Translate(fEvent.action.Trim().Replace('\n',' '));
                case 3:
                    // Line breaks become spaces so the message stays on one table line.
                    return fEvent.ToDisplayString(SessionSettings.Client, fDatacache).Replace('\n',' ');
            }

            return "";
        }

        public virtual string getColumnLabel(int column, out object o)
        {
            if (column >= columns.Length && ExtraLabels.ContainsKey(column))
            {
                o = ExtraValues[column];
                return ExtraLabels[column];
            }

            o = getValue(column);

            // Short date by current culture followed by a time with milliseconds, such as
            // "14:05:09.123".
            if (column == 1)
                return String.Format("{0} {1}", ((DateTime)o).ToShortDateString(),((DateTime)o).ToString("HH:mm:ss.fff"));
            
            // Every other fixed column is already a string, or a converted value for extra
            // columns.
            return o.ToString();
        }

        protected virtual string GetHeaderValue(int column)
        {
            return headerValues[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        /// <inheritdoc />
        public ColumnParams GetColumnParams(int i)
        {
            // No bounds check, so an index past the fourth column throws IndexOutOfRangeException.
            return columns[i];
        }

        /// <summary>
        /// Without a row nothing happens; a null list recolours the whole row; otherwise each
        /// listed index below the cell count is recoloured and larger indices are skipped.
        /// </summary>
        public override void ResetColors(System.Collections.Generic.List<int> columnIndex = null)
        {
            if (Row is null)
            {
                return;
            }
            if (columnIndex is null)
            {
                Row.BackColor = fBackColor;
                Row.ForeColor = fForeColor;
            }
            else
            {
                for (int i = 0; i < columnIndex.Count; i++)
                {
                    int j = columnIndex[i];
                    if (j < Row.Cells.Count)
                    {
                        // The background colour fills the cell and the foreground colour is used
                        // as its highlight colour.
                        Row.Cells[j, true].FillColor = fBackColor;
                        Row.Cells[j, true].HighlightColor = fForeColor;
                    }
                }
            }
        }
    }
}
