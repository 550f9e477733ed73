/*
 * Text condition whose value is lower-cased on construction; Clone keeps the operator and label
 * and passes the already lower-case text back through.
 */
namespace TableAlerts
{
public class TextCondition : OrderTypes.Condition
{
	public TextCondition(string Value)
	{
		this.Value.Text = Value.ToLower();
		this.OperatorType = OrderTypes.ComparisonOperator.Equal;
	}

	public TextCondition()
	{
		this.Value.Text = "";
		this.OperatorType = OrderTypes.ComparisonOperator.Equal;
	}

	public override object Clone()
	{
		return new TextCondition(this.Value.Text)
		{
			Label = this.Label,
			OperatorType = this.OperatorType
		};
	}
}
}
