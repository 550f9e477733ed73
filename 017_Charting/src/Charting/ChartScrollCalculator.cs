/*
 * Scroll bar maths for a chart whose main window is a ZoomableChartWindow, in that window's float
 * x units. cMinFloatX..cMaxFloatX is mapped onto the whole track, and gcMinFloatX..gcMaxFloatX is
 * the part shown, which becomes the thumb. When the main window is another kind, each override
 * falls back to the base. Wheel input over the scroll bar is not handled.
 */
using System.Windows.Forms;

namespace Charting
{
    public partial class ChartScrollCalculator : ChartScrollBar
    {
        private readonly ZoomableChartWindow _atColorTradeChart;

        public ChartScrollCalculator(global::ChartControl chart)
            : base(chart)
        {
            _atColorTradeChart = chart.MainWindow as ZoomableChartWindow;
        }

        /// <summary>
        /// Посчитать координаты КонецВидимогоGraph и НачалоВидимогоGraph для скролла
        /// </summary>
        protected override bool CalcScrollPosition(ChartWindow window, out int rightX, out int leftX)
        {
            // _minX is refreshed on every position calculation. calci1 uses it, so it depends on
            // this method having run.
            _minX = window.ClientRectangle.X;
            if (_atColorTradeChart == null)
            {
                return base.CalcScrollPosition(window, out rightX, out leftX);
            }
            // An all-zero visible range means there is nothing to show, so no thumb is drawn.
            if (_atColorTradeChart.gcMinFloatX == 0 && _atColorTradeChart.gcMaxFloatX == 0)
            {
                leftX = rightX = 0;
                return false;
            }
            // Both edges are mapped linearly from the full range onto the track. For example,
            // track X 10 and width 200, full range 0..100 and visible 25..75 give leftX 60 and
            // rightX 110.
            leftX = (int)(trackRect.X + trackRect.Width * (_atColorTradeChart.gcMinFloatX - _atColorTradeChart.cMinFloatX) / (_atColorTradeChart.cMaxFloatX - _atColorTradeChart.cMinFloatX));
            rightX = (int)(trackRect.X + trackRect.Width * (_atColorTradeChart.gcMaxFloatX - _atColorTradeChart.cMinFloatX) / (_atColorTradeChart.cMaxFloatX - _atColorTradeChart.cMinFloatX));
            return true;
        }

        protected override double calci1(int x)
        {
            if (_atColorTradeChart == null)
            {
                return base.calci1(x);
            }
            // Inverse of the mapping above, measured from _minX. For example, 100 px past _minX on
            // a 200 px track over 0..100 gives 50.
            return ((double)(x - _minX) * (_atColorTradeChart.cMaxFloatX - _atColorTradeChart.cMinFloatX) / trackRect.Width) + _atColorTradeChart.cMinFloatX;
        }

        protected override double calcShiftByArrow(bool leftArrowClick)
        {
            if (_atColorTradeChart == null)
            {
                return base.calcShiftByArrow(leftArrowClick);
            }
            // An arrow moves the visible right edge by a thirtieth of the visible width, left or
            // right. The result is the new right edge.
            var shift = (_atColorTradeChart.gcMaxFloatX - _atColorTradeChart.gcMinFloatX) / 30.0;
            return _atColorTradeChart.gcMaxFloatX + (leftArrowClick ? -shift : shift);
        }

        protected override double calcShiftByWheel(int delta)
        {
            if (_atColorTradeChart == null)
            {
                return base.calcShiftByWheel(delta);
            }
            // One wheel notch (delta 120) shifts the right edge by a whole visible width, and
            // positive deltas move right.
            var shift = ((_atColorTradeChart.gcMaxFloatX - _atColorTradeChart.gcMinFloatX) * delta) / 120.0;
            return _atColorTradeChart.gcMaxFloatX + shift;
        }

        /// <summary>
        /// Always reports the wheel event as not handled.
        /// </summary>
        public override bool ProcessMouseWheel(MouseEventArgs e)
        {
            return false;
        }

        #region Fields

        protected internal int _minX;

        #endregion
    }
}
