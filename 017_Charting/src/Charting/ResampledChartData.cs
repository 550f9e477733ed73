/*
 * Wraps a list of value series for indicators and can resample them into coarser buckets.
 * Aggregate fills each series' Values2 from its raw Values, and Count then reports that resampled
 * length; a bucket size of one or less drops Values2 again. The instance is set as its own
 * formatter, so text series are shown as labels.
 */
using System.Collections.Generic;
using System.Drawing;
using Charting.Formatting;

namespace Charting
{
    /// <summary>
    /// Abstraction layer between series and indicators.
    /// </summary>
    public class ResampledChartData : SeriesLegendFormatter
    {
        // Series representation inside the indicators
        protected List<ValueSeries> series;

        /// <summary>
        /// Gets the series.
        /// </summary>
        /// <value>The series.</value>
        public List<ValueSeries> Series2
        {
            get { return series; }
        }

        public ValueSeries this[int level]
        {
            get { return series[level]; }
            set { series[level] = value; }
        }

        public ResampledChartData()
        {
            series = new List<ValueSeries>(1);
            formatter = this;
        }

        /// <summary>
        /// Count of input data. Uses the aggregated values when they are present, otherwise the raw values.
        /// </summary>
        /// <value>The count.</value>
        public override int Count
        {
            // Only the first series decides the count, and a null or empty Values2 falls back to
            // the raw Values, which is how clearing the aggregation restores the raw length.
            get { return (series.Count == 0) ? 0 : (series[0].Values2 == null || series[0].Values2.Count == 0 ? series[0].Values.Count : series[0].Values2.Count); }
        }

        public override void Dispose()
        {
            series.Clear();
            formatter = null;
        }

        public override int Length
        {
            get { return series.Count; }
        }

        public override double GetValue
            (int index, int level)
        {
            return series[level][index];
        }

        public override Color GetColor(int level)
        {
            return series[level].Color;
        }

        public void Aggregate(int tradesInPx)
        {
            double gro;
            int granularity;

            // One or fewer raw values per bucket means no resampling, so every Values2 is set to
            // null.
            if (tradesInPx <= 1)
            {
                for (int i = 0; i < series.Count; i++)
                {
                    if (series[i].Values2 != null)
                    {
                        series[i].Values2.Clear();
                        series[i].Values2 = null;
                    }
                }

                return;
            }


            // Needs at least four series, each with at least one raw value, because Values[0] is
            // read for every series and the tail step below indexes series 1, 2 and 3.
            for (int serie = 0; serie < series.Count; serie++)
            {
                if (series[serie].Values2 != null)
                {
                    series[serie].Values2.Clear();
                } else
                {
                    series[serie].Values2 = new List<double>();
                }

                series[serie].Values2.Add(series[serie].Values[0]);

                // Example: with 10 raw values and tradesInPx 3, i takes the values 1, 4 and 7. That
                // gives the buckets [1..3], [4..6] and [7..9], so Values2 holds 4 entries.
                for (int i = 1; i <= series[serie].Values.Count - tradesInPx; i += tradesInPx)
                {
                    // Series 0, 1 and 3 keep the last raw value of each bucket; every other series
                    // gets the sum of the bucket.
                    if (serie == 0 || serie == 1 || serie == 3)
                    {
                        series[serie].Values2.Add(series[serie].Values[i + tradesInPx - 1]);
                    } else
                    {
                        double vol = 0;

                        for (int j = 0; j < tradesInPx; j++)
                        {
                            vol += series[serie].Values[i + j];
                        }

                        series[serie].Values2.Add(vol);
                    }
                }
            }


            gro = 0;
            // Counts raw values after index 0 left out of a full bucket. Example: 11 values with
            // tradesInPx 3 gives 10 % 3 = 1, so only index 10 is added to the last entry of series
            // 2.
            granularity = (series[0].Values.Count - 1) % tradesInPx;

            for (int i = series[0].Values.Count - granularity; i < series[0].Values.Count; i++)
            {
                gro += series[2].Values[i];
            }

            series[2].Values2[series[2].Values2.Count - 1] += gro;

            // Series 1 and 3 end on the final raw value, but series 0 keeps the last value of the
            // last full bucket.
            series[1].Values2[series[1].Values2.Count - 1] = series[1].Values[series[1].Values.Count - 1]; // highest
            series[3].Values2[series[3].Values2.Count - 1] = series[3].Values[series[3].Values.Count - 1]; // lowest
        }


        public override string FormatValue(int level, double value)
        {
            if (Series2[level] is TextSeriesSettings)
            {
                var ser = Series2[level] as TextSeriesSettings;
                // The value is cast to int and used as a label index, so it must be a whole number
                // within the label list.
                return ser.labels[(int)value];
            }

            return value.ToString();
        }
    }
}
