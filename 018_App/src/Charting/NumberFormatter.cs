using System.Collections.Generic;

namespace Charting {
    public static class NumberFormatter {
        /// <summary>
        /// Builds a .NET format string, e.g. precision 2 gives "F2" and format "N" with precision 3
        /// gives "N3".
        /// </summary>
        public static string FormatNumber(int precision, string format = "") {
            // The builder is one static instance shared by every caller, so calls from several
            // threads at once can mix their output.
            NumberFormatter.builder.Remove(0, NumberFormatter.builder.Length);
            NumberFormatter.builder.Append(string.IsNullOrEmpty(format) ? "F" : format).Append(precision);
            return NumberFormatter.builder.ToString();
        }

        private static readonly System.Text.StringBuilder builder = new System.Text.StringBuilder();
    }
}
