using RssManagement;

namespace Charting
{
	/// <summary>
	/// The user's server-side lists (baskets, watch lists) as the main window reloads them.
	/// </summary>
	public partial class AppContext
	{
		private volatile bool listReloadPending;

		/// <summary>
		/// Set when the user's lists are to be fetched again from the server; the main window reads
		/// it once the session is up and clears it before it reloads them.
		/// </summary>
		public bool IsListReloadPending()
		{
			return listReloadPending;
		}

		public void SetListReloadPending(bool pending)
		{
			listReloadPending = pending;
		}
	}
}
