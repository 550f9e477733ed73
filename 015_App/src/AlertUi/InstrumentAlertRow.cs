/*
 * Wraps one InstrumentAlert as a row for a quick table, giving each row a string id taken from a
 * static counter and building cell values on demand from the wrapped alert. Column metadata is one
 * static array, built in the static constructor and shared by every row; ColumnCount and
 * GetColumnParams read it, and getValue fills only its first two entries. getColumnLabel calls
 * getValue and turns the result into display text.
 */
using System;
using com.TalnoNor.Trading.Alerts;
using HotKeys;

namespace AlertUi
{
    public class InstrumentAlertRow : AccountsPanel.ItemBase, Contracts.IQuickTableItem
    {
        private InstrumentAlert instrumentAlert;
        private string itemId;
        /// <summary>
        /// Shared by all rows and incremented once per constructed row, so the first row gets "0",
        /// the next "1", and so on.
        /// </summary>
        private static int nextId = 0;

        public string ItemId { get { return itemId; } }

        public InstrumentAlertRow(InstrumentAlert alert, AppContext2.SessionSettings sessionSettings) : base(sessionSettings)
        {
            this.instrumentAlert = alert;
            itemId = nextId++.ToString();
        }

        #region Item implementation

        /// <summary>
        /// Listeners are not stored, so this row raises no change notifications.
        /// </summary>
        public void addItemListener(IItemListener listener) { }

        public void removeItemListener(IItemListener listener) { }

        public int ColumnCount() { return columnParams.Length; }

        public ColumnParams GetColumnParams(int i) { return columnParams[i]; }

        /// <summary>
        /// Column 0 is the instrument's display name, or null when Instrument is null. Column 1
        /// joins the type string, the condition string and the formatted value with single spaces.
        /// Columns 2 to 4 and any other index return null.
        /// </summary>
        public object getValue(int column)
        {
            object o = null;
            switch (column)
            {
                case 0:
                    o = instrumentAlert.Instrument?.DisplayName;
                    return o;
                case 1:
                    o = InstrumentAlert.GetTypeStr(instrumentAlert.Type) + " " + InstrumentAlert.GetConditionStr(instrumentAlert.Condition) + " " + instrumentAlert.FormattedValue;
                    return o;
                case 2:
                case 3:
                case 4:
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// value receives the raw cell object, and the label falls back to an empty string when
        /// that object is null, so the label is never null.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            return value?.ToString() ?? string.Empty;
        }

        #endregion

        #region Columns stuff

        static InstrumentAlertRow()
        {
            nextId = 0;

            // Five entries; indices 0 and 1 match the two cases getValue fills, and the three
            // blank-header 25 px columns always render empty.
            columnParams = new ColumnParams[] {
				new ColumnParams("general.Instrument",      140, ColumnAlignment.Left,  false, true, false, false, false, 0.0, 30, ColumnFormat.Instrument, true),
				new ColumnParams("screen.Alerts.TableItem.Condition",      180, ColumnAlignment.Left,  false, true, false, false, false, 0.0, 30, ColumnFormat.String, true),

                new ColumnParams(string.Empty       , 25,  ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams(string.Empty       , 25,  ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.String, true),
                new ColumnParams(string.Empty       , 25,  ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.String, true),

            };
        }

        /// <summary>
        /// Assigned in the static constructor before any row exists, so instance members can index
        /// it directly.
        /// </summary>
        static ColumnParams[] columnParams;
        #endregion
        
    }
}
