/*
 * Shows one instrument alert as a six-column table row: symbol, account login, a condition
 * description, and three unlabeled columns that always return null. The account login is looked up
 * once, at construction, from the current session's account cache and kept in a field. Column
 * layout is static state shared by every row and built in the static constructor. getValue picks
 * the value by column index, and getColumnLabel turns it into display text. Listener registration
 * does nothing.
 */
using AccountSelection;
using Accounts;
using Core2;
using ITableItem2;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;

namespace App.Alerts
{
    public partial class InstrumentAlertItem : TableItemBase, ITableItem
    {
        /// <summary>
        /// Returns -1 when no alert is wrapped, so ItemId is then the string "-1".
        /// </summary>
        public long AlertId
        {
            get
            {
                if (instrumentAlert == null)
                {
                    return -1L;
                }
                return instrumentAlert.AlertID;
            }
        }
        public string ItemId => AlertId.ToString();

        public InstrumentAlertItem(InstrumentAlert alert, SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            instrumentAlert = alert;
            // The account is looked up only here, so later account changes are not reflected in
            // the row. A null alert or an unknown account id leaves accountLogin as an empty
            // string.
            Account account = ((alert != null) ? global::Charting.UserSession.Current.GetAccountCache().FindAccount(alert.AccountId) : null);
            accountLogin = account?.AccountLogin ?? string.Empty;
        }

        static InstrumentAlertItem()
        {
            // The array order must match the getValue switch: index 0 is symbol, 1 is account, 2
            // is condition, and 3 to 5 are unlabeled 25-wide columns.
            columnParams = new ColumnParams[]
            {
                new ColumnParams("AdditionalProperty.Symbol", 107, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Symbol, true),
                new ColumnParams("screen.Alerts.TableItem.Account", 80, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams("screen.Alerts.TableItem.Condition", 110, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams(string.Empty, 25, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams(string.Empty, 25, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true),
                new ColumnParams(string.Empty, 25, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnAlignment2.Default, true)
            };
        }

        /// <summary>
        /// Registration is a no-op, so this item never notifies listeners of changes.
        /// </summary>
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

        /// <summary>
        /// There is no bounds check, so an index outside 0 to 5 throws IndexOutOfRangeException
        /// from the array.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columnParams[i];
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    // Gives null when the alert has no instrument.
                    return instrumentAlert.Instrument?.DisplayName;
                case 1:
                    return accountLogin;
                case 2:
                    // Joins the alert type text, the condition text and the formatted value,
                    // separated by single spaces.
                    return InstrumentAlert.GetTypeStr(instrumentAlert.Settings.GetAlertType()) + " " + InstrumentAlert.GetConditionStr(instrumentAlert.Settings.GetCondition()) + " " + instrumentAlert.FormattedValue;
                case 3:
                case 4:
                case 5:
                    return null;
                default:
                    return null;
            }
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            // The raw object goes out through value, and the label is its ToString. Null values,
            // as in columns 3 to 5, give an empty label.
            return value?.ToString() ?? string.Empty;
        }
    }
}
