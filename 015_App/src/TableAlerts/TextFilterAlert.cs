/*
 * Filter alert that marks a row as matching when any visible, non-hidden cell contains the filter
 * text, ignoring case. Check sets Row.IsMatch from ContainsFilterText and queues no actions; any
 * exception leaves the result false.
 */
namespace TableAlerts
{
public partial class TextFilterAlert : OrderTypes.Alert
{
	public TextFilterAlert(QuickTableControls.QuickTable table)
	{
		this.cxp = table;
		this.IsFlagged = true;
	}

	public override bool Check(object obj, System.Collections.Generic.List<OrderTypes.ObjectHandler> actionsRun)
	{
		bool result = false;
		try
		{
			Accounts.TableItemBase item = (Accounts.TableItemBase)obj;
			if (this.ContainsFilterText(item))
			{
				item.Row.IsMatch = true;
				result = true;
			}
			else
			{
				item.Row.IsMatch = false;
			}
		}
		catch
		{
		}
		return result;
	}

	private bool ContainsFilterText(Accounts.TableItemBase item)
	{
		if (this.ConditionGroups.Count == 0)
		{
			return false;
		}
		// Only the first condition of the first group supplies the filter text.
		TextCondition condition = this.ConditionGroups[0]?.Conditions[0] as TextCondition;
		if (condition?.Value == null)
		{
			return false;
		}
		string text = condition.Value.Text;
		for (int i = 0; i < item.Row.Cells.Count; i++)
		{
			// Percent group separators are stripped before the search: where that separator is a
			// comma, cell "1,234" becomes "1234" and matches filter "123". Cell i is checked
			// against the visibility of table column i.
			if (!string.IsNullOrEmpty(item.Row.Cells[i, true].Text) && this.cxp.tableColumns[i].Visible && !this.cxp.tableColumns[i].Hidden && item.Row.Cells[i, true].Text.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.PercentGroupSeparator, "").IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return true;
			}
		}
		return false;
	}

	protected override OrderTypes.Alert CreateInstance()
	{
		return new TextFilterAlert(this.cxp);
	}

	public override OrderTypes.Condition CreateConditionInstance()
	{
		return new ColumnCondition();
	}

	public override OrderTypes.AlertAction2 CreateActionInstance(int code, OrderTypes.Alert alert)
	{
		return AlertAction2.CreateActionByCode2(code, alert);
	}
}
}
