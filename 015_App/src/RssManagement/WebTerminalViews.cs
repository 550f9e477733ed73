namespace RssManagement
{
	/// <summary>
	/// The views of the web terminal mode (Utils.isWebTerminal): its chart view and its quotes view,
	/// which take the user's settings again when the main window applies them.
	/// </summary>
	public class WebTerminalViews
	{
		public TalnoNor.Workspaces.Workspace chartView;

		public TalnoNor.Workspaces.Workspace quotesView;
	}
}
