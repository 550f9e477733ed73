/*
 * Handles the main window's tray state, keyboard hotkeys, crash reporting, trade report and broker
 * messages, tooltips, external component menus and startup form visibility. Report and broker
 * messages that arrive before isStarted is set are held in the pending lists instead of being
 * shown. Keys go through ProcessHotkey: focused text and lookup controls may keep a key, otherwise
 * the gesture parser gets it and the handled panel is remembered in the static hotkeyPanel until
 * the next key down or key up. Exceptions from any thread are moved to the UI thread control
 * before being logged and shown. RebuildExternalMenus first removes the component items it added
 * earlier, then inserts them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using AccountLookup;
using AccountSelection;
using App.Panels;
using Bindings2;
using Controls2;
using ExternalComponentPanels;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.external;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

using DockPanel = TalnoNor.Workspaces.Workspace;
using ReportMessage = App.Messages2.DetailMessage;
using BrokerMessageInfo = OrderTypes.IpoEntry;
using ExternalComponentManager = Trading.Plugins.ExternalComponentLoader;
using PanelGroup = App.Panels.GridPanel;
using MessageKind = App.ConnectionSetup.MessageFormType;
using CrashReporter = ErrorHandling.ErrorReporter;
namespace Screens
{
  [ScreenName("NewNetTrader")]
  public partial class MainForm : MainFormBase
  {
    /// <summary>
    /// Opens the types manager screen with no argument; it does not change InTray.
    /// </summary>
    private void OnTrayRestoreClick(object sender, EventArgs e)
    {
      TypesManagerScreen.OpenScreen(null);
    }

    /// <summary>
    /// The InTray setter does all the showing and hiding; this handler only flips the value.
    /// </summary>
    private void OnTrayToggleClick(object sender, EventArgs e)
    {
      this.InTray = !this.InTray;
    }

    /// <summary>
    /// Only the setter is overridden, so reading InTray uses the base getter. Going to the tray
    /// shows the notify icon and hides the form; leaving it hides the icon, puts back
    /// windowStateBeforeTray and activates the active workspace's host form.
    /// </summary>
    public override bool InTray
    {
      set
      {
        this.inTray = value;
        this.notifyIcon.Visible = this.inTray;
        this.notifyIcon.Text = Charting.Localization2.Translate("general.statusbar.clickToRestore") + " ";
        this.Visible = !this.inTray;
        // changingWindowState is true only while WindowState is assigned below, and is cleared
        // before the docking is told about the new tray state.
        this.changingWindowState = true;
        if (!this.inTray)
          this.WindowState = this.windowStateBeforeTray;
        this.changingWindowState = false;
        this.Docking.SetTrayState(this.inTray);
        if (!this.inTray)
        {
          // Lowering Height by one and raising it again leaves the size unchanged but raises two
          // resize passes, so the form lays itself out again after being hidden.
          this.Height--;
          this.Height++;
          this.Docking.ActiveWorkspace.HostForm.Activate();
        }
      }
    }

    private void OnRestoreFromTray(object sender, EventArgs e)
    {
      this.InTray = false;
    }

    /// <summary>
    /// Only a left click restores the window, and not while trayMenuOpen is set.
    /// </summary>
    private void OnTrayMouseClick(object sender, MouseEventArgs e)
    {
      if (!this.trayMenuOpen && e.Button == MouseButtons.Left)
        this.InTray = false;
    }

    /// <summary>
    /// Returns true when the cursor, converted into each caption control's client coordinates, lies
    /// inside that control. A null caption control is skipped, and the base rule decides when
    /// neither matches.
    /// </summary>
    protected override bool NeedOneClickActivation()
    {
      if (this.captionLeftControl != null && this.captionLeftControl.ClientRectangle.Contains(this.captionLeftControl.PointToClient(Cursor.Position)))
        return true;
      if (this.captionRightControl != null && this.captionRightControl.ClientRectangle.Contains(this.captionRightControl.PointToClient(Cursor.Position)))
        return true;
      return base.NeedOneClickActivation();
    }

    /// <summary>
    /// Starts the executable at AppContext.EvoCodePath with the given command line arguments. It
    /// does nothing in safe mode or when the session lacks the FUNCTION_SCRIPT_BUILDER right. Any
    /// exception is logged and swallowed, so callers never see a failure.
    /// </summary>
    public void StartEvoCode(ArrayList properties, string evoCodeCommandLineArgs = null)
    {
      if (Utils.IsSafeMode || !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SCRIPT_BUILDER"))
        return;
      try
      {
        string evoCodePath = Charting.AppContext.EvoCodePath;
        if (string.IsNullOrEmpty(evoCodePath))
        {
          Utils.Log("Fail to start EvoCode: file " + Charting.AppConfig.MainExeName + " is absent", Array.Empty<object>());
          return;
        }
        // Disposing the Process object right after Start releases only the handle; the started
        // program keeps running.
        using (Process starter = new Process() { StartInfo = { FileName = evoCodePath, Arguments = evoCodeCommandLineArgs } })
        {
          if (!starter.Start())
            Utils.Log("Fail to start EvoCode.", Array.Empty<object>());
        }
      }
      catch (Exception ex)
      {
        Utils.LogException(ex);
      }
    }

    public static void RunStartupTasks()
    {
      OrderTypes.PositionBase.InitializeLabels();
    }

    /// <summary>
    /// Hands each perform item that is not yet processed and has a nonzero order id to the grid
    /// panel. GetPerformItems is called again for the count and for each item. Any exception ends
    /// the loop silently.
    /// </summary>
    public void ProcessPendingOrders()
    {
      try
      {
        for (int index = 0; index < global::Charting.UserSession.Current.GetPerformItems().Count; ++index)
        {
          IAccountPerformItems performItems = global::Charting.UserSession.Current.GetPerformItems()[index];
          if (!performItems.IsProcessed() && performItems.GetOrderId() != 0)
            PanelGroup.ProcessPerformItem(performItems);
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Exception objects that are not an Exception are dropped, as is an
    /// ArgumentOutOfRangeException whose message contains "-2"; everything else is reported.
    /// </summary>
    public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      Exception exception = e.ExceptionObject as Exception;
      if (exception == null || exception is ArgumentOutOfRangeException && exception.Message.Contains("-2"))
        return;
      MainForm.ReportException(exception);
    }

    /// <summary>
    /// Same filter as OnUnhandledException, applied to exceptions raised on a UI thread.
    /// </summary>
    public static void OnThreadException(object sender, ThreadExceptionEventArgs e)
    {
      if (e.Exception is ArgumentOutOfRangeException && e.Exception.Message.Contains("-2"))
        return;
      MainForm.ReportException(e.Exception);
    }

    /// <summary>
    /// With no UI thread control the exception is dropped. From another thread the method re-posts
    /// itself with BeginInvoke, so the caller does not wait and the report runs on the UI thread.
    /// There it logs the exception, adds it to the session error log when both the app context and
    /// the session exist, sends the crash report and shows the unexpected error screen.
    /// </summary>
    private static void ReportException(Exception ex)
    {
      if (ComboBoxHelper.UiThreadControl == null)
        return;
      if (ComboBoxHelper.UiThreadControl.InvokeRequired)
      {
        ComboBoxHelper.UiThreadControl.BeginInvoke((Delegate) new MainForm.ExceptionReporter(MainForm.ReportException), (object) ex);
      }
      else
      {
        Utils.LogException(ex);
        if (Charting.AppContext.Instance != null && global::Charting.UserSession.Current != null)
          SessionErrorLog.Of(global::Charting.UserSession.Current).Add(ex);
        CrashReporter.Report(true, ex, (string) null);
        UnexpectedErrorScreen.ShowScreen();
      }
    }

    /// <summary>
    /// Keys reach the hotkey handler only while a workspace is active.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      DockPanel activeDockPanel = this.Docking.ActiveWorkspace;
      if (activeDockPanel == null)
        return;
      MainForm.ProcessHotkey(activeDockPanel, e);
    }

    /// <summary>
    /// Key up clears the flag left by the last key press that a gesture handled.
    /// </summary>
    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
      MainForm.ResetHotkeyState(e);
    }

    /// <summary>
    /// detachPanel, when given, takes the place of the workspace's active panel as the target. The
    /// order is fixed: Alt+F4 first, then the focused control may keep the key, and only then is
    /// the gesture parser asked.
    /// </summary>
    public static void ProcessHotkey(DockPanel w, KeyEventArgs e, ApplicationPanelBase detachPanel = null)
    {
      // The panel flagged by an earlier key is reset first, so a key that no gesture handles
      // leaves no panel flagged.
      MainForm.ResetHotkeyState(e);
      // In an unlocked workspace, Alt+F4 closes the target panel, not the window, and the key is
      // marked handled even when CanClose refuses. In a locked workspace nothing closes, and the
      // key counts as handled only if there is an active panel. If an unlocked workspace has no
      // target panel, the key falls through to the checks below.
      if (e.KeyCode == Keys.F4 && Control.ModifierKeys == Keys.Alt)
      {
        if (!w.IsLocked)
        {
          ApplicationPanelBase panel = detachPanel ?? w.ActivePanel;
          if (panel != null)
          {
            if (panel.CanClose())
              panel.ClosePanel(App.Panels.CloseReason.Hidden);
            e.Handled = true;
            return;
          }
        }
        else
        {
          e.Handled = w.ActivePanel != null;
          return;
        }
      }
      Control control = (Control) null;
      if (detachPanel != null)
        control = detachPanel.GetActiveControl();
      else if (w.ActivePanel != null)
        control = w.ActivePanel.GetActiveControl();
      // A visible TextBox keeps every key except F1 to F12 (key values 112 to 123), unless its
      // parent is a NumericUpDown, whose edit box is handled by the type name check below. For
      // example, typing A in a text box returns here and no gesture runs.
      if (control is TextBox && (e.KeyValue < 112 || e.KeyValue > 123) && (control.Parent == null || !(control.Parent is NumericUpDown)) && control.Visible)
        return;
      // An account lookup keeps every key except the function keys.
      if (control is AdvancedLookup<Account> && (e.KeyValue < 112 || e.KeyValue > 123))
        return;
      // A combo box inside an account lookup keeps every key, and any ComboBox keeps F4.
      if (control is AdvancedComboBox && control.Parent is AdvancedLookup<Account> || control is ComboBox && e.KeyCode == Keys.F4)
        return;
      // The NumericUpDown edit box, matched by its internal type name, keeps Enter, the arrows,
      // plus, minus, the number pad digits and any key whose code is a letter or digit as a char.
      // F1 has code 112, which as a char is a letter and passes that test, so only the final range
      // check lets F1 to F12 through. Keys such as Escape fall through to the gesture parser.
      if (control != null && control.GetType().ToString() == "System.Windows.Forms.UpDownBase+UpDownEdit" && (e.KeyCode == Keys.Return || e.KeyCode == Keys.Left || (e.KeyCode == Keys.Right || e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down || e.KeyCode == Keys.Add || (e.KeyCode == Keys.Subtract || e.KeyCode == Keys.NumPad0)) || (e.KeyCode == Keys.NumPad1 || e.KeyCode == Keys.NumPad2 || (e.KeyCode == Keys.NumPad3 || e.KeyCode == Keys.NumPad4) || (e.KeyCode == Keys.NumPad5 || e.KeyCode == Keys.NumPad6 || (e.KeyCode == Keys.NumPad7 || e.KeyCode == Keys.NumPad8))) || (e.KeyCode == Keys.NumPad9 || char.IsLetterOrDigit((char) e.KeyCode))) && (e.KeyValue < 112 || e.KeyValue > 123))
        return;
      // When the parser handles the key, the target panel is stored in hotkeyPanel with
      // KeyPressWasProcessedByHotkey set. The flag stays set until the next key down or key up
      // calls ResetHotkeyState.
      if (KeyGestureParser.Instance().TryProcess(e, detachPanel ?? w.ActivePanel))
      {
        MainForm.hotkeyPanel = detachPanel;
        if (MainForm.hotkeyPanel == null)
          MainForm.hotkeyPanel = w.ActivePanel;
        if (MainForm.hotkeyPanel == null)
          return;
        MainForm.hotkeyPanel.KeyPressWasProcessedByHotkey = true;
      }
    }

    /// <summary>
    /// Clears the flag on the remembered panel and forgets the panel, so at most one panel is
    /// flagged at a time.
    /// </summary>
    public static void ResetHotkeyState(KeyEventArgs e)
    {
      if (MainForm.hotkeyPanel == null)
        return;
      MainForm.hotkeyPanel.KeyPressWasProcessedByHotkey = false;
      MainForm.hotkeyPanel = (ApplicationPanelBase) null;
    }

    /// <summary>
    /// Messages without an account are ignored. Before start-up completes they are held in
    /// pendingReportMessages. After that the lowercased name picks at most one sound, tested in
    /// order, so a name containing both "order created" and "order rejected" plays only the order
    /// sound. A tooltip follows only if the message asks for one.
    /// </summary>
    private void OnReportMessage(TradeHistory.DataCache2 sender, ReportMessage reportMessage)
    {
      if (reportMessage.GetAccount() == null)
        return;
      if (!this.isStarted)
      {
        this.pendingReportMessages.Add(reportMessage);
      }
      else
      {
        if (reportMessage.Name.ToLower().Contains("order created") || reportMessage.Name.ToLower().Contains("order canceled"))
          App.Sounds.SoundManager.QueueSound("sound.order");
        else if (reportMessage.Name.ToLower().Contains("filled market order") || reportMessage.Name.ToLower().Contains("filled close market order"))
          App.Sounds.SoundManager.QueueSound("sound.position");
        else if (reportMessage.Name.ToLower().Contains("order rejected"))
          App.Sounds.SoundManager.QueueSound("sound.orderRejected");
        else if (reportMessage.Name.ToLower().Contains("order replaced"))
          App.Sounds.SoundManager.QueueSound("sound.modify");
        if (!reportMessage.IsTooltipRequired())
          return;
        this.ShowTooltip(new ReportMessageTooltip(reportMessage));
      }
    }

    /// <summary>
    /// A ToastrControl tooltip goes to the event dialog when the matching setting is on:
    /// ShowEventDialogs for triggered report messages, ShowReportDialogs otherwise. In other cases,
    /// with web notifications off and no TERMINAL_HTML right, report tooltips of default origin go
    /// to the status bar and other report tooltips go to the Tooltiper queue. All remaining
    /// tooltips, including those that are not report tooltips, go to the status bar.
    /// </summary>
    public void ShowTooltip(Resources.ITooltip tooltip)
    {
      ReportMessageTooltip reportTooltip = tooltip as ReportMessageTooltip;
      bool flag1 = global::Charting.UserSession.Current.IsFunctionAllowed("TERMINAL_HTML");
      bool flag2 = reportTooltip != null && reportTooltip.ReportMessage.GetStatus() == Instruments2.EventStatus.Triggered ? NotificationSettings.ShowEventDialogs : NotificationSettings.ShowReportDialogs;
      if (tooltip.TooltipType == Resources.TooltipType.ToastrControl && flag2)
      {
        AccessControl.Instance.ShowEventDialog(reportTooltip.ReportMessage, Charting.AppContext.Instance.GetSettings(), global::Charting.UserSession.Current.DCache);
      }
      else
      {
        if (!FeatureToggles.IsWebNotificationsEnabled() && !flag1 && reportTooltip != null)
        {
          if (reportTooltip.ReportMessage.GetOrigin() == MessageOrigin.Default && this.statusBarControl != null)
          {
            this.statusBarControl.EnqueueTooltip(tooltip);
            return;
          }
          Tooltiper.Instance.Enqueue(tooltip);
          return;
        }
        this.statusBarControl.EnqueueTooltip(tooltip);
      }
    }

    /// <summary>
    /// Before start-up, messages are buffered in pendingMessageInfos, which is created on first
    /// use; null messages are buffered too. After start-up, a null message or a missing status bar
    /// drops the message. A popup message opens a dialog on the status bar's thread, posted with
    /// BeginInvoke when needed, and each delivered message is also added to the event cache as a
    /// notification.
    /// </summary>
    public void QueueMessageInfo(BrokerMessageInfo messageInfo)
    {
      if (!this.isStarted)
      {
        if (this.pendingMessageInfos == null)
          this.pendingMessageInfos = new List<BrokerMessageInfo>();
        this.pendingMessageInfos.Add(messageInfo);
      }
      else
      {
        if (this.statusBarControl == null || messageInfo == null)
          return;
        if (messageInfo.IsPopup)
        {
          if (this.statusBarControl.InvokeRequired)
            this.statusBarControl.BeginInvoke((Delegate) new Action(() => MessageInfoDialog.Show(messageInfo)));
          else
            MessageInfoDialog.Show(messageInfo);
        }
        global::Charting.UserSession.Current.DCache.EventCache.AddNotification(messageInfo, true);
      }
    }

    /// <summary>
    /// From another thread it waits on Invoke for a font refresh only; the menu update and caption
    /// resize run only when the method is called on the UI thread. Nothing happens without a UI
    /// thread control.
    /// </summary>
    private void RefreshLayout()
    {
      if (ComboBoxHelper.UiThreadControl == null)
        return;
      if (ComboBoxHelper.UiThreadControl.InvokeRequired)
      {
        ComboBoxHelper.UiThreadControl.Invoke((Delegate) new Action(() => LayoutRefresher.RefreshFonts()));
      }
      else
      {
        LayoutRefresher.RefreshFonts();
        this.menuStrip?.Update();
        this.ResizeCaptionControls();
      }
    }

    /// <summary>
    /// Unlike RefreshLayout, it also refreshes panels, and from another thread it re-posts the
    /// whole method with BeginInvoke without waiting. UiThreadControl must already be set.
    /// </summary>
    private void RefreshLayoutAsync()
    {
      if (ComboBoxHelper.UiThreadControl.InvokeRequired)
      {
        ComboBoxHelper.UiThreadControl.BeginInvoke((Delegate) new Action(() => this.RefreshLayoutAsync()));
      }
      else
      {
        LayoutRefresher.RefreshFonts();
        LayoutRefresher.RefreshPanels();
        this.menuStrip?.Update();
        this.ResizeCaptionControls();
      }
    }

    /// <summary>
    /// Highlighted notices get the orange toast type and others the plain selected type; the
    /// parameters travel on the tooltip.
    /// </summary>
    private void ShowEventNotice(OrderNotice.NoticeParameters parameters)
    {
      Resources.OrderTooltip orderTooltip = new Resources.OrderTooltip(parameters.Title, parameters.Text, !parameters.IsHighlighted ? Resources.TooltipType.ToastrOrderSelected : Resources.TooltipType.ToastrOrderSelectedOrange);
      orderTooltip.Parameters = parameters;
      this.ShowTooltip(orderTooltip);
    }

    private void ShowProductsError(string errorText)
    {
      SimpleTooltip tooltip = new SimpleTooltip("Products", errorText, Resources.TooltipType.ToastrErrors, (Action) null);
      this.ShowTooltip(tooltip);
    }

    /// <summary>
    /// Every deal message shows its tooltip. For code 10 the deal ticket is also opened, queued on
    /// the UI thread with BeginInvoke so it runs after the current call returns.
    /// </summary>
    private void ShowDealMessage(ReportMessage message)
    {
      MainForm.DealMessageContext context = new MainForm.DealMessageContext();
      context.form = this;
      context.dealTicket = new ReportMessageTooltip(message);
      this.ShowTooltip(context.dealTicket);
      if (message.Code != 10)
        return;
      ComboBoxHelper.UiThreadControl.BeginInvoke((Delegate) new Action(context.OpenDealTicket));
    }

    /// <summary>
    /// Posted to the UI thread without waiting, so it can be called from any thread.
    /// </summary>
    private void ShowMessageBox(string caption, string message)
    {
      ComboBoxHelper.UiThreadControl.BeginInvoke((Delegate) new Action(() => EventSender.ShowMessage(caption, message, MessageKind.Default, false)));
    }

    /// <summary>
    /// Only second-level main menu items are checked. Each drop-down item whose RibbonCommand id
    /// equals an external component name gets its default and hover bitmaps reloaded from the
    /// current theme. Every top-level item is cast to ToolStripMenuItem, so the strip must hold
    /// only those.
    /// </summary>
    public static void RefreshExternalMenuIcons()
    {
      List<string> list = ExternalComponentManager.Instance.GetMainMenuComponents().Select<IExternalComponentInMainMenu, string>((Func<IExternalComponentInMainMenu, string>) (x => x.ComponentName.ToString())).ToList<string>();
      for (int index1 = 0; index1 < MainForm.CurrentForm.menuStrip.Items.Count; ++index1)
      {
        ToolStripMenuItem toolStripMenuItem1 = (ToolStripMenuItem) MainForm.CurrentForm.menuStrip.Items[index1];
        for (int index2 = 0; index2 < toolStripMenuItem1.DropDownItems.Count; ++index2)
        {
          ToolStripItem toolStripItem = toolStripMenuItem1.DropDownItems[index2];
          RibbonCommand command = toolStripItem.Tag as RibbonCommand;
          if (command != null && list.Contains(command.Id))
          {
            Theme theme = AppContext2.Instance.ThemeColors;
            if (command.MenuDefaultImageKey != null)
              toolStripItem.Image = command.MenuDefaultImage = theme.GetBitmap(command.MenuDefaultImageKey, false);
            if (command.MenuHoverImageKey != null)
              command.MenuHoverImage = theme.GetBitmap(command.MenuHoverImageKey, false);
          }
        }
      }
    }

    /// <summary>
    /// For each top-level menu, component items from an earlier pass are removed first. They are
    /// found by command ids equal to component names. Then, if the menu's tag is a MenuGroup, items
    /// are built for the components that group matches, and each is inserted at its slot. The tools
    /// menu also gets a rebuilt plug-ins group, and the loop ends after the tools menu. The account
    /// widget's menu is then rebuilt the same way.
    /// </summary>
    public static void RebuildExternalMenus()
    {
      if (MainForm.CurrentForm.menuStrip == null)
        return;
      string pluginsMenuItemTagName = "ribbon.tools.plug-ins";
      List<IExternalComponentInMainMenu> list = ExternalComponentManager.Instance.GetMainMenuComponents();
      List<string> list1 = list.Select<IExternalComponentInMainMenu, string>((Func<IExternalComponentInMainMenu, string>) (x => x.ComponentName.ToString())).ToList<string>();
      for (int index = 0; index < MainForm.CurrentForm.menuStrip.Items.Count; ++index)
      {
        MainForm.ExternalMenuContext menuContext = new MainForm.ExternalMenuContext();
        ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem) MainForm.CurrentForm.menuStrip.Items[index];
        List<ToolStripItem> toolStripItemList = new List<ToolStripItem>();
        for (int i = 0; i < toolStripMenuItem.DropDownItems.Count; ++i)
        {
          ToolStripItem dropDownItem = toolStripMenuItem.DropDownItems[i];
          RibbonCommand command = dropDownItem.Tag as RibbonCommand;
          if (command != null && list1.Contains(command.Id))
            toolStripItemList.Add(dropDownItem);
        }
        foreach (ToolStripItem toStrip in toolStripItemList)
          toolStripMenuItem.DropDownItems.Remove(toStrip);
        MenuGroup tag = toolStripMenuItem.Tag as MenuGroup;
        menuContext.group = tag;
        if (menuContext.group != null)
        {
          // A new context is made for each top-level menu, so IsMatchingMenuItem filters against
          // that menu's own group.
          List<IExternalComponentInMainMenu> list2 = list.Where<IExternalComponentInMainMenu>(new Func<IExternalComponentInMainMenu, bool>(menuContext.IsMatchingMenuItem)).ToList<IExternalComponentInMainMenu>();
          foreach (KeyValuePair<ToolStripMenuItem, bool> keyValuePair in ExternalComponentManager.Instance.BuildMenuItemsFor(list2))
          {
            ToolStripMenuItem key = keyValuePair.Key;
            string keyString = key.ToString();
            // An item whose text is already a command id in commandsById is logged and skipped, so
            // it never replaces an existing command.
            if (RibbonCommand.commandsById.ContainsKey(keyString))
            {
              Utils.Log("External components", new object[1] { (object) ("You can't use external component in main menu if his name coincides with existing name: " + keyString) });
            }
            else
            {
              // The component is read from Tag here, before Tag is replaced by the new command
              // further down.
              IExternalComponentInMainMenu component = (IExternalComponentInMainMenu) key.Tag;
              string name = ExternalComponentManager.Instance.GetMenuPicture(component);
              string toolTipText = ExternalComponentManager.Instance.GetHoverPicture(component);
              // The command joins the group. It is enabled only when the pair's flag is false, and
              // it is visible only when the external components feature toggle is on.
              RibbonCommand command = new RibbonCommand(keyString, ExternalComponentManager.Instance.GetMenuItemKey(key), "", menuContext.group.Id, (string) null, (string) null, (string) null, name, toolTipText, 0, keyString);
              command.Enabled = !keyValuePair.Value;
              command.Visible = FeatureToggles.IsExternalComponentsEnabled();
              menuContext.group.Items.Add(command);
              key.Tag = (object) command;
              GroupedMenuStrip.LocalizeItem(key);
              // The insertion index comes from the first command that reports a slot. Start or
              // BeforeTransfer inserts at that command, AfterTransfer inserts just past it, Default
              // stops the search and Other goes on. With no match, or an index past the end, the
              // item is appended. For example, AfterTransfer on the last of 5 items gives 5, which
              // appends.
              int num = -1;
              for (int index1 = 0; index1 < toolStripMenuItem.DropDownItems.Count; ++index1)
              {
                RibbonCommand tag2 = toolStripMenuItem.DropDownItems[index1].Tag as RibbonCommand;
                if (tag2 != null)
                {
                  ExternalComponentManager.MainMenuSlot placement = ExternalComponentManager.Instance.GetMenuSlot(component, tag2);
                  if (placement == ExternalComponentManager.MainMenuSlot.BeforeTransfer || placement == ExternalComponentManager.MainMenuSlot.Start)
                  {
                    num = index1;
                    break;
                  }
                  if (placement == ExternalComponentManager.MainMenuSlot.AfterTransfer)
                  {
                    num = index1 + 1;
                    break;
                  }
                  if (placement == ExternalComponentManager.MainMenuSlot.Default)
                    break;
                }
              }
              if (num == -1 || num >= toolStripMenuItem.DropDownItems.Count)
                toolStripMenuItem.DropDownItems.Add(key);
              else
                toolStripMenuItem.DropDownItems.Insert(num, key);
            }
          }
        }
        // Icons are refreshed over the whole strip after each top-level menu is processed.
        MainForm.RefreshExternalMenuIcons();
        // Any existing plug-ins group item is removed first, so a rebuild replaces it instead of
        // adding a second one.
        if (toolStripMenuItem.Tag.ToString() == "ribbon.tools")
        {
          for (int index2 = 0; index2 < toolStripMenuItem.DropDownItems.Count; ++index2)
          {
            ToolStripItem dropDownItem = toolStripMenuItem.DropDownItems[index2];
            if (dropDownItem != null && dropDownItem.Tag != null && dropDownItem.Tag.ToString() == pluginsMenuItemTagName)
            {
              toolStripMenuItem.DropDownItems.RemoveAt(index2);
              break;
            }
          }
          MenuGroup pluginsGroup = new MenuGroup(pluginsMenuItemTagName);
          bool flag = false;
          // Every plug-ins command uses the id ENVIROMENT_PROPANELS. The group is disabled when
          // any pair's flag is set.
          foreach (KeyValuePair<ToolStripMenuItem, bool> keyValuePair in ExternalComponentManager.Instance.BuildMainMenuItems())
          {
            if (keyValuePair.Value)
              flag = true;
            RibbonCommand command = new RibbonCommand("ENVIROMENT_PROPANELS", ExternalComponentManager.Instance.GetMenuItemKey(keyValuePair.Key), "", "", (string) null, (string) null, (string) null, 0, keyValuePair.Key.ToString());
            command.Enabled = !keyValuePair.Value;
            pluginsGroup.Items.Add(command);
            command.Visible = FeatureToggles.IsExternalComponentsEnabled();
          }
          // A failure in the rights refresh is ignored, so the plug-ins group is still added.
          try
          {
            MainFormSessionNames.RefreshLayoutForRights();
          }
          catch
          {
          }
          pluginsGroup.Visible = true;
          // An empty plug-ins group is not added, but the loop still stops here.
          if (pluginsGroup.Items.Count <= 0 || !pluginsGroup.Visible)
            break;
          pluginsGroup.Enabled = !flag;
          toolStripMenuItem.DropDownItems.Add(GroupedMenuStrip.CreateGroupItem(pluginsGroup, new EventHandler(MainForm.Instance.menuStrip.OnItemClicked)));
          break;
        }
      }
      // The same remove-then-insert pass runs on the account widget's menu. It covers only
      // components whose MainMenuItem is Account, and their commands use the group id Account
      // instead of being added to a MenuGroup.
      if (MainForm.Instance.AccountDetailsWidget != null)
      {
        ChartActionToolStrip actionStrip = MainForm.Instance.AccountDetailsWidget.AccountsMenu;
        List<ToolStripItem> toolStripItemList = new List<ToolStripItem>();
        for (int index = 0; index < actionStrip.Items.Count; ++index)
        {
          ToolStripItem toolStripItem = actionStrip.Items[index];
          RibbonCommand command = toolStripItem.Tag as RibbonCommand;
          if (command != null && list1.Contains(command.Id))
            toolStripItemList.Add(toolStripItem);
        }
        foreach (ToolStripItem toStrip in toolStripItemList)
          actionStrip.Items.Remove(toStrip);
        foreach (KeyValuePair<ToolStripMenuItem, bool> keyValuePair in ExternalComponentManager.Instance.BuildMenuItemsFor(list.Where<IExternalComponentInMainMenu>((Func<IExternalComponentInMainMenu, bool>) (x => x.MainMenuItem == MainMenuItem.Account)).ToList<IExternalComponentInMainMenu>()))
        {
          ToolStripMenuItem key = keyValuePair.Key;
          string keyString = key.ToString();
          if (RibbonCommand.commandsById.ContainsKey(keyString))
          {
            Utils.Log("External components", new object[1] { (object) ("You can't use external component in main menu if his name coincides with existing name: " + keyString) });
          }
          else
          {
            IExternalComponentInMainMenu tag = (IExternalComponentInMainMenu) key.Tag;
            string name = ExternalComponentManager.Instance.GetMenuPicture(tag);
            string toolTipText = ExternalComponentManager.Instance.GetHoverPicture(tag);
            RibbonCommand command = new RibbonCommand(keyString, ExternalComponentManager.Instance.GetMenuItemKey(key), "", "Account", (string) null, (string) null, (string) null, name, toolTipText, 0, keyString);
            command.Enabled = !keyValuePair.Value;
            command.Visible = FeatureToggles.IsExternalComponentsEnabled();
            key.Tag = (object) command;
            GroupedMenuStrip.LocalizeItem(key);
            int num = -1;
            for (int index = 0; index < actionStrip.Items.Count; ++index)
            {
              RibbonCommand tag1 = actionStrip.Items[index].Tag as RibbonCommand;
              if (tag1 != null)
              {
                ExternalComponentManager.MainMenuSlot placement = ExternalComponentManager.Instance.GetMenuSlot(tag, tag1);
                if (placement == ExternalComponentManager.MainMenuSlot.BeforeTransfer || placement == ExternalComponentManager.MainMenuSlot.Start)
                {
                  num = index;
                  break;
                }
                if (placement == ExternalComponentManager.MainMenuSlot.AfterTransfer)
                {
                  num = index + 1;
                  break;
                }
                if (placement == ExternalComponentManager.MainMenuSlot.Default)
                  break;
              }
            }
            if (num == -1 || num >= actionStrip.Items.Count)
              actionStrip.Items.Add(key);
            else
              actionStrip.Items.Insert(num, key);
          }
        }
      }
      MainForm.CurrentForm.menuStrip.Invalidate();
    }

    /// <summary>
    /// The handler runs once right after subscribing, so server time is synced at start and again
    /// after each system clock change.
    /// </summary>
    private void SubscribeTimeChanged()
    {
      SystemEvents.TimeChanged += new EventHandler(this.OnTimeChanged);
      this.OnTimeChanged((object) null, EventArgs.Empty);
    }

    /// <summary>
    /// The sync runs on a thread pool task, so the thread that raised the event is not blocked.
    /// </summary>
    protected void OnTimeChanged(object sender, EventArgs e)
    {
      Task.Run((Action) (() => Utils.SyncServerTime()));
    }

    /// <summary>
    /// The RestoreFromTray message is consumed here and never reaches base.WndProc. It restores the
    /// window only when the form is in the tray.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      if (m.Msg == Controls2.NativeMessages.RestoreFromTray)
      {
        if (!this.InTray)
          return;
        this.InTray = false;
      }
      else
        base.WndProc(ref m);
    }

    /// <summary>
    /// Publishes the ChartID of each chart panel that GetChartItems finds.
    /// </summary>
    private void RefreshChartIds()
    {
      ChartRegistry.Current2().SetOpenChartIds(MainForm.GetChartItems().Select<AdvancedChartPanel2, Charting.AdvancedChartControl>((Func<AdvancedChartPanel2, Charting.AdvancedChartControl>) (p => p.Chart)).Select<Charting.AdvancedChartControl, long>((Func<Charting.AdvancedChartControl, long>) (c => c.ChartID)).ToList<long>());
    }

    /// <summary>
    /// Collects top-level chart panels, plus chart panels that are child panels of grid panels.
    /// </summary>
    private static List<AdvancedChartPanel2> GetChartItems()
    {
      List<AdvancedChartPanel2> chartPanels = new List<AdvancedChartPanel2>();
      chartPanels.AddRange(TalnoNor.Workspaces.WorkspaceManager.Instance.GetPanels<AdvancedChartPanel2>());
      chartPanels.AddRange(TalnoNor.Workspaces.WorkspaceManager.Instance.GetPanels<GridPanel>().SelectMany<GridPanel, ApplicationPanelBase>((Func<GridPanel, IEnumerable<ApplicationPanelBase>>) (g => g.ChildPanels)).OfType<AdvancedChartPanel2>());
      chartPanels.AddRange(TalnoNor.Workspaces.WorkspaceManager.Instance.GetPanels<PanelGroup>().SelectMany<PanelGroup, ApplicationPanelBase>((Func<PanelGroup, IEnumerable<ApplicationPanelBase>>) (a => a.ChildPanels)).OfType<AdvancedChartPanel2>());
      return chartPanels;
    }

    /// <summary>
    /// Hides every visible open form, records it in hiddenForms, then hides the main form. The work
    /// moves to the UI thread with BeginInvoke when called from another thread.
    /// </summary>
    public void HideAllForms()
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke((Delegate) new Action(this.HideAllForms));
      }
      else
      {
        foreach (Form openForm in Application.OpenForms)
        {
          if (openForm.Visible)
          {
            this.hiddenForms.Add(openForm);
            openForm.Visible = false;
          }
        }
        MainForm.CurrentForm.Visible = false;
      }
    }

    /// <summary>
    /// Sets formsShown, makes each recorded form visible and clears the list, so a second call has
    /// nothing to restore; it then shows the main form and recalculates panel bounds.
    /// </summary>
    public void ShowAllForms()
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke((Delegate) new Action(this.ShowAllForms));
      }
      else
      {
        this.formsShown = true;
        foreach (Form form in this.hiddenForms)
          form.Visible = true;
        this.hiddenForms.Clear();
        MainForm.CurrentForm.Visible = true;
        MainForm.CurrentForm.RefreshPanelBounds();
      }
    }

    /// <summary>
    /// SetStartupMessage and SetStartupStage do nothing until this has run, because they skip a
    /// null startupScreen.
    /// </summary>
    private void CreateStartupScreen() => this.startupScreen = new StartupScreen(this);

    internal void SetStartupMessage(string message) => this.startupScreen?.SetMessage(message);

    internal void SetStartupStage(string stage) => this.startupScreen?.SetStage(stage);
  }
}
