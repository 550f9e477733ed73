/*
 * Draws several time histories as line series on a shared X axis with one slot per second, a plain
 * numeric Y axis and text axis labels. The constructor replaces the base value axis and Y label
 * with its own, adds an X label, and removes the zoom button; InitWindows also removes the cursor
 * info window. LoadHistory finds the common time range of all non-empty histories and lays each
 * history onto the per-second slots. It fills gaps by carrying the previous value forward, then
 * replaces the line renderers and picks the viewport. HasData is set there and cleared by
 * ClearDataFlag, and HasCorrectData reports it.
 */
using AdvancedCharts;
using Charting;
using ChartStyles;
using com.TalnoNor.Trading.Charts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TooltipTypes;

namespace Charting2
{
	/// <summary>
	/// Расширение стандартного графика входящих данных.
	/// </summary>
	[DisplayComponent("AdvancedEvolutionInTimeChart")]
	public partial class AdvancedEvolutionInTimeChart : XYAxlesChart
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
		public AdvancedEvolutionInTimeChart() : base(null)
		{
			// Remove default value axis
			MainLayer.Elements.Remove(ValueAxis);
			// Add custom y-axis
			ValueAxis = new PlainValueAxis(ScaleSettings);
			// The replacement axis is docked left and added back to MainLayer, taking the place of
			// the removed default axis.
			ValueAxis.Docking = DockStyle.Left;
			MainLayer.Elements.Add(ValueAxis);

			// Add x-axis
			XAxisLabel = new ChartTextLabel();
			// Fixed 12-pixel height, docked along the bottom and pinned so it cannot be moved.
			XAxisLabel.Size = new Size(0, 12);
			XAxisLabel.Docking = DockStyle.Bottom;
			XAxisLabel.LabelAlignment = ContentAlignment.TopRight;
			XAxisLabel.IsMovable = false;

			// Add y-axis
			MainLayer.Elements.Remove(YAxisLabel);
			// The previous YAxisLabel was removed from MainLayer just above, so only this new
			// instance ends up in the element list.
			YAxisLabel = new ChartTextLabel();
			YAxisLabel.Docking = DockStyle.Left;
			YAxisLabel.LabelAlignment = ContentAlignment.TopLeft;
			YAxisLabel.IsSelectable = false;
			YAxisLabel.IsMovable = false;

			MainLayer.Elements.Add(YAxisLabel);
			// Both labels are registered as PlotWindow renderers, and LabelsEnabled turns label
			// drawing on; XAxisLabel is added only here, not to MainLayer.
			PlotWindow.Renderers.Add(YAxisLabel);
			PlotWindow.Renderers.Add(XAxisLabel);
			PlotWindow.LabelsEnabled = true;

			// Remove zoom button
			MainLayer.Elements.Remove(ZoomButton);
			// Disposed right after removal, so ZoomButton must not be used after the constructor.
			ZoomButton.Dispose();
			
			// Create new viewport
			PlotWindow.Viewport = new ChartSeriesSet(new List<ChartSeries> { 
				new ChartSeries()
			}, PlotWindow);
		}

		/// <summary>
		/// Инициализация графических окон
		/// </summary>
		protected override void InitWindows()
		{
			base.InitWindows();
			// Runs after base.InitWindows, so the window list the base built ends up without
			// CursorInfoWindow.
			PlotWindow.Windows.Remove(CursorInfoWindow);
		}

		/// <summary>
		/// Стереть график.
		/// </summary>
		public void ClearDataFlag()
		{
			// Only the flag and the redraw request change; the series and viewport from the last
			// LoadHistory remain until the next load.
			HasData = false;
			RenderState.IsDirty = true;
		}

