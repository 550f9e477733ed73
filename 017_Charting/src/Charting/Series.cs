using System.Collections.Generic;
using System.Drawing;

namespace Charting
{
    /// <summary>
    /// Serie representation structure. This structure encapsulates name, color and values of Serie.
    /// </summary>
    public class Series
    {
        // Series name
        protected string name;
        // Output color
        private Color color;
        // list of doubles
        protected List<double> values;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public List<double> Values
        {
            get { return values; }
        }

        public double this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        public Series()
        {
            name = "";
            values = new List<double>();
        }

        public Series(string name, double value)
        {
            this.name = name;
            // color derived from the hash code
            color = Color.FromArgb(123413124 * GetHashCode() * 75100);
            values = new List<double>();
            values.Add(value);
        }

        public Series(string name, Color color)
        {
            this.name = name;
            this.color = color;
            values = new List<double>();
        }

        /// <summary>
        /// The values are copied into a new list, so later changes to the source do not reach this
        /// series.
        /// </summary>
        public Series(string name, Color color, IEnumerable<double> values)
            : this(name, color)
        {
            this.values.AddRange(values);
        }

        /// <summary>
        /// Takes over the other series' name, colour and values (a partial refresh keeps its series
        /// objects and copies the new data into them).
        /// </summary>
        public virtual void CopyDataFrom(Series serie)
        {
            name = serie.name;
            color = serie.color;
            values.Clear();
            values.AddRange(serie.values);
        }

        public virtual void AppendMissingValues(Series serie)
        {
            // Copies only the tail of the given series beyond this series' current length. The
            // given series must hold at least as many values, otherwise GetRange throws.
            Values.AddRange(serie.Values.GetRange(Values.Count, serie.Values.Count - Values.Count));
        }
    }
}
