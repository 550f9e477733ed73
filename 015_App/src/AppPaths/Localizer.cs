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

		/// <summary>The text of the key (the short form the dialogs call).</summary>
		public static string t(string key)
		{
			return GetString(key);
		}

		/// <summary>The text of the key in the given language.</summary>
		public static string t(string key, string language)
		{
			return GetString(key, language);
		}
	}
}
