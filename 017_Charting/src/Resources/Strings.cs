namespace Resources
{
	/// <summary>
	/// The program's Localizer (Localization.Localizer) under the name these files use.
	/// </summary>
	public class Strings : global::Localization.Localizer
	{
		protected Strings()
		{
		}
	}
}
