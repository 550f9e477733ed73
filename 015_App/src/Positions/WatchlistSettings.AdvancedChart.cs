using CommonLib.ExternalLinks;

namespace Positions
{
	public static partial class WatchlistSettings
	{
		/// <summary>
		/// The advanced chart link the watchlists' chart column opens: the one shared by every watchlist panel
		/// (WatchlistPanel.ExternalLink, whose setting makes the open panels reapply their column parameters); null
		/// while none is set, and the rows then hide that column.
		/// </summary>
		public static ITChartAdvancedExternalLink AdvancedChart => WatchlistPanel.ExternalLink;
	}
}
