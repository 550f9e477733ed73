using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Screens
{
    /// <summary>
    /// Fills the numbered places ({0}, {1} ...) of a JSON text with the arguments; the text's own braces stay as
    /// they are (string.Format would take them for places). Arguments are written in the invariant culture.
    /// </summary>
    internal static class JsonFormatter
    {
        private static readonly Regex Place = new Regex(@"\{(\d+)\}");

        public static string Format(string format, params object[] args)
        {
            return Place.Replace(format, match =>
            {
                int index = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                if (args == null || index >= args.Length)
                {
                    return match.Value;
                }
                return Convert.ToString(args[index], CultureInfo.InvariantCulture);
            });
        }
    }
}
