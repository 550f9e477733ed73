using System;
using System.Collections.Generic;
using System.Linq;
using OrderTypes;

namespace TradeHistory
{
	/// <summary>
	/// The orders and positions of all connections of the trade manager as one book: lookups go to
	/// each connection's order cache in turn, lists are joined, and the events of every connection
	/// attached to it are passed on.
	/// </summary>
	public partial class OrderBook : IOrderBook
	{
		private readonly TradingDataManager manager;

		public OrderBook(TradingDataManager manager)
		{
			this.manager = manager;
		}

		private IEnumerable<IOrderBook> Books => manager.DataCaches.Select(c => c.OpenOrdersCache).Where(b => b != null);

		private T First<T>(Func<IOrderBook, T> find) where T : class
		{
			foreach (IOrderBook book in Books)
			{
				T found = find(book);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public List<ProtectiveOrder> GetAllOrders(bool addSLTP) => Books.SelectMany(b => b.GetAllOrders(addSLTP)).ToList();

		public List<ProtectiveOrder> Orders => Books.SelectMany(b => b.Orders).ToList();

		public List<ProtectiveOrder> GetOrders() => Orders;

		public List<ProtectiveOrder> GetOrders(bool addSLTP) => GetAllOrders(addSLTP);

		public List<ProtectiveOrder> GetActiveOrders() => Books.SelectMany(b => b.GetActiveOrders()).ToList();

		public ProtectiveOrder FindOrder(string id) => First(b => b.FindOrder(id));

		public ProtectiveOrder GetOrderById(string id) => First(b => b.GetOrderById(id));

		public Position2 FindPosition(string key) => First(b => b.FindPosition(key));

		public Position2 FindPositionById(string posId) => First(b => b.FindPositionById(posId));

		public Position2 FindPositionByKey(string key) => First(b => b.FindPositionByKey(key));

		public Position2 FindPositionBy(string bindTo) => First(b => b.FindPositionBy(bindTo));

		/// <summary>
		/// An account belongs to one connection: its own book answers.
		/// </summary>
		private IOrderBook BookOf(com.TalnoNor.Trading.cache.Account account) => account?.DataCache?.OpenOrdersCache;

		public List<ProtectiveOrder> GetOrdersFor(IInstrument instrument, com.TalnoNor.Trading.cache.Account account, int? buySell = null, bool addSLTP = true, PositionSearchMode searchBy = PositionSearchMode.ByAccount)
		{
			return BookOf(account)?.GetOrdersFor(instrument, account, buySell, addSLTP, searchBy) ?? new List<ProtectiveOrder>();
		}

		public bool HasOrders(IInstrument instrument, com.TalnoNor.Trading.cache.Account account, int? buySell = null)
		{
			return BookOf(account)?.HasOrders(instrument, account, buySell) ?? false;
		}

		public List<Position2> GetPositions(IInstrument instrument, com.TalnoNor.Trading.cache.Account account)
		{
			return BookOf(account)?.GetPositions(instrument, account) ?? new List<Position2>();
		}

		public List<Position2> GetPendingPositions(IInstrument instrument, com.TalnoNor.Trading.cache.Account account)
		{
			return BookOf(account)?.GetPendingPositions(instrument, account) ?? new List<Position2>();
		}

		public bool HasPosition(IInstrument instrument, com.TalnoNor.Trading.cache.Account account)
		{
			return BookOf(account)?.HasPosition(instrument, account) ?? false;
		}

		public bool HasPendingPosition(IInstrument instrument, com.TalnoNor.Trading.cache.Account account)
		{
			return BookOf(account)?.HasPendingPosition(instrument, account) ?? false;
		}

		public bool IsOrderActive(ProtectiveOrder order)
		{
			return (order?.DataCache?.OpenOrdersCache ?? manager.DCache?.OpenOrdersCache)?.IsOrderActive(order) ?? false;
		}

		public List<Position2> Positions => Books.SelectMany(b => b.Positions).ToList();

		public List<Position2> ActivePositions => Books.SelectMany(b => b.ActivePositions).ToList();

		public List<Position2> ClosedPositions => Books.SelectMany(b => b.ClosedPositions).ToList();

		public int OrderCount => Books.Sum(b => b.OrderCount);

		public int PositionCount => Books.Sum(b => b.PositionCount);

		public List<ProtectiveOrder> GetGroupOrders(long groupId) => Books.SelectMany(b => b.GetGroupOrders(groupId)).ToList();

		public List<Position2> GetGroupPositions(long groupId) => Books.SelectMany(b => b.GetGroupPositions(groupId)).ToList();

		public List<ProtectiveOrder> GetOrdersByPosition(string positionId) => Books.SelectMany(b => b.GetOrdersByPosition(positionId)).ToList();

		public event Action<DataCache2, ProtectiveOrder> OrderOpened;
		public event OrderEventHandler OrderChanged;
		public event OrderUpdateHandler PositionOpened;
		public event OrderUpdateHandler PositionClosed;
		public event Action<DataCache2, Position2> PositionUpdated;
		public event Action<DataCache2, Position2> PositionModified;
		public event PositionEventHandler OrderFilled;
		public event PositionEventHandler OrderCancelled;
		public event PositionEventHandler OrderRejected;
		public event PositionEventHandler OrderReplaced;
		public event PositionEventHandler OrderExpired;
		public event Action<DataCache2, Position2> PositionLimitChanged;
		public event Action<DataCache2, Position2> PositionStopChanged;
		public event Action<DataCache2, ProtectiveOrder> OrderStatusChanged;
		public event Action<DataCache2, ProtectiveOrder> OrderPriceChanged;
		public event Action<DataCache2, ProtectiveOrder> OrderQuantityChanged;
		public event OrderEventHandler OrderRemoved;

		/// <summary>
		/// Passes on the events of a connection's order cache. Attaching the same connection twice
		/// makes each event arrive twice.
		/// </summary>
		public void AttachTo(DataCache2 dataCache)
		{
			IOrderBook book = dataCache.OpenOrdersCache;
			if (book == null || book == this)
			{
				return;
			}
			book.OrderOpened += (dc, o) => OrderOpened?.Invoke(dc, o);
			book.OrderChanged += (dc, o) => OrderChanged?.Invoke(dc, o);
			book.PositionOpened += (dc, p) => PositionOpened?.Invoke(dc, p);
			book.PositionClosed += (dc, p) => PositionClosed?.Invoke(dc, p);
			book.PositionUpdated += (dc, p) => PositionUpdated?.Invoke(dc, p);
			book.PositionModified += (dc, p) => PositionModified?.Invoke(dc, p);
			book.OrderFilled += (dc, p) => OrderFilled?.Invoke(dc, p);
			book.OrderCancelled += (dc, p) => OrderCancelled?.Invoke(dc, p);
			book.OrderRejected += (dc, p) => OrderRejected?.Invoke(dc, p);
			book.OrderReplaced += (dc, p) => OrderReplaced?.Invoke(dc, p);
			book.OrderExpired += (dc, p) => OrderExpired?.Invoke(dc, p);
			book.PositionLimitChanged += (dc, p) => PositionLimitChanged?.Invoke(dc, p);
			book.PositionStopChanged += (dc, p) => PositionStopChanged?.Invoke(dc, p);
			book.OrderStatusChanged += (dc, o) => OrderStatusChanged?.Invoke(dc, o);
			book.OrderPriceChanged += (dc, o) => OrderPriceChanged?.Invoke(dc, o);
			book.OrderQuantityChanged += (dc, o) => OrderQuantityChanged?.Invoke(dc, o);
			book.OrderRemoved += (dc, o) => OrderRemoved?.Invoke(dc, o);
		}

		public bool IsSlOrTpOrder(ProtectiveOrder order)
		{
			return (order?.DataCache?.OpenOrdersCache ?? manager.DCache?.OpenOrdersCache)?.IsSlOrTpOrder(order) ?? false;
		}

		public void Refresh()
		{
			foreach (IOrderBook book in Books)
			{
				book.Refresh();
			}
		}
	}
}
