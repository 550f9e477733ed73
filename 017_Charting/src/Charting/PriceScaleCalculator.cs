/*
 * Computes axis steps and label text for a series price scale, on top of TimeRenderer's logic. A
 * static descending table of candidate steps feeds the base calculation, and CalcStep raises any
 * computed step below 1 to 1. FormatValue defers to the data's own formatter when DataProvider
 * provides one.
 */
namespace Charting
{
    public partial class PriceScaleCalculator : TimeRenderer
    {
        static PriceScaleCalculator()
        {
            _fixedSteps = new double[] { 10000000, 5000000, 1000000, 500000, 100000, 50000, 20000, 10000, 5000, 2000, 1000, 500, 200, 100, 50, 20, 10, 5, 1, 0.0000001 };
        }

        public PriceScaleCalculator(ScaleTheme settings) : base(settings)
        {
        }

        public SeriesCollection2 Series => (SeriesCollection2)DataProvider;

        protected override double[] FixedSteps => _fixedSteps;

        protected override double CalcStep(double maxV, double minV, double maxC, double minC, int itemheight = 38)
        {
            // Asks the base for a step using 50 px per item instead of the default 38.
            double step = base.CalcStep(maxV, minV, maxC, minC, 50);
            if (!(step < 1))
            {
                return step;
            }
            return 1;
        }

        protected override string FormatValue(double value, AxisFormat axis = AxisFormat.Price)
        {
            // Without an ISeriesFormatter, the base Price format is used whatever axis was passed
            // in.
            var formatter = DataProvider as ISeriesFormatter;
            if (formatter != null)
            {
                return formatter.Formatter.FormatValue(0, value);
            }
            return base.FormatValue(value, AxisFormat.Price);
        }
    }
}
