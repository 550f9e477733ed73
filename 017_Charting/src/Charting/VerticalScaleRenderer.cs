/*
 * Draws a price scale beside a chart window and zooms it vertically on a drag or wheel turn. The
 * scale shows evenly stepped levels, labels right-aligned inside it, and grid and tick lines.
 * RangeY works out the levels from the window's top and bottom edges, and both Draw and
 * GetMaxLabelWidth use it. Zoom goes to OwnerWindow; without one set, mouse input only reaches the
 * base.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    public partial class VerticalScaleRenderer : ChartScaleBase
    {
        public VerticalScaleRenderer(ChartScaleSettings settings)
            : base(settings)
        {
            _cursorMode = MouseMode.NONE;
            _oldMouseLocation = Point.Empty;
        }

        private double[] RangeY(ChartWindow window)
        {
            var clientRect = Rectangle;
            var windowClientRect = window.ClientRectangle;
            // The range ends come from the converter's PriceToPixel for the client area's top and
            // bottom.
            var minVal = window.Converter.PriceToPixel(windowClientRect.Y);
            var maxVal = window.Converter.PriceToPixel(windowClientRect.Bottom);

            // An infinite or NaN end gives no levels.
            if (minVal == double.NegativeInfinity ||
                maxVal == double.PositiveInfinity ||
                double.IsNaN(minVal) ||
                double.IsNaN(maxVal))
            {
                return new double[0];
            }

            int top = clientRect.Y + clientRect.Height, bottom = clientRect.Y;
            var step = CalcStep(minVal, maxVal, top, bottom, 50);
            var beginValue = NormalizeValue(step, maxVal);
            // A zero step gives no levels, which also keeps the count below from dividing by zero.
            if (step == 0)
            {
                return new double[0];
            }
            // Levels run from the normalized start until three steps past minVal. For example,
            // start 100, step 10 and minVal 150 give (150 + 30 - 100) / 10 = 8 levels, 100 to 170.
            // A negative count gives none.
            var numberOfElements = (int)((minVal + 3 * step - beginValue) / step);
            if (numberOfElements < 0)
            {
                return new double[0];
            }
            double[] result = new double[numberOfElements];
            for (int i = 0; i < result.Length; i++)
            {
                // Decimal keeps levels like 0.3 exact instead of collecting binary rounding from
                // repeated steps.
                result[i] = (double)((decimal)beginValue + (decimal)i * (decimal)step);
            }
            return result;
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }

            var clientRect = Rectangle;
            var windowClientRect = window.ClientRectangle;

            gr.FillRectangle(Style.BackgroundBrush, clientRect);
            // The axis line sits on the edge facing the window: the right edge when docked left,
            // otherwise the left edge.
            if (Docking == DockStyle.Left)
            {
                gr.DrawLine(Style.AxisPen, clientRect.X + clientRect.Width - 1, clientRect.Y, clientRect.X + clientRect.Width - 1, clientRect.Y + windowClientRect.Y + windowClientRect.Height);
            }
            else
            {
                gr.DrawLine(Style.AxisPen, clientRect.X, clientRect.Y, clientRect.X, clientRect.Y + windowClientRect.Y + windowClientRect.Height);
            }

            // The label height is taken as the font size truncated to whole units.
            var labelHeight = (int)Style.Font.Size;

            foreach (double lev in RangeY(window))
            {
                var ty = (float)window.Converter.PriceToValue(lev);
                // Lines are drawn only for levels strictly inside the scale. A label is centred on
                // its level and right-aligned 4 px from the scale's edge. It is skipped if its top
                // falls outside the scale.
                if (ty > clientRect.Y && ty < clientRect.Y + clientRect.Height)
                {
                    DrawLines(gr, clientRect, windowClientRect, ty);
                }

                if (ty > clientRect.Top && ty < clientRect.Bottom)
                {
                    string str = FormatValue(lev, AxisKind.Price);
                    int strl = (int)gr.MeasureString(str, Style.Font).Width;
                    var y = ty - labelHeight / 2 - 1;
                    if (y >= clientRect.Top && y <= clientRect.Bottom)
                    {
                        gr.DrawString(str, Style.Font, Style.TextBrush, clientRect.X + clientRect.Width - 4 - strl, y);
                    }
                }
            }
        }

        protected virtual void DrawLines(Graphics gr, Rectangle scaleRect, Rectangle windowClientRect, float ty)
        {
            // Docked left, the grid line runs from the scale's right edge to 25 px past the
            // window, and the tick sits 3 px inside the scale. Otherwise the grid line runs from
            // the window's left edge to the scale, and the tick reaches 3 px in.
            if (Docking == DockStyle.Left)
            {
                gr.DrawLine(Style.GridPen, scaleRect.X + scaleRect.Width, ty, windowClientRect.X + windowClientRect.Width + 25, ty);
                gr.DrawLine(Style.AxisPen, scaleRect.X + scaleRect.Width - 3, ty, scaleRect.X + scaleRect.Width, ty);
            }
            else
            {
                gr.DrawLine(Style.GridPen, windowClientRect.X, ty, scaleRect.X, ty);
                gr.DrawLine(Style.AxisPen, scaleRect.X, ty, scaleRect.X + 3, ty);
            }
        }

        public int GetMaxLabelWidth(Graphics gr, ChartWindow window)
        {
            float mw = 0;
            double[] rangey = RangeY(window);
            // Without levels the current width is kept; otherwise the widest label plus 5 px is
            // returned.
            if (rangey.Length == 0)
                return Size.Width;
            foreach (double lev in rangey)
            {
                var str = FormatValue(lev, AxisKind.Price);
                mw = Math.Max(mw, 5 + gr.MeasureString(str, Style.Font).Width);
            }
            return (int)mw;
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (Rectangle.Contains(e.Location) && e.Button == MouseButtons.Left)
            {
                _cursorMode = MouseMode.ZOOM;
                return true;
            }
            _cursorMode = MouseMode.NONE;
            return base.ProcessMouseDown(e);
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            _cursorMode = MouseMode.NONE;
            return base.ProcessMouseUp(e);
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (_window != null)
            {
                if (_cursorMode == MouseMode.ZOOM)
                {
                    if (Rectangle.Contains(e.Location))
                    {
                        // Dragging down zooms by the move as a fraction of the height, for example
                        // 30 px on 300 px gives 0.1.
                        _window.ZoomY((double)(e.Location.Y - _oldMouseLocation.Y) / (double)Rectangle.Height);
                        e.UpdateCrossHair = true;
                    }
                }
            }
            _oldMouseLocation = e.Location;
            return base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseWheel(MouseEventArgs e)
        {
            if (_window != null)
            {
                if (Rectangle.Contains(e.Location))
                {
                    // The wheel delta is halved, so one notch (120) on a 300 px scale gives
                    // ZoomY(-0.2).
                    _window.ZoomY(-(e.Delta / 2.0) / (double)Rectangle.Height);
                    return true;
                }
            }
            return base.ProcessMouseWheel(e);
        }

        #region Fields

        protected internal MouseMode _cursorMode;
        protected internal Point _oldMouseLocation;
        public ZoomableChartWindow OwnerWindow { get; set; }
        protected ZoomableChartWindow _window => OwnerWindow;
        /// <summary>The scale's colours and font.</summary>
        protected ChartScaleSettings Style => Settings;

        #endregion
    }
}
