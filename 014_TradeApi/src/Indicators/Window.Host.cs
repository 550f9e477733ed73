using ChartWindow = App.Panels.IChartWindow;

namespace TradeApi.Indicators
{
	/// <summary>
	/// The program's side of Window: one window (pane) of the chart.
	/// </summary>
	public sealed partial class Window
	{
		private ChartWindow window;
	}
}
