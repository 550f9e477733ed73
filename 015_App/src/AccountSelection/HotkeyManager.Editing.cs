using System;
using System.Collections.Generic;

namespace AccountSelection
{
	/// <summary>
	/// Whether a hotkey is being typed in: a hotkeys page that is shown has its hotkey cell open for editing. While
	/// it is, the panels leave typed keys alone (the chart panel opens no instrument search on them).
	/// </summary>
	partial class HotkeyManager
	{
		private static readonly List<HotkeyManager> shownPages = new List<HotkeyManager>();

		public static bool IsEditing()
		{
			lock (shownPages)
			{
				foreach (HotkeyManager page in shownPages)
				{
					if (page.grid != null && page.grid.IsEditing)
						return true;
				}
			}
			return false;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			lock (shownPages)
			{
				if (!shownPages.Contains(this))
					shownPages.Add(this);
			}
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			lock (shownPages)
			{
				shownPages.Remove(this);
			}
			base.OnHandleDestroyed(e);
		}
	}
}
