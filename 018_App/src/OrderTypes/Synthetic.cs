/*
 * Describes a synthetic chart instrument built from weighted symbols and saves it to or restores
 * it from XML. ToXmlNode writes a Synthetic element whose attributes hold the name, the operation
 * as its integer value, the summand and multiplier, and the destination panel by enum name, with
 * one Symbol child per entry holding the serialized instrument and its weight. FromXml reads the
 * same layout back, and FromXmlList applies FromXml to each node of a list. Elements are created
 * through the shared settings document provider, so the returned node belongs to that document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using Charting3;
using InstrumentLookup = Trading.Orders.CachedInstrument;

namespace OrderTypes
{
    /// <summary> Синтетический инструмент </summary>
    public class SyntheticInstrument
    {
        /// <summary> Название синтетического инструмента </summary>
        public string Name;

        public DrawTool Operation;

        public double Summand;

        public double Multiplier;

        public List<SyntheticSymbol> Symbols = new List<SyntheticSymbol>();

        public DestinationPanel DestinationPanel;

        /// <summary> Сериализует объект </summary>
        /// <returns>Объект в виде XmlNode</returns>
        public XmlNode ToXmlNode()
        {
            // Each attribute is appended empty first and then filled by name below, so all five
            // are always written.
            XmlElement synthNode = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Synthetic");
            synthNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Name"));
            synthNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Operation"));
            synthNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Summand"));
            synthNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Multiplier"));
            synthNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("DestinationPanel"));

            synthNode.Attributes["Name"].Value = Name;
            // Operation is stored as its integer value and DestinationPanel as its enum name, and
            // FromXml parses each the same way. Changing the enum members' numbers or names
            // therefore changes how saved settings read back.
            synthNode.Attributes["Operation"].Value = ((int)Operation).ToString();
            // Invariant culture keeps a dot as the decimal separator whatever the user's locale,
            // so 1.5 is written as 1.5 and never as 1,5, and double.Parse in FromXml reads it back
            // the same way.
            synthNode.Attributes["Summand"].Value = Summand.ToString(CultureInfo.InvariantCulture);
            synthNode.Attributes["Multiplier"].Value = Multiplier.ToString(CultureInfo.InvariantCulture);
            synthNode.Attributes["DestinationPanel"].Value = DestinationPanel.ToString();

            for (int i = 0; i < Symbols.Count; i++)
            {
                XmlElement symbolNode = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("Symbol");
                symbolNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Name"));
                symbolNode.Attributes.Append(global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("Weight"));
                // The instrument goes in as its own serialized string, which FromXml turns back
                // into an instrument with DeserializeInstrument.
                symbolNode.Attributes["Name"].Value = Symbols[i].Instrument.Serialize();
                symbolNode.Attributes["Weight"].Value = Symbols[i].Weight.ToString(CultureInfo.InvariantCulture);

                synthNode.AppendChild(symbolNode);
            }

            return synthNode;
        }

        public static SyntheticInstrument FromXml(XmlNode xmlNode)
        {
            SyntheticInstrument synthetic = new SyntheticInstrument();
            synthetic.Name = xmlNode.Attributes["Name"].Value;
            synthetic.Operation = (DrawTool)int.Parse(xmlNode.Attributes["Operation"].Value);
            synthetic.Summand = double.Parse(xmlNode.Attributes["Summand"].Value, CultureInfo.InvariantCulture);
            synthetic.Multiplier = double.Parse(xmlNode.Attributes["Multiplier"].Value, CultureInfo.InvariantCulture);

            // DestinationPanel is optional when reading: if the attribute is absent, the field
            // keeps its default value. The other attributes are required, because a missing one
            // makes the indexer return null and the following .Value access throw.
            if (xmlNode.Attributes["DestinationPanel"] != null)
            {
                synthetic.DestinationPanel = (DestinationPanel)Enum.Parse(typeof(DestinationPanel), xmlNode.Attributes["DestinationPanel"].Value);
            }

            // Each child node is read as a symbol whatever its element name, so the node is
            // expected to hold only the Symbol children that ToXmlNode writes.
            foreach (XmlNode symbolNode in xmlNode.ChildNodes)
            {
                SyntheticSymbol syntSymbol = new SyntheticSymbol();
                syntSymbol.Instrument = InstrumentLookup.DeserializeInstrument(symbolNode.Attributes["Name"].Value);
                syntSymbol.Weight = double.Parse(symbolNode.Attributes["Weight"].Value, CultureInfo.InvariantCulture);

                synthetic.Symbols.Add(syntSymbol);
            }
            return synthetic;
        }

        /// <summary>
        /// Nodes are parsed in list order. An exception from one malformed node propagates, and no
        /// partial list is returned.
        /// </summary>
        public static List<SyntheticInstrument> FromXmlList(XmlNodeList xmlList)
        {
            List<SyntheticInstrument> synthetics = new List<SyntheticInstrument>();
            foreach (XmlNode xmlNode in xmlList)
            {
                synthetics.Add(FromXml(xmlNode));
            }
            return synthetics;
        }
    }

    public class SyntheticSymbol
    {
        public InstrumentDescription Instrument;

        public double Weight;
    }
}
