using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.data;
using com.TalnoNor.Trading.util;
using System;
using System.Linq;

namespace OrderEditing
{
    #region Calculation of profit and loss from position
    
    internal static class PositionMath
    {
        /// <summary>
        /// Only this value counts as a buy. Any other side value is treated as short and gives a
        /// negative notional.
        /// </summary>
        private const int SideBuy = 10000;

        /// <summary>
        /// Translate amount in lots into amount in base volume units
        /// </summary>
        public static decimal CalculateNotional(decimal amount, int lotSize)
        {
            return amount * lotSize;
        }

        /// <summary>
        /// Translate amount in lots into signed amount in base volume units
        /// </summary>
        public static decimal CalculateSignedNotional(int side, decimal amount, int lotSize)
        {
            if(side != SideBuy)
            {
                return -CalculateNotional(amount, lotSize);
            }
            return CalculateNotional(amount, lotSize);
        }

        /// <summary>
        /// Signed position volume in base volume units
        /// </summary>
        public static decimal CalculateSignedNotional(TradePosition position)
        {
            // The amount is converted from double to decimal, so any binary rounding error in the
            // double is carried over.
            return CalculateSignedNotional(position._side, (decimal)position._amount, position._instrument.LotSize);
        }

        /// <summary>
        /// Short/long opposite signed position volume in base volume units
        /// </summary>
        public static decimal CalculateOppositeNotional(TradePosition position)
        {
            // Same magnitude as the position, with the opposite sign. For a buy of 1 lot of 1000,
            // this gives -1000.
            return -CalculateSignedNotional(position);
        }

        /// <summary>
        /// Single close position PnL in swap currency (without swaps and comissions), "raw", without considering possible markups of cross rate close price (profit) for the instrument + swap currency
        /// </summary>
        public static decimal CalculateCloseValue(TradePosition position)
        {
            // A missing close price counts as 0, so the close value becomes 0 and only the open
            // leg is left.
            return CalculateCloseValue(position._instrument, position._side, (decimal)position._amount, (decimal)Utils.ValueOrDefault(position._closePrice, 0d));
        }

        /// <summary>
        /// Single close position PnL in swap currency (without swaps and comissions, profit only), "raw", without considering possible markups of cross rate close price (profit) for the instrument + swap currency
        /// </summary>
        public static decimal CalculateCloseValue(Instrument instrument, int side, decimal amount, decimal closePrice)
        {
            // With no instrument, the close price is not rounded and the lot size falls back to 1.
            var price = instrument != null ? (decimal)instrument.roundPrice((double)closePrice) : closePrice;
            var lotSize = instrument?.LotSize ?? 1;

            return CalculateSignedNotional(side, amount, lotSize) * price;
        }

        /// <summary>
        /// Single open position PnL in swap currency (without swaps and comissions), "raw" - without considering possible markups of open cross rate for the instrument + swap currency
        /// </summary>
        public static decimal CalculateOpenValue(int side, decimal amount, int lotSize, decimal openPrice)
        {
            // Decimal Math.Round uses banker's rounding (midpoint to even) when it trims the open
            // price to MaxPriceDecimals.
            var roundOpenPrice = Math.Round(openPrice, DataInstrument.MaxPriceDecimals);

            // The open leg takes the opposite sign to the close leg, so adding the two gives the
            // raw PnL. For a buy of 2 lots with lot size 100000 opened at 1.1, this is -220000.
            // Closing at 1.2 gives +240000, so the sum is 20000.
            return -CalculateSignedNotional(side, amount, lotSize) * roundOpenPrice;
        }

        /// <summary>
        /// Single open position PnL in swap currency (without swaps and comissions), "raw" - without considering possible markups of open cross rate for the instrument + swap currency
        /// </summary>
        public static decimal CalculateOpenValue(TradePosition position)
        {
            return CalculateOpenValue(position._side, (decimal)position._amount, position._instrument.LotSize, (decimal)position._openPrice);
        }

