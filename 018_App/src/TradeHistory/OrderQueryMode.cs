namespace TradeHistory
{
	/// <summary>
	/// Which orders of an instrument and account the order panels ask the book for (IOrderBook.GetOrders /
	/// GetActiveOrders). The book keeps only the working orders of the session's accounts, all placed through
	/// this client, so every mode gives those working orders.
	/// </summary>
	public enum OrderQueryMode
	{
		/// <summary>The working orders (the mouse-trading column's markers).</summary>
		Active = 0,
		/// <summary>The working orders only (the order entry's cancel-bids / cancel-asks buttons).</summary>
		ActiveOnly = 1,
		/// <summary>The orders the client placed (the depth order entry's cancel-all).</summary>
		Client = 2
	}
}
