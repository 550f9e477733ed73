namespace Instruments2
{
	/// <summary>
	/// The values of a route's ShowMode (com.TalnoNor.Trading.cache.Route.ShowMode, an int the route
	/// keeps): Sources = the route's market data shows the sources (venues) it comes from, so the
	/// depth table may colour by source. 0, the value a route has until the server sets one, shows none.
	/// </summary>
	public static class RouteShowMode
	{
		public const int Sources = 1;
	}
}
