using System;
using App.Messages2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using TradeHistory;

namespace OrderTypes
{
	/// <summary>
	/// One news entry of a connection, as the server sends it (NewsMessage). The route is the one
	/// named by the message's source; news of a route reach the listeners subscribed to it.
	/// </summary>
	public partial class NewsItem : DataCacheBusinessObject
	{
		public int NewsId;
		public int Impact = -1;
		public string Title;
		public DateTime Time;
		public string Url;
		public string Source;
		public string Category;
		public string Summary;
		public string Body;
		public string Language;
		public string Author;
		public int? Rank;
		public int? RouteId;

		public NewsItem(NewsMessage message, DataCache2 dataCache) : base(dataCache)
		{
			NewsId = message.newsId;
			Source = message.source;
			RouteId = dataCache?.RouteCache?.FindRouteByName(message.source)?.RouteId;
		}

		/// <summary>
		/// The key the read marks are kept by: the news id.
		/// </summary>
		public override string Id => NewsId.ToString();

		public void Apply(NewsMessage message)
		{
			NewsId = message.newsId;
			Impact = message.impact;
			Title = message.title;
			Time = new DateTime(Utils.tomilliseconds(message.timestamp), DateTimeKind.Utc);
			Url = message.url;
			Source = message.source;
			Category = message.category;
			Summary = message.summary;
			Body = message.body;
			Language = message.language;
			Author = message.author;
			Rank = message.rank;
			Updated?.Invoke(this, EventArgs.Empty);
		}
	}
}
