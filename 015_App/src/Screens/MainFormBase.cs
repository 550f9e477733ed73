using System.Collections.Generic;
using CacheBridge = ControlLayout.SessionInactivityMonitor;
using LogoPictureBox = App.ConnectionSetup.ClickThroughPictureBox;
using PanelWithBorder = AdvancedControls.AdvancedPanel;

namespace Screens
{
#if !WIN64 && !PDAONLY
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Xml;
    using System.Windows.Forms;
    using System.Collections;
#if !PDAMOBILE
    /// <summary>
    /// Summary for MainForm.
    /// </summary>
    public class MainFormBase : App.Windows.AdvancedMainForm, Resources.IPropertyProvider
    {
        #region Constructor & Destructor

        public MainFormBase()
        {
            InitializeComponent();
            keyBuffer = new Queue<char>();

            InitializeCaptionPanel();

            buttonMaximizeRestore = maximizeButton;

            cacheBridge = new CacheBridge(this);
            Charting.AppContext.Instance.ClientSizeChanged += new System.EventHandler(cacheBridge.OnActivity);
            global::Charting.UserSession.Current.Manager.Connected += new System.EventHandler(multiDataCache_OnLoaded);
            global::Charting.UserSession.Current.OnIsAllowedChanged += new RefreshHandler(multiDataCache_OnIsAllowedChanged);
        }

        protected virtual void multiDataCache_OnLoaded(object sender, EventArgs e)
        {
            CacheBridge.LastCheckTime = DateTime.UtcNow;
            cacheBridge?.LoadTimeoutFromBranding(null);
        }

        protected virtual void multiDataCache_OnIsAllowedChanged()
        {
            cacheBridge?.LoadTimeoutFromBranding(null);
        }

        private void InitializeCaptionPanel()
        {
            Connections.VendorConnection account = TradeHistory.TradeApplication.Instance.Connections?.Count > 0 ? (Connections.VendorConnection)TradeHistory.TradeApplication.Instance.Connections.Connections[0] : null;
            
            this.connectionPanel = new OrderEntry2.ConnectionStatusBox(account);
            this.connectionPanel.ConnectionStatusChanged += new Action<OrderEntry2.ConnectionStatusBox.ConnectionState>(OnConnectionStatusChanged);
            this.connectionPanel.Resize += new System.EventHandler(connectionStatusPanel_Resize);
            this.connectionPanel.Dock = DockStyle.Fill;

            this.footerPanel = new Panel();
            footerPanel.Dock = DockStyle.Bottom;
            footerPanel.Height = 35;
            footerPanel.Padding = new Padding(0, 0, 4, 0);

            footerPanel.Controls.Add(this.connectionPanel);
            this.rightHeaderPanel.Controls.Add(footerPanel);
            
            this.RegisterCaptionControls(new Control[]
                                                              {
                                                                  connectionPanel,
                                                              }
                                                              );
        }
        
        #endregion
   
        #region Timers

        public void StartTimers()
        {
            #region 100 ms timer
            if (fastTimer == null)
            {
                fastTimer = new System.Threading.Timer(AsyncTimer);
                fastTimer.Change(100, 100);
            }
            #endregion

            #region 1000 ms timer
            if (slowTimer == null)
            {
                slowTimer = new System.Threading.Timer(SlowAsyncTimer);
                slowTimer.Change(1000, 1000);
            }

            #endregion

            #region Loop autosave timer
            if (autoRefreshTimer == null)
            {
                int debugCoefficient = FeatureToggles.IsDebugMode() ? 1000 : 500;
                autoRefreshTimer = new System.Threading.Timer(ProcessProgramIniAutoSave);
                autoRefreshTimer.Change(debugCoefficient, debugCoefficient);
            }
            #endregion

            #region GUI timer
            if (guiTimer == null)
            {
                guiTimer = new System.Windows.Forms.Timer();
                guiTimer.Interval = 100;
                guiTimer.Tick += new EventHandler(GuiTimer_Tick);
                guiTimer.Start();
            }
            #endregion
        }

        protected virtual void AsyncTimer(object sender)
        {
            if (CacheBridge.SessionTimeout != new TimeSpan())
            {
                cacheBridge.CheckInactivity();
            }
        }

