/*
 * Parses numbers with a caller-chosen decimal separator and a space as group separator.
 * ParseLocalized builds a fresh NumberFormatInfo per call, and TryParseLocalized catches its
 * exceptions. TryParseNumber reuses one static NumberFormatInfo, overwriting its decimal separator
 * on every call, and uses double.TryParse. FilterMatcher, nested here, is an independent
 * case-insensitive substring filter.
 */
using System;
using System.Globalization;

namespace Utilities
{
    public static class NumberParser
    {
        private static NumberFormatInfo numberFormat;

        public static double ParseLocalized(string str, char div)
        {
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
            nfi.NumberDecimalSeparator = div.ToString();
            nfi.NumberGroupSeparator = " ";
            return Convert.ToDouble(str, nfi);
        }

        public static bool TryParseLocalized(string str, char div, ref double number)
        {
            try
            {
                number = ParseLocalized(str, div);
                return true;
            }
            catch (Exception) 
            {
                // On failure number keeps its previous value, unlike TryParseNumber, whose out
                // parameter becomes 0.
                return false;
            }
        }

        public static bool TryParseLocalized(string str, ref double number)
        {
            // Commas become periods first, so "3,5" parses as 3.5, but "1,234.5" becomes "1.234.5"
            // and fails.
            return TryParseLocalized(str.Replace(",", "."), '.', ref number);
        }

        public class FilterMatcher
        {
            private string[] filters;

            public FilterMatcher(string compositeFilter)
            {
                // Filters are split on '|' with empty entries dropped, so "eur||usd" yields two
                // filters.
                this.filters = string.IsNullOrEmpty(compositeFilter) ? new string[0] : compositeFilter.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            }

            /// <summary>
            /// An empty filter list matches every word, including null or empty ones. Otherwise the
            /// word must contain some filter, ignoring case, so "eur|usd" matches "EURGBP", and a
            /// null or empty word never matches.
            /// </summary>
            public bool Matches(string word)
            {
                if (string.IsNullOrEmpty(word))
                {
                    return this.filters.Length == 0;
                }
                for (int i = 0; i < this.filters.Length; i++)
                {
                    if (word.IndexOf(this.filters[i], StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        return true;
                    }
                }
                return this.filters.Length == 0;
            }
        }

        static NumberParser()
        {
            numberFormat = new NumberFormatInfo();
            numberFormat.NumberGroupSeparator = " ";
        }

        public static bool TryParseNumber(string str, char div, ref double number)
        {
            // The shared format object is mutated before each parse, so the separator applies only
            // to this call's parse.
            numberFormat.NumberDecimalSeparator = div.ToString();
            // NumberStyles.Number allows signs, thousands separators and a decimal point but no
            // exponent, so "1e3" fails here while ParseLocalized accepts it.
            return double.TryParse(str, NumberStyles.Number, numberFormat, out number);
        }

        public static bool TryParseNumber(string str, ref double number)
        {
            return TryParseNumber(str.Replace(",", "."), '.', ref number);
        }
    }
}
