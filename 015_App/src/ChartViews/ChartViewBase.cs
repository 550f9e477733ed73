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
    /// Written in place of the first commit's performance bars and pie (017 AdvancedCharts:
    /// AdvancedColumnZeroCenterChart, TradePopulationChart), not joined yet (the README
    /// says why): a plain view that draws the series it is given (the axis series first,
    /// then the value series in their colours) as lines or bars over the view, with the captions of
    /// its two axes, and offers the time scale (trades, hours, days, months) on its context menu.
    /// </summary>
    public abstract class ChartViewBase : ChartHost
    {
        private string valuesCaption = string.Empty;
        private string graphValuesCaption = string.Empty;
        private float valuesDistance;
        private Action<YAxeScaleType> scaleTypeChanged;

        protected ChartViewBase()
        {
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
        }

        /// <summary>The series the view draws (the axis series first).</summary>
        protected abstract IList<Series> Series { get; }

        /// <summary>The values are drawn as bars (else as lines).</summary>
        protected virtual bool DrawBars
        {
            get { return false; }
        }

        /// <summary>How many value series the view draws: a line view its first (the balance, not the
        /// volume beside it), a bar view all.</summary>
        protected virtual int ValueSeriesCount
        {
            get { return DrawBars ? int.MaxValue : 1; }
        }

        public override bool HasCorrectData
        {
            get
            {
                IList<Series> series = Series;
                return series.Count > 0 && series[0].Values.Count > 0;
            }
        }

        /// <summary>The view's plot area (the view itself here).</summary>
        public ChartViewBase MainWindow
        {
            get { return this; }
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

        /// <summary>The space between two points along the x axis, in pixels of the view's present width
        /// (kept as its share of that width, so that the points keep their spread when the view is resized).</summary>
        public void SetValuesDistance(float distance)
        {
            valuesDistance = ClientSize.Width > 0 ? distance / ClientSize.Width : 0;
            Invalidate();
        }

        /// <summary>Adds a handler of the time scale chosen on the view's context menu.</summary>
        public void AddScaleTypeChangedHandler(Action<YAxeScaleType> handler)
        {
            if (scaleTypeChanged == null)
            {
                ContextMenuStrip menu = new ContextMenuStrip();
                foreach (YAxeScaleType type in Enum.GetValues(typeof(YAxeScaleType)))
                {
                    YAxeScaleType value = type;
                    menu.Items.Add(value.ToString(), null, (s, e) => scaleTypeChanged?.Invoke(value));
                }
                ContextMenuStrip = menu;
            }
            scaleTypeChanged += handler;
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
            // (times, trade messages) carry none.
            List<Series> lines = series.Where(s => s.Color != Color.Empty && s.Values.Count > 0).Take(ValueSeriesCount).ToList();
            if (lines.Count == 0)
                return;
            // Bars stand on the zero line; a line (a balance) is scaled to its own range.
            double min = lines.Min(s => s.Values.Min());
            double max = lines.Max(s => s.Values.Max());
            if (DrawBars)
            {
                min = Math.Min(0d, min);
                max = Math.Max(0d, max);
            }
            if (max - min <= double.Epsilon)
                max = min + 1d;
            int points = lines.Max(s => s.Values.Count);
            float distance = valuesDistance * area.Width;
            float step = distance > 0 && distance * points <= area.Width ? distance : area.Width / (float)Math.Max(1, points);
            Func<double, float> y = v => area.Bottom - (float)((v - min) / (max - min) * area.Height);
            if (min <= 0d && max >= 0d)
                using (Pen axis = new Pen(Color.FromArgb(96, ForeColor)))
                    gr.DrawLine(axis, area.Left, y(0d), area.Right, y(0d));
            foreach (Series line in lines)
            {
                using (Pen pen = new Pen(line.Color, 1.5f))
                using (Brush brush = new SolidBrush(line.Color))
                {
                    if (DrawBars)
                    {
                        for (int i = 0; i < line.Values.Count; i++)
                        {
                            float top = Math.Min(y(line.Values[i]), y(0d));
                            float height = Math.Abs(y(line.Values[i]) - y(0d));
                            gr.FillRectangle(brush, area.Left + i * step + step * 0.15f, top, Math.Max(1f, step * 0.7f), Math.Max(1f, height));
                        }
                    }
                    else if (line.Values.Count > 1)
                    {
                        PointF[] pts = new PointF[line.Values.Count];
                        for (int i = 0; i < pts.Length; i++)
                            pts[i] = new PointF(area.Left + i * step, y(line.Values[i]));
                        gr.DrawLines(pen, pts);
                    }
                }
            }
        }
    }
}
