using System.Collections.Generic;

using com.TalnoNor.Trading.message;
using System;
using OrderTypes;

namespace TradeHistory
{
	/// <summary>
	/// Order and position lookups plus change notifications. The Action-based events pass the
	/// DataCache2 as sender; the other events use named delegate types.
	/// </summary>
	public interface IOrderBook
	{
		/// <summary>
		/// Here addSLTP must be given. GetOrdersFor defaults it to true.
		/// </summary>
		List<ProtectiveOrder> GetAllOrders(bool addSLTP);
		List<ProtectiveOrder> Orders { get; }
		List<ProtectiveOrder> GetActiveOrders();
		/// <summary>The working orders (= Orders), and with or without their SL/TP orders (= GetAllOrders).</summary>
		List<ProtectiveOrder> GetOrders();
		List<ProtectiveOrder> GetOrders(bool addSLTP);
		ProtectiveOrder FindOrder(string id);
		ProtectiveOrder GetOrderById(string id);
		Position2 FindPosition(string key);
		Position2 FindPositionById(string posId);
		Position2 FindPositionByKey(string key);
		/// <summary>
		/// buySell null leaves the side unfiltered. searchBy defaults to ByAccount, although that
		/// enum's zero value is ByInstrument.
		/// </summary>
		List<ProtectiveOrder> GetOrdersFor(IInstrument instrument, global::com.TalnoNor.Trading.cache.Account account, int? buySell = default(int?), bool addSLTP = true, PositionSearchMode searchBy = PositionSearchMode.ByAccount);
		/// <summary>
		/// buySell defaults to null, as in GetOrdersFor.
		/// </summary>
		bool HasOrders(IInstrument instrument, global::com.TalnoNor.Trading.cache.Account account, int? buySell = null);
		List<Position2> GetPositions(IInstrument instrument, global::com.TalnoNor.Trading.cache.Account account);
		List<Position2> GetPendingPositions(IInstrument instrument, global::com.TalnoNor.Trading.cache.Account account);
		bool HasPosition(IInstrument instrument, global::com.TalnoNor.Trading.cache.Account account);
		bool HasPendingPosition(IInstrument instrument, global::com.TalnoNor.Trading.cache.Account account);
		bool IsOrderActive(ProtectiveOrder order);
		List<Position2> Positions { get; }
		Position2 FindPositionBy(string bindTo);
		List<Position2> ActivePositions { get; }
		List<Position2> ClosedPositions { get; }
		int OrderCount { get; }
		int PositionCount { get; }
		/// <summary>
		/// Group ids are long, while position and order ids are strings.
		/// </summary>
		List<ProtectiveOrder> GetGroupOrders(long groupId);
		List<Position2> GetGroupPositions(long groupId);
		List<ProtectiveOrder> GetOrdersByPosition(string positionId);
		event Action<DataCache2, ProtectiveOrder> OrderOpened;
		event OrderEventHandler OrderChanged;
		event OrderUpdateHandler PositionOpened;
		event OrderUpdateHandler PositionClosed;
		event Action<DataCache2, Position2> PositionUpdated;
		event Action<DataCache2, Position2> PositionModified;
		event PositionEventHandler OrderFilled;
		event PositionEventHandler OrderCancelled;
		event PositionEventHandler OrderRejected;
		event PositionEventHandler OrderReplaced;
		event PositionEventHandler OrderExpired;
		event Action<DataCache2, Position2> PositionLimitChanged;
		event Action<DataCache2, Position2> PositionStopChanged;
		event Action<DataCache2, ProtectiveOrder> OrderStatusChanged;
		event Action<DataCache2, ProtectiveOrder> OrderPriceChanged;
		event Action<DataCache2, ProtectiveOrder> OrderQuantityChanged;
		/// <summary>
		/// An order left the book (cancelled, or executed into a position); it is disposed already.
		/// </summary>
		event OrderEventHandler OrderRemoved;
		/// <summary>
		/// Tells the book's listeners to read it anew (after a block transfer of the server's data).
		/// </summary>
		void Refresh();
		bool IsSlOrTpOrder(ProtectiveOrder order);

		// The events above under the subscription names of the scalper's mouse-trading column (see
		// OrderBookHandlers): orders placed or changed, orders removed, positions opened, updated and
		// closed, and a position's take-profit / stop-loss order added or removed.
		void AddOrderUpdatedHandler(Action<DataCache2, ProtectiveOrder> handler);
		void RemoveOrderUpdatedHandler(Action<DataCache2, ProtectiveOrder> handler);
		void AddOrderRemovedHandler(OrderEventHandler handler);
		void RemoveOrderRemovedHandler(OrderEventHandler handler);
		void AddPositionAddedHandler(PositionEventHandler handler);
		void RemovePositionAddedHandler(PositionEventHandler handler);
		void AddPositionUpdatedHandler(PositionEventHandler handler);
		void RemovePositionUpdatedHandler(PositionEventHandler handler);
		void AddPositionRemovedHandler(OrderUpdateHandler handler);
		void RemovePositionRemovedHandler(OrderUpdateHandler handler);
		void AddTakeProfitAddedHandler(Action<DataCache2, Position2> handler);
		void RemoveTakeProfitAddedHandler(Action<DataCache2, Position2> handler);
		void AddTakeProfitRemovedHandler(Action<DataCache2, Position2> handler);
		void RemoveTakeProfitRemovedHandler(Action<DataCache2, Position2> handler);
		void AddStopLossAddedHandler(Action<DataCache2, Position2> handler);
		void RemoveStopLossAddedHandler(Action<DataCache2, Position2> handler);
		void AddStopLossRemovedHandler(Action<DataCache2, Position2> handler);
		void RemoveStopLossRemovedHandler(Action<DataCache2, Position2> handler);
		/// <summary>
		/// The working (active) orders of the instrument in the account of that id, as the "cancel last" / "cancel all"
		/// commands of the trading panels cancel them.
		/// </summary>
		List<ProtectiveOrder> GetMarketPositions(IInstrument instrument, string accountId);
		/// <summary>PositionClosed under the names of the hedging and the netting close (the book raises one event for
		/// every closed position).</summary>
		event OrderUpdateHandler HedgePositionClosed;
		event OrderUpdateHandler NetPositionClosed;
		/// <summary>The book's connection's route of that name (null when it has none).</summary>
		global::com.TalnoNor.Trading.cache.Route GetRoute(string routeName);
	}
}
