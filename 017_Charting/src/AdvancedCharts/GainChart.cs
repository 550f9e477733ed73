/*
 * Draws one series as a single line on XY axes, with the container's scroll bar and zoom buttons
 * hidden.
 */
using Charting;

namespace AdvancedCharts
{
	[TooltipTypes.Localize("AdvancedGainChart")]
	public class GainChart : XYAxlesChart
	{
		public GainChart(ChartSeries series) : base(series)
		{
			advancedChartContainer.ScrollBar.Visible = false;
			advancedChartContainer.ZoomButtons.Visible = false;
			LineSeriesRenderer lineSeriesRenderer = new LineSeriesRenderer(1);
			mainChart.Renderers.Add(lineSeriesRenderer);
			AssignSeriesToAll(series);
		}
	}
}
