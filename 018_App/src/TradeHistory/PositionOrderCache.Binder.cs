using System.Collections.Generic;
using System.Linq;
using OrderTypes;

namespace TradeHistory
{
	public partial class PositionOrderCache : IOrderBinder
	{
		public IEnumerable<string> GetBindCandidates(ProtectiveOrder order, bool includePositions)
		{
			if (order == null || order.Instrument == null || order.Account == null)
				return Enumerable.Empty<string>();
			List<string> ids = GetOrdersFor(order.Instrument, order.Account, null, false)
				.Where(other => other != null && other != order)
				.Select(other => other.PositionId).ToList();
			if (includePositions)
				ids.AddRange(GetPositionsFor(order.Instrument, order.Account.AccountLogin).Select(position => position.PositionId));
			return ids;
		}
	}
}
