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
	}
}
