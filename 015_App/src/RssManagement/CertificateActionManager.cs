using System;
using System.Threading.Tasks;

namespace RssManagement
{
	/// <summary>
	/// Stand-in for the broker's certificate service (the web CA that issues and checks the user's login
	/// certificate), which is not rebuilt here. The main window runs its check when the server asks for it at
	/// login ("CA_LOGIN_CHECK") and shows its forms only when it passes; with no certificate service to ask, the
	/// check does not pass, so the requirement stays in force. The pages of the service would open through the
	/// opener the main window sets (its internal or external browser).
	/// </summary>
	public class CertificateActionManager
	{
		private readonly LoginManager loginManager;
		private Func<string, bool, string, Task> urlOpener;

		public CertificateActionManager(LoginManager loginManager)
		{
			this.loginManager = loginManager;
		}

		public void SetUrlOpener(Func<string, bool, string, Task> opener)
		{
			urlOpener = opener;
		}

		/// <summary>Runs the check for the session; true when the login's certificate was accepted.</summary>
		public Task<bool> RunAsync(AppContext session)
		{
			bool accepted = false;
			loginManager.SetLoginChecked(accepted);
			return Task.FromResult(accepted);
		}
	}
}
