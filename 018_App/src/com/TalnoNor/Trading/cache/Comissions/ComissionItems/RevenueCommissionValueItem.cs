/*
 * Turns an amount handed over by a commission item into a commission for one operation type and
 * amount band. The base GetFixedCommissionValue clamps the amount to optional minimum and maximum
 * bounds and scales it by VolumeFactor. The per-fill variant pays its flat Value once the amount
 * reaches a threshold; its min-PD subclass charges a percentage of the volume against a minimum,
 * optionally with a second rate above a traded-volume threshold; the volume variant clamps like
 * the base but applies TaxFactor and DiscountFactor.
 */
using System;
using Trading.CommissionSettings;

namespace com.TalnoNor.Trading.cache.Comissions.ComissionItems
{
    [Serializable]
    public class RevenueCommissionValueItem
    {
        protected double minValue;
        protected double maxValue;
        public CommissionOpearationType OperationType;
        /// <summary>
        /// Lower band bound, inclusive against BaseRate in GetComission; ToAmount is the exclusive
        /// upper bound, with -1 meaning none.
        /// </summary>
        public int FromAmount;
        public int ToAmount;
        /// <summary>
        /// Backs Value; the locals named val in the GetFixedCommissionValue methods shadow this
        /// field.
        /// </summary>
        private double val;

        /// <summary>
        /// A zero minValue or maxValue means that bound is off, and with IncludeVat set the amount
        /// is returned unchanged. Bounds are compared before scaling. Example: min 5, max 50,
        /// VolumeFactor 2: commission 10 gives 20; commission 4 gives 5, or 10 when
        /// isInstrumentQuotingCCY is set.
        /// </summary>
        public virtual double GetFixedCommissionValue(double commission, bool isInstrumentQuotingCCY, CommissionSettings2 par)
        {
            if (par.IncludeVat)
                return commission;
            double val = 0.0;
            if (minValue != 0 && commission <= minValue)
            {
                val = isInstrumentQuotingCCY ? minValue * par.VolumeFactor : minValue;
            }
            else if (maxValue != 0 && commission >= maxValue)
            {
                val = isInstrumentQuotingCCY ? maxValue * par.VolumeFactor : maxValue;
            }
            else
            {
                val = commission * par.VolumeFactor;
            }
            return val;
        }

        public double Value { get => val; set => val = value; }
        public double MinValue { get => minValue; set => minValue = value; }
        public double MaxValue { get => maxValue; set => maxValue = value; }
    }

    [Serializable]
    public class RevenueCommissionValueItemForFillVolumeWithMinPD : RevenueCommissionValueItemForPerFill
    {
        private double finalValue;

        public double FinalValue { get => finalValue; set => finalValue = value; }

        public override double GetFixedCommissionValue(double orderVolume, bool isInstrumentQuotingCCY, CommissionSettings2 par)
        {
            // minTradedValue is inherited from the per-fill class; a value of zero or less selects
            // the plain percentage path.
            if (minTradedValue > 0)
            {
                return GetComissionWithMinTRadedValue(orderVolume, isInstrumentQuotingCCY, par);
            }
            else
            {
                return GetComissionWithoutMinTRadeValue(orderVolume, isInstrumentQuotingCCY, par);
            }
        }

        /// <summary>
        /// Example: orderVolume 10000, Value 0.1, TaxFactor 1 give 10; with MinValue 15 and
        /// DiscountFactor 1, 10 does not exceed 15, so the result is 15, multiplied by VolumeFactor
        /// only when isInstrumentQuotingCCY is set.
        /// </summary>
        private double GetComissionWithoutMinTRadeValue(double orderVolume, bool isInstrumentQuotingCCY, CommissionSettings2 par)
        {
            double value = orderVolume * (Value / 100.0) * par.TaxFactor;
            if (value > (MinValue * par.DiscountFactor))
            {
                return value * par.VolumeFactor;
            }
            else
            {
                return GetMinValue(isInstrumentQuotingCCY, par.VolumeFactor) * par.DiscountFactor;
            }
        }

        /// <summary>
        /// Above the threshold, the minimum is charged plus finalValue percent of the taxed volume
        /// beyond the discounted threshold. Example: orderVolume 20000, factors 1, minTradedValue
        /// 5000, Value 0.1 gives 20, above MinValue 10, so the result is (10 + 15000 × 0.05 / 100)
        /// = 17.5 for finalValue 0.05, times VolumeFactor.
        /// </summary>
        private double GetComissionWithMinTRadedValue(double orderVolume, bool isInstrumentQuotingCCY, CommissionSettings2 par)
        {
            // min tralded value
            if ((orderVolume * par.TaxFactor) > (minTradedValue * par.DiscountFactor))
            {
                if ((orderVolume * (Value / 100.0) * par.TaxFactor) > (MinValue * par.DiscountFactor))
                {
                    return ((MinValue * par.DiscountFactor) + (((orderVolume * par.TaxFactor) - (minTradedValue * par.DiscountFactor)) * finalValue / 100.0)) * par.VolumeFactor;
                }
                else
                {
                    return (GetMinValue(isInstrumentQuotingCCY, par.VolumeFactor) * par.DiscountFactor);
                }
            }
            else
            {
                return (GetMinValue(isInstrumentQuotingCCY, par.VolumeFactor) * par.DiscountFactor);
            }
        }

        /// <summary>
        /// markup receives VolumeFactor from both callers.
        /// </summary>
        private double GetMinValue(bool isInstrumentQuotingCCY, double markup)
        {
            if (isInstrumentQuotingCCY)
                return (MinValue * markup);
            else
                return (MinValue);
        }
    }


    [Serializable]
    public class RevenueCommissionValueItemForPerFill: RevenueCommissionValueItem
    {
        protected double minTradedValue;
        public double MinTradedValue { get => minTradedValue; set => minTradedValue = value; }

        /// <summary>
        /// Pays the flat Value scaled by VolumeFactor once the amount reaches the threshold scaled
        /// the same way, and 0 below it; IncludeVat is not consulted here.
        /// </summary>
        public override double GetFixedCommissionValue(double commission, bool isInstrumentQuotingCCY, CommissionSettings2 par)
        {
            if (commission >= minTradedValue*par.VolumeFactor)
                return Value * par.VolumeFactor;
            else
                return 0;
            
        }
    }

    [Serializable]
    public class RevenueCommissionVolumeValueItem : RevenueCommissionValueItem
    {
        /// <summary>
        /// Bounds are compared against the taxed amount and scaled by DiscountFactor. Example: min
        /// 5, DiscountFactor 0.8, TaxFactor 1.2, commission 3: 3.6 is not above 4, so the result is
        /// 5 × 0.8 = 4.
        /// </summary>
        public override double GetFixedCommissionValue(double commission, bool isInstrumentQuotingCCY, CommissionSettings2 par)
        {
            if (par.IncludeVat)
                return commission;
            double val = 0.0;
            if (minValue != 0 && commission * par.TaxFactor <= minValue * par.DiscountFactor)
            {
                val = (isInstrumentQuotingCCY ? minValue * par.VolumeFactor : minValue) * par.DiscountFactor;
            }
            else if (maxValue != 0 && commission * par.TaxFactor >= maxValue * par.DiscountFactor)
            {
                val = (isInstrumentQuotingCCY ? maxValue * par.VolumeFactor : maxValue) * par.DiscountFactor;
            }
            else
            {
                val = commission * par.VolumeFactor * par.TaxFactor;
            }
            return val;
        }
    }
}
