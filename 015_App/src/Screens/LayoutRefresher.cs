using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalnoNor.Workspaces;

namespace Screens
{
	/// <summary>
	/// What the main window does when the session asks for its layout to be refreshed (the user's fonts or
	/// sizes changed): the open windows take the current theme's fonts again, and the docked panels re-read
	/// their settings and lay themselves out anew.
	/// </summary>
	internal static class LayoutRefresher
	{
		/// <summary>
		/// Every open window and its controls take the theme again (ThemeManager.ApplyThemeRecursive: each
		/// theme listener restyles itself, fonts included).
		/// </summary>
		public static void RefreshFonts()
		{
			List<Form> forms = Application.OpenForms.Cast<Form>().ToList();
			foreach (Form form in forms)
			{
				if (!form.IsDisposed)
				{
					App.Runtime.ThemeManager.ApplyThemeRecursive(form);
				}
			}
		}

		/// <summary>
		/// The panels of every workspace re-read their settings (Workspace.UpdateSettings).
		/// </summary>
		public static void RefreshPanels()
		{
			if (TalnoNor.Workspaces.WorkspaceManager.Instance == null)
			{
				return;
			}
			foreach (Workspace workspace in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces)
			{
				workspace.UpdateSettings();
			}
		}
	}
}
