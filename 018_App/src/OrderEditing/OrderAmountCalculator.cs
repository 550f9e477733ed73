/*
 * Derives an order amount, a percent and a ratio from settable inputs. The result properties are
 * recomputed on each read from the current field values, so inputs can be set in any order. Mode
 * decides whether Value is an absolute amount or a percent of BaseAmount.
 */
using com.TalnoNor.Trading.util;
using System;
using System.Reflection;

namespace OrderEditing
{
	public class OrderAmountCalculator
	{
		[Obfuscation(ApplyToMembers = true, Exclude = true)]
		public enum CalculationType
		{
			Fixed,
			Percentage
		}

		private CalculationType mode;

		private double entryPrice;

		private double exitPrice;

		private int lots;

		private int precision;

		private double pointValue;

		private double baseAmount;

		private double factor;

		private double value;

		public CalculationType Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}

		public double EntryPrice
		{
			get
			{
				return entryPrice;
			}
			set
			{
				entryPrice = value;
			}
		}

		public double ExitPrice
		{
			get
			{
				return exitPrice;
			}
			set
			{
				exitPrice = value;
			}
		}

		public int Lots
		{
			get
			{
				return lots;
			}
			set
			{
				lots = value;
			}
		}

		public int Precision
		{
			get
			{
				return precision;
			}
			set
			{
				precision = value;
			}
		}

		public double PointValue
		{
			get
			{
				return pointValue;
			}
			set
			{
				pointValue = value;
			}
		}

		public double BaseAmount
		{
			get
			{
				return baseAmount;
			}
			set
			{
				baseAmount = value;
			}
		}

		public double Factor
		{
			get
			{
				return factor;
			}
			set
			{
				factor = value;
			}
		}

		public double Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		public double ResultAmount
		{
			get
			{
				if (Mode == CalculationType.Percentage)
				{
					// Example: BaseAmount 2000 and Value 5 give 100 before passing to Utils.abfy
					// with Precision.
					double num = BaseAmount * (Value / 100.0);
					if (!double.IsInfinity(num))
					{
						return Utils.abfy(num, Precision);
					}
					// An infinite product is reported as 0.0.
					return 0.0;
				}
				return Utils.abfy(Value, Precision);
			}
		}

		public double ResultPercent
		{
			get
			{
				if (Mode == CalculationType.Percentage)
				{
					return Utils.abfy(Value, 2);
				}
				// Example: Value 100 and BaseAmount 2000 give 5. A zero BaseAmount with a nonzero
				// Value gives infinity, which returns 0.0; 0/0 gives NaN, which goes on to
				// Utils.abfy.
				double num = Value / BaseAmount * 100.0;
				if (!double.IsInfinity(num))
				{
					return Utils.abfy(num, 2);
				}
				return 0.0;
			}
		}

		/// <summary>
		/// Example: ResultAmount 100, Factor 1 and a price distance of 50 give 2. A NaN price makes
		/// the ratio NaN.
		/// </summary>
		public double ResultRatio => ResultAmount * Factor / PriceDistanceValue;

		private double PriceDistanceValue
		{
			get
			{
				// Checked first because converting NaN to decimal throws.
				if (double.IsNaN(EntryPrice) || double.IsNaN(ExitPrice))
				{
					return double.NaN;
				}
				// Decimal subtraction keeps the price digits exact: 1.2050 and 1.2000 differ by
				// 0.005, which times PointValue 10000 gives 50.
				return (double)Math.Abs((decimal)EntryPrice - (decimal)ExitPrice) * PointValue;
			}
		}
	}
}
