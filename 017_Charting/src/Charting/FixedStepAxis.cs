// A series that gives a formatter for its values.
using FormattableSeries = Charting.ILevelPresenter;

namespace Charting {
    public partial class FixedStepAxis : HorizontalScaleRenderer {
        /// <summary>
        /// Casts Series to DataSeries; a series of another type throws InvalidCastException, while
        /// a null Series yields null.
        /// </summary>
        public Charting.DataSeries SeriesData {
            get {
                return (Charting.DataSeries)this.Series;
            }
        }
        #region templates
        //************************************************
        static FixedStepAxis() {
            // Candidate steps, largest first, from ten million down to 1e-7.
            FixedStepValues = new double[] { 10000000, 5000000, 1000000, 500000, 100000, 50000, 20000, 10000, 5000, 2000, 1000, 500, 200, 100, 50, 20, 10, 5, 1, 1e-7 };
        }
        public FixedStepAxis(ChartScaleSettings settings) : base(settings) {
        }
        protected override double[] FixedSteps {
            get {
                return FixedStepValues;
            }
        }
        protected override double CalcStep(double maxV, double minV, double maxC, double minC, int itemheight = 38) {
            // The itemheight argument is ignored; the base calculation always receives 50.
            double result = base.CalcStep(maxV, minV, maxC, minC, 50);

            // Steps below 1 are raised to 1, so the returned step is never below 1.
            if (result < 1.0)
                return 1.0;
            else return result;
        }
        protected override string FormatValue(double value, AxisKind axis = AxisKind.Value) {
            FormattableSeries scale = this.Series as FormattableSeries;
            if (scale != null) {
                // Series that present levels format the value through their own Formatter with
                // index 0; other series fall back to the base format.
                return scale.Formatter.FormatValue(0, value);
            }
            else {
                return base.FormatValue(value, axis);
            }
        }
        //***********************************************
        #endregion

        #region Fields

        public static double[] FixedStepValues { get; set; }

        #endregion
    }
}
