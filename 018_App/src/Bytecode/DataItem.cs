/*
 * Holds one data declaration: an address, a script data type, a structure (scalar, static array or
 * dynamic array) and a stored value. The declaration round-trips through a "dataItem" XML element.
 * FromXml parses the value only for scalars. Array values stay as their bracket text until
 * ResolveValue builds a ScriptArray from them. The static parsing helpers turn text into typed
 * values and are also used by the code and input item readers. ParseTypedValue tries a three-part
 * dotted reference through the loader before falling back to plain parsing.
 */
using Runtime.Shared;
using System;
using System.Linq;
using System.Xml;
using System.Globalization;
namespace Bytecode
{
	public class DataItem
	{
		internal readonly string Address;

		internal readonly ScriptDataTypes DataType;

		internal readonly ScriptVarStruct DataStruct;

		internal readonly object Value;

		public DataItem(string address, ScriptDataTypes dataType, ScriptVarStruct varStruct, object value)
		{
			this.Address = address;
			this.DataType = dataType;
			this.DataStruct = varStruct;
			this.Value = value;
		}
		internal object ResolveValue()
		{
			if (this.DataStruct == ScriptVarStruct.Scalar)
			{
				return this.Value;
			}
			if (this.DataStruct == ScriptVarStruct.StaticArray)
			{
				// Splitting on both bracket characters and dropping empty pieces turns "[2][3]"
				// into {"2", "3"}, which become the sizes {2, 3}.
				string[] array = ((string)this.Value).Split("][".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				int[] array2 = new int[array.Length];
				for (int i = 0; i < array2.Length; i++)
				{
					array2[i] = int.Parse(array[i]);
				}
				return new ScriptArray(this.DataType, array2);
			}
			if (this.DataStruct == ScriptVarStruct.DynamicArray)
			{
				// A dynamic array keeps only the number of dimensions; for "[][]" that is 2,
				// counted from the opening brackets, since the sizes between them may be empty.
				int num = ((string)this.Value).Count((char c) => c == '[');
				return new ScriptArray(this.DataType, num);
			}
			// Any other structure resolves to null.
			return null;
		}
		public XmlNode ToXml()
		{
			XmlElement xmlElement = ScriptUtilities.CreateElement("dataItem");
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("address", this.Address));

			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("dataType", this.DataType));
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("dataStruct", this.DataStruct));
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("value", this.Value));
			return xmlElement;
		}
		internal static DataItem FromXml(ProjectModel.ErrorReporter proc, XmlNode xml)
		{
			string text = xml.Attributes["address"].Value;
			ScriptDataTypes scriptDataTypes = (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xml.Attributes["dataType"].Value);
			ScriptVarStruct scriptVarStruct = (ScriptVarStruct)Enum.Parse(typeof(ScriptVarStruct), xml.Attributes["dataStruct"].Value);
			string value = null;
			// The value may come from a "value" attribute or, if that is absent, from a "value"
			// child element. With several such children, the last one wins.
			XmlAttribute xmlAttribute = xml.Attributes["value"];
			if (xmlAttribute != null)
			{
				value = xmlAttribute.Value;
			}
			else
			{
				foreach (XmlNode xmlNode in xml.ChildNodes)
				{
					if (xmlNode.Name == "value")
					{
						value = xmlNode.InnerText;
					}
				}
            }
			object value2 = null;
			switch (scriptVarStruct)
			{
			case ScriptVarStruct.Scalar:
				value2 = ParseTypedValue(proc, value, scriptDataTypes);
				break;
			case ScriptVarStruct.StaticArray:
			case ScriptVarStruct.DynamicArray:
				// Array values are kept as raw text and resolved later by ResolveValue. Any other
				// structure leaves the value null.
				value2 = value;
				break;
			}
			return new DataItem(text, scriptDataTypes, scriptVarStruct, value2);
		}
		/// <summary>
		/// Color is an int zero and DateTime a long zero, matching the types ParseValue returns.
		/// TimeSpan and unlisted types give null.
		/// </summary>
		public static object DefaultValue(ScriptDataTypes dataType)
		{
			switch (dataType)
			{
			case ScriptDataTypes.Boolean:
				return false;
			case ScriptDataTypes.Char:
				return '\0';
			case ScriptDataTypes.Color:
				return 0;
			case ScriptDataTypes.DateTime:
				return 0L;
			case ScriptDataTypes.Double:
				return 0.0;
			case ScriptDataTypes.Int:
				return 0;
			case ScriptDataTypes.String:
				return "";
			}
			return null;
		}
		/// <summary>
		/// The first pass counts non-empty pieces to size the result, and the second strips the
		/// closing brackets. For "[2][3]", splitting on '[' gives "", "2]" and "3]", which yields
		/// {2, 3}.
		/// </summary>
		internal static int[] ParseSizes(string sizesStr)
		{
			string[] array = sizesStr.Split(new char[]
			{
				'['
			});
			int num = 0;
			for (int i = 0; i < array.Length; i++)
			{
				num += ((array[i].Length > 0) ? 1 : 0);
			}
			int[] array2 = new int[num];
			num = 0;
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Length > 0)
				{
					array2[num++] = int.Parse(array[i].Replace("]", ""));
				}
			}
			return array2;
		}
		public static object ParseValue(string value, ScriptDataTypes dataType)
		{
			switch (dataType)
			{
			case ScriptDataTypes.Boolean:
				return bool.Parse(value);
			case ScriptDataTypes.Char:
				// Takes only the first character, so an empty string throws.
				return value[0];
			case ScriptDataTypes.Color:
				// Colors may be hex with a "0x" prefix, so "0xFF" gives 255; otherwise the text is
				// parsed as a decimal int.
				if (value.StartsWith("0x"))
				{
					return int.Parse(value.Remove(0, 2), NumberStyles.AllowHexSpecifier);
				}
				return int.Parse(value);
			case ScriptDataTypes.DateTime:
				return long.Parse(value);
			case ScriptDataTypes.Double:
				return ScriptUtilities.ParseDouble(value);
			case ScriptDataTypes.Int:
				return int.Parse(value);
			case ScriptDataTypes.String:
				return value;
			case ScriptDataTypes.TimeSpan:
				return TimeSpan.Parse(value);
			}
			return null;
		}
		internal static object ParseTypedValue(ProjectModel.ErrorReporter proc, string value, ScriptDataTypes dataType)
		{
			string[] array = value.Split(new char[]
			{
				'.'
			});
			// Text of exactly three dot-separated parts whose last part names the data type is
			// fetched through the loader, for example "P.x.Double" for a Double. An Int also
			// accepts "Color" as the last part. A value such as "1.5" has only two parts and is
			// parsed directly.
			if (array.Length == 3 && (array[2] == dataType.ToString() || (dataType == ScriptDataTypes.Int && array[2] == "Color")))
			{
				return ProjectModel.ErrorReporter.Loader.GetData(proc, array[0], value);
			}
            return ParseValue(value, dataType);
		}
	}
}
