namespace Screens
{
	/// <summary>
	/// The program-wide data the main window writes to: the session's debug log (Utils.DebugLog), where it notes
	/// how long the user lists took to load.
	/// </summary>
	internal static class CommonGlobalData
	{
		internal static class Session
		{
		}
	}
}
