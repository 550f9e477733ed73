namespace VerticalPanelProviders
{
    /// <summary>
    /// Text tests the data providers make on item keys and groups.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>The text is null or has no characters.</summary>
        public static bool IsEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
