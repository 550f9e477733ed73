namespace AppPaths
{
	/// <summary>
	/// The program's settings document (Charting.SettingsXmlStore) under the name these files use.
	/// </summary>
	public class XmlDocumentFactory : global::Charting.SettingsXmlStore
	{
		protected XmlDocumentFactory()
		{
		}

		/// <summary>The settings document new settings elements are created in (the same document).</summary>
		public static System.Xml.XmlDocument ActiveDocument
		{
			get
			{
				return global::Charting.SettingsXmlStore.XmlDocumentProvider;
			}
		}

		/// <summary>The same document under the hashed name the Ibovespa panel creates its settings elements in.</summary>
		public static System.Xml.XmlDocument __n9fbd280614f7f4b16512b378
		{
			get
			{
				return global::Charting.SettingsXmlStore.XmlDocumentProvider;
			}
		}
	}
}
