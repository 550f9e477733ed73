/*
 * Adapts one alert action to a six-column table row with id, enabled state, name, fixed
 * description text, and two empty cells that act as buttons. The column parameters and comparison
 * types are shared by all rows and set once in the static constructor. Each row built from an
 * action takes a new id from a static counter, and ActionBaseManager removes rows by that id.
 */
using System;
using com.TalnoNor.Trading.util;
using Calendar;

namespace AlertConditions
{
	public partial class ActionRow : AccountsPanel.ItemBase, Contracts.IQuickTableItem
	{
		public string ItemId => id;

		/// <summary>
		/// This constructor leaves the row without an action or id, so it is only good as a table
		/// model.
		/// </summary>
		public ActionRow()
			: base(null)
		{
		}

		public ActionRow(ActionBase actionBase, SessionSettings sessionSettings)
			: base(sessionSettings)
		{
			// Post-increment means the row takes the current counter value and the counter then
			// moves on, so rows created later get different ids.
			id = nextId++.ToString();
			ActionItem = actionBase;
		}

		static ActionRow()
		{
			// Every column's comparison type stays at its default value.
			dataTypes = new QuickTableComparingType[6];
			columnParams = new AccountSelection.ColumnParams[]
			{
				new AccountSelection.ColumnParams("ID", 25, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnFormat.None, true),
				new AccountSelection.ColumnParams("State", 25, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnFormat.None, true),
				new AccountSelection.ColumnParams("Name", 100, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnFormat.None, true),
				new AccountSelection.ColumnParams("Description", 100, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnFormat.None, true),
				new AccountSelection.ColumnParams("Edit", 25, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnFormat.None, true),
				new AccountSelection.ColumnParams("Remove", 25, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0d, 30, AccountSelection.ColumnFormat.None, true)
			};
		}

		public void addItemListener(AccountSelection.IItemListener listener)
		{
		}

		public void removeItemListener(AccountSelection.IItemListener listener)
		{
		}

		public int ColumnCount()
		{
			return columnParams.Length;
		}

		public object getValue(int column)
		{
			// A failure while reading a value, such as a missing action on a model row, is logged
			// and shown as an empty string.
			try
			{
				switch (column)
				{
					case 0:
						return id;
					case 1:
						return ActionItem.Enabled;
					case 2:
						return ActionItem.ToString();
					case 3:
						return "ds";
					case 4:
						return "";
					case 5:
						return "";
					default:
						return "";
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
				return "";
			}
		}

		public virtual string getColumnLabel(int column, out object o)
		{
			o = getValue(column);
			if (o == null)
			{
				return "";
			}
			return o.ToString();
		}

		/// <summary>
		/// This returns 0 for every column, so sorting treats all rows as equal.
		/// </summary>
		public virtual int compareTo(int column, object obj)
		{
			return 0;
		}

		public AccountSelection.ColumnParams GetColumnParams(int i)
		{
			// There is no range check, so a column index outside 0 to 5 throws.
			return columnParams[i];
		}

		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			return dataTypes[columnIndex];
		}
	}
}
