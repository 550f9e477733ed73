namespace Core2
{
	/// <summary>
	/// The user's session settings (TradeHistory.SessionSettings) under the name these files use.
	/// </summary>
	public class SessionSettings : hv.SessionSettings
	{
		protected SessionSettings()
		{
		}

		/// <summary>
		/// The terminal runs on the mobile (Android CoreCLR) runtime; never here: the rows format their amounts
		/// with group separators ("N0") as on the desktop.
		/// </summary>
		public bool IsAndroidCoreClr()
		{
			return false;
		}

		/// <summary>
		/// A server (UTC) time as the page shows it for that connection's data (the instrument details' trade dates):
		/// the user's time zone, as ToLocalTime gives it.
		/// </summary>
		public System.DateTime CorrectTimeForPageAndCache(System.DateTime utc, TradeHistory.DataCache2 dataCache)
		{
			return ToLocalTime(utc, dataCache);
		}
	}
}
