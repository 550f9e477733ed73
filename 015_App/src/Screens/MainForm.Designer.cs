namespace Screens {
    using App.Panels;
    using AccountLookup;
    using Docking2;
    using RssManagement;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Resources;
    using ToolStripContainer = System.Windows.Forms.ToolStripContainer;

    [Controls2.ScreenName("NewNetTrader")]
    public partial class MainForm : MainFormBase {
        private IContainer components;
        private ToolStripContainer toolStripContainer;
        private AdvancedPanel bottomWindowPanel;
        private NotifyIcon notifyIcon;
        private OrderEntry2.SidebarControl sidebarControl;

        /// <summary>
        /// Only the container's components, such as the tray icon, are disposed here; child
        /// controls are left to the base class.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.bottomWindowPanel = new AdvancedPanel();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.sidebarControl = new OrderEntry2.SidebarControl();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.SuspendLayout();

            // toolStripContainer.ContentPanel
            this.toolStripContainer.ContentPanel.Controls.Add(this.bottomWindowPanel);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(1031, 522);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(8, 54);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(1031, 547);
            this.toolStripContainer.TabIndex = 2;
            this.toolStripContainer.Text = "toolStripContainer1";

            // bottomWindowPanel
            this.bottomWindowPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomWindowPanel.Location = new System.Drawing.Point(0, 489);
            this.bottomWindowPanel.Name = "bottomWindowPanel";
            this.bottomWindowPanel.Padding = new System.Windows.Forms.Padding(0, 0, 1, 1);
            this.bottomWindowPanel.Size = new System.Drawing.Size(1031, 33);
            this.bottomWindowPanel.TabIndex = 1;
            this.bottomWindowPanel.Visible = true;

            // notifyIcon
            this.notifyIcon.Text = "notifyIcon1";
            this.notifyIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnTrayMouseClick);

            // sidebarControl
            this.centerPanel.Controls.Add(this.sidebarControl);
            this.sidebarControl.Dock = System.Windows.Forms.DockStyle.Left;
            this.sidebarControl.Name = "sidebarControl";
            this.sidebarControl.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.sidebarControl.Width = 49;

            // NewNetTrader
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.ClientSize = new System.Drawing.Size(1047, 600);
            this.ControlBox = false;
            this.mainPanel.Controls.Add(this.toolStripContainer);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "NewNetTrader";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "NewNetTrader";
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.ResumeLayout(false);
        }

        public partial class FloatingWindow : Docking2.FormBase,
                                              Docking2.IDockablePlacementOwner {
            #region Constructors and destructors

            private FloatingWindow() {
                this.mDockInfo = new Docking2.DockingPlacementInfo();
                this.KeyPreview = true;
                this.StartPosition = FormStartPosition.Manual;
            }

            public Docking2.DockingPlacementInfo MyDockInfo {
                get { return this.mDockInfo; }
                set { this.mDockInfo = value; }
            }

            /// <summary>
            /// The placement is handed to the dock manager before the child is released; then a
            /// fresh placement is made so the next drag starts clean.
            /// </summary>
            public void EndDragging() {
                TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.FloatingPlacement = this.mDockInfo;
                ActionRegistry.ActionDispatcher.Execute(this.mDockChild);
                this.mDockChild = null;
                this.mDockInfo = new Docking2.DockingPlacementInfo();
            }

            public static FloatingWindow Instance {
                get {
                    // A disposed window is replaced, so a floating window that has been closed is
                    // recreated on next access.
                    if (mSelf == null || mSelf.IsDisposed) {
                        mSelf = new FloatingWindow();
                    }
                    return mSelf;
                }
            }

            #endregion
        }

        #region Static Fields

        private static List<string> TerminalMenus = new List<string>
                                                       {
                                                           "Terminal",
                                                           "Tools",
                                                           "More",
                                                       };

        #endregion

        #region Constructors and destructors

        static MainForm() {
            cachedItem = null;
            cachedState = null;
        }

        #endregion

        #region Methods

        private void OnResized(object obj, EventArgs e) {
            ResizeCaptionControls();
        }

        private void ResetCursor(object s, MouseEventArgs e) {
            Cursor = Cursors.Default;
        }

        private void RefreshMainWindow() {
            RefreshLayoutAsync();
        }

        private async Task SetupCertificatesAsync() {
            CertificateActionManager certificateActionManager = this.session.GetCertificateActionManager();
            // Certificate actions open links through OpenUrlAsync, so they honour the internal or
            // external browser choice.
            certificateActionManager.SetUrlOpener(this.OpenUrlAsync);
            // All forms stay hidden while certificates are checked; if the check returns false
            // they are not shown again here.
            HideAllForms();
            if (await Task.Run(() => this.ValidateCertificateAsync(certificateActionManager))) {
                ShowAllForms();
            }
        }

        private async Task ReloadUserListsAsync() {
            bool reloadPending = this.session.IsListReloadPending();
            this.session.SetListReloadPending(false);
            if (!reloadPending) {
                return;
            }
            // The reload-pending flag is cleared before any work, so a failed or skipped reload is
            // not retried until something sets the flag again.
            TradeHistory.DataCache2 dCache = global::Charting.UserSession.Current.DCache;
            int userId;
            // A non-numeric primary account user ID skips both list loads.
            if (!int.TryParse(dCache.LoginInfo.GetUser().Account.UserID, out userId)) {
                return;
            }
            // Baskets load before watch lists, one at a time, because each call awaits its own
            // request.
            await this.LoadUserListAsync(dCache, userId, UserLists.UserListType.Basket);
            await this.LoadUserListAsync(dCache, userId, UserLists.UserListType.Watchlist);
        }

        private async Task LockWorkspace(ToolStripItem tabItem) {
            await ActionRegistry.ActionDispatcher.Execute("WORKSPACE_LOCK", tabItem.Tag);
        }

        private async Task OpenUrlAsync(string url, bool useInternalBrowser, string caption) {
            if (useInternalBrowser) {
                await ShowBrowserWindowAsync(url, caption);
            } else {
                BrowserPanel.OpenUrl(url);
            }
        }

        private async Task LoadUserListAsync(TradeHistory.DataCache2 dCache, int userID, UserLists.UserListType listType) {
            Requests.UserListRequest request = new Requests.UserListRequest();
            request.SetUserId(userID);
            request.SetListType((int)listType);
            Connection.IBrokerResponseCase response = request;
            dCache.SendRequest(response);
            // An unsuccessful response leaves the stores untouched, so a basket failure does not
            // stop the watch list load that follows.
            if (!response.IsSuccessful()) {
                return;
            }
            // Lists are stored only when the instrument cache is a UserListInstrumentsCache; any
            // other cache type skips the load.
            InstrumentData.UserListInstrumentsCache instruments = dCache?.Instruments as InstrumentData.UserListInstrumentsCache;
            if (instruments == null) {
                return;
            }
            List<ListData.UserListItem> lists = response.GetResults().Cast<ListData.UserListItem>().ToList();
            // When the server returns no basket, a single empty default basket is added instead
            // and the method returns.
            if (listType == UserLists.UserListType.Basket && lists.Count == 0) {
                Charting.AppContext.Instance.GetUserLists().AddList(
                    Charting.Localization2.Translate("Panels.BasketOrders.BasketList.Default"),
                    new List<com.TalnoNor.Trading.cache.instruments.InstrumentItem>(),
                    UserLists.UserListType.Basket,
                    (com.TalnoNor.Trading.cache.instruments.LanguageAliases.InstrumentLanguageAliases)null,
                    true);
                return;
            }
            foreach (ListData.UserListItem list in lists) {
                await instruments.GetUserListStore().AddAsync(list);
            }
        }

        private async Task LoadStaticPropertiesAsync(System.Collections.ArrayList properties) {
            PropertyItem colorScheme = PropertyItem.Find(properties, "property.colorScheme");
            if (colorScheme == null || colorScheme.Value == null) {
                return;
            }
            com.TalnoNor.Trading.ThemeCode theme = (com.TalnoNor.Trading.ThemeCode)Convert.ToInt32(colorScheme.Value);
            // A saved scheme equal to the current theme does nothing, which avoids a needless
            // layout save.
            if (theme == AppContext2.Instance.GetTheme()) {
                return;
            }
            // The current layout is saved before the theme switch, so docked panels keep their
            // placement when the scheme changes.
            await TalnoNor.Workspaces.WorkspaceManager.Instance.CloseAllWorkspacesAsync(false);
            AppContext2.Instance.SetTheme(theme, false);
        }

        private async Task<bool> ValidateCertificateAsync(CertificateActionManager certificateActionManager) {
            return await certificateActionManager.RunAsync(this.session);
        }

        #endregion
    }
}
