using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ChartData;
using Charting;

namespace ChartViews
{
    /// <summary>
    /// Written in place of the first commit's performance pie (017 AdvancedCharts.TradePopulationChart),
    /// not joined yet (the README says why): a plain view that draws the series it is given (the axis
    /// series first, then the value series in their colours) as a line over the view, with the captions
    /// of its two axes.
    /// </summary>
    public abstract class ChartViewBase : ChartHost
    {
        private string valuesCaption = string.Empty;
        private string graphValuesCaption = string.Empty;

        protected ChartViewBase()
        {
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
        }

        /// <summary>The series the view draws (the axis series first).</summary>
        protected abstract IList<Series> Series { get; }

        public override bool HasCorrectData
        {
            get
            {
                IList<Series> series = Series;
                return series.Count > 0 && series[0].Values.Count > 0;
            }
        }


        /// <summary>The caption of the x axis (trades, hours, days, months).</summary>
        public void SetValuesCaption(string caption)
        {
            valuesCaption = caption ?? string.Empty;
            Invalidate();
        }

        /// <summary>The caption of the value axis.</summary>
        public void SetGraphValuesCaption(string caption)
        {
            graphValuesCaption = caption ?? string.Empty;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics gr = e.Graphics;
            Rectangle bounds = PlotBounds;
            Rectangle area = Rectangle.Inflate(bounds, -8, -8);
            area.Height -= Font.Height + 4;
            try
            {
                IList<Series> series = Series;
                if (area.Width > 0 && area.Height > 0 && series.Count > 1)
                    DrawSeries(gr, area, series);
                using (Brush text = new SolidBrush(ForeColor))
                {
                    gr.DrawString(graphValuesCaption, Font, text, bounds.Left + 8, 2);
                    SizeF size = gr.MeasureString(valuesCaption, Font);
                    gr.DrawString(valuesCaption, Font, text, bounds.Right - size.Width - 8, bounds.Bottom - Font.Height - 2);
                }
            }
            finally
            {
                Renderer.Painted();
            }
        }

        /// <summary>Where the series are drawn (the whole view, unless a view keeps a part for itself).</summary>
        protected virtual Rectangle PlotBounds
        {
            get { return ClientRectangle; }
        }

        private void DrawSeries(Graphics gr, Rectangle area, IList<Series> series)
        {
            // The value series are the ones with a colour; the axis series and the text series
            // (times, trade messages) carry none. The first is drawn (the balance, not the volume
            // beside it), scaled to its own range.
            Series line = series.FirstOrDefault(s => s.Color != Color.Empty && s.Values.Count > 1);
            if (line == null)
                return;
            double min = line.Values.Min();
            double max = line.Values.Max();
            if (max - min <= double.Epsilon)
                max = min + 1d;
            float step = area.Width / (float)line.Values.Count;
            Func<double, float> y = v => area.Bottom - (float)((v - min) / (max - min) * area.Height);
            if (min <= 0d && max >= 0d)
                using (Pen axis = new Pen(Color.FromArgb(96, ForeColor)))
                    gr.DrawLine(axis, area.Left, y(0d), area.Right, y(0d));
            using (Pen pen = new Pen(line.Color, 1.5f))
            {
                PointF[] pts = new PointF[line.Values.Count];
                for (int i = 0; i < pts.Length; i++)
                    pts[i] = new PointF(area.Left + i * step, y(line.Values[i]));
                gr.DrawLines(pen, pts);
            }
        }
    }
}
