using Charting3;
using com.TalnoNor.Trading.cash;

namespace Parties
{
	/// <summary>
	/// The chart mode of a time frame (Charting3.ChartMode: which bars, with their settings) under
	/// the name its factory is called by.
	/// </summary>
	public abstract class IChartData : ChartMode
	{
	}
}
