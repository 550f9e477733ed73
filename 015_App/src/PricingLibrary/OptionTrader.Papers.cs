using Trading.Orders;

namespace PricingLibrary
{
	/// <summary>
	/// The option trader's paper book: the papers (planned and open option legs) of the underlying,
	/// with their orders and positions. The option panels reach the one book under the names of
	/// their renderings (DataCache, PositionCache, PaperPositions, PaperPositionCache,
	/// OptionsTraderManager).
	/// </summary>
	public partial class OptionTrader
	{
		private OptionPaperBook paperBook;

		public OptionPaperBook PaperPositionCache
		{
			get
			{
				if (paperBook == null)
				{
					paperBook = new OptionPaperBook(this);
				}
				return paperBook;
			}
		}

		/// <summary>
		/// A paper edited in a chain row goes to the book: a new one is added, a changed one is
		/// re-announced, a removed one leaves the book.
		/// </summary>
		public void ApplyPaperChange(PaperOrder paper, PaperChangeType change)
		{
			if (paper == null)
			{
				return;
			}
			switch (change)
			{
				case PaperChangeType.Added:
					PaperPositionCache.AddPaper(paper);
					break;
				case PaperChangeType.Modified:
					PaperPositionCache.RaisePaperChanged(paper);
					break;
				case PaperChangeType.Removed:
					PaperPositionCache.RemovePaper(paper);
					break;
			}
		}

		partial void DisposePapers()
		{
			if (paperBook != null)
			{
				paperBook.Dispose();
				paperBook = null;
			}
		}
	}
}
