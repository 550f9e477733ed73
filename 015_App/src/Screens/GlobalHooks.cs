namespace Screens
{
	/// <summary>
	/// The program-wide hotkeys the main window turns on once it is initialized and off when it is
	/// destroyed (KeyGestureParser.ShortcutsEnabled: pressed keys run their bound actions only while it
	/// is set).
	/// </summary>
	internal static class GlobalHooks
	{
		public static void SetActive(bool active)
		{
			AccountSelection.KeyGestureParser.ShortcutsEnabled = active;
		}
	}
}
