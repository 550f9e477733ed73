using ChartStrategy = Charting.IChartHost;
using CurrentInstrument = Trading.Orders.IInstrument;

namespace TradeApi.Indicators
{
	/// <summary>
	/// The program's side of Chart: the chart control the script runs on and the instrument of its
	/// series.
	/// </summary>
	public sealed partial class Chart
	{
		private ChartStrategy chart;
		private CurrentInstrument currentInstrument;
	}
}
