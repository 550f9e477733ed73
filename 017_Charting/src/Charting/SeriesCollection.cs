/*
 * Holds an ordered list of Series and serves them by level through the interfaces it implements,
 * with Count taken from the first series. A DefaultValueFormatter is set up front and can be
 * replaced through Formatter; Dispose empties the list and drops the formatter.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Charting
{
    public class SeriesCollection : DataSeries, IValueSeries, ILevelPresenter, ILevelSeries, ISeriesHolder
    {
        // Series representation inside the indicators
        private List<Series> seriesList;

        // Series string to value formatter and converter
        protected ILevelFormatter formatter;

        public List<Series> Series
        {
            get { return seriesList; }
        }

        List<Series> ISeriesHolder.GetSeries()
        {
            return seriesList;
        }

        public Series this[int level]
        {
            get { return seriesList[level]; }
            set { seriesList[level] = value; }
        }

        public ILevelFormatter Formatter
        {
            get { return formatter; }
            set { formatter = value; }
        }

        public SeriesCollection()
        {
            seriesList = new List<Series>(1);
            // default formatter
            formatter = new DefaultValueFormatter();
        }

        public override void Dispose()
        {
            seriesList.Clear();
            // After Dispose, Formatter returns null until a new formatter is assigned.
            formatter = null;
        }

        /// <summary>
        /// Count of values in the first series.
        /// </summary>
        /// <value>The count.</value>
        public override int Count
        {
            // Only the first series' length counts, and an empty collection reports 0 instead of
            // throwing.
            get { return (seriesList.Count == 0) ? 0 : seriesList[0].Values.Count; }
        }

        public override int Length
        {
            get { return seriesList.Count; }
        }

        /// <summary>
        /// level selects the series and index the value within it, so level must be below Length
        /// and index below that series' value count.
        /// </summary>
        public override double GetValue(int index, int level)
        {
            return seriesList[level][index];
        }

        public virtual Color GetColor(int level)
        {
            return seriesList[level].Color;
        }

        public virtual string GetName(int level)
        {
            return Series[level].Name;
        }
    }
}
