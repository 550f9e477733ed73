using NewsItem = OrderTypes.NewsItem;

namespace Core2
{
	/// <summary>
	/// The read marks of the news stories (TradeHistory.NewsSubscriptions keeps them per connection, by the story's
	/// id), under the name the news panel asks them by.
	/// </summary>
	public static class ReadNewsStore
	{
		public static bool IsRead(NewsItem news)
		{
			return TradeHistory.NewsSubscriptions.IsRead(news);
		}
	}
}
