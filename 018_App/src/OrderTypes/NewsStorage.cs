using System;
using System.Collections.Generic;
using TradeHistory;

namespace OrderTypes
{
	/// <summary>
	/// The news received on all connections of the session, newest last; emptied when the
	/// connections are loaded anew.
	/// </summary>
	public class NewsStorage : IDisposable
	{
		private TradingDataManager manager;
		private readonly List<NewsItem> items = new List<NewsItem>();

		public NewsStorage(TradingDataManager manager)
		{
			this.manager = manager;
			manager.NewsReceived += OnNewsReceived;
		}

		public List<NewsItem> Items
		{
			get
			{
				lock (items)
				{
					return new List<NewsItem>(items);
				}
			}
		}

		private void OnNewsReceived(NewsItem news)
		{
			lock (items)
			{
				items.Add(news);
			}
		}

		public void Reload()
		{
			lock (items)
			{
				items.Clear();
			}
		}

		public void Dispose()
		{
			if (manager != null)
			{
				manager.NewsReceived -= OnNewsReceived;
				manager = null;
			}
		}
	}
}
