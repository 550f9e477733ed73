namespace AppPaths
{
    /// <summary>
    /// The shown text of a column or caption key (the builder's debug visualizer captions, the new-module wizard's column
    /// table): the key's text in the current language, or in a language asked for (Localization.Localizer).
    /// </summary>
    public static partial class GenericHelper
    {
        public static string GetColumnName(string key)
        {
            return global::Localization.Localizer.GetString(key);
        }

        /// <summary>The key's text in the given language (e.g. "en", the name the script source uses).</summary>
        public static string GetOriginColumnName(string key, string language)
        {
            return global::Localization.Localizer.GetString(key, language);
        }
    }
}
