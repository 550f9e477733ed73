/*
 * Extends the line series into a selectable curve with a round marker at every point and a larger
 * hover marker on the point nearest the mouse X. A selected series is drawn highlighted and offers
 * Move and Remove in its context menu. A click within 8 pixels of the line selects it, a click
 * elsewhere clears the selection, and clicks on the chart legend are ignored. Values can be shown
 * as percentages of the first row through the marker settings, and both drawing and FindMinMax
 * apply this. Hit testing uses the window recorded by the last Draw call, so Draw has to run
 * before clicks are handled.
 */
using Charting;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ac;
using System.Drawing.Drawing2D;
using AdvancedChart;
using com.TalnoNor.Trading.util;
using LineStyle = Localization.LineStyle;

namespace App.Charting
{
    public partial class MarkerLineSeries : LineSeries, ISelectableSeries
    {
        /// <summary>
        /// Last mouse location from ProcessMouseMove; it stays at (0,0) until the first move.
        /// </summary>
        private PointF mousePosition;

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }


        /// <summary>
        /// Style, Width and Color each build a new LineStyle from the other two current parts. That
        /// runs the ColorStyleWidth setter, which rebuilds every pen and brush.
        /// </summary>
        public int Style
        {
            get { return ColorStyleWidth.Style; }
            set { ColorStyleWidth = new LineStyle(Color, value, Width); }
        }


        public int Width
        {
            get { return ColorStyleWidth.Width; }
            set { ColorStyleWidth = new LineStyle(Color, Style, value); }
        }


        public Color Color
        {
            get { return ColorStyleWidth.Color; }
            set { ColorStyleWidth = new LineStyle(value, Style, Width); }
        }


        public int Id
        {
            get { return id; }
            set { id = value; }
        }


        public bool IsRemovable
        {
            get { return isRemovable; }
            set { isRemovable = value; }
        }


        public override LineStyle ColorStyleWidth
        {
            get { return lineStyle; }
            // All drawing objects are rebuilt from one style. For example, width 1 gives a 5×5
            // marker, a 12.5×12.5 hover marker at hoverScale 2.5, and an 8-wide selection pen
            // (4×width, but at least 8). The selection pen and brush use alpha 100 and the hover
            // brush uses alpha 127.
            set
            {
                lineStyle = value;
                if (linePen != null)
                    linePen.Dispose();

                linePen = new Pen(lineStyle.Color, lineStyle.Width);
                Utils.StylePen(linePen, lineStyle.Style);

                if (selectionPen != null)
                    selectionPen.Dispose();

                Color dd = Color.FromArgb(100, lineStyle.Color);

                selectionPen = new Pen(dd, Math.Max(4*lineStyle.Width, 8));
                Utils.StylePen(selectionPen, lineStyle.Style);

                if (markerBrush != null)
                    markerBrush.Dispose();

                markerBrush = new SolidBrush(lineStyle.Color);

                if (hoverBrush != null)
                    hoverBrush.Dispose();

                Color d = Color.FromArgb(127, lineStyle.Color);

                hoverBrush = new SolidBrush(d);

                if (selectionBrush != null)
                    selectionBrush.Dispose();

                selectionBrush = new SolidBrush(dd);

                markerSize = new SizeF(2*value.Width + 3, 2*value.Width + 3);
                hoverMarkerSize = new SizeF(markerSize.Width*hoverScale, markerSize.Height*hoverScale);
            }
        }


        public MarkerLineSeries(PriceSeries serie, MarkerSettings settings, ForwardCurveChart chart) : base(serie)
        {
            // selectionScale enlarges the selection halo around each marker; hoverScale sizes the
            // hover marker relative to the normal one.
            selectionScale = 1.5f;
            hoverScale = 2.5f;

            markerSettings = settings;
            curveChart = chart;

            markerSize = new SizeF(5, 5);
        }


        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            // Stored before the visibility check, so hit testing uses the last window even while
            // the series is hidden.
            lastWindow = window;

            if (!Visible)
                return;

            if (DataCollection == null)
                return;

            var points = GetPoints(window);
            if (points == null || points.Length == 0)
                return;

            gr.SetClip(window.ContentRectangle);
            var b = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.AntiAlias;

