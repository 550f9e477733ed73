/*
 * Manages the lifetime of a docked trading panel, from restoring saved state through teardown.
 * callBack applies a saved list of PropertyItem values, and xmlProperties merges XML into that
 * list before calling it. populate subscribes the panel once to the session's account-added,
 * account-removed and group-renamed events, which keep every account lookup box in instrumentList
 * in step. destroy undoes that subscription and then detaches menu handlers and disposes owned
 * objects. Helpers handle copying a panel, exporting its table as a report, default layout
 * templates and placing the search control over the panel or a child control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AccountSelection;
using Accounts;
using AccountLookup;
using Controls2;
using Docking2;
using FormActivation;
using Instruments2;
using QuickTableControls;
using Resources;
using OrderEntry2;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
    [ScreenName("ApplicationPanelNew")]
    public abstract partial class ApplicationPanelBase : FormBase, IPropertyProvider, IDockable, IQuoteListener, IPanelProvider, Resources.IBundleSerializationCallback, IDetailsPanelProvider
    {
        /// <summary>
        /// Applies a list of saved properties to the panel. The steps run in order: internal name,
        /// account relinking, symbol link color, the position table's own properties, colors, then
        /// geometry and flags, and finally a repaint. A key that is absent leaves the field as it
        /// was: Find results are null-checked, and GetValue is passed the current field value as
        /// its fallback. ColorColumns runs only after CallbackColorProperties, so it sees the
        /// colors just applied.
        /// </summary>
        public virtual void callBack(ArrayList properties)
        {
            // InternalName is overwritten only when the key is present; otherwise its getter keeps
            // or lazily creates a GUID string.
            if (PropertyItem.Find(properties, "internal name") != null)
            {
                this.InternalName = (string)PropertyItem.GetValue(properties, "internal name");
            }

            // The empty catch swallows any failure from account relinking or the link-color cast,
            // so the geometry and flag restore below still runs.
            try
            {
                // Accounts are relinked only if this panel accepts account linking, linking is
                // globally on and at least one linked account exists.
                if (this.isAccountLinkable && AccountDetailsPanel.IsAccountLinking && LinkedAccounts != null && LinkedAccounts.Count > 0)
                {
                    this.AccountLinking_In(LinkedAccounts, null);
                }

                var prp = PropertyItem.Find(properties, "SymbolLinkColor");
                if (prp != null)
                {
                    // The saved value is unboxed as an int and then converted to the ButtonState
                    // link color.
                    this.linkColor = (ButtonState)(int)prp.Value;
                }
            }
            catch
            {
            }

            if (this.PositionStore != null)
                this.PositionStore.callBack(properties);

            this.CallbackColorProperties(properties);

            if (this.PositionStore != null)
                this.PositionStore.ColorColumns();

            // "lockFilter" restores IsLinked, with the current value as the default when the key
            // is missing.
            this.IsLinked = (bool)PropertyItem.GetValue(properties, "lockFilter", this.IsLinked);

            this.PersistId = (int)PropertyItem.GetValue(properties, "guid", this.PersistId);
            // firstIndex and secondIndex hold the detached X and Y position, the same fields
            // SetDetachedLocation writes.
            this.firstIndex = (int)PropertyItem.GetValue(properties, "detachX", this.firstIndex);
            this.secondIndex = (int)PropertyItem.GetValue(properties, "detachY", this.secondIndex);
            this.detachW = (int)PropertyItem.GetValue(properties, "detachW", this.detachW);
            this.detachH = (int)PropertyItem.GetValue(properties, "detachH", this.detachH);
            // The floating, window-state, detached and toolbar flags are assigned only when their
            // keys exist, because their values are cast straight from Value.
            var itm = PropertyItem.Find(properties, "topMostApplicationLevel");
            if (itm != null) { this.IsFloating = (bool)itm.Value; }
            itm = PropertyItem.Find(properties, "property.windowState");
            if (itm != null) { this.windowState = (com.TalnoNor.Trading.controls.element.FormWindowStateHelper)itm.Value; }

            itm = PropertyItem.Find(properties, "isDetached");
            if (itm != null) { this.IsDetached = (bool)itm.Value; }

            itm = PropertyItem.Find(properties, "panel.caption.showHideToolbar");
            if (itm != null)
                this.ShowToolBar = (bool)itm.Value;

            this.Refresh();
        }

        public virtual void AfterAppluColumnPropertiesCallback(ArrayList properties) { }

        /// <summary>
        /// Records the detached size in the fields that callBack restores from "detachW" and
        /// "detachH".
        /// </summary>
        public void SetDetachedSize(System.Drawing.Size size)
        {
            this.detachW = size.Width;
            this.detachH = size.Height;
        }

        /// <summary>
        /// Records the detached position in firstIndex (X) and secondIndex (Y), restored from
        /// "detachX" and "detachY".
        /// </summary>
        public void SetDetachedLocation(int x, int y)
        {
            this.firstIndex = x;
            this.secondIndex = y;
        }

        /// <summary>
        /// Builds a populated duplicate of this panel. It opens it through CreateCopyPanel,
        /// populates it, copies account and symbol linking, and shifts it when detached. It returns
        /// null when AccessControl.Instance is null or when any step throws, since the exception is
        /// swallowed.
        /// </summary>
        public virtual ApplicationPanelBase CreateCopy()
        {
            try
            {
                if (AccessControl.Instance != null)
                {
                    var newPanel = this.CreateCopyPanel();
                    newPanel.populate();
                    // Account linking is copied under the same conditions callBack uses. The
                    // accounts come from this panel's LinkedAccounts.
                    if (newPanel.isAccountLinkable && AccountDetailsPanel.IsAccountLinking && LinkedAccounts != null && LinkedAccounts.Count > 0)
                    {
                        newPanel.AccountLinking_In(LinkedAccounts, null);
                    }

                    // ButtonState.None means the copy is not symbol-linked. Otherwise the
                    // instrument is taken from instrumentCache for that link color, or else from
                    // the copy's own getInstrument, which the base class returns as null.
                    if (newPanel.linkColor != ButtonState.None)
                    {
                        InstrumentDescription description = null;
                        if (instrumentCache.ContainsKey(newPanel.linkColor))
                        {
                            // Assign cached instrument description
                            description = instrumentCache[newPanel.linkColor];
                        }
                        else
                        {
                            description = newPanel.getInstrument()?.InstrumentDescription;
                        }

                        // The description is resolved against the session's instrument cache.
                        // Linking happens only when a matching instrument is found.
                        var ins = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(description);
                        if (ins != null)
                            newPanel.SymbolLinking_In(ins?.InstrumentDescription, null);
                    }

                    // A detached copy is moved 20 pixels right and 22 down from its own location.
                    // For example, (100, 200) becomes (120, 222).
                    if (this.IsDetached)
                    {
                        newPanel.IsDetached = true;
                        newPanel.Location = new Point(newPanel.Left + 20, newPanel.Top + 22);

                    }

                    return newPanel;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Opens a new panel of the same kind by passing ToString() to AccessControl, then shares
        /// this panel's XmlSettings with it. Callers must ensure AccessControl.Instance is not
        /// null, as CreateCopy does.
        /// </summary>
        protected virtual ApplicationPanelBase CreateCopyPanel()
        {
            var newPanel = AccessControl.Instance.OpenPanel(this.ToString());
            newPanel.XmlSettings = this.XmlSettings;
            return newPanel;
        }

        public virtual void jbInit()
        { }

        /** executed when user clicks on properties button of the popup menu panel itself */
        public virtual void clickProperties(System.Object sender, System.EventArgs e)
        {
            // propertiesAction runs first if set. The column manager then opens only when the
            // popup menu exists and the settings item is available.
            propertiesAction?.Invoke();
            if (this.popupMenu != null && this.settingsMenuItem != null && this.settingsMenuItem.Available)
            {
                this.clickColumnManager(null, null);
            }
        }

        /// <summary>
        /// Hands the dropped items to AccessControl to attach to this panel. The drop is ignored
        /// when there is no AccessControl instance.
        /// </summary>
        protected virtual void list1_DropOperation(object[] droppedItems)
        {
            if (AccessControl.Instance != null)
            {
                AccessControl.Instance.attach(this, droppedItems);
            }
        }

        public virtual void clickL2(System.Object sender, System.EventArgs e)
        { }

        /// <summary>
        /// The base class has no badge; overrides may return text.
        /// </summary>
        public virtual string GetPanelBadge()
        {
            return null;
        }

        /** executed to check and validate the panel if it is linked to given index passed */
        public virtual bool isLinked(int l)
        {
            if (l == 1 || this.zoomLevel == 1)
                return false;
            return l == this.zoomLevel || this.zoomLevel == 0;
        }

        public virtual void setLinked(int l)
        {
        }

        /// <summary>
        /// Returns zoomLevel, the value isLinked compares against.
        /// </summary>
        public virtual int getLinked()
        {
            return this.zoomLevel;
        }

        /// <summary>
        /// Adds this panel to, or removes it from, the KeyGestureParser KeyPanels list. The
        /// Contains checks mean a repeated subscribe never adds a duplicate, and an unsubscribe of
        /// an absent panel does nothing. A null keyPanel, or a missing parser or list, makes the
        /// call a no-op.
        /// </summary>
        private void ChangeKeyPanelSubscription(IKeyPanel keyPanel, bool subscribe)
        {
            if (keyPanel == null)
                return;
            var keyedPanelCache = KeyGestureParser.Instance();
            if (keyedPanelCache != null && keyedPanelCache.KeyPanels != null)
            {
                var keyedPanels = KeyGestureParser.Instance().KeyPanels;
                if (subscribe && !keyedPanels.Contains(keyPanel))
                {
                    keyedPanels.Add(keyPanel);
                }
                else if (!subscribe && keyedPanels.Contains(keyPanel))
                {
                    keyedPanels.Remove(keyPanel);
                }
            }
        }

        private void SubscribeKeyPanel()
        {
            // `this as IKeyPanel` yields null when this panel does not implement IKeyPanel, so the
            // call does nothing.
            ChangeKeyPanelSubscription(this as IKeyPanel, true);
        }

        private void UnsubscribeKeyPanel()
        {
            ChangeKeyPanelSubscription(this as IKeyPanel, false);
        }

        public virtual void AddMainPanel(Control control)
        {

        }

        public virtual void newMessage(System.Object sender, com.TalnoNor.Trading.message.Message message)
        {

        }

        public virtual void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {

        }

        public virtual void UpdateSettings(bool showLots)
        {
            // In the base class this only reprocesses the hotkeys menu.
            ProcessHotkeysMenu();
        }

        public virtual void ReInitialize()
        {
            // Columns are rebuilt before their parameters are applied, so the parameters land on
            // the new columns.
            if (PositionStore != null)
                PositionStore.ReinitializeColumns();
            PositionStore?.ApplyColumnParams();
        }

        /// <summary>
        /// Raised near the end of destroy, after menus and components are disposed but before
        /// instrumentList is cleared. The sender is the panel and the args are null.
        /// </summary>
        public event System.EventHandler OnDestroy;

        /// <summary>
        /// Runs destroy before the base dispose. Any exception from either call is logged and not
        /// rethrown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                this.destroy();
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Exports the columns the position table marks visible, titled with VisName and keyed by
        /// GetAccount(). It does nothing without a position table, and errors are logged.
        /// </summary>
        public virtual void clickPrint(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (PositionStore != null)
                    ExportColumnsToReport(PositionStore, PositionStore.VisibleColumnsForExcelSynchronization, this.VisName, this.GetAccount());
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Builds one report request keyed by the account's key and sets its "report" table
        /// property to visName. It adds a single data table built from the visible column indexes,
        /// then sends it.
        /// </summary>
        public static void ExportColumnsToReport(IQuickTableHost iColumns, List<int> visibleColumns, String visName, Account account)
        {
            var trData = new ReportRequest(App.MutualClosing.AccountKeys.GetKey(account));
            trData.TableProperties["report"] = visName;
            trData.Tables.Add(iColumns.GetExportDataTable(visibleColumns, false));
            ReportSender.Send(trData);
        }

        /** executed when panel is being destroyed or closed */
        public virtual void destroy()
        {
            this.destroyed = true;

            // Unregistering from the main form's list applies only when linking is enabled and a
            // main window exists.
            if (this.IsLinkingEnabled && global::Charting.AppContext.MainWindow != null && Screens.MainFormBase.registeredItems.Contains(this))
            {
                Screens.MainFormBase.registeredItems.Remove(this);
            }

            // This must precede clearing application below, because OnDisconnectFromCore
            // unsubscribes only while application is not null.
            this.OnDisconnectFromCore();
            this.UnsubscribeKeyPanel();

            try
            {
                // A maximized panel is restored to Normal before teardown; any failure doing so is
                // ignored.
                if (WindowState == FormWindowState.Maximized)
                {
                    WindowState = FormWindowState.Normal;
                }
            }
            catch
            {
            }

            this.application = null;

            try
            {
                // Unsubscribing with a new delegate works because delegates for the same method
                // and target compare equal. Handlers are removed before the strip is disposed and
                // nulled.
                if (this.ContextMenuStrip != null)
                {
                    this.ContextMenuStrip.Opened -= new EventHandler(show_Popup);
                    this.ContextMenuStrip.Opening -= new CancelEventHandler(this.OnContextMenuOpening);
                    this.ContextMenuStrip.Dispose();
                    this.ContextMenuStrip = null;
                }

                // Only the click handlers are removed from these three drop-down menus here.
                // groupByMenuItem's opening handler is removed further down, where the field is
                // nulled.
                if (groupByMenuItem != null)
                    groupByMenuItem.DropDownItemClicked -= OnGroupByItemClicked;
                if (allAccountsMenu != null)
                {
                    allAccountsMenu.DropDownItemClicked -= OnGroupByItemClicked;
                }
                if (symbolLinksMenu != null)
                {
                    symbolLinksMenu.DropDownItemClicked -= OnGroupByItemClicked;
                }

                if (LoadDealOnChartMenu != null)
                {
                    LoadDealOnChartMenu.Click -= new EventHandler(showOrder);
                    LoadDealOnChartMenu = null;
                }

                if (resetSchemeDefault != null)
                {
                    resetSchemeDefault.Click -= new EventHandler(loadshemdef);
                    resetSchemeDefault = null;
                }

                if (this.settingsMenuItem != null)
                {
                    this.settingsMenuItem.Click -= new System.EventHandler(this.clickProperties);
                    this.settingsMenuItem = null;
                }
                if (this.columnsMenu != null)
                {
                    this.columnsMenu.DropDownOpening -= new System.EventHandler(UpdateLockMenuState);
                    this.columnsMenu = null;
                }

                if (filterManagerMenuItem != null)
                {
                    filterManagerMenuItem.Click -= new EventHandler(clickFilter);
                    filterManagerMenuItem = null;
                }
                if (lockMenuItem != null)
                {
                    lockMenuItem.Click -= new System.EventHandler(ToggleLockState);
                    lockMenuItem = null;
                }
                if (findMenuItem != null)
                {
                    findMenuItem.Click -= new EventHandler(clickFind);
                    findMenuItem = null;
                }
                if (exportHotkeyMenuItem != null)
                {
                    exportHotkeyMenuItem.Click -= new EventHandler(this.ShowExportScreen);
                    exportHotkeyMenuItem = null;
                }
                if (groupByMenuItem != null)
                {
                    groupByMenuItem.DropDownOpening -= new EventHandler(OnGroupByOpening);
                    groupByMenuItem = null;
                }

                if (columnsMenuItem != null)
                {
                    columnsMenuItem.Click -= new EventHandler(clickColumnManager);
                    columnsMenuItem = null;
                }

                if (alertsMenuItem != null)
                {
                    alertsMenuItem.Click -= new EventHandler(clickAlertsManager);
                    alertsMenuItem = null;
                }

                // unlockMenuItem is only released; no handler is removed from it here.
                if (unlockMenuItem != null)
                {
                    unlockMenuItem = null;
                }

                exportMenuItem = null;
            }
            catch (Exception ex)
            {
                // A failure anywhere in menu teardown is logged with its message, and the rest of
                // destroy still runs.
                Utils.LogError("Error \"{0}\" during AppPanelNew:destroy() ", new System.Object[] { ex.Message });
            }

            // This may queue itself onto the UI thread and return at once. In that case the popup
            // menu is disposed after destroy has finished.
            this.DisposePopupMenu();
            this.notFoundAccountText = null;
            this.singleTypes = null;
            this.emptyMessageSplashControl = null;
            this.noDataAvailableLabel = null;
            this.primaryKind = null;
            this.secondaryKind = null;
            this.helpFileLink = null;

            // The tooltip is disposed but the field is kept. components is both disposed and
            // nulled.
            if (this.stateTooltip != null)
            {
                this.stateTooltip.Dispose();
            }
            if (this.components != null)
            {
                components.Dispose(); components = null;
            }

            this.OnDestroy?.Invoke(this, null);

            if (instrumentList != null)
            {
                instrumentList.Clear();
                instrumentList = null;
            }

            overlayHelper?.Dispose(); overlayHelper = null;

            this.isDisposed = true;
            this.destroyed = false;
        }

        /// <summary>
        /// Disposes the popup menu on the UI thread. Called from another thread, it re-posts itself
        /// through BeginInvoke on the shared UI control and returns. It removes the prepare and
        /// opening handlers, clears the items unless the runtime is shutting down, then disposes
        /// and nulls the menu. Every exception is swallowed.
        /// </summary>
        [DebuggerStepThrough]
        private void DisposePopupMenu()
        {
            if (Bindings2.ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                Bindings2.ComboBoxHelper.UiThreadControl.BeginInvoke(new Action(this.DisposePopupMenu));
                return;
            }
            try
            {
                if (this.popupMenu != null)
                {
                    this.popupMenu.RemovePrepareHandler(new EventHandler(this.popupMenu1_OnPrepare));
                    this.popupMenu.Opening -= new System.ComponentModel.CancelEventHandler(this.OnPopupOpening);
                    try
                    {
                        if (!Environment.HasShutdownStarted)
                            this.popupMenu.Items.Clear();
                    }
                    catch { }
                    this.popupMenu.Dispose();
                    this.popupMenu = null;
                }
           }
           catch{}
        }

        /// <summary>
        /// The account lookup boxes are the same list held in instrumentList. The account event
        /// handlers below use its first box for thread checks.
        /// </summary>
        internal List<AccountLookup2> AccountListBoxes => this.instrumentList;

        /// <summary>
        /// Subscribes to account added, account removed and group renamed events. This happens only
        /// when application is set and the panel is neither being destroyed nor disposed. populate
        /// calls it once.
        /// </summary>
        protected virtual void OnConnectToCore()
        {
            if (this.application != null && !this.destroyed && !this.isDisposed)
            {
                global::Charting.UserSession.Current.GetAccountCache().AccountAdded += this.OnAccountOpened;
                global::Charting.UserSession.Current.GetAccountCache().AccountRemoved += this.OnAccountClosed;
                global::Charting.UserSession.Current.AccountGroups.GroupRenamed += this.OnItemRenamed;
            }
        }

        /// <summary>
        /// Removes the three subscriptions made in OnConnectToCore. It acts only while application
        /// is still set.
        /// </summary>
        protected virtual void OnDisconnectFromCore()
        {
            if (this.application != null)
            {
                global::Charting.UserSession.Current.GetAccountCache().AccountAdded -= this.OnAccountOpened;
                global::Charting.UserSession.Current.GetAccountCache().AccountRemoved -= this.OnAccountClosed;
                global::Charting.UserSession.Current.AccountGroups.GroupRenamed -= this.OnItemRenamed;
            }
        }

        public bool IsPopulated
        {
            get => this.populated;
            set => this.populated = value;
        }

        /// <summary>
        /// Handles an account removal. Null and master accounts are ignored. The lists are touched
        /// only once the handle exists, the session is connected and at least one lookup box
        /// exists. Off the UI thread, it re-posts itself with the same arguments through the first
        /// box's BeginInvoke. Errors are logged.
        /// </summary>
        private void OnAccountClosed(TradeHistory.DataCache2 sender, Account acc)
        {
            try
            {
                if (acc == null || acc.IsMasterAccount) return;

                if (this.IsHandleCreated && global::Charting.UserSession.Current.IsConnected && AccountListBoxes != null && AccountListBoxes.Count > 0)
                {
                    if (this.instrumentList[0].InvokeRequired)
                    {
                        this.instrumentList[0].BeginInvoke(new Accounts2.AccountEventHandler(this.OnAccountClosed), new System.Object[] { sender, acc });
                        return;
                    }
                    RemoveAccountFromLists(acc);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Removes the account from every box that contains it. If the removal leaves items but no
        /// selection, the first item is selected. For example, a box holding [A, B] that loses A
        /// and has nothing selected ends with B selected. Exceptions are swallowed.
        /// </summary>
        private void RemoveAccountFromLists(Account acc)
        {
            try
            {
                for (var s = 0; s < AccountListBoxes.Count; s++)
                {
                    var comboBox = this.AccountListBoxes[s];
                    if (comboBox.Items.Contains(acc))
                    {
                        comboBox.Items.Remove(acc);
                        if (comboBox.Items.Count > 0 && comboBox.SelectedItems.Count == 0)
                        {
                            comboBox.SelectedIndex = 0;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Handles a new account. Null or master accounts, or a panel without a handle, return at
        /// once. Unlike the removal handler, this does not check that the session is connected. It
        /// marshals to the first lookup box's thread the same way. Failures are logged twice, the
        /// second time with the panel name, app version and stack trace.
        /// </summary>
        private void OnAccountOpened(TradeHistory.DataCache2 sender, Account acc)
        {
            try
            {
                if (acc == null || acc.IsMasterAccount || !this.IsHandleCreated) return;

                if (AccountListBoxes != null && AccountListBoxes.Count > 0)
                {
                    if (this.instrumentList[0].InvokeRequired)
                    {
                        this.instrumentList[0].BeginInvoke(new Accounts2.AccountEventHandler(this.OnAccountOpened), new System.Object[] { sender, acc });
                        return;
                    }
                    AddAccountToLists(acc);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                Utils.LogError("ApplicationPanelNew", new System.Object[] { "Can't invoke account lookup in panel " + this.ToString() + ". AppVersion: " + Utils.GetAppVersion() + " StackTrace: " + Environment.StackTrace, RssManagement.EventCategory.Warning });
            }
        }

        /// <summary>
        /// Appends the account to each box that lacks it and leaves selections alone. There is no
        /// try here, so errors reach the caller's catch.
        /// </summary>
        private void AddAccountToLists(Account acc)
        {
            for (var s = 0; s < AccountListBoxes.Count; s++)
            {
                var comboBox = this.AccountListBoxes[s];
                if (!comboBox.Items.Contains(acc))
                    comboBox.Items.Add(acc);
            }
        }

        /// <summary>
        /// Handles a group rename by swapping the old group for the new one in each lookup box.
        /// Empty or null names are ignored. It needs a connected session and at least one box, and
        /// marshals to the first box's thread like the account handlers. The new group is added
        /// only if the box lacks it. The first item is selected when nothing is selected afterward.
        /// </summary>
        public void OnItemRenamed(string oldName, string newName)
        {
            try
            {
                if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName)) return;

                if (global::Charting.UserSession.Current.IsConnected && AccountListBoxes != null && AccountListBoxes.Count > 0)
                {
                    if (this.instrumentList[0].InvokeRequired)
                    {
                        this.instrumentList[0].BeginInvoke(new global::Charting.RenameEventHandler(this.OnItemRenamed), new System.Object[] { oldName, newName });
                        return;
                    }
                    // Both groups are looked up by name in the session's account groups at the
                    // moment of the call.
                    OrderTypes.AccountGroup accOld = global::Charting.UserSession.Current.AccountGroups.FindGroup(oldName);
                    OrderTypes.AccountGroup accNew = global::Charting.UserSession.Current.AccountGroups.FindGroup(newName);
                    for (int s = 0; s < AccountListBoxes.Count; s++)
                    {
                        AccountLookup2 comboBox = this.AccountListBoxes[s];
                        if (comboBox.Items.Contains(accOld))
                        {
                            comboBox.Items.Remove(accOld);
                            if (!comboBox.Items.Contains(accNew))
                                comboBox.Items.Add(accNew);
                            if (comboBox.SelectedItems.Count == 0 && comboBox.Items.Count > 0)
                            {
                                comboBox.SelectedIndex = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /** executed to populate data into panel */
        public virtual void populate()
        {
            // Only a panel in the Normal state populates.
            if (this.statusKind != PanelState.Normal)
                return;

            // The populated flag makes the session subscription happen once. Setting IsPopulated
            // to false lets the next populate subscribe again.
            if (!this.populated)
            {
                this.OnConnectToCore();
                this.populated = true;
            }
        }

        /** executed to populate data into panel */
        public void PopulateAsync()
        {
            // populate then runs on a pool thread. That is why the account handlers check
            // InvokeRequired and marshal to the UI thread.
            Core2.ThreadPool2.QueueUserWorkItem(new WaitCallback(this.PopulateOnThreadPool));
        }

        private void PopulateOnThreadPool(Object obj)
        {
            this.populate();
        }

        /// <summary>
        /// Runs populate synchronously and then the optional callback on the same thread.
        /// </summary>
        public virtual void PopulateWaitFinish(System.Action callback)
        {
            this.populate();
            if (callback != null)
                callback();
        }

        public virtual void UpdateTotal()
        {
            if (PositionStore != null)
            {
                // The count label refreshes only when the table is marked dirty, and the flag is
                // cleared first. The search results update on every call when a search control
                // exists.
                if (PositionStore.IsDirty)
                {
                    PositionStore.IsDirty = false;
                    PositionStore.UpdateCountLabel();
                }
            }
            findTarget?.UpdateResults();
        }

        public virtual void UpdateItems()
        {
        }

        public virtual void UpdateItemsIfNessesary()
        {
        }

        public global::Charting.AppContext Core
        {
            get => application;
            set => this.application = value;
        }

        public string InternalName
        {
            // A GUID string is created on first read and kept. Setting null makes the next read
            // generate a new one.
            get
            {
                if (this.guidstr == null)
                    this.guidstr = this.GenerateNewGuid();
                return this.guidstr;
            }
            set
            {
                this.guidstr = value;
            }
        }

        /** executed to generate and return a guid unique string value for internal */
        public string GenerateNewGuid()
        {
            return Guid.NewGuid().ToString();
        }

        /** executed when we need to remove the panel settings */
        public virtual void removeshemdef(System.Object sender, System.EventArgs e)
        {
            // Deletes the saved default layout file for this panel kind from the app data folder.
            // For example, ToString() "Orders" with primaryKind "Main" gives
            // "default.Orders.Main". A null primaryKind leaves the name ending in a dot. Errors
            // are ignored.
            try
            {
                var name = System.IO.Path.Combine(ProjectPaths.AppDataAppFolder, "default." + this.ToString() + "." + this.primaryKind);
                if (System.IO.File.Exists(name))
                {
                    System.IO.File.Delete(name);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Snapshots the panel's XML settings into PropertiesElement and TableElement, then
        /// reapplies the stored templates unless applySettings is false. With false, it matches
        /// CacheDefaultXmlSettings.
        /// </summary>
        public virtual void SaveDeafaultSettings(bool applySettings = true)
        {
            this.PropertiesElement = this.GetXmlSettings(false, true, true);
            this.TableElement = this.GetXmlSettings(true, true, true);
            if (applySettings)
                loadshemdef(null, null);
        }

        /** executed to load back the default panel's layout setting data */
        public virtual void loadshemdef(System.Object sender, System.EventArgs e)
        {
            // The properties template is applied before the columns template, each only if it has
            // child nodes, and each element is passed whole. stateLoaded is set only when both
            // steps succeed; a failure is logged instead.
            try
            {
                var element = TemplateStore.Instance.getProperty(this.ToString(), false);
                if (element != null && element.HasChildNodes)
                {
                    this.SetXmlSettings(element);
                }
                var element2 = TemplateStore.Instance.getColumnsProperty(this.ToString(), false);
                if (element2 != null && element2.HasChildNodes)
                {
                    this.SetXmlSettings(element2);
                }
                this.stateLoaded = true;
            }
            catch (Exception)
            {
                Utils.LogError("Error: loading default template of layout", Array.Empty<object>());
            }
        }

        public void CacheDefaultXmlSettings()
        {
            this.PropertiesElement = this.GetXmlSettings(false, true, true);
            this.TableElement = this.GetXmlSettings(true, true, true);
        }

        /// <summary>
        /// Unlike loadshemdef, this applies the columns template first and passes each element's
        /// first child cast to XmlElement. The cast throws if that child is not an element, and
        /// exceptions propagate to the caller.
        /// </summary>
        public void LoadDefaultTemplates()
        {
            var element = TemplateStore.Instance.getColumnsProperty(this.ToString(), false);
            if (element != null && element.HasChildNodes)
            {
                this.SetXmlSettings((XmlElement)element.FirstChild);
            }
            var element2 = TemplateStore.Instance.getProperty(this.ToString(), false);
            if (element2 != null && element2.HasChildNodes)
            {
                this.SetXmlSettings((XmlElement)element2.FirstChild);
            }
            this.stateLoaded = true;
        }

        /** This property set the panel state in xml format */
        public virtual System.Xml.XmlNode xmlProperties
        {
            get
            {
                // Builds a "properties" element from the current Properties list. Each
                // PropertyItem's XML is imported deeply into the shared settings document so it
                // can be appended there.
                System.Xml.XmlElement xmlElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("properties");
                this.legacyItems = this.Properties;
                for (int i = 0; i < this.legacyItems.Count; i++)
                {
                    xmlElement.AppendChild(global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode((this.legacyItems[i] as PropertyItem).ToXmlNode(), true));
                }
                return xmlElement;
            }

            // Merges rather than replaces. Each "property" child replaces any existing item of the
            // same name, and other children are skipped. callBack then applies the whole merged
            // list. For example, current [a=1, b=2] plus incoming a=5 becomes [b=2, a=5]. Removing
            // a name not found leaves the list unchanged.
            set
            {
                this.legacyItems = this.Properties;
                for (int i = 0; i < value.ChildNodes.Count; i++)
                {
                    if (value.ChildNodes[i].Name == "property")
                    {
                        PropertyItem propertyItem = new PropertyItem(value.ChildNodes[i]);
                        legacyItems.Remove(PropertyItem.Find(legacyItems, propertyItem.Name));
                        this.legacyItems.Add(propertyItem);
                    }
                }
                this.callBack(this.legacyItems);
            }
        }
        public virtual Type[] singleTypes
        {
            get => this.types;
            set => this.types = value;
        }

        public virtual global::Trading.Orders.IInstrument getInstrument()
        {
            return null;
        }

        /// <summary>
        /// Returns null whenever account linking is off. Otherwise it returns the session's
        /// currently selected account.
        /// </summary>
        public virtual Account GetAccount()
        {
            if (!AccountDetailsPanel.IsAccountLinking) return null;
            return global::Charting.UserSession.Current.GetAccountSelection().GetCurrentAccount();
        }

        public virtual AssetBalance GetAssetBalance()
        {
            // Null when GetAccount returns null.
            return this.GetAccount()?.assetBalanceDefault;
        }

        /// <summary>
        /// Maps a row type to its id column. PositionRow gives 6, AccountRow or EventLogItem gives
        /// 1, OrderTableModel gives 15, and any other item gives 0. PositionRow is tested first, so
        /// it wins if an item matches several.
        /// </summary>
        public virtual int getIdColumn(ITableItem item)
        {
            if (item is PositionRow)
                return 6;
            var id = 0;
            if (item is AccountRow || item is EventLogItem)
                id = 1;
            else if (item is OrderTableModel)
                id = 15;
            return id;
        }

        /// <summary>
        /// Renaming is routed to the properties action and column manager.
        /// </summary>
        public virtual void Rename(System.Object sender, EventArgs args)
        {
            clickProperties(null, null);
        }

        public virtual Control MainPanelRoomer
        {
            get => null;
        }

        /** executed to update the amount label */
        public virtual void SetAmountText(string text, bool hasFilter, string filterStr)
        {
            // The filter string is stored as selectedKey. The parent is refreshed when there is
            // one, otherwise the panel itself.
            AmountText = text;
            selectedKey = filterStr;

            if (this.Parent != null)
            {
                this.Parent.Refresh();
            }
            else
            {
                this.Refresh();
            }
        }

        public virtual string HelpTopic
        {
            get => this.helpFileLink;
            set
            {
                // Setting null keeps the previous topic. A value the Localizer reports hidden
                // clears it, and any other value is stored translated.
                if (value == null)
                    return;

                if (Localizer.IsHidden(value))
                {
                    this.helpFileLink = null;
                }
                else
                {
                    this.helpFileLink = global::Charting.Localization2.Translate(value);
                }
            }
        }

        public bool ShowLotsInAmounts
        {
            get => this.showLotsInAmounts;
            set => this.showLotsInAmounts = value;

        }

        public bool IsFilterDisabled
        {
            get => this.filterDisabled;
            internal set => this.filterDisabled = value;
        }

        public void SetCustomColor(System.Drawing.Color color)
        {
            // The color is kept as a solid brush from BrushFactory, not as a Color.
            this.customColor = BrushFactory.CreateSolidBrush(color);
        }

        public virtual void CheckFormulaWorker(string fileName)
        {
            // Saves the position table to fileName; nothing happens without a table.
            if (PositionStore != null)
            {
                PositionStore.SaveToFile(fileName);
            }
        }

        public virtual void OnModifierKeyPressed(System.Windows.Forms.Keys key, bool isKeyDown)
        {
        }

        public virtual void InitializeSearchControl(QuickTable table = null, System.Windows.Forms.Control control = null)
        {
            // The position table is the default target. With no table at all, no search control is
            // created.
            if (table == null)
                table = PositionStore;

            if (table == null)
                return;

            // Each call creates a new SearchControl. Its search, clear and navigate events go to
            // the table, and its layout requests come back to SetUpSearchControl.
            this.findTarget = new SearchControl();

            this.findTarget.SearchRequested += new SearchHandler(table.FindAndSelect);
            this.findTarget.SearchCleared += new RefreshHandler(table.ClearSearch);
            this.findTarget.NavigateRequested += new NavigateHandler(table.NavigateMatch);
            this.findTarget.LayoutRequested += new LayoutHandler(SetUpSearchControl);

            this.findTarget.AllowFound = false;

            // Passing onlyResize false makes SetUpSearchControl choose a host and attach the
            // control. AllowFound is forced to false again afterward.
            SetUpSearchControl(null, control, false);
            this.findTarget.AllowFound = false;
        }

        /// <summary>
        /// Places the search control. A non-null table first calls Remove() on the control and
        /// rewires its events to that table. When not only resizing, it picks the host: no control
        /// means OnTop over this panel, and a control means OnClient inside it. When only resizing,
        /// it keeps the current parent. OnClient docks right. OnTop sits at x = host width − search
        /// width − host right padding, and y = 30 with a header, else 0. For example, 800 − 250 − 5
        /// = 545.
        /// </summary>
        public virtual void SetUpSearchControl(QuickTable table = null, System.Windows.Forms.Control control = null,
            /** True - only resize, False - find new control */ bool onlyResize = false)
        {
            if (this.findTarget == null)
                return;

            if (table != null)
            {
                this.findTarget.Remove();

                this.findTarget.SearchRequested += new SearchHandler(table.FindAndSelect);
                this.findTarget.SearchCleared += new RefreshHandler(table.ClearSearch);
                this.findTarget.NavigateRequested += new NavigateHandler(table.NavigateMatch);
                this.findTarget.LayoutRequested += new LayoutHandler(SetUpSearchControl);
            }

            SearchControlPos pos = this.findTarget.DockSearch;

            if (!onlyResize)
            {
                if (control == null)
                {
                    pos = SearchControlPos.OnTop;
                    control = this;
                }
                else pos = SearchControlPos.OnClient;

                // Moving to a different host detaches the control from its old parent first, so it
                // is added only when it has no parent.
                if (this.findTarget.Parent != null && this.findTarget.Parent != control)
                {
                    this.findTarget.Parent.Controls.Remove(findTarget);
                }
                if (this.findTarget.Parent == null)
                {
                    control.Controls.Add(this.findTarget);
                }
            }
            else if (control == null && this.findTarget.Parent != null)
            {
                control = this.findTarget.Parent;
            }

            // With no host found, nothing is laid out.
            if (control == null)
                return;


            if (this.findTarget.DockSearch != pos)
            {
                this.findTarget.DockSearch = pos;
            }

            if (pos == SearchControlPos.OnClient)
            {
                this.findTarget.Dock = DockStyle.Right;
            }
            else
            {
                this.findTarget.Dock = DockStyle.None;
                this.findTarget.Location = new Point(control.Width - findTarget.Width - control.Padding.Right, HasHeader ? 30 : 0);
            }

            this.findTarget.UpdateLayout();

            // An OnTop search control is brought to the front so it draws over the panel's other
            // children.
            if (this.findTarget.DockSearch == SearchControlPos.OnTop)
            {
                this.findTarget.BringToFront();
            }

            // When a fresh placement reports an overlay and the control is on top, AllowFound is
            // turned off.
            if (!onlyResize && findTarget.OverLay())
            {
                if (this.findTarget.DockSearch == SearchControlPos.OnTop)
                {
                    this.findTarget.AllowFound = false;
                }
            }
        }

        /** executed to check if the panel is laying in active workspace */
        public virtual bool IsOnActiveWorkspace()
        {
            // False when there is no workspace manager or no active workspace.
            return TalnoNor.Workspaces.WorkspaceManager.Instance?.ActiveWorkspace?.PanelList.Contains(this) ?? false;
        }

        private void ShowPendingPanel()
        {
            // The overlay is laid out before being shown and raised. Its text provider lambda
            // reads loadingText on each call, so later changes to that field appear. overlayPanel
            // and overlayHelper must be set, and destroy disposes overlayHelper.
            LayoutOverlay();
            this.overlayPanel.Visible = true;
            this.overlayPanel.BringToFront();
            this.overlayHelper.SetTextProvider(new Func<string>(() => this.loadingText));
        }

        private string GetPendingText()
        {
            return this.loadingText;
        }

        private void HidePendingPanel()
        {
            this.overlayPanel.Visible = false;
        }

        private void RefreshPanel2()
        {
            this.Refresh();
        }
    }
}
