/*
 * Axis that formats each value with plain double.ToString in the current culture.
 */
using Charting;

namespace AdvancedChart
{
    internal class NumericAxis : AxisBase
    {
        public NumericAxis(ScaleTheme settings)
            : base(settings)
        {
        }

        protected override string FormatValue(double value, AxisFormat axis)
        {
            return value.ToString();
        }
    }
}
