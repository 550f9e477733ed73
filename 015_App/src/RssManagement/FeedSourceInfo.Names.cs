namespace RssManagement
{
	/// <summary>
	/// The source's values under the names the RSS panel reads them by (its source selector shows the active
	/// sources by name and keeps their address as the tag).
	/// </summary>
	public partial class FeedSourceInfo
	{
		public bool __n5be5bd3448e8684eae2515dc()
		{
			return Active;
		}

		public string __n8c77df1b0434302e427dc16f()
		{
			return NameLabel;
		}

		public string __nc3c55c6ffc1498f39cd3700e()
		{
			return SourceUrl;
		}
	}
}