        /// <summary>
        /// Returns the PnL converted with instrument cross rates, the PnL in swap currency with
        /// markups applied, and the same two figures including swaps minus commissions.
        /// </summary>
        public static (decimal pl, decimal plSwapCurrency, decimal? plAlt, decimal? plSwapCurrencyAlt) CalculateSummary(ValuationInput inputParams)
        {
            var account = inputParams.Account;

            var instrument = inputParams.Instrument;

            var productType = inputParams.ProductType;

            var side = inputParams.Side;

            // When there is no account, or the account is MultiAsset, the rate is 1.0, so swap
            // currency and base currency are treated as equal.
            var swapCurrencyToBaseCurrencyCrossPrice = account != null && account.AccountType != AccountType.MultiAsset ? account.DataCache.CrossRateCache.GetCrossPrice(instrument.Exp2, account.BaseCurrency, side, instrument.CrossRateForPositionsType) : 1.0d;

            var swapCurrencyToBaseCurrencyCrossPriceDecimal = (decimal)swapCurrencyToBaseCurrencyCrossPrice;

            var crossAmount = inputParams.OpenCrossPrice;

            // Without an account, the discount price is 1, so swaps and commissions are added
            // unconverted.
            var discountCrossPrice = account != null ? (decimal)account.DataCache.CrossRateCache.GetCrossPrice(account.BaseCurrency, side, instrument.CrossRateForPositionsType) : 1m;

            // Without an instrument, the factor is 1.
            var instrumentToBaseCurrencyCrossPrice = instrument != null ? (decimal)instrument.DataCache.CrossRateCache.GetCrossPrice(instrument, side) : 1m;

            // Every result is multiplied by this sign, including the markup terms.
            var sign = (decimal)TradePosition.GetPnlSign(instrument);

            var amount = inputParams.Amount;

            var lotSize = instrument?.LotSize ?? 1;

            var openCost = CalculateOpenValue(side, amount, lotSize, inputParams.OpenPrice);

            var closeProfit = CalculateCloseValue(instrument, side, amount, inputParams.ClosePrice);

            var markupFormula = MarkupFormula.None;

            // When there is no crossrates plan or no instrument, the markup is zero and the
            // formula stays None.
            var markup = account?.CrossratesPlan != null && instrument != null ? (decimal)account.CrossratesPlan.GetMarkup(instrument.Exp2, account.BaseCurrency, swapCurrencyToBaseCurrencyCrossPrice, instrument, side == SideBuy, out markupFormula) : decimal.Zero;

            decimal pl;
            decimal plSwapCurrency;

            // Both legs use the current cross rate when the risk plan asks for one rate for open
            // and close, or when no open cross rate was recorded (zero).
            if (RiskPlan.GetUseSameCrossPriceForOpenClose(account, instrument, productType) || crossAmount == decimal.Zero)
            {
                pl = (openCost + closeProfit) * instrumentToBaseCurrencyCrossPrice * sign;

                if(markupFormula == MarkupFormula.None)
                {
                    // The markup raises the rate used for the open leg and lowers the rate used
                    // for the close leg.
                    plSwapCurrency = (openCost * (swapCurrencyToBaseCurrencyCrossPriceDecimal + markup) + closeProfit * (swapCurrencyToBaseCurrencyCrossPriceDecimal - markup)) * sign;
                }
                else if(markupFormula == MarkupFormula.Pnl || markupFormula == MarkupFormula.MarginOpenAndClose)
                {
                    var plTmp = openCost + closeProfit;

                    // The markup always works against the client. With a rate of 1.0 and a markup
                    // of 0.01, a PnL of 20000 becomes 19800, and a PnL of -20000 becomes -20200.
                    // The sign of the markup itself is ignored.
                    plSwapCurrency = plTmp * (swapCurrencyToBaseCurrencyCrossPriceDecimal - Math.Sign(plTmp) * Math.Abs(markup)) * sign;
                }
                else
                {
                    // For any other formula, the markup does not affect PnL.
                    plSwapCurrency = (openCost + closeProfit) * swapCurrencyToBaseCurrencyCrossPriceDecimal * sign;
                }
            }
            else
            {
                // The open leg is valued at the cross rate stored when the position was opened,
                // scaled by the discount price. The close leg uses the current instrument cross
                // rate.
                pl = (openCost * crossAmount * discountCrossPrice + closeProfit * instrumentToBaseCurrencyCrossPrice) * sign;

                if(markupFormula == MarkupFormula.None)
                {
                    // In this branch the markup changes only the close leg, because the open leg
                    // already has a fixed rate.
                    plSwapCurrency = (openCost * crossAmount + closeProfit * (swapCurrencyToBaseCurrencyCrossPriceDecimal - markup)) * sign;
                }
                else
                {
                    plSwapCurrency = (openCost * crossAmount + closeProfit * swapCurrencyToBaseCurrencyCrossPriceDecimal) * sign;
                }
            }

            decimal? plAlt;
            decimal? plSwapCurrencyAlt;

            var swaps = inputParams.Swaps;

            var commissions = inputParams.Commissions;

            // The alternative results exist only when both swaps and commissions are known. If
            // either one is missing, both alternatives are null.
            if (swaps != null && commissions != null)
            {
                // Swaps and commissions are stored in account currency. They are converted with
                // the discount price for pl, and added as they are to the swap-currency result.
                plAlt = pl + (swaps.Value - commissions.Value) * discountCrossPrice;
                plSwapCurrencyAlt = plSwapCurrency + (swaps.Value - commissions.Value);
            }
            else
            {
                plSwapCurrencyAlt = plAlt = null;
            }

            return (pl, plSwapCurrency, plAlt, plSwapCurrencyAlt);
        }

