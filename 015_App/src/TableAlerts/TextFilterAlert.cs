namespace TableAlerts
{
public partial class TextFilterAlert : Instruments2.Alert
{
	public TextFilterAlert(QuickTableControls.QuickTable table)
	{
		this.cxp = table;
		// This alert only marks rows that contain the typed text and runs no actions.
		this.__nea06ad00998d7ebca5bc9499 = true;
	}

	public override bool Check(object obj, System.Collections.Generic.List<Instruments2.ActionRunHandler> actionsRun)
	{
		bool result = false;
		try
		{
			// Any failure, including a cast of a non-TableItemBase, is swallowed and the row
			// counts as not matching without its mark being changed.
			Accounts.TableItemBase item = (Accounts.TableItemBase)obj;
			if (this.ContainsFilterText(item))
			{
				item.aohz.rji = true;
				result = true;
			}
			else
			{
				item.aohz.rji = false;
			}
		}
		catch
		{
		}
		return result;
	}

	private bool ContainsFilterText(Accounts.TableItemBase item)
	{
		// With no condition group, or an empty filter condition, no row matches.
		if (this.__ne323b72d065bfe389e69d4d0.Count == 0)
		{
			return false;
		}
		TextCondition condition = this.__ne323b72d065bfe389e69d4d0[0]?.__n9c2b2a6a90a6d7cda66827e7[0] as TextCondition;
		if (condition?.__nb9ad839709f772c213d06517() == null)
		{
			return false;
		}
		string text = condition.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c;
		for (int i = 0; i < item.aohz.rjl.avub; i++)
		{
			// Only visible, non-hidden columns are searched. Group separators are stripped first,
			// so typing "1000" still finds "1 000", and the search ignores case.
			if (!string.IsNullOrEmpty(item.aohz.rjl[i, true].qwl) && this.cxp.tableColumns[i].Visible && !this.cxp.tableColumns[i].Hidden && item.aohz.rjl[i, true].qwl.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.PercentGroupSeparator, "").IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return true;
			}
		}
		return false;
	}

	protected override Instruments2.Alert CreateInstance()
	{
		return new TextFilterAlert(this.cxp);
	}

	public override Instruments2.Condition2 CreateConditionInstance()
	{
		return new ColumnCondition();
	}

	public override Instruments2.ActionBase CreateActionInstance(int code, Instruments2.Alert alert)
	{
		return AlertAction2.CreateActionByCode2(code, alert);
	}
}
}
