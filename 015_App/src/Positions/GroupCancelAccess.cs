namespace Positions
{
	/// <summary>The group cancel sender of a data cache (the orders panel asks the group's cache for it as its request cache).</summary>
	public static class GroupCancelAccess
	{
		public static GroupCancelSender GetRequestCache(this TradeHistory.DataCache2 dataCache)
		{
			return new GroupCancelSender(dataCache);
		}
	}
}
