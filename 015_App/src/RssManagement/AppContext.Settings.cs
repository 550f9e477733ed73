namespace RssManagement
{
	/// <summary>
	/// The terminal's settings files as the context names them.
	/// </summary>
	public partial class AppContext
	{
		/// <summary>
		/// The file name of the terminal's settings (program.ini; builder.ini for the tester), as the
		/// console names and exports it.
		/// </summary>
		public string GetIniFileName()
		{
			return TradeHistory.TradeApplication.Instance.ConfigFileName;
		}

		/// <summary>
		/// The logged-in user's session (its data cache, rights and settings), one more of the names the context
		/// gives it (AccountData, Session ...).
		/// </summary>
		public global::Charting.UserSession Settings
		{
			get { return global::Charting.UserSession.Current; }
		}
	}
}
