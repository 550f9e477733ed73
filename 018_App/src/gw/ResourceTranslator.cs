namespace gw
{
	/// <summary>
	/// The program's Localizer (Localization.Localizer) under the name these files use.
	/// </summary>
	public class ResourceTranslator : global::Localization.Localizer
	{
		protected ResourceTranslator()
		{
		}
	}
}
