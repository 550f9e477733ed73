using System.Xml;

namespace ChartStyles
{
    /// <summary>
    /// The shared XML document the chart builds its saved elements with (the program's settings
    /// document, Charting.SettingsXmlStore.Document), under its hashed name.
    /// </summary>
    public static class __n6c23707a209ca83317c7d793
    {
        public static XmlDocument __n79f3a13074e1f39c99c3b034 => Charting.SettingsXmlStore.XmlDocumentProvider;
    }
}
