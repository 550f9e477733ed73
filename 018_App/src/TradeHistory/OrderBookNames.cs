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

			/// <summary>The order panels' names of GetOrdersFor (by account): the working orders of the instrument in the
			/// account, on that side (null: both), with or without their SL/TP orders; see OrderQueryMode.</summary>
			public List<ProtectiveOrder> GetOrders(IInstrument instrument, com.TalnoNor.Trading.cache.Account account, int? side, bool addSLTP, OrderQueryMode mode) => book.GetOrdersFor(instrument, account, side, addSLTP, PositionSearchMode.ByAccount);

			public List<ProtectiveOrder> GetActiveOrders(IInstrument instrument, com.TalnoNor.Trading.cache.Account account, int? side, bool addSLTP, OrderQueryMode mode) => book.GetOrders(instrument, account, side, addSLTP, mode);

		}
	}
}
