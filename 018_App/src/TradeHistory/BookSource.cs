namespace TradeHistory
{
	/// <summary>
	/// The level-2 books of a connection as the order entry's VWAP strip walks them: the connection keeps one book,
	/// its quote cache (GetLevel2Cash per instrument), under the id 0.
	/// </summary>
	public class BookSource
	{
		private readonly QuoteCache book;

		public BookSource(QuoteCache book)
		{
			this.book = book;
		}

		/// <summary>The book of that id (0, the connection's one book); null for another id.</summary>
		public QuoteCache GetBook(int bookId) => bookId == 0 ? book : null;

		public QuoteCache GetDefaultBook() => book;
	}
}