		/// <summary>
		/// Загрузить график
		/// </summary>
		/// <param name="historyList">Данные, которые отображаются на графике</param>
		public void LoadHistory(ConcurrentDictionary<string, ColorAndHistoryPair> historyList)
        {
            // HasData is first taken from the raw entry count and later forced back to false if no
            // entry has a non-empty history.
            HasData = historyList.Count > 0;
            List<ChartSeries> longNaturalAreas = new List<ChartSeries>();

			// clear all instruments
			foreach (var oldSeries in MainLayer.Elements.OfType<App.CumulativeCharts.LineSeriesRenderer>())
			{
				oldSeries.Pen?.Dispose();
			}
			MainLayer.Elements.RemoveAll(x => x is App.CumulativeCharts.LineSeriesRenderer);

			// These flags and the Y range drive the viewport choice after the loop; minY and maxY
			// start at 0, so the range always includes zero.
			bool isMinAndMaxYEqual = true;
            bool isAllValuesIsZero = true;
			double maxY = 0.0;
			double minY = 0.0;

			if (historyList.Count > 0)
			{
				List<ColorAndHistoryPair> histories = new List<ColorAndHistoryPair>();
				DateTime min = DateTime.MaxValue;
				DateTime max = DateTime.MinValue;

				// Find min and max time of all series
				foreach (var sourcePair in historyList)
				{
					// Only histories with entries join the histories list and the time range; null
					// or empty ones are skipped.
					if (sourcePair.Value.history != null && sourcePair.Value.history.Count > 0)
					{
						var localMin = sourcePair.Value.history.Keys.Min();
						var localMax = sourcePair.Value.history.Keys.Max();

						// Comparing Ticks yields the earliest and latest timestamp across all kept
						// histories.
						min = new DateTime(Math.Min(min.Ticks, localMin.Ticks));
						max = new DateTime(Math.Max(max.Ticks, localMax.Ticks));

						histories.Add(sourcePair.Value);
					}
				}

				// Get number of elements in serie (at least 2 for normal mapping)
				int count = Math.Max((int)(max - min).TotalSeconds + 1, 2);
                // count is one slot per whole second of the span, with a minimum of 2. A span of
                // 5.4 s gives (int)5.4 + 1 = 6 slots. Any span under 2 s gives 2, and only then
                // does isMinAndMaxYEqual stay true.
                if (count != 2)
                {
                    isMinAndMaxYEqual = false;
                }
				
				// Fill source
				foreach (var currentPair in histories)
				{
					if (currentPair.history.Count == 0 || currentPair.history == null)
					{
						continue;
					}

					HistoryTable source = new HistoryTable();

					// One row per second starting at min; double.MaxValue marks a slot that has no
					// sample yet.
					for (int i = 0; i < count; i++)
					{
						// 10,000,000 ticks is one second, and the hh:mm:ss text is the time of day
						// of min plus i seconds: min 10:00:00 with i = 3 gives 10:00:03.
						var currentTime = new TimeSpan(min.Ticks + 10000000L * i);
						var element = new HistoryRow(i, currentTime.ToString(@"hh\:mm\:ss"), double.MaxValue, 0.ToString());
						source.Items.Add(element);
					}

					foreach (var pair in currentPair.history)
					{
						// A sample goes to the slot for its whole seconds after min: 10:00:03.7
						// with min 10:00:00 lands in slot 3. When two samples share a second, the
						// one enumerated later wins. The loop stops at the first key whose slot is
						// past the end.
						int posIndex = (int)(pair.Key - min).TotalSeconds;
						if (posIndex >= source.Items.Count)
						{
							break;
						}

						source.Items[posIndex].DataY = pair.Value;
						source.Items[posIndex].YValue = pair.Value.ToString();
					}

					// Set missing values from left to right
					for (int i = 0; i < source.Count; i++)
					{
						// Gaps are filled left to right. A gap in slot 0 becomes 0.0 with its text
						// left at "0", and any later gap copies the previous slot's value and
						// text. Samples 5 in slot 1 and 7 in slot 3 give 0, 5, 5, 7.
						if (source.Items[i].DataY == double.MaxValue)
						{
							if (i == 0)
							{
								source.Items[i].DataY = 0.0;
							}
							else
							{
								source.Items[i].DataY = source.Items[i - 1].DataY;
								source.Items[i].YValue = source.Items[i - 1].YValue;
							}
						}
						if (source.Items[i].DataY != 0.0)
						{
							isAllValuesIsZero = false;
						}
						maxY = Math.Max(maxY, source.Items[i].DataY);
						minY = Math.Min(minY, source.Items[i].DataY);
					}
	
					longNaturalAreas.Add(source);

					App.CumulativeCharts.LineSeriesRenderer series = new App.CumulativeCharts.LineSeriesRenderer(source);
					// Each history's line gets a new Pen in its own color; these are the pens
					// disposed at the start of the next load.
					series.Pen = new Pen(currentPair.color);

					// Create y values to the series
					EvolutionInTimeAreaSerie yData = new EvolutionInTimeAreaSerie();
					foreach (HistoryRow item in source.Items)
					{
						yData.Values.Add(item.Value);
						yData.YValues.Add(item.ValueText);
					}

					EvolutionInTimeAreaSeries yDataSeries = new EvolutionInTimeAreaSeries();
					yDataSeries.Series.Add(yData);

					// Assigned on every iteration, so after the loop ValueSeriesSource and the
					// ValueAxis settings below reflect the last history processed.
					ValueSeriesSource.Series = yDataSeries;

					// Assign series to chart windows
					foreach (ChartIndicatorBase window in PlotWindow.Windows)
					{
						AssignSeriesToRenderer(window, source);
					}
                    
                    MainLayer.Elements.Add(series);

					ValueAxis.Owner = new SeriesSource(source);
					ValueAxis.Series = source;
				}

				// With no usable history, the viewport is reset and HasData cleared even though
				// historyList had entries.
				if (histories.Count == 0)
				{
					// Reset camera
					PlotWindow.Viewport = CreateEmptySeries();
					HasData = false;
				}
                else if (isMinAndMaxYEqual || isAllValuesIsZero)
                {
					// Flat data gets padding of 10% of maxY above and of minY below, but at least
					// 10 each way. maxY 50 with minY 0 gives Y from -10 to 60, and maxY 300 gives
					// a top of 330. All-zero data keeps the X range 0 to count - 1; otherwise X
					// spans 0 to 1.
					double addi = maxY * 0.1;
					addi = Math.Max(addi, 10);
					double subi = minY * 0.1;
					subi = Math.Min(subi, -10);
                    if (isAllValuesIsZero)
                    {
                        PlotWindow.Viewport = new ChartSeriesSet(0, count - 1, minY + subi, maxY + addi, PlotWindow);
                    }
                    else
                    {
                        PlotWindow.Viewport = new ChartSeriesSet(0, 1, minY + subi, maxY + addi, PlotWindow);
                    }
                }
				else
				{
					// Otherwise the viewport is built from all filled series together.
					PlotWindow.Viewport = new ChartSeriesSet(longNaturalAreas, PlotWindow);
				}
			}
			else
			{
				// Reset camera
				PlotWindow.Viewport = CreateEmptySeries();
			}

			RenderState.IsDirty = true;
		}

