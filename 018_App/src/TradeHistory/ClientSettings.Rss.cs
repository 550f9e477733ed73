namespace TradeHistory
{
	public partial class ClientSettings
	{
		/// <summary>The RSS sources the settings keep ("rss_sources"): the list the RSS manager edits.</summary>
		public RssManagement.RssSourceList RssSources() { return RssManagement.RssSourceList.Current; }
	}
}
