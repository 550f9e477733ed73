using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;
using System.Threading;
using System.Xml;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
	/// <summary>
	/// Loads the RSS panel's feeds on a background thread: each source (its name and its address) is read as a
	/// syndication feed, and the items of all of them are handed to the callback under the source's name once
	/// every source has been tried. A source that cannot be read gives no items. A stopped loader (yqe) hands
	/// nothing over; awmw tells whether the loader is still at work.
	/// </summary>
	public class RssFeedLoader
	{
		public delegate void FeedsLoadedCallback(List<KeyValuePair<string, List<SyndicationItem>>> feeds);

		private readonly List<KeyValuePair<string, string>> sources;
		private readonly FeedsLoadedCallback callback;
		private volatile bool stopped;
		private volatile bool loading;

		public RssFeedLoader(List<KeyValuePair<string, string>> sources, FeedsLoadedCallback callback)
		{
			this.sources = sources != null ? new List<KeyValuePair<string, string>>(sources) : new List<KeyValuePair<string, string>>();
			this.callback = callback;
			loading = true;
			Thread thread = new Thread(Load) { IsBackground = true, Name = "RssFeedLoader" };
			thread.Start();
		}

		/// <summary>True while the feeds are being read.</summary>
		public bool awmw
		{
			get { return loading; }
		}

		/// <summary>Stops the loader: what it reads from now on is dropped and the callback is not called.</summary>
		public void yqe()
		{
			stopped = true;
		}

		private void Load()
		{
			List<KeyValuePair<string, List<SyndicationItem>>> feeds = new List<KeyValuePair<string, List<SyndicationItem>>>();
			try
			{
				foreach (KeyValuePair<string, string> source in sources)
				{
					if (stopped)
						return;
					List<SyndicationItem> items = new List<SyndicationItem>();
					try
					{
						using (XmlReader reader = XmlReader.Create(source.Value))
						{
							SyndicationFeed feed = SyndicationFeed.Load(reader);
							if (feed != null)
								items.AddRange(feed.Items);
						}
					}
					catch (Exception ex)
					{
						Utils.LogError("RssFeedLoader", source.Value + ": " + ex.Message);
					}
					feeds.Add(new KeyValuePair<string, List<SyndicationItem>>(source.Key, items));
				}
			}
			finally
			{
				loading = false;
			}
			if (!stopped && callback != null)
				callback(feeds);
		}
	}
}
