/*
 * Condition tied to one table column by index, stored in XML as a ColumnIndex attribute next to
 * the base condition settings.
 */
using System.Xml;

namespace TableAlerts
{
public partial class ColumnCondition : OrderTypes.Condition
{
	public ColumnCondition()
	{
		this.ColumnIndex = -1;
		this.ColumnIndex = 0;
		this.OperatorType = OrderTypes.ComparisonOperator.Equal;
		this.Value.Text = "";
	}

	public ColumnCondition(int ColumnIndex, OrderTypes.ComparisonOperator Type, string Value)
	{
		this.ColumnIndex = -1;
		this.ColumnIndex = ColumnIndex;
		this.OperatorType = Type;
		this.Value.Text = Value;
		// Parse runs on the given text here, while the parameterless constructor leaves its empty
		// text unparsed.
		this.Value.Parse();
	}

	public override XmlElement XmlSettings
	{
		get
		{
			XmlElement xmlSettings = base.XmlSettings;
			xmlSettings.SetAttribute("ColumnIndex", this.ColumnIndex.ToString());
			return xmlSettings;
		}
		set
		{
			base.XmlSettings = value;
			// Requires an integer ColumnIndex attribute; a missing or non-numeric one makes the
			// setter throw.
			this.ColumnIndex = int.Parse(value.Attributes["ColumnIndex"].Value);
		}
	}

	public override object Clone()
	{
		return new ColumnCondition(this.ColumnIndex, this.OperatorType, this.Value.Text)
		{
			Label = this.Label
		};
	}
}
}
