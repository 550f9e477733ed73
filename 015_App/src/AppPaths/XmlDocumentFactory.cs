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
	}
}
