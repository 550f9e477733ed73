namespace Positions
{
	/// <summary>
	/// A localization key read as text ("key".GetString()) or checked for being hidden by the
	/// branding ("key".IsHidden()), as the market depth panel writes it.
	/// </summary>
	internal static class LocalizedKeys
	{
		public static string GetString(this string key)
		{
			return Charting.Localization2.Translate(key);
		}

		public static string GetString(this string key, string[] parameters, string language)
		{
			return Localizer.GetString(key, parameters, language);
		}

		public static bool IsHidden(this string key)
		{
			return Localizer.IsHidden(key);
		}
	}
}
