using System;

namespace PricingLibrary
{
	/// <summary>
	/// Black-Scholes model of a European option with a continuous dividend yield: the price, the
	/// volatility implied by a price, and the greeks. Time is the number of days to expiry over 365;
	/// volatility, yield and rate are fractions (0.25 for 25%). Theta is per day, vega and rho per one
	/// percentage point. A value that cannot be computed (no time left, no volatility, a price no
	/// volatility reaches) is NaN, which the callers show as empty.
	/// </summary>
	public static partial class BlackScholes
	{
		private const double DaysInYear = 365.0;

		public static double OptionPrice(bool isCall, double dividendYield, double underlying, double strike, double days, double volatility, double rate)
		{
			double t = days / DaysInYear;
			if (t <= 0 || volatility <= 0 || underlying <= 0 || strike <= 0)
			{
				return double.NaN;
			}
			double d1 = D1(dividendYield, underlying, strike, t, volatility, rate);
			double d2 = d1 - volatility * Math.Sqrt(t);
			double discountedUnderlying = underlying * Math.Exp(-dividendYield * t);
			double discountedStrike = strike * Math.Exp(-rate * t);
			return isCall
				? discountedUnderlying * Cdf(d1) - discountedStrike * Cdf(d2)
				: discountedStrike * Cdf(-d2) - discountedUnderlying * Cdf(-d1);
		}

		/// <summary>
		/// The volatility at which the model price equals the given option price, found by bisection
		/// between 0.01% and 500%.
		/// </summary>
		public static double ImpliedVolatility(bool isCall, double dividendYield, double underlying, double strike, double days, double optionPrice, double rate)
		{
			double low = 0.0001;
			double high = 5.0;
			double lowPrice = OptionPrice(isCall, dividendYield, underlying, strike, days, low, rate);
			double highPrice = OptionPrice(isCall, dividendYield, underlying, strike, days, high, rate);
			if (double.IsNaN(lowPrice) || double.IsNaN(highPrice) || optionPrice < lowPrice || optionPrice > highPrice)
			{
				return double.NaN;
			}
			for (int i = 0; i < 100; i++)
			{
				double mid = (low + high) / 2;
				double midPrice = OptionPrice(isCall, dividendYield, underlying, strike, days, mid, rate);
				if (Math.Abs(midPrice - optionPrice) < 1e-10)
				{
					return mid;
				}
				if (midPrice < optionPrice)
				{
					low = mid;
				}
				else
				{
					high = mid;
				}
			}
			return (low + high) / 2;
		}

		public static double Delta(bool isCall, double dividendYield, double underlying, double strike, double days, double volatility, double rate)
		{
			double t = days / DaysInYear;
			if (!IsValid(t, volatility, underlying, strike))
			{
				return double.NaN;
			}
			double d1 = D1(dividendYield, underlying, strike, t, volatility, rate);
			double carry = Math.Exp(-dividendYield * t);
			return isCall ? carry * Cdf(d1) : carry * (Cdf(d1) - 1);
		}

		public static double Gamma(double dividendYield, double underlying, double strike, double days, double volatility, double rate)
		{
			double t = days / DaysInYear;
			if (!IsValid(t, volatility, underlying, strike))
			{
				return double.NaN;
			}
			double d1 = D1(dividendYield, underlying, strike, t, volatility, rate);
			return Math.Exp(-dividendYield * t) * Pdf(d1) / (underlying * volatility * Math.Sqrt(t));
		}

		public static double Vega(double dividendYield, double underlying, double strike, double days, double volatility, double rate)
		{
			double t = days / DaysInYear;
			if (!IsValid(t, volatility, underlying, strike))
			{
				return double.NaN;
			}
			double d1 = D1(dividendYield, underlying, strike, t, volatility, rate);
			return underlying * Math.Exp(-dividendYield * t) * Pdf(d1) * Math.Sqrt(t) / 100;
		}

		public static double Theta(bool isCall, double dividendYield, double underlying, double strike, double days, double volatility, double rate)
		{
			double t = days / DaysInYear;
			if (!IsValid(t, volatility, underlying, strike))
			{
				return double.NaN;
			}
			double d1 = D1(dividendYield, underlying, strike, t, volatility, rate);
			double d2 = d1 - volatility * Math.Sqrt(t);
			double discountedUnderlying = underlying * Math.Exp(-dividendYield * t);
			double discountedStrike = strike * Math.Exp(-rate * t);
			double decay = -discountedUnderlying * Pdf(d1) * volatility / (2 * Math.Sqrt(t));
			double perYear = isCall
				? decay - rate * discountedStrike * Cdf(d2) + dividendYield * discountedUnderlying * Cdf(d1)
				: decay + rate * discountedStrike * Cdf(-d2) - dividendYield * discountedUnderlying * Cdf(-d1);
			return perYear / DaysInYear;
		}

		public static double Rho(bool isCall, double dividendYield, double underlying, double strike, double days, double volatility, double rate)
		{
			double t = days / DaysInYear;
			if (!IsValid(t, volatility, underlying, strike))
			{
				return double.NaN;
			}
			double d2 = D1(dividendYield, underlying, strike, t, volatility, rate) - volatility * Math.Sqrt(t);
			double discountedStrike = strike * Math.Exp(-rate * t);
			return (isCall ? discountedStrike * t * Cdf(d2) : -discountedStrike * t * Cdf(-d2)) / 100;
		}

		private static bool IsValid(double t, double volatility, double underlying, double strike)
		{
			return t > 0 && volatility > 0 && underlying > 0 && strike > 0;
		}

		private static double D1(double dividendYield, double underlying, double strike, double t, double volatility, double rate)
		{
			return (Math.Log(underlying / strike) + (rate - dividendYield + volatility * volatility / 2) * t) / (volatility * Math.Sqrt(t));
		}

		private static double Pdf(double x)
		{
			return Math.Exp(-x * x / 2) / Math.Sqrt(2 * Math.PI);
		}

		/// <summary>The standard normal distribution (Abramowitz-Stegun 26.2.17, error below 7.5e-8).</summary>
		private static double Cdf(double x)
		{
			double k = 1 / (1 + 0.2316419 * Math.Abs(x));
			double poly = k * (0.319381530 + k * (-0.356563782 + k * (1.781477937 + k * (-1.821255978 + k * 1.330274429))));
			double tail = Pdf(x) * poly;
			return x >= 0 ? 1 - tail : tail;
		}
	}
}
