namespace AppPaths
{
    public static partial class GenericHelper
    {
        /// <summary>
        /// The column is not one a script reads (the new-module wizard leaves it out of its column table): it has no
        /// key, or its key is hidden in the program's texts ("#hidden#", as the settings form hides such fields).
        /// </summary>
        public static bool IsIgnoredColumn(string key)
        {
            return string.IsNullOrEmpty(key) || Charting.Localization2.TranslateIn(key, "en") == "#hidden#";
        }
    }
}
