using RssManagement;

namespace Charting
{
	/// <summary>
	/// The windows and runs the context holds beside the main window's workspaces (each null until one
	/// is made): the main window refreshes, re-themes, saves or stops them with its own.
	/// </summary>
	public partial class AppContext
	{
		/// <summary>The floating orders window.</summary>
		public static OrdersFloatingForm OrdersFloatingWindow { get; set; }

		/// <summary>The panel held beside the docked ones.</summary>
		public static IMainPanel MainPanel { get; set; }

		/// <summary>
		/// The script builder's run (null while there is no builder); the main window asks before closing
		/// while it runs.
		/// </summary>
		internal static BackTestSession BackTesting
		{
			get
			{
				Builder.BuilderManager manager = Builder.BuilderManager.Instance;
				return manager != null && manager.Runner != null ? new BackTestSession(manager.Runner) : null;
			}
		}

		/// <summary>The web terminal mode's views.</summary>
		public static WebTerminalViews webTerminal;

		/// <summary>
		/// The main window's slow tick: a script item whose chart changed (symbol, range, extra data or
		/// time frame) flagged an app-wide refresh (NeedsRefresh); the back-test panels are refreshed
		/// once and the flag cleared.
		/// </summary>
		public void Update()
		{
			if (!NeedsRefresh)
			{
				return;
			}
			NeedsRefresh = false;
			Builder.BuilderManager.Instance?.RefreshBacktestPanels();
		}
	}
}
