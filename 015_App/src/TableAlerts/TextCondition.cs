namespace TableAlerts
{
public class TextCondition : Instruments2.Condition2
{
	public TextCondition(string Value)
	{
		// The value is lowercased because the matching code lowercases cell text before comparing.
		this.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c = Value.ToLower();
		this.__n0e9502370c4661bc16db4558 = Instruments2.ConditionOperator.Equal;
	}

	public TextCondition()
	{
		this.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c = "";
		this.__n0e9502370c4661bc16db4558 = Instruments2.ConditionOperator.Equal;
	}

	public override object Clone()
	{
		return new TextCondition(this.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c)
		{
			__n7efbb101df4d7d79ced5d9d2 = this.__n7efbb101df4d7d79ced5d9d2
		};
	}
}
}
