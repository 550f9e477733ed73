/*
 * Alert over table rows: Check tests a row against the user's condition groups and, if there are
 * any, the system groups. It queues the enabled actions only when the row turns matching, and
 * calls every action's AntiRun when it turns non-matching. A concurrent dictionary keyed by row
 * ItemId holds each row's last state, so repeated checks of an unchanged row do nothing;
 * ClearCache and ClearItemState reset it. MatchesConditionGroups ORs the groups and ANDs the
 * conditions inside each, and CheckCondition compares one cell by the column's data type.
 */
using Alert = OrderTypes.Alert;
namespace TableAlerts
{
public partial class TableAlert : OrderTypes.Alert
{
	public TableAlert()
	{
		// Maps ItemId to whether the row matched at its last check; a missing key means the row
		// has not been seen.
		this.cxr = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();
	}

	/// <summary>
	/// Returns whether the row matches; actions are not run here but added to actionsRun for the
	/// caller to invoke.
	/// </summary>
	public override bool Check(object obj, System.Collections.Generic.List<OrderTypes.ObjectHandler> actionsRun)
	{
		bool result = false;
		try
		{
			ITableItem item = (ITableItem)obj;
			if (item == null)
			{
				return result;
			}
			bool flag = TableAlert.MatchesConditionGroups(item, this.ConditionGroups, this.FilterAlert);
			if (flag && this.SystemConditionGroups.Count > 0)
			{
				// System groups only narrow the result, so both sets must match.
				flag = TableAlert.MatchesConditionGroups(item, this.SystemConditionGroups, this.FilterAlert);
			}
			if (flag)
			{
				result = true;
				bool flag2;
				// A row already stored as matching gets true but no new actions, so a row that
				// stays matching fires once.
				if (this.cxr.TryGetValue(item.ItemId, out flag2) && flag2)
				{
					return result;
				}
				System.Collections.Generic.List<OrderTypes.AlertAction2> list = this.Actions;
				for (int i = 0; i < list.Count; i++)
				{
					OrderTypes.AlertAction2 action = list[i];
					if (action != null && action.Enabled)
					{
						actionsRun.Add(new OrderTypes.ObjectHandler(action.Run));
					}
				}
				this.cxr.AddOrUpdate(item.ItemId, true, (string key, bool oldValue) => true);
			}
			else
			{
				bool flag3;
				// A row not yet seen counts as a change here, so its first non-matching check
				// still calls AntiRun on every action, enabled or not.
				if (this.cxr.TryGetValue(item.ItemId, out flag3) && !flag3)
				{
					return result;
				}
				for (int j = 0; j < this.Actions.Count; j++)
				{
					this.Actions[j].AntiRun(item);
				}
				this.cxr.AddOrUpdate(item.ItemId, false, (string key, bool oldValue) => false);
			}
		}
		catch (System.Exception arg)
		{
			// Any exception disables the alert through Enabled2, shows an error dialog and logs
			// it; the call then returns the result reached so far.
			this.Enabled2 = false;
			string text = "Error occured during alert execution: \"" + this.Name + "\". Alert was removed.";
			OrderEntry2.AdvancedMessageBox.ShowErrorDialog(text, null);
			com.TalnoNor.Trading.util.Utils.LogException(arg, text);
		}
		return result;
	}

