/*
 * Turns chart price data into single values. GetSourceValue picks or derives one number for a bar,
 * either from a set of columns (time, open, high, low, close, volume, indexed by column then bar)
 * or from one bar's row in the same order; the Source constants name its selector values.
 * Atan2Angle and MaxInRange are standalone helpers. Every member is static and nothing is stored.
 */
using System;
// The price columns (time, open, high, low, close, volume) and one bar's row of them.
using PriceArrays = double[][];
using PriceRow = double[];

namespace App.Charting
{
	public class PriceMath
	{
		public const double Epsilon = 1E-11;

		public const double MinPrice = -9.999999999999999E+08;

		public const double MaxPrice = 9.999999999999999E+08;

		public const int DecimalDigits = 4;

		/// <summary>
		/// These are the selector values for GetSourceValue. SourceOpenCopy and SourceHighCopy
		/// share the values of SourceOpen and SourceHigh, so either name picks the same result.
		/// </summary>
		public const int SourceOpen = 0;

		public const int SourceHigh = 1;

		public const int SourceHighCopy = 1;

		public const int SourceOpenCopy = 0;

		public const int SourceLow = 2;

		public const int SourceClose = 3;

		public const int SourceMedian = 4;

		public const int SourceTypical = 5;

		public const int SourceWeighted = 6;

		public const int SourceTime = 7;

		public const int SourceOpenBar = 8;

		public const int SourceRange = 9;

		public const int SourceHighLowSpread = 10;

		public const int SourceHighCloseSpread = 11;

		public const int SourceVolume = 12;

		public const int KindTime = 0;

		public const int KindTick = 1;

		public const int KindBar = 2;

		public const int KindLine = 3;

		/// <summary>
		/// Returns 0 for a null set, a bar index outside data[0], or an unknown selector. Selectors
		/// 0 to 3 give open, high, low and close; 4 is (high + low) / 2, so high 12 and low 10 give
		/// 11; 5 is (high + low + close) / 3; 7 is the time and 8 the open again; 10 and 11 are
		/// |high − low| and |high − close|; 12 is volume. Only the time column's length is checked,
		/// so every other column must be at least that long.
		/// </summary>
		public static double GetSourceValue(PriceArrays data, int i, int source)
		{
			double result = 0.0;
			if (data == null)
			{
				result = 0.0;
			}
			else
			{
				if (i < 0 || i >= data[0].Length)
				{
					result = 0.0;
				}
				else
				{
					switch (source)
					{
					case 0:
						result = data[1][i];
						break;
					case 1:
						result = data[2][i];
						break;
					case 2:
						result = data[3][i];
						break;
					case 3:
						result = data[4][i];
						break;
					case 4:
						result = (data[2][i] + data[3][i]) / 2.0;
						break;
					case 5:
						result = (data[3][i] + data[4][i] + data[2][i]) / 3.0;
						break;
					case 6:
						result = (data[3][i] + data[4][i] + data[2][i] + data[2][i]) / 4.0;
						break;
					case 7:
						result = data[0][i];
						break;
					case 8:
						result = data[1][i];
						break;
					case 9:
						result = data[2][i] - data[1][i];
						break;
					case 10:
						result = Math.Abs(data[2][i] - data[3][i]);
						break;
					case 11:
						result = Math.Abs(data[2][i] - data[4][i]);
						break;
					case 12:
						result = data[5][i];
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same selectors on one row. Only null is checked, so the row must hold at least
		/// six values for every selector to work.
		/// </summary>
		public static double GetSourceValue(PriceRow data, int source)
		{
			double result = 0.0;
			if (data == null)
			{
				result = 0.0;
			}
			else
			{
				switch (source)
				{
				case 0:
					result = data[1];
					break;
				case 1:
					result = data[2];
					break;
				case 2:
					result = data[3];
					break;
				case 3:
					result = data[4];
					break;
				case 4:
					result = (data[2] + data[3]) / 2.0;
					break;
				case 5:
					result = (data[3] + data[4] + data[2]) / 3.0;
					break;
				case 6:
					result = (data[3] + data[4] + data[2] + data[2]) / 4.0;
					break;
				case 7:
					result = data[0];
					break;
				case 8:
					result = data[1];
					break;
				case 9:
					result = data[2] - data[1];
					break;
				case 10:
					result = Math.Abs(data[2] - data[3]);
					break;
				case 11:
					result = Math.Abs(data[2] - data[4]);
					break;
				case 12:
					result = data[5];
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the standard angle of the point (x, −y) in [0, 2π), so (1, −1) gives π/4 and (1,
		/// 1) gives 7π/4. On the y axis it returns 3π/2 for y &gt; 0 and π/2 otherwise, including
		/// at the origin. On the negative x axis it returns π, and on the positive x axis 0.
		/// </summary>
		public static double Atan2Angle(double y, double x)
		{
			double result = 0.0;

			if (x == 0.0)
			{
				if (y > 0.0)
				{
					result = 4.71238898038469;
				}
				else
				{
					result = 1.5707963267948966;
				}
			}
			else
			{
				if (x > 0.0)
				{
					if (y < 0.0)
					{
						result = Math.Abs(Math.Atan(y / x));
					}
					else
					{
						result = 6.283185307179586 - Math.Abs(Math.Atan(y / x));
					}

					if (y == 0.0)
					{
						result = 0.0;
					}
				}
				else if (x < 0.0)
				{
					if (y < 0.0)
					{
						result = 3.141592653589793 - Math.Abs(Math.Atan(y / x));
					}
					else
					{
						result = 3.141592653589793 + Math.Abs(Math.Atan(y / x));
					}

					if (y == 0.0)
					{
						result = 3.141592653589793;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Skips leading zeros starting at beg, then takes the maximum up to end, exclusive. If
		/// every value in the range is zero, the skip stops at end and the result is 0.
		/// </summary>
		public static double MaxInRange(PriceRow mas, int beg, int end)
		{
			// mas[beg] is read before any bound check, so beg must be a valid index. For example,
			// with {0, 0, 3, 5, 2}, beg 0 and end 5, the skip reads 0, 0, 3 and stops with beg at
			// 3; the scan then sees 5 and 2 and returns 5.
			double result = mas[beg];
			while (result == 0.0 && mas.Length > beg && beg < end)
			{
				result = mas[beg++];
			}
			double value;
			for (int i = beg; i < end; i++)
			{
				value = mas[i];
				if (value > result)
				{
					result = value;
				}
			}
			return result;
		}
	}
}