        protected virtual void SlowAsyncTimer(object sender)
        {
            Instruments2.NonceProvider.Current2().EwEB();

            slowTickCount++;
            if (slowTickCount >= 600) // 600 = 60 (sec) * 10 (minutes)
            {
                slowTickCount = 0;
                AutoSaveWorkspaces();
                AutoSaveProgramIni();
            }
        }

        private void ProcessProgramIniAutoSave(object sender)
        {
            lock (timerCallbackLock)
            {
                if (inTimerCallback)
                    return;
                inTimerCallback = true;
            }
            try
            {
                global::Charting.UserSession.Current.ProcessProgramIniAutoSave();
                Reconnection.ReconnectManager.Instance.CheckConnection();
            }
            catch (Exception error)
            {
                com.TalnoNor.Trading.util.Utils.LogException(error);
            }
            finally
            {
                inTimerCallback = false;
            }
        }

        /// <summary>
        /// Override this method for saving current packages workspace layout in atomatic thread
        /// </summary>
        protected virtual void AutoSaveWorkspaces()
        {
            
        }

        /// <summary>
        /// Write settings to programini
        /// </summary>
        protected virtual void AutoSaveProgramIni()
        {
            com.TalnoNor.Trading.util.Utils.Log(Charting.Localization2.Translate("programini.autosave.start"));
            
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.TryEnter(syncRoot, ref lockTaken);
                if (lockTaken) Save(false);
            }
            catch(System.Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(syncRoot);
            }
            com.TalnoNor.Trading.util.Utils.Log(Charting.Localization2.Translate("programini.autosave.finished"));
        }

        public virtual bool Save(bool show)
        {
            return false;
        }

        protected virtual void GuiTimer_Tick(object sender, EventArgs e)
        {
            if (guiTickCount <= 6)
                guiTickCount++;
            if (guiTickCount > 6) // определям, что значения до 6 на итнервале > 100 мс - отвечают за первичный старт и инициализацию.
                connectionPanel?.Redraw();
        }

        public void RaiseBackgr6Tick()
        {
            if (Backgr6Tick != null)
                Backgr6Tick();
        }

        public void RaiseBackgrTick()
        {
            if (BackgrTick != null)
                BackgrTick();
        }

        public void RaiseGuiTick6()
        {
            if (GuiTick6 != null)
                GuiTick6();
        }

        public void RaiseGuiTick1()
        {
            if (GuiTick1 != null)
                GuiTick1();
        }

        public event RefreshHandler Backgr6Tick;
        public event RefreshHandler BackgrTick;
        public event RefreshHandler GuiTick1;
        public event RefreshHandler GuiTick6;

        #endregion

        #region Implementation of IPropertyProvider

        public XmlNode WorkspaceState
        {
            get
            {
                XmlElement propsNode = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("properties");
                propertyList = Properties;
                for (int i = 0; i < propertyList.Count; i++)
                {
                    Charting.DynProperty property = propertyList[i] as Charting.DynProperty;
                    if (property != null)
                    {
                        propsNode.AppendChild(Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(property.ToXmlNode(), true));
                    }
                }
                return propsNode;
            }
            set
            {
                propertyList = ParseProperties(value);
                callBack(propertyList);
            }
        }

        ArrayList propertyList = null;
        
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

