/*
 * Supplies legend text, value text and per-level colours for chart series collections, and defines
 * two label-carrying series types. Each formatter class is both the SeriesCollection and its own
 * ILevelFormatter, because its constructor points Formatter at itself. The two colour-providing
 * formatters keep a static palette. Their static constructor builds it once and registers with the
 * theme provider, so the list is rebuilt on every theme change. Levels past the palette get a
 * colour computed from the level number. Labels are found by truncating the plotted double value
 * to an int index into a label or point list.
 */
using Charting;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Charting.Formatting
{
    public class PaletteLegendFormatter : SeriesCollection, ILevelFormatter
    {
        /// <summary>
        /// Shared by every instance and replaced as a whole by Reinitialize, which fills it with 24
        /// entries.
        /// </summary>
        private static IList<System.Drawing.Color> _Colors;

        #region Public Constructors

        public PaletteLegendFormatter()
        {
            Formatter = this;
        }

        #endregion Public Constructors

        /// <summary>
        /// Levels 0 to 23 read the palette; level must not be negative, since a negative level
        /// reaches the list indexer.
        /// </summary>
        public override System.Drawing.Color GetColor(int level)
        {
            // The multiplication is unchecked int arithmetic and may wrap; the colour is taken from
            // the result with its alpha byte forced to opaque.
            if (level >= _Colors.Count)
                return System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(123413124 * level * 75100));
            return _Colors[level];
        }

        /// <summary>
        /// The value is shown as already being a percentage and is not scaled: a series named A
        /// with value 12.5 gives A (12.50%) under a period decimal separator, and N2 also inserts
        /// group separators.
        /// </summary>
        public string FormatLegend(int level, double value)
        {
            return string.Format("{0} ({1:N2}%)", Series[level].Name, value);
        }

        /// <summary>
        /// Value text is identical to legend text.
        /// </summary>
        public string FormatValue(int level, double value)
        {
            return FormatLegend(level, value);
        }

        #region Private Static Constructors

        /// <summary>
        /// Runs before the class is first used, so _Colors is filled before any GetColor call.
        /// </summary>
        static PaletteLegendFormatter()
        {
            Reinitialize();
            ThemeProvider.GetInstance().AddThemeChangedHandler(Reinitialize);
        }

        private static void Reinitialize()
        {
            _Colors = new List<System.Drawing.Color>()
            {
                ColorTranslator.FromHtml("#DA0000"),
                ColorTranslator.FromHtml("#02DDE3"),
                ColorTranslator.FromHtml("#DA6E01"),
                ColorTranslator.FromHtml("#006FE3"),
                ColorTranslator.FromHtml("#DCDC00"),
                ColorTranslator.FromHtml("#0200E4"),
                ColorTranslator.FromHtml("#6DDC01"),
                ColorTranslator.FromHtml("#6E00E2"),
                ColorTranslator.FromHtml("#00DE01"),
                ColorTranslator.FromHtml("#DB00E0"),
                ColorTranslator.FromHtml("#01DD73"),
                ColorTranslator.FromHtml("#DA0070"),

                ColorTranslator.FromHtml("#79FFFF"),
                ColorTranslator.FromHtml("#FF7C82"),
                ColorTranslator.FromHtml("#79BEFF"),
                ColorTranslator.FromHtml("#FFBE81"),
                ColorTranslator.FromHtml("#797CFF"),
                ColorTranslator.FromHtml("#FFFF7D"),
                ColorTranslator.FromHtml("#BA7BFD"),
                ColorTranslator.FromHtml("#BDFF81"),
                ColorTranslator.FromHtml("#FE7CFF"),
                ColorTranslator.FromHtml("#77FF81"),
                ColorTranslator.FromHtml("#FE7BBF"),
                ColorTranslator.FromHtml("#7AFFC0"),
            };
        }

        #endregion Private Static Constructors
    }

    /// <summary>
    /// A DataSeries whose value text is the X label of a point chosen by index.
    /// </summary>
    public class IndexedLabelSeries : DataSeries
    {
        /// <summary>
        /// Set by the constructor; CreateSeries passes 0.
        /// </summary>
        public int seriesId;

        #region Public Constructors

        public IndexedLabelSeries(int id)
        {
            seriesId = id;
        }

        #endregion Public Constructors

        /// <summary>
        /// The value is truncated toward zero to pick the point, so 2.9 selects points[2], and with
        /// 3 points a value of 3 returns empty. A negative index or a null points list throws
        /// inside the try and also yields empty text.
        /// </summary>
        public override string FormatValue(int level, double value)
        {
            try
            {
                if (points.Count <= (int)value)
                {
                    return string.Empty;
                }
                return points[(int)value].XLabel;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Legend text is only the series name; value text depends on the series type.
    /// </summary>
    public class SeriesLegendFormatter : SeriesCollection, ILevelFormatter
    {
        #region Public Constructors

        public SeriesLegendFormatter()
        {
            Formatter = this;
        }

        #endregion Public Constructors

        public string FormatLegend(int level, double value)
        {
            return Series[level].Name;
        }

        /// <summary>
        /// For a TextSeries the value must truncate to a valid index into labels, because nothing
        /// here catches an out-of-range index. Other series format the raw double with the current
        /// culture.
        /// </summary>
        public virtual string FormatValue(int level, double value)
        {
            if (Series[level] is TextSeries)
                return ((TextSeries)Series[level]).labels[(int)value];
            return value.ToString();
        }
    }

    public class TextSeries : Series
    {
        public List<string> labels;

        public TextSeries()
        {
            labels = new List<string>();
        }

        /// <summary>
        /// Copies only the source labels past this series' current count: with 3 labels here and 5
        /// in the source, source labels 3 and 4 are appended.
        /// </summary>
        public override void AppendMissingValues(Series serie)
        {
            base.AppendMissingValues(serie);
            TextSeries pieDataItem = serie as TextSeries;
            // If the source has no more labels than this series, nothing is added.
            if (pieDataItem != null && pieDataItem.labels.Count > labels.Count)
                labels.AddRange(pieDataItem.labels.GetRange(labels.Count, pieDataItem.labels.Count - labels.Count));
        }
    }

    public class TextSeriesSettings : ValueSeries
    {
        public List<string> labels;

        /// <summary>
        /// labels starts empty rather than null, as in TextSeries.
        /// </summary>
        public TextSeriesSettings()
        {
            labels = new List<string>();
        }
    }

    /// <summary>
    /// Formats a population breakdown in which each series' first value is a count, and the legend
    /// shows that count with its share of the total.
    /// </summary>
    public class TradePopulationFormatter : SeriesCollection, ILevelFormatter
    {
        /// <summary>
        /// Nothing in this class adds entries; FormatLegend only reads them for the Other series.
        /// </summary>
        public List<KeyValuePair<string, int>> breakdown = new List<KeyValuePair<string, int>>();
        /// <summary>
        /// Same key that FormatLegend translates to recognise the Other series.
        /// </summary>
        public const string OtherLabelKey = "panel.PerformanceInfoCtrl.chartPnL.Other";
        private static IList<System.Drawing.Color> _colors;

        #region Public Constructors

        public TradePopulationFormatter()
        {
            Formatter = this;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Unlike PaletteLegendFormatter, this does not force the alpha: Color.FromArgb(int) takes
        /// alpha from the top byte of the wrapped product, so these colours may be partly or fully
        /// transparent.
        /// </summary>
        public override System.Drawing.Color GetColor(int level)
        {
            if (level >= _colors.Count)
                return System.Drawing.Color.FromArgb(123413124 * level * 75100);
            return _colors[level];
        }

        #endregion Public Methods

        #region Public Methods

        /// <summary>
        /// The share is value over the sum of every series' first value, so counts 30 and 10 give
        /// 30 / 40 * 100 = 75.00%. When the series name equals the translated Other key, the result
        /// has several lines, one per breakdown entry, each with its share of the same total.
        /// </summary>
        public string FormatLegend(int level, double value)
        {
            // Recomputed on each call; a zero sum makes the percentages non-finite.
            var sum = CalculatePopulationSum();
            var percent = value / sum * 100;
            var text = Series[level].Name + ": " + value.ToString("N0") + " (" + percent.ToString("N2") + "%)";
            if (string.Equals(Series[level].Name, Localizer.Translate("panel.PerformanceInfoCtrl.chartPnL.Other")))
            {
                var ttBuilder = new System.Text.StringBuilder();
                ttBuilder.AppendLine(text);

                foreach (var kvp in breakdown)
                {
                    // kvp.Value is an int but sum is a double, so the division is done in floating
                    // point.
                    percent = kvp.Value / sum * 100;
                    ttBuilder.AppendLine(kvp.Key + ": " + kvp.Value.ToString("N0") + " (" + percent.ToString("N2") + "%)");
                }

                return ttBuilder.ToString();
            }

            return text;
        }

        public string FormatValue(int level, double value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Reads Values[0] of each series, so every series needs at least one value.
        /// </summary>
        private double CalculatePopulationSum()
        {
            return Series.Sum(el => el.Values[0]);
        }

        #endregion Public Methods

        #region Private Static Constructors

        /// <summary>
        /// Fills _colors before any GetColor call and rebuilds it on every theme change.
        /// </summary>
        static TradePopulationFormatter()
        {
            Reinitialize();
            ThemeProvider.GetInstance().AddThemeChangedHandler(Reinitialize);
        }

        /// <summary>
        /// Reads 21 theme colours in order, so level n maps to colour n + 1; levels 21 and up fall
        /// back to the computed colour.
        /// </summary>
        private static void Reinitialize()
        {
            _colors = new List<System.Drawing.Color>();
            System.Drawing.Color color;

            color = default(System.Drawing.Color);
            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor1;
            _colors.Add(color);
            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor2;
            _colors.Add(color);

            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor3;
            _colors.Add(color);
            
            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor4;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor5;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor6;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor7;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor8;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor9;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor10;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor11;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor12;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor13;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor14;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor15;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor16;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor17;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor18;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor19;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor20;
            _colors.Add(color);


            color = ThemeProvider.GetInstance().CurrentTheme.Colors.AccountPerformance_TradePopulationSerieColor21;
            _colors.Add(color);
        }

        #endregion Private Static Constructors
    }
}
