using System.Collections.Generic;
using ChartData;
using Charting;

namespace ChartViews
{
    /// <summary>The cumulative P/L (or return) line of the performance charts, over trades or time.</summary>
    public class CumulativeChartView : ChartViewBase
    {
        private readonly SeriesCollection source;
        private string valueFormat = "0.00";
        private string valueTitle = string.Empty;

        public CumulativeChartView(SeriesCollection source)
        {
            this.source = source;
        }

        protected override IList<Series> Series
        {
            get { return source.Series; }
        }

        /// <summary>The number format of the values (money, or "#0.00 %" for returns).</summary>
        public void SetValueFormat(string format)
        {
            valueFormat = format;
            Invalidate();
        }

        /// <summary>The title of the value (cumulative P/L, or return).</summary>
        public void SetValueTitle(string title)
        {
            valueTitle = title ?? string.Empty;
            Invalidate();
        }

        protected override void DrawExtra(System.Drawing.Graphics gr, System.Drawing.Rectangle area)
        {
            IList<Series> series = Series;
            if (series.Count < 2 || series[1].Values.Count == 0)
                return;
            double last = series[1].Values[series[1].Values.Count - 1];
            using (System.Drawing.Brush text = new System.Drawing.SolidBrush(ForeColor))
                gr.DrawString(valueTitle + ": " + last.ToString(valueFormat), Font, text, area.Left, area.Top + Font.Height);
        }
    }
}
