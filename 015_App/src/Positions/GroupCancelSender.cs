using System.Collections.Generic;
using com.TalnoNor.Trading.util;

namespace Positions
{
	/// <summary>
	/// Sends a group cancel request of a data cache: the working orders of the group (and instrument, when the
	/// request names one) are cancelled through the cache's order executor. The answer reads "accepted" when the
	/// cancel went out, else it says why not.
	/// </summary>
	public class GroupCancelSender
	{
		private readonly TradeHistory.DataCache2 dataCache;

		public GroupCancelSender(TradeHistory.DataCache2 dataCache)
		{
			this.dataCache = dataCache;
		}

		public Connections.OrderResult Send(GroupCancelRequest request)
		{
			if (request == null || dataCache == null)
				return new Connections.OrderResult("no data cache", null, false);
			var ids = new List<string>();
			foreach (OrderTypes.ProtectiveOrder order in dataCache.OpenOrdersCache?.GetOrders() ?? new List<OrderTypes.ProtectiveOrder>())
			{
				if (order == null || order.GetGroupId().ToString() != request.BusinessEntity)
					continue;
				if (request.Instrument != null && order.GetInstrument() != request.Instrument)
					continue;
				ids.Add(order.GetId());
			}
			if (ids.Count == 0)
				return new Connections.OrderResult("no orders in the group", null, false);
			bool sent = OrderEntry.OrderEntryExtensions.CancelOrders(dataCache.ConnectionManager, ids, null, null, request.PlacedFrom);
			return sent ? new Connections.OrderResult("accepted", null, true) : new Connections.OrderResult("not sent", null, false);
		}
	}
}
