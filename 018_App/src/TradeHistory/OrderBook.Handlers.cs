using System;
using System.Collections.Generic;
using System.Linq;
using OrderTypes;

namespace TradeHistory
{
	/// <summary>
	/// The events this book passes on, under the subscription names of the order panels (OrderBookHandlers);
	/// a position closing with its take-profit / stop-loss is told by each connection's own book.
	/// </summary>
	public partial class OrderBook
	{
		private OrderBookHandlers handlers;

		private OrderBookHandlers Handlers => handlers ?? (handlers = new OrderBookHandlers(this, null));

		public void AddOrderUpdatedHandler(Action<DataCache2, ProtectiveOrder> handler) => Handlers.AddOrderUpdated(handler);
		public void RemoveOrderUpdatedHandler(Action<DataCache2, ProtectiveOrder> handler) => Handlers.RemoveOrderUpdated(handler);
		public void AddOrderRemovedHandler(OrderEventHandler handler) => Handlers.AddOrderRemoved(handler);
		public void RemoveOrderRemovedHandler(OrderEventHandler handler) => Handlers.RemoveOrderRemoved(handler);
		public void AddPositionAddedHandler(PositionEventHandler handler) => Handlers.AddPositionAdded(handler);
		public void RemovePositionAddedHandler(PositionEventHandler handler) => Handlers.RemovePositionAdded(handler);
		public void AddPositionUpdatedHandler(PositionEventHandler handler) => Handlers.AddPositionUpdated(handler);
		public void RemovePositionUpdatedHandler(PositionEventHandler handler) => Handlers.RemovePositionUpdated(handler);
		public void AddPositionRemovedHandler(OrderUpdateHandler handler) => Handlers.AddPositionRemoved(handler);
		public void RemovePositionRemovedHandler(OrderUpdateHandler handler) => Handlers.RemovePositionRemoved(handler);
		public void AddTakeProfitAddedHandler(Action<DataCache2, Position2> handler) => Handlers.AddTakeProfitAdded(handler);
		public void RemoveTakeProfitAddedHandler(Action<DataCache2, Position2> handler) => Handlers.RemoveTakeProfitAdded(handler);
		public void AddTakeProfitRemovedHandler(Action<DataCache2, Position2> handler) => Handlers.AddTakeProfitRemoved(handler);
		public void RemoveTakeProfitRemovedHandler(Action<DataCache2, Position2> handler) => Handlers.RemoveTakeProfitRemoved(handler);
		public void AddStopLossAddedHandler(Action<DataCache2, Position2> handler) => Handlers.AddStopLossAdded(handler);
		public void RemoveStopLossAddedHandler(Action<DataCache2, Position2> handler) => Handlers.RemoveStopLossAdded(handler);
		public void AddStopLossRemovedHandler(Action<DataCache2, Position2> handler) => Handlers.AddStopLossRemoved(handler);
		public void RemoveStopLossRemovedHandler(Action<DataCache2, Position2> handler) => Handlers.RemoveStopLossRemoved(handler);

		/// <summary>The working orders of the instrument in the account of that id, from every connection's book.</summary>
		public List<ProtectiveOrder> GetMarketPositions(IInstrument instrument, string accountId) => Books.SelectMany(b => b.GetMarketPositions(instrument, accountId)).ToList();

		public event OrderUpdateHandler HedgePositionClosed
		{
			add { PositionClosed += value; }
			remove { PositionClosed -= value; }
		}

		public event OrderUpdateHandler NetPositionClosed
		{
			add { PositionClosed += value; }
			remove { PositionClosed -= value; }
		}
	}
}
