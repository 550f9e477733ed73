/*
 * Draws one column of the series, chosen by LineIndex, as a polyline through the points GetPoints
 * returns. For autoscaling it supplies that column's min and max over all rows, unless an owner
 * element provides the range.
 */
namespace Charting
{
    using System.Drawing;

    /// <summary>
    /// A plugin that draws a line.
    /// </summary>
    public partial class LineSeriesRenderer : DockableChartElement

    {
        public int LineIndex
        {
            get
            {
                return this.lineIndex;
            }
            set
            {
                this.lineIndex = value;
            }
        }

        public DataSeries LineSeriesData
        {
            get
            {
                return (DataSeries)this.Series;
            }
        }


        public LineSeriesRenderer()
        {
            this.ThemeChanged();
            // Column 1 is the default; the int constructor sets its own column after this runs.
            this.LineIndex = 1;
        }

        public LineSeriesRenderer(int line) : this()
        {
            this.LineIndex = line;
        }

        public override bool UseInAutoscale
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Scans every row, not just the visible ones, and returns false with min above max when
        /// there is no data. Example: values 3, -1 and 5 give min -1 and max 5.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow window)
        {
            if (this.Owner != null)
            {
                return this.Owner.FindMinMax(out min, out max, window);
            }
            min = double.MaxValue;
            max = double.MinValue;

            if (this.Series == null || this.Series.Count == 0 || this.Series.Length == 0)
            {
                return false;
            }

            var lastIndex = this.Series.Count;
            for (int i = 0; i < lastIndex; i++)
            {
                var y = this.Series.GetValue(i, this.lineIndex);

                min = System.Math.Min(min, y);
                max = System.Math.Max(max, y);
            }

            return true;
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!this.Visible)
            {
                return;
            }

            var lineSeries = this.LineSeriesData;
            if (lineSeries == null || lineSeries.Count == 0 || window.BarWidth == 0 || window.YScale == 0)
            {
                return;
            }

            // The pen takes the line column's color and is disposed once the points are drawn.
            using (var pen = new System.Drawing.Pen(lineSeries.GetColor(this.lineIndex)))
            {
                PointF[] points = GetPoints(window);
                // DrawLines needs at least two points, so a lone point is drawn as a zero-length line.
                // An empty array draws nothing.
                if (points.Length == 0)
                {
                    return;
                }

                if (points.Length == 1)
                {
                    gr.DrawLine(pen, points[0], points[0]);
                    return;
                }

                gr.DrawLines(pen, points);
            }
        }

        #region Fields

        /// <summary>
        /// Column read by FindMinMax and by Draw for the pen color; it defaults to 1.
        /// </summary>
        protected internal int lineIndex;

        #endregion
    }
}
