/*
 * Builds fixed demo data sets as SeriesCollection objects with colours and value formatters. The
 * pie and gross/net samples are wrapped in chart models. Each method is independent and builds new
 * collections on every call.
 */
using System;
using System.Drawing;
using System.Linq;
using Reporting;

namespace Charting
{
    /// <summary>
    /// Builds sample charts with design settings
    /// </summary>
    public class SampleChartFactory
    {
        /// <summary>
        /// Sample pie chart
        /// </summary>
        /// <returns></returns>
        public static ChartModel CreatePieSample()
        {
            SeriesCollection p = new SeriesCollection();

            p.Series.Add(new Series("A/B", Color.Blue, new double[] { 12 }));
            p.Series.Add(new Series("B/C", Color.Red, new double[] { 32 }));
            p.Series.Add(new Series("C/D", Color.Green, new double[] { 9 }));
            p.Series.Add(new Series("D/E", Color.Yellow, new double[] { 25 }));
            p.Series.Add(new Series("E/F", Color.Violet, new double[] { 38 }));

            // The label shows the series name, its value and its share of the total of every
            // series' first value, rounded to two decimals. With the values above the total is
            // 116, so B/C reads 32 (27.59%).
            p.Formatter = new DelegateValueFormatter((level, value) => { return string.Format("{0}: {1} ({2}%)", p[level].Name, value, Math.Round(value * 100 / p.Series.Sum(x => x.Values[0]), 2)); });

            return new PieChartModel(p);
        }

        /// <summary>
        /// Sample balance and volume data
        /// </summary>
        /// <returns></returns>
        public static ChartModel CreateBalanceVolumeSample()
        {
            SeriesCollection p = new SeriesCollection();

            p.Series.Add(new Series("", Color.Empty));
            p.Series.Add(new Series("Balance", Color.Red));
            p.Series.Add(new Series("Volume", Color.Blue));

            // The unnamed first series holds 25 to 74; Balance runs from 5 to 54 and Volume from 2
            // to 51.
            for (int i = 0; i < 50; i++)
            {
                p[0].Values.Add(25 + i);
                p[1].Values.Add(5 + i);
                p[2].Values.Add((i + 2));
            }

            // The two delegates return the series name and the value's text, so this formatter
            // ignores the value for the name part.
            p.Formatter = new DelegateValueFormatter((i, value) => { return p[i].Name; }, (i, value) => { return value.ToString(); });

            return null;
        }

        /// <summary>
        /// Sample gross and net bar chart
        /// </summary>
        /// <returns></returns>
        public static ChartModel CreateGrossNetSample()
        {
            SeriesCollection p = new SeriesCollection();

            p.Series.Add(new Series("", Color.Empty));
            p.Series.Add(new Series("Gross", Color.Yellow));
            p.Series.Add(new Series("Net", Color.Red));

            // The tiny step keeps all values near zero: at i = 14 both Gross and Net are about
            // 1.4E-06, and the two series hold equal values.
            double Xp_ = 0.0000001;

            for (int i = 0; i < 15; i++)
            {
                // The unnamed first series holds the indexes 0 to 14.
                p[0].Values.Add(i);
                double val = Xp_ * i;
                p[1].Values.Add(val);
                p[2].Values.Add(val);
            }


            p.Formatter = new DelegateValueFormatter((i, value) => { return p[i].Name; }, (i, value) => { return value.ToString(); });

            return new BarChartModel(p);
        }
    }

}
