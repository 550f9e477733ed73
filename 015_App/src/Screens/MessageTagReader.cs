using System.Text.RegularExpressions;

namespace Screens
{
    /// <summary>
    /// Reads a value out of a server message text that carries a tagged element, e.g. the close answer
    /// <c>&lt;position-closed symbol="EURUSD" account="12345"/&gt;</c>: the value of an attribute of the first element of
    /// that name; empty when the text has no such element or attribute.
    /// </summary>
    internal static class MessageTagReader
    {
        public static string GetAttributeValue(string text, string element, string attribute)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(element) || string.IsNullOrEmpty(attribute))
            {
                return string.Empty;
            }
            Match match = Regex.Match(text, "<" + Regex.Escape(element) + "\\b[^>]*?\\b" + Regex.Escape(attribute) + "\\s*=\\s*[\"']([^\"']*)[\"']");
            return match.Success ? match.Groups[1].Value : string.Empty;
        }
    }
}
