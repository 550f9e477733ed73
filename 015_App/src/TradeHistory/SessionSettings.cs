namespace TradeHistory
{
	public partial class SessionSettings
	{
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
