using com.TalnoNor.Trading.util;

namespace Resources
{
    /// <summary>
    /// An SL/TP or limit offset as a settings value: held in ticks and shown in the unit of its
    /// offset mode (ticks, forex pips, points of the given point size). It is the chart's price
    /// offset (Charting.PriceOffset) under the names the scalper's settings use.
    /// </summary>
    public class NumericValue : Charting.PriceOffset
    {
        public NumericValue(double ticks, double pointSize, OffsetModeView mode) : base(ticks, pointSize, mode)
        {
        }
    }
}
