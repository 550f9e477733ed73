/*
 * Draws a paged legend for a DataSeries: one colour square, wrapped text and an underline per
 * series index, starting at pageIndex. Entries stop once one would end below y=120, and a next
 * arrow appears. A previous arrow appears whenever pageIndex is above zero. Draw computes both
 * arrow rectangles and ProcessMouseMove records lastMouse; ProcessMouseDown tests lastMouse
 * against the rectangles from the last paint and shifts pageIndex by one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Charting
{
    public class SeriesLegendPanel : DockableChartElement
    {
        /// <summary>
        /// Index of the first series entry drawn; it changes only through arrow clicks.
        /// </summary>
        private int pageIndex;

        /// <summary>
        /// Last mouse position seen by ProcessMouseMove, used both for arrow hover images and for
        /// the click test in ProcessMouseDown.
        /// </summary>
        private Point lastMouse;

        private Rectangle prevArrowRect;

        private Rectangle nextArrowRect;

        /// <summary>
        /// Used as the legend's inner margin and as the offset for the arrow positions.
        /// </summary>
        private Size arrowSize;

        private Image nextArrowHover;

        private Image nextArrowImage;

        private Image prevArrowHover;

        private Image prevArrowImage;

        private Brush legendBrush;

        private Font legendFont;

        private Font footerFont;
        
        public Size ArrowSize
        {
            get
            {
                return this.arrowSize;
            }
            set
            {
                this.arrowSize = value;
            }
        }
        
        public DataSeries BoundSeries
        {
            get
            {
                return (DataSeries)this.Series;
            }
        }
        
        public SeriesLegendPanel()
        {
            this.lastMouse = Point.Empty;
            this.prevArrowRect = Rectangle.Empty;
            this.nextArrowRect = Rectangle.Empty;
            this.ThemeChanged();
        }
        
        /// <summary>
        /// Reloads the brush, fonts and the default and hover arrow images from the active theme.
        /// </summary>
        public override void ThemeChanged()
        {
            this.legendBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_TradePopulationLegendFontColor);
            this.legendFont = AppHost.AppContext2.GetInstance().FontList.GetLegendFont();
            this.footerFont = AppHost.AppContext2.GetInstance().FontList.GetFooterFont();
            this.nextArrowImage = ThemeManager.Instance.ActiveTheme.GetBitmap("portfolio_management.diagram.arrow_next_default.png", false);
            this.nextArrowHover = ThemeManager.Instance.ActiveTheme.GetBitmap("portfolio_management.diagram.arrow_next_hover.png", false);
            this.prevArrowImage = ThemeManager.Instance.ActiveTheme.GetBitmap("portfolio_management.diagram.arrow_prev_deafult.png", false);
            this.prevArrowHover = ThemeManager.Instance.ActiveTheme.GetBitmap("portfolio_management.diagram.arrow_prev_hover.png", false);
        }
        
        /// <summary>
        /// Nothing is drawn when the panel is hidden or has no bound DataSeries.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!this.Visible)
            {
                return;
            }
            DataSeries series = this.BoundSeries;

            if (series == null)
            {
                return;
            }
            this.DrawPrevArrow(gr);
            // Room for the previous arrow plus 9 px is reserved above the first entry even when
            // the arrow is hidden on the first page.
            int arrowPrevHeight = this.prevArrowImage.Height + 9;

            Point position = new Point(this.Rectangle.X + this.arrowSize.Width, this.Rectangle.Y + this.arrowSize.Height + arrowPrevHeight);
            Point linePoint = position;
            bool hasMore = false;
            for (int i = this.pageIndex; i < series.Length; i++)
            {
                // Each entry's value is read from row 0 at column i; a series with Count 0 passes
                // 0.0 to the formatter.
                double value = (series.Count > 0) ? series.GetValue(0, i) : 0.0;
                string text = series.Formatter.FormatLegend(i, value);

                // Entries whose formatted text is empty are skipped without moving the position
                // down.
                if (!string.IsNullOrEmpty(text))
                {
                    int textHeight = 0;

                    using (StringFormat stringFormat = new StringFormat
                    {
                        Trimming = StringTrimming.EllipsisCharacter
                    })
                    {
                        // The text starts 14 px right of the 10-pixel colour square and 4 px above
                        // it, and it runs to half the arrow width short of the panel's right edge.
                        int textX = position.X + 14;
                        int textY = position.Y - 4;
                        int textWidth = this.Rectangle.Right - this.arrowSize.Width / 2 - textX;
                        Font font = this.legendFont;
                        Brush brush = this.legendBrush;
                        textHeight = (int)Math.Ceiling((double)gr.MeasureString(text, font, textWidth, stringFormat).Height);
                        Rectangle rectangle = new Rectangle(textX, textY, textWidth, textHeight);

                        // For example, a 40-pixel entry starting at y=90 ends at 130 > 120, so the
                        // next arrow is drawn and paging stops. The last index never triggers this
                        // check, so it is drawn even when it overflows.
                        if (rectangle.Y + textHeight > 120 && i != series.Length - 1)
                        {
                            this.DrawNextArrow(gr);
                            hasMore = true;
                            break;
                        }
                        // The colour square is filled with anti-aliasing, then the previous
                        // smoothing mode is restored before the text is drawn.
                        SolidBrush solidBrush = new SolidBrush(series.GetColor(i));
                        SmoothingMode smoothingMode = gr.SmoothingMode;
                        gr.SmoothingMode = SmoothingMode.AntiAlias;
                        gr.FillRectangle(solidBrush, position.X, position.Y, 10, 10);
                        gr.SmoothingMode = smoothingMode;
                        gr.DrawString(text, font, brush, rectangle, stringFormat);
                        linePoint = new Point(position.X, textY + textHeight);
                        // A 72-pixel underline is drawn under the entry's text.
                        gr.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.WindowBorderDefaultPen, linePoint.X, linePoint.Y, linePoint.X + 72, linePoint.Y);
                    }
                    // Each drawn entry moves the next one down by its text height plus 10 px.
                    position = new Point(position.X, position.Y + 10 + textHeight);
                }
            }
            // Filler underlines continue every font height plus 10 px until y reaches 125, so a
            // short page still shows evenly spaced rules.
            linePoint = new Point(linePoint.X, linePoint.Y + 10 + this.legendFont.Height);
            while (linePoint.Y < 125)
            {
                gr.DrawLine(ThemeManager.Instance.ActiveTheme.Brushes.WindowBorderDefaultPen, linePoint.X, linePoint.Y, linePoint.X + 72, linePoint.Y);
                linePoint = new Point(linePoint.X, linePoint.Y + 10 + this.legendFont.Height);
            }
            // When all entries fit, the next arrow rectangle is cleared so a rectangle from an
            // earlier page cannot catch clicks.
            if (!hasMore)
            {
                this.nextArrowRect = Rectangle.Empty;
            }
        }
        
        /// <summary>
        /// Tests lastMouse rather than e.Location, so clicks use the position from the latest move
        /// event. The previous arrow rectangle is empty at page 0, so pageIndex cannot drop below
        /// zero through this path. Returning true marks the click as handled.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return base.ProcessMouseDown(e);
            }
            if (this.prevArrowRect.Contains(this.lastMouse))
            {
                this.pageIndex--;
                return true;
            }
            if (this.nextArrowRect.Contains(this.lastMouse))
            {
                this.pageIndex++;
                return true;
            }
            return base.ProcessMouseDown(e);
        }
        
        /// <summary>
        /// OverButton is set only when the position has changed since the last move and lies over
        /// an arrow.
        /// </summary>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (this.lastMouse != e.Location)
            {
                this.lastMouse = e.Location;
                if (this.nextArrowRect.Contains(this.lastMouse) || this.prevArrowRect.Contains(this.lastMouse))
                {
                    e.OverButton = true;
                }
            }
            return base.ProcessMouseMove(e);
        }
        
        /// <summary>
        /// Stores the rectangle for hit testing and then draws the hover or default image centred
        /// in it. Missing images skip both steps.
        /// </summary>
        private void DrawPrevArrow(Graphics gr)
        {
            if (this.prevArrowImage == null || this.prevArrowHover == null)
            {
                return;
            }
            this.prevArrowRect = this.GetPrevArrowRect();
            if (this.prevArrowRect == Rectangle.Empty)
            {
                return;
            }
            Image image = this.prevArrowRect.Contains(this.lastMouse) ? this.prevArrowHover : this.prevArrowImage;
            Rectangle rectangle = App.Runtime.ThemeManager.CenterImageRect(this.prevArrowRect, image.Size);
            gr.DrawImageUnscaledAndClipped(image, rectangle);
        }

        private void DrawNextArrow(Graphics gr)
        {
            if (this.nextArrowImage == null || this.nextArrowHover == null)
            {
                return;
            }
            this.nextArrowRect = this.GetNextArrowRect();

            if (this.nextArrowRect == Rectangle.Empty)
            {
                return;
            }
            Image image = this.nextArrowRect.Contains(this.lastMouse) ? this.nextArrowHover : this.nextArrowImage;
            Rectangle rectangle = App.Runtime.ThemeManager.CenterImageRect(this.nextArrowRect, image.Size);
            gr.DrawImageUnscaledAndClipped(image, rectangle);
        }
        
        /// <summary>
        /// Empty on the first page, which hides the arrow and disables its click. For example, with
        /// the panel at X=0 and width 300, the arrow's left edge is 100 plus half the image width,
        /// and the arrow is centred vertically on Y + arrowSize.Height.
        /// </summary>
        private Rectangle GetPrevArrowRect()
        {
            if (this.pageIndex == 0)
            {
                return Rectangle.Empty;
            }
            Point point = new Point(this.Rectangle.X + this.Rectangle.Width / 3, this.Rectangle.Y + this.arrowSize.Height);

            return new Rectangle(point.X + this.prevArrowImage.Width / 2, point.Y - this.prevArrowImage.Height / 2, this.prevArrowImage.Width, this.prevArrowImage.Height);
        }
        
        private Rectangle GetNextArrowRect()
        {
            // Sits at the same horizontal position as the previous arrow, near the panel's bottom
            // edge: the arrow margin plus the image height plus 10 px above Bottom.
            Point point = new Point(this.Rectangle.X + this.Rectangle.Width / 3, this.Rectangle.Bottom - this.arrowSize.Height - this.nextArrowImage.Height - 10);

            return new Rectangle(point.X + this.nextArrowImage.Width / 2, point.Y - this.nextArrowImage.Height / 2, this.nextArrowImage.Width, this.nextArrowImage.Height);
        }
        
        /// <summary>
        /// Drops the series reference before the base class disposes.
        /// </summary>
        public override void Dispose()
        {
            this.Series = null;
            base.Dispose();
        }
    }
}
