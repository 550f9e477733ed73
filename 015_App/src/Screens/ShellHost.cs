using System.Collections.Generic;

namespace Screens
{
	/// <summary>
	/// The terminal's shared settings the time zone rows read: the time zones in use (the ones the status bar's clock
	/// offers, the session's ClientSettings.TimeZoneIds).
	/// </summary>
	public class ShellHost
	{
		private static readonly ShellHost instance = new ShellHost();

		public static ShellHost Instance
		{
			get { return instance; }
		}

		public List<string> UsedTimeZoneIds
		{
			get
			{
				TradeHistory.ClientSettings client = Charting.AppContext.Instance?.GetSettings()?.Client;
				return client != null ? client.TimeZoneIds : new List<string>();
			}
		}
	}
}
