/*
 * A condition pairs a comparison operator with a value and saves both to, and loads them from, a
 * Condition XML element; the static helpers give the text shown for an operator.
 */
using System;
using System.Xml;

namespace OrderTypes
{
	public class Condition : ICloneable
	{
		/// <summary>The condition's value (Value), as the alert editors read it.</summary>
		public ConditionValue GetValue() { return Value; }

		public ComparisonOperator OperatorType;

		/// <summary>The comparison (the alert condition editor's name for OperatorType).</summary>
		public ComparisonOperator Operator
		{
			get { return OperatorType; }
			set { OperatorType = value; }
		}

		public string Label;

		private ConditionValue value = new ConditionValue();

		private System.Collections.Generic.List<Condition> subConditions = new System.Collections.Generic.List<Condition>();

		public ConditionValue Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		public System.Collections.Generic.List<Condition> SubConditions
		{
			get
			{
				return subConditions;
			}
			set
			{
				subConditions = value;
			}
		}

		/// <summary>
		/// The operator is stored as its number and the value as text; Label and SubConditions are
		/// not written.
		/// </summary>
		public virtual XmlElement XmlSettings
		{
			get
			{
				XmlElement xmlElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Condition");
				xmlElement.SetAttribute("ConditionType", ((int)OperatorType).ToString());
				xmlElement.SetAttribute("Value", Value.Text.ToString());
				return xmlElement;
			}
			set
			{
				// Both attributes are required, and a missing one throws here. Parse then
				// lowercases the text and fills the numeric and date forms, so the loaded Text may
				// differ in case from what was saved.
				OperatorType = (ComparisonOperator)int.Parse(value.Attributes["ConditionType"].Value);
				Value.Text = value.Attributes["Value"].Value;
				Value.Parse();
			}
		}

		public virtual object Clone()
		{
			return null;
		}

		/// <summary>
		/// OperatorToText and GetOperatorText are the same call as GetOperatorSymbol.
		/// </summary>
		public static string OperatorToText(ComparisonOperator condType, bool forChartAlertCondition = false) { return GetOperatorSymbol(condType, forChartAlertCondition); }

		public static string GetOperatorText(ComparisonOperator condType, bool forChartAlertCondition = false) { return GetOperatorSymbol(condType, forChartAlertCondition); }

		/// <summary>
		/// For chart alert conditions Equal, Greater and Less become the localized cross,
		/// cross-over and cross-under words; other operators ignore the flag, and an unlisted
		/// operator gives an empty string.
		/// </summary>
		public static string GetOperatorSymbol(ComparisonOperator condType, bool forChartAlertCondition = false)
		{
			switch (condType)
			{
			case ComparisonOperator.Equal:
				if (forChartAlertCondition)
				{
					return Charting.Localization2.Translate("PanelSettingsScreen.Alert.cross");
				}
				return "=";
			case ComparisonOperator.NotEqual:
				return "!=";
			case ComparisonOperator.Contains:
				return Charting.Localization2.Translate("PanelSettingsScreen.Alert.Contains");
			case ComparisonOperator.NotContains:
				return Charting.Localization2.Translate("PanelSettingsScreen.Alert.NotContains");
			case ComparisonOperator.Greater:
				if (forChartAlertCondition)
				{
					return Charting.Localization2.Translate("PanelSettingsScreen.Alert.crossOver");
				}
				return ">";
			case ComparisonOperator.GreaterOrEqual:
				return ">=";
			case ComparisonOperator.Less:
				if (forChartAlertCondition)
				{
					return Charting.Localization2.Translate("PanelSettingsScreen.Alert.crossUnder");
				}
				return "<";
			case ComparisonOperator.LessOrEqual:
				return "<=";
			default:
				return string.Empty;
			}
		}
	}
}
