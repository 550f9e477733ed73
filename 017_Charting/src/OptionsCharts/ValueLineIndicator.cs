/*
 * Draws a single vertical line at a chart X value using a LineStyle, and reports that value as
 * both minimum and maximum for scaling.
 */
using System;
using System.Drawing;
using Charting;
using com.TalnoNor.Trading.util;
using Localization;

namespace OptionsCharts
{
    public class ValueLineIndicator : ChartElement
    {
        private Double _LineValue;
        private LineStyle _LineStyle;
        private Pen _Pen;

        public Double LineValue
        {
            get { return _LineValue; }
            set { _LineValue = value; }
        }

        public LineStyle LineStyle
        {
            get { return _LineStyle; }
            set
            {
                // Each assignment disposes the previous pen and builds a new one from the style's
                // color and width, then hands it and the style to Utils.CreatePen.
                _LineStyle = value;
                if (_Pen != null) _Pen.Dispose();
                _Pen = new Pen(_LineStyle.Color, (Single)_LineStyle.Width);
                Utils.CreatePen(_Pen, _LineStyle.Style);
            }
        }

        public ValueLineIndicator()
        {
            LineStyle = new LineStyle(Color.Gray, 0, 1);
        }

        public override Boolean FindMinMax(out Double min, out Double max, ChartWindow2 window)
        {
            min = max = LineValue;
            return true;
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, Object advParams = null)
        {
            // A negative value means nothing is drawn; the line is also skipped when its screen X
            // falls outside the content area.
            if (!Visible || _LineValue < 0) return;

            Rectangle area = window.ContentRectangle;
            Int32 y = (Int32)window.Coordinates.ValueToX((decimal)_LineValue, null);
            if (area.X <= y && y <= area.Right)
            {
                gr.DrawLine(_Pen, y, area.Top, y, area.Bottom);
            }
        }
    }
}
