/*
 * Converts a settings group's properties to and from XML. ToXmlProperties wraps each property's
 * node in a "properties" element made by the shared document provider. ApplyXmlProperties rebuilds
 * properties from "property" child nodes and returns the new list to the group through callBack.
 */
using System;
using System.Xml;
using System.Collections;

namespace PropertyXml
{
    static class XmlPropertyHelper
    {
        public static XmlElement ToXmlProperties(AppPaths.ISettingsGroup caller)
        {
            if (caller == null)
                throw new ArgumentException("ManualBacktester::Util::GetXmlNode::Caller can't be NULL");

            XmlElement xmlRetProperties = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("properties");
            ArrayList arrayProps = caller.Properties;
            for (int i = 0; i < arrayProps.Count; i++)
            {
                // Every entry is cast to ConnectionField; ImportNode with a deep copy makes the
                // node and its children belong to the provider's document, so it can be appended.
                xmlRetProperties.AppendChild(Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode((arrayProps[i] as AppPaths.ConnectionField).ToXmlNode(), true));
            }
            return xmlRetProperties;
        }

        public static void ApplyXmlProperties(AppPaths.ISettingsGroup caller, XmlNode xmlProperties)
        {
            if (caller == null)
                throw new ArgumentException("ManualBacktester::Util::ApplyXmlProperties::Caller can't be NULL");
            if (xmlProperties == null)
                throw new ArgumentException("ManualBacktester::Util::ApplyXmlProperties::xmlProperties can't be NULL");

            ArrayList arrayProps = new ArrayList();
            for (int i = 0; i < xmlProperties.ChildNodes.Count; i++)
            {
                // Children with any other name are skipped; each matching node is passed to
                // RemoveProperty by name just before it is added.
                if (xmlProperties.ChildNodes[i].Name == "property")
                {
                    AppPaths.ConnectionField pi = new AppPaths.ConnectionField(xmlProperties.ChildNodes[i]);
                    AppPaths.ConnectionField.RemoveProperty(arrayProps, pi.Name);
                    arrayProps.Add(pi);
                }
            }
            // A node with no "property" children still calls callBack, passing an empty list.
            caller.callBack(arrayProps);
        }
    }
}
