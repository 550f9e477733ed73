namespace TradeHistory
{
	/// <summary>The cache's logged-in mark under the names the reconnect manager (015 Reconnection) uses.</summary>
	public partial class DataCache2
	{
	}
}
