/*
 * Defines the JSON shape of an error reply and a history auto-load entry that converts to and from
 * an AutoLoadMap element with Symbol, Period and HistoryType attributes. FromXmlList passes each
 * node of a list through FromXmlNode in order. ToXmlNode builds its element from the shared
 * settings document and writes the same three attribute names that FromXmlNode reads, so an entry
 * can be written out and read back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LorbeVik.Cache.Instruments;
using OrderTypes;

namespace Connections {
    /// <summary>
    /// DataContractJsonSerializer fills this type; code and message must appear in the JSON or
    /// reading fails, while minutes may be absent and then stays 0.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ErrorResponse {
        public const int ErrorCodeFirst = 195;
        public const int ErrorCodeSecond = 215;
        public const int ErrorCodeThird = 214;

        private int codeValue;

        [System.Runtime.Serialization.DataMember(Name = "code", IsRequired = true)]
        public int Code {
            get { return codeValue; }
            set { codeValue = value; }
        }

        public int GetCode() { return Code; }

        private string _messageValue;

        [System.Runtime.Serialization.DataMember(Name = "message", IsRequired = true)]
        public string Message {
            get { return _messageValue; }
            set { _messageValue = value; }
        }

        private int _minutesValue;

        [System.Runtime.Serialization.DataMember(Name = "minutes", IsRequired = false)]
        public int Minutes {
            get { return _minutesValue; }
            set { _minutesValue = value; }
        }
    }

    public class AutoLoadItem {
        public InstrumentDescription Instrument;
        public int Period;
        public int HistoryType;

        /// <summary>
        /// Keeps the node order and returns an empty list for an empty node list; one node that
        /// FromXmlNode cannot read throws and stops the whole list.
        /// </summary>
        public static List<AutoLoadItem> FromXmlList(XmlNodeList xmlList) {
            List<AutoLoadItem> itemList = new List<AutoLoadItem>();
            foreach (XmlNode node in xmlList) {
                AutoLoadItem items = FromXmlNode(node);
                itemList.Add(items);
            }
            return itemList;
        }

        /// <summary>
        /// All three attributes must exist, since a missing one makes the indexer return null and
        /// the .Value access throw; a non-numeric Period or HistoryType throws FormatException from
        /// Convert.ToInt32.
        /// </summary>
        public static AutoLoadItem FromXmlNode(XmlNode xmlNode) {
            AutoLoadItem historyItem = new AutoLoadItem();
            historyItem.Instrument = InstrumentDescription.Deserialize(xmlNode.Attributes["Symbol"].Value);
            historyItem.Period = Convert.ToInt32(xmlNode.Attributes["Period"].Value);
            historyItem.HistoryType = Convert.ToInt32(xmlNode.Attributes["HistoryType"].Value);
            return historyItem;
        }

        /// <summary>
        /// Attributes are appended empty and then filled by name; Instrument must be non-null here,
        /// unlike in ToString.
        /// </summary>
        public XmlNode ToXmlNode() {
            XmlElement node = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("AutoLoadMap");
            node.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Symbol"));
            node.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Period"));
            node.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("HistoryType"));
            node.Attributes["Symbol"].Value = Instrument.Serialize();
            node.Attributes["Period"].Value = this.Period.ToString();
            node.Attributes["HistoryType"].Value = this.HistoryType.ToString();
            return node;
        }

        /// <summary>
        /// With no instrument, Period 5 and HistoryType 1, this gives "UNKNOWN Period:5 History
        /// type:1".
        /// </summary>
        public override string ToString() {
            return (Instrument != null ? Instrument.Serialize() : "UNKNOWN") + " Period:" + Period.ToString() + " History type:" + HistoryType.ToString();
        }
    }
}
