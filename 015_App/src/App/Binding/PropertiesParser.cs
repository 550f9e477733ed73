using System.Collections;
using System.Xml;

namespace App.Binding
{
    /// <summary>
    /// Reads the settings fields of a "properties" element (a defaults file): one field for each "property" child;
    /// a child that cannot be read is skipped.
    /// </summary>
    internal static class PropertiesParser
    {
        public static ArrayList Parse(XmlNode node)
        {
            ArrayList fields = new ArrayList();
            if (node == null)
            {
                return fields;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name != "property")
                {
                    continue;
                }
                try
                {
                    fields.Add(new ConnectionField(child));
                }
                catch
                {
                }
            }
            return fields;
        }
    }
}
