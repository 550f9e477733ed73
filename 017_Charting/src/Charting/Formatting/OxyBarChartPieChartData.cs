/*
 * Adapts a list of X/Y points to the chart's series interfaces, and the series acts as its own
 * presenter and formatter with one colour for all levels. GetValue exposes two levels, X at 0 and
 * Y at 1, and returns 0 for any out-of-range index or level. CreateSeries turns option series data
 * into IndexedLabelSeries instances, one per input series, and keeps each point's x label.
 */
using Charting;
using System.Collections.Generic;
using System.Drawing;

namespace Charting.Formatting
{
    public class DataSeries : global::Charting.DataSeries, IValueSeries, ILevelPresenter, ILevelSeries, ILevelFormatter
    {
        public List<DataPoint> points;
        public string name;
        public Color color;

        public DataSeries()
        {
            name = string.Empty;
            color = Color.Pink;
            points = new List<DataPoint>();
        }

        /// <summary>
        /// Bounds are checked first, so a bad index or level returns 0 instead of throwing; level 1
        /// of point 4 gives points[4].Y.
        /// </summary>
        public override double GetValue(int index, int level)
        {
            if (index >= Count || index < 0 || level >= Length || level < 0)
                return 0;

            switch (level)
            {
                case 0:
                    return points[index].X;
                case 1:
                    return points[index].Y;
            }

            return 0;
        }

        public override int Count
        {
            get
            {
                return points.Count;
            }
        }

        public override int Length
        {
            get
            {
                return 2;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            points = null;
        }

        /// <summary>
        /// Returns the same colour for every level, which is Pink until a caller sets color.
        /// </summary>
        public Color GetColor(int level)
        {
            return color;
        }

        public ILevelFormatter Formatter
        {
            get { return this; }
        }

        public string FormatLegend(int level, double value)
        {
            return value.ToString();
        }

        public virtual string FormatValue(int level, double value)
        {
            return value.ToString();
        }

        /// <summary>
        /// A null list gives an empty list, not null. Each point keeps x, its x label and y, and
        /// its y label stays null.
        /// </summary>
        public static List<global::Charting.DataSeries> CreateSeries(List<OptionSeriesData> optionSeries)
        {
            List<global::Charting.DataSeries> charts = new List<global::Charting.DataSeries>();

            if (optionSeries == null)
                return charts;

            foreach (OptionSeriesData serie in optionSeries)
            {
                IndexedLabelSeries pieChartData = new IndexedLabelSeries(0);
                foreach (OptionSeriesPoint point in serie.Points)
                {
                    pieChartData.points.Add(new DataPoint(point.x, point.xStr, point.y, null));
                }
                charts.Add(pieChartData);
            }

            return charts;
        }
    }

    public class DataPoint
    {
        public double X;
        public double Y;
        public string XLabel;
        public string YLabel;

        public DataPoint(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public DataPoint(double x, string xStr, double y, string yStr)
            : this(x, y)
        {
            this.XLabel = xStr;
            this.YLabel = yStr;
        }
    }
}
