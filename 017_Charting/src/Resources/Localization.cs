namespace Resources
{
	/// <summary>
	/// The program's Localizer (Localization.Localizer) under the name these files use.
	/// </summary>
	public class Localization : global::Localization.Localizer
	{
		protected Localization()
		{
		}
	}
}
