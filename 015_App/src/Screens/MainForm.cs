/*
 * The main trading window, created on first read of Instance and reachable without creating it
 * through HasInstance. The constructor hooks session messages, logout and display changes to the
 * form. Initialize, guarded to run once, builds the bars and menus, then restores state from the
 * settings XML store and registers callbacks used elsewhere. A completed login either starts the
 * session or defers it until the workspace manager is ready. Reinitialize and the data cache
 * handler then push resets and refreshes to the status bar, the docked panels and the main panel,
 * and raise the matching events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using AccountLookup;
using AccountSelection;
using Accounts;
using Alerts;
using App.Panels;
using Bindings2;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using Integration;
using Microsoft.Win32;
using OrderEntry2;
using Resources;
using RssManagement;
using Security;
using TradingServices;
using DockPanel = TalnoNor.Workspaces.Workspace;
using ReportMessage = App.Messages2.DetailMessage;
using ScreenshotProvider = ChartServices.ScreenshotProvider;
namespace Screens
{
	[ScreenName("NewNetTrader")]
	public partial class MainForm : MainFormBase
	{
		/// <summary>
		/// The feature toggle wins over the requested value, so setting true can still read back
		/// false. The strip may not exist yet, but panel bounds are recomputed in every case.
		/// </summary>
		public bool ToolbarVisible
		{
			get
			{
				return toolbarVisible;
			}
			set
			{
				if (FeatureToggles.IsToolbarHidden())
				{
					toolbarVisible = false;
				}
				else
				{
					toolbarVisible = value;
				}
				if (toolStrip != null)
				{
					toolStrip.Visible = toolbarVisible;
				}
				RefreshPanelBounds();
			}
		}
		/// <summary>
		/// The setter goes through UpdateAdminPanelVisibility, so reading back after setting true
		/// gives false for users who have the user-admin function.
		/// </summary>
		public bool AdminPanelVisible
		{
			get
			{
				return adminPanelVisible;
			}
			set
			{
				adminPanelVisible = value;
				UpdateAdminPanelVisibility();
			}
		}
		public void UpdateAdminPanelVisibility()
		{
			// The info bar is for users without the user-admin function (as InfoBarStrip.IsReadOnly
			// applies its groups only for them). The stored flag is ANDed with that, so once the
			// function is granted the flag stays false even after it is taken away, until the
			// property is set again.
			adminPanelVisible = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN") && adminPanelVisible;
			// infoBar is only created by CreateInfoBar during Initialize; before that only the
			// flag and the panel bounds change.
			if (infoBar != null)
			{
				infoBar.Visible = adminPanelVisible;
				// Mono lays the container's panels out again only when asked: without this the content
				// panel keeps the top panel's old height and covers a bar shown while running.
				toolStripContainer.PerformLayout();
			}
			RefreshPanelBounds();
		}
		/// <summary>
		/// Defaults to true from the constructor; the control may be absent, in which case only the
		/// stored flag and bounds are updated.
		/// </summary>
		public bool StatusBarVisible
		{
			get
			{
				return statusBarVisible;
			}
			set
			{
				statusBarVisible = value;
				if (statusBarControl != null)
				{
					statusBarControl.Visible = statusBarVisible;
				}
				RefreshPanelBounds();
			}
		}
		public DockPanel CurrentWorkspace
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The accessors lock on the instance, as in the other custom events here. Reinitialize
		/// raises this event with a null EventArgs.
		/// </summary>
		public event EventHandler Reinitialized
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ReinitializeEvent = (EventHandler)Delegate.Combine(ReinitializeEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ReinitializeEvent = (EventHandler)Delegate.Remove(ReinitializeEvent, value);
			}
		}

		/// <summary>
		/// Lets callers test for the window without the side effect of Instance, which constructs
		/// it.
		/// </summary>
		public static bool HasInstance
		{
			get
			{
				return instance != null;
			}
		}

		/// <summary>
		/// Builds the form on the first read and returns the same object afterwards.
		/// </summary>
		public static MainForm Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new MainForm();
				}
				return instance;
			}
		}
		public bool IsLocked
		{
			get
			{
				return isLocked;
			}
			set
			{
				isLocked = value;
			}
		}

		internal AccountDetailsWidget AccountDetailsWidget
		{
			get
			{
				return accountDetailsWidget;
			}
		}

		public event Action SettingsChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				SettingsUpdated = (Action)Delegate.Combine(SettingsUpdated, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				SettingsUpdated = (Action)Delegate.Remove(SettingsUpdated, value);
			}
		}
		/// <summary>
		/// InitializeComponent must run before the handler wiring below, because connectionPanel
		/// and sidebarControl are created there.
		/// </summary>
		public MainForm()
		{
			childForms = new HashSet<Form>();
			statusBarVisible = true;
			displayMode = 1;
			session = Charting.AppContext.Instance;
			dockManager = TalnoNor.Workspaces.WorkspaceManager.Instance;
			loadedModuleFiles = new List<string>();
			pendingMessages = new List<ReportMessage>();
			InitializeComponent();
			connectionPanel.ConnectionStatusChanged += sidebarControl.SetConnectionStatus;
			CloseOnEscape = false;
			Closing += OnMainFormClosing;
			BuildTabStrip();
			// The session handlers registered here can fire before Initialize; for example,
			// ShowDealMessage and the report handlers are live as soon as the form exists.
			global::Charting.UserSession.Current.Manager.MessageInfoReceived += QueueMessageInfo;
			global::Charting.UserSession.Current.Manager.ReportReceived += OnReportMessage;
			base.AllowDrop = true;
			SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
			CreateStartupScreen();
			global::Charting.UserSession.Current.SetEventNoticeHandler(ShowEventNotice);
			global::Charting.UserSession.Current.SetProductsErrorHandler(ShowProductsError);
			global::Charting.UserSession.Current.Manager.MessageReceived += ShowDealMessage;
			global::Charting.UserSession.Current.SetLayoutRefreshHandler(RefreshLayoutAsync);
			global::Charting.UserSession.Current.SetMessageBoxHandler(ShowMessageBox);
			session.GetLoginManager().SetLogoutHandler(OnLogout);
			SubscribeTimeChanged();
			// Only the width is fixed at 790; the minimum height inherited from the base is kept.
			MinimumSize = new Size(790, base.MinimumSize.Height);
		}

		/// <summary>
		/// The logout is sent by action name through ActionRegistry.ActionDispatcher, which is
		/// assigned in Initialize.
		/// </summary>
		private void OnLogout()
		{
			ActionRegistry.ActionDispatcher.Execute("ENVIROMENT_LOGOUT", null);
		}

		/// <summary>
		/// The flag is only recorded here for later handling, while the floating window is
		/// repositioned at once.
		/// </summary>
		private void OnDisplaySettingsChanged(object sender, EventArgs e)
		{
			displaySettingsChanged = true;
			FloatingWindow.Current?.UpdatePosition();
		}

		/// <summary>
		/// initialized is set before base.Initialize and stays true even if a later step throws, so
		/// a failed run is never retried. An exception is logged and shown, and the remaining steps
		/// are skipped.
		/// </summary>
		public override void Initialize()
		{
			if (initialized)
			{
				return;
			}
			try
			{
				initializing = true;
				new AccessControl(session);
				global::Charting.UserSession.Current.Manager.Connected += OnLoginCompleted;
				initialized = true;
				// The dispatcher is assigned before the toolbars and menus are built, and before
				// the logout handler can dispatch through it.
				ActionRegistry.ActionDispatcher = new ActionRegistry(this);
				base.Initialize();
				CreateInfoBar();
				InitializeToolbars();
				AddAccountBar();
				InitializeMenuStrip();
				if (!FeatureToggles.IsTabMenuDisabled())
				{
					BuildTabContextMenu();
				}
				RegisterCaptionHandlers(menuStrip, captionPanel, null, toolStrip);
				ResizeCaptionControls();
				ThemeChanged();
				StartTimers();
				LookAndFeel.Load();
				// Each settings node is optional; a missing node leaves that part at its defaults.
				// Where the code uses an `as XmlElement` cast, a non-element node arrives as null.
				XmlNode xmlNode = Charting.SettingsXmlStore.GetNode("properties");
				if (xmlNode != null)
				{
					WorkspaceState = xmlNode;
				}
				ThemeManager.Instance.AddThemeChangedHandler(ThemeChanged);
				// Key strings must match the stored node names exactly as written, spelling
				// included.
				dockManager.SavedSettings = Charting.SettingsXmlStore.GetNode("workspaseMgr");
				XmlNode xmlNode2 = Charting.SettingsXmlStore.GetNode("BasketOrderSettings");
				if (xmlNode2 != null)
				{
					global::Charting.UserSession.Current.LoadBasketOrderSettings(xmlNode2);
				}
				XmlNode xmlNode3 = Charting.SettingsXmlStore.GetNode("NewStatusBar");
				if (statusBarControl != null)
				{
					statusBarControl.XmlState = xmlNode3 as XmlElement;
				}
				XmlNode xmlNode4 = Charting.SettingsXmlStore.GetNode("AccoutDetailsWidget");
				if (accountDetailsWidget != null)
				{
					accountDetailsWidget.SerializedState = xmlNode4 as XmlElement;
				}
				XmlNode xmlNode5 = Charting.SettingsXmlStore.GetNode("LinkingSymbolStoreXml");
				if (xmlNode5 != null)
				{
					ApplicationPanelBase.SavedLinkedSymbols = xmlNode5;
				}
				// A bad hotkey node is swallowed so it cannot abort the rest of initialization.
				try
				{
					KeyGestureParser.Instance().HotkeySettings = Charting.SettingsXmlStore.GetNode("Hotkeys");
				}
				catch
				{
				}
				// Runs after SavedSettings was assigned above, so workspaces are restored from the
				// loaded node.
				dockManager.RestoreWorkspaces();
				Utils.PropertiesChanged = statusBarControl.OnPropertiesChanged;
				Icon = Localizer.GetIcon("resources.Icon.ico");
				notifyIcon.Icon = Localizer.GetIcon("resources.Icon.ico");
				notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
				notifyIcon.BalloonTipText = Charting.ActiveTradeManager.GetProductName();
				notifyIcon.Text = Charting.Localization2.Translate("general.statusbar.clickToRestore") + " " + Charting.ActiveTradeManager.GetProductName();
				UpdateTitle();
				global::Charting.UserSession.Current.GetModuleLoader().AddModuleLoadedHandler(OnModuleLoaded);
				global::Charting.UserSession.Current.GetModuleLoader().AddModuleReloadedHandler(OnModuleLoaded);
				ChartTools.ToolManager.Instance.ToolsXml = Charting.SettingsXmlStore.GetNode("ToolsCache") as XmlElement;
				AlertManagement.AlertManager.Instance.DefaultSettings.XmlSettings = Charting.SettingsXmlStore.GetNode("InstrumentAlertSettings") as XmlElement;
				// Reached only when every earlier step succeeded; initializeCompleted below is
				// likewise skipped after a failure.
				settingsLoaded = true;
				TradeActions.Register(TradeCallbacks.Instance.PlaceOrder, ClosePositionsForm.ShowCloseAllPositions, TradeCallbacks.Instance.ClosePosition);
				com.TalnoNor.Trading.cache.Account.InitializeAccountDetailsInfo(AccountRow.BuildAccountDetails);
				global::Trading.Orders.CachedInstrument.SetAdditionalFieldsProvider(InstrumentDetailsPanel2.CreateDetailsDictionary);
				AccountAvailability.Register(TradeCallbacks.Instance.IsAccountAvailable);
				ScreenshotProvider.Register(ScreenshotService.Capture);
				Connection.LoginRequester.SetHandler(TradeCallbacks.Instance.RequestLogin);
				PropertyItem.ValueApplier = ComboBoxHelper.setComboBox;
				initializeCompleted?.Invoke();
			}
			catch (Exception exc)
			{
				Utils.LogError("NewNetTrader", "Initialize");
				Utils.LogException(exc);
				AdvancedMessageBox.ShowErrorDialog("NewNetTrader::Initilize::" + exc.Message, null);
			}
			finally
			{
				initializing = false;
			}
			// Runs after the finally block, so shortcuts are enabled even when initialization
			// failed.
			try
			{
				AccountSelection.KeyGestureParser.ShortcutsEnabled = true;
			}
			catch
			{
			}
		}
		private void OnControlAdded(object sender, ControlEventArgs e)
		{
			RefreshPanelBounds();
		}
		/// <summary>
		/// A header control leaving the form is marked as no longer in the header.
		/// </summary>
		private void OnControlRemoved(object sender, ControlEventArgs e)
		{
			HeaderControl headerControl = e.Control as HeaderControl;
			if (headerControl != null)
			{
				headerControl.InHeaderNow = false;
			}
		}
		/// <summary>
		/// Only compiled modules count. A file name is stored once, but modulesChanged is set on
		/// every call, repeats included. The list and flag are updated under a lock on the list.
		/// </summary>
		private void OnModuleLoaded(ScriptLookupMode mode, string fileName, string moduleName)
		{
			if (mode != ScriptLookupMode.Compiled)
			{
				return;
			}
			lock (loadedModuleFiles)
			{
				if (!loadedModuleFiles.Contains(fileName))
				{
					loadedModuleFiles.Add(fileName);
				}
				modulesChanged = true;
			}
		}
		public virtual void InitializeLocale()
		{
			XmlNode node = Charting.SettingsXmlStore.GetNode("properties");
			LoadLocaleProperties(node);
		}
		/// <summary>
		/// A null node falls back to English. Otherwise each child named "property" becomes a
		/// PropertyItem, and one that fails to parse is skipped. For example, children "property",
		/// "comment" and a malformed "property" yield a list of one item for LoadLanguageAsync.
		/// </summary>
		public void LoadLocaleProperties(XmlNode node)
		{
			if (node == null)
			{
				SetLocale("en");
				return;
			}
			ArrayList arrayList = new ArrayList();
			try
			{
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					try
					{
						if (node.ChildNodes[i].Name == "property")
						{
							arrayList.Add(new PropertyItem(node.ChildNodes[i]));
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
			LoadLanguageAsync(arrayList);
		}

		/// <summary>
		/// A null or empty name is ignored, leaving the current language unchanged.
		/// </summary>
		public void SetLocale(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			Localizer.SetLanguage(name);
			ApplyLanguage(global::Charting.Localization2.CurrentLocale);
		}
		/// <summary>
		/// Re-posts itself to the UI thread when called from another thread. If the workspace
		/// manager is not ready yet, runPending records that StartSession is still owed.
		/// </summary>
		private void OnLoginCompleted(object sender, EventArgs e)
		{
			if (base.InvokeRequired)
			{
				BeginInvoke(new EventHandler(OnLoginCompleted), sender, e);
				return;
			}
			if (dockManager.IsInitialized)
			{
				StartSession();
			}
			else
			{
				runPending = true;
			}
			Utils.ReadFormat(global::Charting.UserSession.Current.DCache.GetNumberFormat(), ref TableItemBase.DefaultFormat, "N");
			// The certificate setup runs on the thread pool. A hidden start shows its forms here
			// only when that check is not needed.
			if (global::Charting.UserSession.Current.IsFunctionAllowed("CA_LOGIN_CHECK") && !session.GetLoginManager().IsLoginChecked())
			{
				Task.Run(SetupCertificatesAsync);
			}
			else if (StartupMode.IsHiddenStart())
			{
				ShowAllForms();
			}
		}

		/// <summary>
		/// In hidden-start mode every attempt to show the form is dropped until formsShown is set.
		/// </summary>
		protected override void SetVisibleCore(bool value)
		{
			if (!formsShown && StartupMode.IsHiddenStart())
			{
				return;
			}
			base.SetVisibleCore(value);
		}

		/// <summary>
		/// SystemEvents is static and would keep this form referenced without the unsubscribe.
		/// Errors while stopping the worker thread are swallowed, and the field is cleared.
		/// </summary>
		protected override void Destroy()
		{
			AccountSelection.KeyGestureParser.ShortcutsEnabled = false;
			SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
			base.Destroy();
			if (notifyIcon != null)
			{
				notifyIcon.Visible = false;
			}
			try
			{
				if (workerThread != null && workerThread.IsAlive)
				{
					workerThread.Abort();
				}
				workerThread = null;
			}
			catch
			{
			}
		}
		/// <summary>
		/// Teardown always follows the base close handling.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Destroy();
		}
		public void CloseIfNoChildForms()
		{
			// Closes only when there are no child forms and the form is visible; in every other
			// case the form stays open.
			if (childForms.Any() || !base.Visible)
			{
				return;
			}
			Close();
		}
		/// <summary>
		/// The panel list is fetched again on every loop pass, for the count and for each item.
		/// </summary>
		private void ApplyTheme()
		{
			GroupedDataGridView.LoadFilterIcons();
			if (statusBarControl != null)
			{
				statusBarControl.ThemeChanged();
			}
			for (int i = 0; i < dockManager.GetItemsOfType<ApplicationPanelBase>().Count; i++)
			{
				dockManager.GetItemsOfType<ApplicationPanelBase>()[i].ThemeChanged();
			}
			if (Charting.AppContext.MainPanel != null)
			{
				Charting.AppContext.MainPanel.ThemeChanged();
			}
			ChartTools.ToolManager.Instance.ThemeChanged();
			accountDetailsWidget?.ThemeChanged();
		}
		/// <summary>
		/// Resets the dispatcher's actions before base.Reinitialize, then refreshes the bars and
		/// modules. Chart volume bars are disabled when the session lacks that function. The admin
		/// bar is re-evaluated last, so a permission change after reconnect takes effect.
		/// </summary>
		public override void Reinitialize()
		{
			ActionRegistry.ActionDispatcher.ResetActions();
			base.Reinitialize();
			sidebarControl?.Reset();
			sidebarControl?.UpdateVisibility();
			statusBarControl.Clear();
			statusBarControl.ShowSystemTooltip("dealTicket.messages.connectedSuccessfullyMessage");
			infoBar?.RefreshData();
			Tooltiper.Instance.ClearQueue();
			toolStrip.RebuildItems();
			toolStrip.Localize();
			accountDetailsWidget?.RefreshAll();
			Charting.ChartSettings.VolumeBarsDisabled = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_BARS");
			ResizeCaptionControls();
			ReinitializeModules();
			if (global::Charting.UserSession.Current.GetOrderBasket() != null)
			{
				global::Charting.UserSession.Current.GetOrderBasket().Reload();
			}
			if (ReinitializeEvent != null)
			{
				ReinitializeEvent(this, null);
			}
			UpdateAdminPanelVisibility();
		}
		/// <summary>
		/// Docked panels are reinitialized first, then the main panel, if there is one.
		/// </summary>
		protected void ReinitializeModules()
		{
			for (int i = 0; i < dockManager.GetItemsOfType<ApplicationPanelBase>().Count; i++)
			{
				dockManager.GetItemsOfType<ApplicationPanelBase>()[i].ReInitialize();
			}
			if (Charting.AppContext.MainPanel != null)
			{
				Charting.AppContext.MainPanel.Reinitialize();
			}
		}

		/// <summary>
		/// Raised by OnDataCacheUpdated with a null sender and null EventArgs before the panels
		/// refresh.
		/// </summary>
		public event EventHandler Repopulated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				RePopulate = (EventHandler)Delegate.Combine(RePopulate, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				RePopulate = (EventHandler)Delegate.Remove(RePopulate, value);
			}
		}
		/// <summary>
		/// Subscribers are notified first, then the workspace panels get the new cache, then the
		/// main panel repopulates.
		/// </summary>
		private void OnDataCacheUpdated(TradeHistory.DataCache2 dataCache)
		{
			if (RePopulate != null)
			{
				RePopulate(null, null);
			}
			dockManager.RefreshData(dataCache);
			if (Charting.AppContext.MainPanel != null)
			{
				Charting.AppContext.MainPanel.Repopulate();
			}
		}
	}
}
