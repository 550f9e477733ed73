/*
 * Draws a series line as vertical bars rising from the bottom of the window. The bar at the
 * maximum from FindMinMax reaches HeightPercent of the window height, 20% by default. It keeps
 * itself out of autoscaling.
 */
using System;
using System.Drawing;

namespace Charting
{
    public partial class BarLineRenderer : LineSeriesRenderer
    {
        public BarLineRenderer()
        {
            _percent = 20;
        }

        public BarLineRenderer(int line)
            : base(line)
        {
            _percent = 20;
        }

        public int HeightPercent
        {
            get { return _percent; }
            set { _percent = value; }
        }

        public override bool UseInAutoscale
        {
            get { return false; }
            // Setting is ignored, so the value stays false.
            set { }
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }
            Charting.DataSeries stat = LineSeriesData;
            if (stat == null || window.ScaleX == 0 || window.ScaleY == 0)
            {
                return;
            }
            double maxV, minV;
            if (!FindMinMax(out minV, out maxV, window))
            {
                return;
            }
            // maxV is the divisor for bar heights, so a zero maximum draws nothing.
            if (maxV == 0)
            {
                return;
            }
            // Bars are one pixel narrower than a slot when ScaleX is over 3, leaving a gap, and
            // never wider than 10. For example, ScaleX 8 gives 7 and ScaleX 2.5 gives 2.
            var w = Math.Min(10, (int)(window.ScaleX > 3 ? window.ScaleX - 1 : window.ScaleX));
            var pen = new Pen(stat.GetColor(LineIndex), w);
            gr.SetClip(window.ClientRectangle);
            // Every bar of the series is drawn, with the clip hiding those outside the client
            // area. Zero values are skipped.
            for (var i = 0; i < Series.Count; i++)
            {
                var y = Series.GetValue(i, LineIndex);
                if (y != 0)
                {
                    var ix = (float)window.Converter.TimeToPixel(i);
                    float bottomPosition = window.ClientRectangle.Bottom - 1;
                    // Height is the value's share of maxV times _percent of the client height. For
                    // example, a value of half maxV, with height 300 and 20%, rises 30 px.
                    var topPosition = window.ClientRectangle.Bottom - y / maxV * (window.ClientRectangle.Height * _percent) / 100;
                    gr.DrawLine(pen, ix, bottomPosition, ix, (float)topPosition);
                }
            }
            gr.ResetClip();
            pen.Dispose();
        }

        #region Fields

        protected internal int _percent;

        #endregion
    }
}
