/*
 * Serializable revenue commission item whose only own behaviour is reporting
 * CommissionTypes.CareOrder.
 */
using System;

namespace com.TalnoNor.Trading.cache.Comissions.ComissionItems
{
    [Serializable]
    internal class RevenueCommissionItemCareOrder : RevenueCommissionItem
    {
        public override CommissionTypes Type => CommissionTypes.CareOrder;

        public RevenueCommissionItemCareOrder(RevenueCommissionEntryItem parent) : base(parent)
        {
        }
    }
}
