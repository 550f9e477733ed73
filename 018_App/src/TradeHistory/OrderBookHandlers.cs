using System;
using System.Collections.Generic;
using OrderTypes;

namespace TradeHistory
{
	/// <summary>
	/// Subscriptions to an order book's events under the names the scalper's mouse-trading column and the
	/// orders panel use, with the handler types they pass. A handler whose type differs from the event's is
	/// wrapped once and the wrapper kept, so that removing the same handler (an equal delegate) takes the
	/// same wrapper off. A position's take-profit / stop-loss counts as added when the book reports it changed
	/// and the position has it, and as removed when the book reports it changed and the position no longer
	/// has it, or when the connection's book closes a position that still had it.
	/// </summary>
	internal sealed class OrderBookHandlers
	{
		private readonly IOrderBook book;
		private readonly PositionOrderCache connectionBook;
		private readonly Dictionary<Tuple<string, Delegate>, Delegate> wrappers = new Dictionary<Tuple<string, Delegate>, Delegate>();

		public OrderBookHandlers(IOrderBook book, PositionOrderCache connectionBook)
		{
			this.book = book;
			this.connectionBook = connectionBook;
		}

		private T Wrap<T>(string kind, Delegate handler, Func<T> create) where T : class
		{
			lock (wrappers)
			{
				Tuple<string, Delegate> key = Tuple.Create(kind, handler);
				Delegate wrapper;
				if (!wrappers.TryGetValue(key, out wrapper))
				{
					wrapper = (Delegate)(object)create();
					wrappers[key] = wrapper;
				}
				return (T)(object)wrapper;
			}
		}

		private T Unwrap<T>(string kind, Delegate handler) where T : class
		{
			lock (wrappers)
			{
				Tuple<string, Delegate> key = Tuple.Create(kind, handler);
				Delegate wrapper;
				if (!wrappers.TryGetValue(key, out wrapper))
					return null;
				wrappers.Remove(key);
				return (T)(object)wrapper;
			}
		}

		/// <summary>A working order placed (OrderOpened) or changed (OrderChanged).</summary>
		public void AddOrderUpdated(Action<DataCache2, ProtectiveOrder> handler)
		{
			if (handler == null)
				return;
			book.OrderOpened += handler;
			book.OrderChanged += Wrap("OrderUpdated", handler, () => new OrderEventHandler((sender, order) => handler(sender, order)));
		}

		public void RemoveOrderUpdated(Action<DataCache2, ProtectiveOrder> handler)
		{
			if (handler == null)
				return;
			book.OrderOpened -= handler;
			OrderEventHandler wrapper = Unwrap<OrderEventHandler>("OrderUpdated", handler);
			if (wrapper != null)
				book.OrderChanged -= wrapper;
		}

		/// <summary>An order's state changed (OrderStatusChanged).</summary>
		public void AddOrderChanged(Action<DataCache2, ProtectiveOrder> handler)
		{
			book.OrderStatusChanged += handler;
		}

		public void RemoveOrderChanged(Action<DataCache2, ProtectiveOrder> handler)
		{
			book.OrderStatusChanged -= handler;
		}

		public void AddOrderRemoved(OrderEventHandler handler)
		{
			book.OrderRemoved += handler;
		}

		public void RemoveOrderRemoved(OrderEventHandler handler)
		{
			book.OrderRemoved -= handler;
		}

		public void AddPositionAdded(PositionEventHandler handler)
		{
			if (handler == null)
				return;
			book.PositionOpened += Wrap("PositionAdded", handler, () => new OrderUpdateHandler((sender, position) => handler(sender, position)));
		}

		public void RemovePositionAdded(PositionEventHandler handler)
		{
			OrderUpdateHandler wrapper = handler == null ? null : Unwrap<OrderUpdateHandler>("PositionAdded", handler);
			if (wrapper != null)
				book.PositionOpened -= wrapper;
		}

		public void AddPositionUpdated(PositionEventHandler handler)
		{
			if (handler == null)
				return;
			book.PositionUpdated += Wrap("PositionUpdated", handler, () => new Action<DataCache2, Position2>((sender, position) => handler(sender, position)));
		}

		public void RemovePositionUpdated(PositionEventHandler handler)
		{
			Action<DataCache2, Position2> wrapper = handler == null ? null : Unwrap<Action<DataCache2, Position2>>("PositionUpdated", handler);
			if (wrapper != null)
				book.PositionUpdated -= wrapper;
		}

		public void AddPositionRemoved(OrderUpdateHandler handler)
		{
			book.PositionClosed += handler;
		}

		public void RemovePositionRemoved(OrderUpdateHandler handler)
		{
			book.PositionClosed -= handler;
		}

		public void AddTakeProfitAdded(Action<DataCache2, Position2> handler)
		{
			if (handler == null)
				return;
			book.PositionLimitChanged += Wrap("TakeProfitAdded", handler, () => new Action<DataCache2, Position2>((sender, position) => { if (position != null && position.HasTP) handler(sender, position); }));
		}

		public void RemoveTakeProfitAdded(Action<DataCache2, Position2> handler)
		{
			Action<DataCache2, Position2> wrapper = handler == null ? null : Unwrap<Action<DataCache2, Position2>>("TakeProfitAdded", handler);
			if (wrapper != null)
				book.PositionLimitChanged -= wrapper;
		}

		public void AddTakeProfitRemoved(Action<DataCache2, Position2> handler)
		{
			if (handler == null)
				return;
			book.PositionLimitChanged += Wrap("TakeProfitRemoved", handler, () => new Action<DataCache2, Position2>((sender, position) => { if (position != null && !position.HasTP) handler(sender, position); }));
			if (connectionBook != null)
				connectionBook.TakeProfitPositionClosed += handler;
		}

		public void RemoveTakeProfitRemoved(Action<DataCache2, Position2> handler)
		{
			Action<DataCache2, Position2> wrapper = handler == null ? null : Unwrap<Action<DataCache2, Position2>>("TakeProfitRemoved", handler);
			if (wrapper != null)
				book.PositionLimitChanged -= wrapper;
			if (connectionBook != null)
				connectionBook.TakeProfitPositionClosed -= handler;
		}

		public void AddStopLossAdded(Action<DataCache2, Position2> handler)
		{
			if (handler == null)
				return;
			book.PositionStopChanged += Wrap("StopLossAdded", handler, () => new Action<DataCache2, Position2>((sender, position) => { if (position != null && position.HasSL) handler(sender, position); }));
		}

		public void RemoveStopLossAdded(Action<DataCache2, Position2> handler)
		{
			Action<DataCache2, Position2> wrapper = handler == null ? null : Unwrap<Action<DataCache2, Position2>>("StopLossAdded", handler);
			if (wrapper != null)
				book.PositionStopChanged -= wrapper;
		}

		public void AddStopLossRemoved(Action<DataCache2, Position2> handler)
		{
			if (handler == null)
				return;
			book.PositionStopChanged += Wrap("StopLossRemoved", handler, () => new Action<DataCache2, Position2>((sender, position) => { if (position != null && !position.HasSL) handler(sender, position); }));
			if (connectionBook != null)
				connectionBook.StopLossPositionClosed += handler;
		}

		public void RemoveStopLossRemoved(Action<DataCache2, Position2> handler)
		{
			Action<DataCache2, Position2> wrapper = handler == null ? null : Unwrap<Action<DataCache2, Position2>>("StopLossRemoved", handler);
			if (wrapper != null)
				book.PositionStopChanged -= wrapper;
			if (connectionBook != null)
				connectionBook.StopLossPositionClosed -= handler;
		}
	}
}
