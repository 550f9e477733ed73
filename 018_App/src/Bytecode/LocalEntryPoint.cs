/*
 * An entry point read from a global XML form, whose name may contain a "this" placeholder and
 * whose segment is set later by BindProjectName.
 */
using Runtime;
using Runtime.Shared;
using System;
using System.Xml;
namespace Bytecode
{
	internal class LocalEntryPoint : EntryPoint
	{
		/// <summary>
		/// Change the 'this' keyword to the specific project name and replace segment.
		/// </summary>
		internal void BindProjectName(string projectName)
		{
			// Every occurrence of "this" is replaced, so "this.Init" with project "P" becomes
			// "P.Init".
			base.FuncName = base.FuncName.Replace("this", projectName);
			base.Segment = projectName;
		}
		internal LocalEntryPoint(string funcName, string segment, int offset, ScriptDataTypes retValDataType) : base(funcName, segment, offset, retValDataType)
		{
		}
		/// <summary>
		/// Reads the "fullName" and "dataType" attributes rather than EntryPoint's names, and
		/// starts with an empty segment. Any failure returns null.
		/// </summary>
		internal static LocalEntryPoint FromGlobalXml(XmlNode xmlNode)
		{
			LocalEntryPoint result;
			try
			{
				result = new LocalEntryPoint(xmlNode.Attributes["fullName"].Value, "", int.Parse(xmlNode.Attributes["offset"].Value), (ScriptDataTypes)Enum.Parse(typeof(ScriptDataTypes), xmlNode.Attributes["dataType"].Value, true));
			}
			catch (Exception exception)
			{
				result = null;
			}
			return result;
		}
	}
}
