/*
 * Mutable price level holding an index, a price and low/high bounds. Equals and GetHashCode use
 * only Price, Low and High, so two levels with different indexes but the same three prices count
 * as equal.
 */
using System;

namespace HeatmapCaching
{
    public class PriceLevel
    {
        private int index;

        private double price;

        private double low;

        private double high;

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public double Price
        {
            get { return price; }
            set { price = value; }
        }

        public double Low
        {
            get { return low; }
            set { low = value; }
        }

        public double High
        {
            get { return high; }
            set { high = value; }
        }

        public override bool Equals(object obj)
        {
            PriceLevel level = obj as PriceLevel;
            // Doubles are compared exactly, so values that differ only by rounding are not equal.
            return level != null && (Price == level.Price && Low == level.Low) && High == level.High;
        }

        /// <summary>
        /// The hash combines the same three fields Equals compares, which keeps the two consistent.
        /// Because the fields are settable, changing one while the level is a key in a dictionary
        /// or set changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -1797911223;
            hashCode = (hashCode * -1521134295) + Price.GetHashCode();
            hashCode = (hashCode * -1521134295) + Low.GetHashCode();
            return (hashCode * -1521134295) + High.GetHashCode();
        }
    }
}
