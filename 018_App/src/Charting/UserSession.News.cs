using System;
using OrderTypes;

namespace Charting
{
	/// <summary>
	/// The stories of the session's connection as they arrive (its news feeds' NewsReceived), for a panel that
	/// takes each new story by a callback.
	/// </summary>
	public partial class UserSession
	{
		public void AddNewsListener(Action<NewsItem> handler)
		{
			TradeHistory.DataCache2 cache = this.DCache;
			if (cache != null)
				cache.tradeSessionManager.NewsReceived += handler;
		}

		public void RemoveNewsListener(Action<NewsItem> handler)
		{
			TradeHistory.DataCache2 cache = this.DCache;
			if (cache != null)
				cache.tradeSessionManager.NewsReceived -= handler;
		}
	}
}
