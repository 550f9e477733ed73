/*
 * Hosts a workspace in a borderless form that stays off the taskbar, built around the dock manager
 * from InitializeComponent, and adjusts that manager's layout and theme colors after construction.
 * Activating the form makes its workspace the selected one. Key events go to the main hotkey
 * handling, and changes of the dock manager's active content are copied into the workspace's
 * ActivePanel. Closing the form unsubscribes from the dock manager, and disposing it also disposes
 * every panel the workspace shows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Panels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Resources;
using Screens;
using dock = Docking2;
using DockPanel = TalnoNor.Workspaces.Workspace;

namespace RssManagement
{
    [ScreenName("WorkSpaceForm")]
    public partial class WorkspaceForm : Form, IThemeable, CellBase
    {
        /// <summary>
        /// The hosted workspace; Dispose sets it to null, after which OnActiveContentChanged
        /// returns early.
        /// </summary>
        private DockPanel dockPanel;
        private bool autoRefresh;

        /// <summary>
        /// Assigned once in the constructor, before InitializeComponent; only this class can change
        /// it.
        /// </summary>
        public string Guid { get; private set; }

        /// <summary>
        /// The form's dock panel: the workspace places its panels on it and saves and restores its
        /// layout through it.
        /// </summary>
        public TalnoNor.Workspaces.DockPanelHost lmz
        {
            get { return dockManager; }
        }

        /// <summary>The dock panel as a control (the floating windows are shown over it).</summary>
        public Control DockContainer
        {
            get { return dockManager; }
        }

        /// <summary>Set by the workspace while it restores its layout into the form.</summary>
        public bool aram { get; set; }

        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set
            {
                autoRefresh = value;
                // Control.Update only repaints areas that are already invalidated; it does not
                // invalidate the form by itself.
                Update();
            }
        }

        public WorkspaceForm(DockPanel wrk, TalnoNor.Workspaces.WorkspaceManager manager)
        {
            Guid = GuidFactory.NewGuid();
            // ThemeChanged at the end of the constructor writes into the theme objects that
            // InitializeComponent creates, so it must run after this call.
            InitializeComponent();

            dockPanel = wrk;
            // Lets the form see key events before the focused child control does, so OnKeyDown and
            // OnKeyUp can pass them to the hotkey handling.
            KeyPreview = true;

            dockManager.ActiveContentChanged += OnActiveContentChanged;

            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;

            // Replaces the style mode that InitializeComponent set.
            dockManager.StyleMode = dock::DockStyleMode.NoDocument;

            dockManager.DockLeftPortion = 0.33;

            dockManager.DockRightPortion = 0.33;

            dockManager.DockBottomPortion = 0.2;

            AllowDrop = true;

            ThemeChanged();
        }

        public void ThemeChanged()
        {
            var bitmap = AppContext2.Instance.ThemeColors.GetBitmap("e_app_background.gridBg_51x51.png", false);
            dockManager.BackgroundImage = bitmap;
            BackColor = AppContext2.Instance.ThemeColors.Colors.App_WorkspaceForm_BackgroundColor;

            // Changes colors inside the existing theme objects rather than replacing the theme.
            // Theme, Tabs, States, Hot, Selected and Group.Focused must therefore already be set,
            // as InitializeComponent does.
            dockManager.Theme.Tabs.States.Hot.TextColor = Color.FromArgb(85, 85, 85);
            dockManager.Theme.Tabs.States.Selected.TextColor = Color.FromArgb(80, 183, 195);

            dockManager.Theme.Group.Focused.EndColor = AppContext2.Instance.ThemeColors.Colors.App_BackgroundColor;

            dockManager.Theme.Group.Focused.StartColor = AppContext2.Instance.ThemeColors.Colors.App_BackgroundColor;
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The default help handling runs only when no net help URL is configured; otherwise
            // the event goes no further here.
            if (string.IsNullOrEmpty(Charting.ActiveTradeManager.GetNetHelpUrl()))
            {
                base.OnHelpRequested(hevent);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (dockManager != null)
            {
                // Detaches the handler attached in the constructor.
                dockManager.ActiveContentChanged -= OnActiveContentChanged;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Ends full-screen mode for any panel before this form's workspace becomes the
            // selected one.
            if (TalnoNor.Workspaces.WorkspaceManager.Instance.FullscreenPanel != null)
            {
                TalnoNor.Workspaces.WorkspaceManager.Instance.FullscreenPanel.IsFullscreen = false;
            }

            TalnoNor.Workspaces.WorkspaceManager.Instance.SelectWorkspace(dockPanel, true);
            AdvancedForm.IAmActiveForm(this);
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_SYSCOMMAND = 0x0112;
            const int SC_MAXIMIZE = 0xF030;

            // A maximize system command is dropped, so the borderless form keeps its size; every
            // other message goes to the base handler.
            if (m.Msg == WM_SYSCOMMAND)
            {
                if (m.WParam.ToInt32() == SC_MAXIMIZE) return;
            }

            base.WndProc(ref m);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            MainForm.ProcessHotkey(dockPanel, e, null);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            MainForm.ResetHotkeyState(e);
        }

        protected override void Dispose(bool disposing)
        {
            // The workspace's detached panels are windows of their own, not its children: they go with
            // it, as a closed workspace tab closes them (WorkspaceManager.DeleteWorkspace).
            if (disposing && dockPanel != null)
            {
                // Runs before dockPanel is cleared, since the loop needs it.
                foreach (ApplicationPanelBase panel in dockPanel.ShownPanels)
                    panel.Dispose();
            }
            dockPanel = null;

            if (disposing && (null != components))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Refreshes the previously active panel (with its child controls) before the switch, then the
        /// newly active one after it, so both repaint their active state.
        /// </summary>
        void OnActiveContentChanged(object sender, EventArgs e)
        {
            if (dockPanel == null)
            {
                return;
            }

            if (dockPanel.ActivePanel != null)
            {
                dockPanel.ActivePanel.Refresh();
            }

            // Content that is not an ApplicationPanelBase yields null, so the workspace then has
            // no active panel and the second refresh is skipped.
            dockPanel.ActivePanel = dockManager.ActiveContent as ApplicationPanelBase;

            if (dockPanel.ActivePanel != null)
            {
                dockPanel.ActivePanel.Refresh();
            }
        }
    }
}
