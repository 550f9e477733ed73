/*
 * Holds a numeric range with its own step and decimal places, ordered by lower bound so a list of
 * intervals can be sorted. The constructor swaps reversed bounds, so LowerBound does not exceed
 * UpperBound at construction. Membership follows IntervalType, except that a step direction makes
 * the range half-open toward that direction.
 */
using System;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedControls
{
	public class NumericInterval : IComparable
	{
		public decimal LowerBound;
		public decimal UpperBound;
		public decimal Step;
		public int DecimalPlaces;
		public AdvancedNumericIntervalType IntervalType;

		public NumericInterval(decimal leftValue, decimal rightValue,
			decimal increment, int decimalPlaces,
			AdvancedNumericIntervalType intervalType)
		{
			if (rightValue < leftValue)
			{
				decimal oldLeft = leftValue;

				leftValue = rightValue;
				rightValue = oldLeft;
			}

			this.LowerBound = leftValue;
			this.UpperBound = rightValue;
			this.Step = increment;
			this.DecimalPlaces = decimalPlaces;
			this.IntervalType = intervalType;
		}

		public int CompareTo(object obj)
		{
			NumericInterval intv = obj as NumericInterval;

			// Anything that is not a NumericInterval, null included, compares as -1, placing this
			// interval before it.
			if (intv == null) return -1;

			return LowerBound.CompareTo(intv.LowerBound);
		}

		public bool IsInRange(decimal value, UpDownType upDown = UpDownType.None)
		{
			switch (upDown)
			{
				// Stepping up excludes the upper bound and stepping down excludes the lower bound,
				// whatever IntervalType says: for 1 to 5, Up accepts 1 but not 5, and Down accepts
				// 5 but not 1.
				case UpDownType.Up:
					return value >= LowerBound && value < UpperBound;
				case UpDownType.Down:
					return value > LowerBound && value <= UpperBound;
				default:
					return IsInRange(value);
			}
		}

		public bool IsInRange(decimal value)
		{
			switch (IntervalType)
			{
				case AdvancedNumericIntervalType.Closed:
					return value >= LowerBound && value <= UpperBound;
				case AdvancedNumericIntervalType.RightOpen:
					return value >= LowerBound && value < UpperBound;
				case AdvancedNumericIntervalType.LeftOpen:
					return value > LowerBound && value <= UpperBound;
				case AdvancedNumericIntervalType.Open:
					return value > LowerBound && value < UpperBound;
				// An unrecognised interval type contains no value.
				default:
					return false;
			}
		}
	}
}
