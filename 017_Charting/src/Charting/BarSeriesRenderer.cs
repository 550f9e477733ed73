/*
 * Draws grouped vertical bars. Each row of the series is a group, and each column from 1 upward is
 * one bar in that group, filled with that column's color and anchored at the pixel for value 0.
 * Draw sizes the bars from the window's bar width, moves surplus width into the gaps when a bar
 * would exceed maxBarWidth, writes window.LeftIndent and places each bar through GetX. The
 * autoscale range comes from the owner element.
 */
namespace Charting
{
    using System.Drawing;

    /// <summary>
    /// A plugin that draws a histogram.
    /// </summary>
    public partial class BarSeriesRenderer : DockableChartElement
    {
        #region [.property's.]
        public DataSeries BarSeriesData
        {
            get
            {
                return (DataSeries)this.Series;
            }
            
        }
        #endregion

        #region [.constructor's.]
        /// <summary>
        /// The default constructor.
        /// </summary>
        public BarSeriesRenderer() : base()
        {
            this.gapPercent = 10;       // default width percent
            this.maxBarWidth = 200;       // default max width
            this.ThemeChanged();
        }
        #endregion [.constructor's.]

        /// <summary>
        /// Rebuilds linePen as a 2-pixel pen of a fixed color; Draw fills the bars with the series
        /// colors instead.
        /// </summary>
        public override void ThemeChanged()
        {
            this.linePen = new System.Drawing.Pen(System.Drawing.ColorTranslator.FromHtml("#BD9A1B"), 2);
        }

        #region [.implement IUsableInAutoscale.]
        /// <summary>
        /// Whether to use the series for autoscaling at all.
        /// </summary>

        public override bool UseInAutoscale
        {
            // Always reports true; the setter discards any assignment.
            get
            {
                return true;
            }
            set
            {
                // this property is readonly
            }
        }

        #endregion

        #region [.implement class IWindowablePlugin.]
        #region [.implement virtual class DockableChartElement method's.]

        /// <summary>
        /// The range comes only from Owner, with no fallback, so Owner has to be set before
        /// autoscaling.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            return this.Owner.FindMinMax(out min, out max, window);
        }

        /// <summary>
        /// Each group spans (Length - 1) bar widths plus one gap; index picks the group and level
        /// picks the column, counted from 1. Example with Rectangle.X 0, width 50, gap 5 and Length
        /// 3: index 0 level 1 gives -2.5 + 5 = 2.5, level 2 gives 52.5, and index 1 level 1 gives
        /// -2.5 + 105 + 5 = 107.5.
        /// </summary>
        protected virtual float GetX(int index, int level, float widthCandle, float widthBetweenCandles, ChartWindow window)
        {
            return this.Rectangle.X - widthBetweenCandles / 2.0f
                + ((this.Series.Length - 1) * widthCandle + widthBetweenCandles) * index
                + widthBetweenCandles
                + widthCandle * (level - 1);
        }

        #endregion [.implement virtual class DockableChartElement method's.]

        #region [.implement override class DockableChartElement method's.]

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!this.Visible)
            {
                return;
            }

            var lineSeries = this.BarSeriesData;
            if (lineSeries == null || lineSeries.Length == 0)
            {
                return;
            }

            var zeroRelativeY = (float)window.Scaler.PriceToValue(0);


            // Column 0 gets no bar, so Length - 1 bars plus a gap of gapPercent of one bar fill
            // BarWidth. Example: BarWidth 105, Length 3 and gap 10 give 105 / 2.1 = 50 per bar and
            // a 5-pixel gap.
            var widthCandle = (float)(window.BarWidth / (lineSeries.Length - 1 + (this.gapPercent / 100.0)));
            var distBetweenCandles = widthCandle * this.gapPercent / 100.0f;
            // A bar wider than maxBarWidth is capped, and the width lost across the group's bars
            // moves into the gap, so the span of each group stays the same.
            if (widthCandle > this.maxBarWidth)
            {
                distBetweenCandles = distBetweenCandles + (widthCandle - this.maxBarWidth) * (lineSeries.Length - 1);
                widthCandle = this.maxBarWidth;
            }
            // The cast truncates the bar width before doubling; the crosshair marker widens its
            // plot area to the left by this indent.
            window.LeftIndent = (int)widthCandle * 2;
            for (int i = 0; i < lineSeries.Count; i++)
            {
                for (int j = 1; j < lineSeries.Length; j++)
                {
                    var value = lineSeries.GetValue(i, j);
                    var y = (float)window.Scaler.PriceToValue(value);
                    var firstY = zeroRelativeY;
                    // For negative values the edges swap, so the rectangle starts one pixel past
                    // the zero line and reaches one pixel past the value's pixel.
                    if (value < 0)
                    {
                        firstY = y + 1;
                        y = zeroRelativeY + 1;
                    }
                    else if (value == 0)
                    {
                        y = firstY;
                    }
                    var height = firstY - y;

                    // A negative height from a nonzero value is flipped so FillRectangle still
                    // paints it; a zero value keeps height 0.
                    if (height < 1 && value != 0)
                    {
                        height = System.Math.Abs(height);
                    }

                    var x = this.GetX(i, j, widthCandle, distBetweenCandles, window);
                    // A new brush is created for each bar and is disposed after the fill.
                    using (var brush = new System.Drawing.SolidBrush(lineSeries.GetColor(j)))
                    {
                        gr.FillRectangle(brush, x, y, widthCandle, height);
                    }
                }
            }
        }

        #endregion [.implement override class DockableChartElement method's.]
        
        #endregion

        #region Fields

        protected internal int gapPercent;
        protected internal int maxBarWidth;
        protected internal Pen linePen;

        #endregion
    }
}