        public static ArrayList ParseProperties(System.Xml.XmlNode value)
        {
            ArrayList propertiesCollection = ArrayList.Synchronized(new ArrayList());
            if (value == null)
                return propertiesCollection;

            try
            {
                int nodeCnt = value.ChildNodes.Count;
                for (int i = 0; i < nodeCnt; i++)
                {
                    try
                    {
                        System.Xml.XmlNode node = value.ChildNodes[i];
                        if (node.Name != "property")
                            continue;

                        PropertyItem property = new PropertyItem(node);
                        propertiesCollection.Add(property);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return propertiesCollection;

        }

        #endregion

        #region Init, clear orders

        // MainForm's InTray setter keeps its state in this field, so the getter here reads it.
        protected bool inTray = false;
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

        public virtual void Initialize()
        {
            this.RegisterCaptionControls(new Control[]
                                   {
                                       leftHeaderPanel,
                                       centerHeaderPanel,
                                       rightHeaderPanel,
                                   });
        }

        public virtual void Reinitialize()
        {
            if (connectionPanel != null)
                connectionPanel.SelectActiveConnection();

            if (menuStrip != null)
            {
                menuStrip.UpdateItemsVisibility();
                ChartActionToolStrip.Initialize(menuStrip.Items);
                menuStrip.Localize();
            }
        }
        #endregion

        #region Run processes

        public void Run(bool? needConnect = null)
        {
            if (!RssManagement.TradeController.ExitRequested && MainFormBase.TryLogin(needConnect))
            {
                Initialize();
                System.Windows.Forms.Application.Run(this);
            }
            else
            {
                Charting.AppContext.Instance.Shutdown();
                base.Dispose();
            }
        }

        internal static bool TryLogin(bool? needConnect = null)
        {
            // The WPF login screen (LoginScreenWPF) is not part of this build: the WinForms login
            // screen always takes the login.
            return new LoginForms.LoginPrompt().ShowLoginDialog(needConnect);
        }
        #endregion

        #region Clic & MouseleaveButton handler
        private void OnMouseMinimizeButton(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                this.MinimizeWindow();
            this.ActiveControl = null;
        }

        private void OnMouseMaximizeButton(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                this.ToggleMaximize();
            this.ActiveControl = null;
        }

        private void OnMouseCloseButton(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                this.Close();
            this.ActiveControl = null;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            try
            {
                keyBuffer.Enqueue(e.KeyChar);

                while (keyBuffer.Count > 10)
                {
                    keyBuffer.Dequeue();
                }

                char end = keyBuffer.Last();
                if (end == '#') // символ конца слова
                {
                    string word = new string(keyBuffer.ToArray());
                    if (word.Contains("*settings#"))
                    {
                        ConsoleForm.ShowInstance();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A character typed in a panel that sits in a window of its own (the panels forward it): it goes through
        /// the same last-keys check as a key typed in the main window (the console opens on "*settings#").
        /// </summary>
        public void ProcessKeyPress(char keyChar)
        {
            OnKeyPress(new KeyPressEventArgs(keyChar));
        }

        protected override bool NeedOneClickActivation()
        {
            if (captionPanel != null)
            {
                if (captionPanel.Bounds.Contains(captionPanel.PointToClient(Cursor.Position)))
                    return true;
            }
            return false;
        }

        protected virtual void OnConnectionStatusChanged(OrderEntry2.ConnectionStatusBox.ConnectionState connectionStatus)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<OrderEntry2.ConnectionStatusBox.ConnectionState>(OnConnectionStatusChanged), new object[] { connectionStatus });
                return;
            }
        }

        private void connectionStatusPanel_Resize(object sender, EventArgs e)
        {
            rightHeaderPanel.Width = connectionPanel.Width;
            ResizeCaptionControls();
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            HideShowPictures();
            ResizeCaptionControls();
        }

        private void HideShowPictures()
        {
            try
            {
                if (leftLogoBox.Image != null)
                {
                    leftLogoBox.Visible = true;
                    leftLogoBox.Width = leftLogoBox.Padding.Left + leftLogoBox.Image.Size.Width + leftLogoBox.Padding.Right;
                }
                else
                    leftLogoBox.Visible = false;

                if (rightLogoBox.Image != null && menuStrip!= null)
                {
                    rightLogoBox.Visible = true;

                    int iConnectionStatusIconWith = 0;
                    if (WindowState != FormWindowState.Maximized)
                    {
                        iConnectionStatusIconWith = 10;
                    }

                    int width = leftLogoBox.Image != null ? leftLogoBox.Width :
                                this.ClientSize.Width - menuStrip.Bounds.Right - 15 - 740 - iConnectionStatusIconWith;

                    Size size = new Size(Math.Min(rightLogoBox.Image.Size.Width, width), 28);
                    rightLogoBox.Size = size;
                }
                else
                    rightLogoBox.Visible = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resize function for caption button derived classes
        /// </summary>
        protected virtual void ResizeCaptionControls()
        {

        }
        protected virtual int CenterControlWidth
        {
            get
            {
                return 0;
            }
            
        }

        #endregion

        #region ThemeChanger
        
        public virtual void ThemeChanged()
        {
            var colors = AppContext2.Instance.ThemeColors.Colors;

            captionPanel.BackColor = colors.MainFormBase_CaptionPanel_BackColor;
            mainPanel.BackColor = colors.MainFormBase_BackgroundColor;

            Bitmap minimizeButtonImage = AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_min_default.png", false);
            minimizeButton.ApplyImages(minimizeButtonImage, AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_min_hover.png", false), minimizeButtonImage, minimizeButtonImage, null, null, false); ;

            var transparentBrush = System.Drawing.Brushes.Transparent;
            var closeHoverBrush = BrushFactory.CreateSolidBrush(colors.Window_HeaderCloseButtonHoverStateBackgroundColor);
            var hoverBrush = BrushFactory.CreateSolidBrush(colors.Window_HeaderButtonHoverStateBackgroundColor);
            minimizeButton.ApplyCustomBackgroundStyle(transparentBrush, hoverBrush, transparentBrush, hoverBrush, null);
            maximizeButton.ApplyCustomBackgroundStyle(transparentBrush, hoverBrush, transparentBrush, hoverBrush, null);
            if (WindowState == FormWindowState.Maximized)
            {
                Bitmap maximizeButtonImage = AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_win_default.png", false);
                maximizeButton.ApplyImages(maximizeButtonImage, AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_win_hover.png", false), maximizeButtonImage, maximizeButtonImage, null, null, false);
            }
            else
            {
                Bitmap maximizeButtonImage = AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_full_default.png", false);
                maximizeButton.ApplyImages(maximizeButtonImage, AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_full_hover.png", false), maximizeButtonImage, maximizeButtonImage, null, null, false);
            }

            Bitmap closeButtonImage = AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_close_default.png", false);
            closeButton.ApplyImages(closeButtonImage, AppContext2.Instance.ThemeColors.GetBitmap("a_header.win_ctrls_close_hover.png", false), closeButtonImage, closeButtonImage, null, null, false);
            closeButton.ApplyCustomBackgroundStyle(transparentBrush, closeHoverBrush, transparentBrush, closeHoverBrush, null);
            
            this.captionPanel.LeftBorder.OuterColor = AppContext2.Instance.ThemeColors.Colors.MainFormBase_BorderSecription_OuterColor;
            connectionPanel?.ThemeChanged();
            menuStrip?.ThemeChanged();
        }
        #endregion

        #region Localize
        public virtual void Localize()
        {
            minimizeButton.Tooltip = Charting.Localization2.Translate("general.DotNetBar.Minimize");
            maximizeButton.Tooltip = Charting.Localization2.Translate("general.DotNetBar.Maximize");
            closeButton.Tooltip = Charting.Localization2.Translate("general.DotNetBar.Close");

            if (connectionPanel != null)
                connectionPanel.Localize();
            if (menuStrip != null)
                menuStrip.Localize();
        }

        protected void SetLogos(Image leftLogo, Image rightLogo)
        {
            leftLogoBox.Image = leftLogo;
            rightLogoBox.Image = rightLogo;
            HideShowPictures();
        }

        #endregion

        #region MenuStrip

        protected virtual void InitializeMenuStrip()
        {
            menuStrip = new AccountLookup.GroupedMenuStrip();
            menuStrip.MouseLeave += MenuStripMouseLeave;
            menuStrip.ItemAdded += MenuStrip_ItemAdded;
            menuStrip.ItemRemoved += MenuStrip_ItemRemoved;
            this.leftHeaderPanel.Controls.Add(menuStrip);
            menuStrip.Dock = DockStyle.Fill;
        }

        private void MenuStrip_ItemAdded(object sender, ToolStripItemEventArgs e)
        {
            if (e.Item is ToolStripDropDownItem item)
            {
                item.MouseHover += MenuItem_MouseOver;
                item.DropDown.MouseLeave += MenuStripMouseLeave;
            }
        }

        private void MenuStrip_ItemRemoved(object sender, ToolStripItemEventArgs e)
        {
            if (e.Item is ToolStripDropDownItem item)
            {
                item.MouseHover -= MenuItem_MouseOver;
                item.DropDown.MouseLeave -= MenuStripMouseLeave;
            }
        }

        private void MenuItem_MouseOver(object sender, EventArgs e)
        {
            if (sender is ToolStripDropDownItem item)
                item.ShowDropDown();
        }

        private void MenuStripMouseLeave(object sender, EventArgs e)
        {
            ToolStripDropDownItem pressedDropDownItem = menuStrip.Items.OfType<ToolStripDropDownItem>().FirstOrDefault(item => item.Pressed);
            if (pressedDropDownItem != null)
            {
                if (!pressedDropDownItem.DropDown.Bounds.Contains(Control.MousePosition))
                    pressedDropDownItem.HideDropDown();
            }
        }
        #endregion

        #region UnInitialize

        protected virtual void Destroy()
        {
            DeleteTimer();
        }

        private void DeleteTimer()
        {
            if (fastTimer != null)
            {
                fastTimer.Change(-1, -1);
                fastTimer.Dispose();
                fastTimer = null;
            }

            if (slowTimer != null)
            {
                slowTimer.Change(-1, -1);
                slowTimer.Dispose();
                slowTimer = null;
            }

            if (autoRefreshTimer != null)
            {
                autoRefreshTimer.Change(-1, -1);
                autoRefreshTimer.Dispose();
                autoRefreshTimer = null;
            }

            if (guiTimer != null)
            {
                guiTimer.Stop();
                guiTimer.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            Destroy();
            if (disposing)
            {
                // The windows this one owns (the workspaces with their panels) go with it, as the
                // framework's Form.Dispose does; Mono's only lets them go.
                foreach (Form owned in OwnedForms)
                {
                    owned.Dispose();
                }
                if (ownedResource != null)
                {
                    ownedResource.Dispose();
                }
            }
            base.Dispose(disposing);

            this.cacheBridge?.Dispose();
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.centerHeaderPanel = new PanelWithBorder();
            this.rightHeaderPanel = new PanelWithBorder();
            this.actionsPanel = new PanelWithBorder();
            this.minimizeButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.maximizeButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.closeButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.leftHeaderPanel = new PanelWithBorder();
            this.mainPanel = new PanelWithBorder();
            this.centerPanel = new PanelWithBorder();
            this.captionPanel = new PanelWithBorder();
            this.leftLogoBox = new LogoPictureBox();
            this.rightLogoBox = new LogoPictureBox();
            this.rightHeaderPanel.SuspendLayout();
            this.actionsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.minimizeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maximizeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).BeginInit();
            this.captionPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.leftLogoBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightLogoBox)).BeginInit();
            this.SuspendLayout();
            // 
            // headerCenterPanel
            // 
            this.centerHeaderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.centerHeaderPanel.Name = "headerCenterPanel";
            this.centerHeaderPanel.TabIndex = 0;
            this.centerHeaderPanel.Padding = Padding.Empty;
            // 
            // headerRightPanel
            // 
            this.rightHeaderPanel.Controls.Add(this.actionsPanel);
            this.rightHeaderPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightHeaderPanel.Name = "headerRightPanel";
            this.rightHeaderPanel.Width = 100;
            this.rightHeaderPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            // 
            // actionsButtonsPanel
            // 
            this.actionsPanel.Controls.Add(this.minimizeButton);
            this.actionsPanel.Controls.Add(this.maximizeButton);
            this.actionsPanel.Controls.Add(this.closeButton);
            this.actionsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.actionsPanel.Name = "actionsButtonsPanel";
            this.actionsPanel.TabIndex = 5;
            this.actionsPanel.Height = 22;
            // 
            // minimizeButton
            // 
            this.minimizeButton.Dock = System.Windows.Forms.DockStyle.Right;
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
            this.minimizeButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.ToolBar;
            this.minimizeButton.ToolStripItemGroupIndex = -1;
            this.minimizeButton.ToolStripItemText = null;
            this.minimizeButton.Tooltip = null;
            this.minimizeButton.TooltipDirection = AdvancedControls.TooltipPlacement.Top;
            this.minimizeButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseMinimizeButton);
            // 
            // maximizeButton
            // 
            this.maximizeButton.Dock = System.Windows.Forms.DockStyle.Right;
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
            this.maximizeButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.ToolBar;
            this.maximizeButton.ToolStripItemGroupIndex = -1;
            this.maximizeButton.ToolStripItemText = null;
            this.maximizeButton.Tooltip = null;
            this.maximizeButton.TooltipDirection = AdvancedControls.TooltipPlacement.Top;
            this.maximizeButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseMaximizeButton);
            // 
            // closeButton
            // 
            this.closeButton.Dock = System.Windows.Forms.DockStyle.Right;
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
            this.closeButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.ToolBar;
            this.closeButton.ToolStripItemGroupIndex = -1;
            this.closeButton.ToolStripItemText = null;
            this.closeButton.Tooltip = null;
            this.closeButton.TooltipDirection = AdvancedControls.TooltipPlacement.Top;
            this.closeButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseCloseButton);
            // 
            // headerLeftPanel
            // 
            this.leftHeaderPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftHeaderPanel.AutoSize = true;
            this.leftHeaderPanel.Name = "headerLeftPanel";
            this.leftHeaderPanel.Padding = new System.Windows.Forms.Padding(0, 9, 0, 9);
            this.leftHeaderPanel.TabIndex = 1;
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(280, 247);
            this.mainPanel.TabIndex = 0;
            // 
            // centerPanel
            // 
            this.centerPanel.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.centerPanel.Controls.Add(this.mainPanel);
            this.centerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.centerPanel.Name = "centerPanel";
            this.centerPanel.TabIndex = 0;
            // 
            // captionPanel
            // 
            this.captionPanel.BackColor = System.Drawing.Color.FromArgb(34, 34, 34);
            this.captionPanel.Controls.Add(this.centerHeaderPanel);
            this.captionPanel.Controls.Add(this.leftHeaderPanel);
            this.captionPanel.Controls.Add(this.leftLogoBox);
            this.captionPanel.Controls.Add(this.rightLogoBox);
            this.captionPanel.Controls.Add(this.rightHeaderPanel);
            this.captionPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.captionPanel.Name = "captionPanel";
            this.captionPanel.MinimumSize = new System.Drawing.Size(this.captionPanel.MinimumSize.Width, 53);
            this.captionPanel.Height = 53;
            this.captionPanel.TabIndex = 0;
            // 
            // leftLogoPictureBox
            // 
            this.leftLogoBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftLogoBox.Name = "leftLogoPictureBox";
            this.leftLogoBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.leftLogoBox.Padding = new System.Windows.Forms.Padding(10, 8, 0, 8);
            this.leftLogoBox.Width = 127;
            this.leftLogoBox.TabIndex = 1;
            this.leftLogoBox.TabStop = false;
            // 
            // rightLogoPictureBox
            // 
            this.rightLogoBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightLogoBox.Location = new System.Drawing.Point(-259, 1);
            this.rightLogoBox.Name = "rightLogoPictureBox";
            this.rightLogoBox.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
            this.rightLogoBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.rightLogoBox.Size = new System.Drawing.Size(127, 51);
            this.rightLogoBox.TabIndex = 2;
            this.rightLogoBox.TabStop = false;
            // 
            // MainFormBase
            // 
            this.Controls.Add(this.centerPanel);
            this.Controls.Add(this.captionPanel);
            this.Name = "MainFormBase";
            this.rightHeaderPanel.ResumeLayout(false);
            this.actionsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.minimizeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maximizeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.closeButton)).EndInit();
            this.captionPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.leftLogoBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightLogoBox)).EndInit();
            this.ResumeLayout(false);
            
        }
        #endregion

