using System;

namespace TextSearch.Filters
{
    /// <summary>
    /// The lookups' text filter: the typed text split into words (at spaces and commas); a text
    /// matches when it contains any of the words, ignoring case. An empty filter matches every text.
    /// </summary>
    public class SearchConstraints
    {
        private readonly string[] terms;

        public SearchConstraints(string filter)
        {
            terms = string.IsNullOrWhiteSpace(filter)
                ? new string[0]
                : filter.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool Matches(string text)
        {
            if (terms.Length == 0)
                return true;
            if (string.IsNullOrEmpty(text))
                return false;
            for (int i = 0; i < terms.Length; i++)
            {
                if (text.IndexOf(terms[i], StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            }
            return false;
        }
    }
}