        /// <summary>
        /// Calculate position profit and loss parts
        /// </summary>
        public static (decimal pl, decimal plSwapCurrency, decimal? plAlt, decimal? plSwapCurrencyAlt) CalculateSummary(TradePosition position)
        {
            var instrument = position._instrument;
            var account = position._account;
            var side = position._side;
            var amount = (decimal)position._amount;
            var openPrice = (decimal)position._openPrice;
            // The position's cross amount is passed in as the open cross price. A zero value
            // selects the single-rate branch.
            var crossAmount = (decimal)position._crossAmount;
            // The position's current price is used as the close price, so the result is unrealized
            // PnL.
            var closePrice = (decimal)position.CurrentPrice;

            // A null result here makes both alternative results null.
            double? swaps = position.GetSwaps(true);

            var swapsDecimal = swaps != null ? (decimal)swaps : (decimal?)null;

            double? commissions = position.GetCommissions(true);

            var commissionsDecimal = commissions != null ? (decimal)commissions : (decimal?)null;

            return CalculateSummary(new ValuationInput(instrument, account, side, amount, openPrice, crossAmount, closePrice, swapsDecimal, commissionsDecimal, position._productType));
        }
    }

    /// <summary>
    /// Exhaustive parameters set to calc PL as precisely as possible
    /// </summary>
    internal class ValuationInput
    {
        private Instrument _instrument;
        /// <summary>
        /// Position instrument
        /// </summary>
        public Instrument Instrument
        {
            get { return _instrument; }
            private set { _instrument = value; }
        }

        private Account _account;
        /// <summary>
        /// Position account
        /// </summary>
        public Account Account
        {
            get { return _account; }
            private set { _account = value; }
        }

        private int _side;
        /// <summary>
        /// Position side
        /// </summary>
        public int Side
        {
            get { return _side; }
            private set { _side = value; }
        }

        private decimal _amount;
        /// <summary>
        /// Position amount in lots, unsigned
        /// </summary>
        public decimal Amount
        {
            get { return _amount; }
            private set { _amount = value; }
        }

        private decimal _openPrice;
        /// <summary>
        /// Position open price
        /// </summary>
        public decimal OpenPrice
        {
            get { return _openPrice; }
            private set { _openPrice = value; }
        }

        private decimal _openCrossPrice;
        /// <summary>
        /// Position open cross price
        /// </summary>
        public decimal OpenCrossPrice
        {
            get { return _openCrossPrice; }
            private set { _openCrossPrice = value; }
        }

        private decimal _closePrice;
        /// <summary>
        /// Position close price
        /// </summary>
        public decimal ClosePrice
        {
            get { return _closePrice; }
            private set { _closePrice = value; }
        }

        private decimal? _swaps;
        /// <summary>
        /// Swaps in account currency (including unsettled in-day swaps)
        /// </summary>
        public decimal? Swaps
        {
            get { return _swaps; }
            private set { _swaps = value; }
        }

        private decimal? _commissions;
        /// <summary>
        /// Commissions in account currency
        /// </summary>
        public decimal? Commissions
        {
            get { return _commissions; }
            private set { _commissions = value; }
        }

        private ProductType _productType;
        /// <summary>
        /// Position product type
        /// </summary>
        public ProductType ProductType
        {
            get { return _productType; }
            private set { _productType = value; }
        }

        /// <summary>
        /// Values are stored exactly as given. Nothing is checked here.
        /// </summary>
        public ValuationInput(Instrument instrument, Account account, int side, decimal amount, decimal openPrice, decimal openCrossPrice, decimal closePrice, decimal? swaps, decimal? commissions, ProductType productType)
        {
            Instrument = instrument;
            Account = account;
            Side = side;
            Amount = amount;
            OpenPrice = openPrice;
            OpenCrossPrice = openCrossPrice;
            ClosePrice = closePrice;
            Swaps = swaps;
            Commissions = commissions;
            ProductType = productType;
        }
    }

    #endregion
}
