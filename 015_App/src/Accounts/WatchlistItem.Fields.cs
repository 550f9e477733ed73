namespace Accounts
{
	public partial class WatchlistItem
	{
		/// <summary>
		/// The row has been subscribed to its instrument's quotes by ResolveInstrument (always, with
		/// WatchlistSettings.AlwaysSubscribe); the quote subscription calls do nothing for a row that was not.
		/// </summary>
		private bool IsSubscribed { get; set; }
	}
}
