namespace OrderEntry
{
	/// <summary>
	/// The switches the order entry sets on a trade filter (TradeHistory.AccountFilter) for the order being checked:
	/// strict mode, its TIF, whether stop loss / take profit / trailing stop are on and whether it is a basket order.
	/// </summary>
	public class AccountFilterOptions
	{
		public bool StrictMode { get; set; }
		public int TimeInForce { get; set; }
		public bool StopLossEnabled { get; set; }
		public bool TakeProfitEnabled { get; set; }
		public bool TrailingStopEnabled { get; set; }
		public bool Basket { get; set; }
	}
}
