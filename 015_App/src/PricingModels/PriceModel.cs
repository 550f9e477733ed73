using System.Collections.Generic;

namespace PricingModels
{
	/// <summary>
	/// One curve of the option analyzer's chart: a value (the P/L or a greek of the analysed positions) at each
	/// underlying price, as a pricing model computes it. LineIndex tells the chart which line draws it: -1 the main
	/// plot, 0 to 4 the analyzer's extra lines.
	/// </summary>
	public class PriceModel
	{
		private readonly List<double> prices = new List<double>();
		private readonly List<double> values = new List<double>();

		public int LineIndex { get; set; } = -1;

		/// <summary>The underlying prices, ascending.</summary>
		public List<double> Prices
		{
			get { return prices; }
		}

		public List<double> Values
		{
			get { return values; }
		}

		public int Count
		{
			get { return prices.Count; }
		}

		public void Add(double price, double value)
		{
			prices.Add(price);
			values.Add(value);
		}

		/// <summary>The value at a price between two computed points, by straight-line interpolation; NaN outside.</summary>
		public double ValueAt(double price)
		{
			if (prices.Count == 0 || price < prices[0] || price > prices[prices.Count - 1])
			{
				return double.NaN;
			}
			int i = prices.BinarySearch(price);
			if (i >= 0)
			{
				return values[i];
			}
			i = ~i;
			double x0 = prices[i - 1], x1 = prices[i];
			return values[i - 1] + (values[i] - values[i - 1]) * (price - x0) / (x1 - x0);
		}
	}
}
