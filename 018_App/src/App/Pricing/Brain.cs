/*
 * Holds option-pricing helpers: a strike-distance comparer, a numeric range, small data holders, a
 * pricing-model base with one Black-Scholes implementation, and VannaVolgaModel, which derives
 * that model's inputs from market data. Underlier must be set before OptionSeries. Assigning
 * OptionSeries fetches the quote cache and runs CalculateDefaults, and that reads the underlier's
 * last price; with no underlier the read throws, the catch absorbs it, and no defaults are filled.
 * CalculateDefaults sets the ATM strike, the call and put strikes whose absolute delta is nearest
 * 0.25, and their volatilities. Properties exposes these values for editing, and callBack writes
 * the edited values back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.options;
using com.TalnoNor.Trading.util;
using Dialogs;

namespace App.Pricing;

/// <summary>
/// Orders strike settings by how far each strike lies from a reference price. Call-enabled settings
/// are measured against CallReference and all others against PutReference.
/// </summary>
internal class StrikeDistanceComparer : IComparer<StrikePriceSettings>
{
	public decimal CallReference;

	public decimal PutReference;

	/// <summary>
	/// Example: with CallReference 100 and PutReference 97, a call-enabled 103 strike has distance
	/// 3 and a put-only 98 strike has distance 1, so the 98 strike sorts first.
	/// </summary>
	public int Compare(StrikePriceSettings x, StrikePriceSettings y)
	{
		decimal distance = Math.Abs((decimal)x.StrikePrice - (x.CallEnabled ? CallReference : PutReference));
		return distance.CompareTo(Math.Abs((decimal)y.StrikePrice - (y.CallEnabled ? CallReference : PutReference)));
	}
}
public class DoubleRange
{
	private double lower;

	private double upper;

	public double Lower => lower;

	public double Upper => upper;

	/// <summary>
	/// Accepts the bounds in either order. SetBounds(5, 2) stores lower 2 and upper 5.
	/// </summary>
	public void SetBounds(double val1, double val2)
	{
		lower = Math.Min(val1, val2);
		upper = Math.Max(val1, val2);
	}

	/// <summary>
	/// Both bounds are inclusive, so with bounds 2 and 5, Contains(5) is true and Contains(5.0001)
	/// is false.
	/// </summary>
	public bool Contains(double value)
	{
		if (lower <= value)
		{
			return value <= upper;
		}
		return false;
	}
}
public class ExpiryStrike
{
	public OrderTypes.ExpiryDate Expiry;

	public decimal StrikePrice;

	public ExpiryStrike(OrderTypes.ExpiryDate expInfo, decimal strikePrice)
	{
		Expiry = expInfo;
		StrikePrice = strikePrice;
	}
}
public class SmileChartStyle
{
	public double Scale;

	public DoubleRange XRange;

	public DoubleRange YRange;

	public Color LowerColor;

	public Color UpperColor;

	public Color MiddleColor;
}
public abstract class OptionPricingModel
{
	public abstract PricingModelKind ModelType { get; }

	public abstract double NormalCdf(double x);

	public abstract double ImpliedVolatility(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double Price, double Int_Rate);

	public abstract double TheoreticalPrice(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate);

	public abstract double Delta(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate);

	public abstract double Vega(double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate);

	public abstract double Gamma(double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate);

	public abstract double Theta(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate);

	public abstract double Rho(bool isCall, double srok, double S_base, double X_strike, double Srok_calend, double IV, double Int_Rate);

	/// <summary>
	/// Returns a BlackScholesModel only for PricingModelKind.YieldBlack76 and null for every other
	/// kind, so callers must check the result.
	/// </summary>
	public static OptionPricingModel Create(PricingModelKind type)
	{
		if (type == PricingModelKind.YieldBlack76)
		{
			return new BlackScholesModel();
		}
		return null;
	}
}
/// <summary>
/// Each method turns its two day counts into years as (Srok_calend - srok) / 365 and treats
/// Int_Rate as a continuously compounded rate in the usual d1 and d2 terms.
/// </summary>
public class BlackScholesModel : OptionPricingModel
{
	public override PricingModelKind ModelType => PricingModelKind.YieldBlack76;

	/// <summary>
	/// Computes the standard normal cumulative probability from a fixed polynomial in |x| instead
	/// of integrating.
	/// </summary>
	public override double NormalCdf(double x)
	{
		double c1 = 0.049867347;
		double c2 = 0.0211410061;
		double c3 = 0.0032776263;
		double c4 = 3.80036E-05;
		double c5 = 4.88906E-05;
		double c6 = 5.383E-06;
		double absX = Math.Abs(x);
		double result = 1.0 + absX * (c1 + absX * (c2 + absX * (c3 + absX * (c4 + absX * (c5 + absX * c6)))));
		// The four squarings raise the polynomial to the 16th power.
		result *= result;
		result *= result;
		result *= result;
		result *= result;
		// At this point the result is the lower-tail probability for -|x|. For x = 0 the
		// polynomial is 1, so the result is 1 / 2.
		result = 1.0 / (2.0 * result);
		// Positive x takes the complement, which keeps the function symmetric: NormalCdf(x) +
		// NormalCdf(-x) = 1.
		if (x >= 0.0)
		{
			result = 1.0 - result;
		}
		return result;
	}

	/// <summary>
	/// A call returns N(d1), which lies between 0 and 1. A put returns N(d1) - 1, which lies
	/// between -1 and 0.
	/// </summary>
	public override double Delta(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
	{
		double term = (Srok_calend - srok) / 365.0;
		double d1 = (Math.Log(S_base / X_strike) + (Int_Rate + IV * IV / 2.0) * term) / (IV * Math.Sqrt(term));
		if (isCall)
		{
			return NormalCdf(d1);
		}
		return NormalCdf(d1) - 1.0;
	}

	public override double Gamma(double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
	{
		double term = (Srok_calend - srok) / 365.0;
		double d1 = (Math.Log(S_base / X_strike) + (Int_Rate + IV * IV / 2.0) * term) / (IV * Math.Sqrt(term));
		// The first factor is the standard normal density at d1, where 6.283185307179586 is 2π.
		// Dividing by S·σ·√T gives the same gamma for calls and puts.
		return Math.Exp(-1.0 * d1 * d1 / 2.0) / Math.Sqrt(6.283185307179586) / (S_base * IV * Math.Sqrt(term));
	}

	/// <summary>
	/// Applies the Black-Scholes formula with the strike discounted by e^(-rT). A zero volatility
	/// or zero term divides by zero in d1.
	/// </summary>
	public override double TheoreticalPrice(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
	{
		double term = (Srok_calend - srok) / 365.0;
		double d1 = (Math.Log(S_base / X_strike) + (Int_Rate + IV * IV / 2.0) * term) / (IV * Math.Sqrt(term));
		double d2 = d1 - IV * Math.Sqrt(term);
		if (isCall)
		{
			return S_base * NormalCdf(d1) - X_strike * Math.Exp(-1.0 * (Int_Rate * term)) * NormalCdf(d2);
		}
		return X_strike * Math.Exp(-1.0 * (Int_Rate * term)) * NormalCdf(-d2) - S_base * NormalCdf(-d1);
	}

	/// <summary>
	/// Finds the volatility by stepping upward from 1e-5 in steps of 0.1 until the model price
	/// exceeds Price. It then backs off one step, cuts the step tenfold and repeats, so the
	/// volatility is fixed one decimal digit at a time.
	/// </summary>
	public override double ImpliedVolatility(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double Price, double Int_Rate)
	{
		double term = (Srok_calend - srok) / 365.0;
		double modelPrice = 0.0;
		double volatility = 1E-05;
		// Any zero input, or an expiry at or before srok, returns 0 instead of searching.
		if (Price == 0.0 || S_base == 0.0 || X_strike == 0.0 || term <= 0.0)
		{
			return 0.0;
		}
		// A quoted price at or above the underlying price also returns 0.
		if (S_base <= Price)
		{
			return 0.0;
		}
		double step = 0.1;
		while (modelPrice <= Price)
		{
			modelPrice = TheoreticalPrice(isCall, srok, S_base, X_strike, Srok_calend, volatility, Int_Rate);
			// Example: if the price is first exceeded at 0.30001, the volatility drops back to
			// 0.20001 and the next try is 0.21001 with step 0.01. If that price is still below
			// target, the outer loop resumes stepping by 0.01 from there.
			while (modelPrice > Price && step > 1E-05 && volatility > 0.0001)
			{
				volatility -= step;
				step *= 0.1;
				volatility += step;
				modelPrice = TheoreticalPrice(isCall, srok, S_base, X_strike, Srok_calend, volatility, Int_Rate);
			}
			// Once the step has shrunk to about 1e-5, or the volatility is at or below 1e-4, an
			// overshoot is accepted. The result is therefore the first tried volatility whose
			// price exceeds Price, slightly above the exact root.
			if (modelPrice > Price)
			{
				return volatility;
			}
			volatility += step;
			// A price that even 10000 cannot reach is reported as positive infinity.
			if (volatility > 10000.0)
			{
				return double.PositiveInfinity;
			}
		}
		return volatility;
	}

	public override double Theta(bool isCall, double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
	{
		double term = (Srok_calend - srok) / 365.0;
		double d1 = (Math.Log(S_base / X_strike) + (Int_Rate + IV * IV / 2.0) * term) / (IV * Math.Sqrt(term));
		double d2 = d1 - IV * Math.Sqrt(term);
		if (isCall)
		{
			// Dividing the annual theta by 365 gives the price change per calendar day.
			return (-1.0 * (S_base * (Math.Exp(-1.0 * d1 * d1 / 2.0) / Math.Sqrt(6.283185307179586)) * IV) / (2.0 * Math.Sqrt(term)) - Int_Rate * X_strike * Math.Exp(-1.0 * (Int_Rate * term)) * NormalCdf(d2)) / 365.0;
		}
		return (-1.0 * (S_base * (Math.Exp(-1.0 * d1 * d1 / 2.0) / Math.Sqrt(6.283185307179586)) * IV) / (2.0 * Math.Sqrt(term)) + Int_Rate * X_strike * Math.Exp(-1.0 * (Int_Rate * term)) * NormalCdf(-d2)) / 365.0;
	}

	public override double Vega(double srok, double S_base, double X_strike, int Srok_calend, double IV, double Int_Rate)
	{
		double term = (Srok_calend - srok) / 365.0;
		double d1 = (Math.Log(S_base / X_strike) + (Int_Rate + IV * IV / 2.0) * term) / (IV * Math.Sqrt(term));
		// Dividing by 100 gives the price change for one volatility point, for example 20% to 21%,
		// not for a change of 1.0.
		return S_base * Math.Sqrt(term) * (Math.Exp(-1.0 * d1 * d1 / 2.0) / Math.Sqrt(6.283185307179586)) / 100.0;
	}

	/// <summary>
	/// Takes Srok_calend as a double, unlike the other methods. The result is scaled to a one-point
	/// (1%) change in Int_Rate.
	/// </summary>
	public override double Rho(bool isCall, double srok, double S_base, double X_strike, double Srok_calend, double IV, double Int_Rate)
	{
		double rate = Int_Rate;
		double spot = S_base;
		double strike = X_strike;
		double term = (Srok_calend - srok) / 365.0;
		double volatility = IV;
		double d2 = (Math.Log(spot / strike) + (rate + volatility * volatility / 2.0) * term) / (volatility * Math.Sqrt(term)) - volatility * Math.Sqrt(term);
		// Negating the strike and d2 turns the call formula K·T·e^(-rT)·N(d2) into the put formula
		// -K·T·e^(-rT)·N(-d2).
		if (!isCall)
		{
			strike *= -1.0;
			d2 *= -1.0;
		}
		return strike * term * Math.Exp(-1.0 * rate * term) * NormalCdf(d2) / 100.0;
	}
}
/// <summary>
/// Holds the ATM strike, the two target-delta strikes and their volatilities. Each is either
/// computed from the option series' quotes or entered by the user.
/// </summary>
public class VannaVolgaModel : ActionBase
{
	private OrderTypes.ExpiryDate expiry;

	private UnderlierPriceType underlierPriceType;

	private double domesticRate;

	private double foreignRate;

	/// <summary>
	/// Absolute delta the call and put strike searches aim for. Every candidate strike is scored by
	/// its distance from this value.
	/// </summary>
	private double targetDelta;

	public double AtmStrike;

	public double AtmVolatility;

	public decimal DeltaCallStrike;

	public double DeltaCallVolatility;

	public decimal DeltaPutStrike;

	public double DeltaPutVolatility;

	/// <summary>
	/// Last underlier price, adjusted by the rate differential when the price type is Forward. It
	/// is used as the spot price in every delta and volatility calculation.
	/// </summary>
	public decimal underlierPrice;

	public double TimeToExpiry;

	private decimal pointSize;

	/// <summary>
	/// Lower limit for any volatility, used both when validating values and as the fallback
	/// volatility in Properties.
	/// </summary>
	private decimal minVolatility;

	private int precision;

	private IInstrument underlier;

	private IInstrument optionSeries;

	private TradeHistory.QuoteCache quoteCache;

	/// <summary>
	/// Passed unchanged to every VolatilitySmileCalculator.CalculateQuoteVolatility call.
	/// </summary>
	public OrderTypes.TimeFrame curveSource;

	private readonly string propertyPrefix;

	/// <summary>
	/// Setting the expiry recomputes TimeToExpiry right away, so the forward adjustment always uses
	/// the current expiry.
	/// </summary>
	public OrderTypes.ExpiryDate Expiry
	{
		get
		{
			return expiry;
		}
		set
		{
			expiry = value;
			UpdateTimeToExpiry();
		}
	}

	/// <summary>
	/// Copies the underlier's point size and precision, which Properties uses for the strike limits
	/// and decimals. A null value leaves the previous copies unchanged.
	/// </summary>
	public IInstrument Underlier
	{
		get
		{
			return underlier;
		}
		set
		{
			underlier = value;
			if (underlier != null)
			{
				pointSize = (decimal)underlier.PointSize;
				precision = underlier.getPrecision();
			}
		}
	}

	/// <summary>
	/// Setting a non-null series resolves the quote cache and recomputes all defaults. If the
	/// series' quote controller is not a TradeHistory.QuoteCache, quoteCache is null and
	/// CalculateDefaults does nothing.
	/// </summary>
	public IInstrument OptionSeries
	{
		get
		{
			return optionSeries;
		}
		set
		{
			optionSeries = value;
			if (optionSeries != null)
			{
				quoteCache = optionSeries.DataCache.QuoteController as TradeHistory.QuoteCache;
				CalculateDefaults();
			}
		}
	}

	/// <summary>
	/// Goes through the Expiry setter, so TimeToExpiry is computed from the default date before any
	/// other field is set.
	/// </summary>
	public VannaVolgaModel()
	{
		Expiry = new OrderTypes.ExpiryDate(default(DateTime));
		underlierPriceType = UnderlierPriceType.CurrentLast;
		domesticRate = 0.0;
		foreignRate = 0.0;
		targetDelta = 0.25;
		minVolatility = 0.001m;
		precision = 5;
		propertyPrefix = "OptionsVolatilityModel.VannaVolga.";
	}

	/// <summary>
	/// Computes all six model inputs in one pass over the sorted strikes. Any exception, such as a
	/// strike missing from the call or put settings, ends the method silently and keeps whatever
	/// fields were already assigned.
	/// </summary>
	private void CalculateDefaults()
	{
		try
		{
			if (quoteCache != null)
			{
				int days = GetDaysToExpiry();
				UpdateTimeToExpiry();
				UpdateUnderlierPrice();
				List<decimal> strikes = GetStrikePrices();
				if (strikes != null && strikes.Count != 0)
				{
					Dictionary<decimal, StrikePriceSettings> putSettings;
					Dictionary<decimal, StrikePriceSettings> callSettings;
					BuildSettingsCaches(out putSettings, out callSettings);
					List<decimal> atmStrikes = new List<decimal>();
					double bestCallDistance = double.MaxValue;
					double bestPutDistance = double.MaxValue;
					for (int i = 0; i < strikes.Count; i++)
					{
						// Example with strikes 100, 110 and 120: price 95 gives 100 and price 125
						// gives 120. Price 104 falls between 100 and 110 below the 105 midpoint,
						// so it gives 100. Price 105 adds both 100 and 110.
						if ((i == 0 && underlierPrice <= strikes[i]) || (i == strikes.Count - 1 && underlierPrice >= strikes[i]))
						{
							atmStrikes.Add(strikes[i]);
						}
						else if (underlierPrice >= strikes[i] && underlierPrice <= strikes[i + 1])
						{
							decimal middle = (strikes[i] + strikes[i + 1]) / 2m;
							if (underlierPrice == middle)
							{
								atmStrikes.Add(strikes[i]);
								atmStrikes.Add(strikes[i + 1]);
							}
							else
							{
								atmStrikes.Add((underlierPrice < middle) ? strikes[i] : strikes[i + 1]);
							}
						}
						// Call volatilities come from the call settings paired with 0, and put
						// volatilities from the put settings paired with 1. The same pairing holds
						// in every method below.
						double callVolatility = VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, callSettings[strikes[i]], (double)underlierPrice, days, curveSource, 0, underlier);
						double callDelta = Math.Abs(VolatilitySmileCalculator.CalculateDelta(isCall: true, 0.0, (double)underlierPrice, (double)strikes[i], days, callVolatility, 0.0));
						double putVolatility = VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, putSettings[strikes[i]], (double)underlierPrice, days, curveSource, 1, underlier);
						double putDelta = Math.Abs(VolatilitySmileCalculator.CalculateDelta(isCall: false, 0.0, (double)underlierPrice, (double)strikes[i], days, putVolatility, 0.0));
						double callDistance = Math.Abs(targetDelta - callDelta);
						double putDistance = Math.Abs(targetDelta - putDelta);
						// The strict comparison keeps the lowest strike when two strikes are
						// equally close to the target delta.
						if (callDistance < bestCallDistance)
						{
							bestCallDistance = callDistance;
							DeltaCallStrike = strikes[i];
						}
						if (putDistance < bestPutDistance)
						{
							bestPutDistance = putDistance;
							DeltaPutStrike = strikes[i];
						}
					}
					// Only the first candidate becomes the ATM strike. A price sitting exactly on
					// a strike adds that strike twice.
					AtmStrike = (double)atmStrikes[0];
					double volatilitySum = 0.0;
					foreach (decimal strike in atmStrikes)
					{
						volatilitySum += VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, callSettings[strike], (double)underlierPrice, days, curveSource, 0, underlier);
						volatilitySum += VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, putSettings[strike], (double)underlierPrice, days, curveSource, 1, underlier);
					}
					// Averages the call and put volatilities of every candidate. For a price at
					// 105, that is four volatilities from the 100 and 110 strikes, divided by 4.
					AtmVolatility = volatilitySum / (atmStrikes.Count * 2);
					DeltaCallVolatility = VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, callSettings[DeltaCallStrike], (double)underlierPrice, days, curveSource, 0, underlier);
					DeltaPutVolatility = VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, putSettings[DeltaPutStrike], (double)underlierPrice, days, curveSource, 1, underlier);
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Repeats the nearest-strike scan from CalculateDefaults without touching any field. An empty
	/// strike list makes atmStrikes[0] throw, so the stored AtmStrike is validated and returned
	/// instead.
	/// </summary>
	private decimal CalculateAtmStrike()
	{
		decimal atmStrike = (decimal)AtmStrike;
		try
		{
			UpdateUnderlierPrice();
			List<decimal> strikes = GetStrikePrices();
			List<decimal> atmStrikes = new List<decimal>();
			for (int i = 0; i < strikes.Count; i++)
			{
				if ((i == 0 && underlierPrice <= strikes[i]) || (i == strikes.Count - 1 && underlierPrice >= strikes[i]))
				{
					atmStrikes.Add(strikes[i]);
				}
				else if (underlierPrice >= strikes[i] && underlierPrice <= strikes[i + 1])
				{
					decimal middle = (strikes[i] + strikes[i + 1]) / 2m;
					if (underlierPrice == middle)
					{
						atmStrikes.Add(strikes[i]);
						atmStrikes.Add(strikes[i + 1]);
					}
					else
					{
						atmStrikes.Add((underlierPrice < middle) ? strikes[i] : strikes[i + 1]);
					}
				}
			}
			atmStrike = atmStrikes[0];
		}
		catch (Exception)
		{
		}
		return ValidateValue(atmStrike, pointSize);
	}

	/// <summary>
	/// Returns the strike whose call delta is nearest targetDelta. It starts from the stored
	/// DeltaCallStrike, which is kept if the quote cache is missing or the scan throws.
	/// </summary>
	private decimal CalculateDeltaCallStrike()
	{
		decimal result = DeltaCallStrike;
		if (quoteCache != null)
		{
			try
			{
				int days = GetDaysToExpiry();
				UpdateUnderlierPrice();
				List<decimal> strikes = GetStrikePrices();
				Dictionary<decimal, StrikePriceSettings> putSettings;
				Dictionary<decimal, StrikePriceSettings> callSettings;
				BuildSettingsCaches(out putSettings, out callSettings);
				double bestDistance = double.MaxValue;
				for (int i = 0; i < strikes.Count; i++)
				{
					double volatility = VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, callSettings[strikes[i]], (double)underlierPrice, days, curveSource, 0, underlier);
					double delta = Math.Abs(VolatilitySmileCalculator.CalculateDelta(isCall: true, 0.0, (double)underlierPrice, (double)strikes[i], days, volatility, 0.0));
					double distance = Math.Abs(targetDelta - delta);
					if (distance < bestDistance)
					{
						bestDistance = distance;
						result = strikes[i];
					}
				}
			}
			catch (Exception)
			{
			}
		}
		return ValidateValue(result, pointSize);
	}

	/// <summary>
	/// The put version of CalculateDeltaCallStrike. The put delta is taken as an absolute value
	/// before comparing it with targetDelta.
	/// </summary>
	private decimal CalculateDeltaPutStrike()
	{
		decimal result = DeltaPutStrike;
		if (quoteCache != null)
		{
			try
			{
				int days = GetDaysToExpiry();
				UpdateUnderlierPrice();
				List<decimal> strikes = GetStrikePrices();
				Dictionary<decimal, StrikePriceSettings> putSettings;
				Dictionary<decimal, StrikePriceSettings> callSettings;
				BuildSettingsCaches(out putSettings, out callSettings);
				double bestDistance = double.MaxValue;
				for (int i = 0; i < strikes.Count; i++)
				{
					double volatility = VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, putSettings[strikes[i]], (double)underlierPrice, days, curveSource, 1, underlier);
					double delta = Math.Abs(VolatilitySmileCalculator.CalculateDelta(isCall: false, 0.0, (double)underlierPrice, (double)strikes[i], days, volatility, 0.0));
					double distance = Math.Abs(targetDelta - delta);
					if (distance < bestDistance)
					{
						bestDistance = distance;
						result = strikes[i];
					}
				}
			}
			catch (Exception)
			{
			}
		}
		return ValidateValue(result, pointSize);
	}

	/// <summary>
	/// Uses the same candidate selection and call-and-put averaging as CalculateDefaults. It
	/// returns the average in percent, or the stored AtmVolatility if the calculation fails.
	/// </summary>
	private decimal CalculateAtmVolatility()
	{
		decimal volatility = (decimal)AtmVolatility;
		if (quoteCache != null)
		{
			try
			{
				int days = GetDaysToExpiry();
				UpdateUnderlierPrice();
				List<decimal> strikes = GetStrikePrices();
				Dictionary<decimal, StrikePriceSettings> putSettings;
				Dictionary<decimal, StrikePriceSettings> callSettings;
				BuildSettingsCaches(out putSettings, out callSettings);
				List<decimal> atmStrikes = new List<decimal>();
				for (int i = 0; i < strikes.Count; i++)
				{
					if ((i == 0 && underlierPrice <= strikes[i]) || (i == strikes.Count - 1 && underlierPrice >= strikes[i]))
					{
						atmStrikes.Add(strikes[i]);
					}
					else if (underlierPrice >= strikes[i] && underlierPrice <= strikes[i + 1])
					{
						decimal middle = (strikes[i] + strikes[i + 1]) / 2m;
						if (underlierPrice == middle)
						{
							atmStrikes.Add(strikes[i]);
							atmStrikes.Add(strikes[i + 1]);
						}
						else
						{
							atmStrikes.Add((underlierPrice < middle) ? strikes[i] : strikes[i + 1]);
						}
					}
				}
				double volatilitySum = 0.0;
				foreach (decimal strike in atmStrikes)
				{
					volatilitySum += VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, callSettings[strike], (double)underlierPrice, days, curveSource, 0, underlier);
					volatilitySum += VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, putSettings[strike], (double)underlierPrice, days, curveSource, 1, underlier);
				}
				volatility = (decimal)volatilitySum / (atmStrikes.Count * 2);
			}
			catch (Exception)
			{
			}
		}
		return ValidateValue(volatility, minVolatility, convertToPercent: true);
	}

	/// <summary>
	/// Repeats the call-strike search and then looks up the chosen strike's volatility again. It
	/// returns that volatility in percent without changing DeltaCallStrike.
	/// </summary>
	private decimal CalculateDeltaCallVolatility()
	{
		decimal volatility = (decimal)DeltaCallVolatility;
		if (quoteCache != null)
		{
			try
			{
				int days = GetDaysToExpiry();
				UpdateUnderlierPrice();
				List<decimal> strikes = GetStrikePrices();
				Dictionary<decimal, StrikePriceSettings> putSettings;
				Dictionary<decimal, StrikePriceSettings> callSettings;
				BuildSettingsCaches(out putSettings, out callSettings);
				double bestDistance = double.MaxValue;
				decimal bestStrike = DeltaCallStrike;
				for (int i = 0; i < strikes.Count; i++)
				{
					double strikeVolatility = VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, callSettings[strikes[i]], (double)underlierPrice, days, curveSource, 0, underlier);
					double delta = Math.Abs(VolatilitySmileCalculator.CalculateDelta(isCall: true, 0.0, (double)underlierPrice, (double)strikes[i], days, strikeVolatility, 0.0));
					double distance = Math.Abs(targetDelta - delta);
					if (distance < bestDistance)
					{
						bestDistance = distance;
						bestStrike = strikes[i];
					}
				}
				volatility = (decimal)VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, callSettings[bestStrike], (double)underlierPrice, days, curveSource, 0, underlier);
			}
			catch (Exception)
			{
			}
		}
		return ValidateValue(volatility, minVolatility, convertToPercent: true);
	}

	/// <summary>
	/// The put version of CalculateDeltaCallVolatility.
	/// </summary>
	private decimal CalculateDeltaPutVolatility()
	{
		decimal volatility = (decimal)DeltaPutVolatility;
		if (quoteCache != null)
		{
			try
			{
				int days = GetDaysToExpiry();
				UpdateUnderlierPrice();
				List<decimal> strikes = GetStrikePrices();
				Dictionary<decimal, StrikePriceSettings> putSettings;
				Dictionary<decimal, StrikePriceSettings> callSettings;
				BuildSettingsCaches(out putSettings, out callSettings);
				double bestDistance = double.MaxValue;
				decimal bestStrike = DeltaPutStrike;
				for (int i = 0; i < strikes.Count; i++)
				{
					double strikeVolatility = VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, putSettings[strikes[i]], (double)underlierPrice, days, curveSource, 1, underlier);
					double delta = Math.Abs(VolatilitySmileCalculator.CalculateDelta(isCall: false, 0.0, (double)underlierPrice, (double)strikes[i], days, strikeVolatility, 0.0));
					double distance = Math.Abs(targetDelta - delta);
					if (distance < bestDistance)
					{
						bestDistance = distance;
						bestStrike = strikes[i];
					}
				}
				volatility = (decimal)VolatilitySmileCalculator.CalculateQuoteVolatility(quoteCache, optionSeries, Expiry.Date, putSettings[bestStrike], (double)underlierPrice, days, curveSource, 1, underlier);
			}
			catch (Exception)
			{
			}
		}
		return ValidateValue(volatility, minVolatility, convertToPercent: true);
	}

	/// <summary>
	/// A value below the minimum shows a message and returns the minimum unconverted. Otherwise a
	/// volatility is scaled to percent: 0.25 becomes 25, while 0.0005 against a 0.001 minimum
	/// returns 0.001.
	/// </summary>
	private decimal ValidateValue(decimal value, decimal minValue, bool convertToPercent = false)
	{
		if (value < minValue)
		{
			MessageBoxes.ShowMessageThreadSafe("Can't automatically calculate value. Please set it manually.", null);
			return minValue;
		}
		if (convertToPercent)
		{
			return value * 100m;
		}
		return value;
	}

	/// <summary>
	/// The cast truncates toward zero before 1 is added. An expiry 2.5 days ahead counts as 3, and
	/// one 0.5 days past counts as 1.
	/// </summary>
	private int GetDaysToExpiry()
	{
		return (int)(Expiry.Date - Utils.ServerTime).TotalDays + 1;
	}

	private List<decimal> GetStrikePrices()
	{
		// The strike list is read from the option series unless the session is in Underlier mode.
		// Duplicates are removed and the list is sorted ascending, because the ATM scans compare
		// neighbouring strikes.
		List<decimal> strikes = ((Utils.CurrentSession != InstrumentMode.Underlier) ? optionSeries : underlier).GetAllStrikePrices(Expiry).Distinct().ToList();
		strikes.Sort();
		return strikes;
	}

	public void UpdateUnderlierPrice()
	{
		double lastPrice = underlier.Level1.getLastPrice(null);
		// A NaN last price leaves underlierPrice at its previous value.
		if (double.IsNaN(lastPrice))
		{
			return;
		}
		underlierPrice = (decimal)lastPrice;
		if (underlierPriceType == UnderlierPriceType.Forward)
		{
			UpdateTimeToExpiry();
			double rateDifference = domesticRate / 100.0 - foreignRate / 100.0;
			// The rates are in percent. Example: domestic 5, foreign 2 and TimeToExpiry 0.5 give
			// e^0.015 ≈ 1.0151, so a last price of 100 becomes about 101.51.
			underlierPrice *= (decimal)Math.Pow(Math.E, rateDifference * TimeToExpiry);
		}
	}

	private void UpdateTimeToExpiry()
	{
		TimeToExpiry = GetDaysToExpiry() / 365.0;
	}

	/// <summary>
	/// Splits the expiry's strike settings into put and call dictionaries keyed by strike. A
	/// setting with both flags appears in both.
	/// </summary>
	private void BuildSettingsCaches(out Dictionary<decimal, StrikePriceSettings> putSettCache, out Dictionary<decimal, StrikePriceSettings> callSettCache)
	{
		List<StrikePriceSettings> settings = ((Utils.CurrentSession == InstrumentMode.Underlier) ? underlier.GetAllStrikePricesSettings(Expiry) : optionSeries.GetAllStrikePricesSettings(Expiry));
		putSettCache = new Dictionary<decimal, StrikePriceSettings>();
		callSettCache = new Dictionary<decimal, StrikePriceSettings>();
		foreach (StrikePriceSettings item in settings)
		{
			if (item.PutEnabled)
			{
				// Dictionary.Add throws on a repeated key, so two enabled settings with the same
				// strike make the calling calculation fail inside its catch.
				putSettCache.Add((decimal)item.StrikePrice, item);
			}
			if (item.CallEnabled)
			{
				callSettCache.Add((decimal)item.StrikePrice, item);
			}
		}
	}

	/// <summary>
	/// Builds a new list of editable properties on each read. Each name is propertyPrefix plus a
	/// key that callBack looks up, so the two sets of names must stay identical.
	/// </summary>
	public ArrayList Properties
	{
		get
		{
			ArrayList result = new ArrayList();
			string categoryGroup = "#0#" + Localization2.Translate("property.SeparatorGroup.OptionsVolatilityModel.VannaVolga");
			DynProperty property = new DynProperty(propertyPrefix + "underlierPrice", (int)underlierPriceType, 185, "property.Volatility lab");
			property.SortIndex = 0;
			property.Description = categoryGroup;
			property.ValueType = 0;
			// The combo numbers are Forward 0 and CurrentLast 1. callBack casts the stored value
			// straight to UnderlierPriceType, so these numbers must match that enum's values.
			property.Items = new object[2]
			{
				new Utils.ComboItem(Localization2.Translate("property.underlierPrice." + UnderlierPriceType.Forward.ToString()), 0),
				new Utils.ComboItem(Localization2.Translate("property.underlierPrice." + UnderlierPriceType.CurrentLast.ToString()), 1)
			};
			property.DependentNames = new List<string>
			{
				propertyPrefix + "domesticRate",
				propertyPrefix + "foreignRate"
			};
			result.Add(property);
			property = new DynProperty(propertyPrefix + "domesticRate", domesticRate, 1, "property.Volatility lab");
			property.Increment = 0.01;
			property.DecimalPlaces = 2;
			property.EnabledWhenFalse = underlierPriceType == UnderlierPriceType.Forward;
			property.CompareValue = 0;
			property.SortIndex = 1;
			property.SearchText = Localization2.Translate("property.OptionsVolatilityModel.VannaVolga.domesticRate.Tooltip");
			property.Description = categoryGroup;
			result.Add(property);
			property = new DynProperty(propertyPrefix + "foreignRate", foreignRate, 1, "property.Volatility lab");
			property.Increment = 0.01;
			property.DecimalPlaces = 2;
			property.EnabledWhenFalse = underlierPriceType == UnderlierPriceType.Forward;
			property.CompareValue = 0;
			property.SortIndex = 2;
			property.SearchText = Localization2.Translate("property.OptionsVolatilityModel.VannaVolga.foreignRate.Tooltip");
			property.Description = categoryGroup;
			result.Add(property);
			// Strike properties use the underlier's point size as both minimum and increment. Each
			// carries its recalculation method as a Func<decimal> in Items.
			property = new DynProperty(propertyPrefix + "ATMstrike", AtmStrike, 200, "property.Volatility lab");
			property.MinValue = (double)pointSize;
			property.Increment = (double)pointSize;
			property.DecimalPlaces = precision;
			property.SortIndex = 4;
			property.Description = categoryGroup;
			property.Items = new object[1] { (Func<decimal>)CalculateAtmStrike };
			property.SearchText = Localization2.Translate("property.OptionsVolatilityModel.VannaVolga.ATMstrike.ToolTip");
			result.Add(property);
			// Volatilities are shown in percent. An infinite ATM volatility is shown as
			// minVolatility.
			decimal volatilityPercent = ((!double.IsInfinity(AtmVolatility)) ? ((decimal)AtmVolatility * 100m) : minVolatility);
			property = new DynProperty(propertyPrefix + "ATMvola", (double)volatilityPercent, 200, "property.Volatility lab");
			property.MinValue = (double)minVolatility;
			property.Increment = (double)minVolatility;
			property.DecimalPlaces = 3;
			property.SortIndex = 5;
			property.Description = categoryGroup;
			property.Items = new object[1] { (Func<decimal>)CalculateAtmVolatility };
			property.SearchText = Localization2.Translate("property.OptionsVolatilityModel.VannaVolga.ATMvola.ToolTip");
			result.Add(property);
			property = new DynProperty(propertyPrefix + "DcallStrike", (double)DeltaCallStrike, 200, "property.Volatility lab");
			property.MinValue = (double)pointSize;
			property.Increment = (double)pointSize;
			property.DecimalPlaces = precision;
			property.SortIndex = 6;
			property.Description = categoryGroup;
			property.Items = new object[1] { (Func<decimal>)CalculateDeltaCallStrike };
			property.SearchText = Localization2.Translate("property.OptionsVolatilityModel.VannaVolga.DcallStrike.ToolTip");
			result.Add(property);
			volatilityPercent = (!double.IsNaN(DeltaCallVolatility) && !double.IsInfinity(DeltaCallVolatility) ? ((decimal)DeltaCallVolatility * 100m) : minVolatility);
			property = new DynProperty(propertyPrefix + "DcallVola", (double)volatilityPercent, 200, "property.Volatility lab");
			property.MinValue = (double)minVolatility;
			property.Increment = (double)minVolatility;
			property.DecimalPlaces = 3;
			property.SortIndex = 7;
			property.Description = categoryGroup;
			property.Items = new object[1] { (Func<decimal>)CalculateDeltaCallVolatility };
			property.SearchText = Localization2.Translate("property.OptionsVolatilityModel.VannaVolga.DcallVola.ToolTip");
			result.Add(property);
			property = new DynProperty(propertyPrefix + "DputStrike", (double)DeltaPutStrike, 200, "property.Volatility lab");
			property.MinValue = (double)pointSize;
			property.Increment = (double)pointSize;
			property.DecimalPlaces = precision;
			property.SortIndex = 8;
			property.Description = categoryGroup;
			property.Items = new object[1] { (Func<decimal>)CalculateDeltaPutStrike };
			property.SearchText = Localization2.Translate("property.OptionsVolatilityModel.VannaVolga.DputStrike.ToolTip");
			result.Add(property);
			volatilityPercent = (!double.IsNaN(DeltaPutVolatility) && !double.IsInfinity(DeltaPutVolatility) ? ((decimal)DeltaPutVolatility * 100m) : minVolatility);
			property = new DynProperty(propertyPrefix + "DputVola", (double)volatilityPercent, 200, "property.Volatility lab");
			property.MinValue = (double)minVolatility;
			property.Increment = (double)minVolatility;
			property.DecimalPlaces = 3;
			property.SortIndex = 9;
			property.Description = categoryGroup;
			property.Items = new object[1] { (Func<decimal>)CalculateDeltaPutVolatility };
			property.SearchText = Localization2.Translate("property.OptionsVolatilityModel.VannaVolga.DputVola.ToolTip");
			result.Add(property);
			return result;
		}
	}

	/// <summary>
	/// Copies back only the properties found in the list and leaves every missing one unchanged.
	/// Values read with a double cast must hold a boxed double, because the cast unboxes.
	/// </summary>
	public void callBack(ArrayList properties)
	{
		DynProperty property = DynProperty.FindProperty(properties, propertyPrefix + "underlierPrice");
		if (property != null)
		{
			underlierPriceType = (UnderlierPriceType)property.Value;
		}
		property = DynProperty.FindProperty(properties, propertyPrefix + "domesticRate");
		if (property != null)
		{
			domesticRate = (double)property.Value;
		}
		property = DynProperty.FindProperty(properties, propertyPrefix + "foreignRate");
		if (property != null)
		{
			foreignRate = (double)property.Value;
		}
		property = DynProperty.FindProperty(properties, propertyPrefix + "ATMstrike");
		if (property != null)
		{
			AtmStrike = (double)property.Value;
		}
		property = DynProperty.FindProperty(properties, propertyPrefix + "ATMvola");
		if (property != null)
		{
			// Converts the displayed percent back to a fraction, so 25 becomes 0.25.
			decimal volatility = (decimal)(double)property.Value / 100m;
			AtmVolatility = (double)volatility;
		}
		property = DynProperty.FindProperty(properties, propertyPrefix + "DcallStrike");
		if (property != null)
		{
			DeltaCallStrike = (decimal)(double)property.Value;
		}
		property = DynProperty.FindProperty(properties, propertyPrefix + "DcallVola");
		if (property != null)
		{
			decimal volatility = (decimal)(double)property.Value / 100m;
			DeltaCallVolatility = (double)volatility;
		}
		property = DynProperty.FindProperty(properties, propertyPrefix + "DputStrike");
		if (property != null)
		{
			DeltaPutStrike = (decimal)(double)property.Value;
		}
		property = DynProperty.FindProperty(properties, propertyPrefix + "DputVola");
		if (property != null)
		{
			decimal volatility = (decimal)(double)property.Value / 100m;
			DeltaPutVolatility = (double)volatility;
		}
	}
}
