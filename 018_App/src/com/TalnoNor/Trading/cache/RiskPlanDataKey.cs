/*
 * Composite dictionary key for risk plan data. It holds a route plus optional group, instrument,
 * contract and tradable ids, with value equality over all five fields and a readable description.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class RiskPlanDataKey
    {
        public readonly int? RouteId;
        public readonly int? GroupId;
        public readonly string InstrumentId;
        public readonly long? ContractId;
        public readonly string TradableId;

        public RiskPlanDataKey(int? routeId, int? groupId = null, string instrumentId = null,
            long? contractId = null, string tradableId = null)
        {
            this.RouteId = routeId;
            this.GroupId = groupId;
            this.InstrumentId = instrumentId;
            this.ContractId = contractId;
            this.TradableId = tradableId;
        }

        public override bool Equals(object obj)
        {
            var key = obj as RiskPlanDataKey;
            
            // Two keys are equal only when all five fields match, nulls included, so keys that
            // differ only in ContractId are separate dictionary entries.
            return key != null &&
                   RouteId == key.RouteId &&
                   GroupId == key.GroupId &&
                   InstrumentId == key.InstrumentId &&
                   ContractId == key.ContractId &&
                   TradableId == key.TradableId;
        }

        public override int GetHashCode()
        {
            // Hashes the same five fields that Equals compares, so equal keys produce equal hash
            // codes.
            var hashCode = -1942981602;
            hashCode = hashCode * -1521134295 + RouteId ?? 0;
            hashCode = hashCode * -1521134295 + GroupId ?? 0;
            hashCode = hashCode * -1521134295 + InstrumentId?.GetHashCode() ?? 0;
            hashCode = hashCode * -1521134295 + ContractId?.GetHashCode() ?? 0;
            hashCode = hashCode * -1521134295 + TradableId?.GetHashCode() ?? 0;
            return hashCode;
        }

        public override string ToString()
        {
            // A null RouteId prints as DEFAULT, and only the non-null optional fields follow. For
            // example, new RiskPlanDataKey(null, 4) gives "RouteId: DEFAULT; InstrumentType: 4; ",
            // with GroupId shown under the InstrumentType label.
            string str = $"RouteId: {(RouteId!=null?RouteId.ToString():"DEFAULT")}; ";

            if (GroupId != null)
            {
                str += $"InstrumentType: {GroupId}; ";
            }

            if (InstrumentId != null)
            {
                str += $"InstrumentId: {InstrumentId}; ";
            }
            if (ContractId != null)
            {
                str += $"ContractId: {ContractId.Value}; ";
            }
            if (TradableId != null)
            {
                str += $"TradableId: {TradableId}; ";
            }
            return str;
        }
    }
}
