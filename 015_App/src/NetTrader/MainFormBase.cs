/*
 * Builds the trading terminal's main window with a custom-drawn caption: logo boxes, an
 * environment menu strip, an account menu strip, a connection status panel and minimize, maximize
 * and close buttons. The constructor lays out the caption, hooks user activity into a session
 * timeout monitor and subscribes to branding changes. StartTerminal runs the login flow, then
 * Initialize and the message loop. StartTimers adds three thread-pool timers for session checks,
 * calendar refresh, autosave and user-state refresh, plus one UI-thread timer for the status
 * display. Dispose stops the timers, drops the branding subscription and releases the monitor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AccountLookup;
using App.Gui.Login;
using AppSettings;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using CustomChrome;
using Dispatch;
using Grid;
using Localization;
using OrderEntry;
using Panels;

namespace NetTrader
{
    /// <summary>
    /// Virtual members with empty or default bodies (AutoSaveWorkspaces, callBack,
    /// CenterControlWidth, InitializeMenuStrip) are the points where a derived form adds behaviour.
    /// </summary>
    public class MainFormBase : ChromeMainForm, IThemeable, ITimerEventSource
    {
        private IContainer components = null;
        public AdvancedPanel headerCenterPanel;
        public AdvancedPanel headerRightPanel;
        public AdvancedButton minimizeButton;
        public AdvancedButton maximizeButton;
        public AdvancedButton closeButton;
        public AdvancedPanel headerLeftPanel;
        public AdvancedPanel mainPanel;
        public AdvancedPanel captionPanel;
        public LogoPictureBox leftLogoPictureBox;
        public LogoPictureBox rightLogoPictureBox;
        public AdvancedPanel headerToolstripPanel;
        public MoreActionsButton menuItemsObserver;
        protected ConnectionStatusPanel connectionStatusPanel;
        protected EnvironmentMenuStrip environmentMenuStrip;
        protected GroupedMenuStrip accountMenuStrip;
        protected ToolStripItem loginItem;
        protected ToolStripItem logoutItem;
        /// <summary>
        /// Created in the constructor, told of each user activity, reloaded on branding changes,
        /// checked from asyncTimer and disposed as the last step of Dispose.
        /// </summary>
        private Ui2.SessionTimeoutMonitor sessionTimeoutMonitor;
        /// <summary>
        /// Static, so one list is shared by every instance of the form.
        /// </summary>
        public static List<ApplicationPanel> OpenPanels = new List<ApplicationPanel>();
        /// <summary>
        /// The three System.Threading timers fire on thread-pool threads; only guiTimer ticks on
        /// the UI thread, so only its handler may touch controls directly.
        /// </summary>
        private System.Threading.Timer asyncTimer;
        private System.Threading.Timer slowAsyncTimer;
        private System.Threading.Timer userRefreshTimer;
        private System.Windows.Forms.Timer guiTimer;
        /// <summary>
        /// Counts one-second slowAsyncTimer ticks; at 600, roughly every ten minutes, it resets and
        /// AutoSaveWorkspaces runs.
        /// </summary>
        private int autoSaveCounter = 0;
        /// <summary>
        /// Set under refreshLock so that userRefreshTimer callbacks that overlap a slow refresh
        /// return at once instead of stacking up.
        /// </summary>
        private bool isRefreshing;
        private readonly object refreshLock = new object();
        /// <summary>
        /// Stops growing at 7, so it never overflows and only gates the first six GUI ticks.
        /// </summary>
        private int guiTickCount = 0;
        /// <summary>
        /// Holds the list last returned by Properties in the PropertiesXml getter, or last parsed
        /// by its setter.
        /// </summary>
        private ArrayList propertyList;
        private bool inTray;
        /// <summary>
        /// Rolling buffer of the last nine typed characters, used to spot the console key sequence.
        /// </summary>
        protected Queue<char> typedChars = new System.Collections.Generic.Queue<char>();

        /// <summary>
        /// Raised only through RaiseBackgroundTimer6; handlers run on whichever thread calls that
        /// method.
        /// </summary>
        public event ActionCallback BackgroundTimer6Elapsed;

        public event ActionCallback BackgroundTimerElapsed;

        public event ActionCallback GuiTimerTick1Elapsed;

        public event ActionCallback GuiTimerTick6Elapsed;

        /// <summary>
        /// InitializeComponent must run first, because InitializeConnectionStatus places controls
        /// inside headerRightPanel and positions the caption buttons it creates.
        /// </summary>
        public MainFormBase()
        {
            InitializeComponent();
            InitializeConnectionStatus();
            MaximizeCaptionButton = maximizeButton;
            sessionTimeoutMonitor = new Ui2.SessionTimeoutMonitor(this);
            AppContext2.AppContext.CurrentUser().AddActivityHandler(new EventHandler(sessionTimeoutMonitor.OnActivity));
            BrandingSettings brandingSettings = BrandingSettings.Instance();
            if (brandingSettings != null)
            {
                brandingSettings.WhenLoaded(new WaitCallback(OnBrandingLoaded));
                // The rules-updated delegate is read, combined with this handler and written back;
                // Dispose removes the same method with the delegate - operator, which matches on
                // target and method.
                brandingSettings.SetRulesUpdated(brandingSettings.GetRulesUpdated() + new Action<List<string>>(OnUpdateBrandingRules));
            }
        }

        /// <summary>
        /// Re-reads the timeout once branding has loaded, since the monitor was built before
        /// branding values were known.
        /// </summary>
        protected virtual void OnBrandingLoaded(object state)
        {
            sessionTimeoutMonitor?.Reload(null);
        }

        protected virtual void OnUpdateBrandingRules(List<string> rulesToUpdate)
        {
            // Only a change to the session timeout rule needs the monitor reloaded; every other
            // rule is ignored here.
            if (rulesToUpdate.Contains("BRANDING_CLIENT_SESSION_TIMEOUT_IN_MINUTES"))
            {
                sessionTimeoutMonitor?.Reload(null);
            }
        }

        /// <summary>
        /// Uses the terminal's first connection, or null when there is none. With headerRightPanel
        /// 51 px high, the 30 px status panel lands at y = (51 - 30) / 2 = 10. The buttons are then
        /// packed right to left: at width 175 with 22 px buttons, close sits at 153, maximize at
        /// 131 and minimize at 109.
        /// </summary>
        private void InitializeConnectionStatus()
        {
            Connection2 connection = AppContext2.AppContext.CurrentUser().GetTerminal().GetConnections().Count > 0 ? AppContext2.AppContext.CurrentUser().GetTerminal().GetConnections()[0] : null;
            connectionStatusPanel = new ConnectionStatusPanel(connection);
            connectionStatusPanel.ConnectionStatusChanged += OnConnectionStatusChanged;
            headerRightPanel.Controls.Add(connectionStatusPanel);
            connectionStatusPanel.Location = new Point(10, (headerRightPanel.Height - 30) / 2);
            connectionStatusPanel.Size = new Size(105, 30);
            AddCaptionControls(new Control[] { connectionStatusPanel });

            int w = headerRightPanel.Width - closeButton.Width;
            closeButton.Location = new Point(w, 0);
            w -= maximizeButton.Width;
            maximizeButton.Location = new Point(w, 0);
            w -= minimizeButton.Width;
            minimizeButton.Location = new Point(w, 0);
        }

        /// <summary>
        /// Each timer is created only while its field is null, so repeated calls start no
        /// duplicates. Each due time equals its period.
        /// </summary>
        public void StartTimers()
        {
            if (asyncTimer == null)
            {
                // A System.Threading.Timer built without a due time does not fire until Change
                // sets one.
                asyncTimer = new System.Threading.Timer(AsyncTimer);
                asyncTimer.Change(100, 100);
            }

            if (slowAsyncTimer == null)
            {
                slowAsyncTimer = new System.Threading.Timer(SlowAsyncTimer);
                slowAsyncTimer.Change(1000, 1000);
            }

            if (userRefreshTimer == null)
            {
                userRefreshTimer = new System.Threading.Timer(RefreshUserTimer);
                userRefreshTimer.Change(500, 500);
            }

            if (guiTimer == null)
            {
                guiTimer = new System.Windows.Forms.Timer();
                guiTimer.Interval = 100;
                guiTimer.Tick += GuiTimer_Tick;
                guiTimer.Start();
            }
        }

        /// <summary>
        /// Runs every 100 ms on a thread-pool thread; a SessionTimeout of zero skips the check.
        /// </summary>
        protected virtual void AsyncTimer(object sender)
        {
            if (Ui2.SessionTimeoutMonitor.SessionTimeout != new TimeSpan(0))
            {
                sessionTimeoutMonitor.CheckTimeout();
            }
        }

        /// <summary>
        /// Runs every second: refreshes the trading calendar, then advances the autosave counter.
        /// </summary>
        protected virtual void SlowAsyncTimer(object sender)
        {
            Calendar.TradingCalendar.Current2().Refresh();
            autoSaveCounter++;
            if (autoSaveCounter >= 600)
            {
                autoSaveCounter = 0;
                AutoSaveWorkspaces();
            }
        }

        /// <summary>
        /// Thread-pool timer callbacks can overlap when a refresh takes longer than 500 ms. The
        /// lock-guarded flag lets only one run at a time, and the others return at once. Exceptions
        /// are logged and not rethrown, because an unhandled exception on a thread-pool thread ends
        /// the process. The flag is cleared in finally so that a failed refresh does not block
        /// later ones.
        /// </summary>
        private void RefreshUserTimer(object sender)
        {
            lock (refreshLock)
            {
                if (isRefreshing)
                {
                    return;
                }

                isRefreshing = true;
            }

            try
            {
                AppContext2.AppContext.CurrentUser().State.Refresh();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                isRefreshing = false;
            }
        }

        /// <summary>
        /// Called from SlowAsyncTimer on a thread-pool thread, not on the UI thread.
        /// </summary>
        protected virtual void AutoSaveWorkspaces()
        {
        }

        /// <summary>
        /// Ticks every 100 ms on the UI thread. The first six ticks only advance the counter; from
        /// the seventh, about 700 ms after start, the status display refreshes on every tick.
        /// </summary>
        protected virtual void GuiTimer_Tick(object sender, EventArgs e)
        {
            if (guiTickCount <= 6)
                guiTickCount++;
            if (guiTickCount > 6 && connectionStatusPanel != null)
            {
                connectionStatusPanel.RefreshDisplay();
            }
        }

        /// <summary>
        /// The null-conditional invoke makes raising an event with no subscribers a no-op.
        /// </summary>
        public void RaiseBackgroundTimer6()
        {
            BackgroundTimer6Elapsed?.Invoke();
        }

        public void RaiseBackgroundTimer()
        {
            BackgroundTimerElapsed?.Invoke();
        }

        public void RaiseGuiTimerTick6()
        {
            GuiTimerTick6Elapsed?.Invoke();
        }

        public void RaiseGuiTimerTick1()
        {
            GuiTimerTick1Elapsed?.Invoke();
        }

        /// <summary>
        /// Builds a properties element from the virtual Properties list and caches that list in
        /// propertyList. Entries that are not DynProperty are skipped, and each property's XML is
        /// deep-imported into the shared factory document so it can be appended.
        /// </summary>
        public XmlNode PropertiesXml
        {
            get
            {
                XmlElement element = XmlDocumentFactory.Document.CreateElement("properties");
                propertyList = Properties;
                for (int i = 0; i < propertyList.Count; i++)
                {
                    DynProperty property = propertyList[i] as DynProperty;
                    if (property != null)
                    {
                        element.AppendChild(XmlDocumentFactory.Document.ImportNode(property.ToXml(), true));
                    }
                }

                return element;
            }
            // Parses the given node and passes the new list to callBack, so a derived form can
            // apply it.
            set
            {
                propertyList = ParseProperties(value);
                callBack(propertyList);
            }
        }

        /// <summary>
        /// The base getter returns propertyList; the base setter keeps nothing.
        /// </summary>
        public virtual ArrayList Properties
        {
            get
            {
                return propertyList;
            }
            set
            {
            }
        }

        public virtual void callBack(ArrayList v)
        {
        }

        /// <summary>
        /// Always returns a synchronized list, which is empty for null input. Only child elements
        /// named property become DynProperty entries, and a node whose constructor throws is
        /// skipped while the rest are kept. For children property, note and a malformed property,
        /// the result has one item.
        /// </summary>
        public static ArrayList ParseProperties(XmlNode value)
        {
            ArrayList result = ArrayList.Synchronized(new ArrayList());
            if (value == null)
            {
                return result;
            }

            try
            {
                int count = value.ChildNodes.Count;
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        XmlNode node = value.ChildNodes[i];
                        if (node.Name == "property")
                        {
                            result.Add(new DynProperty(node));
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        public virtual bool InTray
        {
            get
            {
                return inTray;
            }
            set
            {
                inTray = value;
            }
        }

        /// <summary>
        /// The environment strip fills headerToolstripPanel; its initial height is the panel height
        /// minus vertical padding, 51 - 7 - 4 = 40. The login item starts hidden and logout shown
        /// until OnConnectionStatusChanged toggles them. Both lookups assume the item names
        /// resolve, since the results are used without a null check. Every click is routed to
        /// ActionDispatcher.Instance.Execute.
        /// </summary>
        public virtual void Initialize()
        {
            environmentMenuStrip = new EnvironmentMenuStrip();
            headerToolstripPanel.Controls.Add(environmentMenuStrip);
            environmentMenuStrip.Size = new Size(0, headerToolstripPanel.Height - headerToolstripPanel.Padding.Top - headerToolstripPanel.Padding.Bottom);
            environmentMenuStrip.Location = new Point(headerToolstripPanel.Padding.Left, headerToolstripPanel.Padding.Top);
            environmentMenuStrip.Renderer = CaptionMenuRenderer.Instance;
            environmentMenuStrip.GripStyle = ToolStripGripStyle.Hidden;
            environmentMenuStrip.Dock = DockStyle.Fill;
            environmentMenuStrip.CanOverflow = false;

            var names = new List<string> {
                "ENVIROMENT_LOGIN",
                "ENVIROMENT_LOGOUT",
                "ENVIROMENT_SETTINGS",
                "ENVIROMENT_HELP"
            };
            environmentMenuStrip.ItemNames = names;

            loginItem = environmentMenuStrip.FindItem("ENVIROMENT_LOGIN");
            loginItem.Available = false;
            logoutItem = environmentMenuStrip.FindItem("ENVIROMENT_LOGOUT");

            environmentMenuStrip.ItemClicked += new MenuItemClickHandler(ActionDispatcher.Instance.Execute);
            menuItemsObserver.AddItems(environmentMenuStrip.Items);

            AddCaptionControls(
                new Control[]
                {
                    headerLeftPanel,
                    headerCenterPanel,
                    headerRightPanel,
                    headerToolstripPanel,
                    environmentMenuStrip,
                    menuItemsObserver
                });
        }

        /// <summary>
        /// Each strip is null-checked because Initialize or InitializeMenuStrip may not have run
        /// yet.
        /// </summary>
        public virtual void Reinitialize()
        {
            if (environmentMenuStrip != null)
            {
                environmentMenuStrip.UpdateItems();
                environmentMenuStrip.Localize();
            }

            if (connectionStatusPanel != null)
            {
                connectionStatusPanel.SetActiveConnection();
            }

            if (accountMenuStrip != null)
            {
                accountMenuStrip.UpdateVisibility();
                AccountToolStrip.Register(accountMenuStrip.Items);
                accountMenuStrip.Localize();
            }
        }

        /// <summary>
        /// On a successful login, Application.Run blocks until the form closes. On failure the user
        /// is shut down and the form is disposed without ever being shown; base.Dispose() still
        /// reaches the Dispose(bool) override below.
        /// </summary>
        public void StartTerminal(bool? needConnect = null)
        {
            LoginFlow loginFlow = new LoginFlow();
            if (loginFlow.Run(needConnect))
            {
                Initialize();
                Application.Run(this);
                return;
            }

            AppContext2.AppContext.CurrentUser().Shutdown();
            base.Dispose();
        }

        /// <summary>
        /// Only the left button acts, but focus is always cleared so the caption button does not
        /// keep keyboard focus.
        /// </summary>
        private void CaptionCloseButtonClickHandler(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Close();
            }

            this.ActiveControl = null;
        }

        private void CaptionMaximizeButtonClickHandler(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ToggleMaximize();
            }

            this.ActiveControl = null;
        }

        private void CaptionMinimizeButtonClickHandler(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Minimize();
            }

            this.ActiveControl = null;
        }

        /// <summary>
        /// After each key at most nine characters remain, which is exactly the length of the
        /// console sequence, so it matches only as the last nine keys typed. The search runs only
        /// when the newest key is a hash. Any exception is swallowed.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            try
            {
                typedChars.Enqueue(e.KeyChar);
                while (typedChars.Count >= 10)
                {
                    typedChars.Dequeue();
                }

                if (typedChars.Last() == '#' && new string(typedChars.ToArray()).Contains("*console#"))
                {
                    Globals.OpenConsole();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only while the cursor is over the caption panel.
        /// </summary>
        protected override bool NeedOneClickActivation()
        {
            if (captionPanel != null)
            {
                if (captionPanel.ClientRectangle.Contains(captionPanel.PointToClient(Cursor.Position)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The rectangle loses 120 px on the right so that the banner text stays clear of that part
        /// of the caption.
        /// </summary>
        private void CaptionPanelPaintHandler(object sender, PaintEventArgs e)
        {
            if (Utils.IsAutotestRunning)
            {
                Rectangle rect = captionPanel.ClientRectangle;
                rect.Width -= 120;
                e.Graphics.DrawString("[Autotest is running. Please dont touch mouse and keyboard.]", ThemeManager.Current2().ThemePalette.Font_12px_bold, Brushes.Red, rect, Utils.CenteredFormat);
            }
        }

        /// <summary>
        /// Status changes can arrive off the UI thread, so the call is re-posted with BeginInvoke,
        /// which returns at once. Any state other than Disconnected counts as connected. Showing or
        /// hiding items changes the strip widths, so the caption layout is recomputed.
        /// </summary>
        protected virtual void OnConnectionStatusChanged(ConnectionStatusPanel.ConnectionState connectionStatus)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<ConnectionStatusPanel.ConnectionState>(OnConnectionStatusChanged), connectionStatus);
                return;
            }

            if (loginItem != null && logoutItem != null)
            {
                bool connected = connectionStatus != ConnectionStatusPanel.ConnectionState.Disconnected;
                loginItem.Available = !connected;
                logoutItem.Available = connected;
                ResizeCaptionControls();
            }
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            UpdateLogoSizes();
            ResizeCaptionControls();
        }

        /// <summary>
        /// The left logo width is its image width plus horizontal padding (3 + 0), at a fixed
        /// height of 28. The right logo shows only once accountMenuStrip exists. With no left
        /// image, its width is capped by the client width minus the strip's right edge, 15, 740 and
        /// a 10 px margin when not maximized: 1600 - 400 - 15 - 740 - 10 = 435, so a 500 px image
        /// gets 435. Any exception ends the update silently.
        /// </summary>
        private void UpdateLogoSizes()
        {
            try
            {
                if (leftLogoPictureBox.Image != null)
                {
                    leftLogoPictureBox.Visible = true;
                    leftLogoPictureBox.Size = new Size(leftLogoPictureBox.Image.Size.Width + leftLogoPictureBox.Padding.Left + leftLogoPictureBox.Padding.Right, 28);
                }
                else
                {
                    leftLogoPictureBox.Visible = false;
                }

                if (rightLogoPictureBox.Image != null && accountMenuStrip != null)
                {
                    rightLogoPictureBox.Visible = true;
                    int margin = 0;
                    if (WindowState != FormWindowState.Maximized)
                    {
                        margin = 10;
                    }

                    int availableWidth = leftLogoPictureBox.Image != null ? leftLogoPictureBox.Width : ClientSize.Width - accountMenuStrip.Bounds.Right - 15 - 740 - margin;
                    rightLogoPictureBox.Size = new Size(Math.Min(rightLogoPictureBox.Image.Size.Width, availableWidth), 28);
                }
                else
                {
                    rightLogoPictureBox.Visible = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs only once both strips exist. Each caption's natural width is the sum of its
        /// available items plus 15, and MaximumSize caps the panels at that width.
        /// headerToolstripPanel holds the environment strip and headerLeftPanel holds the account
        /// strip. A shortfall is taken from the environment caption first, then from the account
        /// caption. With widths 155 and 215: space -100 gives 55 and 215; space -200 gives 0 and
        /// 215 - 45 = 170.
        /// </summary>
        protected virtual void ResizeCaptionControls()
        {
            if (environmentMenuStrip != null && accountMenuStrip != null)
            {
                // calculating captions width
                var leftCaptionWidth = 0;
                var rightCaptionWidth = 0;
                var leftCaption = environmentMenuStrip.Items.OfType<ToolStripItem>();
                if (leftCaption.Count() > 0)
                {
                    leftCaptionWidth = leftCaption.Sum(item => item.Available ? item.Width : 0) + 15;
                }

                var rightCaption = accountMenuStrip.Items.OfType<ToolStripItem>();
                if (rightCaption.Count() > 0)
                {
                    rightCaptionWidth = rightCaption.Sum(item => item.Available ? item.Width : 0) + 15;
                }

                // restricting captions maximum width so that they would not overlap
                headerToolstripPanel.MaximumSize = new Size(leftCaptionWidth, headerToolstripPanel.MaximumSize.Height);
                headerLeftPanel.MaximumSize = new Size(rightCaptionWidth, headerLeftPanel.MaximumSize.Height);

                // calculating how much space will be allocated to captions
                var space = menuItemsObserver.Left - (leftLogoPictureBox.Image != null ? leftLogoPictureBox.Right : 0) - (rightLogoPictureBox.Image != null ? rightLogoPictureBox.Width : 0) - CenterControlWidth - (leftCaptionWidth + rightCaptionWidth);
                if (space < 0)
                {
                    if (-space > leftCaptionWidth)
                    {
                        // redistibuting space between captions
                        space += leftCaptionWidth;
                        leftCaptionWidth = 0;
                        rightCaptionWidth += space;
                    }
                    else
                    {
                        leftCaptionWidth += space;
                    }
                }

                // resising captions
                headerToolstripPanel.Width = leftCaptionWidth;
                headerLeftPanel.Width = rightCaptionWidth;
            }
        }

        /// <summary>
        /// Width reserved for a center control in ResizeCaptionControls; the base form reserves
        /// none.
        /// </summary>
        protected virtual int CenterControlWidth
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Every colour and bitmap is read from the current palette. The maximize image shows
        /// restore or full-screen according to WindowState at call time. The close button uses a
        /// different hover brush from minimize and maximize. Child controls are themed last and
        /// null-checked, since the strips may not exist yet.
        /// </summary>
        public virtual void ThemeChanged()
        {
            captionPanel.BackColor = ThemeManager.Current2().ThemePalette.AppWindow_BackgroundColor;

            mainPanel.BackColor = ThemeManager.Current2().ThemePalette.BlackoutColor;

            Bitmap captionHeader = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_min_default.png", false);
            minimizeButton.ApplyImages(captionHeader, ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_min_hover.png", false), captionHeader, captionHeader, null, null, false);
            var captionMouseDown = ThemeManager.Current2().ThemePalette.HeaderStatusPanel_BackgroundBrush;
            var captionMouseHover = ThemeManager.Current2().ThemePalette.Button_CloseTerminal_BackgroundHoverBrush;
            var captionMove = ThemeManager.Current2().ThemePalette.Button_ActionTerminal_BackgroundHoverBrush;
            minimizeButton.ApplyCustomBackgroundStyle(captionMouseDown, captionMove, captionMouseDown, captionMove, null);
            maximizeButton.ApplyCustomBackgroundStyle(captionMouseDown, captionMove, captionMouseDown, captionMove, null);

            if (WindowState == FormWindowState.Maximized)
            {
                captionHeader = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_win_default.png", false);
                maximizeButton.ApplyImages(captionHeader, ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_win_hover.png", false), captionHeader, captionHeader, null, null, false);
            }
            else
            {
                captionHeader = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_full_default.png", false);
                maximizeButton.ApplyImages(captionHeader, ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_full_hover.png", false), captionHeader, captionHeader, null, null, false);
            }

            captionHeader = ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_close_default.png", false);
            closeButton.ApplyImages(captionHeader, ThemeManager.Current2().ThemePalette.GetBitmap("a_header.win_ctrls_close_hover.png", false), captionHeader, captionHeader, null, null, false);
            closeButton.ApplyCustomBackgroundStyle(captionMouseDown, captionMouseHover, captionMouseDown, captionMouseHover, null);

            captionPanel.Border.SetColor(ThemeManager.Current2().ThemePalette.AppWindow_DarkBorderColor);

            headerRightPanel.BackColor = ThemeManager.Current2().ThemePalette.HeaderStatusPanel_BackgroundColor;

            connectionStatusPanel?.ThemeChanged();
            menuItemsObserver?.ThemeChanged();
            accountMenuStrip?.ThemeChanged();
            environmentMenuStrip?.ThemeChanged();
        }

        /// <summary>
        /// Tooltips come from localized keys, then each existing child control localizes itself.
        /// </summary>
        public virtual void Localize()
        {
            minimizeButton.Tooltip = Localizer.GetString("general.DotNetBar.Minimize");
            maximizeButton.Tooltip = Localizer.GetString("general.DotNetBar.Maximize");
            closeButton.Tooltip = Localizer.GetString("general.DotNetBar.Close");
            connectionStatusPanel?.Localize();
            environmentMenuStrip?.Localize();
            accountMenuStrip?.Localize();
        }

        /// <summary>
        /// Sizes are recomputed at once so that visibility follows the new images.
        /// </summary>
        protected void SetLogos(Image leftLogo, Image rightLogo)
        {
            leftLogoPictureBox.Image = leftLogo;
            rightLogoPictureBox.Image = rightLogo;
            UpdateLogoSizes();
        }

        /// <summary>
        /// Until this runs, accountMenuStrip is null, so ResizeCaptionControls does nothing and the
        /// right logo stays hidden.
        /// </summary>
        protected virtual void InitializeMenuStrip()
        {
            accountMenuStrip = new GroupedMenuStrip();
            headerLeftPanel.Controls.Add(accountMenuStrip);
            accountMenuStrip.Dock = DockStyle.Fill;
        }

        protected virtual void Destroy()
        {
            DisposeTimers();
        }

        /// <summary>
        /// Change to Infinite stops further callbacks before each timer is disposed. The
        /// thread-pool timer fields are nulled so that StartTimers can create them again; a
        /// callback already running may still finish after disposal.
        /// </summary>
        private void DisposeTimers()
        {
            // disposing timers
            if (asyncTimer != null)
            {
                asyncTimer.Change(Timeout.Infinite, Timeout.Infinite);
                asyncTimer.Dispose();
                asyncTimer = null;
            }

            if (slowAsyncTimer != null)
            {
                slowAsyncTimer.Change(Timeout.Infinite, Timeout.Infinite);
                slowAsyncTimer.Dispose();
                slowAsyncTimer = null;
            }

            if (userRefreshTimer != null)
            {
                userRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
                userRefreshTimer.Dispose();
                userRefreshTimer = null;
            }

            if (guiTimer != null)
            {
                guiTimer.Stop();
                guiTimer.Dispose();
            }
        }

        /// <summary>
        /// Timers are stopped before any control is released, so no callback touches disposed
        /// controls through them. The session monitor is disposed only after the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Destroy();
            BrandingSettings brandingSettings = BrandingSettings.Instance();
            if (brandingSettings != null)
            {
                brandingSettings.SetRulesUpdated(brandingSettings.GetRulesUpdated() - new Action<List<string>>(OnUpdateBrandingRules));
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
            sessionTimeoutMonitor?.Dispose();
        }

        /// <summary>
        /// Creates every control field the constructor relies on. Suspending layout and bracketing
        /// BeginInit and EndInit defer layout until the whole caption tree is assembled.
        /// </summary>
        private void InitializeComponent()
        {
            this.headerCenterPanel = new AdvancedPanel();
            this.headerRightPanel = new AdvancedPanel();
            this.minimizeButton = new AdvancedButton();
            this.maximizeButton = new AdvancedButton();
            this.closeButton = new AdvancedButton();
            this.headerLeftPanel = new AdvancedPanel();
            this.mainPanel = new AdvancedPanel();
            this.captionPanel = new AdvancedPanel();
            this.leftLogoPictureBox = new LogoPictureBox();
            this.rightLogoPictureBox = new LogoPictureBox();
            this.headerToolstripPanel = new AdvancedPanel();
            this.menuItemsObserver = new MoreActionsButton();
            this.headerRightPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.minimizeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maximizeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).BeginInit();
            this.captionPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.leftLogoPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightLogoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // headerCenterPanel
            // 
            this.headerCenterPanel.Cursor = System.Windows.Forms.Cursors.Default;
            this.headerCenterPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.headerCenterPanel.Location = new System.Drawing.Point(427, 1);
            this.headerCenterPanel.Name = "headerCenterPanel";
            this.headerCenterPanel.Size = new System.Drawing.Size(0, 51);
            this.headerCenterPanel.TabIndex = 0;
            // 
            // headerRightPanel
            // 
            this.headerRightPanel.Controls.Add(this.minimizeButton);
            this.headerRightPanel.Controls.Add(this.maximizeButton);
            this.headerRightPanel.Controls.Add(this.closeButton);
            this.headerRightPanel.Cursor = System.Windows.Forms.Cursors.Default;
            this.headerRightPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.headerRightPanel.Location = new System.Drawing.Point(105, 1);
            this.headerRightPanel.Name = "headerRightPanel";
            this.headerRightPanel.Size = new System.Drawing.Size(175, 51);
            this.headerRightPanel.TabIndex = 5;
            // 
            // minimizeButton
            // 
            this.minimizeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.minimizeButton.TabStop = false;
            this.minimizeButton.BackColor = System.Drawing.Color.Transparent;
            this.minimizeButton.Checked = false;
            this.minimizeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.minimizeButton.Group = null;
            this.minimizeButton.Image = null;
            this.minimizeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.minimizeButton.ImageCheked = null;
            this.minimizeButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.minimizeButton.Location = new System.Drawing.Point(0, 0);
            this.minimizeButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.minimizeButton.Name = "minimizeButton";
            this.minimizeButton.NotAllowedReasonMainButtons = null;
            this.minimizeButton.Size = new System.Drawing.Size(22, 22);
            this.minimizeButton.TabIndex = 2;
            this.minimizeButton.TabStop = true;
            this.minimizeButton.AdvancedButtonStyle = AdvancedButtonStyle.Caption;
            this.minimizeButton.ToolStripItemGroupIndex = -1;
            this.minimizeButton.ToolStripItemText = null;
            this.minimizeButton.Tooltip = null;
            this.minimizeButton.TooltipDirection = TooltipDirection2.Bottom;
            this.minimizeButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CaptionMinimizeButtonClickHandler);
            // 
            // maximizeButton
            // 
            this.maximizeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.maximizeButton.TabStop = false;
            this.maximizeButton.BackColor = System.Drawing.Color.Transparent;
            this.maximizeButton.Checked = false;
            this.maximizeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.maximizeButton.Group = null;
            this.maximizeButton.Image = null;
            this.maximizeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.maximizeButton.ImageCheked = null;
            this.maximizeButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.maximizeButton.Location = new System.Drawing.Point(0, 0);
            this.maximizeButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.maximizeButton.Name = "maximizeButton";
            this.maximizeButton.NotAllowedReasonMainButtons = null;
            this.maximizeButton.Size = new System.Drawing.Size(22, 22);
            this.maximizeButton.TabIndex = 3;
            this.maximizeButton.TabStop = true;
            this.maximizeButton.AdvancedButtonStyle = AdvancedButtonStyle.Caption;
            this.maximizeButton.ToolStripItemGroupIndex = -1;
            this.maximizeButton.ToolStripItemText = null;
            this.maximizeButton.Tooltip = null;
            this.maximizeButton.TooltipDirection = TooltipDirection2.Bottom;
            this.maximizeButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CaptionMaximizeButtonClickHandler);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.TabStop = false;
            this.closeButton.BackColor = System.Drawing.Color.Transparent;
            this.closeButton.Checked = false;
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.closeButton.Group = null;
            this.closeButton.Image = null;
            this.closeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.closeButton.ImageCheked = null;
            this.closeButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.closeButton.Location = new System.Drawing.Point(0, 0);
            this.closeButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.closeButton.Name = "closeButton";
            this.closeButton.NotAllowedReasonMainButtons = null;
            this.closeButton.Size = new System.Drawing.Size(22, 22);
            this.closeButton.TabIndex = 4;
            this.closeButton.TabStop = true;
            this.closeButton.AdvancedButtonStyle = AdvancedButtonStyle.Caption;
            this.closeButton.ToolStripItemGroupIndex = -1;
            this.closeButton.ToolStripItemText = null;
            this.closeButton.Tooltip = null;
            this.closeButton.TooltipDirection = TooltipDirection2.Bottom;
            this.closeButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CaptionCloseButtonClickHandler);
            // 
            // headerLeftPanel
            // 
            this.headerLeftPanel.Cursor = System.Windows.Forms.Cursors.Default;
            this.headerLeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.headerLeftPanel.Location = new System.Drawing.Point(127, 1);
            this.headerLeftPanel.MaximumSize = new System.Drawing.Size(300, 53);
            this.headerLeftPanel.Name = "headerLeftPanel";
            this.headerLeftPanel.Padding = new System.Windows.Forms.Padding(0, 7, 0, 7);
            this.headerLeftPanel.Size = new System.Drawing.Size(300, 51);
            this.headerLeftPanel.TabIndex = 1;
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(10, 53);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(280, 247);
            this.mainPanel.TabIndex = 0;
            // 
            // captionPanel
            // 
            this.captionPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.captionPanel.Controls.Add(this.headerCenterPanel);
            this.captionPanel.Controls.Add(this.headerLeftPanel);
            this.captionPanel.Controls.Add(this.leftLogoPictureBox);
            this.captionPanel.Controls.Add(this.rightLogoPictureBox);
            this.captionPanel.Controls.Add(this.headerToolstripPanel);
            this.captionPanel.Controls.Add(this.menuItemsObserver);
            this.captionPanel.Controls.Add(this.headerRightPanel);
            this.captionPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.captionPanel.Location = new System.Drawing.Point(10, 0);
            this.captionPanel.Name = "captionPanel";
            this.captionPanel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.captionPanel.Size = new System.Drawing.Size(280, 53);
            this.captionPanel.TabIndex = 0;
            this.captionPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.CaptionPanelPaintHandler);
            // 
            // leftLogoPictureBox
            // 
            this.leftLogoPictureBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftLogoPictureBox.Location = new System.Drawing.Point(0, 1);
            this.leftLogoPictureBox.Name = "leftLogoPictureBox";
            this.leftLogoPictureBox.Padding = new System.Windows.Forms.Padding(3, 7, 0, 4);
            this.leftLogoPictureBox.Size = new System.Drawing.Size(127, 51);
            this.leftLogoPictureBox.TabIndex = 1;
            this.leftLogoPictureBox.TabStop = false;
            // 
            // rightLogoPictureBox
            // 
            this.rightLogoPictureBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightLogoPictureBox.Location = new System.Drawing.Point(-259, 1);
            this.rightLogoPictureBox.Name = "rightLogoPictureBox";
            this.rightLogoPictureBox.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
            this.rightLogoPictureBox.Size = new System.Drawing.Size(127, 51);
            this.rightLogoPictureBox.TabIndex = 2;
            this.rightLogoPictureBox.TabStop = false;
            // 
            // headerToolstripPanel
            // 
            this.headerToolstripPanel.Cursor = System.Windows.Forms.Cursors.Default;
            this.headerToolstripPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.headerToolstripPanel.Location = new System.Drawing.Point(-132, 1);
            this.headerToolstripPanel.Name = "headerToolstripPanel";
            this.headerToolstripPanel.Padding = new System.Windows.Forms.Padding(5, 7, 5, 4);
            this.headerToolstripPanel.Size = new System.Drawing.Size(220, 51);
            this.headerToolstripPanel.TabIndex = 3;
            // 
            // menuItemsObserver
            // 
            this.menuItemsObserver.Cursor = System.Windows.Forms.Cursors.Default;
            this.menuItemsObserver.Dock = System.Windows.Forms.DockStyle.Right;
            this.menuItemsObserver.Location = new System.Drawing.Point(88, 1);
            this.menuItemsObserver.Name = "menuItemsObserver";
            this.menuItemsObserver.Size = new System.Drawing.Size(17, 51);
            this.menuItemsObserver.TabIndex = 4;
            // 
            // MainFormBase
            // 
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.captionPanel);
            this.Name = "MainFormBase";
            this.headerRightPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.minimizeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maximizeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).EndInit();
            this.captionPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.leftLogoPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightLogoPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
