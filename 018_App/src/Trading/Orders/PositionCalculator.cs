/*
 * Computes a position's notional, opening and market values and its profit in decimal arithmetic.
 * SignedNotional sets the sign from the side code. OpeningValue and MarketValue build on it with
 * opposite signs, so their sum is the price move times the signed notional. CalculateProfit
 * combines those two values with cross prices, markup, contract and face-value factors, then adds
 * swaps and commissions when both are known. The Position2 overload only gathers its inputs.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;

namespace Trading.Orders
{
	internal static class PositionCalculator
	{
		public static decimal NotionalValue(decimal amount, int lotSize)
		{
			return amount * lotSize;
		}

		public static decimal SignedNotional(int side, decimal amount, int lotSize)
		{
			// Only side 10000 yields a positive notional, and any other value yields a negative
			// one. For example, amount 2 with lot size 100 gives 200 for side 10000 and -200
			// otherwise.
			if (side != 10000)
			{
				return -NotionalValue(amount, lotSize);
			}
			return NotionalValue(amount, lotSize);
		}

		public static decimal SignedNotional(OrderTypes.Position2 position)
		{
			return SignedNotional(position.Operation, (decimal)position.Amount, position.Instrument.LotSize);
		}

		public static decimal OppositeNotional(OrderTypes.Position2 position)
		{
			return -SignedNotional(position);
		}

		public static decimal MarketValue(OrderTypes.Position2 position)
		{
			// A missing current price is valued as zero, so the market value is zero rather than
			// an error.
			return MarketValue(position.Instrument, position.Operation, (decimal)position.Amount, double.IsNaN(position.AveragePrice) ? decimal.Zero : (decimal)position.AveragePrice);
		}

		/// <summary>
		/// Without an instrument, the close price is used unrounded and the lot size is taken as 1.
		/// </summary>
		public static decimal MarketValue(IInstrument instrument, int side, decimal amount, decimal closePrice)
		{
			decimal price = ((instrument != null) ? ((decimal)instrument.roundPrice((double)closePrice)) : closePrice);
			decimal signedNotional = SignedNotional(side, amount, (instrument != null) ? instrument.LotSize : 1);
			return signedNotional * price;
		}

		public static decimal OpeningValue(int side, decimal amount, int lotSize, decimal openPrice)
		{
			decimal price = Math.Round(openPrice, CachedInstrument.MaxDecimalPlaces);
			// The sign is the reverse of MarketValue's. For side 10000, amount 1, lot size 1, open
			// 1.10 and close 1.15 with no instrument, -1.10 plus 1.15 gives 0.05.
			return -SignedNotional(side, amount, lotSize) * price;
		}

		public static decimal OpeningValue(OrderTypes.Position2 position)
		{
			return OpeningValue(position.Operation, (decimal)position.Amount, position.Instrument.LotSize, (decimal)position.Price);
		}

		public static (decimal grossPL, decimal commissionsAndSwaps, decimal? accountGrossPL, decimal? accountCommissionsAndSwaps) CalculateProfit(PositionValuationInput inputParams)
		{
			Account account = inputParams.Account;
			IInstrument instrument = inputParams.Instrument;
			ProductType productType = inputParams.ProductType;
			int side = inputParams.Side;
			// The cross price is 1 for a missing account, a multi-asset account, or an account
			// whose data cache is null.
			double crossPriceValue = (account == null || account.AccountType == AccountType.MultiAsset) ? 1.0 : (account.DataCache?.CrossPrices.GetCrossPrice(instrument.Exp2, account.Currency) ?? 1.0);
			decimal crossPrice = (decimal)crossPriceValue;
			decimal openCrossPrice = inputParams.OpenCrossPrice;
			decimal accountCrossPrice = ((account != null) ? ((decimal)account.DataCache.CrossPrices.GetCrossPrice(account.Currency, side, instrument.CrossRateForPositionsType, instrument.CrossRateKey)) : decimal.One);
			decimal closeCrossPrice = ((instrument != null) ? ((decimal)(instrument.DataCache?.CrossPrices.GetCrossPrice(instrument) ?? 1.0)) : decimal.One);
			decimal contractValue = (decimal)OrderTypes.Position2.GetContractFactor(instrument);
			decimal amount = inputParams.Amount;
			int lotSize = instrument?.LotSize ?? 1;
			decimal openingValue = OpeningValue(side, amount, lotSize, inputParams.OpenPrice);
			decimal marketValue = MarketValue(instrument, side, amount, inputParams.ClosePrice);
			MarkupFormula markupFormula = MarkupFormula.None;
			// Markup is zero and markupFormula stays None unless the account, its crossrates plan
			// and the instrument are all present.
			decimal markup = ((account != null && account.CrossratesPlan != null && instrument != null) ? ((decimal)account.CrossratesPlan.GetMarkup(instrument.Exp2, account.Currency, crossPriceValue, instrument, side == 10000, out markupFormula)) : decimal.Zero);
			decimal grossPL;
			decimal commissionsAndSwaps;
			// A zero open cross price also takes this branch, so the whole profit is converted at
			// the close cross price instead of the opening leg being multiplied by zero.
			if (RiskPlan.GetUseSameCrossPriceForOpenClose(account, instrument, productType) || openCrossPrice == decimal.Zero)
			{
				grossPL = (openingValue + marketValue) * closeCrossPrice * contractValue;
				switch (markupFormula)
				{
				case MarkupFormula.None:
					// The opening leg is converted at the cross price plus markup and the closing
					// leg at the cross price minus markup.
					commissionsAndSwaps = (openingValue * (crossPrice + markup) + marketValue * (crossPrice - markup)) * contractValue;
					break;
				case MarkupFormula.Pnl:
				case MarkupFormula.MarginOpenAndClose:
				{
					decimal total = openingValue + marketValue;
					// Markup is subtracted in the direction of the total. With cross price 1.2 and
					// markup 0.01, a total of 5 uses 1.19 and a total of -5 uses 1.21.
					commissionsAndSwaps = total * (crossPrice - Math.Sign(total) * Math.Abs(markup)) * contractValue;
					break;
				}
				default:
					commissionsAndSwaps = (openingValue + marketValue) * crossPrice * contractValue;
					break;
				}
			}
			else
			{
				// The opening leg is valued at the open cross price times the account cross price,
				// and the market leg at the close cross price.
				grossPL = (openingValue * openCrossPrice * accountCrossPrice + marketValue * closeCrossPrice) * contractValue;
				// In this branch markup applies only under formula None, and only to the market
				// leg.
				commissionsAndSwaps = ((markupFormula != MarkupFormula.None) ? ((openingValue * openCrossPrice + marketValue * crossPrice) * contractValue) : ((openingValue * openCrossPrice + marketValue * (crossPrice - markup)) * contractValue));
			}
			// Face value scales both results before swaps and commissions are added, so those
			// amounts are not scaled.
			decimal faceValueMultiplier = (instrument != null) ? ((decimal)instrument.FaceValueMultiplier) : decimal.One;
			grossPL *= faceValueMultiplier;
			commissionsAndSwaps *= faceValueMultiplier;
			decimal? swaps = inputParams.Swaps;
			decimal? commissions = inputParams.Commissions;
			decimal? accountGrossPL;
			decimal? accountCommissionsAndSwaps;
			// Both account totals are null unless swaps and commissions are both known. Swaps
			// minus commissions is multiplied by the account cross price only for the gross
			// figure.
			if (swaps.HasValue && commissions.HasValue)
			{
				accountGrossPL = grossPL + (swaps - commissions) * accountCrossPrice;
				accountCommissionsAndSwaps = commissionsAndSwaps + (swaps - commissions);
			}
			else
			{
				accountCommissionsAndSwaps = (accountGrossPL = null);
			}
			return (grossPL, commissionsAndSwaps, accountGrossPL, accountCommissionsAndSwaps);
		}

		/// <summary>
		/// Converts the position's double fields to decimal, maps a NaN average price to zero and
		/// keeps unknown swaps or commissions as null before delegating.
		/// </summary>
		public static (decimal grossPL, decimal commissionsAndSwaps, decimal? accountGrossPL, decimal? accountCommissionsAndSwaps) CalculateProfit(OrderTypes.Position2 position)
		{
			IInstrument instrument = position.Instrument;
			Account account = position.Account;
			int side = position.Operation;
			decimal amount = (decimal)position.Amount;
			decimal openPrice = (decimal)position.Price;
			decimal openCrossPrice = (decimal)position.openCrossPrice;
			decimal closePrice = double.IsNaN(position.AveragePrice) ? decimal.Zero : (decimal)position.AveragePrice;
			double? value = position.GetSwaps(true);
			decimal? swaps;
			if (!value.HasValue)
			{
				swaps = null;
			}
			else
			{
				swaps = (decimal)value.GetValueOrDefault();
			}
			value = position.GetCommission(true);
			decimal? commissions;
			if (!value.HasValue)
			{
				commissions = null;
			}
			else
			{
				commissions = (decimal)value.GetValueOrDefault();
			}
			return CalculateProfit(new PositionValuationInput(instrument, account, side, amount, openPrice, openCrossPrice, closePrice, swaps, commissions, position.ProductCategory));
		}
	}
}
