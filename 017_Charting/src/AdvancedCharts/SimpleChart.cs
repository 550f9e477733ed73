/*
 * Draws a series with both a bar-line renderer and a line renderer on XY axes, with the scroll bar
 * and zoom buttons hidden.
 */
using Charting;

namespace AdvancedCharts;

public class SimpleChart : XYAxlesChart
{
	public SimpleChart(ChartSeries series)
		: base(series)
	{
		advancedChartContainer.ScrollBar.Visible = false;
		advancedChartContainer.ZoomButtons.Visible = false;
		mainChart.Renderers.Add(new BarLineRenderer(2));
		mainChart.Renderers.Add(new LineSeriesRenderer(1));
		AssignSeriesToAll(series);
	}
}
