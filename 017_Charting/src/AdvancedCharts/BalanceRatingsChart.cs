/*
 * Plots one history table as an up/down area with a compact time axis and a narrow y-axis. The
 * constructor starts from an empty placeholder series, removes and disposes the base chart's
 * bottom label and legend, and pads the right and top edges. LoadSeries then points the y-scale
 * owner, the coordinate converter and the area renderer at the real table. It also builds a point
 * copy of the table for the time axis and the overlays. hasCorrectData, returned by
 * HasCorrectData, records whether the last loaded table had rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.CumulativeCharts;
using Charting;

namespace AdvancedCharts;

[TooltipTypes.Localize("AdvancedBalanceRatingsChart")]
public partial class BalanceRatingsChart : XYAxlesChart
{
	public BalanceRatingsChart()
		: base(null)
	{
		List<ChartSeries> list = new List<ChartSeries> { new ChartSeries() };
		yScaleRenderer.Owner = new SeriesSource(list[0]);
		mainChart.CoordinatesConverter = new ChartSeriesSet(list, mainChart);
		mainChart.Optimized = true;
		yInfoLayer.Size = new Size(16, 0);
		advancedChartContainer.Containers.Add(new DockableChartElement
		{
			Docking = DockStyle.Right,
			Size = new Size(8, 0)
		});
		advancedChartContainer.Containers.Add(new DockableChartElement
		{
			Docking = DockStyle.Top,
			Size = new Size(0, 8)
		});
		advancedChartContainer.Containers.Remove(advInfoLayer);
		advancedChartContainer.Containers.Remove(legendRenderer);
		advInfoLayer.Dispose();
		legendRenderer.Dispose();
		areaRenderer = new UpDownAreaRenderer();
		mainChart.Renderers.Add(areaRenderer);
		advTimeRenderer.CompactMode = true;
	}

	public void LoadSeries(HistoryTable series)
	{
		try
		{
			// Set before the null check, so a null table leaves the flag false and the chart
			// otherwise untouched. An empty table also gives false, but it is still loaded into
			// every renderer.
			hasCorrectData = series != null && series.Count > 0;
			if (series == null)
			{
				return;
			}
			List<ChartSeries> list = new List<ChartSeries> { series };
			yScaleRenderer.Owner = new SeriesSource(series);
			mainChart.CoordinatesConverter = new ChartSeriesSet(list, mainChart);
			areaRenderer.Series = series;
			PointSeries pointSeries = new PointSeries();
			// Copies each row's time and value into a PointSeries, which the time axis and the
			// overlays take. A table of 3 rows gives 3 times and 3 values in row order.
			foreach (HistoryRow row in series.Rows)
			{
				pointSeries.Times.Add(row.Time);
				pointSeries.Values.Add(row.Value);
			}
			PointSeriesGroup pointSeriesGroup = new PointSeriesGroup();
			pointSeriesGroup.Items.Add(pointSeries);
			advTimeRenderer.Series = pointSeriesGroup;
			foreach (ChartIndicatorBase indicator in mainChart.Overlays)
			{
				AssignSeriesToRenderer(indicator, pointSeriesGroup);
			}
			refresher.NeedsRedraw = true;
		}
		catch (Exception)
		{
		}
	}

	public void ClearSeries()
	{
		// Loads an empty table rather than null, so the renderers are pointed at empty data and
		// HasCorrectData becomes false.
		LoadSeries(new HistoryTable());
	}

	public override bool HasCorrectData => hasCorrectData;

        #region Fields

        protected internal UpDownAreaRenderer areaRenderer;
        protected internal bool hasCorrectData;

        #endregion
    }
