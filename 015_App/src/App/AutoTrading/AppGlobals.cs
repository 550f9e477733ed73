using System.Xml;

namespace App.AutoTrading
{
    /// <summary>The program's shared objects the auto-trading panel reads: the XML document its saved settings' elements are made in.</summary>
    internal static class AppGlobals
    {
        public static XmlDocument XmlDocument
        {
            get { return global::Charting.SettingsXmlStore.XmlDocumentProvider; }
        }
    }
}
