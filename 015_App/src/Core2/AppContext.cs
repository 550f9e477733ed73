namespace Core2
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name these files use.
	/// </summary>
	public class AppContext : hv.AppContext
	{
		protected AppContext()
		{
		}

		/// <summary>
		/// The logged-in user's session (its data cache, current account and trading manager) under the name
		/// the market consensus panel reads it by.
		/// </summary>
		public global::Charting.UserSession LogicManager
		{
			get { return global::Charting.UserSession.Current; }
		}

		/// <summary>The same session under the name the portfolio controls and hot-key orders use.</summary>
		public global::Charting.UserSession CacheManager
		{
			get { return global::Charting.UserSession.Current; }
		}

		/// <summary>The same session, as the status bar's clock reaches its data cache.</summary>
		public global::Charting.UserSession IceConnection
		{
			get { return global::Charting.UserSession.Current; }
		}

		/// <summary>
		/// The user's session settings (GetSettings: the user's time zone, number formats and lists), under the
		/// names the panels hand them to their rows and items by (every row and item takes the session settings
		/// in its constructor): the quotes and market data rows, the optimizer's result rows, the order entry
		/// panels and the account group rows.
		/// </summary>
		public global::Session.SessionSettings GetQuoteService()
		{
			return GetSettings();
		}

		public global::Session.SessionSettings GetMarketData()
		{
			return GetSettings();
		}

		public global::Session.SessionSettings GetStatistics()
		{
			return GetSettings();
		}

		public global::Session.SessionSettings GetUserInterfaceManager()
		{
			return GetSettings();
		}

		public global::Session.SessionSettings UseRouting()
		{
			return GetSettings();
		}

		public global::Session.SessionSettings GetInstrumentNameResolver()
		{
			return GetSettings();
		}

		/// <summary>The same session settings, as the report panel shows the reports' times in the user's zone (Format).</summary>
		public global::Session.SessionSettings GetDateTimeFormatter()
		{
			return GetSettings();
		}

		/// <summary>The same session settings, as the chart panel converts the times the user picks (FromDisplayToData).</summary>
		public global::Session.SessionSettings GetTimeZoneHelper()
		{
			return GetSettings();
		}
	}
}
