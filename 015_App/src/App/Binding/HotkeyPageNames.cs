using System;

namespace App.Binding
{
	/// <summary>
	/// The settings form's hotkeys page (AccountSelection.HotkeyManager) under the name the form calls: Reload,
	/// its reset to the default hotkeys (OnResetClicked), which the form's reset runs for a full reset or
	/// while the hotkeys category is shown.
	/// </summary>
	internal static class HotkeyPageNames
	{
		public static void Reload(this AccountSelection.HotkeyManager page, object sender, EventArgs e)
		{
			page.OnResetClicked(sender, e);
		}
	}
}
