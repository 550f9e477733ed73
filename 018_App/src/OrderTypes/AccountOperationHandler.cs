namespace OrderTypes
{
	/// <summary>
	/// Receives a new or updated record of an account operation (MessageItemCache.ItemChanged,
	/// TradingDataManager.AccountOperationInfo) with the data cache it came from.
	/// </summary>
	public delegate void AccountOperationHandler(TradeHistory.DataCache2 sender, AccountOperationRecord record);
}
