/*
 * Revenue commission item whose only own behaviour is reporting CommissionTypes.FillFaceValue;
 * everything else comes from RevenueCommissionItem.
 */
using System;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.cache.Comissions.ComissionItems;

namespace FillFaceValueCommissions
{
    internal class RevenueCommissionItemFillFaceValue : RevenueCommissionItem
    {
        public override CommissionTypes Type => CommissionTypes.FillFaceValue;

        public RevenueCommissionItemFillFaceValue(RevenueCommissionEntryItem parent) : base(parent)
        {
        }
    }
}
