/*
 * Returns |end - start| as a percent of |start|, using end as the base when start is 0 and
 * returning 0 when both are 0. For example, 50 to 40 gives 20.
 */
using System;

namespace Serialization
{
	internal static class PercentMath
	{
		internal static double CalculatePercentChange(double startPrice, double endPrice)
		{
			double start = startPrice == 0d ? endPrice : startPrice;
			if (start == 0d)
			{
				return 0d;
			}
			return Math.Abs(endPrice - startPrice) / Math.Abs(start) * 100d;
		}
	}
}
