using Charting;
using TradeHistory;

/// <summary>
/// The switches that say which parts of the terminal this build and terminal mode show: the
/// dealer (back-office) terminal, read-only mode, the trading functions the server allows. A plain
/// trading terminal shows every part; nothing is hidden or restricted.
/// </summary>
public class FeatureToggles
{
	protected FeatureToggles()
	{
	}

	/// <summary>
	/// The one instance, for the panels that keep the switches as a member (ApplicationPanelBase.FeatureToggles).
	/// </summary>
	public static readonly FeatureToggles Current = new FeatureToggles();

	#region terminal mode

	public static bool IsDebugMode() { return System.Diagnostics.Debugger.IsAttached; }

	/// <summary>
	/// Builds for the script developers (extra diagnostics in the panels); not this terminal.
	/// </summary>
	public static bool IsDeveloper() { return false; }

	/// <summary>
	/// The reporting plug-in (the terminal hosted as a reports viewer) and the store (appx) package: not this terminal.
	/// </summary>
	public static bool IsReportingPlugin() { return false; }
	public static bool IsAppx() { return false; }
	public static bool IsMobile() { return false; }

	/// <summary>
	/// The toggles' main switch (the watchlist asks it before taking an upper-case key as a hotkey and before linking
	/// accounts into the order entry it opens): on.
	/// </summary>
	public static bool IsEnabled() { return true; }

	/// <summary>
	/// The toggle the balance table's route column reads (its buy price is offered unless the user is a positions
	/// admin or this is on): no such toggle is set in this terminal.
	/// </summary>
	public static bool IsActive() { return false; }

	/// <summary>
	/// Hashed, declared as the info bar calls it (InfoBarStrip.IsReadOnly: the strip applies its groups for a user who
	/// is not a users admin unless this is on): no such switch is set in this terminal, so the bar shows its groups.
	/// </summary>
	public static bool __ndcc266145057cb3df7889251() { return false; }

	/// <summary>
	/// A terminal restricted to one account and one workspace (no account pickers, no adding to the workspace): off.
	/// </summary>
	public static bool IsRestrictedMode() { return false; }
	public static bool IsTerminalHidden() { return false; }
	public static bool IsToolbarHidden() { return false; }
	public static bool IsTabMenuDisabled() { return false; }
	public static bool IsOnBoardingDisabled() { return false; }
	public static bool IsCompactMode() { return false; }
	public static bool ShowOnlyOneChart() { return false; }
	public static bool MultiToolsGUI() { return false; }
	/// <summary>The account widget's asset-balance entries are shown (a plain trading terminal hides nothing).</summary>
	public static bool HideAssetBalances() { return false; }

	/// <summary>The status bar's event log and the settings' hotkeys page are shown (nothing is hidden or disabled).</summary>
	public static bool EventLogIsHidden() { return false; }
	public static bool IsHotkeysDisabled() { return false; }

	/// <summary>The terminal logs the user out after the idle time the settings give (the session timeout).</summary>
	public static bool IsSessionTimeoutSupported() { return true; }

	#endregion

	#region parts of the terminal that are on

	public static bool IsAdvancedGridEnabled() { return true; }
	public static bool IsTableAlertsEnabled() { return true; }
	public static bool IsAccountMenuEnabled() { return true; }
	public static bool IsAccountBarEnabled() { return true; }
	public static bool IsExternalComponentsEnabled() { return true; }
	public static bool IsWebNotificationsEnabled() { return true; }
	public static bool IsScheduleEnabled() { return true; }

	#endregion

	#region accounts: linking panels to accounts, filtering by account

	/// <summary>
	/// Panels share one linked account list instead of each its own: off (each panel links its own).
	/// </summary>
	public static bool IsAccountSharingEnabled() { return false; }
	public static bool IsSingleAccountLinking() { return !Instruments2.ActionGate.IsMultiAccountMode(); }
	public static bool IsAccountLinkRestricted() { return !Instruments2.ActionGate.IsMultiAccountMode(); }
	public static bool IsServerFilteringEnabled() { return false; }

	/// <summary>
	/// The route column and route choice are shown to users the server gives the routes administration.
	/// </summary>
	public static bool IsRoutingEnabled() { return UserSession.Current.IsFunctionAllowed("FUNCTION_ROUTESADMIN"); }
	public static bool IsRouteColumnEnabled() { return UserSession.Current.IsFunctionAllowed("FUNCTION_ROUTESADMIN"); }

	/// <summary>
	/// The server gives the user the trading function (the settings show the chart's order entry only then).
	/// </summary>
	public static bool IsTradingAllowed() { return UserSession.Current.IsTradingAllowed(); }

	#endregion
}
