using System.Collections.Generic;

namespace TradeHistory
{
	/// <summary>The order book's offer of what an order may be bound to: the ids of the account's other working orders and positions on its instrument.</summary>
	public interface IOrderBinder
	{
		IEnumerable<string> GetBindCandidates(OrderTypes.ProtectiveOrder order, bool includePositions);
	}
}
