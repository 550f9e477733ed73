/*
 * Draws a crosshair at the last mouse position. It labels the x value under the cursor and puts a
 * price label in one side margin, plus a second label in the opposite margin when a secondary
 * scaler is set. ProcessMouseMove stores the cursor and ProcessMouseLeave moves it to (-1, -1).
 * Draw refreshes the cached bitmaps, then stops whenever the cursor lies outside the plot widened
 * by the window's left indent.
 */
namespace Charting
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using FormattableSeries = Charting.ILevelPresenter;
    using ChartPointsConverter = Charting.SeriesPointsConverter;

    /// <summary>
    /// Отображает подпись у текущей цены курсора(левый блок)
    /// </summary>
    public partial class PriceScaleMarker : CrossHairRenderer
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="chart">Родительский график</param>
        public PriceScaleMarker(ChartControl chart)
            : base(chart)
        {
            // Both axes start with the same number format, and the main label starts in the left
            // margin.
            this.xValueFormat = this.yValueFormat = ChartStyles.NumberFormats.GetFormat(4, "F");
            this.dock = DockStyle.Left;
        }

        #region [.private method's.]
        /// <summary>
        /// Index 0 is the x axis, 1 the main price and any other value the secondary scale. Only
        /// index 0 can use the series' own formatter; the others always use the stored format
        /// strings.
        /// </summary>
        private string FormatAxisValue(int index, double value)
        {
            FormattableSeries ls = this.Series as FormattableSeries;
            if (ls != null && ls.Formatter != null && index == 0)
            {
                return ls.Formatter.FormatValue(index, value);
            }
            return value.ToString((index == 1) ? this.yValueFormat : ((index == 0) ? this.xValueFormat : this.secondaryValueFormat));
        }

        #endregion [.private method's.]

        #region [.override method's.]
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (window == null || !this.Visible)
            {
                return;
            }
            DrawParams drawParams = (DrawParams)advParams;
            Trading.Orders.IInstrument instrument = drawParams?.Instrument;
            var windowPlot = window.ClientRectangle;
            // The plot is widened to the left by LeftIndent, which the bar renderer sets to twice
            // its bar width, so the cursor also counts inside that strip.
            windowPlot.X -= window.LeftIndent;
            windowPlot.Width += window.LeftIndent;
            this.UpdateCacheBitmaps(windowPlot);
            var x_cursor = this.cursorLocation.X;
            var y_cursor = this.cursorLocation.Y;
            if (!windowPlot.Contains(x_cursor, y_cursor))
            {
                return;
            }
            this.DrawHorizontalLine(gr, windowPlot, y_cursor);
            this.DrawVerticalLines(gr, windowsContainer, windowPlot, x_cursor);

            double Xdif_pixel = 0;
            // With a points-converter scaler, the x pixel is shifted by the number of bars by
            // which the visible count exceeds LastBar. Example: VisibleBarCount 50, LastBar 30 and
            // BarWidth 8 shift it by 160 pixels; a negative shift becomes 0.
            if (window.Scaler is ChartPointsConverter)
            {
                Xdif_pixel = (window.VisibleBarCount - window.LastBar) * window.BarWidth;
                if (Xdif_pixel < 0)
                    Xdif_pixel = 0;
            }
            double dataX = (double)window.Scaler.PixelToTime(x_cursor + (int)Xdif_pixel);
            var text = this.FormatAxisValue(0, this.roundValues ? System.Math.Round(dataX) : dataX).Trim();
            if (!string.IsNullOrEmpty(text))
            {
                this.DrawTimeLabel(gr, windowPlot, x_cursor, text);
            }

            // Y-rectangle
            var cursorHeight = parentChart.priceScaleRendererSettings.Font.Height;

            // The label box covers the cursor's row at font height plus 2. It spans either the
            // left margin up to the plot, or the right margin from the plot to the container's
            // edge.
            var cursorRect = dock == DockStyle.Left ?
                new Rectangle(0, y_cursor - cursorHeight / 2 - 1, windowPlot.X - 1, cursorHeight + 2) :
                new Rectangle(windowPlot.X + windowPlot.Width, y_cursor - cursorHeight / 2 - 1, windowsContainer.Bounds.Width - windowPlot.Right, cursorHeight + 2);
            // The scaler converts the cursor's y pixel into the value shown in the label.
            var y_value = window.Scaler.PriceToPixel(y_cursor);
            var text2 = this.GetFormattedY(1, y_value, instrument);
            if (!string.IsNullOrEmpty(text2))
            {
                this.DrawPriceLabel(gr, windowPlot, cursorRect, 0, text2);
            }

            // Y-same rectangle, but for profit scale
            if (secondaryScaler != null)
            {
                // The secondary-scale label goes in the margin opposite the main price label.
                cursorRect = dock == DockStyle.Left ?
                    new Rectangle(windowPlot.X + windowPlot.Width, y_cursor - cursorHeight / 2 - 1, windowsContainer.Bounds.Width - windowPlot.Right, cursorHeight + 2) :
                    new Rectangle(0, y_cursor - cursorHeight / 2 - 1, windowPlot.X - 1, cursorHeight + 2);
                // The same y pixel is converted by the secondary scaler and formatted with index
                // 2.
                var y_value2 = secondaryScaler.PriceToPixel(y_cursor);
                var text3 = this.GetFormattedY(2, y_value2, instrument);
                if (!string.IsNullOrEmpty(text3))
                {
                    this.DrawPriceLabel(gr, windowPlot, cursorRect, 0, text3);
                }
            }
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            // Only stores the cursor for the next Draw, and returns false for every move.
            this.cursorLocation = e.Location;

            return false;
        }

        public override void ProcessMouseLeave(EventArgs e)
        {
            this.cursorLocation = new System.Drawing.Point(-1, -1);
        }
        #endregion [.override method's.]

        /// <summary>
        /// Формат строения правой цены
        /// </summary>
        /// <param name="dataX">значение цены</param>
        /// <param name="instrument">Инструмент</param>
        protected virtual string GetFormattedY(int index, double dataX, Trading.Orders.IInstrument instrument)
        {
            // The instrument is not used here; values are rounded to whole numbers when
            // roundValues is set.
            return this.FormatAxisValue(index, this.roundValues ? System.Math.Round(dataX) : dataX).Trim();
        }

        #region Fields

        protected internal Point cursorLocation;
        /// <summary>
        /// Which margin gets the main price label; the secondary label takes the other one.
        /// </summary>
        protected internal DockStyle dock;
        protected internal bool roundValues;
        protected internal string yValueFormat;

        #endregion

        #region Fields the code above uses

        protected internal string xValueFormat;
        protected internal string secondaryValueFormat;
        protected internal ICoordinateMapper secondaryScaler;

        #endregion

        #region Fields the code above uses

        protected internal bool ignoreMouseX;
        protected internal bool ignoreMouseY;
        public DockStyle LabelDocking { get; set; }
        public string XFormat { get { return xValueFormat; } set { xValueFormat = value; } }
        public string YFormat { get { return yValueFormat; } set { yValueFormat = value; } }

        #endregion
    }
}
