using System.Collections.Generic;
using System.Drawing;

namespace ChartData
{
    /// <summary>
    /// One series of the performance chart views: a name, a colour and its values (a line or a set
    /// of bars), or one named value (a slice of the instruments' trade-count chart). The x values
    /// are those of the axis series (AxisSeries) that leads each list the views are given.
    /// </summary>
    public class ChartDataPoint
    {
        private readonly List<double> xValues = new List<double>();
        private readonly List<double> values;

        public ChartDataPoint()
        {
            values = new List<double>();
        }

        public ChartDataPoint(string name, Color color, List<double> values)
        {
            Name = name;
            Color = color;
            this.values = values ?? new List<double>();
        }

        public ChartDataPoint(string name, double value)
            : this(name, Color.Empty, new List<double> { value })
        {
        }

        public string Name { get; set; }

        public Color Color { get; set; }

        public List<double> Values
        {
            get { return values; }
        }

        /// <summary>The value of a one-value point (a slice of the count chart).</summary>
        public double Value
        {
            get { return values.Count > 0 ? values[0] : 0d; }
        }

        public List<double> GetXValues()
        {
            return xValues;
        }

        /// <summary>
        /// Takes over the other series' name, colour and values (the views' partial refresh keeps
        /// its series objects and copies the new data into them by index).
        /// </summary>
        public virtual void CopyDataFrom(ChartDataPoint other)
        {
            if (other == null || ReferenceEquals(other, this))
                return;
            Name = other.Name;
            Color = other.Color;
            values.Clear();
            values.AddRange(other.values);
            xValues.Clear();
            xValues.AddRange(other.xValues);
        }
    }
}
