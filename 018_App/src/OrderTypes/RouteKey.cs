/*
 * Holds an immutable routing key built from a route id plus optional instrument, contract and
 * tradable identifiers, so it can serve as a dictionary or set key. Equality and hashing both take
 * in all five fields, and the text form prints only the fields that are set.
 */
using System;

namespace OrderTypes
{
    public class RouteKey
    {
        public readonly Nullable<int> RouteId;

        public readonly Nullable<int> InstrumentType;

        public readonly string InstrumentId;

        public readonly Nullable<long> ContractId;

        public readonly string TradableId;

        public RouteKey(Nullable<int> routeId, Nullable<int> groupId = null, string instrumentId = null, Nullable<long> contractId = null, string tradableId = null)
        {
            this.RouteId = routeId;
            // The groupId argument is stored as InstrumentType.
            this.InstrumentType = groupId;
            this.InstrumentId = instrumentId;
            this.ContractId = contractId;
            this.TradableId = tradableId;
        }

        public override bool Equals(object obj)
        {
            RouteKey routeKey = obj as RouteKey;
            // Keys match only when every field matches: two nulls count as equal, and strings are
            // compared by value.
            return routeKey != null && this.RouteId == routeKey.RouteId && this.InstrumentType == routeKey.InstrumentType && this.InstrumentId == routeKey.InstrumentId && this.ContractId == routeKey.ContractId && this.TradableId == routeKey.TradableId;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int num = -1942981602 * -1521134295;
                // Lifted addition turns the sum null when a field is null, so GetValueOrDefault
                // resets the running value to 0 and drops earlier fields; with RouteId null, num
                // is 0 after this line.
                num = (num + this.RouteId).GetValueOrDefault() * -1521134295;
                num = (num + this.InstrumentType).GetValueOrDefault() * -1521134295;
                num = (num + this.InstrumentId?.GetHashCode()).GetValueOrDefault() * -1521134295;
                num = (num + this.ContractId?.GetHashCode()).GetValueOrDefault() * -1521134295;
                return (num + this.TradableId?.GetHashCode()).GetValueOrDefault();
            }
        }

        public override string ToString()
        {
            string text = "RouteId: ";
            // A null RouteId prints as "DEFAULT"; for example, RouteKey(5, contractId: 7) gives
            // "RouteId: 5; ContractId: 7; ".
            string str = this.RouteId?.ToString() ?? "DEFAULT";
            string text2 = text + str + "; ";
            if (this.InstrumentType != null)
            {
                text2 += string.Format("InstrumentType: {0}; ", this.InstrumentType);
            }
            if (this.InstrumentId != null)
            {
                text2 = text2 + "InstrumentId: " + this.InstrumentId + "; ";
            }
            if (this.ContractId.HasValue)
            {
                text2 += string.Format("ContractId: {0}; ", this.ContractId.Value);
            }
            if (this.TradableId != null)
            {
                text2 = text2 + "TradableId: " + this.TradableId + "; ";
            }
            return text2;
        }
    }
}
