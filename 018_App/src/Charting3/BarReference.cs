/*
 * Holds a chart, one of its bars and a weight, which the constructor leaves at zero.
 */
namespace Charting3
{
    internal class BarReference
    {
        public ChartHost Chart;
        public BaseInterval Bar;
        public double Weight;

        public BarReference(ChartHost ci, BaseInterval bi)
        {
            Chart = ci;
            Bar = bi;
        }
    }
}
