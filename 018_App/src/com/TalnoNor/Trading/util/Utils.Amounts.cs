using System;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The amount helpers of the withdrawal and transfer forms: an available balance cut (never
    /// rounded up) to the asset's decimals, an entered amount rounded up to the box's visible
    /// precision, the smaller of two amounts, and the five-second guard against a repeated request.
    /// </summary>
    public partial class Utils
    {
        /// <summary>
        /// An amount as the quantity boxes show it: in lots or in units as the session settings say
        /// (the callers have already turned lots into units when the session shows units), with the
        /// instrument's quantity decimals (LotLimits.FormatVolume).
        /// </summary>
        public static string FormatAmount(double amount, global::Trading.Orders.IInstrument instrument)
        {
            bool inLots = global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
            return global::Trading.Orders.LotLimits.FormatVolume(instrument, amount, inLots);
        }

        /// <summary>An amount divided by a price; 0 when the price is 0 or NaN (so a missing price does not throw).</summary>
        public static decimal SafeDivide(decimal amount, double divisor)
        {
            if (divisor == 0d || double.IsNaN(divisor))
                return 0m;
            return amount / (decimal)divisor;
        }

        /// <summary>The position strip's text for a count that is not set (the "---" it shows for an empty side).</summary>
        public const string unsetCntString = "---";

        /// <summary>The position strip's expanded layout, in which its numbers are always shortened (off unless set).</summary>
        public static bool isExpandedLayout;

        /// <summary>
        /// A number's text as it is, or, when it must be shortened, its short form (1.5K, 2.3M: AbbreviateVolume
        /// with one decimal); a value under a thousand keeps its text.
        /// </summary>
        public static string truncateNumbers(double value, string text, bool shorten)
        {
            if (shorten)
            {
                (bool abbreviated, string shortText) = AbbreviateVolume(value, 1);
                if (abbreviated)
                {
                    return shortText;
                }
            }
            return text;
        }

        /// <summary>Five seconds in DateTime ticks (compared with a difference of Ticks).</summary>
        public const long FIVE_SECONDS = 5 * TimeSpan.TicksPerSecond;

        /// <summary>
        /// The value cut toward zero to the given number of decimals, so a withdrawal maximum never
        /// exceeds the balance it comes from. Example: Truncate(10.239, 2) = 10.23. The cut is made in
        /// decimal, so 0.29 stays 0.29 (in double 0.29 * 100 is 28.999...). NaN, infinities, values
        /// too large for decimal and digits outside 0..15 come back unchanged.
        /// </summary>
        public static double Truncate(double value, int digits)
        {
            if (double.IsNaN(value) || double.IsInfinity(value) || digits < 0 || digits > 15 || Math.Abs(value) >= 7.9e27 / Math.Pow(10, digits))
            {
                return value;
            }
            decimal scale = Pow10(digits);
            return (double)(Math.Truncate((decimal)value * scale) / scale);
        }

        /// <summary>
        /// The value rounded away from zero to the given number of decimals: an entered amount with
        /// more decimals than the box shows goes up to the next shown step. Example: RoundUp(1.231m, 2)
        /// = 1.24m; RoundUp(1.23m, 2) = 1.23m. Digits outside 0..28 leave the value as it is.
        /// </summary>
        public static decimal RoundUp(decimal value, int digits)
        {
            if (digits < 0 || digits > 28)
            {
                return value;
            }
            decimal rounded = Math.Round(value, digits, MidpointRounding.AwayFromZero);
            if (rounded == value)
            {
                return value;
            }
            try
            {
                decimal scale = Pow10(digits);
                decimal cut = Math.Truncate(value * scale) / scale;
                return value > 0 ? cut + 1m / scale : cut - 1m / scale;
            }
            catch (OverflowException)
            {
                // value * 10^digits beyond decimal: a value that large has no decimals left to round.
                return value;
            }
        }

        private static decimal Pow10(int digits)
        {
            decimal result = 1m;
            for (int i = 0; i < digits; i++)
            {
                result *= 10m;
            }
            return result;
        }
    }
}
