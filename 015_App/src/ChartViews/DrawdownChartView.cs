using System.Collections.Generic;
using System.Drawing;
using ChartData;
using Charting;

namespace ChartViews
{
    /// <summary>The drawdowns line of the performance charts, with the largest and the average drawdown.</summary>
    public class DrawdownChartView : ChartViewBase
    {
        private readonly SeriesCollection source;
        private double maxDrawdown;
        private double maxDrawdownPercent;
        private double averageDrawdown;
        private double averageDrawdownPercent;

        public DrawdownChartView(SeriesCollection source)
        {
            this.source = source;
        }

        protected override IList<Series> Series
        {
            get { return source.Series; }
        }

        /// <summary>The largest drawdown and its percentage (the selection is the instruments shown).</summary>
        public void SetMaxDrawdown(double[] selection, double value, double percent)
        {
            maxDrawdown = value;
            maxDrawdownPercent = percent;
            Invalidate();
        }

        public void SetAverageDrawdown(double value, double percent)
        {
            averageDrawdown = value;
            averageDrawdownPercent = percent;
            Invalidate();
        }

        protected override void DrawExtra(Graphics gr, Rectangle area)
        {
            using (Brush text = new SolidBrush(ForeColor))
            {
                gr.DrawString("Max: " + maxDrawdown.ToString("0.00") + " (" + maxDrawdownPercent.ToString("0.00") + " %)", Font, text, area.Left, area.Top + Font.Height);
                gr.DrawString("Avg: " + averageDrawdown.ToString("0.00") + " (" + averageDrawdownPercent.ToString("0.00") + " %)", Font, text, area.Left, area.Top + 2 * Font.Height);
            }
        }
    }
}
