using System.Collections.Generic;

namespace Charting {
    public static class NumberFormatter {
        /// <summary>
        /// Builds a .NET format string, e.g. precision 2 gives "F2" and format "N" with precision 3
        /// gives "N3".
        /// </summary>
        public static string FormatNumber(int precision, string format = "") {
            // The builder is one static instance shared by every caller, so access to it is
            // serialised with a lock.
            lock (NumberFormatter.builder) {
                NumberFormatter.builder.Remove(0, NumberFormatter.builder.Length);
                NumberFormatter.builder.Append(string.IsNullOrEmpty(format) ? "F" : format).Append(precision);
                return NumberFormatter.builder.ToString();
            }
        }

        /// <summary>
        /// The number with as many decimals as it has (decimals, counted by the caller) and group
        /// separators, e.g. 1234.5 with 1 gives "1,234.5".
        /// </summary>
        public static string GetAdaptiveStringNumber(double value, int decimals) {
            return value.ToString("N" + System.Math.Max(0, decimals));
        }

        private static readonly System.Text.StringBuilder builder = new System.Text.StringBuilder();
    }
}
