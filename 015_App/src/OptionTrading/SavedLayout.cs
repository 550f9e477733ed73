namespace OptionTrading
{
    /// <summary>
    /// A chain table's column layout kept across the rebuild of the chain tables (the call table's
    /// layout, applied to the new call and put tables).
    /// </summary>
    public class SavedLayout
    {
        public SavedLayout(int version, System.Xml.XmlElement layout)
        {
            Version = version;
            akmo = layout;
        }

        public int Version { get; private set; }

        /// <summary>The table layout (the table's AlertsXml).</summary>
        public System.Xml.XmlElement akmo { get; private set; }
    }
}
