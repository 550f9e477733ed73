namespace TradeHistory
{
	public partial class OrderBook
	{
		/// <summary>The session's route of that name (this book gathers the connections' books: the active connection's routes).</summary>
		public global::com.TalnoNor.Trading.cache.Route GetRoute(string routeName)
		{
			return TradeApplication.Instance?.TradeManager?.DCache?.RouteCache?.FindRouteByName(routeName);
		}
	}
}