            try
            {
                // A single point gets no line, only its marker.
                if (points.Length > 1)
                {
                    if (smooth == true)
                    {
                        gr.DrawCurve(linePen, points, 0.15f);

                        if (IsSelected)
                            gr.DrawCurve(selectionPen, points, 0.15f);
                    }
                    else
                    {
                        gr.DrawLines(linePen, points);

                        if (IsSelected)
                            gr.DrawLines(selectionPen, points);
                    }
                }

                var pp = PointF.Empty;
                for (var i = 0; i < points.Length; i++)
                {
                    var p = points[i];

                    Draw(gr, p, markerSize, markerBrush);

                    // The hover marker goes on the first point when the mouse is left of it, and
                    // on the last point when the mouse is right of it. Otherwise it goes on the
                    // closer of the two points bracketing the mouse X, split at their midpoint.
                    // Example: with neighbours at X 100 and 140, a mouse at 115 is left of 120, so
                    // the point at 100 is highlighted.
                    if ((i == 0 && mousePosition.X <= p.X) || (i == points.Length - 1 && mousePosition.X >= p.X))
                        Draw(gr, p, hoverMarkerSize, hoverBrush);
                    else if (mousePosition.X <= p.X && mousePosition.X >= pp.X)
                    {
                        var f = (p.X + pp.X)/2;
                        var pp1 = PointF.Empty;

                        if (mousePosition.X < f)
                            pp1 = pp;
                        else
                            pp1 = p;

                        Draw(gr, pp1, hoverMarkerSize, hoverBrush);
                    }

                    pp = p;
                }
            }
            catch
            {
            }
            finally
            {
                gr.SmoothingMode = b;
                gr.ResetClip();
            }
        }


        protected override PointF GetPoint(int index, ChartWindow2 window)
        {
            var dt = SeriesData.GetValue(index, 0);
            var d = SeriesData.GetValue(index, 1);

            var fl = (double) window.Scale.ValueToX((decimal) dt, (FormatOptions) null);

            var d1 = ApplyDisplayMode(d);
            var g = (double) window.Scale.PriceToY(d1);

            return new PointF((float) fl, (float) g);
        }

        /// <summary>
        /// Hit testing works in screen pixels. A single point is hit inside an 8-pixel box around
        /// it, and a line is hit when any segment is within 8 pixels. The method always returns
        /// false, so other elements still receive the click.
        /// </summary>
        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            var points = GetPoints(lastWindow);
            bool b = false;

            if (points.Length == 1)
                b = Math.Abs(e.X - points[0].X) <= 8f && Math.Abs(e.Y - points[0].Y) <= 8f;

            for (var i = 0; i < points.Length - 1; i++)
            {
                b = GeometryHelper.DistanceToSegment(Point.Ceiling(points[i]), Point.Ceiling(points[i + 1]), e.X, e.Y) <= 8;
                if (b)
                    break;
            }

            // Clicks on the legend leave the selection unchanged.
            if (curveChart.Legend != null && curveChart.Legend.Contains(e.Location))
                return false;

            IsSelected = b;

            return false;
        }

        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            mousePosition = e.Location;
            e.Handled = true;

            return base.ProcessMouseMove(e);
        }


        private double ApplyDisplayMode(double value)
        {
            // In percent mode the converter's base is reset to the first row's value on every
            // call, so each value is shown relative to the first point.
            if (markerSettings.DisplayMode == PriceDisplayMode.Percent)
            {
                markerSettings.PercentConverter.BaseValue = SeriesData.GetValue(0, 1);
                value = markerSettings.PercentConverter.Convert(value);
            }

            return value;
        }


        public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
        {
            min = max = 0;
            var v = DataCollection;

            if (v == null || v.Count == 0)
                return false;

            // When a master series is set, it supplies the range for this one.
            if (Master != null)
                return Master.FindMinMax(out min, out max, window);

            min = double.MaxValue;
            max = double.MinValue;

            if (SeriesData == null || SeriesData.Count == 0 || SeriesData.Length == 0)
                return false;

            var i = SeriesData.Count;

            for (var n = 0; n < i; n++)
            {
                // Rows that fail to read or convert are skipped.
                try
                {
                    var d = ApplyDisplayMode(SeriesData.GetValue(n, ValueColumn));
                    min = Math.Min(min, d);
                    max = Math.Max(max, d);
                }
                catch
                {
                }
            }

            return true;
        }

        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart)
        {
            if (IsSelected == true)
            {
                var menuitems = new List<ContextMenuEntry>();

                menuitems.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.Move, this, true)));
                menuitems.Add(new ContextMenuEntry(MenuItemFactory.Create(MenuItemKind.Remove, this, true)));

                var m = new ContextMenuStrip();
                ContextMenuBuilder.Build(m, menuitems, chart as IContextMenuHost);

                return m;
            }

            return base.GetContextMenu(e, chart);
        }


        private void Draw(Graphics gr, PointF point, SizeF size, Brush brush)
        {
            // The ellipse is centred on the point; when the series is selected, a larger
            // translucent ellipse scaled by selectionScale is laid over it.
            var p = new PointF(point.X - size.Width/2, point.Y - size.Height/2);
            var r = new RectangleF(p, size);

            if (brush != null)
                gr.FillEllipse(brush, r);

            if (IsSelected == true)
            {
                r = new RectangleF(point.X - selectionScale*size.Width/2, point.Y - selectionScale*size.Height/2, selectionScale*size.Width,
                    selectionScale*size.Height);
                gr.FillEllipse(selectionBrush, r);
            }
        }
    }
}
