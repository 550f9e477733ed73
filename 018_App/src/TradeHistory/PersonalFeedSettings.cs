/*
 * Holds the per-id active flag and filter string and writes them to, or reads them from, a
 * MySygnalFeedSettings XML element.
 */
using System.Xml;

namespace TradeHistory
{
    public class PersonalFeedSettings
    {
        public string Id;

        public bool Active;
        public string Filter = "0";

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement v;

            v = doc.CreateElement("MySygnalFeedSettings");
            v.Attributes.Append(doc.CreateAttribute("id"));
            v.Attributes.Append(doc.CreateAttribute("active"));
            v.Attributes.Append(doc.CreateAttribute("filter"));

            v.Attributes["id"].Value = Id;
            v.Attributes["active"].Value = Active.ToString();
            v.Attributes["filter"].Value = Filter;

            return v;
        }   

        /// <summary>
        /// Reads only active and filter; the caller sets Id. A missing attribute keeps the current
        /// value, and an active value other than true or false (in any case) makes bool.Parse
        /// throw.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {       
            if (node.Attributes["active"] != null)
            {
                Active = bool.Parse(node.Attributes["active"].Value);
            }
            if (node.Attributes["filter"] != null)
            {
                Filter = node.Attributes["filter"].Value;
            }
        }
    }
}
