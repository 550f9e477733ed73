using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using OptimizerChartData;

namespace OptimizerCharts
{
    /// <summary>
    /// The optimizer panel's results chart: one column of the results against another, drawn as a
    /// line, a histogram (a bar from zero per point) or points, with the two axes' ranges written at
    /// their ends. With no points it shows NoDataText in the middle. Colours follow the theme.
    /// </summary>
    public class OptimizationChart : Control
    {
        private const int PlotMargin = 40;

        private ChartDataSet data;
        private OptimizationChartType chartType;
        private string noDataText;
        private Color lineColor;
        private Color axisColor;

        public OptimizationChart(ChartDataSet data)
        {
            this.data = data ?? new ChartDataSet();
            noDataText = string.Empty;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            ThemeChanged();
        }

        /// <summary>The text shown when there is nothing to draw.</summary>
        public string NoDataText
        {
            get { return noDataText; }
            set
            {
                noDataText = value ?? string.Empty;
                Invalidate();
            }
        }

        /// <summary>Takes new points and the way to draw them; may be called from any thread.</summary>
        public void SetData(ChartDataSet data, OptimizationChartType chartType)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<ChartDataSet, OptimizationChartType>(SetData), data, chartType);
                return;
            }
            this.data = data ?? new ChartDataSet();
            this.chartType = chartType;
            Invalidate();
        }

        public void ThemeChanged()
        {
            var colors = Core2.AppContext2.Instance?.ThemeColors?.Colors;
            if (colors != null)
            {
                BackColor = colors.Window_BackgroundColor;
                ForeColor = colors.ContentColor;
            }
            axisColor = ForeColor;
            lineColor = Color.FromArgb(0x2f, 0x8f, 0xe0);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            List<ChartPoint> points = data.Points;
            Rectangle plot = new Rectangle(PlotMargin, PlotMargin / 2, Width - PlotMargin * 3 / 2, Height - PlotMargin * 3 / 2);
            if (points.Count == 0 || plot.Width <= 0 || plot.Height <= 0)
            {
                TextRenderer.DrawText(g, noDataText, Font, ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                return;
            }

            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
            foreach (ChartPoint p in points)
            {
                minX = Math.Min(minX, p.X);
                maxX = Math.Max(maxX, p.X);
                minY = Math.Min(minY, p.Y);
                maxY = Math.Max(maxY, p.Y);
            }
            // A histogram's bars start at zero, so zero is always inside its range.
            if (chartType == OptimizationChartType.Histogram)
            {
                minY = Math.Min(minY, 0);
                maxY = Math.Max(maxY, 0);
            }
            if (maxX == minX)
            {
                minX -= 1;
                maxX += 1;
            }
            if (maxY == minY)
            {
                minY -= 1;
                maxY += 1;
            }

            Func<double, float> toX = x => plot.Left + (float)((x - minX) / (maxX - minX) * plot.Width);
            Func<double, float> toY = y => plot.Bottom - (float)((y - minY) / (maxY - minY) * plot.Height);

            using (Pen axis = new Pen(axisColor))
            {
                g.DrawLine(axis, plot.Left, plot.Top, plot.Left, plot.Bottom);
                g.DrawLine(axis, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            }
            DrawLabel(g, maxY, new Point(2, plot.Top));
            DrawLabel(g, minY, new Point(2, plot.Bottom - Font.Height));
            DrawLabel(g, minX, new Point(plot.Left, plot.Bottom + 2));
            string right = Format(maxX);
            DrawLabel(g, maxX, new Point(plot.Right - TextRenderer.MeasureText(right, Font).Width, plot.Bottom + 2));

            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen pen = new Pen(lineColor, 2f))
            using (Brush brush = new SolidBrush(lineColor))
            {
                switch (chartType)
                {
                    case OptimizationChartType.Line:
                        if (points.Count == 1)
                        {
                            g.FillEllipse(brush, toX(points[0].X) - 3, toY(points[0].Y) - 3, 6, 6);
                            break;
                        }
                        PointF[] line = new PointF[points.Count];
                        for (int i = 0; i < points.Count; i++)
                            line[i] = new PointF(toX(points[i].X), toY(points[i].Y));
                        g.DrawLines(pen, line);
                        break;
                    case OptimizationChartType.Histogram:
                        float barWidth = Math.Max(1f, plot.Width / (float)points.Count * 0.8f);
                        float zero = toY(0);
                        foreach (ChartPoint p in points)
                        {
                            float x = toX(p.X) - barWidth / 2;
                            float y = toY(p.Y);
                            g.FillRectangle(brush, x, Math.Min(y, zero), barWidth, Math.Max(1f, Math.Abs(zero - y)));
                        }
                        break;
                    default:
                        foreach (ChartPoint p in points)
                            g.FillEllipse(brush, toX(p.X) - 3, toY(p.Y) - 3, 6, 6);
                        break;
                }
            }
        }

        private void DrawLabel(Graphics g, double value, Point at)
        {
            TextRenderer.DrawText(g, Format(value), Font, at, ForeColor);
        }

        private static string Format(double value)
        {
            return value.ToString("0.##", CultureInfo.CurrentCulture);
        }
    }
}
