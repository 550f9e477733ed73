namespace Globals
{
	/// <summary>
	/// The program's Localizer (Localization.Localizer) under the name these files use.
	/// </summary>
	public class Lang : global::Localization.Localizer
	{
		protected Lang()
		{
		}
	}
}
