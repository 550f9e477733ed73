/*
 * Holds an order's maximum and minimum price limits for one instrument and turns the stored values
 * into actual prices according to LimitType. The stored MaxPrice and MinPrice use NaN to mean no
 * value. ResolveMaxPrice and ResolveMinPrice pass them through GetLimitPrice, which treats the
 * maximum as the buy side and the minimum as the sell side. It takes its reference price from the
 * instrument's day info or the account close values, or returns the raw value. The format methods
 * show resolved prices or a localized none text, while FormatRange and IsWithinLimits work on the
 * raw stored values.
 */
namespace PriceLimits
{
    public class OrderPriceLimit
    {
        private OrderEditing.Instrument instrument;
        private bool maxEnabled;
        private bool minEnabled;
        public double MaxPrice
        {
            get
            {
                return maxPrice;
            }
            set
            {
                maxPrice = value;
            }
        }
        public double MinPrice
        {
            get
            {
                return minPrice;
            }
            set
            {
                minPrice = value;
            }
        }
        /// <summary>
        /// The setter passes the old type to ResetOnLimitTypeChange before storing the new one,
        /// because the reset needs both values.
        /// </summary>
        public PriceLimitType LimitType
        {
            get
            {
                return limitType;
            }
            set
            {
                ResetOnLimitTypeChange(limitType, value);
                limitType = value;
            }
        }
        /// <summary>
        /// Only UserDefined limits count as fixed.
        /// </summary>
        public bool IsFixed
        {
            get
            {
                return LimitType == PriceLimitType.UserDefined;
            }
        }
        public bool MaxEnabled
        {
            get
            {
                return maxEnabled;
            }
            set
            {
                maxEnabled = value;
            }
        }
        public bool MinEnabled
        {
            get
            {
                return minEnabled;
            }
            set
            {
                minEnabled = value;
            }
        }
        /// <summary>
        /// NaN marks a missing price; HasNoMaxPrice and HasNoMinPrice test for it.
        /// </summary>
        private double maxPrice = double.NaN;
        private double minPrice = double.NaN;
        private PriceLimitType limitType = PriceLimitType.Undefined;
        internal OrderPriceLimit(OrderEditing.Instrument instrument)
        {
            this.instrument = instrument;
        }
        public bool HasNoMaxPrice()
        {
            return double.IsNaN(MaxPrice);
        }
        public bool HasNoMinPrice()
        {
            return double.IsNaN(MinPrice);
        }
        /// <summary>
        /// Turns a percentage-style limit into a price from prevClose; a NaN limit gives 0. For
        /// sells the limit is negated, so under LastClose a Buy with prevClose 100 and limit 5
        /// gives 100 × 1.05 = 105, and a Sell gives 95.
        /// </summary>
        private double CalculateLimitPrice(PriceSide type, double prevClose, double limit)
        {
            double num = 0.0;
            if (double.IsNaN(limit))
            {
                return num;
            }
            if (type == PriceSide.Sell)
            {
                limit *= -1.0;
            }
            switch (LimitType)
            {
                case PriceLimitType.Undefined:
                case PriceLimitType.LastClose:
                case PriceLimitType.DummyList:
                    // The calculation is done in decimal. Casting a NaN prevClose to decimal
                    // throws OverflowException, so the LastClose and DummyList callers in
                    // GetLimitPrice check their reference price for NaN first.
                    num = (double)((decimal)prevClose * (1m + (decimal)limit / 100m));
                    break;
                case PriceLimitType.InstrumentList:
                case PriceLimitType.GroupMarkup:
                case PriceLimitType.ListPlusMarkup:
                case PriceLimitType.AccountClose:
                default:
                    // Every other type, including unlisted ones such as Markup, is handed to the
                    // instrument's CalculatePrice; with no instrument the result is 0.
                    num = ((instrument != null) ? (double)instrument.CalculatePrice(prevClose, (decimal)limit, false) : 0.0);
                    break;
            }
            // Zero, negative and NaN results all collapse to 0.
            if (!(num > 0.0))
            {
                return 0.0;
            }
            return num;
        }
        /// <summary>
        /// Returns null when no price can be derived, which the format methods show as the none
        /// text.
        /// </summary>
        private double? GetLimitPrice(PriceSide type, double limitPrice)
        {
            switch (LimitType)
            {
                case PriceLimitType.InstrumentList:
                case PriceLimitType.Markup:
                    // A zero, negative or NaN stored value means no limit; otherwise the reference
                    // price is bbea.
                    if (limitPrice <= 0.0 || double.IsNaN(limitPrice))
                    {
                        return null;
                    }
                    return CalculateLimitPrice(type, instrument.InstrumentDayInfo.bbea, limitPrice);
                // The stored value is already the price and is returned unchanged.
                case PriceLimitType.ListPlusMarkup:
                    return limitPrice;
                case PriceLimitType.LastClose:
                case PriceLimitType.AccountClose:
                    {
                        // Both close values come from the account returned by axsl. A number from
                        // aotl wins; otherwise aotf is used. Example: aotl NaN and aotf 50 give
                        // prevClose 50.
                        com.TalnoNor.Trading.cache.Account account = be.ServiceHub.Context.udb.axsl.__na43cf7e01aaa74fa82e47fe2();
                        double num = instrument.InstrumentDayInfo.aotf(account);
                        double num2 = instrument.InstrumentDayInfo.aotl(account);
                        if (double.IsNaN(limitPrice) || (double.IsNaN(num2) && double.IsNaN(num)))
                        {
                            return null;
                        }
                        double prevClose = (!double.IsNaN(num2)) ? num2 : num;
                        return CalculateLimitPrice(type, prevClose, limitPrice);
                    }
                case PriceLimitType.DummyList:
                    {
                        // A null instrument reads as NaN here and gives null instead of throwing.
                        if (double.IsNaN(instrument?.InstrumentDayInfo.bbej ?? double.NaN))
                        {
                            return null;
                        }
                        // Only this type rounds the derived price to the instrument's price step.
                        decimal limRef = (decimal)CalculateLimitPrice(type, instrument.InstrumentDayInfo.bbej, limitPrice);
                        return RoundLimitPrice(type, limRef);
                    }
                // User-defined limits are taken as entered, with NaN meaning none.
                case PriceLimitType.UserDefined:
                    if (double.IsNaN(limitPrice))
                    {
                        return null;
                    }
                    return limitPrice;

                default:
                    return null;
            }
        }
        public double? ResolveMaxPrice()
        {
            return GetLimitPrice(PriceSide.Buy, MaxPrice);
        }
        public double? ResolveMinPrice()
        {
            return GetLimitPrice(PriceSide.Sell, MinPrice);
        }
        /// <summary>
        /// Looks up the localized text for the resource key InstrumentDetailsPanel.None.
        /// </summary>
        private string GetNoneText()
        {
            return gw.ResourceTranslator.aajr("InstrumentDetailsPanel.None");
        }
        public string FormatMaxPrice()
        {
            double? num = ResolveMaxPrice();
            if (!num.HasValue)
            {
                return GetNoneText();
            }
            return instrument.formatPrice(num.Value, true);
        }
        public string FormatMinPrice()
        {
            double? num = ResolveMinPrice();
            if (!num.HasValue)
            {
                return GetNoneText();
            }
            return instrument.formatPrice(num.Value, true);
        }
        /// <summary>
        /// Uses the raw stored values, not the resolved ones. A NaN, zero or negative side prints
        /// N/A, and a null instrument gives a plain N/A.
        /// </summary>
        public string FormatRange()
        {
            string result;
            if (instrument != null)
            {
                result = string.Format("{0} - {1}", (MinPrice > 0.0) ? instrument.formatPrice(MinPrice, true) : "N/A", (MaxPrice > 0.0) ? instrument.formatPrice(MaxPrice, true) : "N/A");
            }
            else
            {
                result = "N/A";
            }
            return result;
        }
        /// <summary>
        /// Rounds the derived price to the nearest step. If that lands below the unrounded sell
        /// price, the result is passed to CalculatePrice with +1; if it lands above the unrounded
        /// buy price, with -1.
        /// </summary>
        private double RoundLimitPrice(PriceSide type, decimal limRef)
        {
            decimal d = instrument.RoundPriceToNearestPointSize((double)limRef);
            if (type == PriceSide.Sell)
            {
                if (limRef > d)
                {
                    d = instrument.CalculatePrice((double)d, 1m, false);
                }
                return (double)d;
            }
            if (type == PriceSide.Buy)
            {
                if (limRef < d)
                {
                    d = instrument.CalculatePrice((double)d, -1m, false);
                }
                return (double)d;
            }
            return (double)limRef;
        }
        /// <summary>
        /// Only the sides present in the message are replaced, and an absent side keeps its earlier
        /// value; bair feeds the minimum and baiq the maximum.
        /// </summary>
        internal void ApplyLimits(am.InstrumentLimitsMessage message)
        {
            if (message.bair.HasValue)
            {
                MinPrice = message.bair.Value;
            }
            if (message.baiq.HasValue)
            {
                MaxPrice = message.baiq.Value;
            }
        }
        /// <summary>
        /// Checks the raw stored limits, inclusive at both ends: with MaxEnabled and MaxPrice 10, a
        /// price of 10 passes and 10.5 fails. A disabled side or a NaN limit never rejects a price.
        /// </summary>
        public bool IsWithinLimits(double price)
        {
            if (MaxEnabled && !double.IsNaN(MaxPrice) && price > MaxPrice)
            {
                return false;
            }
            if (MinEnabled && !double.IsNaN(MinPrice) && price < MinPrice)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Clears both prices when switching to or from UserDefined. Leaving Undefined never clears
        /// them, and setting the same type again does nothing. Example: UserDefined to LastClose
        /// clears both prices, while LastClose to InstrumentList keeps them.
        /// </summary>
        private void ResetOnLimitTypeChange(PriceLimitType oldLimit, PriceLimitType newLimit)
        {
            if (oldLimit != newLimit && oldLimit != PriceLimitType.Undefined && (oldLimit == PriceLimitType.UserDefined || newLimit == PriceLimitType.UserDefined))
            {
                MaxPrice = (MinPrice = double.NaN);
            }
        }

        /// <summary>
        /// Buy is used for the maximum and Sell for the minimum; Sell negates the limit in
        /// CalculateLimitPrice.
        /// </summary>
        private enum PriceSide
        {
            Buy,

            Sell
        }

    }
}
