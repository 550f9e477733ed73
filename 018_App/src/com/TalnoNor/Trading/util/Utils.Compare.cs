namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The tests of the depth table's row conditions (a row is coloured by the first condition its
    /// size or its source meets).
    /// </summary>
    public partial class Utils
    {
        /// <summary>
        /// Whether value compares to reference as the symbol says; the text symbols (Contains,
        /// NotContains) never match a number. The lot size is not used.
        /// </summary>
        public static bool CompareFloats(double value, double reference, ComparingSymbols symbol, double lotSize)
        {
            switch (symbol)
            {
                case ComparingSymbols.Less: return value < reference;
                case ComparingSymbols.LessOrEqual: return value <= reference;
                case ComparingSymbols.More: return value > reference;
                case ComparingSymbols.MoreOrEqual: return value >= reference;
                case ComparingSymbols.Equal: return value == reference;
                case ComparingSymbols.NotEqual: return value != reference;
                default: return false;
            }
        }

        /// <summary>
        /// Whether a text (a quote's source) compares to the condition's text as the symbol says:
        /// Equal, NotEqual, Contains, NotContains, exact (ordinal) comparison; the number symbols
        /// never match a text. A missing text counts as empty.
        /// </summary>
        public static bool CompareStrings(string value, string reference, ComparingSymbols symbol)
        {
            value = value ?? string.Empty;
            reference = reference ?? string.Empty;
            switch (symbol)
            {
                case ComparingSymbols.Equal: return string.Equals(value, reference, System.StringComparison.Ordinal);
                case ComparingSymbols.NotEqual: return !string.Equals(value, reference, System.StringComparison.Ordinal);
                case ComparingSymbols.Contains: return value.IndexOf(reference, System.StringComparison.Ordinal) >= 0;
                case ComparingSymbols.NotContains: return value.IndexOf(reference, System.StringComparison.Ordinal) < 0;
                default: return false;
            }
        }
    }
}
