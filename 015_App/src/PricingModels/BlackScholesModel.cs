using System;
using System.Collections.Generic;
using OrderEntry2;

namespace PricingModels
{
	/// <summary>
	/// The Black-Scholes pricing model of the option analyzer: its curves are the analysed positions' summed values
	/// over a range of underlying prices.
	/// </summary>
	public class BlackScholesModel : PriceModel
	{
		/// <summary>How many prices each curve is computed at.</summary>
		private const int PointCount = 201;

		/// <summary>
		/// The curves of a calculation: the main one (LineIndex -1) and one for each extra line shown (LineIndex 0 to
		/// 4). With lines by volatility, every curve is Change days ahead and a line's shift is its volatility change
		/// in percent (the main curve: none); with lines by time, every curve has the volatility changed by Change
		/// percent and a line's shift is its number of days ahead (the main curve: today). The prices run from below
		/// the lowest to above the highest of the strikes and the underlying price. Null for no positions.
		/// </summary>
		public static List<PriceModel> CalculateSmileData(List<OptionStockModel> stocks)
		{
			if (stocks == null || stocks.Count == 0)
			{
				return null;
			}

			TradeSettings settings = stocks[0].Settings ?? new TradeSettings();
			double low = stocks[0].BasePrice;
			double high = stocks[0].BasePrice;
			foreach (OptionStockModel stock in stocks)
			{
				foreach (double price in new[] { stock.BasePrice, stock.IsOption ? stock.Strike : stock.EntryPrice })
				{
					if (price > 0)
					{
						low = low > 0 ? Math.Min(low, price) : price;
						high = Math.Max(high, price);
					}
				}
			}
			if (high <= 0)
			{
				return null;
			}
			// A quarter of the span on each side, and at least a fifth of the highest price.
			double margin = Math.Max((high - low) * 0.25, high * 0.2);
			low = Math.Max(0, low - margin);
			high += margin;

			bool byVolatility = settings.LinesType == LinesModel.VolatilityChange;
			var result = new List<PriceModel>();
			result.Add(Calculate(stocks, low, high, -1, byVolatility ? settings.Change : 0, byVolatility ? 0 : settings.Change));
			for (int i = 0; i < TradeSettings.LineCount; i++)
			{
				if (!settings.ShowLines[i])
				{
					continue;
				}
				double shift = settings.LineShifts[i];
				result.Add(Calculate(stocks, low, high, i, byVolatility ? settings.Change : shift, byVolatility ? shift : settings.Change));
			}
			return result;
		}

		private static PriceModel Calculate(List<OptionStockModel> stocks, double low, double high, int lineIndex, double daysPassed, double volatilityChange)
		{
			var curve = new BlackScholesModel { LineIndex = lineIndex };
			double step = (high - low) / (PointCount - 1);
			for (int p = 0; p < PointCount; p++)
			{
				double price = low + step * p;
				double value = 0;
				foreach (OptionStockModel stock in stocks)
				{
					value += stock.GetValue(price, daysPassed, volatilityChange);
				}
				curve.Add(price, value);
			}
			return curve;
		}
	}
}
