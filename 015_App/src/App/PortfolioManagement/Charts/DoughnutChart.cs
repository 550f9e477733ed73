using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ChartData;
using Core2;

namespace App.PortfolioManagement.Charts
{
    /// <summary>
    /// A doughnut (ring) chart of its model's slices: each slice's share of the ring is its value over the
    /// sum of the positive values, drawn clockwise from the top in the slice's colour (or the next colour of
    /// the theme's palette when it has none). The ring sits at the options' padding from the top-left corner
    /// with the options' diameter; the description is written to its right, the legend (names and shares)
    /// under the description, the labels (shares) on the ring and the tooltips (name and share) over it, each
    /// when switched on. Nothing is drawn for a model without a positive value but the description.
    /// </summary>
    public class DoughnutChart : Control
    {
        private const float RingWidthRatio = 0.35f;

        private readonly ChartModel model;

        private readonly DoughnutChartOptions chart = new DoughnutChartOptions();

        private readonly ToolTip toolTip = new ToolTip();

        private Color[] palette = new Color[0];

        private string lastTooltip;

        public DoughnutChart(ChartModel model)
        {
            this.model = model ?? new ChartModel();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            ThemeChanged();
        }

        /// <summary>The chart's drawing options.</summary>
        public DoughnutChartOptions Chart
        {
            get { return chart; }
        }

        public void ThemeChanged()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;
            ForeColor = colors.AdvancedTabStrip_ForeColor;
            palette = new[]
            {
                colors.MarketConsensusItem_FillPercentage_Color1, colors.MarketConsensusItem_FillPercentage_Color2,
                colors.MarketConsensusItem_FillPercentage_Color3, colors.MarketConsensusItem_FillPercentage_Color4,
                colors.MarketConsensusItem_FillPercentage_Color5, colors.MarketConsensusItem_FillPercentage_Color6,
                colors.MarketConsensusItem_FillPercentage_Color7, colors.MarketConsensusItem_FillPercentage_Color8,
                colors.MarketConsensusItem_FillPercentage_Color9, colors.MarketConsensusItem_FillPercentage_Color10
            };
            Font = App.Runtime.ThemeManager.Instance.ThemeState.DefaultFont;
            Invalidate();
        }

        private Rectangle RingBounds
        {
            get { return new Rectangle(chart.InnerPadding, chart.InnerPadding, chart.Diameter, chart.Diameter); }
        }

        /// <summary>The slices with a positive value, their colours and their start and sweep angles.</summary>
        private List<Tuple<global::Charting.Series, Color, float, float>> Slices()
        {
            var result = new List<Tuple<global::Charting.Series, Color, float, float>>();
            List<global::Charting.Series> points = model.GetSeries().Where(p => p != null && p.Values[0] > 0d).ToList();
            double total = points.Sum(p => p.Values[0]);
            if (total <= 0d)
            {
                return result;
            }
            float start = -90f;
            for (int i = 0; i < points.Count; i++)
            {
                global::Charting.Series point = points[i];
                float sweep = (float)(point.Values[0] / total * 360d);
                Color color = palette.Length > 0 ? palette[i % palette.Length] : point.Color;
                result.Add(Tuple.Create(point, color, start, sweep));
                start += sweep;
            }
            return result;
        }

        private static string Share(float sweep)
        {
            return (sweep / 360f * 100f).ToString("0.#") + "%";
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle ring = RingBounds;
            float textLeft = ring.Right + 16;
            Color descriptionColor = chart.DescriptionColor.IsEmpty ? ForeColor : chart.DescriptionColor;
            using (Brush descriptionBrush = new SolidBrush(descriptionColor))
            {
                g.DrawString(chart.Description, Font, descriptionBrush, new RectangleF(textLeft, ring.Top, Math.Max(1, Width - textLeft), ring.Height));
            }
            var slices = Slices();
            if (slices.Count == 0 || ring.Width <= 0)
            {
                return;
            }
            float thickness = ring.Width * RingWidthRatio;
            using (GraphicsPath hole = new GraphicsPath())
            {
                RectangleF inner = new RectangleF(ring.X + thickness, ring.Y + thickness, ring.Width - 2 * thickness, ring.Height - 2 * thickness);
                hole.AddEllipse(inner);
                Region clip = new Region(ring);
                clip.Exclude(hole);
                g.Clip = clip;
                foreach (var slice in slices)
                {
                    using (Brush brush = new SolidBrush(slice.Item2))
                    {
                        g.FillPie(brush, ring, slice.Item3, Math.Max(slice.Item4, 0.5f));
                    }
                }
                g.ResetClip();
                clip.Dispose();
            }
            using (Brush textBrush = new SolidBrush(ForeColor))
            {
                if (chart.LabelsVisible)
                {
                    float radius = ring.Width / 2f - thickness / 2f;
                    PointF center = new PointF(ring.X + ring.Width / 2f, ring.Y + ring.Height / 2f);
                    foreach (var slice in slices)
                    {
                        double angle = (slice.Item3 + slice.Item4 / 2f) * Math.PI / 180d;
                        string text = Share(slice.Item4);
                        SizeF size = g.MeasureString(text, Font);
                        g.DrawString(text, Font, textBrush, center.X + (float)(Math.Cos(angle) * radius) - size.Width / 2f, center.Y + (float)(Math.Sin(angle) * radius) - size.Height / 2f);
                    }
                }
                if (chart.LegendVisible)
                {
                    float y = ring.Top + Font.Height * 2;
                    foreach (var slice in slices)
                    {
                        using (Brush brush = new SolidBrush(slice.Item2))
                        {
                            g.FillRectangle(brush, textLeft, y + 3, 10, 10);
                        }
                        g.DrawString(slice.Item1.Name + " " + Share(slice.Item4), Font, textBrush, textLeft + 14, y);
                        y += Font.Height + 2;
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!chart.TooltipsVisible)
            {
                return;
            }
            string text = null;
            Rectangle ring = RingBounds;
            float radius = ring.Width / 2f;
            float dx = e.X - (ring.X + radius), dy = e.Y - (ring.Y + radius);
            double distance = Math.Sqrt(dx * dx + dy * dy);
            if (radius > 0 && distance <= radius && distance >= radius - ring.Width * RingWidthRatio)
            {
                double angle = Math.Atan2(dy, dx) * 180d / Math.PI;
                foreach (var slice in Slices())
                {
                    double from = slice.Item3, to = slice.Item3 + slice.Item4;
                    double a = angle;
                    while (a < from)
                    {
                        a += 360d;
                    }
                    if (a <= to)
                    {
                        text = slice.Item1.Name + " " + Share(slice.Item4);
                        break;
                    }
                }
            }
            if (text != lastTooltip)
            {
                lastTooltip = text;
                toolTip.SetToolTip(this, text ?? string.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
