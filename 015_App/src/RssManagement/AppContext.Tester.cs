using RssManagement;

namespace Charting
{
	public partial class AppContext
	{
		/// <summary>
		/// A back test is animated: there is a back tester's chart to show it on.
		/// </summary>
		public bool IsAnimationEnabled()
		{
			return BackTesterPanel != null;
		}

		/// <summary>
		/// A back test updates its positions and chart on every quote: the replay is paced (the back tester
		/// panel's speed is below the fastest).
		/// </summary>
		public bool IsUpdateImmediately()
		{
			return com.TalnoNor.Trading.util.Utils.BacktestingDelay > 0;
		}
	}
}
