namespace Charting
{
	public partial class AppContext
	{
		/// <summary>The user's account sessions: the data manager's caches, one a connection.</summary>
		public TradeHistory.TradingDataManager Sessions
		{
			get { return global::Charting.UserSession.Current.Manager; }
		}
	}
}
