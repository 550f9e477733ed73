using com.TalnoNor.Trading.cache;

namespace TradeHistory
{
	public partial class PositionOrderCache
	{
		/// <summary>The user logged in on the book's connection.</summary>
		public User GetActiveUser() => dataCache?.GetCurrentUser();

		/// <summary>The book's connection's route of that name.</summary>
		public global::com.TalnoNor.Trading.cache.Route GetRoute(string routeName) => dataCache?.RouteCache?.FindRouteByName(routeName);
	}
}
