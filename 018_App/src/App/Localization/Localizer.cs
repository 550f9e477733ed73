namespace App.Localization
{
	/// <summary>
	/// The program's Localizer (global::Localization.Localizer) as files inside the App namespaces
	/// reach it, where "Localization" names this namespace.
	/// </summary>
	public class Localizer : global::Localization.Localizer
	{
		protected Localizer()
		{
		}
	}
}
