/*
 * Holds commission settings as a mutable bag: each property reads and writes its own private field
 * with no validation, conversion or side effects. Any value, including a negative one or NaN, is
 * stored as given, and nothing here computes a fee from the values. Only the two multipliers get a
 * starting value other than their type default.
 */
using System;
using com.TalnoNor.Trading.cache.Comissions;
using Trading.Orders;
using LorbeVik.Cache.Instruments;

namespace Codes
{
    public class CommissionSettings
    {
        /// <summary>
        /// The class never reads this field itself; it only stores whatever is assigned.
        /// </summary>
        private CommissionItem commission;

        /// <summary>
        /// IsFeeEnabled, IsRoundingEnabled and IsPerLot all start false, and the class acts on none
        /// of them.
        /// </summary>
        private bool isFeeEnabled;

        /// <summary>
        /// MinimumFee and MinCommission are separate fields, and nothing here keeps them in step.
        /// </summary>
        private double minimumFee;

        private double volumeMultiplier;

        private double fixedFee;

        private double percentFee;

        /// <summary>
        /// No check ensures MaxCommission is at least MinCommission; both are stored exactly as
        /// set.
        /// </summary>
        private double maxCommission;

        private double minCommission;

        private double extraFee;

        private double extraFeeRate;

        /// <summary>
        /// Rates and percents are plain doubles with no enforced scale, so whether 0.05 or 5 means
        /// five percent is left to the code that reads them.
        /// </summary>
        private double discountRate;

        private double taxRate;

        private double clearingFee;

        private double exchangeFee;

        private double quantityMultiplier;

        private bool isRoundingEnabled;

        private bool isPerLot;

        /// <summary>
        /// Defaults to 0, so a product taken before it is set is 0: for example, 100 times an unset
        /// ConversionRate gives 0, whereas 100 times an unset VolumeMultiplier gives 100.
        /// </summary>
        private double conversionRate;

        private InstrumentTypeEnum instrumentType;

        /// <summary>
        /// Null by default; invoking it while unassigned throws NullReferenceException, so callers
        /// should check for null first.
        /// </summary>
        private Func<double, double> feeFunction;

        public CommissionItem Commission
        {
            get
            {
                return commission;
            }
            set
            {
                commission = value;
            }
        }

        public bool IsFeeEnabled
        {
            get
            {
                return isFeeEnabled;
            }
            set
            {
                isFeeEnabled = value;
            }
        }

        public double MinimumFee
        {
            get
            {
                return minimumFee;
            }
            set
            {
                minimumFee = value;
            }
        }

        public double VolumeMultiplier
        {
            get
            {
                return volumeMultiplier;
            }
            set
            {
                volumeMultiplier = value;
            }
        }

        public double FixedFee
        {
            get
            {
                return fixedFee;
            }
            set
            {
                fixedFee = value;
            }
        }

        public double PercentFee
        {
            get
            {
                return percentFee;
            }
            set
            {
                percentFee = value;
            }
        }

        public double MaxCommission
        {
            get
            {
                return maxCommission;
            }
            set
            {
                maxCommission = value;
            }
        }

        public double MinCommission
        {
            get
            {
                return minCommission;
            }
            set
            {
                minCommission = value;
            }
        }

        public double ExtraFee
        {
            get
            {
                return extraFee;
            }
            set
            {
                extraFee = value;
            }
        }

        public double ExtraFeeRate
        {
            get
            {
                return extraFeeRate;
            }
            set
            {
                extraFeeRate = value;
            }
        }

        public double DiscountRate
        {
            get
            {
                return discountRate;
            }
            set
            {
                discountRate = value;
            }
        }

        public double TaxRate
        {
            get
            {
                return taxRate;
            }
            set
            {
                taxRate = value;
            }
        }

        public double ClearingFee
        {
            get
            {
                return clearingFee;
            }
            set
            {
                clearingFee = value;
            }
        }

        public double ExchangeFee
        {
            get
            {
                return exchangeFee;
            }
            set
            {
                exchangeFee = value;
            }
        }

        public double QuantityMultiplier
        {
            get
            {
                return quantityMultiplier;
            }
            set
            {
                quantityMultiplier = value;
            }
        }

        public bool IsRoundingEnabled
        {
            get
            {
                return isRoundingEnabled;
            }
            set
            {
                isRoundingEnabled = value;
            }
        }

        public bool IsPerLot
        {
            get
            {
                return isPerLot;
            }
            set
            {
                isPerLot = value;
            }
        }

        public double ConversionRate
        {
            get
            {
                return conversionRate;
            }
            set
            {
                conversionRate = value;
            }
        }

        public InstrumentTypeEnum InstrumentType
        {
            get
            {
                return instrumentType;
            }
            set
            {
                instrumentType = value;
            }
        }

        public Func<double, double> FeeFunction
        {
            get
            {
                return feeFunction;
            }
            set
            {
                feeFunction = value;
            }
        }

        /// <summary>
        /// The chained assignment sets QuantityMultiplier to 1.0 through its setter and then
        /// assigns that result to VolumeMultiplier. Every other field keeps its type default, such
        /// as 0, false or null.
        /// </summary>
        public CommissionSettings()
        {
            VolumeMultiplier = (QuantityMultiplier = 1.0);
        }
    }
}
