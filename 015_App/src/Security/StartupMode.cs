namespace Security
{
	/// <summary>
	/// The main window's hidden start: when the session asks for the certificate check at login (the
	/// "CA_LOGIN_CHECK" function), the window and its forms stay hidden until the check has passed
	/// (MainForm.SetupCertificatesAsync hides them, validates, then ShowAllForms) or, when the login was
	/// already checked, until the login completes and ShowAllForms runs.
	/// </summary>
	public static class StartupMode
	{
		public static bool IsHiddenStart()
		{
			var session = Charting.AppContext.Instance;
			return session != null && global::Charting.UserSession.Current != null && global::Charting.UserSession.Current.IsFunctionAllowed("CA_LOGIN_CHECK");
		}
	}
}
