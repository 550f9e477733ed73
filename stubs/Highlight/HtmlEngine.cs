// Stand-in for the syntax highlighter library (see Configuration.cs). This file: the engine contract and the
// HTML engine, which escapes the text and wraps every token a pattern matches in a span of the pattern's colour
// (the first pattern that matches at a place wins, as the definition orders them).
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Highlight.Configuration;

namespace Highlight.Engines
{
    public interface IEngine
    {
        string Highlight(Definition definition, string input);
    }

    public class HtmlEngine : IEngine
    {
        public string Highlight(Definition definition, string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            if (definition == null || definition.OrderedPatterns.Count == 0)
                return WebUtility.HtmlEncode(input);

            // One alternation with a group per pattern, in the definition's order.
            var alternatives = new StringBuilder();
            for (int i = 0; i < definition.OrderedPatterns.Count; i++)
            {
                if (i > 0)
                    alternatives.Append('|');
                alternatives.Append("(?<p").Append(i).Append('>').Append(definition.OrderedPatterns[i].Expression).Append(')');
            }
            var regex = new Regex(alternatives.ToString(), RegexOptions.Multiline);

            var output = new StringBuilder();
            int position = 0;
            foreach (Match match in regex.Matches(input))
            {
                if (match.Length == 0)
                    continue;
                output.Append(WebUtility.HtmlEncode(input.Substring(position, match.Index - position)));
                Pattern pattern = null;
                for (int i = 0; i < definition.OrderedPatterns.Count; i++)
                {
                    if (match.Groups["p" + i].Success)
                    {
                        pattern = definition.OrderedPatterns[i];
                        break;
                    }
                }
                output.Append(Span(pattern == null ? definition.Style : pattern.Style, WebUtility.HtmlEncode(match.Value)));
                position = match.Index + match.Length;
            }
            output.Append(WebUtility.HtmlEncode(input.Substring(position)));
            return Span(definition.Style, output.ToString());
        }

        private static string Span(Style style, string html)
        {
            Color color = style.Colors.ForeColor;
            if (color.IsEmpty)
                return html;
            return "<span style=\"color: #" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2") + "\">" + html + "</span>";
        }
    }
}
