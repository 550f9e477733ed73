namespace Globals
{
	/// <summary>
	/// The program's texts, pictures and icons (Localization.Localizer: GetString, GetImage, GetIcon) under the name
	/// the certificate information screen reaches them by.
	/// </summary>
	public class Resources : global::Localization.Localizer
	{
		protected Resources()
		{
		}
	}
}
