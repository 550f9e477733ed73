namespace bq
{
	/// <summary>
	/// The program's settings document (Charting.SettingsXmlStore) under the name these files use.
	/// </summary>
	public class XmlDocumentHolder : global::Charting.SettingsXmlStore
	{
		protected XmlDocumentHolder()
		{
		}
	}
}
