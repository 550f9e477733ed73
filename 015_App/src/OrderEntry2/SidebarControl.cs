/*
 * A vertical sidebar with toggle buttons at the top and action buttons at the bottom. Checking a
 * top button opens its panel next to the active workspace window. The panel is handed a callback
 * that unchecks the button again. Bottom buttons dispatch named actions instead. Badge counts come
 * from the user session's manager and the alert manager, and the login and logout buttons swap
 * with the connection state. The constructor builds the panels first, then the buttons, and then
 * applies the theme and text, so those calls find every button in place.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OrderEntry2 {
  [Controls2.ScreenName("SidebarControl")]
  public partial class SidebarControl: UserControl, Resources.IThemeable, ICommandTarget {

    public SidebarControl() {
      InitializeComponent();
      CreateTopButtons();
      CreateBottomButtons();

      ThemeChanged();
      Localize();
    }

    /// <summary>
    /// The border follows every check change, but a panel is opened only when the button becomes
    /// checked.
    /// </summary>
    private void OnButtonCheckedStateChanged(object sender, EventArgs e) {
      var actionButton = (StyledButtonBase)sender;
      SetSelectedBorder(actionButton.Checked);

      if (!actionButton.Checked) {
        return;
      }

      HandleButton(actionButton);
    }

    private void SetSelectedBorder(bool isChecked) {
      // Color.Empty is used to drop the selected border when the button is unchecked.
      var borderColor = isChecked ? AppContext2.Instance.ThemeColors.Colors.SidebarControl_Selected_Border : Color.Empty;

      mainPanel.LeftBorder.Color = mainPanel.RightBorder.Color = borderColor;

      Refresh();
    }

    private void OnButtonClick(object sender, EventArgs e) {
      var button = (StyledButtonBase)sender;

      HandleButton(button);
    }
    /// <summary>
    /// Used as the close callback handed to each panel. It writes Checked only when the button is
    /// still checked.
    /// </summary>
    private void Uncheck(StyledButtonBase actionButton) {
      if (actionButton.Checked) {
        actionButton.Checked = false;
      }
    }

    private void CreateTopButtons() {
      // Top buttons start hidden, and UpdateVisibility decides which of them show.
      tradingIdeasButton = new TradingIdeasButton {
        IsToggleButton = true,
        Dock = DockStyle.Top,
        Height = 48,
        Tag = SidebarButtonType.TRADING_IDEAS,
        Visible = false
      };

      alertsButton = new AlertsButton {
        IsToggleButton = true,
        Dock = DockStyle.Top,
        Height = 48,
        Tag = SidebarButtonType.ALERTS,
        Visible = false
      };

      liveStreamsButton = new LiveStreamsButton {
        IsToggleButton = true,
        Dock = DockStyle.Top,
        Height = 48,
        Tag = SidebarButtonType.LIVE_STREAMS,
        Visible = false
      };

      notificationsButton = new NotificationsButton {
        IsToggleButton = true,
        Dock = DockStyle.Top,
        Height = 48,
        Tag = SidebarButtonType.NOTIFICATIONS,
        Visible = false
      };

      tradingIdeasButton.CheckedStateChanged += OnButtonCheckedStateChanged;
      alertsButton.CheckedStateChanged += OnButtonCheckedStateChanged;
      liveStreamsButton.CheckedStateChanged += OnButtonCheckedStateChanged;
      notificationsButton.CheckedStateChanged += OnButtonCheckedStateChanged;

      // These count events update the badges after creation. Only the two alert manager events are
      // removed in Dispose.
      global::Charting.UserSession.Current.Manager.CountChanged += new EventHandler<int>(OnTradingIdeasCountChanged);
      global::Charting.UserSession.Current.Manager.CountNotified += new Action<int>(OnNotificationsCountChanged);
      AlertManagement.AlertManager.Instance.AlertCreated += OnAlertsCountChanged;
      AlertManagement.AlertManager.Instance.AlertDeleted += OnAlertsCountChanged;

      topPanel.AddButton(liveStreamsButton);
      topPanel.AddButton(notificationsButton);
      topPanel.AddButton(tradingIdeasButton);
      topPanel.AddButton(alertsButton);
    }

    private void CreateBottomButtons() {
      helpButton = new HelpButton {
        Dock = DockStyle.Bottom,
        Height = 48,
        Tag = SidebarButtonType.HELP
      };

      settingsButton = new SettingsButton {
        Dock = DockStyle.Bottom,
        Height = 48,
        Tag = SidebarButtonType.SETTINGS
      };

      logoutButton = new LogoutButton {
        Dock = DockStyle.Bottom,
        Height = 48,
        Tag = SidebarButtonType.LOGOUT
      };

      // The login button starts hidden, and SetConnectionStatus swaps it with the logout button.
      loginButton = new LoginButton {
        Dock = DockStyle.Bottom,
        Height = 48,
        Tag = SidebarButtonType.LOGOUT,
        Visible = false
      };

      // Bottom buttons are not toggle buttons, so they react to Click rather than to a checked
      // state change.
      helpButton.Click += OnButtonClick;
      settingsButton.Click += OnButtonClick;
      loginButton.Click += OnButtonClick;
      logoutButton.Click += OnButtonClick;

      bottomPanel.AddButton(helpButton);
      bottomPanel.AddButton(settingsButton);
      bottomPanel.AddButton(logoutButton);
      bottomPanel.AddButton(loginButton);
    }

    private void HandleButton(StyledButtonBase button) {
      // Without an active workspace form no panel opens and no action runs.
      var w = TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace?.HostForm;
      if (w == null) {
        return;
      }

      // The cast relies on every button's Tag holding a SidebarButtonType, which both create
      // methods set.
      var actionButtonType = (SidebarButtonType)button.Tag;
      var bounds             = w.Bounds;

      // The panel keeps the workspace form's horizontal extent but takes the sidebar's screen top
      // and height. For example, a form at (100, 50, 1200, 800) and a sidebar at screen top 80
      // with height 700 give (100, 80, 1200, 700).
      bounds.Y      = PointToScreen(Point.Empty).Y;
      bounds.Height = Height;

      switch (actionButtonType) {
        case SidebarButtonType.TRADING_IDEAS: {
          TradingIdeas.TradingIdeasPanelV2.ShowPanel(() => Uncheck(tradingIdeasButton), button, bounds, w);
          break;
        }

        case SidebarButtonType.ALERTS: {
          global::App.Alerts.AlertsManagerScreen.ShowDocked(() => Uncheck(alertsButton), button, bounds, w);
          break;
        }

        case SidebarButtonType.LIVE_STREAMS: {
          App.LiveStreams.LiveStreamsPanel.ShowPanel(() => Uncheck(liveStreamsButton), button, bounds, w);
          break;
        }

        case SidebarButtonType.NOTIFICATIONS: {
          App.Panels.NotificationsPanel.ShowPanel(() => Uncheck(notificationsButton), button, bounds, w);

          return;
        }
        case SidebarButtonType.HELP: {
          AccountLookup.ActionRegistry.ActionDispatcher.Execute("ENVIROMENT_HELP");
          break;
        }

        case SidebarButtonType.SETTINGS: {
          AccountLookup.ActionRegistry.ActionDispatcher.Execute("ENVIROMENT_SETTINGS");

          break;
        }

        case SidebarButtonType.LOGOUT: {
          AccountLookup.ActionRegistry.ActionDispatcher.Execute("ENVIROMENT_LOGOUT");

          break;
        }
      }
    }

    /// <summary>
    /// Walks the whole control tree depth first and calls ThemeChanged on every IThemeable it
    /// meets. This is how buttons nested in mainPanel, topPanel and bottomPanel get themed.
    /// </summary>
    private void ApplyTheme(Control.ControlCollection controls) {
      foreach (Control control in controls) {
        var uc = control as Resources.IThemeable;

        if (uc != null) {
          uc.ThemeChanged();
        }

        if (control.HasChildren) {
          ApplyTheme(control.Controls);
        }
      }
    }

    private void OnTradingIdeasCountChanged(object sender, int count) {
      tradingIdeasButton.SetBadgeCount(count);

      // The whole sidebar is repainted so the new badge count shows.
      Invalidate();
    }

    /// <summary>
    /// The alerts button's badge reads the alert manager's count as it paints: a created or deleted alert
    /// repaints it. The manager raises its events on its own thread.
    /// </summary>
    private void OnAlertsCountChanged(com.TalnoNor.Trading.Alerts.InstrumentAlert alert) {
      if (InvokeRequired) {
        // The handler is queued on the UI thread, and the caller's thread returns without waiting.
        BeginInvoke(new Action<com.TalnoNor.Trading.Alerts.InstrumentAlert>(OnAlertsCountChanged), alert);
        return;
      }

      alertsButton.Invalidate();
    }

    private void OnNotificationsCountChanged(int count) {
      // The new count is compared with the one still on the badge before it is replaced. A rise
      // from 2 to 3 sets the hover highlight, and a drop leaves the highlight as it is.
      if (count > notificationsButton.GetCount()) {
        notificationsButton.IsMouseOver = true;
      }

      notificationsButton.SetBadgeCount(count);
    }

    internal void UpdateVisibility() {
      // Trading ideas shows only outside restricted and compact modes, and only when its panel is
      // resolved as Enabled.
      tradingIdeasButton.Visible = !global::FeatureToggles.IsRestrictedMode() && FormActivation.DisplayModeResolver.Resolve("TRADING_IDEAS_PANEL_V2", null) == FormActivation.PanelState.Enabled && !FeatureToggles.IsCompactMode();
      alertsButton.Visible = AlertManagement.AlertManager.Instance.IsEnabled;
      liveStreamsButton.Visible = App.LiveStreams.LiveStreamsPanel.IsVideoFunctionEnabled;
      notificationsButton.Visible = App.Panels.NotificationsPanel.IsNotificationsAllowed;
    }

    public void ThemeChanged() {
      var colors = AppContext2.Instance.ThemeColors.Colors;

      BackColor = colors.App_WorkspaceForm_BackgroundColor;
      mainPanel.BackColor = colors.MainFormBase_CaptionPanel_BackColor;

      // Runs after the sidebar's own colours are set, so child controls are themed last.
      ApplyTheme(Controls);
    }

    internal void RefreshAccountState() {
      // Marks the live streams button when the panel reports active stream info, then repaints.
      liveStreamsButton.IsLiveStreamActive = App.LiveStreams.LiveStreamsPanel.HasActiveStreamInfo();

      notificationsButton.RefreshHighlight();
      Refresh();
    }

    public void SetConnectionStatus(ConnectionStatusBox.ConnectionState connectionStatus) {
      if (InvokeRequired) {
        BeginInvoke(new Action<ConnectionStatusBox.ConnectionState>(SetConnectionStatus), connectionStatus);
        return;
      }

      // Nothing is switched before both buttons exist.
      if (loginButton == null || logoutButton == null) {
        return;
      }

      // Any state other than CONNECTED counts as disconnected and shows the login button.
      var isDisconnected = connectionStatus != ConnectionStatusBox.ConnectionState.CONNECTED;

      // Drawing is suspended so both visibility changes appear in a single repaint.
      Charting.DrawingHelper.SuspendDrawing(this);

      loginButton.Visible = isDisconnected;
      logoutButton.Visible = !isDisconnected;

      Charting.DrawingHelper.ResumeDrawing(this);
    }

    /// <summary>
    /// Shows the login or logout button for the session's current connection state (the main
    /// window calls it on its timer and after a reconnect).
    /// </summary>
    public void UpdateConnectionStatus() {
      var session = global::Charting.UserSession.Current;
      // A missing session is treated as disconnected.
      SetConnectionStatus(session != null && session.IsConnected ? ConnectionStatusBox.ConnectionState.Connected : ConnectionStatusBox.ConnectionState.Disconnected);
    }

    public void Reset() {
      UpdateConnectionStatus();
    }

    public void Localize() {
      // The null-conditional calls let this run even when a button has not been created.
      tradingIdeasButton?.Localize();
      alertsButton?.Localize();
      liveStreamsButton?.Localize();
      notificationsButton?.Localize();
      helpButton?.Localize();
      settingsButton?.Localize();
      loginButton?.Localize();
      logoutButton?.Localize();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }

      // The alert manager outlives the sidebar: its events no longer reach a disposed one.
      AlertManagement.AlertManager.Instance.AlertCreated -= OnAlertsCountChanged;
      AlertManagement.AlertManager.Instance.AlertDeleted -= OnAlertsCountChanged;

      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a fill-docked main panel that holds a top-docked and a bottom-docked button panel.
    /// Layout stays suspended until all the controls are added. The top panel's 28-pixel top
    /// padding and the main panel's 1-pixel top and bottom padding space the buttons.
    /// </summary>
    private void InitializeComponent() {
      mainPanel = new AdvancedControls.AdvancedPanel();

      topPanel = new SidebarPanel();
      bottomPanel = new SidebarPanel();

      bottomPanel.SuspendLayout();
      topPanel.SuspendLayout();
      mainPanel.SuspendLayout();

      SuspendLayout();

      topPanel.Dock    = DockStyle.Top;
      topPanel.Name    = "topPanel";
      topPanel.Padding = new Padding(4, 28, 0, 0);
      topPanel.AutoSize = true;

      bottomPanel.Dock    = DockStyle.Bottom;
      bottomPanel.Padding = new Padding(4, 0, 0, 0);
      bottomPanel.Name    = "bottomPanel";
      bottomPanel.AutoSize = true;

      mainPanel.Dock = DockStyle.Fill;
      mainPanel.Name = "mainPanel";

      mainPanel.Controls.Add(topPanel);
      mainPanel.Controls.Add(bottomPanel);
      mainPanel.Padding = new Padding(0, 1, 0, 1);

      Controls.Add(mainPanel);


      components = new System.ComponentModel.Container();

      mainPanel.ResumeLayout(false);
      topPanel.ResumeLayout(false);
      bottomPanel.ResumeLayout(false);

      ResumeLayout(false);
    }
  }
}
