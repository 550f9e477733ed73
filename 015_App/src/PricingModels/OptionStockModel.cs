using System;
using com.TalnoNor.Trading.commons.options;
using OrderEntry2;
using PricingLibrary;

namespace PricingModels
{
	/// <summary>
	/// One analysed position (an option or the underlying itself) as the pricing model values it, with the chart
	/// type and the analyzer's line settings of the calculation it belongs to. Quantity is signed: positive for a
	/// buy, negative for a sell.
	/// </summary>
	public class OptionStockModel
	{
		public bool IsOption { get; set; }

		public bool IsCall { get; set; }

		public double Strike { get; set; }

		public double Quantity { get; set; }

		/// <summary>The price the position was (or would be) opened at.</summary>
		public double EntryPrice { get; set; }

		public double DaysToExpire { get; set; }

		/// <summary>The implied volatility, a fraction (0.25 for 25%).</summary>
		public double Volatility { get; set; }

		public double Rate { get; set; }

		/// <summary>The underlying price now.</summary>
		public double BasePrice { get; set; }

		public ChartTypeModel ChartType { get; set; }

		public TradeSettings Settings { get; set; }

		/// <summary>
		/// The position's value of the chart type at an underlying price, daysPassed days from now and with the
		/// volatility changed by volatilityChange percentage points. An option past its expiry (or whose volatility is
		/// unknown) is worth its intrinsic value; a greek that cannot be computed counts as 0.
		/// </summary>
		public double GetValue(double underlying, double daysPassed, double volatilityChange)
		{
			if (!IsOption)
			{
				switch (ChartType)
				{
					case ChartTypeModel.PL:
						return Quantity * (underlying - EntryPrice);
					case ChartTypeModel.Delta:
						return Quantity;
					default:
						return 0;
				}
			}

			double days = DaysToExpire - daysPassed;
			double volatility = Volatility + volatilityChange / 100;
			double value;
			switch (ChartType)
			{
				case ChartTypeModel.PL:
					value = BlackScholes.OptionPrice(IsCall, 0, underlying, Strike, days, volatility, Rate);
					if (double.IsNaN(value))
					{
						value = IsCall ? Math.Max(0, underlying - Strike) : Math.Max(0, Strike - underlying);
					}
					return Quantity * (value - EntryPrice);
				case ChartTypeModel.Delta:
					value = BlackScholes.Delta(IsCall, 0, underlying, Strike, days, volatility, Rate);
					if (double.IsNaN(value))
					{
						// At expiry the option moves one for one with the underlying once it is in the money.
						value = IsCall ? (underlying > Strike ? 1 : 0) : (underlying < Strike ? -1 : 0);
					}
					return Quantity * value;
				case ChartTypeModel.Gamma:
					value = BlackScholes.Gamma(0, underlying, Strike, days, volatility, Rate);
					break;
				case ChartTypeModel.Vega:
					value = BlackScholes.Vega(0, underlying, Strike, days, volatility, Rate);
					break;
				case ChartTypeModel.Theta:
					value = BlackScholes.Theta(IsCall, 0, underlying, Strike, days, volatility, Rate);
					break;
				case ChartTypeModel.Rho:
					value = BlackScholes.Rho(IsCall, 0, underlying, Strike, days, volatility, Rate);
					break;
				default:
					return 0;
			}
			return double.IsNaN(value) ? 0 : Quantity * value;
		}
	}
}
