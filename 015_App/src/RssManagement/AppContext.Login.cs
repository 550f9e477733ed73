using RssManagement;

namespace Charting
{
	/// <summary>
	/// The login's state (LoginManager) and the certificate check of the login (CertificateActionManager), one of
	/// each for the context; the user's tool settings as they are saved (UserSettingsXml).
	/// </summary>
	public partial class AppContext
	{
		private LoginManager loginManager;
		private CertificateActionManager certificateActionManager;

		public LoginManager GetLoginManager()
		{
			return loginManager ?? (loginManager = new LoginManager());
		}

		/// <summary>The user's tool settings the main window saves with its settings.</summary>
		public UserSettingsXml UserSettings()
		{
			return new UserSettingsXml();
		}

		public CertificateActionManager GetCertificateActionManager()
		{
			return certificateActionManager ?? (certificateActionManager = new CertificateActionManager(GetLoginManager()));
		}
	}
}
