namespace OrderProcessing
{
	/// <summary>The order processor of a connection's data cache (the ladder asks the position's cache for it).</summary>
	public static class OrderProcessorAccess
	{
		public static OrderProcessor GetOrderProcessor(this TradeHistory.DataCache2 dataCache)
		{
			return new OrderProcessor(dataCache);
		}
	}
}
