using RssManagement;

namespace Charting
{
	public partial class AppContext
	{
		/// <summary>
		/// The user's lists over the session's favourites store (the main window adds the default basket list
		/// through it).
		/// </summary>
		public Screens.UserLists GetUserLists()
		{
			return new Screens.UserLists(GetSettings());
		}
	}
}
