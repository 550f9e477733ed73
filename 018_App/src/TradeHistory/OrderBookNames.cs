using System.Collections.Generic;
using OrderTypes;

namespace TradeHistory
{
	/// <summary>
	/// An order book's lookups and subscriptions under the names the panels call them by; the same for a connection's
	/// book (PositionOrderCache) and the book of all connections (OrderBook).
	/// </summary>
	public static class OrderBookNames
	{
		extension(IOrderBook book)
		{

			public List<Position2> GetAggregatedPositions() => new List<Position2>();

			/// <summary>The positions panel's name: the open positions in the logged-in user's own accounts (Position2.IsMine).</summary>
			public List<Position2> GetListOpenMine() => Position2.OpenMine(book.ActivePositions);

			public List<Position2> GetCompetitionPositions() => new List<Position2>();

			public List<Position2> GetWatchlistPositions() => new List<Position2>();

		}
	}
}
