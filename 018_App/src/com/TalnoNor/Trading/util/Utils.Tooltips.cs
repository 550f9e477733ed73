using System;
using System.Collections.Generic;
using System.Linq;

namespace com.TalnoNor.Trading.util
{
    public partial class Utils
    {
        /// <summary>
        /// Shows a small table tooltip (a header row and a row of cells), as the refused-order notice does. The main
        /// window sets the painter; until then the cells' text goes to the log.
        /// </summary>
        public static Action<List<TooltipCell>, List<TooltipCell>> ShowToolTipWindow = (header, row) =>
            Log(string.Join(" ", (header ?? new List<TooltipCell>()).Concat(row ?? new List<TooltipCell>()).Select(c => c?.Text)));

        /// <summary>A server answer as shown to the user: its message after the "error" key (ExtractMessage).</summary>
        public static string FormatServerMessage(string text) => ExtractMessage(text, "error");

        /// <summary>
        /// The message in a server answer: the text after the key (and the ':' or '=' that follows it), trimmed;
        /// the whole answer, trimmed, when the key is empty or not in it.
        /// </summary>
        public static string ExtractMessage(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            int at = string.IsNullOrEmpty(key) ? -1 : text.IndexOf(key, StringComparison.Ordinal);
            if (at < 0)
                return text.Trim();
            string rest = text.Substring(at + key.Length).TrimStart();
            if (rest.StartsWith(":") || rest.StartsWith("="))
                rest = rest.Substring(1);
            return rest.Trim().Trim('"').Trim();
        }
    }
}
