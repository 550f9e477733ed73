using System;

namespace Positions
{
	/// <summary>
	/// The time-and-sales panel under the names the chart panel gives it when it embeds it (as it names the
	/// all-prices panel): the chart redraws when the panel's data has loaded (RefreshRequested = DataLoadFinished)
	/// and rescales when its loading state changes (AutoScaleChanged = LoadingStateChanged). IsAutoSelected: false
	/// while the panel is embedded in a chart, which hands it its instrument; held. The chart resets its symbol view (the
	/// panel itself) when its instrument changes: the shown trades and the kept ones are dropped, as an aborted load drops them.
	/// </summary>
	public partial class TimeSalesPanel
	{

		public bool IsAutoSelected { get; set; } = true;

		public TimeSalesPanel SymbolView => this;

		public void Reset()
		{
			PositionStore?.ResetRows();
			lock (cachedTrades) cachedTrades.Clear();
		}
	}
}
