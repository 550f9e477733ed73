/*
 * Draws the time axis under a chart window and zooms it horizontally on a drag or wheel turn.
 * FindMinMax gives the time range under the client area, and GetStepPoints gives stepped values
 * across it. Draw puts a label, a tick and optionally a grid line at each value's pixel. Draw also
 * stores the area it covers in _updatedClientRectangle, which ProcessMouseDown uses to start a
 * zoom drag. ProcessMouseMove turns the drag's movement into ZoomX calls until the button is
 * released.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;

namespace Charting
{
    public partial class HorizontalScaleRenderer : ChartScaleBase
    {
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            min = Convert.ToDouble(window.Converter.PixelToTime(window.ClientRectangle.Left));
            // The range ends 10 px short of the client right edge.
            max = Convert.ToDouble(window.Converter.PixelToTime(window.ClientRectangle.Right - 10));
            return true;
        }

        protected virtual List<double> GetStepPoints(double minV, double maxV, int width = 20)
        {
            int R = Rectangle.X + Rectangle.Width;
            int L = Rectangle.X;
            // The width argument is replaced by the wider of the labels for the range's ends. The
            // step is asked for 3.5 label widths in integer maths, for example 45 gives 157.
            width = Math.Max(TextRenderer.MeasureText(FormatValue(minV, AxisKind.Price), Settings.Font).Width, TextRenderer.MeasureText(FormatValue(maxV, AxisKind.Price), Settings.Font).Width);
            double step = CalcStep(maxV, minV, R, L, (width * 7 / 2));
            double startLine = NormalizeValue(step, minV);
            List<double> values = new List<double>();
            // Counting in decimal keeps repeated steps free of binary rounding drift. The list
            // runs three steps past maxV, and Draw drops the values off screen.
            for (decimal val = (decimal)startLine; val <= (decimal)(maxV + 3 * step); val += (decimal)(step))
            {
                values.Add((double)val);
            }
            return values;
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }

            var clientRect = Rectangle;
            var windowClientRect = window.ClientRectangle;

            // Background and top axis line are drawn before any data check; the line also spans
            // the left scale.
            gr.FillRectangle(Settings.BackgroundBrush, clientRect);
            gr.DrawLine(Settings.AxisPen, windowClientRect.X - window.LeftScaleWidth, clientRect.Y, windowClientRect.Right, clientRect.Y);

            // Only an empty series stops here; a null series goes on to drawing.
            if (Series != null && Series.Count == 0)
            {
                return;
            }

            double minX, maxX;
            if (!FindMinMax(out minX, out maxX, window))
            {
                return;
            }

            // The clip covers the left scale, the window and this scale, so grid lines can reach
            // up through the window.
            _updatedClientRectangle = new Rectangle(windowClientRect.X - window.LeftScaleWidth, windowClientRect.Y, Rectangle.Width, windowClientRect.Height + clientRect.Height);
            gr.SetClip(_updatedClientRectangle);

            try
            {
                int mLabelsCount = 0;
                double mLastXPos = 0;
                foreach (double mXValue in GetStepPoints(minX, maxX, 20))
                {
                    mLabelsCount++;
                    double mXPos = GetPointX(window, minX, maxX, mXValue);
                    if (mXPos > clientRect.Left && mXPos < clientRect.Right)
                    {
                        bool fl = false;

                        string str = FormatValue(mXValue, AxisKind.Time);

                        float strWth = gr.MeasureString(str, Settings.Font).Width;

                        // Labels are centred on their tick. A label is drawn only if it starts
                        // past the previous label's tick plus that label's full width. For
                        // example, a tick at 100 with width 40 sets the limit to 140, so a label
                        // centred at 150 (start 130) is skipped.
                        double fx = mXPos - strWth / 2;
                        if (mLastXPos < fx)
                        {
                            // The right-hand test reduces to fx not past the window's right edge.
                            // _drawAllLabels bypasses both edge tests.
                            if ((fx >= windowClientRect.Left - window.LeftScaleWidth && fx + strWth <= windowClientRect.Right + strWth) || _drawAllLabels)
                            {
                                gr.DrawString(str, Settings.Font, Settings.TextBrush, (float)fx, clientRect.Y + 4);
                                mLastXPos = mXPos + strWth;
                                fl = true;
                            }
                        }

                        // With _firstVertical, grid and tick are drawn only where a label was
                        // drawn; otherwise at every step.
                        if ((_firstVertical && fl) || !_firstVertical)
                        {
                            if (Settings.ShowGrid)
                            {
                                gr.DrawLine(Settings.GridPen, (float)mXPos, windowClientRect.Y, (float)mXPos, windowClientRect.Y + windowClientRect.Height);
                            }
                            gr.DrawLine(Settings.AxisPen, (float)mXPos, clientRect.Y, (float)mXPos, clientRect.Y + 3);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while laying out labels is written to the error stream, and the clip
                // is still reset below.
                Console.Error.WriteLine(ex);
            }
            gr.ResetClip();
        }

        protected virtual double GetPointX(ChartWindow window, double minV, double maxV, double x)
        {
            // minV and maxV are unused here; the pixel comes from the converter alone.
            return window.Converter.TimeToPixel((decimal)x, null);
        }

        public HorizontalScaleRenderer(ChartScaleSettings settings)
            : base(settings)
        {
            _cursorMode = MouseMode.NONE;
            _oldMouseLocation = Point.Empty;
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            var clRect = _updatedClientRectangle;
            // Zoom dragging starts only in the stored area minus its bottom 10 px. Before the
            // first Draw, that area is empty.
            var clientRect = new Rectangle(clRect.X, Rectangle.Y, clRect.Width, Rectangle.Height - 10);
            if (clientRect.Contains(e.Location) && e.Button == MouseButtons.Left)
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
            if (TargetWindow != null)
            {
                if (_cursorMode == MouseMode.ZOOM)
                {
                    if (Rectangle.Contains(e.Location))
                    {
                        // The change since the last move, as a fraction of the width, drives the
                        // zoom. For example, dragging 50 px right on a 500 px axis gives
                        // ZoomX(-0.1).
                        TargetWindow.ZoomX((double)-(e.Location.X - _oldMouseLocation.X) / Rectangle.Width);
                        e.UpdateCrossHair = true;
                    }
                }
            }
            // Updated on every move, so each move zooms only by its own step.
            _oldMouseLocation = e.Location;
            return base.ProcessMouseMove(e);
        }

        public override bool ProcessMouseWheel(MouseEventArgs e)
        {
            if (TargetWindow != null)
            {
                if (Rectangle.Contains(e.Location))
                {
                    // For example, one notch (delta 120) on a 600 px axis gives ZoomX(-0.2).
                    TargetWindow.ZoomX(-(double)e.Delta / Rectangle.Width);
                    return true;
                }
            }
            return base.ProcessMouseWheel(e);
        }

        #region Fields

        /// <summary>
        /// ZOOM only between a left press in the axis and the next release.
        /// </summary>
        protected internal MouseMode _cursorMode;
        protected internal bool _drawAllLabels;
        protected internal bool _firstVertical;
        protected internal Point _oldMouseLocation;
        protected internal Rectangle _updatedClientRectangle;

        #endregion

        #region Fields the code above uses

        public bool CompactMode { get; set; }

        #endregion
    }
}
