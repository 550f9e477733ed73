/*
 * Draws a legend as a row or column of colored dots with text, one item per series column, and
 * formats each item's text from the value in row 0. The selected item gets a larger dot and the
 * selected font and brush. Draw stores the first item's position in startLocation, and FindItemAt
 * walks from there with the same GetNextLocation steps, so hit tests and tooltips depend on an
 * earlier Draw. A left click on a different item changes selectedIndex and raises ItemSelected.
 */
namespace Charting
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public partial class LegendRenderer : DockableChartElement
    {
        /// <summary>
        /// Raised only by ProcessMouseDown when a click moves the selection; SetSelectedIndex does
        /// not raise it.
        /// </summary>
        public event Action<int> ItemSelected;

        public LegendOrientation Orientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                this.orientation = value;
            }
        }

        public Size LegendItemSize
        {
            get
            {
                return this.itemSize;
            }
            set
            {
                this.itemSize = value;
            }
        }

        public DataSeries LegendSeriesData
        {
            get
            {
                return (DataSeries)this.Series;
            }
        }

        public LegendRenderer() : base()
        {
            this.selectedIndex = 0;
            this.ThemeChanged();
        }

        #region [.overrides.]
        /// <summary>
        /// Creates the brushes and fonts from the active theme and font list; Draw and FindItemAt
        /// read these fields, and the constructor calls this so they exist before either runs.
        /// </summary>
        public override void ThemeChanged()
        {
            this.fontBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_TradePopulationLegendFontColor);
            this.backgroundBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_BackgroundColor);
            this.selectedFontBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_TradePopulationLegendSelectedFontColor);
            this.regularFont = AppHost.AppContext2.GetInstance().FontList.GetRegularFont();
            this.selectedFont = AppHost.AppContext2.GetInstance().FontList.GetBoldFont();
        }

        /// <summary>
        /// Sets the selection without raising ItemSelected; the change shows on the next Draw.
        /// </summary>
        public void SetSelectedIndex(int index)
        {
            this.selectedIndex = index;
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!this.Visible)
            {
                return;
            }

            var legendSeries = this.LegendSeriesData;
            if (legendSeries == null)
            {
                return;
            }

            // Recomputed on every Draw so that FindItemAt hit-tests against the current layout.
            this.startLocation = this.FindStart(gr);
            var current = this.startLocation;

            for (int i = 0; i < legendSeries.Length; i++)
            {
                var brushPath = new SolidBrush(legendSeries.GetColor(i));

                //button
                var smoothingMode = gr.SmoothingMode;
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                // The selected dot is 10 pixels across and the others are 8, both drawn with
                // anti-aliasing; the previous smoothing mode is restored afterwards.
                if (i == this.selectedIndex)
                    gr.FillEllipse(brushPath, current.X, current.Y, 10, 10);
                else
                    gr.FillEllipse(brushPath, current.X, current.Y, 8, 8);
                gr.SmoothingMode = smoothingMode;

                // An empty series still gets items, and their text is formatted with value 0.
                var value = legendSeries.Count > 0 ? legendSeries.GetValue(0, i) : 0;
                var text = legendSeries.Formatter.FormatLegend(i, value);

                if (!string.IsNullOrEmpty(text))
                {
                    using (var stringFormat = new StringFormat
                    {
                        Trimming = StringTrimming.EllipsisCharacter,
                        FormatFlags = StringFormatFlags.NoWrap
                    })
                    {

                        //color FontColor
                        int xColorFontStart = current.X + 14;
                        int yColorFontStart = current.Y - 4;
                        // The text starts 14 pixels right of the dot and 4 pixels above it. It is
                        // cut with an ellipsis at half an item width inside the right edge instead
                        // of wrapping.
                        Rectangle fontRectangle = new Rectangle(xColorFontStart,
                            yColorFontStart,
                            this.Rectangle.Right - itemSize.Width / 2 - xColorFontStart,
                            this.Rectangle.Height + this.itemSize.Height / 2);
                        if (i == this.selectedIndex)
                        {
                            gr.DrawString(text,
                                selectedFont,
                                selectedFontBrush,
                                fontRectangle,
                                stringFormat);
                        }
                        else
                        {
                            gr.DrawString(text,
                                regularFont,
                                this.fontBrush,
                                fontRectangle,
                                stringFormat);
                        }

                    }

                    // The position only advances for items that produced text.
                    current = this.GetNextLocation(current);
                }
            }
        }
        #endregion

        #region [.privates.]
        /// <summary>
        /// return Location for items
        /// </summary>
        protected virtual Point FindStart(Graphics gr)
        {
            // A vertical legend starts one item size in from the top-left corner.
            if (this.Orientation == LegendOrientation.Vertical)
            {
                return new Point(this.Rectangle.X + this.itemSize.Width, this.Rectangle.Y + this.itemSize.Height);
            }
            else if (this.Orientation == LegendOrientation.Horizontal)
            {
                // Offset and Inflate together move the left and top edges in by twice the half
                // item size and shrink the width and height by the same amount. Example: item size
                // 20x10 moves the corner by (20, 10) and narrows the area by 20.
                var centerRect = this.Rectangle;
                var widthCut = (int) (itemSize.Width / 2.0);
                var heightCut = (int) (itemSize.Height / 2.0);
                centerRect.Offset(widthCut, heightCut);
                centerRect.Inflate(-widthCut, -heightCut);
                var legendSeries = this.LegendSeriesData;

                // The width estimate is 122 pixels per item plus its measured text, measured with
                // the font that item will be drawn in.
                var realWidth = 0;
                for (var i = 0; i < legendSeries.Length; i++)
                {
                    realWidth = realWidth + 122;
                    var value = legendSeries.Count > 0 ? legendSeries.GetValue(0, i) : 0;
                    var text = legendSeries.Formatter.FormatLegend(i, value);
                    if (!string.IsNullOrEmpty(text))
                    {
                        realWidth = realWidth + (int) gr.MeasureString(text, i == this.selectedIndex ? selectedFont : regularFont).Width;
                    }
                }
                // Centers the estimate in the shrunken area; Abs keeps the offset positive when
                // the estimate is wider. Example: an area of 500 and two items with text widths 60
                // and 80 give 384, so left is 58.
                var left = (int) System.Math.Abs((centerRect.Width - realWidth) / 2.0);
                return new Point(centerRect.Left + left, centerRect.Top);
            }

            // Any other orientation puts the first item at the origin.
            return Point.Empty;
        }

        /// <summary>
        /// return Location for next item
        /// </summary>
        private Point GetNextLocation(Point current)
        {
            if (this.Orientation == LegendOrientation.Vertical)
            {
                // Vertical steps are 20 pixels and horizontal steps are 100.
                return new Point(current.X, current.Y + 20);
            }
            else
            {
                return new Point(current.X + 100, current.Y);
            }
        }

        protected void RaiseItemSelected(int index)
        {
            if (this.ItemSelected != null)
            {
                this.ItemSelected.Invoke(index);
            }
        }
        #endregion

        #region [.Controll.]
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                try
                {
                    // Starting from the current selection means a click away from all items leaves
                    // it unchanged and passes the click to the base handler.
                    var newSelection = this.selectedIndex;

                    newSelection = this.FindItemAt(new Point(e.X, e.Y), newSelection);

                    if (this.selectedIndex != newSelection)
                    {
                        this.selectedIndex = newSelection;
                        this.RaiseItemSelected(newSelection);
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

        /// <summary>
        /// The hit boxes follow Draw's text boxes: 14 pixels right of the dot, 2 above it, as tall
        /// as the regular font plus half an item height, and reaching to half an item width inside
        /// the right edge. The first box that holds the point wins. If no box holds it, the
        /// caller's default comes back.
        /// </summary>
        private int FindItemAt(Point p, int newSelection)
        {
            var current = this.startLocation;

            for (var i = 0; i < this.LegendSeriesData.Length; i++)
            {
                //button
                int colorXStart = current.X + 14;
                var boundsRectangle = new Rectangle(colorXStart,
                    current.Y - 2,
                    this.Rectangle.Right - this.itemSize.Width / 2 - colorXStart,
                    this.regularFont.Height + this.itemSize.Height/2);

                if (boundsRectangle.Contains(p))
                {
                    newSelection = i;
                    break;
                }

                current = this.GetNextLocation(current);
            }
            return newSelection;
        }

        public override void Dispose()
        {
            // Detaches the series before the base class disposes.
            this.Series = null;
            base.Dispose();
        }
        #endregion

        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            // No tooltip is shown while the legend is hidden or while the selection is -1.
            if (!this.Visible || this.selectedIndex == -1)
            {
                return base.GetTooltip(e);
            }

            try
            {
                // A default of -1 marks a miss, so points off the items fall back to the base
                // tooltip.
                int selected = -1;

                selected = this.FindItemAt(new Point(e.X, e.Y), selected);
                var legendSeries = this.LegendSeriesData;
                if (legendSeries != null && selected != -1)
                {
                    var value = legendSeries.GetValue(0, selected);
                    var text = legendSeries.Formatter.FormatLegend(selected, value);
                    // A null text gives no tooltip at all instead of the base one.
                    return (text != null) ? new ChartTooltip(text, TooltipTypes.TooltipAlignment.Right, new Rectangle()) : null;
                }
            }
            catch(Exception exc)
            {
                com.TalnoNor.Trading.util.Utils.LogException(exc);
            }

            return base.GetTooltip(e);
        }

        #region Fields

        protected internal SolidBrush backgroundBrush;
        protected internal SolidBrush fontBrush;
        protected internal Size itemSize;
        protected internal Font regularFont;
        protected internal Font selectedFont;
        protected internal SolidBrush selectedFontBrush;
        /// <summary>
        /// Index of the highlighted item; Draw and the mouse handlers compare item positions
        /// against it.
        /// </summary>
        protected internal int selectedIndex;
        /// <summary>
        /// Position of the first item from the latest Draw.
        /// </summary>
        protected internal Point startLocation;

        #endregion
    }
}
