using System;

namespace RssManagement
{
	/// <summary>
	/// The login's state as the main window follows it: what runs when the session is to be logged out (the main
	/// window's environment logout action), and whether the certificate check the server may ask for at login
	/// (the "CA_LOGIN_CHECK" function) has been passed.
	/// </summary>
	public class LoginManager
	{
		private Action logoutHandler;
		private volatile bool loginChecked;

		public void SetLogoutHandler(Action handler)
		{
			logoutHandler = handler;
		}

		/// <summary>The session is to be logged out: the handler the main window set runs.</summary>
		public void Logout()
		{
			logoutHandler?.Invoke();
		}

		public bool IsLoginChecked()
		{
			return loginChecked;
		}

		/// <summary>Set by the certificate check once it passed.</summary>
		internal void SetLoginChecked(bool value)
		{
			loginChecked = value;
		}
	}
}
