namespace OrderEntry2
{
	/// <summary>
	/// The portfolio list's names for a portfolio's destination panel (the panel family it is listed in): the
	/// portfolio's DestinationPanelValueProperty; and whether it is hidden.
	/// </summary>
	internal static class PortfolioInstrumentExtensions
	{
		public static void SetDestinationPanel(this global::Trading.Orders.PortfolioInstrument portfolio, com.TalnoNor.Trading.cache.DestinationPanel panel)
		{
			portfolio.DestinationPanelValueProperty = panel;
		}

		extension(global::Trading.Orders.PortfolioInstrument portfolio)
		{
			/// <summary>The portfolio is hidden from the lists: created hidden, it skips the symbol registration.</summary>
			public bool IsHidden => portfolio.SkipSymbolRegistration;
		}
	}
}
