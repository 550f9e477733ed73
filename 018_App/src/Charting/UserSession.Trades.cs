namespace Charting
{
	/// <summary>The ladder's lookups in the session's order book: an open order or position by its id, and one by its external order id.</summary>
	public class SessionTrades
	{
		private readonly TradeHistory.IOrderBook book;

		public SessionTrades(TradeHistory.IOrderBook book)
		{
			this.book = book;
		}

		public OrderTypes.PositionBase FindById(string id)
		{
			if (book == null || string.IsNullOrEmpty(id))
				return null;
			return (OrderTypes.PositionBase)book.FindOrder(id) ?? book.FindPositionById(id);
		}

		public OrderTypes.PositionBase FindByExternalId(string externalId)
		{
			if (book == null || string.IsNullOrEmpty(externalId))
				return null;
			return book.GetOrders()?.Find(order => order != null && order.ExternalId == externalId);
		}
	}

	public partial class UserSession
	{
		public SessionTrades GetTrades() { return new SessionTrades(this.DCache?.OpenOrdersCache); }
	}
}
