/*
 * Defines a composite key of group id and instrument id with value equality, a markup made of a
 * kind and a numeric value, and an entry that pairs the two.
 */
using System.Collections.Concurrent;
using OrderEditing;

namespace Markups
{
    public class InstrumentMarkupEntry
    {
        public GroupInstrumentKey Key;

        public InstrumentMarkup Markup;
    }

    public class GroupInstrumentKey
    {
        public readonly int? GroupId;

        public readonly string InstrumentId;

        /// <summary>
        /// Both parts default to null, so new GroupInstrumentKey() is a key with no group and no
        /// instrument.
        /// </summary>
        public GroupInstrumentKey(int? groupId = null, string instrumentId = null)
        {
            GroupId = groupId;
            InstrumentId = instrumentId;
        }

        /// <summary>
        /// Keys are equal only when both parts match; two null group ids count as equal, and
        /// instrument ids are compared as strings by value.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is GroupInstrumentKey other && GroupId == other.GroupId)
            {
                return InstrumentId == other.InstrumentId;
            }
            return false;
        }

        /// <summary>
        /// unchecked lets the multiplications wrap on overflow. A null GroupId makes the sum null,
        /// so the running hash becomes 0, and a null InstrumentId makes the whole result 0. Equal
        /// keys still hash alike, which dictionary lookups need.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = -1204531156 * -1521134295;
                hashCode = (hashCode + GroupId).GetValueOrDefault() * -1521134295;
                return (hashCode + InstrumentId?.GetHashCode()).GetValueOrDefault();
            }
        }
    }

    public class InstrumentMarkup
    {
        private MarkupKind kind;

        private double value;

        public MarkupKind Kind
        {
            get
            {
                return kind;
            }
            set
            {
                kind = value;
            }
        }

        public double Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        public InstrumentMarkup(MarkupKind markupType, double markupValue)
        {
            Kind = markupType;
            Value = markupValue;
        }
    }
}
