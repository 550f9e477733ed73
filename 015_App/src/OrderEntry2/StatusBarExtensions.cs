namespace OrderEntry2
{
	/// <summary>The status bar's calls on the session's event journal and on its deal tickets panel.</summary>
	internal static class StatusBarExtensions
	{
		/// <summary>The session's event journal (its event log).</summary>
		public static OrderTypes.EventLogger GetEventJournal(this Charting.UserSession session) => session?.GetEventLog();

	}
}
