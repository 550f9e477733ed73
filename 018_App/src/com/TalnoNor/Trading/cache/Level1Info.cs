/*
 * Defines the key and value used for cross-rate data. CrossRateKey is an ordered pair of names
 * compared case-insensitively, and Reverse gives the opposite direction. CrossRateDataValue
 * carries prices that stay NaN until set, plus optional instrument details and a link to a second
 * cross value.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable()]
    public class CrossRateKey
    {
        public string Exp1
        {
            get;
            set;
        }
        public string Exp2
        {
            get;
            set;
        }

        public CrossRateKey(string exp1, string exp2)
        {
            Exp1 = exp1;
            Exp2 = exp2;
        }

        public override bool Equals(object obj)
        {
            var other = obj as CrossRateKey;
            return other != null && Equals(other);
        }

        public bool Equals(CrossRateKey other)
        {
            // Order matters and case does not: "EUR"/"usd" equals "eur"/"USD" but not "usd"/"EUR".
            // Two null parts also match.
            return other != null && String.Equals(Exp1, other.Exp1, StringComparison.OrdinalIgnoreCase) && String.Equals(Exp2, other.Exp2, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                // Hashes with the same OrdinalIgnoreCase rule as Equals, so keys that differ only
                // in case get the same hash. A null part adds 0.
                hash = (hash * 23) + (Exp1 != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Exp1) : 0);
                hash = (hash * 23) + (Exp2 != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Exp2) : 0);
                return hash;
            }
        }

        public CrossRateKey Reverse()
        {
            return new CrossRateKey(Exp2,Exp1);
        }

        public override string ToString()
        {
            return Exp1 + "/" + Exp2;
        }
    }

    [Serializable()]
    public class CrossRateDataValue
    {
        /// <summary>
        /// NaN marks a price that has not been set. Every comparison with NaN is false, so
        /// double.IsNaN is the way to test for it.
        /// </summary>
        double _price = double.NaN;
        double _bid = double.NaN;
        double _ask = double.NaN;

        public System.Nullable<bool> IsReverse
        {
            get;set;
        }

        public string InstrumentId
        {
            get;
            set;
        }

        public System.Nullable<int> InstrumentTypeId
        {
            get;
            set;
        }

        public System.Nullable<double> PointSize
        {
            get;
            set;
        }

        public CrossRateDataValue SecondCrossDataValue
        {
            get;
            set;
        }
        
        public double Price 
        { 
            get { return _price; } 
            set { _price = value; } 
        }

        public double Bid
        {
            get { return  _bid; }
            set { _bid = value; }
        }

        public double Ask
        {
            get { return _ask; }
            set { _ask = value; }
        }

        public global::Trading.Orders.SpreadKind DefaultPriceType { get; set; } = global::Trading.Orders.SpreadKind.SpreadKindValue2;
    }
}
