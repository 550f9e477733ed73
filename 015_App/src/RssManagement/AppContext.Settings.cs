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
		/// The converter of server times into the user's time zone (the session settings: ToLocalTime), as the
		/// settings form's date editors ask for it.
		/// </summary>
		public global::Session.SessionSettings GetTimeService()
		{
			return GetSettings();
		}

		/// <summary>The same session settings as the time service, under the name the report notices use.</summary>
		public global::Session.SessionSettings GetTimeSessionService()
		{
			return GetSettings();
		}

		/// <summary>The same session settings (the user's time zone and times in it), as the status bar's clock reads them.</summary>
		public global::Session.SessionSettings GetTimeSettings()
		{
			return GetSettings();
		}

		/// <summary>
		/// The same session settings, as the watch list and the info bar settings read the user's lists and the
		/// rows' settings from them.
		/// </summary>
		public global::Session.SessionSettings GetCache()
		{
			return GetSettings();
		}

		/// <summary>
		/// The user's general trading settings (the client settings, TradingSystem()), as the group order
		/// confirmation asks whether quantities are in lots.
		/// </summary>
		public TradeHistory.ClientSettings GetGeneralSettings()
		{
			return TradingSystem();
		}

		/// <summary>The same session settings, as the heat map reads and stores the user's watch lists in them.</summary>
		public global::Session.SessionSettings UserDataLists()
		{
			return GetSettings();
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
