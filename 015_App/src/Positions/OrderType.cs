namespace Positions
{
	/// <summary>
	/// The order type a watchlist row's order buttons open the order entry with (the order-entry button a limit
	/// order, the market-order button a market order), as the order-type code the entry's parameters and
	/// Utils.GetDefaultTif take.
	/// </summary>
	public enum OrderType
	{
		LOCAL_ORDER_TYPE_LIMIT = 10030,
		LOCAL_ORDER_TYPE_MARKET = 10031
	}
}
