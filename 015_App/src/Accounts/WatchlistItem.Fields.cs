namespace Accounts
{
	public partial class WatchlistItem
	{
		/// <summary>
		/// The row has been subscribed to its instrument's quotes by ResolveInstrument (always, with
		/// WatchlistSettings.AlwaysSubscribe); the quote subscription calls do nothing for a row that was not.
		/// </summary>
		private bool IsSubscribed { get; set; }

		/// <summary>
		/// Set when the row lets go of its subscriptions (ReleaseSubscriptions); quote and instrument events that
		/// still arrive afterwards are ignored.
		/// </summary>
		private bool IsReleased { get; set; }

		/// <summary>
		/// The user may remove the row ("clear all" removes only these); rows that come with a loaded list are
		/// created with false.
		/// </summary>
		public bool IsUserEditable { get; set; } = true;
	}
}
