/*
 * A step value paired with a price threshold, both defaulting to zero.
 */
namespace OrderTypes
{
    public class PricePoint
    {
        private short step = 0;
        public short Step { get { return step; } set { step = value; } }
        private double threshold = 0;
        public double Threshold { get { return threshold; } set { threshold = value; } }
    }
}
