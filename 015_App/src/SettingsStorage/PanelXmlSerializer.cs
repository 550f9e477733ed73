using System.Collections;
using System.Xml;

namespace SettingsStorage
{
    /// <summary>
    /// Writes a panel part's settings (its Properties list) to a "properties" element of
    /// "property" children and hands such an element back to its callBack, as the panels keep
    /// their settings in the workspace.
    /// </summary>
    public static class PanelXmlSerializer
    {
        public static XmlElement Save(Resources.IPropertyProvider provider)
        {
            XmlDocument document = Charting.SettingsXmlStore.XmlDocumentProvider;
            XmlElement element = document.CreateElement("properties");
            // Every panel part names its settings list "Properties"; IPropertyProvider itself
            // only reads them back (callBack).
            ArrayList properties = provider.GetType().GetProperty("Properties")?.GetValue(provider, null) as ArrayList;
            if (properties != null)
            {
                foreach (object item in properties)
                {
                    if (item is ChartStyles.PropertyItem property)
                    {
                        element.AppendChild(document.ImportNode(property.ToXmlNode(), true));
                    }
                }
            }
            return element;
        }

        public static void Load(Resources.IPropertyProvider provider, XmlElement value)
        {
            if (value == null)
            {
                return;
            }
            // The element saved above, or the element the owner wrapped it in.
            XmlNode element = value.Name == "properties" ? value : (value["properties"] ?? (XmlNode)value);
            ArrayList properties = new ArrayList();
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.Name == "property")
                {
                    properties.Add(new ChartStyles.PropertyItem(node));
                }
            }
            provider.callBack(properties);
        }
    }
}
