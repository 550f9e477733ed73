/*
 * Draws a marker at every point of a price series inside a chart window and can label the point
 * nearest the mouse with its value. Draw maps each point through the window scale and fills a
 * square or circle there. When titles are visible, the point whose x lies nearest the mouse is
 * redrawn larger, and its value is printed in the strip to the right of the price axis.
 * ProcessMouseMove records the mouse location and asks for a redraw, so the highlighted point
 * follows the cursor. Draw and Dispose both run under lockObj, so the brushes are not disposed in
 * the middle of a paint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using com.TalnoNor.Trading.util;

using Charting;

namespace ChartMarkers {
    public class SeriesMarkerOverlay: DockableElement {
        /// <summary>
        /// Init overlay with default params
        /// </summary>
        public SeriesMarkerOverlay() {
            MarkerColor = Color.Red;
            cursorValues = new PriceSeries();
            pointSize = new SizeF(5, 5);
            pointType = MarkerShape.SQUARE;

            foreColorBrush = new SolidBrush(Color.Black);
            titleFont = "F2";
            lockObj = new object();
        }

        public Localization.LineStyle MarkerStyle {
            set {
                // A null style is ignored and the current colour and sizes stay as they are.
                if (value == null) {
                    return;
                }
                MarkerColor = value.LineColor;
                // Marker side is 2 * PointWidth + 3, and the highlighted marker is 1.5 times that;
                // for example, PointWidth 1 gives 5 by 5 and 7.5 by 7.5.
                pointSize = new SizeF(2 * value.PointWidth + 3, 2 * value.PointWidth + 3);
                enlargedPointSize = new SizeF(pointSize.Width * 1.5f, pointSize.Height * 1.5f);
            }
        }

        public Color MarkerColor
        {
            set
            {
                // The fill brush and the title pen are rebuilt together, so marker fill and label
                // border always share one colour.
                if (lineBrush != null) lineBrush.Dispose();
                lineBrush = new SolidBrush(value);
                // The old pen is disposed before it is replaced.
                if (titlePen != null) titlePen.Dispose();
                titlePen = new Pen(value);
            }
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null) {
            lock (lockObj) {
                if (!Visible || cursorValues == null)
                    return;

                Rectangle plotRect = window.ContentRectangle;
                // Drawing is clipped to the plot area and anti-aliased; both settings are restored
                // after the loop so later chart elements are unaffected.
                gr.SetClip(plotRect);
                SmoothingMode prevSmoothingMode = gr.SmoothingMode;
                gr.SmoothingMode = SmoothingMode.AntiAlias;

                PointF prevCoord = PointF.Empty;
                for (int i = 0; i < cursorValues.Count; i++) {
                    // Column 0 of each series row feeds the horizontal scale (cast to decimal) and
                    // column 1 feeds the vertical scale.
                    PointF curCoord = new PointF((float)window.Scale.GetX((decimal)cursorValues.GetValue(i, 0), null), (float)window.Scale.GetY(cursorValues.GetValue(i, 1)));
                    Draw(gr, curCoord, pointSize);

                    if (isTitleVisible) {
                        // Past either end of the series the label sticks to the end point: a mouse
                        // left of the first point labels the first, and a mouse right of the last
                        // point labels the last.
                        if ((i == 0 && mouseCoord.X <= curCoord.X) || (i == cursorValues.Count - 1 && mouseCoord.X >= curCoord.X)) {
                            Draw(gr, curCoord, cursorValues.GetValue(i, 1), windowsContainer);
                        } else if (mouseCoord.X <= curCoord.X && mouseCoord.X >= prevCoord.X) {
                            // Between two neighbours the nearer one by x is labelled; for example,
                            // with points at 100 and 120 the middle is 110, so a mouse at 108
                            // labels the previous point and one at 115 labels the current one.
                            float middle = (curCoord.X + prevCoord.X) / 2;
                            PointF coord = PointF.Empty;
                            double value;
                            if (mouseCoord.X < middle) {
                                coord = prevCoord;
                                value = cursorValues.GetValue(i - 1, 1);
                            } else {
                                coord = curCoord;
                                value = cursorValues.GetValue(i, 1);
                            }
                            Draw(gr, coord, value, windowsContainer);
                        }
                        // prevCoord advances only while titles are visible, because only the label
                        // search reads it.
                        prevCoord = curCoord;
                    }
                }

                gr.ResetClip();
                gr.SmoothingMode = prevSmoothingMode;
            }
        }

        private void Draw(Graphics gr, PointF point, SizeF size) {
            // The rectangle is centred on the point; with no brush, or a shape other than square
            // or circle, nothing is drawn.
            PointF position = new PointF(point.X - size.Width / 2, point.Y - size.Height / 2);
            RectangleF rect = new RectangleF(position, size);
            if (lineBrush != null) {
                switch (pointType) {
                    case MarkerShape.SQUARE:
                        gr.FillRectangle(lineBrush, rect);
                        break;
                    case MarkerShape.CIRCLE:
                        gr.FillEllipse(lineBrush, rect);
                        break;
                }
            }
        }

        private void Draw(Graphics gr, PointF point, double valueY, WindowsContainer windowsContainer) {
            // The highlighted marker is drawn over the normal one at the enlarged size, and its
            // value label goes at the same height.
            Draw(gr, point, enlargedPointSize);
            DrawTitle(gr, point, valueY, windowsContainer);
        }

        private void DrawTitle(Graphics gr, PointF point, double valueY, WindowsContainer windowsContainer) {
            RectangleF oldClipBounds = gr.ClipBounds;
            Rectangle priceAxisRect = windowsContainer._PriceAxisWindow.ContentRectangle;
            // Label drawing is limited to the strip between the price axis's right edge and the
            // drawing area's right edge.
            gr.SetClip(
                new Rectangle(priceAxisRect.Right, priceAxisRect.Y, windowsContainer._DrawingArea.Right - priceAxisRect.Right, priceAxisRect.Height)
            );
            // The "F2" format prints two decimals, so 12.345 becomes 12.35 in the current
            // culture's notation.
            string sValue = valueY.ToString(titleFont);
            int height = titleSize.Height + 2;
            // The label box is titleSize.Height + 2 pixels tall, centred vertically on the point,
            // and spans the whole strip.
            Rectangle textRect = new Rectangle(priceAxisRect.Right, (int)point.Y - height / 2, windowsContainer._DrawingArea.Right - priceAxisRect.Right, height);
            // A label whose top would fall above or below the drawing area is skipped, but the
            // previous clip is still restored first.
            if (textRect.Y < windowsContainer._DrawingArea.Y || textRect.Y > windowsContainer._DrawingArea.Bottom) {
                gr.SetClip(oldClipBounds);
                return;
            }

            // draw title background
            AppCore.ThemeProvider.FillBorderRectangle(gr, textRect, 4, "", lineBrush, Color.Empty, titlePen, false, null, null, false, false);
            textRect.Y += 1; // align vertically

            // draw title text
            gr.DrawString(sValue, titleSize, foreColorBrush, textRect, Utils.StringFormat);

            gr.SetClip(oldClipBounds);
        }

        public override bool ProcessMouseMove(ChartMouseEventArgs e) {
            mouseCoord = e.Location;
            // Every mouse move requests a chart redraw so the nearest-point label is recomputed.
            e.IsNeedRedrawChart = true;
            return base.ProcessMouseMove(e);
        }

        public override void Dispose() {
            // Disposal takes the same lock as Draw, so brushes and pens are not released while a
            // paint is using them.
            lock (lockObj) {
                if (lineBrush != null) lineBrush.Dispose();
                if (titlePen != null) titlePen.Dispose();
                if (foreColorBrush != null) foreColorBrush.Dispose();
                base.Dispose();
            }
        }

        private SolidBrush lineBrush;
        private Pen titlePen;
        private SizeF pointSize;
        private SizeF enlargedPointSize;
        private MarkerShape pointType;
        private bool isTitleVisible;
        private Point mouseCoord;
        private SolidBrush foreColorBrush;
        private Font titleSize;
        private string titleFont;
        private readonly object lockObj;
    }
}
