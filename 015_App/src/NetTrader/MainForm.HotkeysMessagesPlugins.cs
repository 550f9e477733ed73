/*
 * Manages the main window's tray state, routes keyboard hotkeys, reports unhandled exceptions,
 * shows trading messages as sounds and tooltips, and puts plugin entries into the menus. Report
 * messages come in through OnReportMessage, which holds them back until the form is initialized,
 * plays a sound and passes a tooltip to ShowTooltip; ShowTooltip sends it to the window manager,
 * the message container or the TooltipForm queue. Key presses go from OnKeyDown through
 * ProcessHotkey, which filters them by the focused control before asking HotKeyResolver. A matched
 * hotkey sets a flag on the panel, stored in the static _processedDetachPanel, and ClearHotkeyFlag
 * resets it on the next press or on key up. Shared state includes _inTray, _isInitialized and the
 * static _mainForm used by the menu builders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.external;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using ai;
using AccountLookup;
using AppSettings;
using Calendar;
using Dispatch;
using ErrorReporting;
using HotKeys;
using Localization;
using Notifications;
using Orders2;
using Panels;
using Reports;
using RssManagement;
using Ui2;
using AppContext = AppContext2.AppContext;

namespace NetTrader
{
    [ControlName("NewNetTrader")]
    public partial class MainForm : MainFormBase, IMainWindow
    {
        /// <summary>
        /// Opens TrayRestoreForm with a null argument instead of restoring the window directly.
        /// </summary>
        private void HandleTrayRestoreClick(object sender, EventArgs e)
        {
            TrayRestoreForm.Open(null);
        }

        /// <summary>
        /// Flips between hidden-in-tray and shown, so each double-click reverses the last one.
        /// </summary>
        private void ToggleTrayOnDoubleClick(object sender, EventArgs e)
        {
            InTray = !InTray;
        }

        /// <summary>
        /// Only the setter is overridden here; reads use the base getter. Entering the tray shows
        /// the notify icon and hides the form. Leaving it hides the icon, restores the saved window
        /// state, tells the content manager and activates the active workspace's host form.
        /// </summary>
        public override bool InTray
        {
            set
            {
                _inTray = value;
                notifyIcon.Visible = _inTray;
                // The tooltip text is rebuilt on every assignment from the localized label plus a
                // trailing space.
                notifyIcon.Text = Localizer.GetLabel("general.statusbar.clickToRestore") + " ";
                Visible = !_inTray;
                // The flag is true only while WindowState is being restored below. When entering
                // the tray nothing runs between setting and clearing it.
                _isChangingTrayState = true;

                if (!_inTray)
                {
                    // Restores _initialWindowState rather than forcing Normal.
                    WindowState = _initialWindowState;
                }

                _isChangingTrayState = false;

                if (_contentManager != null)
                {
                    // Passes the new tray state on to the content manager, and is skipped while no
                    // content manager exists yet.
                    _contentManager.InvokePopupMenuItem(_inTray);
                }

                if (!_inTray)
                {
                    // Shrinking by one pixel and growing back leaves the size unchanged but raises
                    // two resize passes, so the layout is recomputed once the form is visible
                    // again.
                    Height--;
                    Height++;
                    // Brings the active workspace's host form to the front after the window
                    // reappears.
                    _contentManager.ActiveWindow.HostForm.Activate();
                }
            }
        }

        /// <summary>
        /// The tray menu's Restore always leaves the tray, whatever the current state.
        /// </summary>
        private void HandleTrayMenuRestore(object sender, EventArgs e)
        {
            InTray = false;
        }

        private void HandleTrayMouseUp(object sender, MouseEventArgs e)
        {
            // A release of any button other than the left one, or a release while _overAlert is
            // set, is ignored. This keeps clicks on an alert from restoring the window.
            if (_overAlert || e.Button != MouseButtons.Left)
                return;
            this.InTray = false;
        }

        /// <summary>
        /// Asks for single-click activation when the cursor lies inside the quotes tab or the
        /// middle tab. Each tab is tested by converting Cursor.Position to its client coordinates
        /// and checking it against its Bounds. Otherwise the base decision applies.
        /// </summary>
        protected override bool NeedOneClickActivation()
        {
            if (tabQuotes != null)
            {
                if (tabQuotes.Bounds.Contains(tabQuotes.PointToClient(Cursor.Position)))
                {
                    return true;
                }
            }
            if (tabMiddle != null)
            {
                if (tabMiddle.Bounds.Contains(tabMiddle.PointToClient(Cursor.Position)))
                {
                    return true;
                }
            }
            return base.NeedOneClickActivation();
        }

        /// <summary>
        /// Starts the external EvoCode executable with the given command line. It does nothing when
        /// running as EvoCode itself or when the profile lacks the FUNCTION_SCRIPT_BUILDER
        /// function.
        /// </summary>
        public void StartEvoCode(ArrayList properties, string evoCodeCommandLineArgs = null)
        {
            if (Utils.IsEvoCode || !_masterStation.CurrentMasterProfile.HasFunction("FUNCTION_SCRIPT_BUILDER"))
            {
                return;
            }

            try
            {
                string evoCodePath = AppState.EvoCodePath;

                // A null or empty path means the executable was not found, and the failure is only
                // logged.
                if (string.IsNullOrEmpty(evoCodePath))
                {
                    Utils.Debug("Fail to start EvoCode: file " + ApplicationInfo.GetEvoCodeFileName() + " is absent");
                    return;
                }

                // The Process object is disposed after Start. Disposing only releases the handle
                // and does not end the started program.
                using (var starter = new System.Diagnostics.Process() {
                    StartInfo = {
                        FileName = evoCodePath,
                        Arguments = evoCodeCommandLineArgs,
                    }
                })
                {
                    bool pickuped = starter.Start();

                    // Start returns false when no new process resource was started. That case only
                    // writes a debug line.
                    if (!pickuped)
                    {
                        Utils.Debug("Fail to start EvoCode.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from starting the process is logged and swallowed, so the caller
                // never sees a failure.
                Utils.Debug(ex);
            }
        }

        public static void InitializeStatics()
        {
            // One-time static setup that forwards to Connection2.Initialize.
            Connection2.Initialize();
        }

        public void ProcessOpenPositions()
        {
            try
            {
                // The selected-account list is fetched again on every iteration. The whole loop
                // sits inside an empty catch, so any exception silently stops it and leaves the
                // panels opened so far.
                for (int i = 0; i < AppContext.CurrentUser().CurrentMasterProfile.GetSelectedMasterAccounts().Count; i++)
                {
                    MasterAccount account = AppContext.CurrentUser().CurrentMasterProfile.GetSelectedMasterAccounts()[i];
                    // Only enabled accounts with a nonzero login account get a positions panel.
                    if (!account.IsDisabled() && account.GetLoginAccount() != 0)
                        PositionsPanel.Open(account);
                }
            }
            catch { }
        }

        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // An ExceptionObject that is not an Exception is dropped without a report.
            Exception ex = e.ExceptionObject as Exception;

            if (ex != null)
            {
                // Reports unless both hold: the exception is an ArgumentOutOfRangeException and
                // its message contains "-2". Any other exception type is reported even if its
                // message contains "-2".
                if (!(ex is ArgumentOutOfRangeException) || !ex.Message.Contains("-2"))
                {
                    ReportException(ex);
                }
            }
        }

        public static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Applies the same filter as OnUnhandledException to Windows Forms thread exceptions.
            if (!(e.Exception is ArgumentOutOfRangeException) || !e.Exception.Message.Contains("-2"))
            {
                ReportException(e.Exception);
            }
        }

        /// <summary>
        /// Logs the exception, adds it to the profile logs, sends a crash report and shows the
        /// error form, all on the UI thread of ComboHelper.TopForm. When there is no top form, the
        /// exception is dropped.
        /// </summary>
        private static void ReportException(Exception ex)
        {
            if (ComboHelper.TopForm == null)
                return;

            if (ComboHelper.TopForm.InvokeRequired)
            {
                // BeginInvoke runs this method again on the UI thread and returns at once. The
                // calling thread does not wait, so the report finishes later.
                ComboHelper.TopForm.BeginInvoke(new ReportExceptionDelegate(ReportException), ex);
                return;
            }

            Utils.Debug(ex);
            
            // The profile log entry is skipped when either the current user or its master profile
            // is null. The crash report and the error form still go ahead.
            if (AppContext.CurrentUser() != null && AppContext.CurrentUser().CurrentMasterProfile != null)
                AppContext.CurrentUser().CurrentMasterProfile.Logs.AddLog(ex);

            CrashReporter.Report(true, ex, null);
            ErrorForm.ShowErrorForm();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            
            // Every key-down on the main form goes to the active workspace's hotkey handling after
            // base processing. Nothing happens when there is no active workspace.
            Workspace pcontext = _contentManager.ActiveWindow;
            
            if (pcontext != null)
                ProcessHotkey(pcontext, e, null);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            
            // Key-up resets the hotkey-processed flag that ProcessHotkey may have set on a panel.
            ClearHotkeyFlag(e);
        }

        /// <summary>
        /// Decides whether a key press is a hotkey. Alt+F4 closes the given detached panel or the
        /// workspace's active panel. Other keys are filtered by the focused control, and whatever
        /// passes goes to HotKeyResolver for the detached panel, if one is given, or for the active
        /// panel.
        /// </summary>
        public static void ProcessHotkey(Workspace w, KeyEventArgs e, ApplicationPanel detachPanel = null)
        {
            // Clears the flag left by any earlier press first, so the flag only ever marks the
            // current press.
            ClearHotkeyFlag(e);
            
            // ModifierKeys must equal Alt exactly, so Ctrl+Alt+F4 or Shift+Alt+F4 do not match
            // here.
            if (e.KeyCode == Keys.F4 && Control.ModifierKeys == Keys.Alt)
            {
                // When the workspace is already closed, the method returns without marking the key
                // handled.
                if (!w.CheckIsClosed)
                {
                    ApplicationPanel detachedPanel = detachPanel;
                    if (detachedPanel == null)
                        detachedPanel = w.ActivePanel;

                    if (detachedPanel != null)
                    {
                        // A panel whose CanClose returns false stays open. The key is still marked
                        // handled in both cases. With no panel at all, Alt+F4 falls through to
                        // normal hotkey routing.
                        if (detachedPanel.CanClose())
                        {
                            detachedPanel.ClosePanel(ClosePanelReason.ShortCommand);
                        }

                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            // Takes the focused inner control of the detached panel, or else of the workspace's
            // active panel. It stays null when neither panel exists.
            Control activeControl = null;
            if (detachPanel != null)
            {
                activeControl = detachPanel.GetActiveInnerControl();
            }
            else if (w.ActivePanel != null)
            {
                activeControl = w.ActivePanel.GetActiveInnerControl();
            }

            if (activeControl is TextBox)
            {
                // Keys.F1 to Keys.F12 are 112 to 123. A visible TextBox keeps every non-function
                // key for typing unless its parent is a NumericUpDown. For example, A (65) returns
                // here, while F5 (116) goes on.
                if (e.KeyValue < 112 || e.KeyValue > 123)
                {
                    if (!(activeControl.Parent != null && activeControl.Parent is NumericUpDown))
                        if (activeControl.Visible)
                            return;
                }
            }

            if (activeControl is AdvancedLookup)
            {
                // An AdvancedLookup lets only function keys through to the hotkey resolver.
                if (e.KeyValue < 112 || e.KeyValue > 123)
                {
                    return;
                }
            }

            // A combo box inside a lookup keeps every key, function keys included.
            if (activeControl is AdvancedComboBox && activeControl.Parent is AdvancedLookup)
            {
                return;
            }

            // F4 in a ComboBox is left to the combo box, where it opens the drop-down list in
            // standard Windows behavior.
            if (activeControl is ComboBox && e.KeyCode == Keys.F4)
            {
                return;
            }

            // The edit box inside an up-down control is matched by its runtime type name, since
            // that nested type is not public. Navigation keys, plus and minus, keypad digits and
            // letter or digit key codes stay with the editor.
            if (activeControl != null && activeControl.GetType().ToString() == "System.Windows.Forms.UpDownBase+UpDownEdit")
            {
                if (e.KeyCode == Keys.Return ||
                e.KeyCode == Keys.Left ||
                e.KeyCode == Keys.Right ||
                e.KeyCode == Keys.Up ||
                e.KeyCode == Keys.Down ||
                e.KeyCode == Keys.Add ||
                e.KeyCode == Keys.Subtract ||
                e.KeyCode == Keys.NumPad0 ||
                e.KeyCode == Keys.NumPad1 ||
                e.KeyCode == Keys.NumPad2 ||
                e.KeyCode == Keys.NumPad3 ||
                e.KeyCode == Keys.NumPad4 ||
                e.KeyCode == Keys.NumPad5 ||
                e.KeyCode == Keys.NumPad6 ||
                e.KeyCode == Keys.NumPad7 ||
                e.KeyCode == Keys.NumPad8 ||
                e.KeyCode == Keys.NumPad9 ||
                char.IsLetterOrDigit((char)e.KeyCode))
                {
                    // This check is needed because casting F1 to F11 (112 to 122) to char gives
                    // 'p' to 'z', which pass IsLetterOrDigit. Without it those function keys would
                    // be swallowed. F12 (123) gives '{' and does not match.
                    if (e.KeyValue < 112 || e.KeyValue > 123)
                    {
                        return;
                    }
                }
            }

            // A true result means the resolver matched a hotkey for the detached panel, or for the
            // active panel when no detached panel is given.
            if (HotKeyResolver.GetInstance().ProcessCmdKey(e, detachPanel != null ? detachPanel : w.ActivePanel))
            {
                // Only one flagged panel is remembered, in a static field. That lets
                // ClearHotkeyFlag reset it from the next ProcessHotkey call or from OnKeyUp.
                _processedDetachPanel = detachPanel;
                if (_processedDetachPanel == null)
                    _processedDetachPanel = w.ActivePanel;

                if (_processedDetachPanel != null)
                    _processedDetachPanel.KeyPressWasProcessedByHotkey = true;
            }
        }

        public static void ClearHotkeyFlag(KeyEventArgs e)
        {
            // Does nothing when no panel was flagged. Otherwise it resets that panel's flag and
            // forgets the panel.
            if (_processedDetachPanel != null)
            {
                _processedDetachPanel.KeyPressWasProcessedByHotkey = false;
                _processedDetachPanel = null;
            }
        }

        /// <summary>
        /// Drops messages that have no current panel and queues them in _delayVisualizeMessages
        /// until the form is initialized. It then plays a sound chosen from the lower-cased name
        /// and shows a tooltip, subject to the order-dialog setting.
        /// </summary>
        private void 
            OnReportMessage(DataCache sender, ReportMessage reportMessage)
        {
            if (reportMessage.GetCurrentPanel() == null)
                return;
            if (!_isInitialized)
            {
                _delayVisualizeMessages.Add(reportMessage);
                return;
            }

            // Only the first matching branch plays a sound. "Filled market order" lower-cases to a
            // match for sound.position. "Filled close market order" does not contain "filled
            // market order", which is why it is listed separately.
            if (reportMessage.Name.ToLower().Contains("order created") ||
                    reportMessage.Name.ToLower().Contains("order canceled"))
            {
                WorkspaceSettings.SoundPlayer.PlayCnfSound("sound.order");
            }
            else if (reportMessage.Name.ToLower().Contains("filled market order") ||
                reportMessage.Name.ToLower().Contains("filled close market order"))
            {
                WorkspaceSettings.SoundPlayer.PlayCnfSound("sound.position");
            }
            else if (reportMessage.Name.ToLower().Contains("order rejected"))
            {
                WorkspaceSettings.SoundPlayer.PlayCnfSound("sound.orderRejected");
            }
            else if (reportMessage.Name.ToLower().Contains("order replaced"))
            {
                WorkspaceSettings.SoundPlayer.PlayCnfSound("sound.modify");
            }

            bool isMarginCall = (reportMessage.Name.ToLower().Contains("margin call")) ||
                                (reportMessage.Name.ToLower().Contains("margin warning"));


            bool sTrue = false;
            // Isolated function names are matched case-sensitively against the original Name,
            // unlike the lower-cased checks above.
            foreach(string func in Utils.MessagesIsolatedFunctions)
            {
                if(reportMessage.Name.Contains(func))
                {
                    sTrue = true;
                    break;
                }
            }


            // When the order-dialog setting is 0, only isolated or margin messages get a tooltip.
            // The sound above has already played either way.
            if (AppContext.CurrentUser().GetSettings().GetOrderDialog() == 0 && !sTrue && !isMarginCall)
                return;
            ShowTooltip(new ReportMessageTooltip(reportMessage));
        }

        /// <summary>
        /// Tries four routes in order. Order-creation results with DealTicketSettings.ShowPopup go
        /// to the window manager. Simple-tooltip branding, HTML reporting or any non-report tooltip
        /// go to the message container. Report messages of notification type TOOLTIP also go to the
        /// container. Everything else joins the TooltipForm queue.
        /// </summary>
        public void ShowTooltip(ITooltip tooltip)
        {
            ReportMessageTooltip dttooltipItem = tooltip as ReportMessageTooltip;
            bool useHtmlReporting = AppContext.CurrentUser().CurrentMasterProfile.HasFunction("TERMINAL_HTML");

            // This branch dereferences dttooltipItem, so an OrderCreationResult tooltip has to be
            // a ReportMessageTooltip when the popup setting is on.
            if (tooltip.TooltipType == ToolTipTypes.OrderCreationResult && DealTicketSettings.ShowPopup)
            {
                PanelFactory.WindowManager.ShowView(dttooltipItem._reportMessage, AppContext.CurrentUser().GetSettings(), AppContext.CurrentUser().CurrentMasterProfile.DCache);
                return;
            }

            if (BrandingSettings.UseSimpleTooltips() || useHtmlReporting || dttooltipItem == null)
            {
                _visualizeMessageContainer.AddReport(tooltip);
                return;
            }

            // dttooltipItem is non-null by this point. When the container is null, a TOOLTIP
            // message falls through to the TooltipForm queue.
            if (dttooltipItem._reportMessage.GetNotificationType() == NotificationType.TOOLTIP && _visualizeMessageContainer != null)
            {
                _visualizeMessageContainer.AddReport(tooltip);
                return;
            }

            TooltipForm.Instance.Enqueue(tooltip);
        }


        /// <summary>
        /// Before initialization, alerts are buffered in a list that is created on first use. After
        /// initialization they update SimpleAlertView on the container's UI thread, and they are
        /// dropped when no container exists.
        /// </summary>
        public void ShowMessageInfo(SimpleAlert messageInfo)
        {
            if (!_isInitialized)
            {
                if (_delayTradingReportMessages == null)
                {
                    _delayTradingReportMessages = new List<SimpleAlert>();
                }
                _delayTradingReportMessages.Add(messageInfo);
                return;
            }

            if (_visualizeMessageContainer == null)
                return;

            // All operation with UI must be done within the UI thread
            if (_visualizeMessageContainer.InvokeRequired)
            {
                // BeginInvoke does not wait, so the dictionary update happens later on the UI
                // thread.
                _visualizeMessageContainer.BeginInvoke(new Action(() => {
                    SimpleAlertView.UpdateDictionary(messageInfo);
                }));
                return;
            }

            SimpleAlertView.UpdateDictionary(messageInfo);
            return;
        }

        /// <summary>
        /// Uses the blocking Invoke, so a background caller waits until the caption layout is
        /// updated. Does nothing without a top form.
        /// </summary>
        private void RefreshCaptionLayout()
        {
            if (ComboHelper.TopForm == null)
                return;

            if (ComboHelper.TopForm.InvokeRequired)
            {
                ComboHelper.TopForm.Invoke(new Action(() => {
                    CaptionBar.UpdateLayout();
                }));
                return;
            }

            CaptionBar.UpdateLayout();
        }

        private void UpdateCaptionControls()
        {
            // Expects ComboHelper.TopForm to be set. From another thread it queues itself with
            // BeginInvoke and returns without waiting.
            if (ComboHelper.TopForm.InvokeRequired)
            {
                ComboHelper.TopForm.BeginInvoke(new Action(() => {
                    UpdateCaptionControls();
                }));
                return;
            }

            CaptionBar.UpdateLayout();
            CaptionBar.UpdateControls();
            if (_ribbonControl != null)
            {
                _ribbonControl.Update();
            }

            // Caption resizing runs last, after the caption bar and the ribbon have been updated.
            ResizeCaptionControls();
        }

        /// <summary>
        /// A user message is shown only when news is enabled, the order-dialog setting is nonzero,
        /// streaming has started and the priority is Normal.
        /// </summary>
        private void ShowUserMessage(SimpleAlert message)
        {
            if (!_showNews || _masterStation.GetSettings().GetOrderDialog() == 0)
                return;

            // A null data cache does not block the message. Only an existing cache that has not
            // started streaming does.
            if (AppContext.CurrentUser().CurrentMasterProfile.DCache != null &&
                !AppContext.CurrentUser().CurrentMasterProfile.DCache.IsStreamingStarted())
                return;

            if (message.Priority == MessagePriority.Normal)
            {
                // Live-mic installations label the sender "Broker". Otherwise the sender is looked
                // up by UserId, the message is dropped when no user is found, and user.Pin goes
                // along with the tooltip.
                if (AppContext.CurrentUser().CurrentMasterProfile.GetInstallationSettings().IsLiveMic)
                {
                    ShowTooltip(new TooltipItem("Broker", message.Message, ToolTipTypes.News, null));
                }
                else
                {
                    User user = _masterStation.CurrentMasterProfile.GetUserStation().GetUserById(message.UserId);
                    if (user != null)
                    {
                        ShowTooltip(new TooltipItem(user.ToString(), message.Message,
                                                                            ToolTipTypes.News, user.Pin)
                        );
                    }
                }
            }
        }

        private void ShowTradeMessage(BulletinMessage message)
        {
            // && binds tighter than ||, so the method returns when a cache exists but is not
            // streaming, or when the order-dialog setting is 0.
            if (AppContext.CurrentUser().CurrentMasterProfile.DCache != null &&
                !AppContext.CurrentUser().CurrentMasterProfile.DCache.IsStreamingStarted() ||
                _masterStation.GetSettings().GetOrderDialog() == 0)
                return;

            ShowTooltip(new TooltipItem(message.Parameters.Title, message.Message, ToolTipTypes.News, message.Parameters.File));
        }

        private void ShowNotification(NotificationParameters parameters)
        {
            // Printable notifications get the PrintableNotification type and all others
            // NewsNonRepeat. The parameters object is attached to the item as a whole.
            NotificationToolTipItem info = new NotificationToolTipItem(parameters.Title, parameters.Message, parameters.Printable ? ToolTipTypes.PrintableNotification : ToolTipTypes.NewsNonRepeat);
            info.NotificationParameters = parameters;
            ShowTooltip(info);
        }

        private void ShowReportMessage(ReportMessage message)
        {
            // The handler is owned by this form and keeps the tooltip it shows. For MessageType 10
            // its OpenDealTicket is also queued on the UI thread and runs after the tooltip is
            // shown.
            DealTicketHandler handler = new DealTicketHandler();
            handler.Owner = this;
            handler.dealTicket = new ReportMessageTooltip(message);
            ShowTooltip(handler.dealTicket);

            if (message.MessageType == 10)
            {
                ComboHelper.TopForm.BeginInvoke(new Action(handler.OpenDealTicket));
            }
        }

        public static void ApplyPluginIcons()
        {
            // Names of all main-menu external components. Every top-level ribbon item is cast to
            // ToolStripMenuItem, so a top-level item of any other kind would throw.
            List<string> externalComponents = ApplicationRuntime.ExternalComponentProvider.GetComponentsInMainMenu().Select(x => x.ComponentName.ToString()).ToList();

            for (int i = 0; i < _mainForm._ribbonControl.Items.Count; ++i)
            {
                ToolStripMenuItem mainMenuItem = (ToolStripMenuItem) _mainForm._ribbonControl.Items[i];
                for (int j = 0; j < mainMenuItem.DropDownItems.Count; ++j)
                {
                    ToolStripItem menuItem = mainMenuItem.DropDownItems[j];
                    var tag = menuItem.Tag as RibbonItem;
                    if (tag == null) { continue; }

                    var menuName = tag.Name;
                    if (externalComponents.Contains(menuName))
                    {
                        // Matching entries take their bitmaps from the current theme palette. The
                        // default image goes on both the menu item and its tag, while the hover
                        // image is only stored on the tag. A null key leaves that image unchanged.
                        Theme th = ThemeManager.Current2().ThemePalette;

                        if (tag.MenuDefaultImageKey != null)
                        {
                            menuItem.Image = tag.MenuDefaultImage = th.GetBitmap(tag.MenuDefaultImageKey, false);
                        }

                        if (tag.MenuHoverImageKey != null)
                        {
                            tag.MenuHoverImage = th.GetBitmap(tag.MenuHoverImageKey, false);
                        }
                    }
                }
            }
        }

        public static void AddPluginMenuItems()
        {
            // Returns at once when the ribbon does not exist. Otherwise, for each top-level ribbon
            // item it removes entries named after components, inserts the components of its group
            // and applies icons. It rebuilds the plug-ins group under ribbon.tools, then does the
            // same removal and insertion for Account components in the main menu.
            if (_mainForm._ribbonControl == null) return;

            string MenuMenuName = "ribbon.tools.plug-ins";
            var components = ApplicationRuntime.ExternalComponentProvider.GetComponentsInMainMenu();
            var externalComponents = components.Select(x => x.ComponentName.ToString()).ToList();

            for (int i = 0; i < _mainForm._ribbonControl.Items.Count; ++i)
            {
                MainMenuFilter filter = new MainMenuFilter();
                ToolStripMenuItem mainMenuItem = (ToolStripMenuItem)_mainForm._ribbonControl.Items[i];

                // Removals are collected first and applied after the scan, since removing while
                // indexing forward would skip the item after each removed one.
                var itemsToBeRemoved = new List<ToolStripItem>();
                for (int j = 0; j < mainMenuItem.DropDownItems.Count; j++)
                {
                    ToolStripItem menuItem = mainMenuItem.DropDownItems[j];
                    var tag = menuItem.Tag as RibbonItem;
                    if (tag != null && externalComponents.Contains(tag.Name))
                    {
                        itemsToBeRemoved.Add(menuItem);
                    }
                }

                foreach (var menuItem in itemsToBeRemoved)
                {
                    mainMenuItem.DropDownItems.Remove(menuItem);
                }

                // Only top-level items tagged with a GroupItem receive components, chosen by
                // filter.IsMainMenuItemMatch for that group.
                filter.Group = mainMenuItem.Tag as GroupItem;
                if (filter.Group != null)
                {
                    var groupComponents = components.Where(filter.IsMainMenuItemMatch).ToList();
                    foreach (KeyValuePair<ToolStripMenuItem, bool> entry in ApplicationRuntime.ExternalComponentProvider.GetComponentsMainMenuItemForView(groupComponents))
                    {
                        ToolStripMenuItem item = entry.Key;
                        string itemText = item.ToString();

                        // A component whose text matches an existing RibbonItem id is logged and
                        // skipped.
                        if (RibbonItem.ItemsById.ContainsKey(itemText))
                        {
                            Utils.Debug("External components", "You can't use external component in main menu if his name coincides with existing name: " + itemText);
                            continue;
                        }

                        // The provider's item arrives tagged with its component. The tag is
                        // replaced by a RibbonItem below, with IsEnabled set to the inverse of the
                        // disabled flag in entry.Value.
                        IExternalComponentInMainMenu extComponent = (IExternalComponentInMainMenu) item.Tag;
                        string extExceptPackageName = ApplicationRuntime.ExternalComponentProvider.GetExceptPackageName(extComponent);
                        string extExceptTransportName = ApplicationRuntime.ExternalComponentProvider.GetExceptTransportName(extComponent);

                        RibbonItem menuTag = new RibbonItem(itemText, ApplicationRuntime.ExternalComponentProvider.GetLabel(item), "", filter.Group.Name, null, null,
                                                                            null, extExceptPackageName, extExceptTransportName, 0, itemText);
                        menuTag.IsEnabled = !entry.Value;
                        menuTag.IsAvailable = BrandingSettings.ArePluginsAllowed();
                        filter.Group.Items.Add(menuTag);
                        item.Tag = menuTag;
                        GroupedMenuStrip.LocalizeItem(item);

                        // The first existing item whose order position is decisive sets the slot.
                        // ThisAndNextItemsAreSeparator or OnlyLastPositionInGroup inserts at k,
                        // and BeforeThisItemWithNoSeparator inserts at k+1.
                        // OnlyFirstPositionInGroup stops with -1, which appends. Any other
                        // position keeps scanning. Example: a BeforeThisItemWithNoSeparator answer
                        // at k = 3 places the plugin at index 4.
                        int insertPosition = -1;

                        for (int k = 0; k < mainMenuItem.DropDownItems.Count; k++)
                        {
                            RibbonItem menuElem = mainMenuItem.DropDownItems[k].Tag as RibbonItem;
                            if (menuElem != null)
                            {
                                ApplicationRuntime.MenusOrderPositions orderPosition = ApplicationRuntime.ExternalComponentProvider.GetOrderPosition(extComponent, menuElem);
                                if (orderPosition == ApplicationRuntime.MenusOrderPositions.ThisAndNextItemsAreSeparator || orderPosition == ApplicationRuntime.MenusOrderPositions.OnlyLastPositionInGroup)
                                {
                                    insertPosition = k;
                                    break;
                                }
                                
                                if (orderPosition == ApplicationRuntime.MenusOrderPositions.BeforeThisItemWithNoSeparator)
                                {
                                    insertPosition = k + 1;
                                    break;
                                }

                                if (orderPosition == ApplicationRuntime.MenusOrderPositions.OnlyFirstPositionInGroup)
                                {
                                    break;
                                } 

                                continue;
                            }
                        }
                        
                        // k+1 can equal Count, and that case appends as well.
                        if (insertPosition == -1 || insertPosition >= mainMenuItem.DropDownItems.Count)
                        {
                            mainMenuItem.DropDownItems.Add(item);
                        }
                        else
                        {
                            mainMenuItem.DropDownItems.Insert(insertPosition, item);
                        }
                    }
                }

                // Runs once per top-level item, and each call rescans every ribbon item.
                ApplyPluginIcons();

                // Expects each visited top-level item to have a non-null Tag. Under ribbon.tools
                // the first existing plug-ins entry is removed before the group is rebuilt.
                if (mainMenuItem.Tag.ToString() == "ribbon.tools")
                {
                    for (int k = 0; k < mainMenuItem.DropDownItems.Count; k++)
                    {
                        ToolStripItem existingItem = mainMenuItem.DropDownItems[k];
                        if (existingItem != null && existingItem.Tag != null && existingItem.Tag.ToString() == MenuMenuName)
                        {
                            mainMenuItem.DropDownItems.RemoveAt(k);
                            break;
                        }
                    }

                    GroupItem pluginsGroup = new GroupItem(MenuMenuName);
                    bool hasDisabledItem = false;
                    foreach (KeyValuePair<ToolStripMenuItem, bool> panelItem in ApplicationRuntime.ExternalComponentProvider.GetPanelMenuItems())
                    {
                        // A single disabled panel item disables the whole plug-ins group below,
                        // while each item keeps its own IsEnabled.
                        if (panelItem.Value)
                        {
                            hasDisabledItem = true;
                        }

                        RibbonItem panelTag = new RibbonItem("ENVIROMENT_PROPANELS", ApplicationRuntime.ExternalComponentProvider.GetLabel(panelItem.Key), "", "", null, null,
                                                                            null, 0, panelItem.Key.ToString());
                        panelTag.IsEnabled = !panelItem.Value;
                        pluginsGroup.Items.Add(panelTag);
                        panelTag.IsAvailable = BrandingSettings.ArePluginsAllowed();
                    }

                    try
                    {
                        // Errors while refreshing profile functions are ignored, and the menu
                        // build continues.
                        AppContext.CurrentUser().CurrentMasterProfile.RefreshFunctions();
                    }
                    catch { }

                    // Since IsAvailable is set just before the check, only an empty group skips
                    // adding the submenu. Both paths break out of the outer loop, so top-level
                    // items after ribbon.tools are not visited.
                    pluginsGroup.IsAvailable = true;
                    if (pluginsGroup.Items.Count <= 0 || !pluginsGroup.IsAvailable)
                    {
                        break;
                    }

                    pluginsGroup.IsEnabled = !hasDisabledItem;
                    // The submenu item is built with the ribbon's OnItemClick as its click
                    // handler.
                    mainMenuItem.DropDownItems.Add(GroupedMenuStrip.BuildMenuItem(pluginsGroup, new EventHandler(Instance._ribbonControl.OnItemClick)));
                    break;
                }
            }

            if (Instance._mainMenu != null)
            {
                ToolStrip menu = Instance._mainMenu.MenuControl;
                var itemsToBeRemoved = new List<ToolStripItem>();
                for (int j = 0; j < menu.Items.Count; j++)
                {
                    ToolStripItem menuItem = menu.Items[j];
                    var tag = menuItem.Tag as RibbonItem;
                    if (tag != null && externalComponents.Contains(tag.Name))
                    {
                        itemsToBeRemoved.Add(menuItem);
                    }
                }

                foreach (var menuItem in itemsToBeRemoved)
                {
                    menu.Items.Remove(menuItem);
                }

                // Only Account components go into the main menu strip, under the group name
                // "Account". Unlike the ribbon path, their tags are not added to any group's
                // Items.
                var accountComponents = components.Where(x => x.MainMenuItem == MainMenuItem.Account).ToList();
                foreach (KeyValuePair<ToolStripMenuItem, bool> item in ApplicationRuntime.ExternalComponentProvider.GetComponentsMainMenuItemForView(accountComponents))
                {
                    ToolStripMenuItem toolItem = item.Key;

                    string itemText = toolItem.ToString();
                        
                    if (RibbonItem.ItemsById.ContainsKey(itemText))
                    {
                        Utils.Debug("External components", "You can't use external component in main menu if his name coincides with existing name: " + itemText);
                        continue;
                    }

                    IExternalComponentInMainMenu extComponent = (IExternalComponentInMainMenu) toolItem.Tag;

                    string extExceptPackageName = ApplicationRuntime.ExternalComponentProvider.GetExceptPackageName(extComponent);
                    string extExceptTransportName = ApplicationRuntime.ExternalComponentProvider.GetExceptTransportName(extComponent);

                    RibbonItem menuTag = new RibbonItem(itemText, ApplicationRuntime.ExternalComponentProvider.GetLabel(toolItem), "", "Account", null, null,
                                                                        null, extExceptPackageName, extExceptTransportName, 0, itemText);
                    menuTag.IsEnabled = !item.Value;
                    menuTag.IsAvailable = BrandingSettings.ArePluginsAllowed();
                    toolItem.Tag = menuTag;
                    GroupedMenuStrip.LocalizeItem(toolItem);

                    int insertPosition = -1;
                        
                    for (int k = 0; k < menu.Items.Count; ++k)
                    {
                        RibbonItem menuElem = menu.Items[k].Tag as RibbonItem;
                            
                        if (menuElem != null)
                        {
                            ApplicationRuntime.MenusOrderPositions orderPosition = ApplicationRuntime.ExternalComponentProvider.GetOrderPosition(extComponent, menuElem);
                            if (orderPosition == ApplicationRuntime.MenusOrderPositions.ThisAndNextItemsAreSeparator || orderPosition == ApplicationRuntime.MenusOrderPositions.OnlyLastPositionInGroup)
                            {
                                insertPosition = k;
                                break;
                            }
                                
                            if (orderPosition == ApplicationRuntime.MenusOrderPositions.BeforeThisItemWithNoSeparator)
                            {
                                insertPosition = k + 1;
                                break;
                            }

                            if (orderPosition == ApplicationRuntime.MenusOrderPositions.OnlyFirstPositionInGroup)
                            {
                                break;
                            } 

                            continue;

                        }
                    }
                        
                    if (insertPosition == -1 || insertPosition >= menu.Items.Count)
                    {
                        menu.Items.Add(toolItem);
                    }
                    else
                    {
                        menu.Items.Insert(insertPosition, toolItem);
                    }
                }
            }

            // Repaints the ribbon so the changed items show.
            _mainForm._ribbonControl.Invalidate();
        }

        private void SubscribeTimeChanged()
        {
            SystemEvents.TimeChanged += new EventHandler(OnTimeChanged);
            // Runs the handler once right away, so the adjustment happens at subscription and not
            // only after the first clock change.
            OnTimeChanged(null, EventArgs.Empty);
        }

        protected void OnTimeChanged(object sender, EventArgs e)
        {
            // The work runs on the thread pool, and the SystemEvents callback returns without
            // waiting for it.
            Task.Run(() =>
            {
                Utils.AdjustTimesOfTimeLessEstestResourcePacks();
            });
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // The single-instance show message only takes the form out of the tray. It is never
            // passed to base, whether or not the form was in the tray. Every other message goes to
            // base.
            if (m.Msg == SingleInstance.ShowMainWindowMessage)
            {
                if (InTray)
                {
                    InTray = false;
                    return;
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
