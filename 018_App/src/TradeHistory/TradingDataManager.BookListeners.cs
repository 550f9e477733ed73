using System;
using System.Collections.Generic;
using OrderTypes;

namespace TradeHistory
{
	/// <summary>
	/// The basket panel's subscriptions on the session's order book (every connection's): an order placed or changed, a
	/// position opened or changed, a position closed.
	/// </summary>
	public partial class TradingDataManager
	{
		private readonly Dictionary<PositionEventHandler, OrderUpdateHandler> closedListeners = new Dictionary<PositionEventHandler, OrderUpdateHandler>();

		public void AddOrderListener(Action<DataCache2, ProtectiveOrder> listener) => this.orderBook.AddOrderUpdatedHandler(listener);

		public void RemoveOrderListener(Action<DataCache2, ProtectiveOrder> listener) => this.orderBook.RemoveOrderUpdatedHandler(listener);

		public void AddPositionListener(PositionEventHandler listener)
		{
			this.orderBook.AddPositionAddedHandler(listener);
			this.orderBook.AddPositionUpdatedHandler(listener);
		}

		public void RemovePositionListener(PositionEventHandler listener)
		{
			this.orderBook.RemovePositionAddedHandler(listener);
			this.orderBook.RemovePositionUpdatedHandler(listener);
		}

		public void AddPositionClosedListener(PositionEventHandler listener)
		{
			if (listener == null)
				return;
			OrderUpdateHandler wrapper;
			lock (this.closedListeners)
			{
				if (this.closedListeners.ContainsKey(listener))
					return;
				wrapper = (sender, position) => listener(sender, position);
				this.closedListeners[listener] = wrapper;
			}
			this.orderBook.AddPositionRemovedHandler(wrapper);
		}

		public void RemovePositionClosedListener(PositionEventHandler listener)
		{
			if (listener == null)
				return;
			OrderUpdateHandler wrapper;
			lock (this.closedListeners)
			{
				if (!this.closedListeners.TryGetValue(listener, out wrapper))
					return;
				this.closedListeners.Remove(listener);
			}
			this.orderBook.RemovePositionRemovedHandler(wrapper);
		}
	}
}
