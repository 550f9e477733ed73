using System;
using hr;

namespace Funding
{
    public class FundingRateKey
    {
        /// <summary>
        /// Nullable enables setting null when no value is specified
        /// </summary>
        public readonly int? GroupId;

        /// <summary>
        /// String enables setting null when no value is specified
        /// </summary>
        public readonly string InstrumentId;

        /// <summary>
        /// Leaving a value null widens the match: no instrument means group-wide, and neither value
        /// means the default.
        /// </summary>
        public FundingRateKey(int? groupId = null, string instrumentId = null)
        {
            GroupId = groupId;
            InstrumentId = instrumentId;
        }

        public override bool Equals(object obj)
        {
            // Two nulls are equal here, so default keys match each other.
            if (obj is FundingRateKey other && GroupId == other.GroupId)
            {
                return InstrumentId == other.InstrumentId;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // A null GroupId or InstrumentId makes the whole sum null and the hash 0, so such keys
            // share one bucket but still compare correctly.
            return ((((unchecked(-1204531156 * -1521134295) + GroupId) ?? 0) * -1521134295) + InstrumentId?.GetHashCode()) ?? 0;
        }
    }
}
