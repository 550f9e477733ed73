/*
 * Per-lot revenue commission item that reports CommissionTypes.OrderPerLotWithFixedPart and turns
 * off both show-format flags.
 */
using System;

namespace com.TalnoNor.Trading.cache.Comissions.ComissionItems
{
    /// <summary>
    /// комиссия за лот, ещё и извне фиксированную комиссию брать надо
    /// </summary>
    [Serializable]
    public class RevenueCommissionItemOrderPerLotWithFixedPart : RevenueCommissionItem
    {
        public override CommissionTypes Type => CommissionTypes.OrderPerLotWithFixedPart;
        public RevenueCommissionItemOrderPerLotWithFixedPart(RevenueCommissionEntryItem parent) : base(parent)
        {
        }

        /// <summary>
        /// Passes PAwB times the item value as the base to GetFixedCommissionValue, with a flag
        /// that is true only when the parent's AssetID is -2.
        /// </summary>
        protected override double GetValue(RevenueCommissionValueItem valItem, Codes.CommissionParams par)
        {
            return valItem.GetFixedCommissionValue(par.PAwB * valItem.Value, _parent.AssetID == -2, par);
        }

        public override (bool First, bool Second) GetShowFormat() => (false, false);
    }
}
