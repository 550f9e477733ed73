/*
 * Presents one alert condition from its condition group as a row of a seven-column table. Both
 * constructors take a string id from a static counter that all rows share. getValue maps a column
 * index to a raw cell value, and getColumnLabel turns that value into display text, using the
 * row's combo items for the column cell. The listener methods are empty, so the row never notifies
 * anyone of changes.
 */
using System;
namespace AlertConditions
{
	using com.TalnoNor.Trading.util;
	public class ConditionRow : AccountsPanel.ItemBase, Contracts.IQuickTableItem
	{
		public string ItemId
		{
			get
			{
				return this.itemId;
			}
		}
		/// <summary>
		/// Post-incremented by both constructors, so the first row created gets "0", the next "1",
		/// and so on across every ConditionRow in the process.
		/// </summary>
		private static int nextId = 0;
		private string itemId;
		private Calendar.ConditionBase condition;
		private Calendar.ConditionGroup group;
		/// <summary>
		/// Leaves condition and group null, so getValue returns -1 for column 2 and "" for columns
		/// 1, 3, 4 and 6 because the null dereference is caught.
		/// </summary>
		public ConditionRow() : base(null)
		{
			int num = ConditionRow.nextId++;
			this.itemId = num.ToString();
		}
		public ConditionRow(Calendar.ConditionBase conditionBase, AppContext2.SessionSettings sessionSettings, Calendar.ConditionGroup group) : base(sessionSettings)
		{
			int num = ConditionRow.nextId++;
			this.itemId = num.ToString();
			this.condition = conditionBase;
			this.group = group;
		}
		public void addItemListener(AccountSelection.IItemListener listener)
		{
		}
		public void removeItemListener(AccountSelection.IItemListener listener)
		{
		}
		public int ColumnCount()
		{
			return ConditionRow.columnParams.Length;
		}
		/// <summary>
		/// Seven default enum values indexed directly by GetDataType; an index outside 0–6 throws
		/// IndexOutOfRangeException.
		/// </summary>
		private static QuickTableComparingType[] dataTypes = new QuickTableComparingType[7];
		/// <summary>
		/// The entry order must match the case numbers in getValue's switch; ColumnCount reports
		/// the length of this array, which is 7.
		/// </summary>
		private static AccountSelection.ColumnParams[] columnParams = new AccountSelection.ColumnParams[]
		{
			new AccountSelection.ColumnParams("ID", 25, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnFormat.General, true),
			new AccountSelection.ColumnParams("orAnd", 40, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnFormat.General, true),
			new AccountSelection.ColumnParams("Value1", 105, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnFormat.General, true),
			new AccountSelection.ColumnParams("ConditionType", 60, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnFormat.General, true),
			new AccountSelection.ColumnParams("Value2", 140, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnFormat.General, true),
			new AccountSelection.ColumnParams("Remove", 25, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnFormat.General, true),
			new AccountSelection.ColumnParams("groupId", 25, AccountSelection.ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, AccountSelection.ColumnFormat.General, true)
		};
		public object getValue(int column)
		{
			object result;
			try
			{
				switch (column)
				{
				case 0:
					result = this.itemId;
					return result;
				case 1:
					// Only the group's first condition shows an empty connector, and every later
					// one shows "AND"; an empty group also yields "AND".
					if (this.group.Conditions.Count > 0 && this.group.Conditions[0] == this.condition)
					{
						result = "";
						return result;
					}
					result = "AND";
					return result;
				case 2:
					if (this.condition is Alerts.ColumnCondition)
					{
						result = ((Alerts.ColumnCondition)this.condition).ColumnIndex;
						return result;
					}
					// -1 marks a condition that is not tied to a table column.
					result = -1;
					return result;
				case 3:
					result = this.condition.ConditionType;
					return result;
				case 4:
					result = this.condition.GetCompareValue().ToString();
					return result;
				case 5:
					result = "";
					return result;
				case 6:
					result = this.group.GroupId;
					return result;
				}
				// A column index outside 0–6 falls through to an empty value.
				result = "";
				return result;
			}
			catch (Exception ex)
			{
				// The exception is logged and swallowed, and the caller receives "".
				com.TalnoNor.Trading.util.Utils.LogException(ex);
			}
			result = "";
			return result;
		}
		public virtual string getColumnLabel(int column, out object o)
		{
			o = this.getValue(column);
			// Column 3 holds a ConditionType enum, which is converted to its display name.
			if (column == 3)
			{
				return Calendar.ConditionBase.GetConditionTypeName((Calendar.ConditionType)o, false);
			}
			if (column == 2)
			{
				// Looks for the combo item in the row's column-2 cell whose int value equals the
				// condition's ColumnIndex and shows that item's text.
				if (this.condition is Alerts.ColumnCondition && this.Row != null && this.Row.Cells[2].Format != null && this.Row.Cells[2].Format.ComboItems != null)
				{
					for (int i = 0; i < this.Row.Cells[2].Format.ComboItems.Count; i++)
					{
						Utils.ComboItem comboItem = this.Row.Cells[2].Format.ComboItems[i] as Utils.ComboItem;
						if (comboItem != null && comboItem.value is int && (int)comboItem.value == ((Alerts.ColumnCondition)this.condition).ColumnIndex)
						{
							return comboItem.Text;
						}
					}
				}
				// Used when the condition is not a column condition, the row or its combo list is
				// missing, or no combo value matches.
				return Localization.Localizer.GetString("propertyScreen.alerts.EmptyCondition");
			}
			// All other columns use ToString, and a null value becomes "".
			if (o == null)
			{
				return "";
			}
			return o.ToString();
		}
		public AccountSelection.ColumnParams GetColumnParams(int i)
		{
			return ConditionRow.columnParams[i];
		}
		public override QuickTableComparingType GetDataType(int columnIndex)
		{
			return ConditionRow.dataTypes[columnIndex];
		}
	}
}
