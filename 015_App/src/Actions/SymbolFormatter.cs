namespace Actions
{
    /// <summary>
    /// The typed search text as the symbol lookup matches it: without the spaces around it (none for no text).
    /// </summary>
    public static class SymbolFormatter
    {
        public static string Normalize(string pattern)
        {
            return pattern == null ? string.Empty : pattern.Trim();
        }
    }
}
