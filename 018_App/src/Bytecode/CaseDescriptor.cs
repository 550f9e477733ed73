/*
 * Describes one case of a multi-way branch. It holds a case kind, a script data type, a key and a
 * value. Only the kind, type and value-or-key go into XML: a Constant case writes its value, and
 * any other kind writes its key.
 */
using Newtonsoft.Json;
using System.Xml;
namespace Bytecode
{	
	public class CaseDescriptor
	{
		private string key;
		private object value;
		private CaseKind caseType;
		private Runtime.Shared.ScriptDataTypes dataType;
		public string Key
		{
			get
			{
				return this.key;
			}
			set
			{
				this.key = value;
			}
		}
		public object Value
		{
			get
			{
				return this.value;
			}
		}
		public CaseKind CaseType
		{
			get
			{
				return this.caseType;
			}
		}
		public Runtime.Shared.ScriptDataTypes DataType
		{
			get
			{
				return this.dataType;
			}
		}
		public CaseDescriptor(CaseKind caseType, Runtime.Shared.ScriptDataTypes dataType, string key, object value)
		{
			this.caseType = caseType;
			this.key = key;
			this.value = value;
			this.dataType = dataType;
		}
		/// <summary>
		/// Builds a new descriptor from the same four fields, so a reference-typed value is shared
		/// with the original.
		/// </summary>
		public CaseDescriptor Clone()
		{
			return new CaseDescriptor(this.caseType, this.dataType, this.key, this.value);
		}
		internal XmlNode ToXml()
		{
			XmlElement xmlElement = ScriptUtilities.CreateElement("caseDescriptor");
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("type", this.CaseType));
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("dataType", this.dataType));
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("value", (this.caseType == CaseKind.Constant) ? this.value : this.key));
			return xmlElement;
		}
	}
}
