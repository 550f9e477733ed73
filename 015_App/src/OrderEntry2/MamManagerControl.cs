/*
 * Hosts a manager for account groups. A group table sits on top, the account table of a
 * MamAccountManagerPanel sits below it, and an order-entry panel with a warning block is docked on
 * the right. The constructor registers session listeners for group and account changes; each
 * listener moves itself onto the UI thread, updates rows or the selection and sets reloadPending,
 * and FlushPendingReload later uses that flag to select a row again. The SelectedGroup setter is
 * the one place that pushes a group into the order entry and the account manager. Menu items added
 * to the parent panel's popup menu are shown or hidden by whichever table is under the cursor.
 */
using AccountGroup = OrderTypes.AccountGroup;
using AccountGroupHandler = OrderTypes.AccountGroupHandler;
using GroupAccountHandler = OrderTypes.AccountHandler;
using SymbolInfo = Trading.Orders.IInstrument;
using ApplicationHost = Charting.UserSession;
using MamPropertiesHolder = MamAllocation.MamSettingsProvider;
using AccountGroupManager = OrderTypes.AccountGroupManager;
// The message box's first-focused button (Default: the box's own choice).
using FocusedButton = OrderEntry2.MessageBoxOptions;
using AccountsGroupItem = OrderTypes.MamAccountSettings;
// The header strips of the manager's account table and order entry: the bordered panel of the controls.
using AdvancedHeaderPanel = AdvancedControls.AdvancedPanel;
// The panel that hosts the MAM manager: an application panel (the manager reads its menu, linking and active table).
using MamManagerPanel = App.Panels.ApplicationPanelBase;
namespace OrderEntry2
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    using __nd2716bc18dd2c4f79f2704ca;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.controls.element;
    using com.TalnoNor.Trading.util;
    using kgoB;
    using AccountLookup;
    using AccountSelection;
    using App.Panels;
    using Controls2;
    using Instruments2;
    using OrderEntry;
    using QuickTableControls;
    using Resources;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using LorbeVik.Cache.Instruments;
    using TableRow = QuickTableControls.TableRow;
    using GridItem = ITableItem2.ITableItem;
    public partial class MamManagerControl : UserControl, IThemeable, IPropertyProvider
    {
        /// <summary>
        /// Setter only: both header strips, for groups and for accounts, always get the same
        /// visibility.
        /// </summary>
        public bool HeadersVisible
        {
            set
            {
                this.panelAccountHeader.Visible = (this.panelGroupHeader.Visible = value);
            }
        }

        /// <summary>
        /// Assigning this property, even with the group already selected, pushes the group into the
        /// order entry and the account manager again. ReloadAccountGroups, OnAddAccounts and
        /// OnDeleteAccounts rely on that to refresh both.
        /// </summary>
        private AccountGroup SelectedGroup
        {
            get
            {
                return this.selectedGroup;
            }
            set
            {
                try
                {
                    // The field is stored before any call, so it holds the new group even if a
                    // later call throws.
                    this.selectedGroup = value;
                    if (this.orderEntry != null)
                    {
                        // A null group skips SelectMamGroup and Recalculate, but null is still
                        // passed on as the order entry's SelectedMamGroup and the account
                        // manager's AccountGroup.
                        if (this.selectedGroup != null)
                        {
                            this.orderEntry.SelectMamGroup(this.selectedGroup);
                            this.selectedGroup.Recalculate();
                        }
                        this.orderEntry.SelectedMamGroup = this.selectedGroup;
                    }
                    if (this.accountManager != null)
                    {
                        this.accountManager.AccountGroup = this.selectedGroup;
                    }
                }
                catch (Exception ex)
                {
                    Utils.ShowException(ex);
                }
                // This sits outside the try block, so the account table's allocation column
                // follows the new group even when pushing it into the order entry failed.
                this.UpdateAllocationColumns();
            }
        }

        /// <summary>
        /// Part of IPropertyProvider; the property list comes from the properties holder created in
        /// the constructor.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                return this.propertiesHolder.Properties;
            }
        }

        /// <summary>
        /// Hands an edited property list back to the properties holder, which owns the settings.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            this.propertiesHolder.callBack(properties);
        }

        /// <summary>
        /// The order of construction matters. InitializeComponent creates the designer panels. The
        /// account manager must exist before BuildLeftPanel binds the warning controls to it.
        /// ApplyLocalization and ThemeChanged run last because they touch controls made by every
        /// earlier step.
        /// </summary>
        public MamManagerControl(MamManagerPanel parentPanel)
        {
            // The remove icons are loaded here so that group rows made before any theme change
            // have images; ThemeChanged loads them again at the end of the constructor.
            this.removeImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            this.removeHoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            this.InitializeComponent();
            this.parentPanel = parentPanel;
            // The account manager fills panelMain, and its TableView becomes accountTable, so the
            // account table lives only as long as the account manager.
            this.accountManager = new MamAccountManagerPanel(parentPanel);
            this.accountManager.TabStop = false;
            this.accountManager.Dock = DockStyle.Fill;
            this.panelMain.Controls.Add(this.accountManager);
            this.accountTable = this.accountManager.TableView;
            // The group table shares the mouse and key handlers; OnGridMouseDown and OnGridKeyDown
            // tell the two tables apart by sender.
            this.accountTable.MouseDown += new MouseEventHandler(this.OnGridMouseDown);
            this.accountTable.KeyDown += new KeyEventHandler(this.OnGridKeyDown);
            // The row button in the account table deletes that one account through the normal
            // delete path, confirmation dialog included.
            this.accountTable.AfterButtonItem += new QuickTable.AfterButtonHandler(this.OnAccountButtonClick);
            this.accountTable.SelectionChanged += new EventHandler(this.OnAccountSelectionChanged);
            // Both tables use the parent panel's popup menu; OnMenuOpening sets which items are
            // visible each time it opens.
            ChartActionToolStrip toolStrip = parentPanel.PopupMenu;
            ((ToolStripDropDown)toolStrip).Opening += new CancelEventHandler(this.OnMenuOpening);
            ((ToolStrip)toolStrip).Renderer = (ToolStripRenderer)global::App.Runtime.ThemedMenuRenderer.Instance;
            // Group and account items are all added to the one menu. OnMenuOpening shows only the
            // pair that fits the table under the cursor, so the two items that share the
            // translated "Delete" text never show together.
            this.createGroupMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.MamManagerCtrl.menu.CreateGroup"));
            ToolStripMenuItem createGroupItem = this.createGroupMenuItem;
            createGroupItem.Click += new EventHandler(this.OnCreateGroup);
            ((ToolStrip)toolStrip).Items.Add(createGroupItem);
            this.deleteGroupMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.MamManagerCtrl.menu.Delete"));
            ToolStripMenuItem deleteGroupItem = this.deleteGroupMenuItem;
            deleteGroupItem.Click += new EventHandler(this.OnDeleteGroups);
            ((ToolStrip)toolStrip).Items.Add(deleteGroupItem);
            this.addAccountMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.MamManagerCtrl.menu.AddAccount"));
            ToolStripMenuItem addAccountItem = this.addAccountMenuItem;
            addAccountItem.Click += new EventHandler(this.OnAddAccounts);
            ((ToolStrip)toolStrip).Items.Add(addAccountItem);
            this.deleteAccountMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.MamManagerCtrl.menu.Delete"));
            ToolStripMenuItem deleteAccountItem = this.deleteAccountMenuItem;
            deleteAccountItem.Click += new EventHandler(this.OnDeleteAccounts);
            ((ToolStrip)toolStrip).Items.Add(deleteAccountItem);
            // The View submenu holds only the order-entry toggle.
            ToolStripMenuItem viewMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate(Charting.Localization2.Translate("panel.MamManagerCtrl.menu.View")));
            ((ToolStrip)toolStrip).Items.Add(viewMenuItem);
            this.orderEntryMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate(Charting.Localization2.Translate("panel.MamManagerCtrl.menu.OE")));
            ToolStripMenuItem orderEntryItem = this.orderEntryMenuItem;
            orderEntryItem.Click += new EventHandler(this.OnToggleOrderEntry);
            // CheckOnClick flips the check on click, but OnMenuOpening sets it again from the
            // order-entry panel's width before the menu shows.
            orderEntryItem.CheckOnClick = true;
            viewMenuItem.DropDownItems.Add(orderEntryItem);
            // Runs after the five items above are added to the menu.
            parentPanel.BuildPopupMenu(true);
            if (this.parentPanel != null)
            {
                // If the parent panel has a copy-panel command, it is disabled.
                ToolStripMenuItem menuCommandById = this.parentPanel.GetMenuCommandById("panel.copypanel");
                if (menuCommandById != null)
                {
                    menuCommandById.Enabled = false;
                }
            }
            // The group table is bound to an AllocationRow template and the parent panel.
            // ConfigureGroupTable comes after the binding because it indexes the columns the
            // binding creates.
            this.groupTable = new QuickTable();
            this.groupTable.BindTable(new AllocationRow(), this.parentPanel);
            this.groupTable.PopupMenu = toolStrip;
            this.ConfigureGroupTable();
            this.groupTable.SelectionChanged += new EventHandler(this.OnGroupSelectionChanged);
            this.groupTable.AfterEditItem += new QuickTable.AfterEditHandler(this.OnCellValueChanged);
            this.groupTable.MouseDown += new MouseEventHandler(this.OnGridMouseDown);
            this.groupTable.KeyDown += new KeyEventHandler(this.OnGridKeyDown);
            this.groupTable.AfterButtonItem += new QuickTable.AfterButtonHandler(this.OnGroupButtonClick);
            this.panelGroupTable.Controls.Add(this.groupTable);
            this.groupTable.Dock = DockStyle.Fill;
            this.groupTable.TabStop = false;
            this.groupTable.BringToFront();
            ApplicationHost host = global::Charting.UserSession.Current;
            // Created before the listeners are registered, because the loaded listener,
            // OnDataLoaded, calls ApplyAutoAllocation on it.
            this.propertiesHolder = new MamPropertiesHolder(host);
            this.BuildLeftPanel();
            // Each of these six listeners has a matching Remove call in Detach.
            host.AddGroupAddedListener(new AccountGroupHandler(this.OnGroupAdded));
            host.AddGroupRenamedListener(new RenameHandler(this.OnGroupRenamed));
            host.AddGroupRemovedListener(new AccountGroupHandler(this.OnGroupRemoved));
            host.AddAccountAddedListener(new GroupAccountHandler(this.OnAccountAdded));
            host.AddAccountRemovedListener(new GroupAccountHandler(this.OnAccountRemoved));
            host.AddLoadedListener(new Action(this.OnDataLoaded));
            // Localization needs the warning buttons from BuildLeftPanel and the header labels
            // from InitializeComponent; ThemeChanged also needs warningPicture and orderEntry.
            this.ApplyLocalization();
            this.ThemeChanged();
        }

        /// <summary>
        /// Changing the account selection only refreshes the warning text.
        /// </summary>
        private void OnAccountSelectionChanged(object sender, EventArgs e)
        {
            this.UpdateWarningText();
        }

        /// <summary>
        /// Picks one message by priority. A group that mixes account types wins first. Next comes
        /// the warning of the first selected account, if it has one. Otherwise the valid-account
        /// count of the group is shown. For example, a group with 3 valid accounts and no account
        /// warning shows "(3) " followed by the no-match text. With no group and no account
        /// warning, the label keeps its current text.
        /// </summary>
        public void UpdateWarningText()
        {
            if (this.selectedGroup != null && this.selectedGroup.HasMixedTypes)
            {
                this.warningLabel.Text = Charting.Localization2.Translate("panel.MamAccountMrg.Warning.MixingType");
                return;
            }
            // The first selected row's item is cast to MamAccountItem, so this expects every item
            // in the account table to be of that type.
            if (this.accountTable.SelectedTableRows.Count > 0 && ((MamAccountItem)this.accountTable.SelectedTableRows[0].Item).AccountItem.WarningText != null)
            {
                this.warningLabel.Text = ((MamAccountItem)this.accountTable.SelectedTableRows[0].Item).AccountItem.WarningText;
                return;
            }
            if (this.selectedGroup != null)
            {
                this.warningLabel.Text = "(" + this.selectedGroup.ValidAccountsCount.ToString() + ") " + Charting.Localization2.Translate("panel.MamAccountMrg.Warning.NoMatchCondition");
            }
        }

        /// <summary>
        /// After session data loads, accounts the session no longer knows are removed and each
        /// account setting of the selected group is reset. Auto allocation is then applied again
        /// before the account list is refreshed, so the refresh shows the new allocation.
        /// </summary>
        private void OnDataLoaded()
        {
            this.accountManager.RemoveUnknownAccounts();
            // A selected group whose Accounts is null is skipped, not treated as empty.
            if (this.selectedGroup != null && this.selectedGroup.Accounts != null)
            {
                foreach (AccountsGroupItem item in this.selectedGroup.Accounts)
                {
                    item.Reset();
                }
            }
            this.propertiesHolder.ApplyAutoAllocation();
            this.accountManager.RefreshAccounts();
        }

        /// <summary>
        /// Creates the order-entry panel and builds the warning block in code, not in the designer.
        /// The warning controls are then handed to the account manager, which decides what they
        /// show from then on. The order-entry panel must be created here, because the SelectedGroup
        /// setter, UpdateOrderEntry and ThemeChanged all use it.
        /// </summary>
        protected void BuildLeftPanel()
        {
            this.orderEntry = new MamOrderEntryPanel(global::Charting.UserSession.Current, Charting.AppContext.Instance.GetSettings());
            // Choosing a symbol or an operation in the order entry reaches the selected group
            // through OnInstrumentSelected and OnOperationChanged.
            this.orderEntry.SymbolSelected += new Action<InstrumentDescription>(this.OnInstrumentSelected);
            this.orderEntry.OperationTypeChanged += new Action<int>(this.OnOperationChanged);
            this.orderEntry.Dock = DockStyle.Left;
            // Drops on the order entry go to AccessControl together with the parent panel; see
            // OnOrderEntryDragDrop.
            this.orderEntry.DragEnter += new DragEventHandler(this.OnOrderEntryDragEnter);
            this.orderEntry.DragDrop += new DragEventHandler(this.OnOrderEntryDragDrop);
            this.orderEntry.AllowDrop = true;
            this.warningContainer = new Panel();
            this.warningPanel = new Panel();
            this.warningLabel = new AdvancedLabel();
            this.warningButtonsPanel = new Panel();
            this.viewButton = new AdvancedButton();
            this.excludeButton = new AdvancedButton();
            this.nextButton = new AdvancedButton();
            this.prevButton = new AdvancedButton();
            this.warningPicture = new AdvancedPictureBox();
            // The nesting is warningContainer, then warningPanel, which holds the label, the
            // button strip and the warning picture.
            this.warningContainer.Controls.Add(this.warningPanel);
            this.warningContainer.Dock = DockStyle.Bottom;
            // AutoSize lets the bottom-docked container take the height of the fixed-size warning
            // panel inside it.
            this.warningContainer.AutoSize = true;
            this.warningPanel.Controls.Add(this.warningLabel);
            this.warningPanel.Controls.Add(this.warningButtonsPanel);
            this.warningPanel.Controls.Add(this.warningPicture);
            this.warningPanel.Location = new Point(0, 0);
            this.warningPanel.Padding = new Padding(3, 0, 3, 0);
            this.warningPanel.Size = new Size(210, 114);
            this.warningPanel.TabIndex = 7;
            this.warningPicture.Location = new Point(89, 3);
            this.warningPicture.Size = new Size(200, 32);
            this.warningPicture.Visible = true;
            this.warningPicture.BringToFront();
            this.warningLabel.AutoSize = false;
            this.warningLabel.WordWrap = true;
            this.warningLabel.Location = new Point(5, 38);
            this.warningLabel.Size = new Size(200, 24);
            // A placeholder; ApplyLocalization and UpdateWarningText replace it.
            this.warningLabel.Text = "Warning";
            this.warningLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.warningButtonsPanel.Controls.Add(this.viewButton);
            this.warningButtonsPanel.Controls.Add(this.excludeButton);
            this.warningButtonsPanel.Controls.Add(this.nextButton);
            this.warningButtonsPanel.Controls.Add(this.prevButton);
            this.warningButtonsPanel.Location = new Point(0, 66);
            this.warningButtonsPanel.Name = "panel4";
            this.warningButtonsPanel.Padding = new Padding(3);
            this.warningButtonsPanel.Size = new Size(210, 50);
            this.warningButtonsPanel.TabIndex = 8;
            this.viewButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.viewButton.Location = new Point(5, 25);
            this.viewButton.Name = "linkView";
            this.viewButton.Size = new Size(200, 21);
            this.viewButton.TabIndex = 3;
            this.viewButton.TabStop = true;
            // These English captions are placeholders that ApplyLocalization overwrites with
            // translated text.
            this.viewButton.Text = "View";
            this.excludeButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.excludeButton.Location = new Point(5, 25);
            this.excludeButton.Name = "linkExclude";
            this.excludeButton.Size = new Size(200, 21);
            this.excludeButton.TabIndex = 2;
            this.excludeButton.TabStop = true;
            this.excludeButton.Text = "Exclude wrong accs";
            this.nextButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.nextButton.Location = new Point(107, 1);
            this.nextButton.Name = "linkNext";
            this.nextButton.Size = new Size(98, 21);
            this.nextButton.TabIndex = 1;
            this.nextButton.TabStop = true;
            this.nextButton.Text = "Next";
            this.prevButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.prevButton.Location = new Point(5, 1);
            this.prevButton.Name = "linkPrev";
            this.prevButton.Size = new Size(98, 21);
            this.prevButton.TabIndex = 0;
            this.prevButton.TabStop = true;
            this.prevButton.Text = "Prev";
            // The panel starts hidden; once bound below, the account manager controls its
            // visibility.
            this.warningPanel.Visible = false;
            // The account manager receives the panel, the label and all four buttons, so the
            // navigation and exclude behaviour of the warning lives there.
            this.accountManager.BindWarningControls(this.warningPanel, this.warningLabel, this.viewButton, this.prevButton, this.nextButton, this.excludeButton);
            this.panelOrderEntry.Controls.Add(this.warningContainer);
            this.panelOrderEntry.Controls.Add(this.orderEntry);
        }

        /// <summary>
        /// Makes the clicked account the only selected row, then runs the usual delete, which asks
        /// for confirmation; the button index is not used.
        /// </summary>
        private void OnAccountButtonClick(GridItem item, int index)
        {
            this.accountTable.SelectedRows.Clear();
            // The item is cast with as, so a non-MamAccountItem would give null and fail on .Row;
            // the exception is not caught here.
            this.accountTable.SelectItem((item as MamAccountItem).Row);
            this.OnDeleteAccounts(null, null);
        }

        /// <summary>
        /// Clears the account selection, makes the clicked group the only selected row, then runs
        /// the usual group delete with its confirmation.
        /// </summary>
        private void OnGroupButtonClick(GridItem item, int index)
        {
            this.accountTable?.ClearSelectedItems();
            this.groupTable.SelectedRows.Clear();
            this.groupTable.SelectItem((item as AllocationRow).Row);
            this.OnDeleteGroups(null, null);
        }

        /// <summary>
        /// Applies the group-table settings and the account column layout again, for example after
        /// the grids are rebuilt.
        /// </summary>
        public void ReloadGrids()
        {
            this.ConfigureGroupTable();
            this.ApplyAccountLayout();
        }

        /// <summary>
        /// Turns on sorting, column menu, multi-select and reordering, and turns grouping off.
        /// Columns 1 to 4 become sortable and lose their totals row; columns 0, 5 and 6 keep the
        /// settings from BindTable. Indexing up to column 4 needs the bound template to have at
        /// least five columns.
        /// </summary>
        private void ConfigureGroupTable()
        {
            if (this.groupTable != null)
            {
                this.groupTable.AllowSorting = true;
                this.groupTable.ShowColumnMenu = true;
                this.groupTable.AllowMultiSelect = true;
                this.groupTable.AllowReorder = true;
                this.groupTable.AllowGrouping = false;
                for (int i = 1; i < 5; i++)
                {
                    this.groupTable.tableColumns[i].AllowSorting = true;
                    this.groupTable.tableColumns[i].TotalType = TotalAggregation.None;
                }
                // Column changes are collected only after every column is set, so the table takes
                // them in one pass.
                this.groupTable.CollectUpdateColumns();
            }
        }

        private void ApplyAccountLayout()
        {
            if (this.accountManager != null)
            {
                this.accountManager.ApplyColumnLayout();
            }
        }

        /// <summary>
        /// A single string payload is wrapped in a one-element array; otherwise an object[] payload
        /// is passed as is. The string check comes first, so data that offers both formats goes
        /// through as the string. When neither format is present, or no AccessControl instance
        /// exists, the drop does nothing.
        /// </summary>
        private void OnOrderEntryDragDrop(object sender, DragEventArgs e)
        {
            object[] array = null;
            if (e.Data.GetDataPresent(typeof(string)))
            {
                object data = e.Data.GetData(typeof(string));
                if (data != null)
                {
                    array = new object[]
                    {
                        data
                    };
                }
            }
            else if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] dataArray = (object[])e.Data.GetData(typeof(object[]));
                if (dataArray != null)
                {
                    array = dataArray;
                }
            }
            if (array != null && AccessControl.Instance != null)
            {
                AccessControl.Instance.attach(this.parentPanel, array);
            }
        }

        /// <summary>
        /// Whether a drag is accepted is left to AccessControl, given the parent panel.
        /// </summary>
        private void OnOrderEntryDragEnter(object sender, DragEventArgs e)
        {
            if (AccessControl.Instance != null)
            {
                AccessControl.Instance.HandleDragEnter(this.parentPanel, e);
            }
        }

        /// <summary>
        /// Undoes the constructor's wiring. The session listeners are removed, the account manager
        /// releases its handlers, and the order entry loses its drag and symbol handlers before it
        /// is disposed. All references are then cleared. Methods that check parentPanel, orderEntry
        /// or accountManager for null become no-ops afterwards.
        /// </summary>
        public void Detach()
        {
            global::Charting.UserSession.Current.RemoveGroupAddedListener(new AccountGroupHandler(this.OnGroupAdded));
            global::Charting.UserSession.Current.RemoveGroupRenamedListener(new RenameHandler(this.OnGroupRenamed));
            global::Charting.UserSession.Current.RemoveGroupRemovedListener(new AccountGroupHandler(this.OnGroupRemoved));
            global::Charting.UserSession.Current.RemoveAccountAddedListener(new GroupAccountHandler(this.OnAccountAdded));
            global::Charting.UserSession.Current.RemoveAccountRemovedListener(new GroupAccountHandler(this.OnAccountRemoved));
            global::Charting.UserSession.Current.RemoveLoadedListener(new Action(this.OnDataLoaded));
            if (this.accountManager != null)
            {
                this.accountManager.DetachHandlers();
                this.accountManager = null;
            }
            if (this.orderEntry != null)
            {
                this.orderEntry.DragEnter -= new DragEventHandler(this.OnOrderEntryDragEnter);
                this.orderEntry.DragDrop -= new DragEventHandler(this.OnOrderEntryDragDrop);
                this.orderEntry.SymbolSelected -= new Action<InstrumentDescription>(this.OnInstrumentSelected);
                this.orderEntry.Dispose();
                this.orderEntry = null;
            }
            this.parentPanel = null;
            this.selectedGroup = null;
            this.selectedInstrument = null;
        }

        /// <summary>
        /// The first block runs only once both the warning buttons from BuildLeftPanel and the
        /// designer labels exist. It also sets the warning label back to the generic heading, which
        /// UpdateWarningText replaces later. The tables, order entry and account manager translate
        /// their own text.
        /// </summary>
        public void ApplyLocalization()
        {
            if (this.viewButton != null && this.accountsLabel != null)
            {
                this.viewButton.Text = Charting.Localization2.Translate("panel.MamAccountMrg.View");
                this.excludeButton.Text = Charting.Localization2.Translate("panel.MamAccountMrg.ExcludeWrongAccs");
                this.nextButton.Text = Charting.Localization2.Translate("panel.MamAccountMrg.Next");
                this.prevButton.Text = Charting.Localization2.Translate("panel.MamAccountMrg.Prev");
                this.warningLabel.Text = Charting.Localization2.Translate("panel.MamAccountMrg.Warning");
                this.accountsLabel.Text = Charting.Localization2.Translate("panel.MamManagerCtrl.Accounts");
                this.butAddAccounts.Text = Charting.Localization2.Translate("panel.MamManagerCtrl.AddAccounts");
                this.groupsLabel.Text = Charting.Localization2.Translate("panel.MamManagerCtrl.Groups");
                this.butCreateGroup.Text = Charting.Localization2.Translate("panel.MamManagerCtrl.CreateGroup");
            }
            if (this.groupTable != null)
            {
                this.groupTable.Localize();
            }
            if (this.accountTable != null)
            {
                this.accountTable.Localize();
            }
            if (this.orderEntry != null)
            {
                this.orderEntry.Localize();
            }
            if (this.accountManager != null)
            {
                this.accountManager.Localize2();
            }
            // The refresh link and the three tooltips are set without a guard; their controls come
            // from InitializeComponent, which the constructor runs first.
            this.refreshMarginReqLink.Text = Charting.Localization2.Translate("panel.MamManagerCtrl.RefreshMarginReq");
            TooltipTypes.ToolTipR.Instance().SetToolTip(this.butCreateGroup, Charting.Localization2.Translate("panel.MamManagerCtrl.butCreateGroup.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(this.butAddAccounts, Charting.Localization2.Translate("panel.MamManagerCtrl.butAddAccounts.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(this.oeButton, Charting.Localization2.Translate("panel.newOrderEntry.headerPanel"), false, false);
        }

        /// <summary>
        /// Reloads every themed image and colour. SetupGroupRowCells gives remove images only to
        /// new rows, so this walks the existing group rows and puts the new bitmaps into their
        /// column 6 style. The order-entry button gets default, hover and checked images, and each
        /// themed child is told to refresh.
        /// </summary>
        public void ThemeChanged()
        {
            Theme theme = AppContext2.Instance.ThemeColors;
            this.warningPicture.Image = (Image)theme.GetBitmap("i_messagebox.32x32_icon_warning.png", false);
            this.removeImage = theme.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            this.removeHoverImage = theme.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            if (this.oeButton != null)
            {
                Bitmap @default = theme.GetBitmap("p_visual_trading.chart_trading_button_default.png", false);
                Bitmap hover = theme.GetBitmap("p_visual_trading.chart_trading_button_hover.png", false);
                Bitmap bitmap = theme.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false);
                AdvancedControls.ButtonStyleMap buttonStyle = AdvancedControls.ButtonStyleMap.GetChartTradingButtonStyle(AdvancedButtonStyle.Standard);
                // Four state images: the hover state gets its own bitmap and the other three reuse
                // the default one.
                buttonStyle.SetStateImages(@default, hover, @default, @default);
                // When checked, all four states show the checked bitmap, so the toggled-on look
                // does not change on hover.
                buttonStyle.SetCheckedStateImages(bitmap, bitmap, bitmap, bitmap);
                this.oeButton.ApplyStyles(buttonStyle);
            }
            if (this.groupTable != null)
            {
                this.groupTable.ThemeChanged();
                // Rows without an item are skipped, so only real group rows get the new icons.
                foreach (TableRow current in from row in this.groupTable.Rows
                                             where row.Item != null
                                             select row)
                {
                    CellStyle cellStyle = current.Cells[6, true].Style;
                    if (cellStyle != null)
                    {
                        cellStyle.Image = this.removeImage;
                        cellStyle.HoverImage = this.removeHoverImage;
                    }
                }
            }
            // The header strips, bottom area, settlement panel, main panel and the control itself
            // all use the window background colour.
            ThemeColors colors = theme.Colors;
            this.panelGroupHeader.BackColor = colors.Window_BackgroundColor;
            this.panelAccountHeader.BackColor = colors.Window_BackgroundColor;
            this.panelBottom.BackColor = colors.Window_BackgroundColor;
            this.settlementPanel.BackColor = colors.Window_BackgroundColor;
            this.panelMain.BackColor = colors.Window_BackgroundColor;
            this.BackColor = colors.Window_BackgroundColor;
            if (this.groupTable != null)
            {
                this.groupTable.ThemeChanged();
            }
            if (this.accountManager != null)
            {
                this.accountManager.ThemeChanged();
            }
            // The left border of the order-entry panel draws the line between the tables and the
            // order entry.
            this.panelOrderEntry.LeftBorder.SetOuterColor(colors.MamManagerCtrl_PanelOE_BorderDescription_OuterColor);
            this.panelOrderEntry.LeftBorder.InnerColor = colors.MamManagerCtrl_PanelOE_BorderDescription_InnerColor;
            this.orderEntry.ThemeChanged();
            this.refreshMarginReqLink.LinkColor = colors.LinkColor;
            this.splitter?.ThemeChanged();
        }

        /// <summary>
        /// Session listeners may fire on any thread. If so, the call is posted to the UI thread
        /// through panelGroupTable and returns; the posted call runs this method again on the right
        /// thread. The new group gets a row with its name cell open for editing, and the order
        /// entry's account list is filled again.
        /// </summary>
        public void OnGroupAdded(AccountGroup accGroup)
        {
            if (this.panelGroupTable.InvokeRequired)
            {
                this.panelGroupTable.BeginInvoke(new AccountGroupHandler(this.OnGroupAdded), new object[]
                {
                    accGroup
                });
                return;
            }
            this.InsertGroup(accGroup, true);
            if (this.orderEntry != null)
            {
                this.orderEntry.PopulateAccounts();
            }
        }

        /// <summary>
        /// Posted to the UI thread the same way as OnGroupAdded. Only the first row whose group has
        /// the old name is renamed. The order entry then selects the renamed group by its new name,
        /// if the session still has one.
        /// </summary>
        public void OnGroupRenamed(string oldName, string newName)
        {
            if (this.panelGroupTable.InvokeRequired)
            {
                this.panelGroupTable.BeginInvoke(new RenameHandler(this.OnGroupRenamed), new object[]
                {
                    oldName,
                    newName
                });
                return;
            }
            this.RenameGroupRow(oldName, newName);
            if (this.orderEntry != null)
            {
                this.orderEntry.PopulateAccounts();
                AccountGroup group = global::Charting.UserSession.Current.AccountGroups.FindGroup(newName);
                if (group != null)
                {
                    this.orderEntry.SelectMamGroup(group);
                }
            }
        }

        /// <summary>
        /// Posted to the UI thread like the other listeners; the row is removed and the order
        /// entry's accounts are filled again.
        /// </summary>
        public void OnGroupRemoved(AccountGroup accGroup)
        {
            if (this.panelGroupTable.InvokeRequired)
            {
                this.panelGroupTable.BeginInvoke(new AccountGroupHandler(this.OnGroupRemoved), new object[]
                {
                    accGroup
                });
                return;
            }
            this.RemoveGroupRow(accGroup);
            if (this.orderEntry != null)
            {
                this.orderEntry.PopulateAccounts();
            }
        }

        /// <summary>
        /// Ignored while this control is adding or removing accounts itself, since those methods
        /// select the group once at the end. The flag is checked before posting and again when the
        /// posted call runs.
        /// </summary>
        public void OnAccountAdded(AccountGroup accGroup, string account)
        {
            if (accGroup == null || this.isUpdatingAccounts)
            {
                return;
            }
            if (this.panelGroupTable.InvokeRequired)
            {
                this.panelGroupTable.BeginInvoke(new GroupAccountHandler(this.OnAccountAdded), new object[]
                {
                    accGroup,
                    account
                });
                return;
            }
            // Makes the changed group current and flags a reload so FlushPendingReload selects its
            // row again.
            if (!this.isUpdatingAccounts)
            {
                this.SelectedGroup = accGroup;
            }
            this.reloadPending = true;
        }

        /// <summary>
        /// Unlike OnAccountAdded, the isUpdatingAccounts flag is checked only on the UI thread. So
        /// during OnDeleteAccounts each removal still sets reloadPending but does not change the
        /// selection.
        /// </summary>
        public void OnAccountRemoved(AccountGroup accGroup, string account)
        {
            if (accGroup == null)
            {
                return;
            }
            if (this.panelGroupTable.InvokeRequired)
            {
                this.panelGroupTable.BeginInvoke(new GroupAccountHandler(this.OnAccountRemoved), new object[]
                {
                    accGroup,
                    account
                });
                return;
            }
            if (!this.isUpdatingAccounts)
            {
                this.SelectedGroup = accGroup;
            }
            this.reloadPending = true;
        }

        /// <summary>
        /// Passes the application settings on to the order entry.
        /// </summary>
        public void ApplySettings()
        {
            if (this.orderEntry != null)
            {
                this.orderEntry.UpdateSettings();
            }
        }

        /// <summary>
        /// The reload happens at most once per request, however many events set the flag.
        /// InsertGroup, RemoveGroupRow, ReloadAccountGroups and the account listeners set it.
        /// </summary>
        public void FlushPendingReload()
        {
            if (this.reloadPending)
            {
                this.reloadPending = false;
                this.RestoreSelection();
            }
        }

        /// <summary>
        /// Turns the order entry's StopLossValue into a lot quantity kept for SaveAllocations. In
        /// lots mode the value is used as is. Otherwise it is divided by the instrument's LotSize,
        /// so 10000 with a LotSize of 100000 gives 0.1. With no instrument it is used raw. The
        /// group also gets the order entry's operation, order type, time in force, and received
        /// quantity and price, with a missing quantity or price stored as 0.
        /// </summary>
        public void CommitQuantities()
        {
            if (this.orderEntry != null)
            {
                if (Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
                {
                    this.quantity = (double)this.orderEntry.StopLossValue;
                }
                else if (this.selectedInstrument != null)
                {
                    this.quantity = (double)this.orderEntry.StopLossValue / this.selectedInstrument.LotSize;
                }
                else
                {
                    this.quantity = (double)this.orderEntry.StopLossValue;
                }
                if (this.selectedGroup != null)
                {
                    this.selectedGroup.OperationType = this.orderEntry.Operation;
                    this.selectedGroup.OrderType = this.orderEntry.OrderEntryState.OrderType;
                    this.selectedGroup.SetReceivedQuantity((double)this.orderEntry.ReceivedQuantity.GetValueOrDefault());
                    this.selectedGroup.SetReceivedPrice((double)this.orderEntry.ReceivedPrice.GetValueOrDefault());
                    this.selectedGroup.TimeInForce = this.orderEntry.OrderEntryState.TimeInForce;
                }
            }
        }

        /// <summary>
        /// Must run on the order entry's thread; a call from elsewhere is posted there. With no
        /// group the panel stays enabled and the lot range is left alone. With a group, the minimum
        /// and maximum of the group bound the lot range. Tick and UpdateGraphics then redraw the
        /// panel.
        /// </summary>
        private void UpdateOrderEntry()
        {
            try
            {
                if (this.orderEntry.InvokeRequired)
                {
                    this.orderEntry.BeginInvoke(new RefreshHandler(this.UpdateOrderEntry));
                }
                else
                {
                    if (this.selectedGroup != null)
                    {
                        // The order-entry panel is enabled when the group has at least one valid
                        // account, when it has no accounts at all, or when the instrument is
                        // crypto. With no instrument chosen yet, the crypto test does not apply.
                        this.orderEntry.MamEnabled = (this.selectedGroup.ValidAccountsCount > 0 || this.selectedGroup.AccountsCount == 0 || (this.selectedInstrument != null && this.selectedInstrument.InstrType == InstrumentTypeEnum.CRYPTO_CCY));
                    }
                    else
                    {
                        this.orderEntry.MamEnabled = true;
                    }
                    if (this.selectedGroup != null)
                    {
                        this.orderEntry.SetMamLotRange(this.selectedGroup.Minimum, this.selectedGroup.Maximum);
                    }
                    this.orderEntry.Tick();
                    this.orderEntry.UpdateGraphics();
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Writes the quantity from CommitQuantities into the group of every shown row. Until
        /// CommitQuantities runs, that quantity is 0. Rows hidden by the table are left alone.
        /// Every written row is marked for refresh, but NotifyChanged fires only when the value
        /// really changed. After the table updates and totals, margin is recalculated and the order
        /// entry refreshed, but only while the account manager exists.
        /// </summary>
        public void SaveAllocations()
        {
            try
            {
                if (this.groupTable == null)
                {
                    return;
                }
                for (int i = 0; i < this.groupTable.Rows.Count; i++)
                {
                    TableRow tableRow = this.groupTable.Rows[i];
                    if (tableRow.Item is AllocationRow && tableRow.IsShown)
                    {
                        AccountGroup group = ((AllocationRow)tableRow.Item).Group;
                        if (group != null)
                        {
                            // Compared before assigning so listeners of the group are not told
                            // about a write that changed nothing.
                            bool changed = group.Quantity != this.quantity;
                            group.Quantity = this.quantity;
                            if (changed) group.NotifyChanged();
                            tableRow.NeedsRefresh = true;
                        }
                    }
                }
                this.groupTable.ProcessUpdates();
                this.groupTable.UpdateAggregates();
                if (this.accountManager != null)
                {
                    this.accountManager.RecalculateMargin();
                    this.UpdateOrderEntry();
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Only the context menu reacts here. The group table is the default. The account table
        /// wins when the cursor lies inside its bounds, mapped to screen coordinates through the
        /// account manager. Each choice shows its own create-or-add and delete pair and hides the
        /// other pair.
        /// </summary>
        private void OnMenuOpening(object sender, CancelEventArgs e)
        {
            try
            {
                if (sender is ContextMenuStrip && this.accountTable != null && this.groupTable != null)
                {
                    this.activeTable = this.groupTable;
                    if (this.accountManager.RectangleToScreen(this.accountTable.Bounds).Contains(Cursor.Position))
                    {
                        this.activeTable = this.accountTable;
                    }
                    if (this.activeTable == this.groupTable)
                    {
                        if (this.addAccountMenuItem != null)
                        {
                            this.addAccountMenuItem.Visible = false;
                        }
                        if (this.deleteAccountMenuItem != null)
                        {
                            this.deleteAccountMenuItem.Visible = false;
                        }
                        if (this.createGroupMenuItem != null)
                        {
                            this.createGroupMenuItem.Visible = true;
                        }
                        if (this.deleteGroupMenuItem != null)
                        {
                            this.deleteGroupMenuItem.Visible = true;
                            // Deleting groups needs at least one selected group row.
                            this.deleteGroupMenuItem.Enabled = (this.groupTable.SelectedRows.Count > 0);
                        }
                    }
                    else if (this.activeTable == this.accountTable)
                    {
                        if (this.createGroupMenuItem != null)
                        {
                            this.createGroupMenuItem.Visible = false;
                        }
                        if (this.deleteGroupMenuItem != null)
                        {
                            this.deleteGroupMenuItem.Visible = false;
                        }
                        if (this.addAccountMenuItem != null)
                        {
                            this.addAccountMenuItem.Visible = true;
                            // Adding accounts needs a selected group, so this follows the group
                            // table's selection and not the account table's.
                            this.addAccountMenuItem.Enabled = (this.groupTable.SelectedRows.Count > 0);
                        }
                        if (this.deleteAccountMenuItem != null)
                        {
                            this.deleteAccountMenuItem.Visible = true;
                            this.deleteAccountMenuItem.Enabled = (this.accountTable.SelectedRows.Count > 0);
                        }
                    }
                    if (this.orderEntryMenuItem != null)
                    {
                        // HideOrderEntry sets the width to 0 and ShowOrderEntry to 204, so a width
                        // above 50 means the order entry is showing.
                        this.orderEntryMenuItem.Checked = (this.panelOrderEntry.Width > 50);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Finds the row of the selected group by name; the last match wins. The index starts at 0,
        /// so when no group is selected or none matches, the first row is selected. For example,
        /// with rows A, B, C and B selected, the index is 1. The selection change is then handled
        /// directly, not left to the table's event.
        /// </summary>
        private void RestoreSelection()
        {
            int num = 0;
            string groupName = null;
            if (this.selectedGroup != null)
            {
                groupName = this.selectedGroup.Name;
            }
            for (int i = 0; i < this.groupTable.Rows.Count; i++)
            {
                // Every row item is cast to AllocationRow, so this expects the group table to hold
                // only group rows.
                AllocationRow row = (AllocationRow)this.groupTable.Rows[i].Item;
                if (groupName != null && groupName == row.Group.Name)
                {
                    num = i;
                }
            }
            if (num >= 0 && this.groupTable.Rows.Count > num)
            {
                this.groupTable.ClearSelectedItems();
                this.groupTable.SelectItem(this.groupTable.Rows[num]);
                this.OnGroupSelectionChanged(null, null);
                return;
            }
            // An empty group table also clears the account table and the selection.
            if (this.groupTable.Rows.Count == 0)
            {
                this.ClearTables();
            }
        }

        /// <summary>
        /// The instrument chosen in the order entry is given to the newly selected group before it
        /// is pushed, so its recalculation uses that instrument. The setter is skipped when the
        /// group is already selected, which avoids pushing it again. A first selected row that is
        /// not an AllocationRow returns early and leaves the Add Accounts button unchanged.
        /// </summary>
        private void OnGroupSelectionChanged(object sender, EventArgs e)
        {
            if (this.groupTable != null)
            {
                if (this.groupTable.SelectedRows.Count != 0)
                {
                    AllocationRow row = this.groupTable.SelectedRows[0] as AllocationRow;
                    if (row == null || row.Group == null)
                    {
                        return;
                    }
                    AccountGroup group = row.Group;
                    group.Instrument = this.selectedInstrument;
                    if (this.SelectedGroup != group)
                    {
                        this.SelectedGroup = group;
                    }
                }
                this.butAddAccounts.Enabled = (this.groupTable.SelectedRows.Count > 0);
            }
        }

        /// <summary>
        /// Handles edits in the group table; column 0 is the name and column 5 the allocation type.
        /// Edits on rows without a group return before the try block, so the refresh in finally
        /// does not run for them. Every other path refreshes the row's cells and repaints, even
        /// after an error message.
        /// </summary>
        public void OnCellValueChanged(object sender, GridItem item, int index, object value, int comboIndex)
        {
            if (this.groupTable == null)
            {
                return;
            }
            AllocationRow row = item as AllocationRow;
            if (row == null || row.Group == null)
            {
                return;
            }
            try
            {
                switch (index)
                {
                    case 0:
                        if (row != null && value is string)
                        {
                            string text = (string)value;
                            // A new name must be non-empty, must not already name a group and must
                            // not equal any account login in the filtered account list. If it
                            // equals a login, the illegal-name error is shown. Typing the group's
                            // current name matches its own group, so nothing happens.
                            AccountGroupManager groupManager = global::Charting.UserSession.Current.AccountGroups;
                            if (!string.IsNullOrEmpty(text) && !groupManager.GroupExists(text))
                            {
                                List<Account> accCollection = global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(true, true, false);
                                bool flag = true;
                                for (int i = 0; i < accCollection.Count; i++)
                                {
                                    if (accCollection[i].AccountLogin == text)
                                    {
                                        flag = false;
                                        break;
                                    }
                                }
                                if (flag)
                                {
                                    // Renaming goes through the session's group manager, which
                                    // owns the groups. This method does not change the row's name
                                    // itself; RenameGroupRow does.
                                    groupManager.RenameGroup(row.Group.Name, text);
                                }
                                else
                                {
                                    AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.AccountGroups.IllegalName"), null);
                                }
                            }
                            else if (row.Group.Name != text && groupManager.GroupExists(text))
                            {
                                AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("screen.AccountGroups.groupExists"), null);
                            }
                        }
                        break;
                    case 5:
                        try
                        {
                            if (row.Group != null)
                            {
                                // The combo text is mapped back to AllocationType by comparing
                                // translated captions. This list must keep the same texts, in the
                                // same order, as the column 5 items built in SetupGroupRowCells.
                                List<Utils.ComboItem> list = new List<Utils.ComboItem>();
                                list.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType.FixedLots"), AllocationType.Fixed));
                                list.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType.Percentage"), AllocationType.Persentage));
                                list.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType.ProportionalBalance"), AllocationType.ProportionalByBalance));
                                list.Add(new Utils.ComboItem(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType.ProportionalEquity"), AllocationType.ProportionalByEquity));
                                if (value != null && value is string)
                                {
                                    for (int j = 0; j < list.Count; j++)
                                    {
                                        if (list[j].ToString() == (string)value)
                                        {
                                            row.Group.Allocation = (AllocationType)list[j].value;
                                            // The session's group with the same name is looked up
                                            // and given the allocation too, in case it is another
                                            // object than the row's group.
                                            AccountGroup group = global::Charting.UserSession.Current.AccountGroups.FindGroup(row.Group.Name);
                                            if (group == null)
                                            {
                                                break;
                                            }
                                            group.Allocation = row.Group.Allocation;
                                            break;
                                        }
                                    }
                                }
                                // Runs even when no caption matched, so the account columns and
                                // listeners are refreshed after any combo edit.
                                this.UpdateAllocationColumns();
                                row.Group.NotifyChanged();
                            }
                        }
                        catch (Exception ex)
                        {
                            Utils.ShowException(ex);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
            finally
            {
                if (row.Row != null)
                {
                    row.Row.RefreshColumns(row);
                    this.groupTable.RequestRepaint();
                }
            }
        }

        /// <summary>
        /// The account table's column 5 is shown only for fixed-lot and percentage allocations;
        /// both proportional types hide it. The column menu is rebuilt so its entries follow the
        /// hidden column. With no group or no account table, nothing changes.
        /// </summary>
        private void UpdateAllocationColumns()
        {
            if (this.SelectedGroup != null && this.accountTable != null)
            {
                if (this.SelectedGroup.Allocation == AllocationType.Fixed || this.SelectedGroup.Allocation == AllocationType.Persentage)
                {
                    this.accountTable.tableColumns[5].Hidden = false;
                }
                else
                {
                    this.accountTable.tableColumns[5].Hidden = true;
                }
                this.accountTable.CollectUpdateColumns();
                this.accountTable.RebuildColumnMenu();
            }
        }

        /// <summary>
        /// Remembers which table was clicked last and passes it to the parent panel as
        /// PositionStore. A sender that is not a QuickTable keeps the previous table.
        /// </summary>
        public void OnGridMouseDown(object sender, MouseEventArgs e)
        {
            if (sender is QuickTable)
            {
                this.activeTable = (QuickTable)sender;
            }
            if (this.parentPanel != null)
            {
                this.parentPanel.PositionStore = this.activeTable;
            }
        }

        /// <summary>
        /// Delete removes groups or accounts, depending on which table had focus; both paths ask
        /// for confirmation.
        /// </summary>
        public void OnGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (sender == this.groupTable)
                {
                    this.OnDeleteGroups(null, null);
                }
                else if (sender == this.accountTable)
                {
                    this.OnDeleteAccounts(null, null);
                }
            }
        }

        /// <summary>
        /// The description is resolved through the instrument cache. The result, even a null one,
        /// is given to the selected group and the account manager, and the description is sent out
        /// through the parent panel's symbol linking. Errors are shown, not thrown.
        /// </summary>
        public void OnInstrumentSelected(InstrumentDescription value)
        {
            try
            {
                this.selectedInstrument = ((InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(value);
                if (this.selectedGroup != null)
                {
                    this.selectedGroup.Instrument = this.selectedInstrument;
                }
                if (this.parentPanel != null)
                {
                    this.parentPanel.SymbolLinking_Out(value);
                }
                this.accountManager.SelectedInstrument = this.selectedInstrument;
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Forwards the operation code from the order entry to the selected group; with no group it
        /// is dropped.
        /// </summary>
        public void OnOperationChanged(int operation)
        {
            try
            {
                if (this.selectedGroup != null)
                {
                    this.selectedGroup.ChangeOperation(operation);
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// The choice follows the order entry's own visibility, so the header button and the View
        /// menu item stay in step.
        /// </summary>
        private void OnToggleOrderEntry(object sender, EventArgs e)
        {
            if (this.orderEntry.Visible)
            {
                this.HideOrderEntry();
                return;
            }
            this.ShowOrderEntry();
        }

        /// <summary>
        /// A width of 0 frees the space for the tables; the warning block is hidden together with
        /// the order entry.
        /// </summary>
        public void HideOrderEntry()
        {
            this.oeButton.Checked = false;
            this.orderEntry.Visible = false;
            this.warningContainer.Visible = false;
            this.panelOrderEntry.Width = 0;
        }

        /// <summary>
        /// 204 is the width OnMenuOpening's 50-pixel test takes as showing.
        /// </summary>
        public void ShowOrderEntry()
        {
            this.oeButton.Checked = true;
            this.orderEntry.Visible = true;
            this.warningContainer.Visible = true;
            this.panelOrderEntry.Width = 204;
        }

        /// <summary>
        /// Rebuilds the group table from the session's available groups. Unknown accounts are
        /// pruned and auto allocation applied first, so the new rows reflect them. The current
        /// group is then assigned to itself to push it into the order entry and account manager
        /// again. The reload flag makes the next FlushPendingReload select its row.
        /// </summary>
        public void ReloadAccountGroups()
        {
            try
            {
                this.groupTable.ResetRows();
                this.accountManager.RemoveUnknownAccounts();
                this.propertiesHolder.ApplyAutoAllocation();
                List<AccountGroup> list = global::Charting.UserSession.Current.AccountGroups.GetAvailableGroups();
                for (int i = 0; i < list.Count; i++)
                {
                    AllocationRow item = new AllocationRow(list[i], Charting.AppContext.Instance.GetSettings());
                    this.AddGroupRow(item);
                }
                this.reloadPending = true;
                if (this.orderEntry != null)
                {
                    this.orderEntry.Populate();
                }
                this.SelectedGroup = this.selectedGroup;
                if (this.orderEntry != null)
                {
                    this.orderEntry.SelectMamGroup(this.selectedGroup);
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Only an instrument found in the cache is sent to the order entry; unknown descriptions
        /// are ignored.
        /// </summary>
        public void OnInstrumentChanged(InstrumentDescription newName)
        {
            SymbolInfo byDescription = ((InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(newName);
            if (byDescription != null && this.orderEntry != null)
            {
                this.orderEntry.SetSymbol(byDescription);
            }
        }

        /// <summary>
        /// Clearing the selection also passes null to the order entry and the account manager
        /// through the SelectedGroup setter.
        /// </summary>
        private void ClearTables()
        {
            try
            {
                this.groupTable.ResetRows();
                this.accountTable.ResetRows();
                this.SelectedGroup = null;
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// GetOrCreateRow can give back a row the table already has for this item; either way the
        /// custom cell styles are applied again. Returns null when there is no table or on error.
        /// </summary>
        public TableRow AddGroupRow(AllocationRow item)
        {
            try
            {
                if (this.groupTable == null)
                {
                    return null;
                }
                TableRow result = this.groupTable.GetOrCreateRow(item);
                this.SetupGroupRowCells(result);
                return result;
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
            return null;
        }

        /// <summary>
        /// New groups start with fixed-lot allocation. This method adds no row; the row comes from
        /// OnGroupAdded, which also opens the name cell for editing.
        /// </summary>
        private void OnCreateGroup(object sender, EventArgs e)
        {
            try
            {
                AllocationType allocationType = AllocationType.Fixed;
                global::Charting.UserSession.Current.AccountGroups.CreateGroup(allocationType);
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Adds the group's row and makes the group current. With isEdit, the name cell opens for
        /// editing at once, so the user can type the name of a new group. The reload flag then lets
        /// FlushPendingReload select its row.
        /// </summary>
        private void InsertGroup(AccountGroup group, bool isEdit)
        {
            try
            {
                if (group == null)
                {
                    return;
                }
                AllocationRow row = new AllocationRow(group, Charting.AppContext.Instance.GetSettings());
                TableRow tableRow = this.AddGroupRow(row);
                this.SelectedGroup = group;
                if (isEdit && tableRow != null)
                {
                    QuickTableCell cell = tableRow.Cells[0, true];
                    this.groupTable.BeginCellEdit(cell.Style, cell, tableRow);
                }
                this.reloadPending = true;
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Only the first row with the old name is changed: its group gets the new name and the row
        /// is marked for refresh. ProcessUpdates runs even when no row matched.
        /// </summary>
        private void RenameGroupRow(string oldName, string newName)
        {
            try
            {
                for (int i = 0; i < this.groupTable.Rows.Count; i++)
                {
                    AllocationRow row = this.groupTable.Rows[i].Item as AllocationRow;
                    if (row != null && row.Group != null && row.Group.Name == oldName)
                    {
                        row.Group.Name = newName;
                        row.Row.NeedsRefresh = true;
                        break;
                    }
                }
                this.groupTable.ProcessUpdates();
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Deletes every selected group after one confirmation; the message is singular or plural
        /// depending on how many rows are selected. The first selected row must hold a group, or
        /// nothing happens. Groups are removed by name through the session, and their rows go away
        /// in OnGroupRemoved.
        /// </summary>
        private void OnDeleteGroups(object sender, EventArgs e)
        {
            try
            {
                if (this.groupTable == null)
                {
                    return;
                }
                if (this.groupTable.SelectedRows.Count == 0)
                {
                    AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.MamManagerCtrl.Message.NoSelectedGroups"), null);
                    return;
                }
                AllocationRow row = this.groupTable.SelectedRows[0] as AllocationRow;
                if (row == null || row.Group == null)
                {
                    return;
                }
                string messageText = Charting.Localization2.Translate("panel.MamManagerCtrl.Message.YouSureDeleteGroup");
                if (this.groupTable.SelectedRows.Count > 1)
                {
                    messageText = Charting.Localization2.Translate("panel.MamManagerCtrl.Message.YouSureDeleteGroups");
                }
                if (AdvancedMessageBox.ShowWithFocus(messageText, Charting.Localization2.Translate("panel.MamManagerCtrl.Message.DeleteGroup"), MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.Question, true, null, null, true, "", FocusedButton.Default) == DialogResult.Cancel)
                {
                    return;
                }
                // The selection is copied into a list first, so the removals, which can change the
                // table's rows and selection, do not alter the list being walked.
                List<AllocationRow> list = new List<AllocationRow>();
                for (int i = 0; i < this.groupTable.SelectedRows.Count; i++)
                {
                    list.Add((AllocationRow)this.groupTable.SelectedRows[i]);
                }
                for (int j = 0; j < list.Count; j++)
                {
                    AllocationRow selectedRow = list[j];
                    if (selectedRow != null && selectedRow.Group != null)
                    {
                        global::Charting.UserSession.Current.AccountGroups.RemoveGroup(selectedRow.Group.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Finds the row by group name and removes it by item id. The selection is cleared even
        /// when another group was selected, and the reload flag then makes FlushPendingReload
        /// select a row again, falling back to the first one.
        /// </summary>
        private void RemoveGroupRow(AccountGroup group)
        {
            try
            {
                if (group == null)
                {
                    return;
                }
                AllocationRow found = null;
                for (int i = 0; i < this.groupTable.Rows.Count; i++)
                {
                    AllocationRow row = this.groupTable.Rows[i].Item as AllocationRow;
                    if (row != null && row.Group != null && row.Group.Name == group.Name)
                    {
                        found = row;
                        break;
                    }
                }
                if (found != null)
                {
                    this.groupTable.RemoveRow(found.ItemId);
                }
                this.SelectedGroup = null;
                this.reloadPending = true;
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Lets the user pick accounts from the session's accounts and adds them to the selected
        /// group. An empty pick does nothing. The group is captured first because the add events
        /// may change SelectedGroup.
        /// </summary>
        private void OnAddAccounts(object sender, EventArgs e)
        {
            try
            {
                if (this.SelectedGroup == null)
                {
                    return;
                }
                AccountGroup group = this.SelectedGroup;
                // The lookup offers the session's accounts (this version keeps no user categories
                // to narrow them to the current user's category).
                List<Account> offered = new List<Account>(global::Charting.UserSession.Current.GetAccounts().Values);
                List<Account> list = AccountLookupComboBox<Account>.ShowLookupDialog(offered, this.FindForm(), false, true);
                if (list.Count == 0)
                {
                    return;
                }
                // The flag makes OnAccountAdded ignore the events raised for each account. The
                // group is then selected and notified once. The finally block clears the flag even
                // when AddAccounts throws.
                this.isUpdatingAccounts = true;
                string[] accLogins = (from x in list
                                      select x.AccountLogin).ToArray<string>();
                global::Charting.UserSession.Current.AccountGroups.AddAccounts(group, accLogins);
                this.isUpdatingAccounts = false;
                this.SelectedGroup = group;
                this.selectedGroup.NotifyChanged();
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
            finally
            {
                this.isUpdatingAccounts = false;
            }
        }

        /// <summary>
        /// Deletes the selected accounts from the selected group after one confirmation. Logins are
        /// collected before any removal because removing accounts can change the table's rows.
        /// Selected items without account data are skipped.
        /// </summary>
        private void OnDeleteAccounts(object sender, EventArgs e)
        {
            try
            {
                if (this.SelectedGroup == null || this.accountTable == null)
                {
                    return;
                }
                if (this.accountTable.SelectedRows.Count == 0)
                {
                    AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.MamManagerCtrl.Message.NoSelectedAccounts"), null);
                    return;
                }
                string messageText = Charting.Localization2.Translate("panel.MamManagerCtrl.Message.YouSureDeleteAccount");
                if (this.accountTable.SelectedRows.Count > 1)
                {
                    messageText = Charting.Localization2.Translate("panel.MamManagerCtrl.Message.YouSureDeleteAccounts");
                }
                if (AdvancedMessageBox.ShowWithFocus(messageText, Charting.Localization2.Translate("panel.MamManagerCtrl.Message.DeleteAccount"), MessageBoxButtons.OKCancel, AdvancedMessageBoxIcon.Question, true, null, null, true, "", FocusedButton.Default) == DialogResult.Cancel)
                {
                    return;
                }
                AccountGroup group = this.SelectedGroup;
                List<string> list = new List<string>();
                for (int i = 0; i < this.accountTable.SelectedRows.Count; i++)
                {
                    MamAccountItem accountItem = (MamAccountItem)this.accountTable.SelectedRows[i];
                    if (accountItem.AccountItem != null)
                    {
                        list.Add(accountItem.AccountItem.AccountLogin);
                    }
                }
                // While the flag is set, OnAccountRemoved does not change the selection. The group
                // is selected and notified once after the loop, and the finally block clears the
                // flag on error.
                this.isUpdatingAccounts = true;
                for (int j = 0; j < list.Count; j++)
                {
                    global::Charting.UserSession.Current.AccountGroups.RemoveAccount(group, list[j]);
                }
                this.isUpdatingAccounts = false;
                this.SelectedGroup = group;
                this.selectedGroup.NotifyChanged();
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
            finally
            {
                this.isUpdatingAccounts = false;
            }
        }

        /// <summary>
        /// Gives the name cell, the allocation combo and the remove-button cell of a row their own
        /// styles; other columns keep the table's default. assignedByTable is never changed, so
        /// every cell given a style here gets IsEnabled false.
        /// </summary>
        private void SetupGroupRowCells(TableRow row)
        {
            try
            {
                if (this.groupTable == null || row == null || !(row.Item is AllocationRow))
                {
                    return;
                }
                if ((AllocationRow)row.Item == null)
                {
                    return;
                }
                for (int i = 0; i < this.groupTable.tableColumns.Count; i++)
                {
                    CellStyle cellStyle = null;
                    bool assignedByTable = true;
                    switch (i)
                    {
                        case 0:
                            cellStyle = new CellStyle();
                            cellStyle.Kind = 3;
                            break;
                        case 5:
                            cellStyle = new CellStyle();
                            cellStyle.Kind = 27;
                            // The combo captions must match the list in OnCellValueChanged, which
                            // maps the chosen text back to an allocation type.
                            cellStyle.Items = new List<string>();
                            cellStyle.Items.Add(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType.FixedLots"));
                            cellStyle.Items.Add(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType.Percentage"));
                            cellStyle.Items.Add(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType.ProportionalBalance"));
                            cellStyle.Items.Add(Charting.Localization2.Translate("panel.MamAccountMrg.AllocationType.ProportionalEquity"));
                            break;
                        case 6:
                            cellStyle = new CellStyle();
                            cellStyle.Kind = 174;
                            // Each new row shares the current remove bitmaps; ThemeChanged
                            // replaces them in existing rows.
                            cellStyle.Image = this.removeImage;
                            cellStyle.HoverImage = this.removeHoverImage;
                            break;
                    }
                    if (cellStyle != null)
                    {
                        row.Cells[i, true].IsEnabled = !assignedByTable;
                        row.Cells[i, true].Style = cellStyle;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }
        }

        /// <summary>
        /// Called when the refresh link is clicked. The selected group is recalculated before its
        /// listeners are notified, so they see fresh margin values.
        /// </summary>
        private void OnRefreshMargin(object sender, EventArgs e)
        {
            if (this.SelectedGroup != null)
            {
                this.SelectedGroup.Recalculate();
                this.selectedGroup.NotifyChanged();
            }
        }

        /// <summary>
        /// Disposes only the designer container when it exists. Session listeners and the order
        /// entry are released by Detach, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The settlement panel fills the area left of the right-docked
        /// order-entry panel. Inside it, the group header is docked at the top and the group table
        /// fills the middle. The splitter and the bottom panel, which holds the account header and
        /// panelMain, are docked at the bottom. Layout is suspended while the tree is built and
        /// resumed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelMain = new Panel();
            this.panelGroupTable = new Panel();
            this.panelBottom = new Panel();
            this.panelAccountHeader = new AdvancedHeaderPanel();
            this.refreshMarginReqLink = new AdvancedControls.BrandingLinkLabel();
            this.butAddAccounts = new AdvancedButton();
            this.accountsLabel = new AdvancedLabel();
            this.panelGroupHeader = new Panel();
            this.oeButton = new AdvancedButton();
            this.butCreateGroup = new AdvancedButton();
            this.groupsLabel = new AdvancedLabel();
            this.settlementPanel = new Panel();
            this.splitter = new AdvancedSplitter();
            this.panelOrderEntry = new AdvancedHeaderPanel();
            this.panelBottom.SuspendLayout();
            this.panelAccountHeader.SuspendLayout();
            this.panelGroupHeader.SuspendLayout();
            this.settlementPanel.SuspendLayout();
            base.SuspendLayout();
            this.panelMain.Dock = DockStyle.Fill;
            this.panelMain.Location = new Point(0, 25);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new Size(721, 238);
            this.panelMain.TabIndex = 115;
            this.panelGroupTable.Dock = DockStyle.Fill;
            this.panelGroupTable.Location = new Point(0, 24);
            this.panelGroupTable.Name = "panelGroupTable";
            this.panelGroupTable.Size = new Size(721, 242);
            this.panelGroupTable.TabIndex = 3;
            this.panelBottom.Controls.Add(this.panelMain);
            this.panelBottom.Controls.Add(this.panelAccountHeader);
            this.panelBottom.Dock = DockStyle.Bottom;
            this.panelBottom.Location = new Point(0, 271);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new Size(721, 263);
            this.panelBottom.TabIndex = 120;
            this.panelAccountHeader.Controls.Add(this.refreshMarginReqLink);
            this.panelAccountHeader.Controls.Add(this.butAddAccounts);
            this.panelAccountHeader.Controls.Add(this.accountsLabel);
            this.panelAccountHeader.Dock = DockStyle.Top;
            this.panelAccountHeader.Location = new Point(0, 0);
            this.panelAccountHeader.Name = "panelAccountHeader";
            this.panelAccountHeader.Size = new Size(721, 25);
            this.panelAccountHeader.TabIndex = 116;
            this.refreshMarginReqLink.ActiveLinkColor = Color.FromArgb(0, 120, 255);
            this.refreshMarginReqLink.AutoSize = true;
            this.refreshMarginReqLink.Dock = DockStyle.Right;
            this.refreshMarginReqLink.LinkBehavior = LinkBehavior.HoverUnderline;
            this.refreshMarginReqLink.Location = new Point(647, 0);
            this.refreshMarginReqLink.MinimumSize = new Size(40, 24);
            this.refreshMarginReqLink.Name = "refreshMarginReqLink";
            this.refreshMarginReqLink.Size = new Size(74, 24);
            this.refreshMarginReqLink.TabIndex = 53;
            this.refreshMarginReqLink.TabStop = true;
            this.refreshMarginReqLink.Text = "advancedLink1";
            this.refreshMarginReqLink.TextAlign = ContentAlignment.MiddleCenter;
            this.refreshMarginReqLink.Click += new EventHandler(this.OnRefreshMargin);
            this.butAddAccounts.AccessibleRole = AccessibleRole.PushButton;
            this.butAddAccounts.Enabled = false;
            this.butAddAccounts.Location = new Point(0, 0);
            this.butAddAccounts.Name = "butAddAccounts";
            this.butAddAccounts.NotAllowedReasonMainButtons = null;
            this.butAddAccounts.Size = new Size(108, 21);
            this.butAddAccounts.TabIndex = 52;
            // The style table has no green style: the standard one.
            this.butAddAccounts.Style = AdvancedButtonStyle.Standard;
            this.butAddAccounts.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
            this.butAddAccounts.Click += new EventHandler(this.OnAddAccounts);
            this.accountsLabel.CustomBackColor = Color.Empty;
            this.accountsLabel.CustomForeColor = Color.Empty;
            this.accountsLabel.CustomShadowColor = Color.Empty;
            this.accountsLabel.Dock = DockStyle.Fill;
            this.accountsLabel.Location = new Point(0, 0);
            this.accountsLabel.Name = "labelX1";
            this.accountsLabel.ShowToolTip = false;
            this.accountsLabel.Size = new Size(721, 25);
            this.accountsLabel.TabIndex = 51;
            this.accountsLabel.Text = "Accounts:";
            this.accountsLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.accountsLabel.TextAlignment = StringAlignment.Center;
            this.accountsLabel.TextLineAlignment = StringAlignment.Center;
            this.panelGroupHeader.Controls.Add(this.oeButton);
            this.panelGroupHeader.Controls.Add(this.butCreateGroup);
            this.panelGroupHeader.Controls.Add(this.groupsLabel);
            this.panelGroupHeader.Dock = DockStyle.Top;
            this.panelGroupHeader.Location = new Point(0, 0);
            this.panelGroupHeader.Name = "panelGroupHeader";
            this.panelGroupHeader.Padding = new Padding(3, 1, 1, 1);
            this.panelGroupHeader.Size = new Size(721, 24);
            this.panelGroupHeader.TabIndex = 4;
            this.oeButton.Dock = DockStyle.Right;
            this.oeButton.ImageAlign = ContentAlignment.MiddleCenter;
            this.oeButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            this.oeButton.Name = "oeButton";
            this.oeButton.Size = new Size(21, 21);
            this.oeButton.TabIndex = 53;
            this.oeButton.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
            this.oeButton.Click += new EventHandler(this.OnToggleOrderEntry);
            this.butCreateGroup.AccessibleRole = AccessibleRole.PushButton;
            this.butCreateGroup.Location = new Point(0, 0);
            this.butCreateGroup.Name = "butCreateGroup";
            this.butCreateGroup.NotAllowedReasonMainButtons = null;
            this.butCreateGroup.Size = new Size(108, 21);
            this.butCreateGroup.TabIndex = 0;
            this.butCreateGroup.Style = AdvancedButtonStyle.Standard;
            this.butCreateGroup.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
            this.butCreateGroup.Click += new EventHandler(this.OnCreateGroup);
            this.groupsLabel.CustomBackColor = Color.Empty;
            this.groupsLabel.CustomForeColor = Color.Empty;
            this.groupsLabel.CustomShadowColor = Color.Empty;
            this.groupsLabel.Dock = DockStyle.Fill;
            this.groupsLabel.Location = new Point(3, 3);
            this.groupsLabel.Name = "labelX2";
            this.groupsLabel.ShowToolTip = false;
            this.groupsLabel.Size = new Size(715, 18);
            this.groupsLabel.TabIndex = 52;
            this.groupsLabel.Text = "Groups:";
            this.groupsLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.groupsLabel.TextAlignment = StringAlignment.Center;
            this.groupsLabel.TextLineAlignment = StringAlignment.Center;
            this.settlementPanel.Controls.Add(this.panelGroupTable);
            this.settlementPanel.Controls.Add(this.splitter);
            this.settlementPanel.Controls.Add(this.panelGroupHeader);
            this.settlementPanel.Controls.Add(this.panelBottom);
            this.settlementPanel.Dock = DockStyle.Fill;
            this.settlementPanel.Location = new Point(0, 0);
            this.settlementPanel.Name = "settlementPanel";
            this.settlementPanel.Size = new Size(721, 534);
            this.settlementPanel.TabIndex = 118;
            this.splitter.BackColor = Color.White;
            this.splitter.Dock = DockStyle.Bottom;
            this.splitter.Location = new Point(0, 266);
            this.splitter.Name = "expandableSplitter1";
            this.splitter.Size = new Size(721, 5);
            this.splitter.TabIndex = 119;
            this.splitter.TabStop = false;
            this.panelOrderEntry.Dock = DockStyle.Right;
            this.panelOrderEntry.Location = new Point(721, 0);
            this.panelOrderEntry.Name = "panelOE_GUI";
            this.panelOrderEntry.Size = new Size(218, 534);
            this.panelOrderEntry.TabIndex = 121;
            base.Controls.Add(this.settlementPanel);
            base.Controls.Add(this.panelOrderEntry);
            base.Name = "MamManagerCtrl";
            base.Size = new Size(939, 534);
            this.panelBottom.ResumeLayout(false);
            this.panelAccountHeader.ResumeLayout(false);
            this.panelAccountHeader.PerformLayout();
            this.panelGroupHeader.ResumeLayout(false);
            this.settlementPanel.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Shared by every group row's remove cell; ThemeChanged replaces it.
        /// </summary>
        private Bitmap removeImage;

        private Bitmap removeHoverImage;

        /// <summary>
        /// Null after Detach; the handlers that use it check for null first.
        /// </summary>
        private MamManagerPanel parentPanel;

        /// <summary>
        /// Created in BuildLeftPanel and disposed and cleared by Detach.
        /// </summary>
        private MamOrderEntryPanel orderEntry = null;

        /// <summary>
        /// Shown and hidden together with the order entry.
        /// </summary>
        private Panel warningContainer = null;

        /// <summary>
        /// Visibility belongs to the account manager after BindWarningControls.
        /// </summary>
        private Panel warningPanel = null;

        private AdvancedLabel warningLabel;

        private Panel warningButtonsPanel;

        private AdvancedButton viewButton;

        private AdvancedButton excludeButton;

        private AdvancedButton nextButton;

        private AdvancedButton prevButton;

        private AdvancedPictureBox warningPicture;

        /// <summary>
        /// Owns the account table; cleared by Detach after DetachHandlers.
        /// </summary>
        private MamAccountManagerPanel accountManager;

        /// <summary>
        /// Holds one AllocationRow per group. Column 0 is the editable name, column 5 the
        /// allocation combo and column 6 the remove button.
        /// </summary>
        private QuickTable groupTable;

        /// <summary>
        /// The account manager's TableView; its rows hold MamAccountItem items.
        /// </summary>
        private QuickTable accountTable;

        /// <summary>
        /// Backing field of SelectedGroup. Only the setter and Detach write it, while many methods
        /// read it directly.
        /// </summary>
        private AccountGroup selectedGroup = null;

        private ToolStripMenuItem createGroupMenuItem;

        private ToolStripMenuItem deleteGroupMenuItem;

        private ToolStripMenuItem addAccountMenuItem;

        private ToolStripMenuItem deleteAccountMenuItem;

        private ToolStripMenuItem orderEntryMenuItem;

        /// <summary>
        /// Created in the constructor from the session and used for the IPropertyProvider members
        /// and for auto allocation.
        /// </summary>
        private MamPropertiesHolder propertiesHolder;

        /// <summary>
        /// Null until an instrument is chosen, or when the cache lookup finds nothing.
        /// </summary>
        private SymbolInfo selectedInstrument = null;

        /// <summary>
        /// True only while OnAddAccounts or OnDeleteAccounts change the group's accounts, so the
        /// account listeners leave the selection alone.
        /// </summary>
        private bool isUpdatingAccounts;

        /// <summary>
        /// Set by group and account changes and cleared by FlushPendingReload.
        /// </summary>
        private bool reloadPending;

        /// <summary>
        /// The table under the cursor or last clicked; passed to the parent panel's PositionStore.
        /// </summary>
        private QuickTable activeTable;

        /// <summary>
        /// Lot quantity from CommitQuantities that SaveAllocations writes into each shown group; 0
        /// until CommitQuantities runs.
        /// </summary>
        private double quantity;

        /// <summary>
        /// Dispose disposes it only when it is not null.
        /// </summary>
        private IContainer components = null;

        private Panel panelMain;

        private Panel panelGroupTable;

        private Panel panelBottom;

        private Panel panelGroupHeader;

        private Panel settlementPanel;

        private AdvancedHeaderPanel panelAccountHeader;

        private AdvancedLabel accountsLabel;

        private AdvancedButton butAddAccounts;

        private AdvancedLabel groupsLabel;

        private AdvancedButton butCreateGroup;

        private AdvancedControls.BrandingLinkLabel refreshMarginReqLink;

        private AdvancedButton oeButton;

        private AdvancedSplitter splitter;

        /// <summary>
        /// Right-docked host of the order entry and the warning block; its width decides whether
        /// the View menu item shows as checked.
        /// </summary>
        private AdvancedHeaderPanel panelOrderEntry;
    }
}