	/// <summary>
	/// Example: with groups [A and B] and [C], A true and B false makes the first group fail, and C
	/// true then makes the result true. A condition that fails can still pass through any of its
	/// SubConditions, which act as alternatives.
	/// </summary>
	private static bool MatchesConditionGroups(ITableItem item, System.Collections.Generic.List<OrderTypes.ConditionGroup> conditionGroups, bool isFilterAlert)
	{
		try
		{
			if (conditionGroups == null || conditionGroups.Count == 0)
			{
				// With no groups, filter alerts match every row and other alerts match none.
				return isFilterAlert;
			}
			bool result = false;
			Accounts.TableItemBase baseItem = item as Accounts.TableItemBase;
			QuickTableControls.TableRow row = baseItem?.Row;
			if (row?.Cells == null)
			{
				// A row without cells counts as a match.
				return true;
			}
			int columnCount = row.Cells.Count;
			for (int i = 0; i < conditionGroups.Count; i++)
			{
				bool flag = true;
				OrderTypes.ConditionGroup group = conditionGroups[i];
				// A null group is skipped; a group with no column conditions leaves flag true and
				// so matches.
				if (group != null)
				{
					for (int j = 0; j < group.Conditions.Count; j++)
					{
						ColumnCondition condition = group.Conditions[j] as ColumnCondition;
						if (condition != null)
						{
							// A condition on a column beyond the row's cells fails its whole
							// group.
							if (condition.ColumnIndex >= columnCount)
							{
								flag = false;
								break;
							}
							com.TalnoNor.Trading.util.QuickTableComparingType dataType = baseItem.GetDataType(condition.ColumnIndex);
							// Non-string columns need a cell value, since CheckCondition casts it.
							if (dataType != com.TalnoNor.Trading.util.QuickTableComparingType.String && row.Cells[condition.ColumnIndex, true].Value == null)
							{
								flag = false;
								break;
							}
							flag = TableAlert.CheckCondition(condition, dataType, baseItem);
							if (!flag)
							{
								// Each sub-condition must be a ColumnCondition, or the cast
								// throws.
								foreach (OrderTypes.Condition alternative in condition.SubConditions)
								{
									flag = TableAlert.CheckCondition((ColumnCondition)alternative, dataType, baseItem);
									if (flag)
									{
										break;
									}
								}
							}
							if (!flag)
							{
								break;
							}
						}
					}
					if (flag)
					{
						return true;
					}
				}
			}
			return result;
		}
		catch (System.Exception ex)
		{
			throw ex;
		}
	}

