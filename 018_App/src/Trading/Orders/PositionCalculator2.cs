/*
 * Holds the price and sizing inputs of a position ticket as settable properties and derives
 * quantity, risk amount, risk/reward ratio, spread percentages, resulting capital and margin from
 * them on every read. Nothing is cached. Most inputs start as NaN to mean not set, and each
 * derived getter returns 0 when a needed input is NaN or the result is NaN or infinite. Quantity
 * feeds IncreasedCapital, DecreasedCapital and GetMargin, and OrderBuilder reads the prices and
 * Quantity when building a ticket, so an input changed after a read only affects later reads.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;

namespace Trading.Orders
{
    public class PositionCalculator2
    {
        private double thresholdPercent = double.NaN;
        private double referencePrice = double.NaN;
        private double askPrice = double.NaN;
        private double bidPrice = double.NaN;
        /// <summary>
        /// Unlike the other prices, the raw ask and bid prices default to 0 rather than NaN.
        /// </summary>
        private double rawAskPrice;
        private double rawBidPrice;
        private PriceSource2 priceSource;
        private double defaultPrice = double.NaN;
        private double capital = double.NaN;
        private double coefficient = double.NaN;
        private double precision = double.NaN;
        private double pipValue = double.NaN;
        private double riskFactor = double.NaN;
        private double minimumValue = double.NaN;
        private double lotStep = double.NaN;
        private double contractSize = double.NaN;
        /// <summary>
        /// Both default to 0. A MaxQuantity of 0 or less disables the upper clamp in ClampQuantity.
        /// </summary>
        private double minQuantity;
        private double maxQuantity;
        /// <summary>
        /// Fixed mode with a QuantityOverride of 1 is the default, so Quantity clamps 1 to the lot
        /// limits until risk sizing is selected.
        /// </summary>
        private SizingMode2 sizingMode = SizingMode2.Fixed;
        private double quantityOverride = 1d;

        public enum PriceSource2
        {
            Default = 0,
            Ask = 1,
            Bid = 2,
        }

        public enum SizingMode2
        {
            Risk = 0,
            Fixed = 1,
        }

        /// <summary>
        /// Snaps the limits onto the lotStep grid. It moves the minimum up or the maximum down by
        /// one step if snapping pushed either outside its bound, then snaps the value and clamps
        /// it. The upper clamp wins when both apply, and only a positive snapped maximum is
        /// enforced.
        /// </summary>
        private static double ClampQuantity(double value, double minQty, double maxQty, double lotStep)
        {
            double num2 = Utils.RoundToNearestStep(minQty, lotStep);
            if (num2 < minQty)
            {
                num2 += lotStep;
            }
            double num3 = Utils.RoundToNearestStep(maxQty, lotStep);
            if (num3 > maxQty)
            {
                num3 -= lotStep;
            }
            double num = Utils.RoundToNearestStep(value, lotStep);
            if ((num3 > 0d) && (num > num3))
            {
                num = num3;
            }
            else if (num < num2)
            {
                // Values below the minimum are raised to the snapped minimum. For example, minQty 0.1
                // and step 0.1 return 0.1.
                num = num2;
            }
            return num;
        }


        public double ThresholdPercent
        {
            get
            {
                return this.thresholdPercent;
            }
            set
            {
                this.thresholdPercent = value;
            }
        }

        public double ReferencePrice
        {
            get
            {
                return this.referencePrice;
            }
            set
            {
                this.referencePrice = value;
            }
        }

        /// <summary>
        /// Chooses the price for margin valuation by PriceSource. PriceSource2.Default, the field's
        /// initial value, falls through to DefaultPrice.
        /// </summary>
        public double SelectedPrice
        {
            get
            {
                switch (this.PriceSource)
                {
                    case PriceSource2.Ask:
                        return this.AskPrice;

                    case PriceSource2.Bid:
                        return this.BidPrice;
                }
                return this.DefaultPrice;
            }
        }

        public double AskPrice
        {
            get
            {
                return this.askPrice;
            }
            set
            {
                this.askPrice = value;
            }
        }

        public double RawAskPrice
        {
            get
            {
                return this.rawAskPrice;
            }
            set
            {
                this.rawAskPrice = value;
            }
        }

        public double BidPrice
        {
            get
            {
                return this.bidPrice;
            }
            set
            {
                this.bidPrice = value;
            }
        }

        public double RawBidPrice
        {
            get
            {
                return this.rawBidPrice;
            }
            set
            {
                this.rawBidPrice = value;
            }
        }

        public double DefaultPrice
        {
            get
            {
                return this.defaultPrice;
            }
            set
            {
                this.defaultPrice = value;
            }
        }

        public PriceSource2 PriceSource
        {
            get
            {
                return this.priceSource;
            }
            set
            {
                this.priceSource = value;
            }
        }

        public double Capital
        {
            get
            {
                return this.capital;
            }
            set
            {
                this.capital = value;
            }
        }

        public double Coefficient
        {
            get
            {
                return this.coefficient;
            }
            set
            {
                this.coefficient = value;
            }
        }

        public double Precision
        {
            get
            {
                return this.precision;
            }
            set
            {
                this.precision = value;
            }
        }

        public double PipValue
        {
            get
            {
                return this.pipValue;
            }
            set
            {
                this.pipValue = value;
            }
        }

        public double RiskFactor
        {
            get
            {
                return this.riskFactor;
            }
            set
            {
                this.riskFactor = value;
            }
        }

        public double MinimumValue
        {
            get
            {
                return this.minimumValue;
            }
            set
            {
                this.minimumValue = value;
            }
        }

        public double LotStep
        {
            get
            {
                return this.lotStep;
            }
            set
            {
                this.lotStep = value;
            }
        }

        public double ContractSize
        {
            get
            {
                return this.contractSize;
            }
            set
            {
                this.contractSize = value;
            }
        }

        public double MinQuantity
        {
            get
            {
                return this.minQuantity;
            }
            internal set
            {
                this.minQuantity = value;
            }
        }

        public double MaxQuantity
        {
            get
            {
                return this.maxQuantity;
            }
            internal set
            {
                this.maxQuantity = value;
            }
        }

        public SizingMode2 SizingMode
        {
            get
            {
                return this.sizingMode;
            }
            internal set
            {
                this.sizingMode = value;
            }
        }

        /// <summary>
        /// Capital times ThresholdPercent taken as a percent; for example, 10000 and 2 give 200.
        /// While MinimumValue is NaN the floor test is false, so no floor applies.
        /// </summary>
        public double RiskAmount
        {
            get
            {
                double num = this.Capital * (this.ThresholdPercent / 100.0);
                if (double.IsNaN(num) || double.IsInfinity(num) || (num < this.MinimumValue))
                {
                    return 0d;
                }
                return num;
            }
        }

        /// <summary>
        /// Ratio of the bid distance above ReferencePrice to the ask distance below it, rounded to
        /// two decimals away from zero. Example: Reference 100, Ask 98 and Bid 106 give
        /// (106-100)/(100-98) = 3.00.
        /// </summary>
        public double RiskRewardRatio
        {
            get
            {
                // The NaN checks come before the decimal casts because casting NaN to decimal
                // throws OverflowException.
                if (double.IsNaN(this.BidPrice) || double.IsNaN(this.AskPrice) || double.IsNaN(this.ReferencePrice))
                {
                    return 0d;
                }
                decimal denominator = (decimal)this.ReferencePrice - (decimal)this.AskPrice;
                // Equal ask and reference prices would divide by zero in decimal, which throws, so
                // 0 is returned instead.
                if (denominator == 0)
                {
                    return 0d;
                }
                double num = (double)(((decimal)this.BidPrice - (decimal)this.ReferencePrice) / denominator);
                if (double.IsNaN(num) || double.IsInfinity(num) || (num < this.MinimumValue))
                {
                    return 0d;
                }
                return Math.Round(num, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Fixed mode returns the clamped override. Risk mode divides the risked money by the money
        /// moved per unit between ReferencePrice and AskPrice and by ContractSize, then snaps to
        /// LotStep without applying MinQuantity or MaxQuantity. Example: RiskAmount 200, RiskFactor
        /// 1, Reference 100, Ask 98 and PipValue 1 give 200 / 2 = 100, and ContractSize 10 then
        /// gives 10.
        /// </summary>
        public double Quantity
        {
            get //calcVolume 
            {
                if (this.SizingMode == SizingMode2.Fixed)
                {
                    return ClampQuantity(this.QuantityOverride, this.MinQuantity, this.MaxQuantity, this.LotStep);
                }

                if (double.IsNaN(this.ReferencePrice) || double.IsNaN(this.AskPrice))
                {
                    return 0d;
                }

                // The price difference is taken in decimal and only then scaled by PipValue in
                // double, so a NaN PipValue still surfaces as NaN in num2 and is caught below.
                double num = (double)Math.Abs((decimal)this.ReferencePrice - (decimal)this.AskPrice) * this.PipValue;
                double num2 = (((this.RiskAmount * this.RiskFactor) / num) / this.ContractSize);
                // Equal reference and ask prices make num 0, so the division yields infinity, or
                // NaN when RiskAmount is also 0. Both cases return 0.
                if (double.IsNaN(num2) || double.IsInfinity(num2) || double.IsNaN(this.LotStep))
                {
                    return 0d;
                }
                return Utils.RoundToNearestStep(num2, this.LotStep);
            }
        }

        public double QuantityOverride
        {
            get
            {
                return this.quantityOverride;
            }
            set
            {
                this.quantityOverride = value;
            }
        }

        /// <summary>
        /// Distance between ReferencePrice and BidPrice as a percent of ReferencePrice; for
        /// example, 100 and 106 give 6.00. A ReferencePrice of 0 makes the result non-finite, so 0
        /// is returned.
        /// </summary>
        public double BidSpreadPercent
        {
            get
            {
                if (double.IsNaN(this.ReferencePrice) || double.IsNaN(this.BidPrice))
                {
                    return 0d;
                }
                double num = (double)Math.Abs((decimal)this.ReferencePrice - (decimal)this.BidPrice);
                double num2 = 100 * (num / this.ReferencePrice);
                if (double.IsNaN(num2) || double.IsInfinity(num2))
                {
                    return 0d;
                }
                return Math.Round(num2, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Same as BidSpreadPercent but using AskPrice; Reference 100 and Ask 98 give 2.00.
        /// </summary>
        public double AskSpreadPercent
        {
            get
            {
                if (double.IsNaN(this.ReferencePrice) || double.IsNaN(this.AskPrice))
                {
                    return 0d;
                }
                double num = (double)Math.Abs((decimal)this.ReferencePrice - (decimal)this.AskPrice);
                double num2 = 100 * (num / this.ReferencePrice);
                if (double.IsNaN(num2) || double.IsInfinity(num2))
                {
                    return 0d;
                }
                return Math.Round(num2, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Capital plus Coefficient times the per-unit money move to BidPrice, times Quantity and
        /// ContractSize, snapped to Precision. Example: Capital 10000, Coefficient 1, Reference
        /// 100, Bid 106, PipValue 1, Quantity 10 and ContractSize 10 give 10000 + 600 = 10600.
        /// </summary>
        public double IncreasedCapital
        {
            get
            {
                if (double.IsNaN(this.BidPrice) || double.IsNaN(this.ReferencePrice) || double.IsNaN(this.Capital) || double.IsNaN(this.ContractSize))
                {
                    return 0d;
                }
                double num = (double)Math.Abs((decimal)this.ReferencePrice - (decimal)this.BidPrice) * this.PipValue;
                double num2 = ((this.Coefficient * num) * this.Quantity) * this.ContractSize;
                if (double.IsNaN(num2))
                {
                    return 0d;
                }
                // Capital is cast to decimal only after the NaN check above. The sum is done in
                // decimal and converted back before snapping.
                double num3 = (double)((decimal)this.Capital + (decimal)num2);
                if (double.IsNaN(num3) || double.IsInfinity(num3) || double.IsNaN(this.Precision))
                {
                    return 0d;
                }
                return Utils.RoundToNearestStep(num3, this.Precision);
            }
        }

        /// <summary>
        /// Mirror of IncreasedCapital using AskPrice and subtracting. With Ask 98 and the same
        /// inputs, the result is 10000 - 200 = 9800.
        /// </summary>
        public double DecreasedCapital
        {
            get
            {
                if (double.IsNaN(this.AskPrice) || double.IsNaN(this.ReferencePrice) || double.IsNaN(this.Capital) || double.IsNaN(this.ContractSize))
                {
                    return 0d;
                }
                double num = (double)Math.Abs((decimal)this.ReferencePrice - (decimal)this.AskPrice) * this.PipValue;
                double num2 = ((this.Coefficient * num) * this.Quantity) * this.ContractSize;
                if (double.IsNaN(num2))
                {
                    return 0d;
                }
                double num3 = (double)((decimal)this.Capital - (decimal)num2);
                if (double.IsNaN(num3) || double.IsInfinity(num3) || double.IsNaN(this.Precision))
                {
                    return 0d;
                }
                return Utils.RoundToNearestStep(num3, this.Precision);
            }
        }

        /// <summary>
        /// Passes the side as 10000 or 10001, the same codes OrderBuilder names BuyOrderType and
        /// SellOrderType. Quantity, ReferencePrice, Coefficient and SelectedPrice go to
        /// PositionCalculator.CalculateProfit as decimals, and the second tuple item is snapped to
        /// Precision. Before the call, 0 is returned when Quantity is 0 or a passed price or the
        /// coefficient is NaN, which also keeps the decimal casts from throwing.
        /// </summary>
        public double GetMargin(Trading.Orders.IInstrument instrument, Account account, bool isLong)
        {
            int action = isLong ? 10000 : 10001;
            double volume = this.Quantity;
            double stopLoss = this.ReferencePrice;
            double takeProfitMult = this.Coefficient;
            double price = this.SelectedPrice;

            if (this.Quantity == 0 || double.IsNaN(this.ReferencePrice) || double.IsNaN(this.SelectedPrice) || double.IsNaN(takeProfitMult))
            {
                return 0;
            }

            var order = PositionCalculator.CalculateProfit(new PositionValuationInput(instrument, account, action, (decimal)volume, (decimal)stopLoss, (decimal)takeProfitMult, (decimal)price, null, null, ProductType.General));

            return Utils.RoundToNearestStep((double)order.Item2, this.Precision);
        }
    }
}
