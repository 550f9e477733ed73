using System;
using System.Drawing;
using System.Globalization;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Number helpers (parsing stored numbers, rounding to a price step, decimal places) and the time
    /// format of the history files (milliseconds since 1970-01-01 UTC, as on the wire).
    /// </summary>
    public partial class Utils
    {
        #region numbers

        /// <summary>
        /// A number as the program writes it into its settings and messages: "." or "," as the
        /// decimal point, no grouping. Throws FormatException on anything else.
        /// </summary>
        public static double ParseNumber(string text)
        {
            return double.Parse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value rounded to that many decimals (half away from zero).
        /// </summary>
        public static double Round(double value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Cuts the value after that many decimals (towards zero), e.g. 1.239 to 2 decimals is 1.23.
        /// NaN (a level the account has not been sent) and values beyond decimal's range are
        /// returned as they are.
        /// </summary>
        public static double TruncateDecimals(double value, int decimals)
        {
            if (!(Math.Abs(value) * Math.Pow(10, decimals) < 7.9e28))
            {
                return value;
            }
            return (double)Utils.TruncateDecimal((decimal)value, decimals);
        }

        public static decimal TruncateDecimal(decimal value, int decimals)
        {
            decimal factor = 1m;
            for (int i = 0; i < decimals; i++)
            {
                factor *= 10m;
            }
            return Math.Truncate(value * factor) / factor;
        }

        /// <summary>
        /// The multiple of step nearest to value (value itself when step is not positive).
        /// </summary>
        public static double RoundToNearestStep(double value, double step)
        {
            if (!(step > 0) || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            return (double)(Math.Round((decimal)value / (decimal)step, MidpointRounding.AwayFromZero) * (decimal)step);
        }

        /// <summary>
        /// The multiple of step at or below value.
        /// </summary>
        public static double RoundDownToStep(double value, double step)
        {
            if (!(step > 0) || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            return (double)(Math.Floor((decimal)value / (decimal)step) * (decimal)step);
        }

        public static decimal RoundToTick(decimal value, decimal tick)
        {
            if (tick <= 0m)
            {
                return value;
            }
            return Math.Round(value / tick, MidpointRounding.AwayFromZero) * tick;
        }

        /// <summary>
        /// How many decimals the value has, at most max (0.001 has 3).
        /// </summary>
        public static int CountDecimals(decimal value, int max)
        {
            value = Math.Abs(value);
            int count = 0;
            while (count < max && value != Math.Truncate(value))
            {
                value *= 10m;
                count++;
            }
            return count;
        }

        public static int GetDecimalPlaces(decimal value) { return Utils.CountDecimals(value, 28); }
        public static int GetDecimalPlaces(double value, int min, int max) { return Math.Max(min, Utils.CountDecimals((decimal)value, max)); }
        // The decimals a value carries (1.2345 -> 4, 2.50 -> 1), and that count kept within [min, max].
        public static int GetSignificantDigits(decimal value) { return Utils.CountDecimals(value, 28); }

        /// <summary>
        /// The decimals that show the value with that many significant digits, never fewer than
        /// digits (0.000123 with 2 -> 5, 1.5 with 2 -> 2, 1e-12 with 2 -> 13; not capped). Zero and
        /// non-finite values give digits.
        /// </summary>
        public static int GetSignificantDecimals(double value, int digits)
        {
            double abs = Math.Abs(value);
            if (abs == 0 || double.IsNaN(abs) || double.IsInfinity(abs))
                return digits;
            int needed = digits - 1 - (int)Math.Floor(Math.Log10(abs));
            return Math.Max(digits, needed);
        }

        /// <summary>
        /// The colour shown for an item in the background: its alpha divided by the factor.
        /// </summary>
        public static Color FadeColor(Color color, double factor)
        {
            if (!(factor > 0))
            {
                return color;
            }
            return Color.FromArgb((int)(color.A / factor), color.R, color.G, color.B);
        }

        #endregion

        #region times in the history files: milliseconds since 1970-01-01 UTC

        #endregion
    }
}
