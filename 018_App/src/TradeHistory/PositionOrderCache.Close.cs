using System.Collections.Generic;
using System.Linq;
using OrderTypes;

namespace TradeHistory
{
	/// <summary>The positions panel's close requests of the book's open positions (each position's own close request).</summary>
	public partial class PositionOrderCache
	{
		public List<App.Messages.OrderDetailsMessage> GetClosePositionMessages()
		{
			return Positions2.Select(position => position.CreateOrderRequest(Charting.ActiveTradeManager.PlacedFrom.OTHER)).ToList();
		}

		public App.Messages.OrderDetailsMessage CreateClosePositionMessage(Position2 position)
		{
			return position?.CreateOrderRequest(Charting.ActiveTradeManager.PlacedFrom.OTHER);
		}
	}
}
