/*
 * Runs the main trading window's lifecycle: start-up (handle creation, load, first show), language
 * and theme changes, toolbar setup and customisation, and shutdown with settings saving. OnLoad
 * shows the saved workspaces and replays report messages held back before loading, while OnShown
 * replays queued message infos and starts a background warm-up. ApplyLanguage and ThemeChanged
 * push the new language or theme to the form, its toolbars, every workspace panel and several
 * shared singletons. Closing goes from OnMainFormClosing through the back-testing check to
 * ConfirmCloseAndSave, which saves workspaces, calls Save to write the settings store, and then
 * shuts the application context down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Panels;
using AccountLookup;
using BlotterRenderers;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.controls.element.OnBoarding;
using com.TalnoNor.Trading.util;
using Controls2;
using WeifenLuo.WinFormsUI.Docking;

using DockPanel = TalnoNor.Workspaces.Workspace;
using ToolbarRenderer = App.Runtime.ThemedMenuRenderer;
namespace Screens {
	[ScreenName("NewNetTrader")]
	public partial class MainForm : MainFormBase {
		public void ApplyLanguage(string lang) {
			// A null or empty code leaves the current language and every text as they are.
			if (string.IsNullOrEmpty(lang)) return;

			Localization.Localizer.SetLanguage(lang);

			// The layout direction comes from the newly set language, so SetLanguage must run
			// first; the shared menu renderer is then given the same direction.
			if (global::Charting.Localization2.IsRightToLeft())
				RightToLeft = RightToLeft.Yes;
			else
				RightToLeft = RightToLeft.No;

			App.Runtime.ThemedMenuRenderer.Instance.SetRightToLeft(this.RightToLeft == System.Windows.Forms.RightToLeft.Yes);

			base.Localize();

			if (mainToolStrip != null)
				mainToolStrip.Localize();

			if (Builder.BuilderManager.Instance != null)
				Builder.BuilderManager.Instance.RelocalizeUi();

			if (sidebarControl != null)
				sidebarControl.Localize();

			// The text cache is reset before the panels localise, so they read strings in the new
			// language rather than cached old ones.
			Resources.TextCache.ResetCache();
			// An exception inside this block stops the remaining panels and the events toolbar
			// from relocalising, but it is only logged and the rest of the method still runs.
			try
			{
				foreach (DockPanel mdiWindow in Docking.Workspaces)
				{
					foreach (var element in mdiWindow.PanelList)
					{
						if (element is ILocalizable)
							((ILocalizable)element).Localize();
					}
				}
				Positions.EventsToolbarPanel.ReapplyLocalization();
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.LogException(ex);
			}

			AdvancedChartContextMenu.Reset();
			Trading.Orders.InstrumentQuoteState3.LoadNotAvailableText();
			OrderTypes.OrderStatusMapper.LoadAdditionalPropertyLabels();

			// Covers secondary windows; the main form and forms derived from ApplicationPanelBase
			// are skipped here.
			foreach (Form openForm in Application.OpenForms)
			{
				if (openForm != this)
				{
					if (!(openForm is ApplicationPanelBase))
					{
						ILocalizable advancedForm = openForm as ILocalizable;
						if (advancedForm != null) advancedForm.Localize();
					}
				}
			}

			if (toolStrip != null)
			{
				// Only items tagged with a RibbonCommand are retitled, each from its command's
				// TitleKey; other items keep their text.
				for (int i = 0; i < toolStrip.Items.Count; i++)
				{
					RibbonCommand tradeToolBarButton = toolStrip.Items[i].Tag as RibbonCommand;
					if (tradeToolBarButton != null)
						toolStrip.Items[i].Text = Charting.Localization2.Translate(tradeToolBarButton.TitleKey);
				}
			}

			// "it" is the name InitializeToolbars gives the Customize menu item.
			if (toolbarContextMenu != null)
				toolbarContextMenu.Items["it"].Text = Charting.Localization2.Translate("general.NewNetTrader.ToolStripMenuItem.it.Customize");

			if (WorkspaceTabs != null)
			{
				WorkspaceTabs.moreButton.Tooltip = Charting.Localization2.Translate("workspace.MoreButton.Tooltip");
				WorkspaceTabs.AddButtonTooltip = Charting.Localization2.Translate("workspace.AddButton.Tooltip");
				WorkspaceTabs.ActionButtonTooltip = Charting.Localization2.Translate("workspace.ActionButton.Tooltip");
				WorkspaceTabs.ActionTabTooltip = Charting.Localization2.Translate("workspace.ActionTab.Tooltip");
				WorkspaceTabs.CloseTabTooltip = Charting.Localization2.Translate("workspace.CloseTab.Tooltip");
				WorkspaceTabs.MoreTabTooltip = Charting.Localization2.Translate("workspace.MoreTab.Tooltip");
				// The font and tab spacing are set again along with the tooltips, and
				// UpdateTooltips applies the new tooltip texts.
				WorkspaceTabs.Font = AppContext2.Instance.GetFonts().DefaultFont;
				WorkspaceTabs.OffsetBetweenTabs = 4;
				WorkspaceTabs.UpdateTooltips();
			}


			if (infoBar != null)
				infoBar.Localize();
			AccountDetailsWidget?.Localize();
			ResizeCaptionControls();
			Controls2.NotificationPopup.Current().Localize();
			App.Trading.Ui.QuickSltpManagerForm.Instance.ApplyLocalizedText();
			AccountLookupComboBox<com.TalnoNor.Trading.cache.Account>.AccountLookupForm.Instance.Localize();
			AdvancedControls.MonthCalendarPopup.Instance.Localize();
			com.TalnoNor.Trading.util.Utils.ResetCache();
			TradeHistory.TradeAccessResult.LoadReasonMessages();
			AccountLookup.ActionRegistry.ActionDispatcher.RelocalizeActions();
			PanelTitles.Refresh();
			Alerts.AlertCenter.LocalizeTexts();
			com.TalnoNor.Trading.cache.Level1Calculator.LocalizeStatic();
			AccountMenu.AccountTypeMenuItem.LoadAccountTypeLabels();
		}

		/// <summary>
		/// Places the account details widget in the caption panel, centred on the whole form where
		/// it fits. Example: form width 1000, widget 200, caption panel from 100 to 900 gives left
		/// = 500 - 100 = 400, neither clamp applies, and the widget sits at 300 in the panel's own
		/// coordinates.
		/// </summary>
		protected override void ResizeCaptionControls()
		{
			base.ResizeCaptionControls();
			if (AccountDetailsWidget != null)
			{
				// A caption panel no wider than the widget gets it flush left, with no centring.
				if (captionPanel.Width <= AccountDetailsWidget.Width)
					AccountDetailsWidget.Left = 0;
				else
				{
					var left = (int)(this.Width / 2 - AccountDetailsWidget.Width / 2);
					// Form-based centring can fall outside the caption panel, so it is clamped to
					// the panel's right edge and then to its left edge.
					if (left > captionPanel.Right)
						left = captionPanel.Right - AccountDetailsWidget.Width;
					if (left <= captionPanel.Left)
						left = captionPanel.Left;
					// Left is a child coordinate, so the panel's own offset is subtracted.
					AccountDetailsWidget.Left = left - captionPanel.Left;
				}
			}
		}

		/// <summary>
		/// Zero when there is no account details widget.
		/// </summary>
		protected override int CenterControlWidth => AccountDetailsWidget?.Width ?? 0;

		public override void ThemeChanged() {
			base.ThemeChanged();


			ApplyTheme();
			if (mainToolStrip != null) mainToolStrip.ThemeChanged();
			if (infoBar != null) infoBar.ThemeChanged();
			if (sidebarControl != null) sidebarControl.ThemeChanged();
			bottomWindowPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.NewNetTrader_BottomWindowPanel_BackColor;
			WorkspaceTabs.ThemeChanged();
			// Each tab's Tag must hold its Workspace, because it is cast to one to reapply the tab
			// theme.
			foreach (AdvancedTabItem advancedTabItem in WorkspaceTabs.TabItems)
				TalnoNor.Workspaces.WorkspaceManager.ApplyTabTheme(advancedTabItem, (DockPanel)advancedTabItem.Tag);
			toolStripContainer.TopToolStripPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.NewNetTrader_ToolStripContainer_TopToolStripPanel_BackColor;
			toolStripContainer.ContentPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.NewNetTrader_ToolStripContainer_ContentPanel_BackColor;
			toolStripContainer.BottomToolStripPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.NewNetTrader_ToolStripContainer_BottomToolStripPanel_BackColor;
			toolStripContainer.RightToolStripPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.NewNetTrader_ToolStripContainer_RightToolStripPanel_BackColor;
			toolStripContainer.LeftToolStripPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.NewNetTrader_ToolStripContainer_LeftToolStripPanel_BackColor;
			SetLogos(AppContext2.Instance.ThemeColors.GetBitmap("a_header.logo.png", false), AppContext2.Instance.ThemeColors.GetBitmap("a_header.logo_right.png", true));
			// This assignment comes after the content panel colour set above, so the application
			// background colour is the one that stays.
			toolStripContainer.ContentPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.App_BackgroundColor;
			RefreshExternalMenuIcons();

			// Repaints the whole form so that the new colours and logos show at once.
			this.Refresh();
		}

		protected override void OnLoad(EventArgs e) {
			// One-shot flag: the window is maximised only on the first load, before base.OnLoad
			// raises Load.
			if (maximizeOnLoad) {
				maximizeOnLoad = false;
				WindowState = FormWindowState.Maximized;
			}
			base.OnLoad(e);

			RefreshPanelBounds();
			// Resize recalculation is switched on only after the first panel bounds are computed.
			bUpRecalcOnResize = true;

			// Only visible workspaces get their host forms and panels shown, but every workspace
			// has its layout restored.
			foreach (DockPanel mdiWindow in Docking.Workspaces) {
				if (mdiWindow.IsVisible) {
					mdiWindow.HostForm.Show();
					mdiWindow.HostForm.BringToFront();

					foreach (ApplicationPanelBase element in mdiWindow.Panels)
						element.Visible = true;
				}
				mdiWindow.RestoreLayout();
			}
			isLoaded = true;
			isStarted = true;

			// Report messages that arrived before loading are replayed in their arrival order
			// against the current session cache, then discarded.
			if (pendingReportMessages.Count > 0) {
				for (int i = 0; i < pendingReportMessages.Count; i++) {
					OnReportMessage(global::Charting.UserSession.Current.DCache, pendingReportMessages[i]);
				}

				pendingReportMessages.Clear();
			}

			if (startEvoCodeOnLoad)
				StartEvoCode(evoCodeArguments, null);
		}

		/// <summary>
		/// Completes on the first Shown event after the call and unsubscribes itself, so it must be
		/// awaited before the form is shown or it waits for a later Shown event.
		/// </summary>
		public async Task RunAsync()
		{
			TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
			void EventHandler(object sender, EventArgs e)
			{
				Shown -= EventHandler;
				tcs.TrySetResult(null);
			}

			Shown += EventHandler;
			await tcs.Task;
		}
		
		/// <summary>
		/// After the form is shown, waits for the user-list replies, logs any failure and prints
		/// the elapsed time.
		/// </summary>
		private async void ReloadAsync()
		{
			await RunAsync();
			var watch = Stopwatch.StartNew();
			// Both waits subscribe now, before the custom group wait is awaited, so replies for
			// position and order requests that arrive meanwhile are still caught.
			var initPositionRequestCache = WaitForUserListAsync(global::Charting.UserSession.Current.DCache, 0, UserLists.UserListType.PositionRequest);
			var initOrderRequestCache = WaitForUserListAsync(global::Charting.UserSession.Current.DCache, 0, UserLists.UserListType.OrderRequest);
			try
			{
				// The custom group list is waited for with user ID 1 and only when
				// HasCustomGroupCache says so.
				if (HasCustomGroupCache())
					await WaitForUserListAsync(global::Charting.UserSession.Current.DCache, 1, UserLists.UserListType.CustomGroupRequest);

				await initPositionRequestCache;
				await initOrderRequestCache;
			}
			catch (Exception ex)
			{
				com.TalnoNor.Trading.util.Utils.LogException(ex);
			}
			finally
			{
				watch.Stop();
				Utils.DebugPrint($"Time -> {watch.ElapsedMilliseconds} ms");
			}
		}

		/// <summary>
		/// Completes when the cache previews a command line starting with the prefix built from the
		/// user ID, a fixed "ia" of 0 and the numeric list type. The handler unsubscribes on the
		/// first match, so a task that never sees a match never completes.
		/// </summary>
		private async Task WaitForUserListAsync(TradeHistory.DataCache2 dCache, int userID, UserLists.UserListType listType)
		{
			TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
			string commandLine = JsonFormatter.Format("{\"iu\":{0},\"ia\":0,\"pi\":{1}}", userID, (int)listType);

			void OnPreviewCommandLine(object sender, CommandLineEventArgs e)
			{
				if (e.CommandLine.StartsWith(commandLine))
				{
					dCache.CommandLinePreview -= OnPreviewCommandLine;
					tcs.SetResult(e);
				}
			}

			dCache.CommandLinePreview += OnPreviewCommandLine;
			await tcs.Task;
		}

		protected void OnMainFormClosing(object sender, CancelEventArgs e) {
			// The window is activated and brought back from minimised so that the dialogs below
			// are seen.
			Activate();
			if (WindowState == FormWindowState.Minimized)
				WindowState = restoreWindowState;
			Core2.ChartPanelHost.UnregisterAll();

			// BackTesting
			try {
				if (Charting.AppContext.BackTesting != null && Charting.AppContext.BackTesting.IsRunning) {
					var dlgResult = OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("general.youHaveActiveBackTesting") + "\n" + Charting.Localization2.Translate("general.areYouShureExit"), Charting.ActiveTradeManager.GetProductName(), MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
					// Answering No or closing the dialog cancels the close and skips everything
					// below, so back testing is neither closed nor saved.
					if (dlgResult == DialogResult.No || dlgResult == DialogResult.Cancel) {
						e.Cancel = true;
						return;
					}
					Charting.AppContext.BackTesting.Stop();
				}
			}
			catch (Exception ex) {
				Utils.LogException(ex);
			}

			try {
				// Runs whether or not a test was active, and failures are logged so closing goes
				// on.
				Charting.AppContext.BackTesting?.Close();
			}
			catch (Exception ex) {
				Utils.LogException(ex);
			}


			// The save-and-shutdown path runs only while the main panel is visible.
			if (mainPanel.Visible)
				ConfirmClose(e);
		}

		/// <summary>
		/// Closes without forcing a workspace save: ConfirmCloseAndSave saves workspaces only when
		/// a trade grid is open or a workspace is active.
		/// </summary>
		public void ConfirmClose(CancelEventArgs e) => ConfirmCloseAndSave(e, false);

		public override bool Save(bool show) {
			// The lock keeps two saves from clearing and refilling the shared settings store at
			// the same time.
			lock (saveLock) {
				try {
					Charting.SettingsXmlStore.Clear();

					// The saved connections go first, as the main window of the older rendering
					// saves them (NetTrader/MainForm.FormEvents.cs SaveSessionState): without them the next
					// start has no connection to log in with.
					Charting.SettingsXmlStore.Add(TradeHistory.TradeApplication.Instance.Connections.ConnectionsNode);
					Charting.SettingsXmlStore.Add(WorkspaceState);
					Charting.SettingsXmlStore.Add(Docking.WorkspaceSettings);
					var ofd = global::Charting.UserSession.Current.SaveToXml();
					// Session and account widget state are added only when present; null nodes are
					// skipped.
					if (ofd != null)
						Charting.SettingsXmlStore.Add(ofd);

					Charting.SettingsXmlStore.Add(Charting.AppContext.Instance.UserSettings().ToXml());
					Charting.SettingsXmlStore.Add(AccountSelection.KeyGestureParser.Instance().SettingsNode);

					if (AccountDetailsWidget != null)
						Charting.SettingsXmlStore.Add(AccountDetailsWidget.SerializedState);

					Charting.SettingsXmlStore.Add(ApplicationPanelBase.SavedLinkedSymbols);

					Charting.SettingsXmlStore.Add(Preferences.DisplayPreferences.Current().ToXml());
					Charting.SettingsXmlStore.Add(Notifications.NotificationCenter.Current().Settings.ToXml());

					// The result of writing the settings decides the return value; any exception
					// while building the store is logged and gives false.
					return Resources.ProjectPaths.SaveSettingsOnExit(show);
				}
				catch (Exception ex) {
					Utils.Log($"Save::Exception {ex}");
					return false;
				}
			}
		}

		internal void ConfirmCloseAndSave(CancelEventArgs e, bool forceSaveWorkspace) {
			// The flag is set first and is not reset, even when saving fails.
			ClosingInProgress = true;
			try {
				bool forceSave = false;
				// One workspace holding a trade grid is enough to force the full save, so the
				// search stops at the first match.
				foreach (DockPanel mdiWindow in Docking.Workspaces) {
					if (mdiWindow.ContainsTradeGrid())
					{
						forceSave = true;
						break;
					}
				}

				// Both branches save every workspace; only the forced branch also saves the
				// back-testing state.
				if (forceSave || forceSaveWorkspace) {
					Cursor = Cursors.WaitCursor;
					Docking.SaveAll(true);
					Charting.AppContext.BackTesting?.SaveState();
					Cursor = Cursors.Default;
				}
				else if (Docking.ActiveWorkspace != null)
				{
					Cursor = Cursors.WaitCursor;
					Docking.SaveAll(true);
					Cursor = Cursors.Default;
				}

				Utils.Log(Charting.Localization2.Translate("MainFrame.closeApplication")); // write for debug.

				AccountPerformance.IAccountPerformItems.Flush();

				// Settings are saved after the workspaces and before the application context shuts
				// down.
				Save(false);
				Charting.AppContext.Instance.Shutdown();
			}
			catch (Exception ex) {
				Utils.LogException(ex);
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			// Activating the main window takes any panel out of full-screen mode first.
			if (TalnoNor.Workspaces.WorkspaceManager.Instance.FullscreenPanel != null) TalnoNor.Workspaces.WorkspaceManager.Instance.FullscreenPanel.IsFullscreen = false;
			AdvancedForm.IAmActiveForm(this);
			base.OnActivated(e);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Only the first handle creation marks the UI thread and registers this form as the UI
			// thread control; if the handle is recreated later, this block is skipped.
			if (Bindings2.ComboBoxHelper.UiThreadControl == null)
			{
			  com.TalnoNor.Trading.util.Utils.SetMainThread(true);
			  Bindings2.ComboBoxHelper.UiThreadControl = this;
			  if (Docking.ActiveWorkspace != null) Docking.ActiveWorkspace.ActivateWindow();
			  Utils.Log(Utils.IsLocked ? "EvoCode started..." : "Application started...");
			}
		}

		public void UpdateTitle()
		{
			// Calls from other threads are posted to the UI thread without waiting, and the title
			// is set there.
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker)UpdateTitle);
				return;
			}
			Text = Charting.ActiveTradeManager.GetProductName();
		}

		protected override void OnShown(EventArgs e) {
			base.OnShown(e);

			try {
				// Message infos held back before the first show are queued now, and the list is
				// then set to null.
				if (pendingMessageInfos != null) {
					for (int i = 0; i < pendingMessageInfos.Count; i++)
						QueueMessageInfo(pendingMessageInfos[i]);
					pendingMessageInfos = null;
				}
			}
			catch (Exception ex) {
				Utils.LogException(ex);
			}

			App.Sounds.SoundManager.QueueSound("sound.intro");

			try {
				// The warm-up runs on the thread pool, off the UI thread, and a failure to queue
				// it is silently ignored.
				warmUpQueued = Core2.ThreadPool2.QueueUserWorkItem((o) => {
					Utils.WarmUp();
				});
			}
			catch { }

			// The on-boarding window is a WPF window: where WPF cannot be loaded the call fails and
			// is logged like the messages above, and the main window goes on showing.
			try {
				ShowOnBoardingIfNeeded();
			}
			catch (Exception ex) {
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Shows the absolute offset in whole seconds, or "&gt; 1" minute beyond 60000 ms. Example:
		/// -1500 becomes 1500, giving "1" plus the second label; exactly 60000 still gives "60"
		/// seconds, and 999 gives "0".
		/// </summary>
		public static string FormatTimeOffset(int milisecondtOffset) {
			milisecondtOffset = Math.Abs(milisecondtOffset);
			var str = milisecondtOffset / 1000 + " " + Charting.Localization2.Translate("TimeSynchronization.Tooltip.Second");
			if (milisecondtOffset > 60000)
				str = "> 1 " + Charting.Localization2.Translate("TimeSynchronization.Tooltip.Minute");

			return str;
		}

		/// <summary>
		/// The info bar's moves recompute panel bounds, and its drags hide the side tool strip
		/// panels until the drag ends.
		/// </summary>
		void CreateInfoBar() {
			infoBar = new InfoBarStrip();
			infoBar.Move += HandleBarMoved;
			infoBar.BeginDrag += HideSideToolStripPanels;
			infoBar.EndDrag += ShowSideToolStripPanels;
			infoBar.Name = "InfoBar";
			toolStripContainer.TopToolStripPanel.Controls.Add(infoBar);

			AdminPanelVisible = false;
		}

		void HideSideToolStripPanels(object sender, EventArgs e) {
			toolStripContainer.LeftToolStripPanel.Visible = toolStripContainer.RightToolStripPanel.Visible = false;
		}

		void ShowSideToolStripPanels(object sender, EventArgs e) {
			toolStripContainer.LeftToolStripPanel.Visible = toolStripContainer.RightToolStripPanel.Visible = true;
			if (mainToolStrip.Parent.Dock == DockStyle.Left || mainToolStrip.Parent.Dock == DockStyle.Right) {
				if (ToolbarVisible)
					ToolbarVisible = true;
			}
		}

		/// <summary>
		/// Builds the hidden main toolbar from the default panel keys below, wires its clicks to
		/// the action dispatcher and drags to the floating window, and adds a context menu holding
		/// the Customize item.
		/// </summary>
		public void InitializeToolbars() {
			mainToolStrip = new AdvancedToolStrip();
			mainToolStrip.Visible = false;
			mainToolStrip.Renderer = ToolbarRenderer.Instance;
			toolStripContainer.TopToolStripPanel.Controls.Add(mainToolStrip);

			toolStripContainer.TopToolStripPanel.ControlAdded += OnControlAdded;

			toolbarButtonKeys = new List<string>{ "PANELS_NAME_TERCERACHART_PANEL",
									"PANELS_NAME_ADVANCED_ORDER_ENTRY_PANEL",
									"PANELS_INFORMERPANEL",
									"PANELS_LEVEL2PANEL",
									"PANELS_TRADESPANEL",
									"PANELS_LADDER_VIEW",
									"PANELS_POSITIONSPANEL",
									"PANELS_ORDERSPANEL",
									"PANELS_NAME_ORDERHISTORY_PANEL",
									"PANELS_OPTIONSPANEL",
									"PANELS_NEWREPORTSPANEL"};

			mainToolStrip.ButtonKeys = toolbarButtonKeys;
			// Dragging a button out opens its command in a floating window instead of running it.
			mainToolStrip.ButtonClicked += ActionRegistry.ActionDispatcher.Execute;
			mainToolStrip.ButtonDragged += ShowActionPopup;

			mainToolStrip.Move += HandleBarMoved;

			toolbarContextMenu = new ChartActionToolStrip();
			toolbarContextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;

			mainToolStrip.ContextMenuStrip = toolbarContextMenu;

			ToolStripMenuItem itCustomize = new ToolStripMenuItem();
			// ApplyLanguage finds this item by the name "it".
			itCustomize.Name = "it";
			itCustomize.Text = Charting.Localization2.Translate("general.NewNetTrader.ToolStripMenuItem.it.Customize");
			itCustomize.Click += CustomizeToolbar;

			toolbarContextMenu.Items.Add(itCustomize);
			LoadToolbarActions();
		}

		/// <summary>
		/// Cached buttons have to be looked up again whenever the toolbar's key list changes, as
		/// CustomizeToolbar does.
		/// </summary>
		void LoadToolbarActions()
		{
			closeAllPositionsButton = mainToolStrip.FindButton("ACCOUNT_CLOSEALLPOS");
			closeAllOrdersButton = mainToolStrip.FindButton("ACCOUNT_CLOSEALLORDERS");
			mamManagerButton = mainToolStrip.FindButton("PANELS_NAMEMAMMANAGERPANEL");
		}

		/// <summary>
		/// Opens the command in the shared floating window at the mouse position, lets it dock
		/// anywhere, and starts it floating.
		/// </summary>
		void ShowActionPopup(RibbonCommand action)
		{
			FloatingWindow.Instance.Command = action;
			FloatingWindow.Instance.Text = Charting.Localization2.Translate(action.TitleKey);

			FloatingWindow.Instance.ShowAt(TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.HostForm.DockContainer, new Rectangle(MousePosition.X, MousePosition.Y, 10, 10));
			if (FloatingWindow.Instance.DockPanel.ActiveContent != null && FloatingWindow.Instance.DockPanel.ActiveContent.DockHandler != null)
			{
				FloatingWindow.Instance.DockPanel.ActiveContent.DockHandler.DockAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | 
																DockAreas.DockBottom | DockAreas.Document;
				FloatingWindow.Instance.DockPanel.ActiveContent.DockHandler.DockState = DockState.Float;
			}
			FloatingWindow.Instance.Activate();
		}

		private void CustomizeToolbar(object sender, EventArgs e)
		{
			try
			{
				var tbButtons = new List<RibbonCommand>();
				// "SEPARATOR" keys become separators; keys with no registered command are dropped,
				// so they disappear from the toolbar after editing.
				for (int i = 0; i < toolbarButtonKeys.Count; i++)
				{
					if (toolbarButtonKeys[i] == "SEPARATOR")
						tbButtons.Add(new MenuSeparator());
					else
					{
						RibbonCommand tbButton;
						if (RibbonCommand.commandsById.TryGetValue(toolbarButtonKeys[i], out tbButton))
							tbButtons.Add(tbButton);
					}

				}
				// tbButtons is read back after the editor closes, so the editor's changes are
				// taken from that list.
				ToolbarEditorForm.ShowEditor(RibbonCommand.allCommands.ToList(), tbButtons, toolbarEditorOwner, false, null); // displays the editing form.

				var buttons = new List<string>();
				for (int i = 0; i < tbButtons.Count; i++)
				{
					buttons.Add(tbButtons[i].Id);
				}

				toolbarButtonKeys = buttons;
				// The field and the toolbar get the same new list, so a later edit starts from the
				// edited layout.
				mainToolStrip.ButtonKeys = buttons;

				LoadToolbarActions();
				mainToolStrip.UpdateVisibility();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		/// <summary>
		/// Any bar movement recomputes the bounds of the main panels.
		/// </summary>
		private void HandleBarMoved(object sender, EventArgs e)
		{
			RefreshPanelBounds();
		}

		public void ReservedHook() {
		}
	}
}
