/*
 * Converts stop-loss and take-profit inputs between absolute prices, price distances and tick
 * counts for an instrument, and turns them into the price and risk texts shown for an order. Each
 * conversion first obtains a base price by passing the last valid quote's spread-adjusted bid and
 * ask, together with the order price and stop price, to CalculatePriceForSlTpUsingRiskAmount. The
 * SL or TP is then measured from that base price, and the sign depends on whether the operation is
 * a buy. UpdatePriceRiskTexts chains these helpers and passes the result to CalculateRiskForOrder.
 * GetAccountValue maps a HotKeyAction to a number computed from an Account and an AssetBalance,
 * and GetAccountValueText formats that number for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using OrderTypes;
using TradeHistory;
using AlertLevel = com.TalnoNor.Trading.cache.AlertLevel;

namespace com.TalnoNor.Trading.util
{
	public partial class Utils
	{
		public static decimal ConvertPriceToTicks(IInstrument instrument, Account account, int operation, double price)
		{
			// Only a quote that GetLastQuote treats as valid is used; with no such quote the price
			// is returned unchanged rather than as ticks.
			Quote1Message lastQuote = instrument.GetLastQuote(QuoteValid.Valid);
			decimal result;
			if (lastQuote != null)
			{
				// Operation 10000 is the value the rest of this file passes when isBuy is true, so
				// that side is measured from the ask spread and any other operation from the bid
				// spread.
				double d = (operation == 10000) ? lastQuote.AskSpread(account, instrument) : lastQuote.BidSpread(account, instrument);
				// The tick count comes from the distance between the requested price and the
				// chosen quote side, passed to CaclulateTicks with the quote price as its
				// reference point.
				result = instrument.CaclulateTicks(d, (decimal)price - (decimal)d, true);
			}
			else
			{
				result = (decimal)price;
			}
			return result;
		}

		/// <summary>
		/// Get value of SL \ TP offset in tics on instrument chart screen
		/// </summary>
		public static decimal GetRealOffset(bool isSL, decimal realOffset, IInstrument instrument, Account account, int orderType, int operation, double price, double stopprice, bool returnWholeTicsForForex = false, bool useTrailingStopPriceInRealOffset = false)
		{
			// This tick value is only a fallback, returned when there is no instrument or
			// TryGetSpreads reports that no usable quote exists.
			decimal offsetTicks = Utils.AbsoluteToTicks(instrument, realOffset, decimal.MinusOne);
			decimal ask;
			decimal bid;
			if (instrument == null || !TryGetSpreads(instrument, account, orderType, out bid, out ask))
			{
				return offsetTicks;
			}
			// For order type 10034, the incoming price is replaced by the value from
			// TicksFromRoundedOffset unless the caller asks to keep the trailing stop price.
			if (!useTrailingStopPriceInRealOffset && orderType == 10034)
			{
				price = (double)Utils.TicksFromRoundedOffset(instrument, account, operation, (decimal)price, false, false);
			}
			// A NaN price, including one produced by the replacement above, yields a zero offset
			// instead of a NaN tick count.
			bool flag2 = double.IsNaN(price);
			decimal result;
			if (flag2)
			{
				result = decimal.Zero;
			}
			else
			{
				// Base price from which the SL or TP is measured; a NaN stop price becomes 0
				// before it is passed in.
				double num = (double)Utils.CalculatePriceForSlTpUsingRiskAmount(isSL, orderType, operation == 10000, ask, bid, (decimal)price, (decimal)Utils.ValueOrDefault(stopprice, 0.0));
				decimal d;
				if (isSL)
				{
					// GetStopLossValue gives the distance as it is returned when slNumericInOffset
					// is true; for operation 10000 it is negated, so the offset is signed relative
					// to the base price.
					d = Utils.GetStopLossValue(orderType, operation == 10000, true, realOffset, instrument, account, (decimal)price, (decimal)Utils.ValueOrDefault(stopprice, 0.0)) * ((operation == 10000) ? -1 : 1);
				}
				else
				{
					// The take-profit sign is the mirror image of the stop-loss sign: positive for
					// operation 10000 and negative otherwise.
					d = Utils.GetTakeProfitValue(orderType, operation == 10000, true, realOffset, instrument, account, (decimal)price, (decimal)Utils.ValueOrDefault(stopprice, 0.0), null) * ((operation == 10000) ? 1 : -1);
				}
				// The factor is 10 only when whole ticks are requested, the offset mode is
				// TicksFractionalForForex and the instrument allows fractional forex ticks. For
				// example, 2.5 fractional ticks would be reported as 25.
				result = instrument.CaclulateTicks(num, d, false) * (returnWholeTicsForForex ? ((Utils.OffsetMode == OffsetModeView.TicksFractionalForForex && instrument.AllowUseFractinalTicksForForex) ? 10 : 1) : 1);
			}
			return result;
		}

		/// <summary>
		/// Converts a tick offset into a price offset for an SL, SLL or TP leg, which is roughly
		/// the reverse of GetRealOffset. Any exception is logged and turned into a zero result.
		/// </summary>
		public static decimal GetRealOffsetForSLorTP(SLTPOrder type, decimal offsetTicks, IInstrument instrument, Account account, int orderType, int operation, double price, double stopprice, bool ignoreFractionalTicks = false)
		{
			decimal result;
			try
			{
				if (instrument == null)
				{
					// With no instrument the ticks cannot be converted, so they are returned as
					// they came in.
					result = offsetTicks;
				}
				else
				{
					decimal ask;
					decimal bid;
					if (!TryGetSpreads(instrument, account, orderType, out bid, out ask))
					{
						// With no usable quote, the offset is converted with the instrument's pip
						// size alone. For example, 15 ticks with a pip size of 0.0001 give 0.0015.
						result = offsetTicks * instrument.PipsSize;
					}
					else
					{
						if (double.IsNaN(price) || double.IsNaN(stopprice))
						{
							result = decimal.Zero;
						}
						else
						{
							// Every type except TP is treated as a stop-loss leg when the base
							// price is computed, and the base price is then rounded to the
							// instrument's point size.
							double num = (double)Utils.CalculatePriceForSlTpUsingRiskAmount(type != SLTPOrder.TP, orderType, operation == 10000, ask, bid, (decimal)price, (decimal)stopprice);
							num = (double)instrument.RoundPriceToNearestPointSize(num);
							decimal d = decimal.One;
							decimal num2 = decimal.One;
							switch (type)
							{
							case SLTPOrder.SL:
								// A stop-loss lies against the trade, so for operation 10000 the
								// ticks are negated before CalculateOffset is called.
								d = ((operation == 10000) ? decimal.MinusOne : decimal.One);
								break;
							case SLTPOrder.SLL:
								d = decimal.One;
								// For SLL the direction is not fixed by the operation.
								// CalculateOffset gets the ticks as they are, and the result is
								// multiplied by the sign of the ticks; this multiplier is 0 only
								// if the ticks are 0, and the next line already returns zero in
								// that case.
								num2 = Math.Sign(offsetTicks);
								break;
							case SLTPOrder.TP:
								d = ((operation == 10000) ? decimal.One : decimal.MinusOne);
								break;
							}
							// Zero ticks return zero directly and skip CalculateOffset.
							result = ((offsetTicks != decimal.Zero) ? (instrument.CalculateOffset(num, offsetTicks * d, ignoreFractionalTicks) * num2) : decimal.Zero);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogError("GetRealOffsetForSLorTP", new object[]
				{
					ex.ToString()
				});
				result = decimal.Zero;
			}
			return result;
		}

		/// <summary>
		/// Returns false only when there is no valid quote for the order type and the order type is
		/// 10031 or 10034. In every other case it returns true, and an output stays 0 when there is
		/// no quote or its spread value is NaN.
		/// </summary>
		public static bool TryGetSpreads(IInstrument instrument, Account account, int orderType, out decimal ask, out decimal bid)
		{
			Quote1Message lastValidQuote = instrument.GetLastValidQuote(orderType);
			ask = default(decimal);
			bid = default(decimal);
			// Other order types still succeed without a quote, so callers then work with zero
			// spreads.
			bool flag = lastValidQuote == null && (orderType == 10031 || orderType == 10034);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				if (lastValidQuote != null)
				{
					double num = lastValidQuote.AskSpread(account, instrument);
					if (!double.IsNaN(num))
					{
						ask = (decimal)num;
					}
					num = lastValidQuote.BidSpread(account, instrument);
					if (!double.IsNaN(num))
					{
						bid = (decimal)num;
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// When slNumericInOffset is true, the input is a distance and an absolute price is
		/// returned: the base price minus the distance for a buy, plus it for a sell. Otherwise the
		/// input is returned unchanged.
		/// </summary>
		public static decimal GetStopLossDistance(int OrderType, bool isBuy, bool slNumericInOffset, decimal stopLossNumericValue, IInstrument lastInstrument, Account account, decimal priceNumericValue, decimal stopPriceNumericValue, ArrayList orderTypeAdvancedParams = null)
		{
			// Order type 10034 needs the instrument's last quote, so without one the result is
			// zero, as it is when there is no instrument.
			bool flag = lastInstrument == null || (OrderType == 10034 && lastInstrument.LastQuote == null);
			decimal result;
			if (flag)
			{
				result = decimal.Zero;
			}
			else
			{
				if (!slNumericInOffset)
				{
					result = stopLossNumericValue;
				}
				else
				{
					decimal num = Utils.GetSpreadBasedPrice(true, OrderType, isBuy, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
					// For example, a buy with base price 1.2000 and a distance of 0.0050 gives a
					// stop at 1.1950.
					result = (isBuy ? (num - stopLossNumericValue) : (num + stopLossNumericValue));
				}
			}
			return result;
		}

		/// <summary>
		/// Returns a stop-loss distance. Inputs for order types 10076 and 10034, and inputs already
		/// given as an offset, pass through unchanged. Otherwise an absolute stop price is turned
		/// into its distance from the base price.
		/// </summary>
		public static decimal GetStopLossValue(int OrderType, bool isBuy, bool slNumericInOffset, decimal stopLossNumericValue, IInstrument lastInstrument, Account account, decimal priceNumericValue, decimal stopPriceNumericValue, ArrayList orderTypeAdvancedParams = null)
		{
			bool flag = lastInstrument == null;
			decimal result;
			if (flag)
			{
				result = decimal.Zero;
			}
			else
			{
				if (OrderType == 10076 || OrderType == 10034)
				{
					result = stopLossNumericValue;
				}
				else
				{
					if (slNumericInOffset)
					{
						result = stopLossNumericValue;
					}
					else
					{
						decimal num = Utils.GetSpreadBasedPrice(true, OrderType, isBuy, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
						// The distance is positive when the stop is on the losing side. For
						// example, a buy with base 1.2000 and stop 1.1950 gives 0.0050, and a sell
						// with base 1.2000 and stop 1.2050 also gives 0.0050.
						result = (isBuy ? (num - stopLossNumericValue) : (stopLossNumericValue - num));
					}
				}
			}
			return result;
		}

		public static decimal GetTakeProfitDistance(int OrderType, bool isBuy, bool tpNumericInOffset, decimal takeProfitNumericValue, IInstrument lastInstrument, Account account, decimal priceNumericValue, decimal stopPriceNumericValue, ArrayList orderTypeAdvancedParams = null)
		{
			// Besides the null instrument case, order type 10031 needs a quote valid for market
			// and order type 10034 needs any last quote; without it the result is zero.
			bool flag = lastInstrument == null || (OrderType == 10031 && lastInstrument.GetLastQuote(QuoteValid.ValidForMarket) == null) || (OrderType == 10034 && lastInstrument.LastQuote == null);
			decimal result;
			if (flag)
			{
				result = decimal.Zero;
			}
			else
			{
				if (!tpNumericInOffset)
				{
					result = takeProfitNumericValue;
				}
				else
				{
					decimal num = Utils.GetSpreadBasedPrice(false, OrderType, isBuy, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
					// Take-profit lies in the trade's favour, so the distance is added for a buy
					// and subtracted for a sell, the reverse of GetStopLossDistance.
					result = (isBuy ? (num + takeProfitNumericValue) : (num - takeProfitNumericValue));
				}
			}
			return result;
		}

		/// <summary>
		/// Take-profit counterpart of GetStopLossValue, with the same pass-through for order types
		/// 10076 and 10034 and for values already given as an offset.
		/// </summary>
		public static decimal GetTakeProfitValue(int OrderType, bool isBuy, bool tpNumericInOffset, decimal takeProfitNumericValue, IInstrument lastInstrument, Account account, decimal priceNumericValue, decimal stopPriceNumericValue, ArrayList orderTypeAdvancedParams = null)
		{
			bool flag = lastInstrument == null;
			decimal result;
			if (flag)
			{
				result = decimal.Zero;
			}
			else
			{
				if (OrderType == 10076 || OrderType == 10034)
				{
					result = takeProfitNumericValue;
				}
				else
				{
					if (tpNumericInOffset)
					{
						result = takeProfitNumericValue;
					}
					else
					{
						decimal num = Utils.GetSpreadBasedPrice(false, OrderType, isBuy, lastInstrument, account, priceNumericValue, stopPriceNumericValue, orderTypeAdvancedParams);
						// The distance is positive when the target is on the profitable side. For
						// example, a buy with base 1.2000 and target 1.2100 gives 0.0100.
						result = (isBuy ? (takeProfitNumericValue - num) : (num - takeProfitNumericValue));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Computes the base price for SL or TP from the last valid quote for the order type; with
		/// no such quote both spread values are 0.
		/// </summary>
		private static decimal GetSpreadBasedPrice(bool isSL, int OrderType, bool isBuy, IInstrument lastInstrument, Account account, decimal priceNumericValue, decimal stopPriceNumericValue, ArrayList orderTypeAdvancedParams = null)
		{
			Quote1Message lastValidQuote = lastInstrument.GetLastValidQuote(OrderType);
			// Each spread goes through ValueOrDefault with 0.0 and is rounded to the instrument's
			// precision before it is used.
			decimal bidSpread = (lastValidQuote != null) ? (decimal)Math.Round(Utils.ValueOrDefault(lastValidQuote.BidSpread(account, lastInstrument), 0.0), lastInstrument.getPrecision()) : decimal.Zero;
			decimal askSpread = (lastValidQuote != null) ? (decimal)Math.Round(Utils.ValueOrDefault(lastValidQuote.AskSpread(account, lastInstrument), 0.0), lastInstrument.getPrecision()) : decimal.Zero;
			return Utils.CalculatePriceForSlTpUsingRiskAmount(isSL, OrderType, isBuy, bidSpread, askSpread, priceNumericValue, stopPriceNumericValue);
		}

		/// <summary>
		/// Отображение цен и риска SL и TP.
		/// Вычисляются они на лету.
		/// </summary>
		public static void UpdatePriceRiskTexts(bool updateSL, bool updateTP, int OrderType, bool isBuy, bool slNumericInOffset, bool tpNumericInOffset, decimal stopLossNumericValue, decimal takeProfitNumericValue, IInstrument lastInstrument, Account account, AssetBalance SelectedAssetBalance, decimal priceNumericValue, decimal stopPriceNumericValue, decimal volume, out string slPriceRisk_priceText, out string slPriceRisk_riskText, out string tpPriceRisk_priceText, out string tpPriceRisk_riskText, ProductType productType, decimal optionsPipsSize = -1m, bool addCurrencyForkRiskText = true)
		{
			// Precision 8 is used for truncating tick texts when there is no instrument.
			int num = (lastInstrument != null) ? lastInstrument.getPrecision() : 8;
			// Order type 10076 with an instrument is handled by calling this method twice, once
			// with order type 10030 and once with order type 10073, and combining the two results.
			bool flag = OrderType == 10076 && lastInstrument != null;
			if (flag)
			{
				// The tick inputs are converted to price offsets for each leg, because the
				// recursive calls are made with both offset flags set to true.
				decimal d = Utils.GetRealOffsetForSLorTP(SLTPOrder.SL, stopLossNumericValue, lastInstrument, account, 10030, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);
				decimal d2 = Utils.GetRealOffsetForSLorTP(SLTPOrder.TP, takeProfitNumericValue, lastInstrument, account, 10030, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);
				string text;
				string text2;
				string text3;
				string text4;
				// This first call passes false for addCurrencyForkRiskText, so its risk texts are
				// plain decimal strings that can be parsed back below.
				Utils.UpdatePriceRiskTexts(updateSL, updateTP, 10030, isBuy, true, true, d, d2, lastInstrument, account, SelectedAssetBalance, priceNumericValue, stopPriceNumericValue, volume, out text, out text2, out text3, out text4, productType, optionsPipsSize, false);
				decimal d3 = Utils.GetRealOffsetForSLorTP(SLTPOrder.SL, stopLossNumericValue, lastInstrument, account, 10073, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);
				decimal d4 = Utils.GetRealOffsetForSLorTP(SLTPOrder.TP, takeProfitNumericValue, lastInstrument, account, 10073, isBuy ? 10000 : 10001, (double)priceNumericValue, (double)stopPriceNumericValue, false);
				string text5;
				string text6;
				string text7;
				string text8;
				Utils.UpdatePriceRiskTexts(updateSL, updateTP, 10073, isBuy, true, true, d3, d4, lastInstrument, account, SelectedAssetBalance, priceNumericValue, stopPriceNumericValue, volume, out text5, out text6, out text7, out text8, productType, optionsPipsSize, true);
				// The combined order shows no single price, so both price texts are "---".
				slPriceRisk_priceText = "---";
				tpPriceRisk_priceText = "---";
				// Each risk text takes the form "first-leg amount / second-leg amount".
				// SelectedAssetBalance must be non-null here, because this branch has no try
				// block.
				slPriceRisk_riskText = SelectedAssetBalance.Asset.formatTruncatePriceWithOutAssetCurrency(Utils.ParseNumber(text2)) + "/" + text6;
				tpPriceRisk_riskText = SelectedAssetBalance.Asset.formatTruncatePriceWithOutAssetCurrency(Utils.ParseNumber(text4)) + "/" + text8;
			}
			else
			{
				// When updateSL is false or there is no account, both stop-loss texts are set to
				// empty strings.
				if (updateSL && account != null)
				{
					try
					{
						decimal num2 = decimal.MinusOne;
						// Order type 10076 reaches this branch only when lastInstrument is null.
						if (OrderType == 10076)
						{
							slPriceRisk_priceText = "---";
						}
						else
						{
							if (slNumericInOffset)
							{
								// In offset mode, the price text shows the absolute stop price
								// from GetStopLossDistance.
								num2 = Utils.GetStopLossDistance(OrderType, isBuy, slNumericInOffset, stopLossNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, null);
								slPriceRisk_priceText = lastInstrument.formatPrice((double)num2, true);
							}
							else
							{
								Quote1Message lastValidQuote = lastInstrument.GetLastValidQuote(OrderType);
								// In price mode, the base price is computed from the quote's raw
								// Bid and Ask rather than the spread-adjusted values, and it falls
								// back to 0 when there is no valid quote.
								double d5 = (lastValidQuote != null) ? ((double)Utils.CalculatePriceForSlTpUsingRiskAmount(true, OrderType, isBuy, (decimal)lastValidQuote.Bid, (decimal)lastValidQuote.Ask, priceNumericValue, stopPriceNumericValue)) : 0.0;
								// The stop distance is negated for a buy so that the tick count
								// points below the base price; the text is then truncated to the
								// instrument's precision.
								num2 = lastInstrument.CaclulateTicks(d5, Utils.GetStopLossValue(OrderType, isBuy, slNumericInOffset, stopLossNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, null) * (isBuy ? -1 : 1), false);
								slPriceRisk_priceText = Utils.TruncateDecimal(num2, num).ToString();
							}
						}
						// The risk uses the stop distance: the offset itself in offset mode, or
						// the distance computed from the stop price in price mode.
						decimal num3 = Utils.GetStopLossValue(OrderType, isBuy, slNumericInOffset, stopLossNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, null);
						// For order type 10033, the gap between the order price and the stop price
						// is added to the distance. For example, a buy at 1.2010 with a stop price
						// of 1.2000 adds 0.0010.
						if (OrderType == 10033)
						{
							if (isBuy)
							{
								num3 += priceNumericValue - stopPriceNumericValue;
							}
							else
							{
								num3 += stopPriceNumericValue - priceNumericValue;
							}
						}
						decimal d6 = priceNumericValue;
						// The distance goes in positive for a buy and negated for a sell, and the
						// order price is used as the entry price.
						decimal d7 = Utils.CalculateRiskForOrder(lastInstrument, account, SelectedAssetBalance, isBuy ? 10000 : 10001, volume, (double)d6, isBuy ? num3 : (-num3), productType, -1.0, true);
						slPriceRisk_riskText = (addCurrencyForkRiskText ? SelectedAssetBalance.Asset.formatTruncatePrice((double)d7) : d7.ToString());
					}
					catch
					{
						slPriceRisk_priceText = "";
						slPriceRisk_riskText = "";
					}
				}
				else
				{
					slPriceRisk_priceText = "";
					slPriceRisk_riskText = "";
				}
				// The take-profit texts follow the same steps as the stop-loss texts, with the
				// distance signs reversed.
				if (updateTP && account != null)
				{
					try
					{
						decimal num4 = decimal.MinusOne;
						if (OrderType == 10076)
						{
							tpPriceRisk_priceText = "---";
						}
						else
						{
							if (tpNumericInOffset)
							{
								num4 = Utils.GetTakeProfitDistance(OrderType, isBuy, tpNumericInOffset, takeProfitNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, null);
								tpPriceRisk_priceText = lastInstrument.formatPrice((double)num4, true);
							}
							else
							{
								Quote1Message lastValidQuote2 = lastInstrument.GetLastValidQuote(OrderType);
								double d8 = (lastValidQuote2 != null) ? ((double)Utils.CalculatePriceForSlTpUsingRiskAmount(false, OrderType, isBuy, (decimal)lastValidQuote2.Bid, (decimal)lastValidQuote2.Ask, priceNumericValue, stopPriceNumericValue)) : 0.0;
								num4 = lastInstrument.CaclulateTicks(d8, Utils.GetTakeProfitValue(OrderType, isBuy, tpNumericInOffset, takeProfitNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, null) * (isBuy ? 1 : -1), false);
								tpPriceRisk_priceText = Utils.TruncateDecimal(num4, num).ToString();
							}
						}
						decimal num5 = Utils.GetTakeProfitValue(OrderType, isBuy, tpNumericInOffset, takeProfitNumericValue, lastInstrument, account, priceNumericValue, stopPriceNumericValue, null);
						decimal d9 = priceNumericValue;
						// For a buy the take-profit distance is negated before it reaches
						// CalculateRiskForOrder, the opposite of the stop-loss case.
						decimal d10 = Utils.CalculateRiskForOrder(lastInstrument, account, SelectedAssetBalance, isBuy ? 10000 : 10001, volume, (double)d9, isBuy ? (-num5) : num5, productType, -1.0, true);
						tpPriceRisk_riskText = (addCurrencyForkRiskText ? SelectedAssetBalance.Asset.formatTruncatePrice((double)d10) : d10.ToString());
					}
					catch
					{
						tpPriceRisk_priceText = "";
						tpPriceRisk_riskText = "";
					}
				}
				else
				{
					tpPriceRisk_priceText = "";
					tpPriceRisk_riskText = "";
				}
			}
		}

		/// <summary>
		/// Returns 0 when account or assetBalance is null, and also for any key that is not
		/// handled. Percentage keys return values already multiplied by 100 where the code does so,
		/// while FreeMarginPerc and PositionMarginUsage return plain ratios.
		/// </summary>
		public static double GetAccountValue(HotKeyAction key, Account account, AssetBalance assetBalance, Asset estimatedCurrency = null)
		{
			bool flag = account == null || assetBalance == null;
			double result;
			if (flag)
			{
				result = 0.0;
			}
			else
			{
				double num;
				switch (key)
				{
				case HotKeyAction.Balance:
					result = assetBalance.Balance;
					return result;
				case HotKeyAction.Equity:
					// Equity is the sum of the account's profit, blocked-for-stocks amount and
					// option premium with this asset balance's balance, reserved balance and
					// collateral.
					result = account.Profit + assetBalance.Balance + assetBalance.ReservedBalance + account.BlockedForStocks + account.OptionPremium + assetBalance.Collateral;
					return result;
				case HotKeyAction.BalancePlusAllRisks:
					// Multi-asset accounts use the per-asset value; other account types use the
					// account total. Several cases below make the same choice.
					result = ((account.AccountType == AccountType.MultiAsset) ? assetBalance.BalancePlusAllRisks : account.BalancePlusAllRisks);
					return result;
				case HotKeyAction.CreditValue:
					result = assetBalance.CreditValue;
					return result;
				case HotKeyAction.AvailableMargin:
					result = assetBalance.AvailableMargin;
					return result;
				case HotKeyAction.BlockedSum:
					result = assetBalance.BlockedSum;
					return result;
				case HotKeyAction.Cash:
					result = assetBalance.CashBalance;
					return result;
				case HotKeyAction.Withdrawal:
					result = ((account.AccountType == AccountType.MultiAsset) ? ((double)assetBalance.WithdrawalAvaliable(account)) : account.WithdrawalAvailable);
					return result;
				case HotKeyAction.DailyInterest:
					result = account.GetInterestByAsset(assetBalance.Asset) * 100.0;
					return result;
				case HotKeyAction.EstimatedEquity:
				{
					double num2 = 0.0;
					// With no target currency, the balance of the given asset is used as it is.
					if (estimatedCurrency != null)
					{
						// When the account has more than one asset balance, every balance whose
						// asset Type is 0 or CRYPTO_CCY is converted into the target currency
						// through the cross rates and summed; other asset types are left out.
						if (account.assetBalances.Count > 1)
						{
							foreach (AssetBalance assetBalance2 in account.assetBalances.Values)
							{
								if (assetBalance2.Asset.Type == 0 || assetBalance2.Asset.Type == AssetType.CRYPTO_CCY)
								{
									num2 += assetBalance2.Balance * TradeApplication.Instance.TradeManager.DCache.CrossRates.GetCrossPrice(assetBalance2.Asset.Name, estimatedCurrency.Name, AlertLevel.None);
								}
							}
						}
						else
						{
							num2 = assetBalance.Balance * TradeApplication.Instance.TradeManager.DCache.CrossRates.GetCrossPrice(assetBalance.Asset.Name, estimatedCurrency.Name, AlertLevel.None);
						}
					}
					else
					{
						num2 = assetBalance.Balance;
					}
					// BlockedForStocks is added without conversion in every path of this case.
					result = num2 + account.BlockedForStocks;
					return result;
				}
				case HotKeyAction.BlockedMargin:
					result = assetBalance.MinMargin + assetBalance.BlockedForOrders + assetBalance.MarginDeficiency;
					return result;
				case HotKeyAction.MarginUsage:
				{
					// Blocked margin divided by the available base and rounded to 2 decimals as a
					// percent. For example, 250 over 1000 gives 25.00.
					double num3 = assetBalance.MinMargin + assetBalance.BlockedForOrders + assetBalance.MarginDeficiency;
					double num4 = ((account.AccountType == AccountType.MultiAsset) ? assetBalance.BalancePlusAllRisks : account.BalancePlusAllRisks) - assetBalance.StockOrdersReq;
					num4 += assetBalance.StocksLiquidity - assetBalance.OptionPremiumReq;
					// A zero base returns 0 instead of dividing by zero.
					if (num4 != 0.0)
					{
						result = Math.Round(num3 / num4 * 100.0, 2);
					}
					else
					{
						result = 0.0;
					}
					return result;
				}
				case HotKeyAction.MarginLevel:
				{
					// The base is balance plus all risks minus stock order requirements. For
					// multi-asset accounts it is scaled by the asset's cross price; otherwise the
					// rule flag chooses between account-currency values and cross-price values.
					num = ((account.AccountType == AccountType.MultiAsset) ? (assetBalance.BalancePlusAllRisks * assetBalance.getCrossPrice()) : (TradeApplication.Instance.TradeManager.IsFunctionAllowed(RulesSet.FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY) ? account.BalancePlusAllRisks : account.BalancePlusAllRisksCrossPrice)) - ((account.AccountType == AccountType.MultiAsset) ? (assetBalance.StockOrdersReq * assetBalance.getCrossPrice()) : (TradeApplication.Instance.TradeManager.IsFunctionAllowed(RulesSet.FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY) ? account.StockOrdersReq : account.StockOrdersReqCrossPrice));
					num += assetBalance.StocksLiquidity - assetBalance.OptionPremiumReq;
					if (num == 0.0)
					{
						result = 0.0;
					}
					else
					{
						// The same rule flag chooses the numerator, so both sides of the ratio use
						// the same currency basis.
						if (TradeApplication.Instance.TradeManager.IsFunctionAllowed(RulesSet.FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY))
						{
							result = assetBalance.MaintanceMargin * 100.0 / num;
						}
						else
						{
							result = assetBalance.MaintMarginForPositionCrossPrice * 100.0 / num;
						}
					}
					return result;
				}
				case HotKeyAction.LossesAlert:
					result = assetBalance.WarningMarginRequirement;
					return result;
				case HotKeyAction.LossesAlertLevel:
					// Same base as MarginUsage without rounding, with the warning margin
					// requirement as a percent of it; a zero base gives 0.
					num = ((account.AccountType == AccountType.MultiAsset) ? assetBalance.BalancePlusAllRisks : account.BalancePlusAllRisks) - assetBalance.StockOrdersReq + assetBalance.StocksLiquidity - assetBalance.OptionPremiumReq;
					if (num == 0.0)
					{
						result = 0.0;
					}
					else
					{
						result = assetBalance.WarningMarginRequirement * 100.0 / num;
					}
					return result;
				case HotKeyAction.PreAlertSafetyFunds:
					result = assetBalance.MarginBeforeWarning;
					return result;
				case HotKeyAction.BalanceAllRisksSurplus:
					// The base minus maintenance margin, margin blocked for orders and stock order
					// requirements, plus stock liquidity, minus the option premium requirement.
					result = ((account.AccountType == AccountType.MultiAsset) ? assetBalance.BalancePlusAllRisks : account.BalancePlusAllRisks) - (assetBalance.MaintanceMargin + assetBalance.BlockedForOrders + assetBalance.StockOrdersReq) + assetBalance.StocksLiquidity - assetBalance.OptionPremiumReq;
					return result;
				case HotKeyAction.WarningLevel:
					result = account.WarningLevel;
					return result;
				case HotKeyAction.WarningLevelMargin:
					// For non-multi-asset accounts stock liquidity is added to the base, and for
					// multi-asset accounts it is not.
					result = ((account.AccountType == AccountType.MultiAsset) ? (assetBalance.BalancePlusAllRisks - assetBalance.StockOrdersReq) : (account.BalancePlusAllRisks - account.StockOrdersReq + assetBalance.StocksLiquidity)) - assetBalance.OptionPremiumReq;
					// WarningLevel is a percent. For example, a base of 2000 and a level of 50
					// give 1000.
					result *= account.WarningLevel / 100.0;
					return result;
				case HotKeyAction.MaintanceMargin:
					result = assetBalance.MaintanceMargin;
					return result;
				case HotKeyAction.BlockedForStocks:
					result = account.BlockedForStocks;
					return result;
				case HotKeyAction.Reserved:
					result = assetBalance.ReservedBalance;
					return result;
				case HotKeyAction.StockValue:
					// The rule flag chooses the account-currency value or the cross-price value;
					// GetAccountValueText does not use this result for StockValue.
					result = (TradeApplication.Instance.TradeManager.IsFunctionAllowed(RulesSet.FUNCTION_CALCULATE_TOTAL_ATACCOUNT_CURRENCY_INSTEAD_SERVER_CURRENCY) ? account.StockValue : account.StockValueCrossPrice);
					return result;
				case HotKeyAction.StockOrdersReq:
					result = assetBalance.StockOrdersReq;
					return result;
				case HotKeyAction.OptionValue:
					result = assetBalance.OptionValue;
					return result;
				case HotKeyAction.StocksLiquidity:
					result = assetBalance.StocksLiquidity;
					return result;
				case HotKeyAction.StockVolumeLimit:
					result = ((account.InstrumentTypeVolumeLimit == null) ? 0.0 : account.InstrumentTypeVolumeLimit.GetLimit(LorbeVik.Cache.Instruments.InstrumentTypeEnum.EQUITIES));
					return result;
				case HotKeyAction.FuturesVolumeLimit:
					result = ((account.InstrumentTypeVolumeLimit == null) ? 0.0 : account.InstrumentTypeVolumeLimit.GetLimit(LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES));
					return result;
				case HotKeyAction.OptionsVolumeLimit:
					result = ((account.InstrumentTypeVolumeLimit == null) ? 0.0 : account.InstrumentTypeVolumeLimit.GetLimit(LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS));
					return result;
				case HotKeyAction.PowerOfAttorney:
					// This key has no numeric value; GetAccountValueText builds its text
					// separately.
					result = 0.0;
					return result;
				case HotKeyAction.MTDDrawDown:
				{
					// A missing or NaN drawdown level is shown as 0.
					if (account.MaxDrawDownLevel == null || double.IsNaN(account.MaxDrawDownLevel.Value))
					{
						result = 0.0;
						return result;
					}
					result = account.MaxDrawDownLevel.Value;
					return result;
				}
				case HotKeyAction.MTDDrawDownCurrent:
				{
					// A value of -1 is treated the same as a missing value and gives 0.
					if (account.MaxRelativeDrawDownLevel == null || account.MaxRelativeDrawDownLevel.Value == -1.0)
					{
						result = 0.0;
						return result;
					}
					result = account.MaxRelativeDrawDownLevel.Value;
					return result;
				}
				case HotKeyAction.InitialMargin:
				{
					// A value of -1 is shown as 0.
					if (assetBalance.InitialMarginWithoutWaived == -1.0)
					{
						result = 0.0;
						return result;
					}
					result = assetBalance.InitialMarginWithoutWaived;
					return result;
				}
				case HotKeyAction.FreeMarginPerc:
				{
					// The ratio is NaN rather than infinite when GetDefaultRiskValue returns 0.
					double equity = Utils.GetDefaultRiskValue(account);
					if (equity == 0.0)
					{
						result = double.NaN;
						return result;
					}
					result = assetBalance.AvailableMargin / equity;
					return result;
				}
				case HotKeyAction.PositionMarginUsage:
				{
					// Positions value over equity as a plain ratio; zero equity gives NaN.
					double value = Utils.GetAccountValue(HotKeyAction.Equity, account, assetBalance, null);
					if (value == 0.0)
					{
						result = double.NaN;
						return result;
					}
					result = account.PositionsValue / value;
					return result;
				}
				case HotKeyAction.ProfitTargetsPerc:
				{
					// Without a profit target the result is NaN, which GetAccountValueText shows
					// as not available.
					if (account.Statistics.ProfitTarget == null)
					{
						result = double.NaN;
						return result;
					}
					decimal equityValue = (decimal)Utils.GetAccountValue(HotKeyAction.Equity, account, assetBalance, null);
					decimal num5 = Convert.ToDecimal(account.Statistics.ProfitTarget);
					decimal d = (decimal)account.Statistics.GetOperationsSum(AccountOperationType.Deposit);
					decimal d2 = (decimal)account.Statistics.GetOperationsSum(AccountOperationType.Withdraw);
					decimal d3 = (decimal)account.Statistics.GetOperationsSum(AccountOperationType.BalanceCredit);
					decimal d4 = (decimal)account.Statistics.GetOperationsSum(AccountOperationType.BalanceDebit);
					decimal d5 = (decimal)account.Statistics.GetOperationsSum(AccountOperationType.TransferFee);
					decimal d6 = (decimal)account.Statistics.GetOperationsSum(AccountOperationType.withdrawalfee);
					decimal d7 = (decimal)account.Statistics.GetOperationsSum(AccountOperationType.Transfer);
					decimal d8 = (decimal)account.Statistics.GetOperationsSum(AccountOperationType.Adjustment);
					// The result is an amount, not a ratio: equity with deposits, credits,
					// transfers, both fee types, adjustments and the target subtracted, and
					// withdrawals and debits added back as absolute values. For example, equity
					// 12000, deposits 10000 and target 1000 give 1000.
					result = (double)(equityValue - d - d3 + Math.Abs(d2) + Math.Abs(d4) - d7 - d6 - d5 - num5 - d8);
					return result;
				}
				case HotKeyAction.MarginFactor:
				{
					double num6 = Utils.GetDefaultRiskValue(account);
					if (num6 == 0.0)
					{
						result = double.NaN;
						return result;
					}
					// The reciprocal is rounded to a whole number. For example, 0.02 gives 50.
					result = Math.Round(1.0 / num6);
					return result;
				}
				case HotKeyAction.ProfitTargetsValue:
				{
					if (account.Statistics.ProfitTarget == null)
					{
						result = double.NaN;
						return result;
					}
					result = account.Statistics.ProfitTarget.GetValueOrDefault();
					return result;
				}
				case HotKeyAction.GrossInitialMargin:
					// Balance plus all risks, scaled by the account's margin level percent.
					result = Utils.GetAccountValue(HotKeyAction.BalancePlusAllRisks, account, assetBalance, estimatedCurrency) * account.MarginLevel / 100.0;
					return result;
				case HotKeyAction.LossLimitPerTrade:
				{
					if (account.LossLimitPerTrade == null)
					{
						result = 0.0;
						return result;
					}
					// The per-trade limit is a percent of the daily loss limit. For example, 500
					// at 10 percent gives 50.
					result = account.MaxDailyLossLimit * account.LossLimitPerTrade.Value / 100.0;
					return result;
				}
				case HotKeyAction.MaxDailyLossLimit:
					result = account.MaxDailyLossLimit;
					return result;
				case HotKeyAction.AcctAvailableDeposit:
					result = assetBalance.UnsettledDeposit;
					return result;
				}
				result = 0.0;
			}
			return result;
		}

		public static string GetAccountValueText(HotKeyAction key, Account account, AssetBalance assetBalance, Asset estimatedCurrency = null)
		{
			// The value is always computed first, including for keys whose text ignores it.
			double value = Utils.GetAccountValue(key, account, assetBalance, estimatedCurrency);
			switch (key)
			{
			case HotKeyAction.Balance:
			case HotKeyAction.BlockedSum:
			case HotKeyAction.Equity:
			case HotKeyAction.AvailableMargin:
			case HotKeyAction.WarningLevelMargin:
			case HotKeyAction.LossesAlert:
			case HotKeyAction.PreAlertSafetyFunds:
			case HotKeyAction.MaintanceMargin:
			case HotKeyAction.Cash:
			case HotKeyAction.BlockedMargin:
			case HotKeyAction.InitialMargin:
			case HotKeyAction.BalancePlusAllRisks:
			case HotKeyAction.BalanceAllRisksSurplus:
			case HotKeyAction.CreditValue:
			case HotKeyAction.BlockedForStocks:
			case HotKeyAction.Reserved:
			case HotKeyAction.StockOrdersReq:
			case HotKeyAction.ProfitTargetsValue:
			case HotKeyAction.GrossInitialMargin:
			case HotKeyAction.AcctAvailableDeposit:
				// Currency amounts are formatted by the asset balance.
				return assetBalance.formatTruncatePrice(value);
			case HotKeyAction.Withdrawal:
				// The formatter matches the source chosen in GetAccountValue: the asset balance
				// for multi-asset accounts and the account otherwise.
				return (account.AccountType == AccountType.MultiAsset) ? assetBalance.formatTruncatePrice(value) : account.formatTruncatePrice(value);
			case HotKeyAction.MarginUsage:
			case HotKeyAction.WarningLevel:
			case HotKeyAction.LossesAlertLevel:
				// These values are already percentages, so only two decimals and a percent sign
				// are added.
				return string.Format("{0:F2} %", value);
			case HotKeyAction.MarginLevel:
				return global::TradeHistory.PriceFormatter.FormatPrice(value, 2) + " %";
			case HotKeyAction.DailyInterest:
				return value.ToString() + " %";
			case HotKeyAction.EstimatedEquity:
				// With a target currency, the value uses that currency's point precision and name
				// instead of the asset balance formatter.
				return (estimatedCurrency == null) ? assetBalance.formatTruncatePrice(value) : (global::TradeHistory.PriceFormatter.FormatPrice(value, estimatedCurrency.Point) + " " + estimatedCurrency.Name);
			case HotKeyAction.StockValue:
				// This case formats account.StockValue directly, not the value returned by
				// GetAccountValue.
				return assetBalance.formatTruncatePrice(account.StockValue);
			case HotKeyAction.OptionValue:
				return assetBalance.formatTruncatePrice(assetBalance.OptionValue);
			case HotKeyAction.StocksLiquidity:
				return assetBalance.formatTruncatePrice(assetBalance.StocksLiquidity);
			case HotKeyAction.StockVolumeLimit:
				// The volume-limit keys use the limit's own string form, and give an empty string
				// when no limit object exists.
				return (account == null || account.InstrumentTypeVolumeLimit == null) ? string.Empty : account.InstrumentTypeVolumeLimit.GetLimitString(LorbeVik.Cache.Instruments.InstrumentTypeEnum.EQUITIES);
			case HotKeyAction.FuturesVolumeLimit:
				return (account == null || account.InstrumentTypeVolumeLimit == null) ? string.Empty : account.InstrumentTypeVolumeLimit.GetLimitString(LorbeVik.Cache.Instruments.InstrumentTypeEnum.FUTURES);
			case HotKeyAction.OptionsVolumeLimit:
				return (account == null || account.InstrumentTypeVolumeLimit == null) ? string.Empty : account.InstrumentTypeVolumeLimit.GetLimitString(LorbeVik.Cache.Instruments.InstrumentTypeEnum.OPTIONS);
			case HotKeyAction.PowerOfAttorney:
			{
				// Lists the logins of the power-of-attorney users, separated by commas, or an
				// empty string when there are none.
				List<PowerOfAttorneyUser> list = PowerOfAttorneyService.GetPoaUsers(account);
				return (list.Count > 0) ? string.Join(", ", from x in list
				select x.login) : "";
			}
			case HotKeyAction.MTDDrawDown:
				// Missing or sentinel drawdown values show as empty text, where GetAccountValue
				// returns 0.
				return (account.MaxDrawDownLevel == null || double.IsNaN(account.MaxDrawDownLevel.Value)) ? string.Empty : assetBalance.formatTruncatePrice(account.MaxDrawDownLevel.Value);
			case HotKeyAction.MTDDrawDownCurrent:
				return (account.MaxRelativeDrawDownLevel == null || account.MaxRelativeDrawDownLevel.Value == -1.0) ? string.Empty : assetBalance.formatTruncatePrice(account.MaxRelativeDrawDownLevel.Value);
			case HotKeyAction.PositionMarginUsage:
				return double.IsNaN(value) ? string.Empty : global::TradeHistory.PriceFormatter.FormatPrice(Utils.TruncateDecimals(value, 2), 2);
			case HotKeyAction.FreeMarginPerc:
			case HotKeyAction.ProfitTargetsPerc:
				// NaN from a zero denominator or a missing target is shown as the translated
				// not-available text.
				return double.IsNaN(value) ? Localization2.Translate("general.N_A") : assetBalance.formatTruncatePrice(value);
			case HotKeyAction.MarginFactor:
				return global::TradeHistory.PriceFormatter.FormatPrice(value, 0);
			case HotKeyAction.LossLimitPerTrade:
				return (account.LossLimitPerTrade == null) ? string.Empty : assetBalance.formatTruncatePrice(value);
			case HotKeyAction.MaxDailyLossLimit:
				// A daily loss limit of -1 is shown as empty text.
				return (value == -1.0) ? string.Empty : assetBalance.formatTruncatePrice(value);
			}
			// Keys not listed here produce an empty string.
			return "";
		}
	}
}
