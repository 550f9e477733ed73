/*
 * Requests placed orders for the query's ids from the session's order history, passing along the
 * callback and PlacedFrom.
 */
namespace Positions;

[ControlAlias("OrdersPanel")]
public partial class OrdersPanel : AccountPerformance.TradePanel
{
	private sealed partial class PlacedOrderQuery
	{
		internal bool FetchPlacedOrders()
		{
			// The boolean from RequestPlacedOrders is returned unchanged to the caller.
			return ApplicationContext.TerminalContext().Session.DCache.OrderHistory().RequestPlacedOrders(ids, callBack, null, PlacedFrom);
		}
	}
}
