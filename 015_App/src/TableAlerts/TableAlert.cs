namespace TableAlerts
{
public partial class TableAlert : Instruments2.Alert
{
	/// <summary>
	/// Remembers per row id whether the row matched on the last check. Actions then fire only on a
	/// transition, not on every refresh.
	/// </summary>
	public TableAlert()
	{
		this.cxr = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();
	}

	public override bool Check(object obj, System.Collections.Generic.List<Instruments2.ActionRunHandler> actionsRun)
	{
		bool result = false;
		try
		{
			GridItem item = (GridItem)obj;
			if (item == null)
			{
				return result;
			}
			// A row must match both the first condition groups and, when any exist, the second
			// list; an empty second list is skipped.
			bool flag = TableAlert.MatchesConditionGroups(item, this.__ne323b72d065bfe389e69d4d0, this.__n6e873a270e31ad3fccf2d572);
			if (flag && this.__n8555fb037ce695f650de9d9c.Count > 0)
			{
				flag = TableAlert.MatchesConditionGroups(item, this.__n8555fb037ce695f650de9d9c, this.__n6e873a270e31ad3fccf2d572);
			}
			if (flag)
			{
				result = true;
				bool flag2;
				// A row already recorded as matching returns here, so actions such as the sound
				// run once per entry into the matching state.
				if (this.cxr.TryGetValue(item.ItemId, out flag2) && flag2)
				{
					return result;
				}
				System.Collections.Generic.List<Instruments2.ActionBase> list = this.__nc619e5565a510c91274f6635;
				for (int i = 0; i < list.Count; i++)
				{
					Instruments2.ActionBase action = list[i];
					// Only enabled actions are queued; the caller runs them, and Check itself
					// never does.
					if (action != null && action.__n866206a12f8f714adbf577d7)
					{
						actionsRun.Add(new Instruments2.ActionRunHandler(action.Run));
					}
				}
				this.cxr.AddOrUpdate(item.ItemId, true, (string key, bool oldValue) => true);
			}
			else
			{
				bool flag3;
				// A row recorded as not matching skips the undo. A row never seen before does run
				// AntiRun once, so any earlier state from the actions is reset.
				if (this.cxr.TryGetValue(item.ItemId, out flag3) && !flag3)
				{
					return result;
				}
				for (int j = 0; j < this.__nc619e5565a510c91274f6635.Count; j++)
				{
					this.__nc619e5565a510c91274f6635[j].AntiRun(item);
				}
				this.cxr.AddOrUpdate(item.ItemId, false, (string key, bool oldValue) => false);
			}
		}
		catch (System.Exception arg)
		{
			// On any failure the alert is disabled and the user is shown an error, so one broken
			// rule stops instead of failing on every row.
			this.__n866206a12f8f714adbf577d7 = false;
			string text = "Error occured during alert execution: \"" + this.__nee47ce80ab0280bff948b5c1 + "\". Alert was removed.";
			OrderEntry2.AdvancedMessageBox.ShowErrorDialog(text, null);
			com.TalnoNor.Trading.util.Utils.__n944d55e0c60248ead0057754(arg, text);
		}
		return result;
	}

	private static bool MatchesConditionGroups(GridItem item, System.Collections.Generic.List<Instruments2.ConditionGroup> conditionGroups, bool isFilterAlert)
	{
		try
		{
			// With no groups the result depends on the flag passed in, so an empty filter alert
			// matches everything and an empty ordinary alert matches nothing.
			if (conditionGroups == null || conditionGroups.Count == 0)
			{
				return isFilterAlert;
			}
			bool result = false;
			Accounts.TableItemBase baseItem = item as Accounts.TableItemBase;
			QuickTableControls.TableRow row = baseItem?.aohz;
			// A row without cells counts as matching.
			if (row?.rjl == null)
			{
				return true;
			}
			int columnCount = row.rjl.avub;
			// Groups are OR-ed and the conditions inside a group are AND-ed; a condition also
			// passes if any of its alternatives passes.
			for (int i = 0; i < conditionGroups.Count; i++)
			{
				bool flag = true;
				Instruments2.ConditionGroup group = conditionGroups[i];
				if (group != null)
				{
					for (int j = 0; j < group.__n9c2b2a6a90a6d7cda66827e7.Count; j++)
					{
						ColumnCondition condition = group.__n9c2b2a6a90a6d7cda66827e7[j] as ColumnCondition;
						if (condition != null)
						{
							// A condition aimed at a column the row does not have fails the whole
							// group rather than throwing.
							if (condition.cxz >= columnCount)
							{
								flag = false;
								break;
							}
							com.TalnoNor.Trading.util.QuickTableComparingType dataType = baseItem.GetDataType(condition.cxz);
							// Non-string columns with no typed value fail here, before the casts
							// in CheckCondition could meet a null.
							if (dataType != com.TalnoNor.Trading.util.QuickTableComparingType.String && row.rjl[condition.cxz, true].qwm == null)
							{
								flag = false;
								break;
							}
							flag = TableAlert.CheckCondition(condition, dataType, baseItem);
							if (!flag)
							{
								foreach (Instruments2.Condition2 alternative in condition.__n9bcfde80e3feb493c3e02f7b())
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

	private static bool CheckCondition(ColumnCondition condition, com.TalnoNor.Trading.util.QuickTableComparingType compareType, Accounts.TableItemBase baseItem)
	{
		QuickTableControls.TableRow row = baseItem.aohz;
		if (row == null)
		{
			return false;
		}
		QuickTableControls.QuickTableCell cell = row.rjl[condition.cxz, true];
		Instruments2.ConditionOperator conditionOperator = condition.__n0e9502370c4661bc16db4558;
		switch (conditionOperator)
		{
		case Instruments2.ConditionOperator.Equal:
			switch (compareType)
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.String:
			{
				string text3 = cell.qwl;
				if (text3 != null)
				{
					text3 = text3.ToLower();
				}
				// Both sides are lowercase, so string equality ignores case; a null cell text
				// equals nothing but null.
				return text3 == condition.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c;
			}
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				// Double and Price compare exactly, with no tolerance, so a value shown rounded in
				// the cell can differ from the stored number.
				return TableAlert.GetCellValue(cell) == condition.__nb9ad839709f772c213d06517().__na431c6288f1b1b59a34408fd;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.qwm == condition.__nb9ad839709f772c213d06517().__n95bbea1ecd19b758218b00cc;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.qwm == condition.__nb9ad839709f772c213d06517().__na01477d48bd327d21f27ba23;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				// DateTime equality tolerates a difference of up to one second either way.
				// Example: 12:00:00.4 equals a condition of 12:00:01.
				return System.Math.Abs(((System.DateTime)cell.qwm - condition.__nb9ad839709f772c213d06517().__n2ec8deb3fae42ade5a4277a1).TotalSeconds) <= 1.0;
			}
			break;
		case Instruments2.ConditionOperator.NotEqual:
			switch (baseItem.GetDataType(condition.cxz))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.String:
			{
				string text2 = cell.qwl;
				if (text2 != null)
				{
					text2 = text2.ToLower();
				}
				return text2 != condition.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c;
			}
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) != condition.__nb9ad839709f772c213d06517().__na431c6288f1b1b59a34408fd;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.qwm != condition.__nb9ad839709f772c213d06517().__n95bbea1ecd19b758218b00cc;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.qwm != condition.__nb9ad839709f772c213d06517().__na01477d48bd327d21f27ba23;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				// A difference of exactly one second counts as both equal and not equal.
				return System.Math.Abs(((System.DateTime)cell.qwm - condition.__nb9ad839709f772c213d06517().__n2ec8deb3fae42ade5a4277a1).TotalSeconds) >= 1.0;
			}
			break;
		// Ordering operators have no String branch, so for text columns they fall through to the
		// final return true.
		case Instruments2.ConditionOperator.Less:
			switch (baseItem.GetDataType(condition.cxz))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) < condition.__nb9ad839709f772c213d06517().__na431c6288f1b1b59a34408fd;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.qwm < condition.__nb9ad839709f772c213d06517().__n95bbea1ecd19b758218b00cc;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.qwm < condition.__nb9ad839709f772c213d06517().__na01477d48bd327d21f27ba23;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				return (System.DateTime)cell.qwm < condition.__nb9ad839709f772c213d06517().__n2ec8deb3fae42ade5a4277a1;
			}
			break;
		case Instruments2.ConditionOperator.LessOrEqual:
			switch (baseItem.GetDataType(condition.cxz))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) <= condition.__nb9ad839709f772c213d06517().__na431c6288f1b1b59a34408fd;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.qwm <= condition.__nb9ad839709f772c213d06517().__n95bbea1ecd19b758218b00cc;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.qwm <= condition.__nb9ad839709f772c213d06517().__na01477d48bd327d21f27ba23;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				return (System.DateTime)cell.qwm <= condition.__nb9ad839709f772c213d06517().__n2ec8deb3fae42ade5a4277a1;
			}
			break;
		case Instruments2.ConditionOperator.More:
			switch (baseItem.GetDataType(condition.cxz))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) > condition.__nb9ad839709f772c213d06517().__na431c6288f1b1b59a34408fd;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.qwm > condition.__nb9ad839709f772c213d06517().__n95bbea1ecd19b758218b00cc;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.qwm > condition.__nb9ad839709f772c213d06517().__na01477d48bd327d21f27ba23;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				return (System.DateTime)cell.qwm > condition.__nb9ad839709f772c213d06517().__n2ec8deb3fae42ade5a4277a1;
			}
			break;
		case Instruments2.ConditionOperator.MoreOrEqual:
			switch (baseItem.GetDataType(condition.cxz))
			{
			case com.TalnoNor.Trading.util.QuickTableComparingType.Double:
			case com.TalnoNor.Trading.util.QuickTableComparingType.Price:
				return TableAlert.GetCellValue(cell) >= condition.__nb9ad839709f772c213d06517().__na431c6288f1b1b59a34408fd;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Int:
				return (int)cell.qwm >= condition.__nb9ad839709f772c213d06517().__n95bbea1ecd19b758218b00cc;
			case com.TalnoNor.Trading.util.QuickTableComparingType.Long:
				return (long)cell.qwm >= condition.__nb9ad839709f772c213d06517().__na01477d48bd327d21f27ba23;
			case com.TalnoNor.Trading.util.QuickTableComparingType.DateTime:
				return (System.DateTime)cell.qwm >= condition.__nb9ad839709f772c213d06517().__n2ec8deb3fae42ade5a4277a1;
			}
			break;
		case Instruments2.ConditionOperator.Contains:
			if (baseItem.GetDataType(condition.cxz) == com.TalnoNor.Trading.util.QuickTableComparingType.String)
			{
				string text = cell.qwl;
				if (text != null)
				{
					text = text.ToLower();
				}
				// An empty or null cell never contains anything, even an empty search text.
				return !string.IsNullOrEmpty(text) && text.Contains(condition.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c);
			}
			// Contains and NotContains on non-string columns never match.
			return false;
		case Instruments2.ConditionOperator.NotContains:
			if (baseItem.GetDataType(condition.cxz) == com.TalnoNor.Trading.util.QuickTableComparingType.String)
			{
				string text = cell.qwl;
				if (text != null)
				{
					text = text.ToLower();
				}
				return string.IsNullOrEmpty(text) || !text.Contains(condition.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c);
			}
			return false;
		}
		// Operator and type combinations not handled above count as a match.
		return true;
	}

	private static double GetCellValue(QuickTableControls.QuickTableCell quickTableCell)
	{
		// The displayed text is parsed first with the current culture; only text that fails to
		// parse falls back to the raw value, which must then be numeric.
		if (!double.TryParse(quickTableCell.qwl, out var result))
		{
			return (double)quickTableCell.qwm;
		}
		return result;
	}

	public void RerunAntiActions(GridItem item)
	{
		for (int i = 0; i < this.__nc619e5565a510c91274f6635.Count; i++)
		{
			this.__nc619e5565a510c91274f6635[i].AntiRun(item);
		}
	}

	protected override Instruments2.Alert CreateInstance()
	{
		return new TableAlert();
	}

	public override Instruments2.Condition2 CreateConditionInstance()
	{
		return new ColumnCondition();
	}

	public override Instruments2.ActionBase CreateActionInstance(int code, Instruments2.Alert alert)
	{
		return AlertAction2.CreateActionByCode2(code, alert);
	}

	public override void ClearCache()
	{
		// After clearing, every row is treated as unseen, so rows that still match run their
		// actions again.
		this.cxr.Clear();
	}

	public void ClearItemState(string id)
	{
		// Forgetting one row makes its next check behave like its first.
		this.cxr.TryRemove(id, out var _);
	}

	public void AddAction(AlertAction2 action)
	{
		// The action is tied back to this alert so that ShowAlertMessage can put the alert name in
		// the message.
		action.__n53507f72adaab92d57758a79 = this;
		this.__nc619e5565a510c91274f6635.Add(action);
	}

	public System.Collections.Generic.List<string> GetConditionValues(int colIndex)
	{
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		for (int i = 0; i < this.__ne323b72d065bfe389e69d4d0.Count; i++)
		{
			for (int j = 0; j < this.__ne323b72d065bfe389e69d4d0[i].__n9c2b2a6a90a6d7cda66827e7.Count; j++)
			{
				// Every condition in the first groups is cast to ColumnCondition, so any other
				// condition type here throws.
				if (((ColumnCondition)this.__ne323b72d065bfe389e69d4d0[i].__n9c2b2a6a90a6d7cda66827e7[j]).cxz == colIndex)
				{
					list.Add(this.__ne323b72d065bfe389e69d4d0[i].__n9c2b2a6a90a6d7cda66827e7[j].__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c);
				}
			}
		}
		return list;
	}

	public override bool HaveAnyConditions => base.HaveAnyConditions || this.__n8555fb037ce695f650de9d9c.Count > 0;
}
}
