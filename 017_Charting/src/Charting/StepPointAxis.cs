using System.Collections.Generic;
// A series that gives a formatter for its values.
using FormattableSeries = Charting.ILevelPresenter;

namespace Charting
{
    public class StepPointAxis : HorizontalScaleRenderer
    {
        public StepPointAxis(ChartScaleSettings settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Labels come from the series' own first-column values, thinned so that they fit about 38
        /// px apart.
        /// </summary>
        protected override List<double> GetStepPoints(double minV, double maxV, int maxWidth = 20)
        {
            var values = new List<double>();
            if (Series == null)
            {
                return values;
            }
            for (int i = 0; i < Series.Count; i++)
            {
                double value = Series.GetValue(i, 0);
                if (value >= minV && value <= maxV)
                {
                    values.Add(value);
                }
            }
            int right = Rectangle.X + Rectangle.Width;
            int left = Rectangle.X;
            // Asking for the step over a range of 1 gives the label fraction, and its inverse is
            // how many labels fit. If that count is 0, at least one label is kept.
            int labelCount = (int)(1d / CalcStep(1d, 0d, right, left, 38));
            // The step is worked out from the values that fell inside the range, and applied to
            // them.
            int step = values.Count / (labelCount > 0 ? labelCount : 1);
            if (step <= 1)
            {
                return values;
            }
            var result = new List<double>(Series.Count / step);
            for (int i = 0; i < values.Count; i += step)
            {
                result.Add(values[i]);
            }
            return result;
        }

        protected override string FormatValue(double value, AxisKind axis = AxisKind.Price)
        {
            var formattable = Series as FormattableSeries;
            if (formattable != null)
            {
                return formattable.Formatter.FormatValue(0, value);
            }
            return base.FormatValue(value, axis);
        }
    }
}
