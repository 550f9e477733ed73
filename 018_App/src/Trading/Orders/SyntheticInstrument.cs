/*
 * Describes a synthetic instrument made of weighted legs and converts it to and from XML. ToXml
 * writes one Synthetic element holding the name, the operation as its integer value, the summand
 * and multiplier, and the destination panel name. It follows these with one Symbol child per leg,
 * holding the serialized instrument and its weight. FromXml reads the same layout back, and
 * FromXmlList applies it to each node of a list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Trading.Orders
{
    public class SyntheticInstrument
    {
        public string Name;
        public av.FormulaMode Operation;
        public double Summand, Multiplier;
        public com.TalnoNor.Trading.cache.DestinationPanel DestinationPanel;

        public XmlNode ToXml()
        {
            // Every node is created by the shared bq.XmlDocumentHolder.Document, so the returned
            // element belongs to that document. Appending it to another XmlDocument needs
            // ImportNode first.
            XmlElement xeComb = bq.XmlDocumentHolder.Document.CreateElement("Synthetic");
            xeComb.Attributes.Append(bq.XmlDocumentHolder.Document.CreateAttribute("Name"));
            xeComb.Attributes.Append(bq.XmlDocumentHolder.Document.CreateAttribute("Operation"));
            xeComb.Attributes.Append(bq.XmlDocumentHolder.Document.CreateAttribute("Summand"));
            xeComb.Attributes.Append(bq.XmlDocumentHolder.Document.CreateAttribute("Multiplier"));
            xeComb.Attributes.Append(bq.XmlDocumentHolder.Document.CreateAttribute("DestinationPanel"));
            xeComb.Attributes["Name"].Value = this.Name;
            xeComb.Attributes["Operation"].Value = ((int)this.Operation).ToString();
            // Numbers are written with the invariant culture, so FromXml, which parses with the
            // same culture, reads them back regardless of the machine's locale.
            xeComb.Attributes["Summand"].Value = this.Summand.ToString(CultureInfo.InvariantCulture);
            xeComb.Attributes["Multiplier"].Value = this.Multiplier.ToString(CultureInfo.InvariantCulture);
            xeComb.Attributes["DestinationPanel"].Value = this.DestinationPanel.ToString();

            for (int i = 0; i < this.Symbols.Count; ++i)
            {
                XmlElement xeSymbol = bq.XmlDocumentHolder.Document.CreateElement("Symbol");
                xeSymbol.Attributes.Append(bq.XmlDocumentHolder.Document.CreateAttribute("Name"));
                xeSymbol.Attributes.Append(bq.XmlDocumentHolder.Document.CreateAttribute("Weight"));
                xeSymbol.Attributes["Name"].Value = this.Symbols[i].Instrument.Serialize();
                xeSymbol.Attributes["Weight"].Value = this.Symbols[i].Weight.ToString(CultureInfo.InvariantCulture);
                xeComb.AppendChild(xeSymbol);
            }

            return xeComb;
        }

        public static SyntheticInstrument FromXml(XmlNode xmlNode)
        {
            SyntheticInstrument comb = new SyntheticInstrument();
            comb.Name = xmlNode.Attributes["Name"].Value;
            comb.Operation = (av.FormulaMode)int.Parse(xmlNode.Attributes["Operation"].Value);
            comb.Summand = double.Parse(xmlNode.Attributes["Summand"].Value, CultureInfo.InvariantCulture);
            comb.Multiplier = double.Parse(xmlNode.Attributes["Multiplier"].Value, CultureInfo.InvariantCulture);

            // DestinationPanel is optional on read; without the attribute, the field keeps its
            // enum default. Enum.Parse accepts the name that ToXml writes.
            if (xmlNode.Attributes["DestinationPanel"] != null)
            {
                comb.DestinationPanel = (com.TalnoNor.Trading.cache.DestinationPanel)Enum.Parse(typeof(com.TalnoNor.Trading.cache.DestinationPanel), xmlNode.Attributes["DestinationPanel"].Value);
            }

            // Every child node is read as a leg in document order, so leg order survives a round
            // trip. A missing Name or Weight attribute throws NullReferenceException, and an
            // unparsable number throws FormatException.
            foreach (XmlNode xmlLeg in xmlNode.ChildNodes)
            {
                SyntheticLeg leg = new SyntheticLeg();
                leg.Instrument = CachedInstrument.DeserializeInstrument(xmlLeg.Attributes["Name"].Value);
                leg.Weight = double.Parse(xmlLeg.Attributes["Weight"].Value, CultureInfo.InvariantCulture);
                comb.Symbols.Add(leg);
            }

            return comb;
        }

        public static List<SyntheticInstrument> FromXmlList(XmlNodeList xmlList)
        {
            List<SyntheticInstrument> lst = new List<SyntheticInstrument>();
            foreach (XmlNode xmlItem in xmlList)
            {
                lst.Add(SyntheticInstrument.FromXml(xmlItem));
            }
            return lst;
        }

        public List<SyntheticLeg> Symbols = new List<SyntheticLeg>();
    }

    public class SyntheticLeg
    {
        public LorbeVik.Cache.Instruments.InstrumentDescription Instrument;
        public double Weight;
    }
}
