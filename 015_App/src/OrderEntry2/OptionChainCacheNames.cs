namespace OrderEntry2
{
	/// <summary>
	/// The option chain's call on the underlier's data cache before it builds the rows of an expiry (OptionChainControl):
	/// the references the cache holds for the chain are dropped. This version's cache holds none - the chain's rows look
	/// their option instruments up and subscribe their quotes themselves, and release them when they are disposed - so
	/// there is nothing to drop. (The other renderings of the chain, OrderEntry/ and AccountDetails2/, make the same call
	/// as a getter of the cache's stores whose result they discard.)
	/// </summary>
	public static class OptionChainCacheNames
	{
		public static void ClearReferences(this TradeHistory.DataCache2 cache)
		{
		}
	}
}
