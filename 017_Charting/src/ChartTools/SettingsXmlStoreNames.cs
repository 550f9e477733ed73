using System.Xml;

namespace ChartTools
{
    /// <summary>
    /// The drawings make their template elements in the program's settings document, which they
    /// name XmlDocument.
    /// </summary>
    public static class SettingsXmlStoreNames
    {
        extension(Charting.SettingsXmlStore)
        {
            public static XmlDocument XmlDocument => Charting.SettingsXmlStore.Document;
        }
    }
}
