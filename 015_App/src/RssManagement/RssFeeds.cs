namespace RssManagement
{
	/// <summary>
	/// The news feeds of the session: once the session has started, the RSS panels are told to read their sources
	/// again (RssSourceList.Changed) and so load their feeds.
	/// </summary>
	public static class RssFeeds
	{
		/// <summary>
		/// force: the panels are told even when no source is active (they then clear their lists); otherwise only
		/// when some source is active.
		/// </summary>
		public static void Refresh(bool force)
		{
			RssSourceList list = RssSourceList.Current;
			if (force || list.igcB().Exists(source => source != null && source.Active))
			{
				list.RaiseChanged();
			}
		}
	}
}
