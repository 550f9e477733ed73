/*
 * Describes one user-editable input: its address, display comment, data type, value and order.
 * Numeric inputs also carry min, max, increment and decimal places, and an input may have an
 * optional list of choices. FromXml reads an "inputItem" element, parsing each choice and, when
 * asked, the stored value through DataItem.ParseTypedValue. On a parse failure it keeps the raw
 * text. ToXml writes the same element back, and items sort by their order number.
 */
using Runtime;
using Runtime.Shared;
using System;
using System.Collections;
using System.Xml;
namespace Bytecode
{
	public partial class InputItem : IComparable
	{
		private string address;
		private string comment;
		private ScriptDataTypes dataType;
		private object value;
		/// <summary>
		/// Keys and values are parallel lists, where the key at an index labels the choice value at
		/// the same index.
		/// </summary>
		private ArrayList choiceKeys;
		private ArrayList choiceValues;
		private double min;
		private double max;
		private int decimalPlaces;
		private double increment;
		private int orderNumber;
		public string Address
		{
			get
			{
				return this.address;
			}
		}
		public string Comment
		{
			get
			{
				return this.comment;
			}
		}
		public ScriptDataTypes DataType
		{
			get
			{
				return this.dataType;
			}
		}
		public object Value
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
		public ArrayList ChoiceKeys
		{
			get
			{
				return this.choiceKeys;
			}
			set
			{
				this.choiceKeys = value;
			}
		}
		public ArrayList ChoiceValues
		{
			get
			{
				return this.choiceValues;
			}
			set
			{
				this.choiceValues = value;
			}
		}
		public double Min
		{
			get
			{
				return this.min;
			}
			set
			{
				this.min = value;
			}
		}
		public double Max
		{
			get
			{
				return this.max;
			}
			set
			{
				this.max = value;
			}
		}
		public int DecimalPlaces
		{
			get
			{
				return this.decimalPlaces;
			}
			set
			{
				this.decimalPlaces = value;
			}
		}
		public double Increment
		{
			get
			{
				return this.increment;
			}
			set
			{
				this.increment = value;
			}
		}
		public int OrderNumber
		{
			get
			{
				return this.orderNumber;
			}
			set
			{
				this.orderNumber = value;
			}
		}
		/// <summary>
		/// When choices exist and the new value isn't among them by equality, the first choice with
		/// the same ToString text is returned instead. For example, the string "3" maps to a stored
		/// int 3. If nothing matches, or there are no choices, newValue is returned unchanged.
		/// </summary>
		public object ResolveChoice(object newValue)
		{
			if (this.choiceValues != null && this.choiceValues.Count > 0 && !this.choiceValues.Contains(newValue))
			{
				string text = newValue.ToString();
				IEnumerator enumerator = this.choiceValues.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object current = enumerator.Current;
						if (current.ToString() == text)
						{
							return current;
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			return newValue;
		}
		public bool IsEnabled;
		/// <summary>
		/// Used only by FromXml, which fills the fields itself; max stays 0 unless the type is Int
		/// or Double.
		/// </summary>
		private InputItem()
		{
			this.IsEnabled = true;
		}
		public InputItem(string addressKey, string comment, ScriptDataTypes dataType, int orderNumber, object value)
		{
			this.IsEnabled = true;
			this.address = addressKey;
			this.comment = comment;
			this.dataType = dataType;
			this.value = value;
			// Max defaults to the largest int value, while min, increment and decimal places start
			// at 0.
			this.max = 2147483647.0;
			this.orderNumber = orderNumber;
		}
		public static InputItem FromXml(ProjectModel.ErrorReporter proc, XmlNode xmlNode, bool isASE = false)
		{
			InputItem result = new InputItem();
			result.address = xmlNode.Attributes["address"].Value;
			result.comment = xmlNode.Attributes["comment"].Value;
			result.dataType = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xmlNode.Attributes["dataType"].Value);
			// A "colortype" comment is replaced by the last dotted part of the address, so
			// "a.b.Red" gives "Red", and the type is forced to Color.
			if (result.comment == "colortype")
			{
				string[] array = result.address.Split(new char[]
				{
					'.'
				});
				result.comment = array[array.Length - 1];
				result.dataType = ScriptDataTypes.Color;
			}
			result.orderNumber = int.Parse(xmlNode.Attributes["orderNumber"].Value);
			// Only Int and Double inputs read the range attributes, and for them all four
			// attributes must be present.
			if (result.dataType == ScriptDataTypes.Int || result.dataType == ScriptDataTypes.Double)
			{
				result.min = ScriptUtilities.ParseDouble(xmlNode.Attributes["min"].Value);
				result.max = ScriptUtilities.ParseDouble(xmlNode.Attributes["max"].Value);
				result.increment = ScriptUtilities.ParseDouble(xmlNode.Attributes["inc"].Value);
				result.decimalPlaces = int.Parse(xmlNode.Attributes["dec"].Value);
			}
			if (xmlNode.ChildNodes.Count > 0)
			{
				ArrayList arrayList = new ArrayList();
				ArrayList arrayList2 = new ArrayList();
				for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
				{
					XmlNode xmlNode2 = xmlNode.ChildNodes[i];
					try
					{
						// Uses the item's data type to parse each choice, so the "colortype"
						// override above must run before this loop.
						arrayList.Add(DataItem.ParseTypedValue(proc, xmlNode2.InnerText, result.DataType));
					}
					catch
					{
						arrayList.Add(xmlNode2.InnerText);
					}
					arrayList2.Add(xmlNode2.Attributes["key"].Value);
				}
				result.choiceValues = arrayList;
				result.choiceKeys = arrayList2;
			}
			else
			{
				result.choiceValues = null;
			}
			// The stored value is read only when isASE is true; otherwise Value stays null.
			if (isASE && xmlNode.Attributes["value"] != null)
			{
				try
				{
					result.Value = DataItem.ParseTypedValue(proc, xmlNode.Attributes["value"].Value, result.dataType);
				}
				catch
				{
					result.Value = xmlNode.Attributes["value"].Value;
				}
			}
			return result;
		}
		public XmlNode ToXml()
		{
			XmlNode xmlNode = ScriptUtilities.CreateElement("inputItem");
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("address", this.address));
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("comment", this.comment));
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("dataType", this.dataType));
			if (this.value != null)
			{
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("value", this.value));
			}
			xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("orderNumber", this.orderNumber));
			if (this.dataType == ScriptDataTypes.Int || this.dataType == ScriptDataTypes.Double)
			{
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("min", this.min));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("max", this.max));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("inc", this.increment));
				xmlNode.Attributes.Append(ScriptUtilities.CreateAttribute("dec", this.decimalPlaces));
			}
			// Choices are written only when both lists are set. The loop runs over the values
			// list, so the keys list needs at least as many entries.
			if (this.choiceValues != null && this.choiceKeys != null)
			{
				for (int i = 0; i < this.choiceValues.Count; i++)
				{
					XmlNode xmlNode2 = ScriptUtilities.CreateElement("value", this.choiceValues[i]);
					xmlNode2.Attributes.Append(ScriptUtilities.CreateAttribute("key", this.choiceKeys[i]));
					xmlNode.AppendChild(xmlNode2);
				}
			}
			return xmlNode;
		}
		/// <summary>
		/// Falls back to the type name when there is no comment.
		/// </summary>
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(this.comment))
			{
				return this.comment;
			}
			return base.ToString();
		}
		/// <summary>
		/// A negative, zero or positive result orders by ascending order number; obj must be an
		/// InputItem or the cast throws.
		/// </summary>
		public int CompareTo(object obj)
		{
			return this.orderNumber - ((InputItem)obj).orderNumber;
		}
	}
}
