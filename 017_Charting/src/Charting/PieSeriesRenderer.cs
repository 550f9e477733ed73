/*
 * Draws a ring chart from row 0 of the series. Each column becomes an arc whose angle is its share
 * of the sum of absolute values, starting at the top and running clockwise. Draw can also add a
 * center fill and text, leader-line labels outside slices above 6 percent, a wider arc plus a
 * tooltip strip for the selected slice, and a label by the mouse for the hovered slice. Each Draw
 * rebuilds slicePaths in column order, and the mouse handlers hit-test those paths to set
 * hoveredIndex and selectedIndex and raise SliceHovered and SliceSelected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Charting
{

    /// <summary>
    /// A plugin that draws a pie chart.
    /// </summary>
    public partial class PieSeriesRenderer : DockableChartElement
    {
        #region [.property's.]
        public int BorderWidth
        {
            get
            {
                return this.borderWidth;
            }
            set
            {
                this.borderWidth = value;
            }
        }

        public int PieDiameter
        {
            get
            {
                return this.pieDiameter;
            }
            set
            {
                this.pieDiameter = value;
            }
        }

        public bool ShowHoverLabel
        {
            get
            {
                return this.showHoverLabel;
            }
            set
            {
                this.showHoverLabel = value;
            }
        }

        public bool HighlightSelected
        {
            get
            {
                return this.highlightSelected;
            }
            set
            {
                this.highlightSelected = value;
            }
        }

        public bool ShowOutsideLabels
        {
            get
            {
                return this.showOutsideLabels;
            }
            set
            {
                this.showOutsideLabels = value;
            }
        }

        /// <summary>
        /// Setting the color disposes the old brush; Color.Empty leaves no brush, which turns the
        /// center fill off.
        /// </summary>
        public Color CenterColor
        {
            get
            {
                return this.centerColor;
            }
            set
            {
                this.centerColor = value;
                this.ReleaseCenterBrush();
                if (this.centerColor != Color.Empty)
                {
                    this.centerBrush = new SolidBrush(this.centerColor);
                }
            }
        }

        public string CenterText
        {
            get
            {
                return this.centerText;
            }
            set
            {
                this.centerText = value;
            }
        }

        public DataSeries PieSeriesData
        {
            get
            {
                return (DataSeries)this.Series;
            }
        }

        #endregion [.property's.]

        #region [.constructor's.]
        /// <summary>
        /// The default constructor.
        /// </summary>
        public PieSeriesRenderer() : base()
        {
            // selectedIndex is not set here, so it keeps the default 0 and the first slice starts
            // out selected; hoveredIndex -1 means no hover.
            this.borderWidth = 12;
            this.pieDiameter = 120;
            this.showHoverLabel = true;
            this.highlightSelected = true;
            this.centerColor = Color.Empty;
            this.canDraw = true;
            this.markerBrush = new SolidBrush(Color.Empty);
            this.slicePaths = new List<GraphicsPath>();
            this.hoveredIndex = -1;
            this.collapsedBackBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CollapsedPanelBackColor);
            ThemeChanged();
        }
        #endregion [.constructor's.]

        /// <summary>
        /// contentPen is built from contentBrush, so the brush is created first.
        /// </summary>
        public override void ThemeChanged()
        {
            this.contentBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.ContentColor);
            this.contentPen = new Pen(contentBrush);
            this.collapsedBackBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CollapsedPanelBackColor);
            this.tooltipBackgroundBrush = ThemeManager.Instance.ActiveTheme.Brushes.ContentBrush;
        }
        #region [.implement class IWindowablePlugin.]
        #region [.implement override class DockableChartElement method's.]
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!this.Visible || this.Rectangle.Width < this.PieDiameter || this.Rectangle.Height < this.PieDiameter)
            {
                return;
            }

            var dataSeries = this.PieSeriesData;
            if (dataSeries == null || dataSeries.Length == 0)
            {
                return;
            }

            // Anti-aliasing is switched on and stays on for this Graphics after Draw returns.
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            Font labelFont = AppHost.AppContext2.GetInstance().FontList.GetRegularFont();

            //display rect
            int radius = this.PieDiameter;
            // The ring's box is a PieDiameter square set 10 pixels in from the top-right corner,
            // then shrunk by 6 at its right and bottom. Example: Right 500, Top 0 and diameter 120
            // give (370, 10, 114, 114).
            var rectangleNat = new Rectangle(this.Rectangle.Right - radius - 10, this.Rectangle.Top + 10, radius, radius);
            rectangleNat.Height -= 6;
            rectangleNat.Width -= 6;
            
            String tooltipLabelText = dataSeries.Formatter.FormatLegend(0, dataSeries.GetValue(0, 0));
            String hoveredLabelText = null;
            SizeF hoveredLabelSize = default(SizeF);
            Brush hoveredLabelBrush = null;

            // Label 0 is always measured; the other labels count toward the maxima only when
            // outside labels are shown.
            SizeF measuredStringSize = gr.MeasureString(tooltipLabelText, labelFont);

            int maxLabelWidth = (int)measuredStringSize.Width;
            int maxLabelHeight = (int)measuredStringSize.Height;

            if (this.ShowOutsideLabels)
            {
                for (int index = 1; index < dataSeries.Length; index++)
                {
                    var strSize = gr.MeasureString(dataSeries.Formatter.FormatLegend(index, dataSeries.GetValue(0, index)), labelFont);
                    if (maxLabelWidth < strSize.Width)
                    {
                        maxLabelWidth = (int)strSize.Width;
                    }
                       
                    if(maxLabelHeight < strSize.Height)
                    {
                        maxLabelHeight = (int)strSize.Height;
                    }
                }
                // From here on the maxima are negative. The box loses the widest label plus 10 on
                // each side and the tallest label plus 30 at top and bottom. Example: labels up to
                // 60x15 turn a 294 square into a 154 by 204 box, moved in by (70, 45).
                maxLabelWidth *= -1;
                maxLabelHeight *= -1;
                maxLabelWidth += -10;
                maxLabelHeight += -30;
                rectangleNat.Inflate(maxLabelWidth, maxLabelHeight);
            }

            // The shorter side wins, so the arcs trace a circle.
            if(rectangleNat.Width > rectangleNat.Height)
            {
                rectangleNat.Width = rectangleNat.Height;
            } 
            else
            {
                rectangleNat.Height = rectangleNat.Width;
            }


            var tooltipX = rectangleNat.Width - maxLabelWidth;
            // sourceX and sourceY are the origin for the label geometry below; they sit away from
            // the box corner by the maxima.
            int sourceX = rectangleNat.X + maxLabelWidth;
            int sourceY = rectangleNat.Y + maxLabelHeight;

            // A ring 10 pixels high or less is not drawn, and canDraw false also stops the mouse
            // handlers from changing hover or selection.
            this.canDraw = rectangleNat.Height > 10;
            if (!this.canDraw)
            {
                return;
            }

            //Draw Rect Count
            var d = 270;
            // d holds degrees measured clockwise from the positive x axis, as GDI+ arcs use them,
            // so its start value of 270 puts the first slice at the top.
            var list = new List<double>();
            var offsetList = new List<int>();

            double sum = 0;
            for (int seriesIndex = 0; seriesIndex < dataSeries.Length; seriesIndex++)
            {
                sum += System.Math.Abs(dataSeries.GetValue(0, seriesIndex));
            }

            int counterHelper = 0;
            double testSum = 0;
            for (int seriesIndex = 0; seriesIndex < dataSeries.Length; seriesIndex++)
            {
                // Each slice keeps its percent in list for the label threshold and its truncated
                // degree count in offsetList.
                var value = System.Math.Abs(dataSeries.GetValue(0, seriesIndex) / sum);
                list.Add(value * 100);
                testSum += value;
                var temporary = (int)(360 * value);
                counterHelper += temporary;
                offsetList.Add(temporary);
            }

            // The degrees lost to truncation go to slice 0 so the arcs add up to 360. Example:
            // three equal values give 119 each, and slice 0 gets 122.
            offsetList[0] += 360 - counterHelper;

            // When every value is 0 the shares are 0/0, the total is NaN, and Draw stops before
            // clearing slicePaths.
            if (Double.IsNaN(testSum))
            {
                return;
            }

            this.slicePaths.Clear();

            // This pass only records the start angles of the hovered and selected slices. It
            // leaves d one full turn ahead, which Cos, Sin and DrawArc treat the same as the start
            // angle.
            var xd = this.hoveredIndex;
            var xdd = d;
            var xddd = d;

            for (var seriesIndex = 0; seriesIndex < dataSeries.Length; seriesIndex++)
            {
                if (seriesIndex == this.hoveredIndex)
                {
                    xdd = d;
                }
                if (seriesIndex == this.selectedIndex)
                {
                    xddd = d;
                }
                d += offsetList[seriesIndex];
            }

            //Draw Circle Bkg and Label
            if (this.centerBrush != null)
            {
                // The fill is inset by half the border width, the inner edge of the ring, because
                // the pen is centered on the arc's path.
                gr.FillEllipse(this.centerBrush, new Rectangle(rectangleNat.X + this.BorderWidth / 2, rectangleNat.Y + this.BorderWidth / 2, rectangleNat.Width - this.BorderWidth, rectangleNat.Height - this.BorderWidth));
            }

            var refreshText = this.CenterText;
            if (!string.IsNullOrEmpty(refreshText))
            {
                var size = gr.MeasureString(refreshText, labelFont);

                // Clamping the measured width only changes where wide text is centered; the string
                // is still drawn at full width.
                if (size.Width >= rectangleNat.Width - this.BorderWidth / 2)
                {
                    size.Width = rectangleNat.Width - this.BorderWidth;
                }

                var strX = rectangleNat.X + this.BorderWidth / 2 + (rectangleNat.Width - this.BorderWidth) / 2 - size.Width / 2f;
                var strY = rectangleNat.Y + this.BorderWidth / 2 + (rectangleNat.Height - this.BorderWidth) / 2 - size.Height / 2f;

                gr.DrawString(refreshText, labelFont, this.contentBrush, strX, strY);
            }

            //Pie Percent
            for (var i = 0; i < dataSeries.Length; i++)
            {
                // Each arc sweeps one degree past its slice, so it overlaps the start of the next
                // arc.
                gr.DrawArc(new Pen(dataSeries.GetColor(i), this.BorderWidth), rectangleNat, (float)d, (float)(offsetList[i] + 1));
                d += offsetList[i];
            }
            // The hovered slice, taken from the snapshot above, is redrawn fully opaque unless it
            // is also the selected slice, which gets its own wider arc next.
            if (xd != -1 && dataSeries.Length > xd && xd != this.selectedIndex)
            {
                var currentColor = dataSeries.GetColor(xd);
                gr.DrawArc(new Pen(Color.FromArgb(255, currentColor), (float)this.BorderWidth), rectangleNat, (float)xdd, (float)(offsetList[xd] + 1));
            }
            if (this.HighlightSelected && this.selectedIndex >= 0 && dataSeries.Length > this.selectedIndex)
            {
                var currentColor = dataSeries.GetColor(this.selectedIndex);
                Color colorHover = Color.FromArgb(255, currentColor);
                // The selected arc is 2 pixels wider than the ring, so it covers the edges of the
                // arcs beside it.
                gr.DrawArc(new Pen(colorHover, (float)(this.BorderWidth + 2)), rectangleNat, (float)xddd, (float)(offsetList[this.selectedIndex] + 1));

                //tooltip
                string labelText = dataSeries.Formatter.FormatLegend(this.selectedIndex, dataSeries.GetValue(0, this.selectedIndex));
                // Only the first line of a multi-line label goes into the tooltip strip.
                if (labelText.Contains(System.Environment.NewLine))
                {
                    labelText = labelText.Substring(0, labelText.IndexOf(System.Environment.NewLine));
                }

                if (!string.IsNullOrEmpty(labelText))
                {
                    // The strip sits at the top-left of the window's client area, 15 pixels wider
                    // than the text and 22 high, with a 12-pixel dot in the slice color.
                    var tooltipRect = new Rectangle(
                        window.ClientRectangle.Location,
                        gr.MeasureString(labelText, labelFont).ToSize()
                    );

                    tooltipRect.Width += 15;
                    tooltipRect.Height = 22;

                    this.markerBrush.Color = colorHover;
                    gr.FillRectangle(this.tooltipBackgroundBrush, tooltipRect);
                    gr.FillEllipse(this.markerBrush, tooltipRect.Location.X + 6, tooltipRect.Location.Y + 5, 12, 12);

                    gr.DrawString(
                        labelText,
                        labelFont,
                        Brushes.White,
                        tooltipRect,
                        Rendering.StringFormats.TopLeftLeftTrunkEllipse
                    );

                }
            }

            //Draw Label and Rect Count for Pie and Pie's Percentage
            for (int index = 0; index < dataSeries.Length; index++)
            {
                //Draw Each Item
                var label = dataSeries.Formatter.FormatLegend(index, dataSeries.GetValue(0, index));
                measuredStringSize = gr.MeasureString(label, labelFont);

                var pieColor = dataSeries.GetColor(index);
                // The hovered slice's text, size and color are kept for the label drawn after this
                // loop.
                if (index == this.hoveredIndex)
                {
                    SolidBrush brushPath = new SolidBrush(pieColor);

                    hoveredLabelText = label;
                    hoveredLabelSize = measuredStringSize;
                    hoveredLabelBrush = brushPath;
                }

                // Only slices above 6 percent get an outside label.
                if (list[index] > 6 && this.ShowOutsideLabels)
                {
                    // MinusWidth and MinusHeight are the box grown back by the label margins, so
                    // half of each plus the source origin is the ring center. Example: width 154
                    // with maxLabelWidth -70 gives MinusWidth 294, and 147 plus sourceX (X - 70)
                    // is X + 77, the center.
                    var MinusWidth = rectangleNat.Width - maxLabelWidth * 2;
                    var MinusHeight = rectangleNat.Height - maxLabelHeight * 2;

                    Point drawCoordRing = new Point(
                        ((int)(System.Math.Cos(d * 0.017453292519943295) * (MinusWidth + (maxLabelWidth * 2)) / 2.0) + MinusWidth / 2),
                        ((int)(System.Math.Sin(d * 0.017453292519943295) * (MinusHeight + (maxLabelHeight * 2)) / 2.0) + MinusHeight / 2));
                    Point coordStart = new Point(
                        ((int)(System.Math.Cos((d + offsetList[index]) * 0.017453292519943295) * (MinusWidth + (maxLabelWidth * 2)) / 2.0) + MinusWidth / 2),
                        ((int)(System.Math.Sin((d + offsetList[index]) * 0.017453292519943295) * (MinusHeight + (maxLabelHeight * 2)) / 2.0) + MinusHeight / 2));

                    Point drawCoord = new Point((drawCoordRing.X + coordStart.X) / 2, (drawCoordRing.Y + coordStart.Y) / 2);
                    // The angle d plus half the slice is the slice's middle, converted to radians
                    // for Cos and Sin. drawCoord is that point on the ring's radius, and
                    // coordChangeColor lies 10 pixels plus one font height farther out, both
                    // relative to the origin above.
                    Point coordChangeColor = new Point(
                        ((int)(System.Math.Cos(((2 * d) + offsetList[index]) / 2 * 0.017453292519943295) * ((rectangleNat.Width / 2) + 10 + labelFont.Height)) + MinusWidth / 2),
                        ((int)(System.Math.Sin(((2 * d) + offsetList[index]) / 2 * 0.017453292519943295) * ((rectangleNat.Width / 2) + 10 + labelFont.Height)) + MinusHeight / 2));

                    drawCoord.X = ((int)(System.Math.Cos(((2 * d) + offsetList[index]) / 2 * 0.017453292519943295) * (rectangleNat.Width / 2)) + MinusWidth / 2);
                    drawCoord.Y = ((int)(System.Math.Sin(((2 * d) + offsetList[index]) / 2 * 0.017453292519943295) * (rectangleNat.Width / 2)) + MinusHeight / 2);

                    gr.DrawLine(
                        contentPen,
                        drawCoord.X + sourceX,
                        drawCoord.Y + sourceY,
                        coordChangeColor.X + sourceX,
                        coordChangeColor.Y + sourceY
                    );


                    int labelWidth = (int)measuredStringSize.Width;
                    // Points right of the ring center put the label to the right of the elbow,
                    // above a line as long as the label.
                    if (drawCoord.X >= rectangleNat.Width / 2 - maxLabelWidth)
                    {
                        int temp = coordChangeColor.X + labelWidth;

                        if (temp > tooltipX)
                        {
                            tooltipX = temp;
                        }

                        gr.DrawLine(
                            contentPen,
                            coordChangeColor.X + labelWidth + sourceX,
                            coordChangeColor.Y + sourceY,
                            coordChangeColor.X + sourceX,
                            coordChangeColor.Y + sourceY
                        );

                        gr.DrawString(
                            label,
                            labelFont,
                            this.contentBrush,
                            coordChangeColor.X + sourceX,
                            coordChangeColor.Y - labelFont.Height + sourceY
                        );
                    }
                    else
                    {
                        // On the left side the label ends at the elbow. Its start is kept at least
                        // 1 pixel from the origin, and both the line and the text are shifted by 5
                        // pixels.
                        var temp = (int)(coordChangeColor.X - labelWidth + 2);
                        if (temp < 1)
                        {
                            temp = 1;
                        }

                        gr.DrawLine(
                            contentPen,
                            coordChangeColor.X - labelWidth + sourceX + 5,
                            coordChangeColor.Y + sourceY,
                            coordChangeColor.X + sourceX,
                            coordChangeColor.Y + sourceY
                        );

                        gr.DrawString(
                            label,
                            labelFont,
                            this.contentBrush,
                            temp + sourceX + 5,
                            coordChangeColor.Y - labelFont.Height + sourceY
                        );
                    }
                }

                // The hit area is this slice's band of the ring: the outer arc, reversed, joined
                // to the inner arc so the path encloses the border width, without the one-degree
                // overlap. Its list position equals the column index.
                var path = new GraphicsPath();
                path.AddArc(rectangleNat.X - this.BorderWidth / 2, rectangleNat.Y - this.BorderWidth / 2, rectangleNat.Width + this.BorderWidth, rectangleNat.Height + this.BorderWidth, (float)d, (float)offsetList[index]);
                path.Reverse();
                path.AddArc(rectangleNat.X + this.BorderWidth / 2, rectangleNat.Y + this.BorderWidth / 2, rectangleNat.Width - this.BorderWidth, rectangleNat.Height - this.BorderWidth, (float)d, (float)offsetList[index]);
                this.slicePaths.Add(path);


                d += offsetList[index];
            }

            // The label is placed 20 pixels below the mouse, sized to the text plus 10, and pushed
            // back inside the element's rectangle. If it can't fit, the top edge and the right
            // edge win.
            if (this.ShowHoverLabel && this.hoveredIndex != -1 && hoveredLabelBrush != null)
            {
                var hoveredLabelHeight = (int)hoveredLabelSize.Height + 10;

                var label = new Rectangle(this.mouseX, this.mouseY + 20, (int)hoveredLabelSize.Width + 10, hoveredLabelHeight);

                if (label.Left < this.Rectangle.Left)
                {
                    label.X = this.Rectangle.Left;
                }
                if (label.Right > this.Rectangle.Right)
                {
                    label.X = this.Rectangle.Right - label.Width;
                }
                if (label.Bottom > this.Rectangle.Bottom)
                {
                    label.Y = this.Rectangle.Bottom - label.Height;
                }
                if (label.Top < this.Rectangle.Top)
                {
                    label.Y = this.Rectangle.Top;
                }

                gr.FillRectangle(hoveredLabelBrush, label);
                gr.DrawString(
                    hoveredLabelText,
                    labelFont,
                    Brushes.Black,
                    label,
                    Rendering.StringFormats.TopCenterEllipsisCenter
                );
            }
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            this.mouseX = e.X;
            this.mouseY = e.Y;

            try
            {
                // A point outside every slice sets the hover to -1.
                var newSelectedIndex = -1;
                for (int index = 0; index < this.slicePaths.Count; index++)
                {
                    if (this.slicePaths[index].IsVisible(e.X, e.Y))
                    {
                        newSelectedIndex = index;
                        break;
                    }
                }

                // The hover changes only while the ring is drawable; the method returns true for
                // every move.
                if (this.hoveredIndex != newSelectedIndex && this.canDraw)
                {
                    this.hoveredIndex = newSelectedIndex;
                    this.RaiseSliceHovered(newSelectedIndex);
                    e.Handled = true;
                }
            }
            catch (Exception exc)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exc);
            }
            return true;
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.mouseX = e.X;
                this.mouseY = e.Y;
                try
                {
                    // Starting from the current selection means a click off the slices keeps it
                    // and passes the click to the base handler.
                    var newSelectedIndex = this.selectedIndex;
                    for (int index = 0; index < this.slicePaths.Count; index++)
                    {
                        if (this.slicePaths[index].IsVisible(e.X, e.Y))
                        {
                            newSelectedIndex = index;
                            break;
                        }
                    }

                    if (this.selectedIndex != newSelectedIndex && this.canDraw)
                    {
                        this.selectedIndex = newSelectedIndex;
                        this.RaiseSliceSelected(newSelectedIndex);
                        e.Handled = true;
                    }
                    else
                    {
                        return base.ProcessMouseDown(e);
                    }
                }
                catch (Exception exc)
                {
                    // A failure is logged, and the click is still reported with true.
                    com.TalnoNor.Trading.util.Utils.LogException(exc);
                }
                return true;
            }
            return base.ProcessMouseDown(e);
        }
        #endregion [.implement override class DockableChartElement method's.]
        #endregion
        /// <summary>
        /// Raised with the newly hovered column, or -1 when the mouse leaves every slice.
        /// </summary>
        public event Action<int> SliceHovered;

        protected void RaiseSliceHovered(int index)
        {
            if (this.SliceHovered != null)
            {
                this.SliceHovered.Invoke(index);
            }
        }

        /// <summary>
        /// Raised only by a left click that lands on a different slice.
        /// </summary>
        public event Action<int> SliceSelected;

        protected void RaiseSliceSelected(int index)
        {
            if (this.SliceSelected != null)
            {
                this.SliceSelected.Invoke(index);
            }
        }

        /// <summary>
        /// Sets the selection without raising SliceSelected; the highlight moves on the next Draw.
        /// </summary>
        internal void SetSelectedSlice(int index)
        {
            this.selectedIndex = index;
        }

        private void ReleaseCenterBrush()
        {
            // Clearing the field lets Draw skip the center fill.
            this.centerBrush?.Dispose();
            this.centerBrush = null;
        }

        public override void Dispose()
        {
            ReleaseCenterBrush();
            base.Dispose();
        }

        #region Fields

        protected internal int borderWidth;
        /// <summary>
        /// False after a Draw whose ring was too small; both mouse handlers check it.
        /// </summary>
        protected internal bool canDraw;
        protected internal SolidBrush centerBrush;
        protected internal Color centerColor;
        protected internal string centerText;
        protected internal SolidBrush collapsedBackBrush;
        protected internal SolidBrush contentBrush;
        protected internal Pen contentPen;
        protected internal bool highlightSelected;
        /// <summary>
        /// Column under the mouse at the last move, or -1.
        /// </summary>
        protected internal int hoveredIndex;
        protected internal SolidBrush markerBrush;
        /// <summary>
        /// Last mouse position, where the hover label is placed.
        /// </summary>
        protected internal int mouseX;
        protected internal int mouseY;
        protected internal int pieDiameter;
        protected internal int selectedIndex;
        protected internal bool showHoverLabel;
        protected internal bool showOutsideLabels;
        /// <summary>
        /// One hit path per column from the latest Draw that got past the checks, in column order.
        /// </summary>
        protected internal List<GraphicsPath> slicePaths;

        #endregion

        #region Fields the code above uses

        protected internal SolidBrush tooltipBackgroundBrush;

        #endregion
    }
}
