/*
 * Presents one instrument alert as a table row. A static table of five column descriptors is built
 * once and shared by every row, and cell values are computed on demand from the wrapped alert.
 * Column 0 shows the instrument's display name, column 1 a text of alert type, condition and
 * value, and the other three columns are always empty. Listener registration does nothing, so rows
 * never push change notifications.
 */
using __nace610bb5dc23c8bbc321a66;
using __nb08ec4a64a9ce4f9bbd905af;
using bw;
using cc;

namespace App.Alerts
{
    public class AlertRow : ItemBase, IRowSource
    {
        #region Field

        /// <summary>
        /// Shared by all rows; index i in GetColumnParams matches the column number passed to
        /// getValue.
        /// </summary>
        private static readonly ColumnParams[] columnParams;

        volatile com.TalnoNor.Trading.Alerts.InstrumentAlert alert;
        #endregion // Field

        #region Property

        public long AlertId
        {
            get
            {
                // Without an alert the id is -1, so ItemId becomes "-1".
                if (alert == null)
                {
                    return -1;
                }
                return alert.AlertID;
            }
        }

        /// <summary>
        /// Text form of AlertId, e.g. alert id 42 gives "42".
        /// </summary>
        public string ItemId { get { return AlertId.ToString(); } }
        #endregion // Property

        #region Constructor

        static AlertRow()
        {
            columnParams = new ColumnParams[]
            {
                new ColumnParams("general.Instrument", 117, ColumnFlags.None, false, true, false, false, false, 0d, 30, ColumnKind.Instrument, true),
                new ColumnParams("screen.Alerts.TableItem.Condition", 180, ColumnFlags.None, false, true, false, false, false, 0d, 30, ColumnKind.Text, true),
                new ColumnParams(string.Empty, 25, ColumnFlags.None, false, true, false, false, false, 0d, 30, ColumnKind.Text, true),
                new ColumnParams(string.Empty, 25, ColumnFlags.None, false, true, false, false, false, 0d, 30, ColumnKind.Text, true),
                new ColumnParams(string.Empty, 25, ColumnFlags.None, false, true, false, false, false, 0d, 30, ColumnKind.Text, true)
            };
        }

        public AlertRow(com.TalnoNor.Trading.Alerts.InstrumentAlert alert,
            ISessionSettings sessionSettings) : base(sessionSettings)
        { this.alert = alert; }
        #endregion // Constructor

        #region IRowSource

        public void addItemListener(IItemListener listener)
        {
        }

        public void removeItemListener(IItemListener listener)
        {
        }

        public int ColumnCount()
        {
            return columnParams.Length;
        }

        public ColumnParams GetColumnParams(int i)
        {
            // No bounds check, so an index outside 0 to 4 throws IndexOutOfRangeException.
            return columnParams[i];
        }
        #endregion // IRowSource

        #region Values

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    {
                        // The null-conditional yields null when the alert has no instrument, which
                        // getColumnLabel turns into an empty label.
                        return alert.Instrument?.DisplayName;
                    }
                case 1:
                    {
                        // The type text, condition text and formatted value are joined with single
                        // spaces.
                        return com.TalnoNor.Trading.Alerts.InstrumentAlert.GetTypeStr
                            (alert.Settings.SelectType()) + " " +
                            com.TalnoNor.Trading.Alerts.InstrumentAlert.GetConditionStr
                            (alert.Settings.GetCondition()) + " " + alert.FormattedValue;
                    }
                // The three narrow untitled columns have no cell value.
                case 2:
                case 3:
                case 4:
                    return null;
                default:
                    {
                        return null;
                    }
            }
        }

        public string getColumnLabel(int column, out object value)
        {
            // The raw cell value comes back through value, and its text is the label, with null
            // giving an empty string.
            value = getValue(column);
            return value?.ToString() ?? string.Empty;
        }
        #endregion // Values
    }
}
