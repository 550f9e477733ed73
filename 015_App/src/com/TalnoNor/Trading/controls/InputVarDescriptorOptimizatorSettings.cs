/*
 * Holds one optimizer parameter's settings (name, on/off flag, min–max range, precision, data
 * type) and converts them to and from a "parameter" XML element. ToXml builds the element through
 * the shared document provider of Charting.SettingsXmlStore, and the XmlNode constructor reads the
 * same five attributes back. DataType is neither written nor read.
 */
using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;

using com.TalnoNor.Runtime.Shared;
using ScriptDataTypes = Runtime.Shared.ScriptDataTypes;

using System.Xml;

namespace com.TalnoNor.Trading.controls{
	[Serializable]
	public class InputVarDescriptorOptimizatorSettings
	{
		public string Name;
		public bool Use;
		public double Min;
		public double Max;
		public int Precision;
		/// <summary>
		/// Тип данных данной настройки оптимизатора
		/// </summary>
		public ScriptDataTypes DataType;
		internal XmlNode ToXml()
		{
			XmlElement xe = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement ("parameter");
			xe.Attributes.Append (Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute ("name"));
			xe.Attributes.Append (Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute ("min"));
			xe.Attributes.Append (Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute ("max"));
			xe.Attributes.Append (Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute ("precision"));
			xe.Attributes.Append (Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute ("use"));
			xe.Attributes["name"].Value = Name;
			// Numbers are written with the current culture's default format; the constructor reads
			// them back through Utils.ParseNumber.
			xe.Attributes["min"].Value = Min.ToString();
			xe.Attributes["max"].Value = Max.ToString();
			xe.Attributes["precision"].Value = Precision.ToString();
			xe.Attributes["use"].Value = Use.ToString();
			return xe;
		}
			internal InputVarDescriptorOptimizatorSettings(){}
		/// <summary>
		/// Every attribute must be present, or the null indexer result throws on .Value; malformed
		/// precision or use text throws from int.Parse or bool.Parse, which accepts the
		/// "True"/"False" written by ToXml.
		/// </summary>
		internal InputVarDescriptorOptimizatorSettings(XmlNode what)
		{
			Name = what.Attributes["name"].Value;
			Min = Utils.ParseNumber(what.Attributes["min"].Value);
			Max = Utils.ParseNumber(what.Attributes["max"].Value);
			Precision = int.Parse(what.Attributes["precision"].Value);
			Use = bool.Parse(what.Attributes["use"].Value);
		}
	}
}
