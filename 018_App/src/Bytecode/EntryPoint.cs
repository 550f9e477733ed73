/*
 * Names a callable function by its function name, segment, code offset and return data type, and
 * maps these to and from an "entryPoint" XML element.
 */
using Runtime;
using Runtime.Shared;
using System;
using System.Xml;
namespace Bytecode
{
	public class EntryPoint : Scripting2.CompiledUnit
	{
		public string FuncName;
		public string Segment;
		public int Offset;
		public readonly ScriptDataTypes RetValDataType;
		public string FunctionName
		{
			get
			{
				return this.FuncName;
			}
		}
		public EntryPoint(string funcName, string segment, int offset, ScriptDataTypes retValDataType)
		{
			this.FuncName = funcName;
			this.Segment = segment;
			this.Offset = offset;
			this.RetValDataType = retValDataType;
		}
		public XmlNode ToXml()
		{
			XmlElement xmlElement = ScriptUtilities.CreateElement("entryPoint");
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("funcName", this.FuncName));
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("segment", this.Segment));
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("offset", this.Offset));
			xmlElement.Attributes.Append(ScriptUtilities.CreateAttribute("retValue", this.RetValDataType));
			return xmlElement;
		}
		/// <summary>
		/// Satisfies the compiled-unit interface by returning the same element ToXml builds.
		/// </summary>
		XmlNode Scripting2.CompiledUnit.GetXmlNode()
		{
			return this.ToXml();
		}
		/// <summary>
		/// A missing attribute or any parse failure returns null instead of throwing. The return
		/// type name is matched without regard to case.
		/// </summary>
		public static EntryPoint FromXml(XmlNode xmlNode)
		{
			EntryPoint result;
			try
			{
				result = new EntryPoint(xmlNode.Attributes["funcName"].Value, xmlNode.Attributes["segment"].Value, int.Parse(xmlNode.Attributes["offset"].Value), (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xmlNode.Attributes["retValue"].Value, true));
			}
			catch (Exception exception)
			{
				result = null;
			}
			return result;
		}
	}
}
