namespace Resources
{
	/// <summary>
	/// The program's settings document (Charting.SettingsXmlStore) under the name these files use.
	/// </summary>
	public class SettingsXml : global::Charting.SettingsXmlStore
	{
		protected SettingsXml()
		{
		}
	}
}