	/// <summary>
	/// Only Equal uses the passed type; the other operators ask the row for the column's type
	/// again. Any operator and type pair not handled falls through to true, so for example Less on
	/// a String column always passes.
	/// </summary>
	private static bool CheckCondition(ColumnCondition condition, com.TalnoNor.Trading.util.QuickTableComparingType compareType, Accounts.TableItemBase baseItem)
	{
		QuickTableControls.TableRow row = baseItem.Row;
		if (row == null)
		{
			return false;
		}
		QuickTableControls.QuickTableCell cell = row.Cells[condition.ColumnIndex, true];
		OrderTypes.ComparisonOperator conditionOperator = condition.OperatorType;
		switch (conditionOperator)
		{
		case OrderTypes.ComparisonOperator.Equal:
			switch (compareType)
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.String:
			{
				// Only the cell text is lower-cased, so a string condition matches only if its
				// value is already in lower case.
				string text3 = cell.Text;
				if (text3 != null)
				{
					text3 = text3.ToLower();
				}
				return text3 == condition.Value.Text;
			}
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) == condition.Value.DoubleValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.Value == condition.Value.IntValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.Value == condition.Value.LongValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				// Times up to one second apart count as equal: 0.8 seconds apart is a match, 1.5
				// seconds is not.
				return System.Math.Abs(((System.DateTime)cell.Value - condition.Value.DateValue).TotalSeconds) <= 1.0;
			}
			break;
		case OrderTypes.ComparisonOperator.NotEqual:
			switch (baseItem.GetDataType(condition.ColumnIndex))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.String:
			{
				string text2 = cell.Text;
				if (text2 != null)
				{
					text2 = text2.ToLower();
				}
				return text2 != condition.Value.Text;
			}
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) != condition.Value.DoubleValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.Value != condition.Value.IntValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.Value != condition.Value.LongValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				// Only times more than one second apart count as not equal.
				return System.Math.Abs(((System.DateTime)cell.Value - condition.Value.DateValue).TotalSeconds) > 1.0;
			}
			break;
		case OrderTypes.ComparisonOperator.Less:
			switch (baseItem.GetDataType(condition.ColumnIndex))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) < condition.Value.DoubleValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.Value < condition.Value.IntValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.Value < condition.Value.LongValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				return (System.DateTime)cell.Value < condition.Value.DateValue;
			}
			break;
		case OrderTypes.ComparisonOperator.LessOrEqual:
			switch (baseItem.GetDataType(condition.ColumnIndex))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) <= condition.Value.DoubleValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.Value <= condition.Value.IntValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.Value <= condition.Value.LongValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				return (System.DateTime)cell.Value <= condition.Value.DateValue;
			}
			break;
		case OrderTypes.ComparisonOperator.Greater:
			switch (baseItem.GetDataType(condition.ColumnIndex))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) > condition.Value.DoubleValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.Value > condition.Value.IntValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.Value > condition.Value.LongValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				return (System.DateTime)cell.Value > condition.Value.DateValue;
			}
			break;
		case OrderTypes.ComparisonOperator.GreaterOrEqual:
			switch (baseItem.GetDataType(condition.ColumnIndex))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) >= condition.Value.DoubleValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.Value >= condition.Value.IntValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.Value >= condition.Value.LongValue;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				return (System.DateTime)cell.Value >= condition.Value.DateValue;
			}
			break;
		case OrderTypes.ComparisonOperator.Present:
			if (baseItem.GetDataType(condition.ColumnIndex) == com.TalnoNor.Trading.util.QuickTableComparingType.String)
			{
				string text = cell.Text;
				if (text != null)
				{
					text = text.ToLower();
				}
				// Present means the cell text contains the value; an empty cell never matches, and
				// non-string columns return false.
				return !string.IsNullOrEmpty(text) && text.Contains(condition.Value.Text);
			}
			return false;
		case OrderTypes.ComparisonOperator.NotPresent:
			if (baseItem.GetDataType(condition.ColumnIndex) == com.TalnoNor.Trading.util.QuickTableComparingType.String)
			{
				string text = cell.Text;
				if (text != null)
				{
					text = text.ToLower();
				}
				// NotPresent passes for an empty cell; on a non-string column it returns false,
				// like Present.
				return string.IsNullOrEmpty(text) || !text.Contains(condition.Value.Text);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reads the cell text as a number in the current culture first, and falls back to unboxing
	/// Value as a double, which throws if Value holds another type.
	/// </summary>
	private static double GetCellValue(QuickTableControls.QuickTableCell quickTableCell)
	{
		if (!double.TryParse(quickTableCell.Text, out var result))
		{
			return (double)quickTableCell.Value;
		}
		return result;
	}

	/// <summary>
	/// Calls AntiRun on every action for the row without reading or changing the stored match
	/// state.
	/// </summary>
	public void RerunAntiActions(ITableItem item)
	{
		for (int i = 0; i < this.Actions.Count; i++)
		{
			this.Actions[i].AntiRun(item);
		}
	}

	protected override OrderTypes.Alert CreateInstance()
	{
		return new TableAlert();
	}

	public override OrderTypes.Condition CreateConditionInstance()
	{
		return new ColumnCondition();
	}

	public override OrderTypes.AlertAction2 CreateActionInstance(int code, OrderTypes.Alert alert)
	{
		return AlertAction2.CreateActionByCode2(code, alert);
	}

	public override void ClearCache()
	{
		this.cxr.Clear();
	}

	public void ClearItemState(string id)
	{
		// The row's next Check treats it as unseen.
		this.cxr.TryRemove(id, out var _);
	}

	public void AddAction(AlertAction2 action)
	{
		// OwnerAlert must be set for ShowAlertMessage to log anything.
		action.OwnerAlert = this;
		this.Actions.Add(action);
	}

	/// <summary>
	/// Collects the value texts of conditions on the given column from the user groups only; every
	/// condition there must be a ColumnCondition, or the cast throws.
	/// </summary>
	public System.Collections.Generic.List<string> GetConditionValues(int colIndex)
	{
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		for (int i = 0; i < this.ConditionGroups.Count; i++)
		{
			for (int j = 0; j < this.ConditionGroups[i].Conditions.Count; j++)
			{
				if (((ColumnCondition)this.ConditionGroups[i].Conditions[j]).ColumnIndex == colIndex)
				{
					list.Add(this.ConditionGroups[i].Conditions[j].Value.Text);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// System groups alone count as having conditions.
	/// </summary>
	public override bool HaveAnyConditions => base.HaveAnyConditions || this.SystemConditionGroups.Count > 0;
}
}
