/*
 * Turns numbers into report text with a private NumberFormatInfo built from the current culture,
 * adding an optional prefix only before positive values. The precision setters change that one
 * info object, so each instance carries a single decimal count at a time. PriceFormatter keeps one
 * formatter per precision in a concurrent dictionary and reuses it.
 */
using System;
using System.Globalization;

namespace TradeHistory
{
	/// <summary>
	/// formats report values
	/// </summary>
	public partial class NumberFormatter
	{
		/// string format for double values
		public static string format = "N";
		/// format without symbols (N)
		public const string DefaultFormat = "N";
		private string prefix = "";
		private NumberFormatInfo numberFormat = new NumberFormatInfo();
		/// precision (numbers after dot) for Price format
		public int lastDecimals = -1;
		/// precision for percent format
		public int lastPercentDecimals = -1;

		public NumberFormatter() 
		{
			// The Number fields take the culture's percent separators and percent decimal digits,
			// so N and f output follows those until SetDecimals or SetPercentDecimals changes the
			// digit count.
			numberFormat.NumberGroupSizes = NumberFormatInfo.CurrentInfo.NumberGroupSizes;
			numberFormat.NumberDecimalSeparator = NumberFormatInfo.CurrentInfo.PercentDecimalSeparator;
			numberFormat.NumberGroupSeparator = NumberFormatInfo.CurrentInfo.PercentGroupSeparator;
			numberFormat.PositiveSign = NumberFormatInfo.CurrentInfo.PositiveSign;
			numberFormat.NegativeSign = NumberFormatInfo.CurrentInfo.NegativeSign;
			numberFormat.NumberDecimalDigits = NumberFormatInfo.CurrentInfo.PercentDecimalDigits;
		}

		static NumberFormatter()
		{
			format = "N";
		}

		public string FormatNumber(double f)
		{
			// NaN returns its own text before the prefix logic; format is a shared static, so
			// changing it affects every instance, and a format that throws gives "unformatted".
			if (Double.IsNaN(f))
				return Double.NaN.ToString();

			string returnValue = "";
			// Zero and negative values get no prefix; e.g. prefix "+" with 2 decimals turns 1.5
			// into "+1.50".
			if (f > 0) returnValue = prefix;
			try
			{
				return returnValue + f.ToString(format, numberFormat);
			} 
			catch 
			{
				return "unformatted";
			}
		}
	
		public string FormatFixed(double f)
		{
			// NaN and formatting errors give "0", and "f" writes no group separators.
			if (Double.IsNaN(f))
				return "0";

			string returnValue = "";
			if (f > 0) returnValue = prefix;
			try
			{
				return returnValue + f.ToString("f", numberFormat);
			} 
			catch 
			{
				return "0";
			}
		}
		public string FormatLong(long f)
		{
			string returnValue = "";
			if (f > 0) returnValue = prefix;
			return returnValue + f.ToString("N0", numberFormat);
		}

		public string Format(long f)
		{
			return FormatLong(f);
		}

		public void SetDecimals(int t)
		{
			if (lastDecimals!=t)
			{
				numberFormat.NumberDecimalDigits = t;
				lastDecimals = t;
			}
		}
		public void SetPercentDecimals(int t)
		{
			// This compares against lastPercentDecimals, and both setters write the same
			// NumberDecimalDigits, so price and percent precision overwrite each other.
			if (lastPercentDecimals!=t)
			{
				numberFormat.NumberDecimalDigits = t;
				lastPercentDecimals = t;
			}
		}
		public void SetPrefix(string t)
		{
			prefix = t;
		}			
	}

	/// <summary> cache of formatters per precision - optimization of cpu
	/// </summary>
	internal static class PriceFormatter
	{
		public static string FormatPrice(double price, int precision)
		{
			NumberFormatter formatter;
			// A precision not yet seen gets a new formatter with that decimal count before it is
			// stored, so later calls reuse it.
			if (!formatters.TryGetValue(precision, out formatter))
			{
				formatter = new NumberFormatter();
				formatter.SetDecimals(precision);
				formatters[precision] = formatter;
			}
			return formatter.FormatNumber(price);
		}

		public static string ToPriceString(double price, int precision)
		{
			return FormatPrice(price, precision);
		}

		private static System.Collections.Concurrent.ConcurrentDictionary<int, NumberFormatter> formatters = new System.Collections.Concurrent.ConcurrentDictionary<int, NumberFormatter>();
	}
}
