using System.Collections.Generic;

namespace TableAlerts
{
	/// <summary>
	/// The actions ask the account's trading state for its orders with or without their
	/// SL/TP orders; the state keeps them in its order book.
	/// </summary>
	internal static class TradingStateNames
	{
		public static List<OrderTypes.ProtectiveOrder> GetOrders(this TradeHistory.DataCache2 state, bool addSLTP)
		{
			return state.OpenOrdersCache.GetOrders(addSLTP);
		}
	}
}
