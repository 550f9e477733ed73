namespace AppPaths
{
	/// <summary>
	/// The program's Localizer (Localization.Localizer) under the name these files use.
	/// </summary>
	public class Localizer : global::Localization.Localizer
	{
		protected Localizer()
		{
		}
	}
}
