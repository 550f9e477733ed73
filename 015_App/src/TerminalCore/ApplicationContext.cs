namespace Charting
{
	public partial class AppContext
	{
		/// <summary>
		/// The terminal is trading: the user's session is logged in and connected (the settings checks show the
		/// configuration error otherwise).
		/// </summary>
		public static bool IsTrading()
		{
			global::Charting.UserSession session = global::Charting.UserSession.Current;
			return session != null && session.IsConnected;
		}
	}
}