        #region Members

        private object syncRoot = new object();

        public static List<App.Panels.ApplicationPanelBase> registeredItems = new List<App.Panels.ApplicationPanelBase>();

        //Timers
        private System.Threading.Timer fastTimer;
        private System.Windows.Forms.Timer guiTimer;
        private System.Threading.Timer slowTimer = null;
        private int slowTickCount = 0;
        private System.Threading.Timer autoRefreshTimer = null;
        private bool inTimerCallback = false;
        private readonly object timerCallbackLock = new object();

        #endregion

        #region Headers panels

        #region Variables
        protected System.ComponentModel.Container ownedResource = null;
        
        /// <summary>
        /// Timers tick counter
        /// </summary>
        private int guiTickCount = 0;

        /// <summary>
        /// The connection status status panel
        /// </summary>
        protected OrderEntry2.ConnectionStatusBox connectionPanel;
        private Panel footerPanel;
        
        protected AccountLookup.GroupedMenuStrip menuStrip;

        // Panels area
        protected PanelWithBorder captionPanel;
        private PanelWithBorder leftHeaderPanel;
        private PanelWithBorder centerHeaderPanel;
        private PanelWithBorder rightHeaderPanel;
        protected PanelWithBorder centerPanel;
        protected PanelWithBorder mainPanel;
        private LogoPictureBox leftLogoBox;
        private LogoPictureBox rightLogoBox;

        // Action Buttons Panel & Buttons
        private PanelWithBorder actionsPanel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton minimizeButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton maximizeButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton closeButton;

        private CacheBridge cacheBridge;
        private Queue<char> keyBuffer;
        #endregion
        #endregion
    }
#endif
#endif
}
