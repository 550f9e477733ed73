/*
 * Limits the line renderer to the bars in view. The autoscale range and the plotted points both
 * come from rows around the window's visible range instead of the whole series.
 */
namespace Charting
{
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// A plugin that draws a line.
    /// </summary>
    public class VisibleLineSeriesRenderer : LineSeriesRenderer
    {
        #region [.override method's.]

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

            // Scans rows LastBar - VisibleBarCount through LastBar and skips any outside the
            // series. Example: LastBar 100 and VisibleBarCount 40 scan rows 60 to 100.
            int visibleBarFirst = window.LastBar - (int)window.VisibleBarCount; //label first visible
            int visibleBarLast = window.LastBar; //label last visible

            for (int i = visibleBarFirst; i <= visibleBarLast; i++)
            {
                if (i >= 0 && i < this.Series.Count)
                {
                    var y = this.Series.GetValue(i, this.lineIndex);
                    min = System.Math.Min(min, y);
                    max = System.Math.Max(max, y);
                }
            }

            return true;
        }

        protected override PointF[] GetPoints(ChartWindow window)
        {
            if (this.Series == null)
            {
                return new PointF[0];
            }
            var fpoints = new List<PointF>();

            int maxI = (int)window.VisibleBarCount; // amount of visible bars on window
            var visibleBarFirst = window.LastBar - maxI; //label first visible
            maxI = maxI + 1; //for drawing a good line we need count + 1
            
            
            // Adds the row before the first visible row, when that row is at least 0, and the row
            // after LastBar, so the line runs to the plot edges. Example: first row 60 and count
            // 40 take rows 59 to 101, limited to the series.
            for (int i = visibleBarFirst > 0 ? -1 : 0; i <= maxI; i++)
            {
                if (visibleBarFirst + i >= 0 && visibleBarFirst + i < this.Series.Count)
                {
                    fpoints.Add(GetPoint(visibleBarFirst + i, window));
                }

            }

            var pointArray = fpoints.ToArray();

            return pointArray;
        }

        #endregion [.override method's.]
    }
}
