/*
 * Adapts one instrument alert into a five-column table row. A single static column layout is
 * shared by every row, and getValue maps a column index to the value shown there, which
 * getColumnLabel turns into the cell's text. Only the first two columns carry content; the other
 * three always return null. Listener registration does nothing.
 */
using __nb08ec4a64a9ce4f9bbd905af;
using OrderEntry;
using App.Grid;
using com.TalnoNor.Settings;
using com.TalnoNor.Trading.Alerts;

namespace App.Alerts
{
    // The row's column layouts (ColumnParams' alignment) and kinds, under the names this row calls them.
    using ValueFormat = AccountSelection.ColumnAlignment;
    using ChartStyle = InstrumentAlertColumnKinds;
    // The row is a table item (the table reads it through ITableItem) built on the program's table row base.
    using AlertRowBase = Accounts.TableItemBase;
    using IItemProvider = ITableItem2.ITableItem;

    public class InstrumentAlertRow : AlertRowBase, IItemProvider
    {
		private InstrumentAlert alert;

		/// <summary>
		/// A null alert gives -1, so ItemId is "-1" for such a row.
		/// </summary>
		public long AlertId => (alert == null) ? (-1) : alert.AlertID;

		public string ItemId => AlertId.ToString();

		// The alert the row shows (the alerts screen reads it back from the selected row).
		public InstrumentAlert Alert => alert;

		/// <summary>
		/// Static, so every row shares this one array; the three unlabeled 25-wide columns never
		/// get a value.
		/// </summary>
		private static ColumnParams[] columns = new ColumnParams[5]
		{
			new ColumnParams("general.Instrument", 117, ValueFormat.LEFT, false, true, false, false, false, 0.0, 30, ChartStyle.ALIGN_CENTER, true),
			new ColumnParams("screen.Alerts.TableItem.Condition", 180, ValueFormat.LEFT, false, true, false, false, false, 0.0, 30, ChartStyle.ALIGN_LEFT, true),
			new ColumnParams(string.Empty, 25, ValueFormat.LEFT, false, true, false, false, false, 0.0, 30, ChartStyle.ALIGN_LEFT, true),
			new ColumnParams(string.Empty, 25, ValueFormat.LEFT, false, true, false, false, false, 0.0, 30, ChartStyle.ALIGN_LEFT, true),
			new ColumnParams(string.Empty, 25, ValueFormat.LEFT, false, true, false, false, false, 0.0, 30, ChartStyle.ALIGN_LEFT, true)
		};

		public InstrumentAlertRow(InstrumentAlert alert, SessionSettings sessionSettings)
			: base(sessionSettings)
		{
			this.alert = alert;
		}

		/// <summary>
		/// Listeners are ignored, so the row never notifies the table of changes.
		/// </summary>
		public void addItemListener(IItemListener listener)
		{
		}

		public void removeItemListener(IItemListener listener)
		{
		}

		public int ColumnCount()
		{
			return columns.Length;
		}

		public ColumnParams GetColumnParams(int i)
		{
			// No range check: an index outside 0 to 4 throws IndexOutOfRangeException.
			return columns[i];
		}

		public object getValue(int column)
		{
			switch (column)
			{
				case 0:
					return alert.Instrument?.DisplayName;
				case 2:
					return null;
				case 3:
					return null;
				case 4:
					return null;
				case 1:
					// Joins the alert type text, the condition text and the formatted value with
					// single spaces, in that order.
					return com.TalnoNor.Trading.Alerts.InstrumentAlert.GetTypeStr(alert.Settings.GetAlertType()) + " " + com.TalnoNor.Trading.Alerts.InstrumentAlert.GetConditionStr(alert.Settings.GetCondition()) + " " + alert.FormattedValue;
				default:
					return null;
			}
		}

		public string getColumnLabel(int column, out object value)
		{
			value = getValue(column);
			// A null value, as in columns 2 to 4, gives an empty label while value stays null.
			return value?.ToString() ?? string.Empty;
		}
    }
}
