using System.Collections.Generic;
using Charting;
using Connections;
using TradeHistory;

namespace OrderEntry
{
	/// <summary>
	/// A connection's order requests as the chart's order entry sends them: closing positions by their ids and
	/// cancelling orders by theirs, through the connection's order executor; each answer goes to the callback.
	/// </summary>
	public class TradingGateway
	{
		private readonly DataCache2 cache;

		public TradingGateway(DataCache2 cache)
		{
			this.cache = cache;
		}

		/// <summary>
		/// Closes each position of the ids that the connection holds (a close message per position, sent through the
		/// order executor); ids of no held position are skipped. The two trailing arguments (an amount and a comment
		/// of the other rendering's close) are not used: a position is closed whole.
		/// </summary>
		public void ClosePositions(List<string> ids, ResultCallback callback, List<NotifyingFlag> cancelObjects, com.TalnoNor.Trading.util.PlacedFrom placedFrom, object amount, object comment)
		{
			if (cache?.ConnectionManager == null || ids == null)
				return;
			foreach (string id in ids.ToArray())
			{
				OrderTypes.Position2 position = cache.FindPosition(id);
				if (position == null)
					continue;
				var message = Indicators.OrderExecutor.CreateClosePositionMessage(position, (ActiveTradeManager.PlacedFrom)(int)placedFrom);
				OrderResult result = cache.ConnectionManager.ClosePositionOnVendor(message);
				callback?.Invoke(result);
			}
		}

		/// <summary>Cancels the orders of the ids (OrderExecutor.CancelOrderList).</summary>
		public bool CancelOrders(List<string> ids, ResultCallback callback, List<NotifyingFlag> cancelObjects, com.TalnoNor.Trading.util.PlacedFrom placedFrom)
		{
			if (cache?.ConnectionManager == null)
				return false;
			return cache.ConnectionManager.CancelOrderList(ids, callback, cancelObjects, (ActiveTradeManager.PlacedFrom)(int)placedFrom);
		}
	}
}
