using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using TalnoNor.Workspaces;
using LoginFormBase = App.MutualClosing.LoginScreen;

namespace LoginForms
{
	public class LoginPrompt
	{
		/// <summary>
		/// Log in as soon as the login screen shows when the command line does not say (its
		/// "autoconnect" argument); off: the user presses the login button.
		/// </summary>
		public static bool AutoConnect;

		/// <summary>
		/// Returns true only when the dialog closes with OK; a null argument uses the AutoConnect
		/// setting.
		/// </summary>
		public bool ShowLoginDialog(bool? needConnect)
		{
			// No dialog is shown while the workspace is shutting down.
			if (WorkspaceManager.IsShuttingDown)
			{
				return false;
			}
			LoginFormBase loginForm = LoginFormBase.CreateLoginScreen();
			loginForm.NeedConnect = (needConnect ?? AutoConnect);
			if (loginForm.ShowDialog() == DialogResult.OK)
			{
				loginForm.Dispose();
				return true;
			}
			loginForm.Dispose();
			return false;
		}
	}
}
