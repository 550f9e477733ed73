/*
 * Draws one line per entry of a dictionary of timestamped value histories, on a shared time axis
 * with one slot per second. The span runs from the earliest to the latest timestamp of all
 * histories. LoadHistory drops the old lines and builds new ones. It fills gaps by carrying the
 * last value forward, rebinds the time and value axes, picks the visible range and sets
 * renderState.IsDirty. The constructor swaps in a NumericAxis and left and bottom axis labels, and
 * removes the navigator. MarkNoData and LoadHistory set the flag that HasCorrectData reports.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.Charts;
using AdvancedCharts;
using App.Charting;
using Charting;
using DrawingEnums;
using Localization;
using ad;

namespace AdvancedChart
{
    [ChartName("AdvancedEvolutionInTimeChart")]
    public class EvolutionInTimeChart : AdvancedChartControl
    {
        /// <summary>
        /// Set by LoadHistory and MarkNoData and read through HasCorrectData.
        /// </summary>
        private bool hasData;

        public EvolutionInTimeChart()
            : base(null)
        {
            // The old axis is removed before its replacement is added, so the plate holds only the
            // NumericAxis, which prints raw numbers.
            mainPlate.Elements.Remove(valueAxis);
            valueAxis = new NumericAxis(scaleTheme);
            valueAxis.Docking = DockStyle.Left;
            mainPlate.Elements.Add(valueAxis);

            // The x label is not placed on mainPlate; it is only registered below as one of
            // mainWindow's label elements.
            xAxisLabel = new AxisLabel();
            xAxisLabel.Size = new Size(0, 12);
            xAxisLabel.Docking = DockStyle.Bottom;
            xAxisLabel.TextAlignment = ContentAlignment.TopRight;
            xAxisLabel.ShowBorder = false;

            mainPlate.Elements.Remove(yAxisLabel);
            yAxisLabel = new AxisLabel();
            yAxisLabel.Docking = DockStyle.Left;
            yAxisLabel.TextAlignment = ContentAlignment.TopLeft;
            yAxisLabel.ShowTicks = false;
            yAxisLabel.ShowBorder = false;
            mainPlate.Elements.Add(yAxisLabel);

            mainWindow.LabelElements.Add(yAxisLabel);
            mainWindow.LabelElements.Add(xAxisLabel);
            mainWindow.ShowLabels = true;

            // The navigator is disposed as well as removed, because this chart never shows it
            // again.
            mainPlate.Elements.Remove(navigator);
            navigator.Dispose();

            // Starts with the same empty range that CreateEmptyRange builds.
            mainWindow.Range = new ChartAxisRange(new List<PriceSeries> { new PriceSeries() }, mainWindow);
        }

        protected override void InitWindows()
        {
            base.InitWindows();
            // The base class creates infoElement in InitWindows, so it can only be removed after
            // base.InitWindows returns.
            mainWindow.Elements.Remove(infoElement);
        }

        public void MarkNoData()
        {
            hasData = false;
            renderState.IsDirty = true;
        }

        public void LoadHistory(ConcurrentDictionary<string, ColorAndHistoryPair> historyList)
        {
            // Provisional: this is reset to false further down when every history turns out to be
            // null or empty.
            hasData = historyList.Count > 0;
            List<PriceSeries> seriesList = new List<PriceSeries>();
            // Each load creates a new Pen per line, so the previous pens are disposed before their
            // lines are dropped.
            foreach (LineSeries oldLine in mainPlate.Elements.OfType<LineSeries>())
                oldLine.LinePen?.Dispose();
            mainPlate.Elements.RemoveAll(element => element is LineSeries);

            bool onlyTwoPoints = true;
            bool allZero = true;
            // Both bounds start at zero, so the computed range always contains zero: values from 5
            // to 8 give min 0 and max 8.
            double maxValue = 0d;
            double minValue = 0d;

            if (historyList.Count > 0)
            {
                List<ColorAndHistoryPair> filledPairs = new List<ColorAndHistoryPair>();
                DateTime start = DateTime.MaxValue;
                DateTime end = DateTime.MinValue;

                foreach (KeyValuePair<string, ColorAndHistoryPair> entry in historyList)
                {
                    if (entry.Value.history != null && entry.Value.history.Count > 0)
                    {
                        DateTime first = entry.Value.history.Keys.Min();
                        DateTime last = entry.Value.history.Keys.Max();
                        start = new DateTime(Math.Min(start.Ticks, first.Ticks));
                        end = new DateTime(Math.Max(end.Ticks, last.Ticks));
                        filledPairs.Add(entry.Value);
                    }
                }

                // One slot per whole second, both ends included, and at least two. For example,
                // 10:00:00 to 10:00:05 gives 6 slots, and a single timestamp gives 2. The count is
                // used only when some history has points.
                int pointsCount = Math.Max((int)(end - start).TotalSeconds + 1, 2);
                // onlyTwoPoints stays true for spans under two seconds, since the span is
                // truncated to whole seconds.
                if (pointsCount != 2)
                    onlyTwoPoints = false;

                foreach (ColorAndHistoryPair pair in filledPairs)
                {
                    if (pair.history == null || pair.history.Count == 0)
                        continue;

                    EmptySeries series = new EmptySeries();
                    for (int index = 0; index < pointsCount; index++)
                    {
                        // Start's ticks count from year 1, so the hh:mm:ss format shows the time
                        // of day for start plus index seconds. For example, a start of 14:03:58
                        // with index 3 gives "14:04:01".
                        TimeSpan time = new TimeSpan(start.Ticks + TimeSpan.TicksPerSecond * index);
                        // double.MaxValue marks a slot that no sample has filled yet.
                        series.Points.Add(new HistoryPoint(index, time.ToString("hh\\:mm\\:ss"), double.MaxValue, 0.ToString()));
                    }

                    foreach (KeyValuePair<DateTime, double> historyItem in pair.history)
                    {
                        // Samples go into the whole second they fall in, so start+2.7s lands in
                        // slot 2, and a later sample for the same slot overwrites an earlier one.
                        int position = (int)(historyItem.Key - start).TotalSeconds;
                        if (position >= series.Points.Count)
                            break;
                        series.Points[position].Value = historyItem.Value;
                        series.Points[position].Text = historyItem.Value.ToString();
                    }

                    // Forward fill: an empty slot copies the previous slot's value and text, and
                    // an empty first slot becomes 0. With samples 5 in slot 0 and 7 in slot 3, the
                    // result is 5, 5, 5, 7.
                    for (int index = 0; index < series.Count; index++)
                    {
                        HistoryPoint point = series.Points[index];
                        if (point.Value == double.MaxValue)
                        {
                            if (index == 0)
                            {
                                point.Value = 0d;
                            }
                            else
                            {
                                point.Value = series.Points[index - 1].Value;
                                point.Text = series.Points[index - 1].Text;
                            }
                        }
                        // allZero and the bounds are tracked across all series, not per series.
                        if (point.Value != 0d)
                            allZero = false;
                        maxValue = Math.Max(maxValue, point.Value);
                        minValue = Math.Min(minValue, point.Value);
                    }

                    seriesList.Add(series);

                    LineSeries line = new LineSeries(series);
                    line.LinePen = new Pen(pair.color);

                    // Every series has the same start and slot count, so these labels are
                    // identical for every series; the container set on the last pass is the one
                    // kept.
                    ChartDataSet dataSet = new ChartDataSet();
                    foreach (HistoryPoint point in series.Points)
                    {
                        dataSet.Indexes.Add(point.Index);
                        dataSet.Labels.Add(point.Time);
                    }
                    ChartDataContainer container = new ChartDataContainer();
                    container.Sets.Add(dataSet);
                    timeAxis.DataSource = container;

                    foreach (ChartElement element in mainWindow.Elements)
                        BindSeries(element, series);

                    mainPlate.Elements.Add(line);
                    // The scaler and data source are replaced on each pass, so the value axis ends
                    // up bound to the last series.
                    valueAxis.Scaler = new PercentScaler(series);
                    valueAxis.DataSource = series;
                }

                // The dictionary had entries, but none of them had points.
                if (filledPairs.Count == 0)
                {
                    mainWindow.Range = CreateEmptyRange();
                    hasData = false;
                }
                else if (onlyTwoPoints | allZero)
                {
                    double upperMargin = Math.Max(maxValue * 0.1, 10d);
                    double lowerMargin = Math.Min(minValue * 0.1, -10d);
                    mainWindow.Range = new ChartAxisRange(0d, allZero ? pointsCount - 1 : 1, minValue + lowerMargin, maxValue + upperMargin, mainWindow);
                }
                else
                {
                    // Otherwise the range is derived from all the built series.
                    mainWindow.Range = new ChartAxisRange(seriesList, mainWindow);
                }
            }
            else
            {
                mainWindow.Range = CreateEmptyRange();
            }
            renderState.IsDirty = true;
        }

        public ChartAxisRange CreateEmptyRange()
        {
            // A range over one PriceSeries with no points; it is used both at construction and
            // whenever there is nothing to plot.
            return new ChartAxisRange(new List<PriceSeries> { new PriceSeries() }, mainWindow);
        }

        public override void Localize()
        {
            base.Localize();
            xAxisLabel.Text = Localizer.GetString("evolutionInTimeChart.xAxis.label");
            yAxisLabel.Text = Localizer.GetString("evolutionInTimeChart.yAxis.label");
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            renderState.IsDirty = true;
            // The scale theme is notified after the base handler; the null check skips a missing
            // theme.
            scaleTheme?.ThemeChanged();
        }

        public override bool HasCorrectData
        {
            get { return hasData; }
        }
    }
}
