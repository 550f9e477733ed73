namespace Controls2
{
	/// <summary>
	/// The program's own window messages (in the application's range, WM_APP and up): the main window comes
	/// back from the tray when it receives RestoreFromTray.
	/// </summary>
	public static class NativeMessages
	{
		private const int WM_APP = 0x8000;

		public const int RestoreFromTray = WM_APP + 1;
	}
}
