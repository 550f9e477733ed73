/*
 * Builds and runs the trading client's main window as a lazily created single instance. The
 * constructor registers session callbacks for messages, reports, trades, strategies and
 * notifications. Initialize then does one-time setup: it builds the bars and menus, applies saved
 * XML settings and workspaces, and hands callbacks to lower libraries. Work that needs loaded data
 * or a loaded workspace host is deferred: strategy subscriptions are queued until isLoaded is set,
 * and data-loaded events only set dataLoadPending until the host is ready. Reinitialize,
 * ApplyThemeToAll and RepopulateFromCache push refreshes out to every hosted window and to the
 * active panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Utils = com.TalnoNor.Trading.util.Utils;

namespace NetTrader
{
    [ControlNameAttribute("NewNetTrader")]
    public partial class MainForm : MainFormBase, Localization.IApp
    {
        public bool ToolbarVisible
        {
            get
            {
                return toolbarVisible;
            }
            set
            {
                // A branding setting that hides the toolbar wins over the caller, so assigning
                // true still stores false.
                if (AppContext2.BrandingSettings.IsToolbarHidden())
                {
                    toolbarVisible = false;
                }
                else
                {
                    toolbarVisible = value;
                }

                // The strip may not exist yet; the field is still updated, so later code that
                // reads it sees the stored value.
                if (ToolStrip2 != null)
                {
                    ToolStrip2.Visible = toolbarVisible;
                }

                // Visibility changes the space the other children can use, so bounds are
                // recalculated on every set, even when the value did not change.
                LayoutChildBounds();
            }
        }

        public bool AdminPanelVisible
        {
            get
            {
                return adminPanelVisible;
            }
            set
            {
                if (AppContext2.AppContext.CurrentUser().Session.HasFunction("FUNCTION_USERSADMIN"))
                {
                    adminPanelVisible = false;
                }
                else
                {
                    adminPanelVisible = value;
                }

                if (InfoToolStrip != null)
                {
                    InfoToolStrip.Visible = adminPanelVisible;
                }

                LayoutChildBounds();
            }
        }

        public bool StatusBarVisible
        {
            get
            {
                return statusBarVisible;
            }
            set
            {
                statusBarVisible = value;
                // The setting is kept even when the messaging bar is absent, and layout still
                // runs.
                if (OrderMessaging != null)
                {
                    OrderMessaging.Visible = statusBarVisible;
                }

                LayoutChildBounds();
            }
        }

        public RssManagement.Workspace ViewSettings
        {
            get
            {
                return null;
            }
        }

        public event EventHandler Reinitialized;

        /// <summary>
        /// Lets callers test for the form without triggering construction, which Instance would do.
        /// </summary>
        public static bool IsInstanceCreated
        {
            get
            {
                return instance != null;
            }
        }

        public static MainForm Instance
        {
            get
            {
                // The first access runs the constructor, with all its session wiring; later
                // accesses return the same object.
                if (instance == null)
                {
                    instance = new MainForm();
                }

                return instance;
            }
        }

        public bool IsSaveEnabled
        {
            get
            {
                return saveEnabled;
            }
            set
            {
                saveEnabled = value;
                if (ViewSettings != null)
                {
                    var state = ViewSettings.IsLocked;
                }
            }
        }

        public bool IsSupported(int code)
        {
            return false;
        }

        internal OrderEntry.AccountDetailsWidget AccountDetails
        {
            get
            {
                return accountWidget;
            }
        }

        public event Action SettingsChanged;

        public MainForm()
        {
            // Defaults and lists are set before any handler is registered, because
            // HandleTradingStrategy appends to pendingStrategySubscriptions as soon as the session
            // can call it.
            statusBarVisible = true;
            layoutMode = 1;
            // The current user is cached here, and most later session calls go through this field.
            AppContext3 = AppContext2.AppContext.CurrentUser();
            MainWindowHost = RssManagement.WorkspaceRegistry.Current2;
            pendingStrategySubscriptions = new List<LorbeVik.Cache.ClientSubscriptions.TradingStrategySubscription>();
            loadedCacheFiles = new List<string>();
            reportMessages = new List<Reports.ReportMessage>();

            InitializeComponents();
            isDirty = false;
            Closing += new CancelEventHandler(HandleFormClosing);
            BuildTabStrip();

            AppContext3.Session.GetMessenger().AddMessageInfoHandler(new Calendar.MessageReceivedHandler(ShowMessageInfo));
            AppContext3.Session.GetMessenger().AddUserMessageHandler(new Calendar.MessageReceivedHandler(ShowUserMessage));

            AppContext3.Session.SetReportHandler(new AppContext2.ReportMessageHandler(OnReportMessage));

            AppContext3.Session.GetTradeNotifier().AddTradeMessageHandler(new Calendar.TradeMessageHandler(ShowTradeMessage));

            this.AllowDrop = true;
            // SystemEvents is a static event, so it keeps this form referenced until Destroy
            // removes the handler.
            SystemEvents.DisplaySettingsChanged += new EventHandler(OnDisplaySettingsChanged);

            AppContext3.Session.SetTradingStrategyHandler(HandleTradingStrategy);

            AppContext3.Session.SetNotificationHandler(ShowNotification);
            AppContext3.Session.SetReportMessageHandler(ShowReportMessage);
            AppContext3.Session.SetCaptionUpdateHandler(UpdateCaptionControls);
            SubscribeTimeChanged();

            // Only the width is fixed at 790 pixels; the existing minimum height is kept.
            this.MinimumSize = new Size { Width = 790, Height = this.MinimumSize.Height};
        }

        private void HandleTradingStrategy(
            LorbeVik.Cache.ClientSubscriptions.TradingStrategySubscription tradingStrategySubscription)
        {
            // Subscriptions that arrive before loading are only queued, and no dialog is shown for
            // them here.
            if (isLoaded == false)
            {
                pendingStrategySubscriptions.Add(tradingStrategySubscription);
                return;
            }
            if (Ui2.ComboHelper.SyncControl.InvokeRequired)
            {
                // Control.Invoke is synchronous, so the calling thread waits until the call made
                // on the UI thread returns, which includes the modal dialog below.
                Ui2.ComboHelper.SyncControl.Invoke((MethodInvoker)(() => HandleTradingStrategy(tradingStrategySubscription)));
                return;
            }
            long subId = tradingStrategySubscription.ClientId;
            var strategy = AppContext3.Session.DCache.Strategies.GetById(subId);
            // An id that matches no cached strategy is dropped without any message.
            if (strategy is null) return;
            // The using block disposes the screen once its modal dialog closes.
            using (Subscription.SubscribeTradingStrategyScreen screen = new Subscription.SubscribeTradingStrategyScreen(strategy, tradingStrategySubscription.GuidOwnerId, Subscription.SubscribeScreenMode.sellClickedFromStrategy))
            {
                screen.ShowDialog(this);
            }
        }

        private void ShowTradingHaltWarning(DataCache dCach, string instr)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke posts the call to the UI thread without waiting; the method runs
                // again there and takes the branch below.
                this.BeginInvoke((Action<DataCache, string>)ShowTradingHaltWarning, new object[] { dCach, instr });
                return;
            }
            OrderEntry.AdvancedMessageBox.ShowModeless(Localization.Localizer.GetString("InstrumentHalt.WarningMessage.Warning.message", new string[] { instr }, null), Localization.Localizer.GetString("InstrumentHalt.WarningMessage.Warning: Trading halt - '{1}'", new string[] { instr }, null), MessageBoxButtons.OK, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Exclamation);
        }

        public override void Initialize()
        {
            // The guard makes repeat calls no-ops, and the flag is set inside the try, so a
            // failure after that point also blocks a retry.
            if (initialized)
            {
                return;
            }

            try
            {
                // Demo mode covers only the setup block; the finally clause clears it whether
                // setup succeeds or throws.
                IsDemoMode = true;

                new Panels.PanelFactory(AppContext3);

                AppContext2.AppContext.CurrentUser().Session.AddDataLoadedHandler(new EventHandler(OnDataLoaded));
                // The data-loaded handler and the dispatcher are in place before base.Initialize,
                // so anything the base triggers can already reach them.
                initialized = true;
                AccountLookup.ActionDispatcher.Instance = new AccountLookup.ActionDispatcher(this);

                base.Initialize();

                CreateInfoBar();
                InitializePanelBar();
                AddAccountWidget();
                InitializeMenuStrip();
                BuildTabItemContextMenu();

                SetupDragHandlers(titlePanel, tabStripHost, null, ToolStrip2);
                // News is switched on only when the branding token value is non-empty.
                Utils.NewsEnabled = !string.IsNullOrEmpty(AppContext2.ATConstants.GetValue("BRANDING_DOWJONES_ENCRYPTED_TOKEN"));
                ResizeCaptionControls();
                ThemeChanged();

                StartTimers();
                Localization.ChartPeriodSettings.Load();

                XmlNode properties = Localization.XmlDocumentFactory.GetNode("properties");
                if (properties != null)
                {
                    PropertiesXml = properties;
                }

                AppContext2.ThemeManager.Current2().AddThemeChangedHandler(new AppContext2.ThemeChangedHandler(ThemeChanged));

                // Unlike the other nodes, this one is assigned without a null check, so the host
                // may receive null.
                MainWindowHost.WorkspaceManagerXml = Localization.XmlDocumentFactory.GetNode("workspaseMgr");

                XmlNode basketOrderSettings = Localization.XmlDocumentFactory.GetNode("BasketOrderSettings");
                if (basketOrderSettings != null)
                {
                    AppContext2.AppContext.CurrentUser().Session.LoadBasketOrderSettings(basketOrderSettings);
                }

                XmlNode newStatusBar = Localization.XmlDocumentFactory.GetNode("NewStatusBar");
                if (OrderMessaging != null)
                {
                    // The "as XmlElement" cast turns a missing node, or one that is not an
                    // element, into null.
                    OrderMessaging.SettingsXml = newStatusBar as XmlElement;
                }

                XmlNode accountDetailsWidget = Localization.XmlDocumentFactory.GetNode("AccoutDetailsWidget");
                if (accountWidget != null)
                {
                    accountWidget.SavedState = accountDetailsWidget as XmlElement;
                }

                XmlNode linkingSymbolStore = Localization.XmlDocumentFactory.GetNode("LinkingSymbolStoreXml");
                if (linkingSymbolStore != null)
                {
                    Panels.ApplicationPanel.LinkingSymbolStore = linkingSymbolStore;
                }

                // Hotkey setup errors are swallowed so startup continues with the remaining
                // settings.
                try
                {
                    HotKeys.HotKeyResolver.GetInstance().HotKeysXml = Localization.XmlDocumentFactory.GetNode("Hotkeys");
                }
                catch
                {
                }

                // Workspaces load only after every saved XML node above has been handed to its
                // owner.
                MainWindowHost.LoadWorkspaces();

                Utils.MessageSender = OrderMessaging.SendMessages;

                Icon = Localization.Localizer.GetIcon("resources.Icon.ico");
                notifyIcon.Icon = Localization.Localizer.GetIcon("resources.Icon.ico");

                notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                notifyIcon.BalloonTipText = Localization.Startup.GetApplicationTitle();
                notifyIcon.Text = Localization.Localizer.GetString("general.statusbar.clickToRestore") + " " + Localization.Startup.GetApplicationTitle();

                UpdateTitle();
                // One handler serves both the saved and loaded events; OnModuleLoaded ignores
                // every mode except loadCacheAfterLogin.
                AppContext2.AppContext.CurrentUser().Session.GetCacheStorage().AddSavedHandler(new AppContext2.SaveLoadHandler(OnModuleLoaded));
                AppContext2.AppContext.CurrentUser().Session.GetCacheStorage().AddLoadedHandler(new AppContext2.SaveLoadHandler(OnModuleLoaded));

                Alert.AlertMgr.Current2().LoadToolsCache(Localization.XmlDocumentFactory.GetNode("ToolsCache") as XmlElement);

                isReady = true;

                // These calls hand UI callbacks (dialogs, account details, export, login) to
                // library code that does not reference this form directly.
                Orders2.Init.Initialize(TradingBridge.ShowOrderDialog, ClosePositionsForm.ShowCloseDialog, TradingBridge.ShowClosePositionDialog, TradingBridge.ResolveOrder);

                com.TalnoNor.Trading.cache.Account.InitializeAccountDetailsInfo(AccountsPanel.AccountTableRow.BuildAccountDetails);
                Adapter.Init.Initialize(TradingBridge.FilterAccountRecord);
                Adapter.ImageInit.Initialize(OrderEntry.ImageExporter.Export);

                Dispatch.LoginDispatcher.Register(TradingBridge.ShowLogin);

                com.TalnoNor.Trading.util.DynProperty.ValidateValueAction = Ui2.ComboHelper.ValidateValue;

                // The callback runs only if something has subscribed.
                onInitialized?.Invoke();
            }
            catch (Exception exception)
            {
                // Errors are logged and shown, but initialized stays true and the form remains
                // open.
                Utils.WriteLog("NewNetTrader", "Initialize", RssManagement.EventSourceCode.Error);
                Utils.WriteLog(exception);
                OrderEntry.AdvancedMessageBox.ShowError("NewNetTrader::Initilize::" + exception.Message, null);
            }
            finally
            {
                IsDemoMode = false;
            }

            try
            {
                Ui2.FormsHook.Enable(true);

                // If the session already reports its data as loaded, OnDataLoaded runs directly
                // here; errors in this block are swallowed.
                if (AppContext2.AppContext.CurrentUser().Session.IsDataLoaded()) OnDataLoaded(null, EventArgs.Empty);
            }
            catch
            {
            }
        }
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            // Only a flag is recorded; no layout or redraw happens here.
            displaySettingsChanged = true;
        }

        public virtual void InitializeLocale()
        {
            XmlNode propertyFile = Localization.XmlDocumentFactory.GetNode("properties");
            LoadLocaleNode(propertyFile);
        }
        public void LoadLocaleNode(XmlNode node)
        {
            // A missing node falls back to English and returns early, so no colour scheme is
            // applied in that case.
            if (node == null) { ApplyLanguage("en"); return; }

            ArrayList properties = new ArrayList();

            try
            {
                // Children not named "property" are skipped, and a property that fails to parse is
                // dropped alone while the loop goes on.
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    try
                    {
                        if (node.ChildNodes[i].Name == "property")
                        {
                            properties.Add(new com.TalnoNor.Trading.util.DynProperty(node.ChildNodes[i]));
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
            LoadLocaleProperties(properties);
        }

        public void LoadLocaleProperties(ArrayList properties)
        {
            // A missing or empty Language value becomes "en", so a language is always applied
            // before the colour scheme.
            string language = (string)com.TalnoNor.Trading.util.DynProperty.GetValue(properties, "Language");
            ApplyLanguage(string.IsNullOrEmpty(language) ? "en" : language);

            ApplyColorScheme(properties);
        }

        private static void ApplyColorScheme(ArrayList properties)
        {
            com.TalnoNor.Trading.util.DynProperty propertyByName =
                com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.colorScheme");
            if (propertyByName?.Value != null)
            {
                // The stored value is read as an integer theme code; a value Convert.ToInt32
                // cannot parse throws to the caller.
                com.TalnoNor.Trading.ThemeCode themeCode = (com.TalnoNor.Trading.ThemeCode)Convert.ToInt32(propertyByName.Value);
                if (themeCode != AppContext2.ThemeManager.Current2().CurrentTheme)
                {
                    // Workspace saving is turned off before the switch; the switch happens only
                    // when the code differs from the current theme.
                    RssManagement.WorkspaceRegistry.Current2.EnableSaving(false);
                    AppContext2.ThemeManager.Current2().SetTheme(themeCode, false);
                }
            }
        }

        public void ApplyLanguage(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // The requested name is stored in the user settings, but ApplyLanguage2 receives
            // whatever language the localizer reports after the call.
            Localization.Localizer.SetLanguage(name);
            AppContext2.AppContext.CurrentUser().GetSettings().Language = name;

            ApplyLanguage2(Localization.Localizer.GetLanguage());
        }

        private void OnDataLoaded(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                // Calls from other threads are re-posted to the UI thread without waiting.
                BeginInvoke(new EventHandler(OnDataLoaded), new object[] { sender, e });
            }
            else
            {
                if (MainWindowHost.IsLoaded)
                {
                    InitializeAsync();
                }
                else
                {
                    // Until the workspace host has loaded, the event is only remembered in
                    // dataLoadPending.
                    dataLoadPending = true;
                }

                // The account number format is refreshed whether initialization ran or was
                // deferred.
                Utils.UpdateNumberFormat(AppContext3.Session.DCache.GetAccounts(), ref AccountsPanel.ItemBase.NumberFormat, "N");
            }
        }

        protected override void Destroy()
        {
            Ui2.FormsHook.Enable(false);
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor.
            SystemEvents.DisplaySettingsChanged -= new EventHandler(OnDisplaySettingsChanged);

            base.Destroy();

            if (notifyIcon != null)
            {
                // Hiding the tray icon keeps it from lingering in the notification area after the
                // form closes.
                notifyIcon.Visible = false;
            }

            try
            {
                // Errors while stopping the background thread are swallowed, and the field is
                // cleared afterwards.
                if (backgroundThread != null)
                {
                    if (backgroundThread.IsAlive)
                    {
                        backgroundThread.Abort();
                    }
                }

                backgroundThread = null;
            }
            catch { }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Cleanup runs after the base class has raised Closed.
            Destroy();
        }

        private void ApplyThemeToAll()
        {
            // The grid theme is refreshed first, then the message bar, each hosted window, the
            // active panel, alerts and the account widget.
            HotKeys.GridTheme.Refresh();

            if (OrderMessaging != null)
            {
                OrderMessaging.ThemeChanged();
            }

            for (int i = 0; i < MainWindowHost.Windows.Count; i++)
            {
                MainWindowHost.Windows[i].ApplyTheme();
            }

            if (RssManagement.AppState.ActivePanel != null)
            {
                RssManagement.AppState.ActivePanel.ThemeChanged();
            }

            Alert.AlertMgr.Current2().ThemeChanged();
            accountWidget?.ThemeChanged();
        }

        public override void Reinitialize()
        {
            // The dispatcher is reset before the base reinitialization runs.
            AccountLookup.ActionDispatcher.Instance.Reset();

            base.Reinitialize();

            if (OrderMessaging != null)
            {
                OrderMessaging.Clear();
            }

            // The connected message is shown after the message list is cleared.
            OrderMessaging.ShowMessage("dealTicket.messages.connectedSuccessfullyMessage");

            if (InfoToolStrip != null)
            {
                InfoToolStrip.Reload();
            }

            TooltipForm.Instance.ClearQueue();

            if (ToolStrip2 != null)
            {
                ToolStrip2.Rebuild();
                ToolStrip2.Localize();
            }

            if (accountWidget != null) { accountWidget.RefreshState(); }

            // The volume-bar option is read again from the session's current functions.
            WidgetKit.ChartOptions.ShowVolumeBars =
                AppContext2.AppContext.CurrentUser().Session.HasFunction("FUNCTION_CHART_VOLUME_BARS");

            ResizeCaptionControls();
            ReinitializeComponents();

            if (AppContext2.AppContext.CurrentUser().Session.GetOrderBasket() != null)
            {
                AppContext2.AppContext.CurrentUser().Session.GetOrderBasket().Refresh();
            }

            // Subscribers receive this form as sender and null event arguments.
            if (Reinitialized != null)
            {
                Reinitialized(this, null);
            }

            // Assigning the property to itself reruns its setter, which reapplies the function
            // check, updates the info strip and redoes layout.
            AdminPanelVisible = AdminPanelVisible;
        }

        protected void ReinitializeComponents()
        {
            // Each hosted window is reinitialized in order, then the active panel.
            for (int i = 0; i < MainWindowHost.Windows.Count; i++)
            {
                MainWindowHost.Windows[i].ReInitialize();
            }

            if (RssManagement.AppState.ActivePanel != null)
            {
                RssManagement.AppState.ActivePanel.Reinitialize();
            }
        }

        public event EventHandler RepopulateRequested;

        private void RepopulateFromCache(DataCache dataCache)
        {
            // The host repopulates from the given cache, then the active panel, and only then are
            // listeners told, with null sender and arguments.
            MainWindowHost.Repopulate(dataCache);

            if (RssManagement.AppState.ActivePanel != null)
            {
                RssManagement.AppState.ActivePanel.Repopulate();
            }

            if (RepopulateRequested != null)
            {
                RepopulateRequested(null, null);
            }
        }

        private void OnControlRemoved(object sender, ControlEventArgs e)
        {
            // Removing a child frees space, so bounds are recalculated.
            LayoutChildBounds();
        }

        private void OnControlAdded(object sender, ControlEventArgs e)
        {
            AccountLookup.HeaderControl headerControl = e.Control as AccountLookup.HeaderControl;
            if (headerControl != null)
            {
                // Any header control added directly to this form is marked as no longer being in
                // the header.
                headerControl.InHeaderNow = false;
            }
        }

        private void OnModuleLoaded(
            Localization.SaveLoadMode mode,
            string fileName,
            string moduleName
        )
        {
            if (mode == Localization.SaveLoadMode.loadCacheAfterLogin)
            {
                // The list is locked on itself, so other code that reads it needs the same lock; a
                // file name already present is not added twice.
                lock (loadedCacheFiles)
                {
                    if (!loadedCacheFiles.Contains(fileName))
                    {
                        loadedCacheFiles.Add(fileName);
                    }

                    // The flag is set even when the file name was already recorded.
                    cacheFilesLoaded = true;
                }
            }
        }
    }
}
