/*
 * Carries the fee settings for one commission as mutable properties: fixed, per-contract,
 * exchange, clearing and extra fees, rates, bounds, multipliers and an optional fee formula.
 * Nothing here applies them.
 */
namespace Commissions
{
    public class CommissionParameters
    {
        public com.TalnoNor.Trading.cache.Comissions.CommissionItem Commission { get; set; }
        public bool IsEnabled { get; set; }
        public double FixedFee { get; set; }
        public double Multiplier { get; set; }
        public double MinimumFee { get; set; }
        public double MaximumFee { get; set; }
        public double PerContractFee { get; set; }
        public double ExchangeFee { get; set; }
        public double ClearingFee { get; set; }
        public double ExtraFee { get; set; }
        public double TaxRate { get; set; }
        public double SurchargeRate { get; set; }
        public double RoundingStep { get; set; }
        public double LowerMultiplier { get; set; }
        public double UpperMultiplier { get; set; }
        public bool IsPercent { get; set; }
        public bool IsCapped { get; set; }
        public double Threshold { get; set; }
        public LorbeVik.Cache.Instruments.InstrumentTypeEnum InstrumentType { get; set; }
        public System.Func<double, double> FeeFormula { get; set; }

        public CommissionParameters()
        {
            // Only these two multipliers start at 1; every other number starts at 0, the flags at
            // false, and Commission and FeeFormula at null until assigned.
            Multiplier = UpperMultiplier = 1;
        }
    }
}