		/// <summary>
		/// Сброс текущей камеры
		/// </summary>
		public ChartSeriesSet CreateEmptySeries()
		{
			return new ChartSeriesSet(new List<ChartSeries> { new ChartSeries() }, PlotWindow);
		}

        /// <summary>
        /// Локализация компонента в соответствии с текущим языком
        /// </summary>
        public override void Localize()
        {
            base.Localize();
			XAxisLabel.LabelText = Localizer.Translate("evolutionInTimeChart.xAxis.label");
			YAxisLabel.LabelText = Localizer.Translate("evolutionInTimeChart.yAxis.label");
		}

		/// <summary>
		/// Перегрузка события изменения темы конфигурации
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();

			RenderState.IsDirty = true;
            // ScaleSettings may be null here, hence the null-conditional call.
            ScaleSettings?.ThemeChanged();
		}

		/// <summary>
		/// True если график загружен
		/// </summary>
		public override bool HasCorrectData
		{
			get
			{
				return HasData;
			}
		}

        #region Fields

        public bool HasData { get; set; }
        public ChartScaleSettings ScaleSettings { get; set; }
        public PlainValueAxis ValueAxis { get; set; }
        public ChartTextLabel XAxisLabel { get; set; }
        public ChartTextLabel YAxisLabel { get; set; }

        #endregion
    }
}
