/*
 * Draws the same bars as BarLineRenderer, but only for bars in the window's visible range.
 */
using System;
using System.Drawing;

namespace Charting
{
    public class VisibleBarLineRenderer : BarLineRenderer
    {

        public VisibleBarLineRenderer(int line)
            : base(line)
        { }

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
            if (maxV == 0)
            {
                return;
            }
            var w = Math.Min(10, (int)(window.ScaleX > 3 ? window.ScaleX - 1 : window.ScaleX));
            var pen = new Pen(stat.GetColor(LineIndex), w);
            gr.SetClip(window.ClientRectangle);
            // Walks LastBar - VisibleBarCount through LastBar, for example 200 to 300 for 101
            // bars. Indexes outside the series are skipped, so a range running past either end of
            // the data draws nothing there.
            for (var i = (int)(window.LastBar - window.VisibleBarCount); i <= window.LastBar; i++)
            {
                if (i >= 0 && i < Series.Count)
                {
                    var y = Series.GetValue(i, LineIndex);
                    if (y != 0)
                    {
                        var ix = window.Converter.TimeToPixel(i);
                        float bottomPosition = window.ClientRectangle.Bottom - 1;
                        // HeightPercent is the same setting as _percent, 20% unless changed. The
                        // tallest bar reaches that share of the client height.
                        var topPosition = window.ClientRectangle.Bottom - y / maxV * (window.ClientRectangle.Height * HeightPercent) / 100;
                        gr.DrawLine(pen, (float)ix, bottomPosition, (float)ix, (float)topPosition);
                    }
                }
            }
            gr.ResetClip();
            pen.Dispose();
        }
    }
}
