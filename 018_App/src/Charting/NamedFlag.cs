/*
 * A named on/off flag that is saved as an XML element with Name and Enabled attributes and can be
 * read back from one. New elements are created from the shared SettingsXmlStore document.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using com.TalnoNor.Trading.util;

namespace Charting {
	public class NamedFlag {
		private bool enabled;
		private string description;
		private string name;

		// Properties
		public bool Enabled { get => this.enabled; set => this.enabled = value; }

		public string Description { get => this.description; set => this.description = value; }

		public string Name { get => this.name; set => this.name = value; }

		// Methods
		public override string ToString() => this.Name;

		/// <summary>
		/// Enabled is written with bool.ToString as "True" or "False", which Boolean.TryParse reads
		/// back.
		/// </summary>
		public XmlNode ToXmlNode() {
			XmlElement b = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("qtc");
			b.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Name"));
			b.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Enabled"));
			b.Attributes["Name"].Value = this.Name;
			b.Attributes["Enabled"].Value = this.Enabled.ToString();
			return b;
		}

		/// <summary>
		/// Both attributes must exist, because a missing one makes the indexer return null before
		/// .Value is read. An Enabled text that does not parse counts as true.
		/// </summary>
		public static NamedFlag FromXmlNode(XmlNode xmlNode) {
			bool result;
			return new NamedFlag() {
				Name = xmlNode.Attributes["Name"].Value,
				Enabled = Boolean.TryParse(xmlNode.Attributes["Enabled"].Value, out result) ? result : true
			};
		}

		/// <summary>
		/// Each item is cast to XmlNode, and the flags are kept in list order.
		/// </summary>
		public static List<NamedFlag> FromXmlNodeList(XmlNodeList xmlList) {
			List<NamedFlag> list = new List<NamedFlag>();
            foreach (object item in xmlList) {
                NamedFlag flag = NamedFlag.FromXmlNode((XmlNode)item);
                list.Add(flag);
            }
			return list;
		}
	}
}
