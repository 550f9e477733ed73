/*
 * Holds one amount together with an optional id, a code and an integer unit kind, and gives it a
 * text form and value equality. Equality and hashing use only Code and OptionalId, so entries that
 * differ only in Amount or UnitKind count as duplicates in sets and as the same dictionary key.
 */
using System;
using System.Collections.Generic;

namespace Trading.Orders
{
    public class AmountEntry
    {
        private int? _optionalId;
        private string _code;
        private double _amount;
        private int _unitKind;

        public int? OptionalId
        {
            get => _optionalId;
            set => _optionalId = value;
        }

        public string Code
        {
            get => _code;
            set => _code = value;
        }

        public double Amount
        {
            get => _amount;
            set => _amount = value;
        }

        public int UnitKind
        {
            get => _unitKind;
            set => _unitKind = value;
        }

        public string DisplayText
        {
            // Writes the amount, then the description of UnitKind cast to
            // PlanCaching.ProviderType. string.Format uses the current culture, so 2.5 may appear
            // as "2,5".
            get => string.Format("{0} {1}", Amount, global::Core.Enums.EnumDescriptionExtensions.GetDescription((PlanCaching.ProviderType)UnitKind));
        }

        public override bool Equals(object obj)
        {
            var other = obj as AmountEntry;
            // Both parts use their default comparers, so two null Codes match, and a null
            // OptionalId matches only another null, never a number.
            return other != null && Code == other.Code && EqualityComparer<int?>.Default.Equals(OptionalId, other.OptionalId);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 385540192;
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Code);
                hashCode = hashCode * -1521134295 + EqualityComparer<int?>.Default.GetHashCode(OptionalId);
                return hashCode;
            }
        }
    }
}
