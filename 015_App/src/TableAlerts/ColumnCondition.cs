using System.Xml;

namespace TableAlerts
{
public partial class ColumnCondition : Instruments2.Condition2
{
	public ColumnCondition()
	{
		this.cxz = -1;
		// The earlier -1 is overwritten at once; a new condition targets column 0.
		this.cxz = 0;
		this.__n0e9502370c4661bc16db4558 = Instruments2.ConditionOperator.Equal;
		this.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c = "";
	}

	public ColumnCondition(int ColumnIndex, Instruments2.ConditionOperator Type, string Value)
	{
		this.cxz = -1;
		this.cxz = ColumnIndex;
		this.__n0e9502370c4661bc16db4558 = Type;
		this.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c = Value;
		// Called after the text is set, presumably so the typed fields used for number and date
		// comparisons are filled from it.
		this.__nb9ad839709f772c213d06517().__n69788cec1edbf1bacaa9379e();
	}

	public override XmlElement XmlSettings
	{
		get
		{
			XmlElement xmlSettings = base.XmlSettings;
			xmlSettings.SetAttribute("ColumnIndex", this.cxz.ToString());
			return xmlSettings;
		}
		set
		{
			base.XmlSettings = value;
			// Throws if the ColumnIndex attribute is missing or not an integer.
			this.cxz = int.Parse(value.Attributes["ColumnIndex"].Value);
		}
	}

	public override object Clone()
	{
		return new ColumnCondition(this.cxz, this.__n0e9502370c4661bc16db4558, this.__nb9ad839709f772c213d06517().__na0afb02e7431c52ba8ee580c)
		{
			__n7efbb101df4d7d79ced5d9d2 = this.__n7efbb101df4d7d79ced5d9d2
		};
	}
}
}
