namespace Positions
{
	/// <summary>The order maker of a data cache (the market depth panel asks its account's cache for it).</summary>
	public static class DepthOrderMakerAccess
	{
		public static DepthOrderMaker GetOrderMaker(this TradeHistory.DataCache2 dataCache)
		{
			return new DepthOrderMaker(dataCache);
		}
	}
}
