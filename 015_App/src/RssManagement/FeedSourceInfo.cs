namespace RssManagement
{
	/// <summary>
	/// One RSS source of the user's news settings (the settings' "rss_sources", kept serialized): whether it is
	/// read, the name it is shown under and the address of its feed.
	/// </summary>
	public partial class FeedSourceInfo
	{
		public bool Active { get; set; }

		public string NameLabel { get; set; }

		public string SourceUrl { get; set; }
	}
}
