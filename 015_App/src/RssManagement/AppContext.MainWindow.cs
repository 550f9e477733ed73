namespace RssManagement
{
	/// <summary>
	/// The main window as the application context hands it to the panels (a piece of its own: the rest of
	/// the context does not depend on the main window).
	/// </summary>
	public partial class AppContext
	{
		/// <summary>
		/// The main window (null until it is made): the panels' and the settings screens' way to it.
		/// </summary>
		public static Screens.MainForm MainWindow
		{
			get { return Screens.MainForm.HasInstance ? Screens.MainForm.Instance : null; }
		}

		public static Screens.MainForm mainForm
		{
			get { return MainWindow; }
		}

		/// <summary>
		/// The window the script IDE's panels are docked in: the main window's workspaces hold them.
		/// </summary>
		public static Screens.MainForm BuilderWindow
		{
			get { return MainWindow; }
		}
	}
}
