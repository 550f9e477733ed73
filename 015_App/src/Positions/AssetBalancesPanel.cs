/*
 * Shows one table row per account asset balance and narrows the accounts by a panel mode (account
 * lookup, user e-mail, user login or user group) held in a per-panel ActionGate filter. populate
 * hands work to a thread-pool task that resets the mode, sets up the filter controls and fills the
 * table through ReloadTable, AddFilteredAccounts and AddAccountRows, while account-cache events
 * add or remove single rows later. Filter and row changes only set totalsDirty; the periodic
 * RecalculateTotal consumes that flag to pick the total row's currency. Row selection and filter
 * changes pass accounts on through AccountLinking_Out, which moves itself to the UI thread. The
 * reporting-plugin toggle changes the toolbar, closing, linking and how often totals are
 * recalculated.
 */
namespace Positions
{
  using System;
  using ApplicationHost = Charting.UserSession;
  using Condition2 = OrderTypes.Condition;
  using System.Collections;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Linq;
  using System.Text;
  using System.Text.RegularExpressions;
  using System.Threading.Tasks;
  using System.Windows.Forms;
  using AccountImport;
  using AccountLookup;
  using Accounts;
  using AccountSelection;
  using App.Panels;
  using Bindings2;
  using com.TalnoNor.Trading;
  using com.TalnoNor.Trading.cache;
  using com.TalnoNor.Trading.controls.AdvancedStyle;
  using com.TalnoNor.Trading.controls.element;
  using Controls2;
  using Core2;
  using FeatureToggles = global::FeatureToggles;
  using GroupItem = App.Alerts.GroupMessage;
  using AccountEventHandler = Accounts2.AccountEventHandler;
  using SessionSettings = TradeHistory.SessionSettings;
  using dAwB;
  using EnumHelper;
  using FormActivation;
  using ICSharpCode.NRefactory;
  using Import;
  using Instruments2;
  using OrderEntry2;
  using QuickTableControls;
  using Resources;
  using RssManagement;
  using Screens;
  using __nc3ca25a93c7434f8a9ab41bd;
  using Utils = com.TalnoNor.Trading.util.Utils;
  using TableRow = QuickTableControls.TableRow;

  [ScreenName("AssetBalancesPanel")]
  public partial class AssetBalancesPanel : ApplicationPanelBase
  {
    private ToolStripSeparator usersAdminSeparator;
    private AccountPhoneDealCheckControl phoneDealCheckControl;
    /// <summary>
    /// Group ids remembered from the user-group lookup for linking and for the saved panel
    /// properties; a list holding only -1 stands for the "All" group, and null means another mode
    /// is active.
    /// </summary>
    private List<long> selectedGroupIds;
    /// <summary>
    /// Accounts handed back to the account lookup when the panel repopulates in account-name mode;
    /// set to null when an e-mail, login or group mode is populated.
    /// </summary>
    private List<Account> selectedAccounts;
    /// <summary>
    /// Last text typed into the filter box; e-mail and login population writes it back into the box
    /// when it is not blank.
    /// </summary>
    private string filterText;
    /// <summary>
    /// Account of the first selected row, or null once the selection is cleared; OnRowsSelected
    /// compares against it so the same account is not linked twice in a row.
    /// </summary>
    private Account lastSelectedAccount;
    /// <summary>
    /// Result of the previous e-mail check in ApplyPanelFilter, so repeated invalid text causes no
    /// reload while the first invalid text after a valid one still reloads once.
    /// </summary>
    private bool lastEmailValid;
    private Image filterActiveImage;
    private ActionGate dataFilter;
    private Panel toolBarPanel;
    private ButtonPanel buttonPanel;
    private UserGroupLookup userGroupLookup;
    private AccountLookup2 accountLookup;
    private AdvancedButton orderEntryButton;
    private AdvancedButton withdrawalButton;
    private AdvancedButton transferButton;
    private AdvancedButton reportsButton;
    private AdvancedButton predefinedFiltersButton;
    private AdvancedTextBox filterTextBox;
    private AdvancedComboBox filterTypeComboBox;
    /// <summary>
    /// Set whenever rows or filters change; RecalculateTotal clears it and runs UpdateTotalCurrency
    /// only then. It starts true so the first recalculation sets the total currency.
    /// </summary>
    private bool totalsDirty;
    /// <summary>
    /// Row built without settings, used only to bind the table's columns in jbInit.
    /// </summary>
    private AccountRow tableTemplate;
    /// <summary>
    /// True while PopulateInternal runs, so TextChanged and lookup selection events raised by its
    /// own control updates return early instead of starting further reloads.
    /// </summary>
    private bool isPopulating;
    /// <summary>
    /// Recomputed on each ReloadTable; when false, multi-asset accounts get no rows for empty
    /// balances.
    /// </summary>
    private bool showEmptyBalances;
    /// <summary>
    /// Counts RecalculateTotal calls in the reporting plugin, where only every sixth call does the
    /// work.
    /// </summary>
    private int recalculateTickCount;
    private List<ActionInfo> actions;

    public ActionGate DataFilter => this.dataFilter;

    /// <summary>
    /// In the reporting plugin the toolbar and the base flag both follow the value; otherwise the
    /// toolbar is hidden and the base flag keeps its old value.
    /// </summary>
    public override bool ShowToolBar
    {
      get => base.ShowToolBar;
      set
      {
        if (FeatureToggles.IsReportingPlugin())
        {
          this.toolBarPanel.Visible = base.ShowToolBar = value;
          return;
        }

        this.toolBarPanel.Visible = false;
      }
    }

    /// <summary>
    /// Reads the flag UpdateTotalCurrency stores on the total row; false while there is no table or
    /// its Data is not an AccountRow.
    /// </summary>
    private bool IsTotalInAccountCurrency
    {
      get
      {
        AccountRow totalRow = this.PositionStore?.Data as AccountRow;
        return totalRow != null && totalRow.UseAccountCurrency;
      }
    }

    /// <summary>
    /// The filter is created and made current before jbInit, because jbInit builds the filter-type
    /// combo box, whose FillFilterTypes reads DataFilter's mode.
    /// </summary>
    public AssetBalancesPanel(Charting.AppContext application)
      : base(application)
    {
      this.usersAdminSeparator = new ToolStripSeparator();
      this.selectedGroupIds = new List<long>();
      this.selectedAccounts = new List<Account>();
      this.filterText = string.Empty;
      this.totalsDirty = true;
      this.tableTemplate = new AccountRow((SessionSettings)null);
      this.showEmptyBalances = true;
      this.dataFilter = new ActionGate(global::Charting.UserSession.Current);
      ActionGate.SetCurrent(this.dataFilter);
      this.dataFilter.SetMode(ActionGate.GetDefaultMode());
      this.dataFilter.AddActiveFiltersChangedHandler(new Action<bool>(this.OnActiveFiltersChanged));
      this.StartPosition = FormStartPosition.Manual;
      this.jbInit();
      this.UpdatePanelName();
      this.IsInitialized = true;
      this.Localize();
      this.SetSizeLimited(794, 350);
      this.PositionOnOwner();
      // The reporting plugin shows the panel embedded: filter disabled, closing and floating
      // turned off, which OnClosing enforces as well.
      bool tradingReportingPlugin = FeatureToggles.IsReportingPlugin();
      this.IsFilterDisabled = tradingReportingPlugin;
      this.IsEmbedded = tradingReportingPlugin;
      this.AllowClose = !tradingReportingPlugin;
      this.AllowFloat = !tradingReportingPlugin;
    }

    /// <summary>
    /// In the reporting plugin closing is always cancelled, matching AllowClose being false.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      if (FeatureToggles.IsReportingPlugin())
      {
        e.Cancel = true;
        return;
      }

      base.OnClosing(e);
    }

    /// <inheritdoc />
    public override void ReInitialize()
    {
      base.ReInitialize();

      // The phone-deal check strip is shown only when the session allows both the phone-dealer and
      // the users-admin functions.
      if (this.phoneDealCheckControl != null && this.FeatureToggles != null)
      {
        this.phoneDealCheckControl.CheckVisible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PHONEDEALER") && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN", null);
      }

      if (this.PositionStore == null)
      {
        return;
      }

      // Column hidden flags are reset to the defaults of a fresh AccountRow, matched by position;
      // if the column count differs, the columns are left as they are and the menu is not rebuilt.
      AccountRow newRow = new AccountRow((SessionSettings)null);
      int newColumnCount = newRow.ColumnCount();
      if (this.PositionStore.tableColumns.Count != newColumnCount)
      {
        return;
      }

      for (int i = 0; i < newColumnCount; i++)
      {
        ColumnParams column = newRow.GetColumnParams(i);
        this.PositionStore.tableColumns[i].Hidden = column.Hidden;
      }

      this.PositionStore.RebuildColumnMenu();
    }

    /// <inheritdoc />
    public override void jbInit()
    {
      this.PopupMenu.Items.Clear();
      this.importMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.accounts.menu.ImportAccountOperations"));
      this.importMenuItem.Click += this.OnImportAccountOperationsClick;
      this.importMenuItem.Tag = "panel.accounts.menu.ImportAccountOperations";
      this.PopupMenu.Items.Add(this.importMenuItem);

      // Without a core the session is treated as missing and the import item is disabled;
      // preparePopup sets its visibility again each time the menu opens.
      if ((this.Core == null ? null : global::Charting.UserSession.Current)?.DCache?.Rules != null)
      {
        this.importMenuItem.Enabled = global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_FUNDING");
      }
      else
      {
        this.importMenuItem.Enabled = false;
      }

      this.BuildPopupMenu(true);

      this.PositionStore = new QuickTable();
      this.PositionStore.BindTable(this.tableTemplate, this);
      this.PositionStore.AllowGrouping = true;
      this.PositionStore.Dock = DockStyle.Fill;
      this.PositionStore.HasInsertedColumns = true;
      this.PositionStore.AllowTotal = true;
      this.PositionStore.AllowTotal = true;
      this.PositionStore.PopupMenu = this.PopupMenu;
      this.PositionStore.AmountText = new QuickTable.AmountTextHandler(this.SetAmountText);

      this.PositionStore.SelectionChanged += this.OnTableSelectionChanged;
      this.PositionStore.FilterUpdated += this.OnFilterUpdated;
      this.Controls.Add(this.PositionStore);

      this.CreateToolBar();
      this.UpdateAccountLinking();

      if (FeatureToggles.IsReportingPlugin())
      {
        this.PositionStore.DisplayMode = TableSelectionMode.MultiRow;
        this.PositionStore.FullRowSelect = true;
      }

      // Columns whose index is in this list stay visible; every other column is hidden and
      // numbered from 40 upward in table order, so the first hidden column gets display index 40,
      // the next 41 and so on.
      int reportingColumnOrder = 40;
      foreach (QuickTableColumn tableColumn in this.PositionStore.tableColumns)
      {
        if (tableColumn.Index == 1
            || tableColumn.Index == 64
            || tableColumn.Index == 2
            || tableColumn.Index == 66
            || tableColumn.Index == 20
            || tableColumn.Index == 32
            || tableColumn.Index == 33
            || tableColumn.Index == 67
            || tableColumn.Index == 24
            || tableColumn.Index == 42)
        {
          tableColumn.Visible = true;
        }
        else
        {
          tableColumn.Visible = false;
          tableColumn.DisplayIndex = reportingColumnOrder++;
        }
      }

      // Explicit display positions for chosen columns, overriding the numbering above; 65, 69 and
      // 70 are not in the visible list, so they get positions here but stay invisible.
      this.PositionStore.tableColumns[1].DisplayIndex = 0;
      this.PositionStore.tableColumns[64].DisplayIndex = 1;
      this.PositionStore.tableColumns[65].DisplayIndex = 2;

      this.PositionStore.tableColumns[2].DisplayIndex = 6;
      this.PositionStore.tableColumns[20].DisplayIndex = 8;
      this.PositionStore.tableColumns[42].DisplayIndex = 9;
      this.PositionStore.tableColumns[66].DisplayIndex = 10;
      this.PositionStore.tableColumns[32].DisplayIndex = 11;
      this.PositionStore.tableColumns[33].DisplayIndex = 12;
      this.PositionStore.tableColumns[67].DisplayIndex = 21;
      this.PositionStore.tableColumns[24].DisplayIndex = 22;
      this.PositionStore.tableColumns[69].DisplayIndex = 23;
      this.PositionStore.tableColumns[70].DisplayIndex = 24;
      this.PositionStore.tableColumns[100].Hidden = true;

      // Runs after every visibility and display-index change above, so the update columns and the
      // sort see the final layout.
      this.PositionStore.CollectUpdateColumns();
      this.PositionStore.SortColumns();

      base.jbInit();

      // SendToBack puts the strip at the back of the z-order, so WinForms docks it first and it
      // takes the bottom edge before the fill-docked table takes the remaining space.
      this.phoneDealCheckControl = new AccountPhoneDealCheckControl();
      this.phoneDealCheckControl.Dock = DockStyle.Bottom;
      this.phoneDealCheckControl.Height = 30;
      this.Controls.Add(this.phoneDealCheckControl);
      this.phoneDealCheckControl.SendToBack();

      if (this.FeatureToggles != null)
      {
        this.phoneDealCheckControl.CheckVisible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PHONEDEALER") && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN", null);
      }

      this.ProcessHotkeysMenu();
      this.HelpTopic = "accountsPanel.helpIndex";
      this.ThemeChanged();

      // In the reporting plugin the search control is placed in the toolbar panel; otherwise no
      // host panel is passed.
      if (FeatureToggles.IsReportingPlugin())
      {
        this.InitializeSearchControl(this.PositionStore, this.toolBarPanel);
        return;
      }

      this.InitializeSearchControl(this.PositionStore, null);
    }

    /// <summary>
    /// Any non-empty selection goes through OnRowsSelected; an empty selection or a missing table
    /// goes through OnSelectionCleared.
    /// </summary>
    private void OnTableSelectionChanged(object sender, EventArgs e)
    {
      if (this.PositionStore != null && this.PositionStore.SelectedRows.Count > 0)
      {
        this.OnRowsSelected();
        return;
      }

      this.OnSelectionCleared();
    }

    /// <summary>
    /// While an account is still remembered as selected, the lookup selection is returned whatever
    /// the mode; any mode not handled here yields an empty list.
    /// </summary>
    private List<Account> GetFilteredAccounts()
    {
      if (this.lastSelectedAccount != null)
      {
        return this.GetSelectedLookupAccounts();
      }

      switch (this.CurrentPanelMode)
      {
        case PanelMode.AccountName:
          return this.GetSelectedLookupAccounts();
        case PanelMode.UserEmail:
          return this.GetAccountsByEmail();
        case PanelMode.UserLogin:
          return this.GetAccountsByUserLogin();
        case PanelMode.UserGroup:
          return this.GetAccountsByGroups();
        default:
          return new List<Account>();
      }
    }

    /// <summary>
    /// In the reporting plugin, emptying the selection links the whole filtered account set again;
    /// the account buttons are always disabled and the remembered account is forgotten.
    /// </summary>
    private void OnSelectionCleared()
    {
      if (FeatureToggles.IsReportingPlugin() && this.PositionStore != null && this.PositionStore.SelectedRows.Count == 0)
      {
        this.AccountLinking_Out(this.GetFilteredAccounts());
      }

      this.SetAccountButtonsEnabled(false);
      this.lastSelectedAccount = null;
    }

    /// <summary>
    /// Only the first selected row counts. Linking is sent only when its account differs by
    /// reference from the remembered one, and in the reporting plugin the buttons are enabled only
    /// for exactly one row; with more rows they keep their previous state.
    /// </summary>
    private void OnRowsSelected()
    {
      Account account = (this.PositionStore.SelectedRows[0] as AccountRow)?.GetCurrentAccount();

      if (account != null)
      {
        if (this.phoneDealCheckControl != null && this.phoneDealCheckControl.CheckVisible)
        {
          this.phoneDealCheckControl.Accounts = account.ToList();
        }

        if (!ReferenceEquals(this.lastSelectedAccount, account))
        {
          this.AccountLinking_Out(account.ToList());
        }
      }

      if (FeatureToggles.IsReportingPlugin() && this.PositionStore.SelectedRows.Count == 1)
      {
        this.SetAccountButtonsEnabled(true);
      }

      this.lastSelectedAccount = account;
    }

    /// <summary>
    /// Table filter changes only mark the totals for recalculation; nothing is reloaded here.
    /// </summary>
    private void OnFilterUpdated(
      QuickTable arg1,
      List<Condition2> arg2,
      bool arg3)
    {
      this.totalsDirty = true;
    }

    /// <summary>
    /// E-mail and login modes do not set IsInitializing, so AccountLinking_Out also records group
    /// ids during their population; the other modes skip that step until population ends.
    /// </summary>
    public override async void populate()
    {
      if (this.CurrentPanelMode == PanelMode.UserEmail ||
          this.CurrentPanelMode == PanelMode.UserLogin)
      {
        await this.PopulateAsync();
        return;
      }

      this.IsInitializing = true;
      await this.PopulateAsync();
      this.IsInitializing = false;
    }

    /// <summary>
    /// Runs the population on the thread pool and logs any exception, so a failure never reaches
    /// the async void caller.
    /// </summary>
    private Task PopulateAsync()
    {
      return Task.Run(() =>
        {
          try
          {
            this.PopulateInternal();
          }
          catch (Exception ex)
          {
            Utils.LogException(ex, "AccountsPanel::Populate");
          }
        });
    }

    private void PopulateInternal()
    {
      // The mode is reset to the default on every population, so unless the filter mode is manual,
      // CurrentPanelMode goes back to the default here.
      this.DataFilter.SetMode(ActionGate.GetDefaultMode());
      this.UpdateFilterControlsVisibility();
      // An inactive panel only clears its rows and loads nothing.
      if (this.m_panelMode != PanelState.Active)
      {
        if (this.PositionStore != null)
        {
          this.PositionStore.ResetRows();
        }

        return;
      }

      ApplicationHost multiDataCache = global::Charting.UserSession.Current;
      // Nothing is loaded until the session cache is ready; isPopulating is still false at this
      // point.
      if (!multiDataCache.IsReady)
      {
        return;
      }

      this.isPopulating = true;

      base.populate();

      if (this.phoneDealCheckControl != null && this.phoneDealCheckControl.CheckVisible)
      {
        this.phoneDealCheckControl.ReloadUsers();
      }

      this.PopulateFilters(multiDataCache);
      // In trade mode with account linking on, the row whose account is the same object as the
      // account-details widget's selection is selected again.
      if (TradeHistory.TerminalModeState.Mode == TerminalMode.Trade && AccountDetailsPanel.IsAccountLinking)
      {
        Account selectedAccount = MainForm.Instance.AccountDetailsWidget.SelectedAccount;
        if (selectedAccount != null)
        {
          TableRow rowInfo = this.PositionStore.Rows
            .FirstOrDefault(row =>
              {
                if (row.Item is AccountRow accountRow)
                {
                  return ReferenceEquals(accountRow.GetCurrentAccount(), selectedAccount);
                }

                return false;
              });

          if (rowInfo != null)
          {
            this.PositionStore.SelectItem(rowInfo);
          }
        }
      }

      this.isPopulating = false;
    }

    /// <summary>
    /// Account-name mode reloads all rows in the background, fills the lookup with all accounts
    /// plus the All item, restores the previous lookup selection and clears groups and text. E-mail
    /// and login modes select All, clear the table filter, restore the typed text and force a
    /// filtered reload. Group mode refills the groups, restores their selection and forces a
    /// reload.
    /// </summary>
    private void PopulateFilters(ApplicationHost multiDataCache)
    {
      switch (this.CurrentPanelMode)
      {
        case PanelMode.AccountName:
          if (this.accountLookup != null)
          {
            Task.Run(() => this.ReloadTable());
            List<Account> allAccounts = multiDataCache.GetAccountCache().GetFilteredAccounts(true, true, false);

            this.accountLookup.AddItems(allAccounts, true, AccountLookup2.AllAccountItem, true);
            this.accountLookup.SelectedItems = this.selectedAccounts;
            this.selectedGroupIds = null;

            this.SetFilterText(string.Empty);
          }

          break;
        case PanelMode.UserEmail:
        case PanelMode.UserLogin:
          this.accountLookup.SelectedItems = AccountLookup2.AllAccountItem.ToList();
          this.PositionStore.ApplyFilter(null, false, true);
          if (!ExtensionString.IsNullOrWhiteSpace(this.filterText))
          {
            this.SetFilterText(this.filterText);
          }

          this.ApplyPanelFilter(true);

          this.selectedAccounts = null;
          this.selectedGroupIds = null;
          break;
        case PanelMode.UserGroup:
          if (this.userGroupLookup != null)
          {
            List<GroupItem> userGroups = multiDataCache.DCache.OrderCache.GetUserGroups();
            this.userGroupLookup.AddItems(userGroups, false, null, true);
            // Stored ids are reused only when one of them is a real group; a null list or one
            // holding only -1 clears the selection.
            if (this.selectedGroupIds != null && this.selectedGroupIds.Any(groupId => groupId != -1))
            {
              List<GroupItem> selectedItems = userGroups.Where(x => this.selectedGroupIds.Contains(x.GroupId)).ToList();
              this.userGroupLookup.SelectedItems = selectedItems;
            }
            else
            {
              this.userGroupLookup.SelectedItems = null;
            }

            // The group refresh is started without awaiting, so it runs alongside the reload that
            // ApplyPanelFilter starts.
            this.RefreshSelectedGroupsAsync();
            this.ApplyPanelFilter(true);

            this.selectedAccounts = null;
            this.SetFilterText(string.Empty);
          }

          break;
      }
    }

    /// <summary>
    /// Called from the thread-pool population, so it re-runs itself on the UI thread. All filter
    /// controls are hidden first and then only the ones for the current mode are shown; the account
    /// lookup is the default.
    /// </summary>
    private void UpdateFilterControlsVisibility()
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new Action(this.UpdateFilterControlsVisibility));
        return;
      }

      AdvancedComboBox accountFilterMenu = this.filterTypeComboBox;
      AdvancedTextBox accountFilterTextBox = this.filterTextBox;

      this.accountLookup.ShowEnabled =
        this.userGroupLookup.Visible = false;
      accountFilterTextBox.Visible =
        accountFilterMenu.Visible = false;

      switch (this.CurrentPanelMode)
      {
        case PanelMode.UserEmail:
        case PanelMode.UserLogin:
          this.filterTextBox.Visible = true;
          this.filterTypeComboBox.Visible = true;
          break;
        case PanelMode.UserGroup:
          this.userGroupLookup.Visible = true;
          break;
        default:
          this.accountLookup.ShowEnabled = true;
          break;
      }
    }

    /// <summary>
    /// Re-runs on the text box's thread when needed. Writing Text raises TextChanged when the text
    /// actually changes, which OnFilterTextChanged ignores while isPopulating is true.
    /// </summary>
    private void SetFilterText(string value)
    {
      if (this.filterTextBox.InvokeRequired)
      {
        this.filterTextBox.Invoke(new Action<string>(this.SetFilterText), value);
        return;
      }

      this.filterTextBox.Text = value;
      this.dataFilter.SetSearchText(value);
      this.filterText = value;
    }

    /// <summary>
    /// Runs on thread-pool threads. Group expansion is saved before the rows are cleared and
    /// restored by RebuildGroups afterwards. Because load errors are caught and logged, IsLiveUpdating is
    /// always switched off again. In e-mail mode nothing is added while the search is incomplete.
    /// </summary>
    private void ReloadTable()
    {
      this.PositionStore.SaveGroupExpansion();
      this.PositionStore.ResetRows();
      this.PositionStore.IsLiveUpdating = true;

      try
      {
        // Empty balances are hidden when the session allows the TERMINAL_HTML function and shown
        // otherwise.
        this.showEmptyBalances = !global::Charting.UserSession.Current.IsFunctionAllowed("TERMINAL_HTML");
        List<Account> accounts = this.GetAccounts();
        // Modes not listed here add no rows; e-mail mode adds nothing while the filter's search is
        // incomplete.
        switch (this.CurrentPanelMode)
        {
          case PanelMode.UserEmail:
            if (!this.dataFilter.IsSearchIncomplete())
            {
              this.AddFilteredAccounts(this.dataFilter, accounts);
            }

            break;
          case PanelMode.AccountName:
          case PanelMode.UserLogin:
          case PanelMode.UserGroup:
            this.AddFilteredAccounts(this.dataFilter, accounts);
            break;
        }

        this.totalsDirty = true;
      }
      catch (Exception ex)
      {
        Utils.LogException(ex, "AssetBalancesPanel::ReloadTable");
        this.totalsDirty = true;
      }

      this.PositionStore.RebuildGroups(null);
      this.PositionStore.IsLiveUpdating = false;
      this.PositionStore.RequestRepaint();
    }

    /// <summary>
    /// Accounts that are not multi-asset get a row for every balance; multi-asset accounts skip
    /// empty balances unless showEmptyBalances is on.
    /// </summary>
    private void AddAccountRows(Account account)
    {
      foreach (AssetBalance balance in account.assetBalances.Values)
      {
        if (account.AccountType != AccountType.MultiAsset ||
            this.showEmptyBalances || !balance.IsEmpty)
        {
          this.PositionStore.GetOrCreateRow(new AccountRow(account,
            global::Charting.AppContext.Instance.GetSettings(), balance, balance.Asset));
        }
      }
    }

    /// <summary>
    /// Walks the visible rows of a snapshot of the table. The first non-null asset becomes the
    /// total's asset; a later row whose asset is a different object switches the total to the
    /// session's base asset and stops further comparing. Example: rows in A, A, B give base asset
    /// and UseAccountCurrency false; rows in null, A give asset A with UseAccountCurrency true; no
    /// visible rows give a null asset with UseAccountCurrency true.
    /// </summary>
    private void UpdateTotalCurrency()
    {
      bool useAccountCurrency = true;
      Asset assetToUse = null;

      AccountRow totalBusinessObject = this.PositionStore.Data as AccountRow;
      IEnumerable<TableRow> visibleBusinessObjects = this.PositionStore.Rows
        .ToList()
        .Where(row => row.Visible);
      List<AccountRow> updateList = new List<AccountRow>();

      foreach (TableRow row in visibleBusinessObjects)
      {
        if (row.Item is AccountRow item)
        {
          updateList.Add(item);
          if (useAccountCurrency)
          {
            if (assetToUse == null)
            {
              assetToUse = item.currentAssetBalance?.Asset;
            }
            else if (!ReferenceEquals(assetToUse, item.currentAssetBalance?.Asset))
            {
              useAccountCurrency = false;
              assetToUse = global::Charting.UserSession.Current.DCache.GetBaseAsset();
            }
          }
        }
      }

      // Every visible row gets the same flag as the total so the row amounts and the total use one
      // currency rule.
      updateList.ForEach(visibleItem => { visibleItem.UseAccountCurrency = useAccountCurrency; });

      totalBusinessObject.Asset = assetToUse;
      totalBusinessObject.UseAccountCurrency = useAccountCurrency;
    }

    /// <summary>
    /// Posts itself to the UI thread when needed. Base linking always happens, even while
    /// initializing; only the recording of group ids is skipped then.
    /// </summary>
    public override void AccountLinking_Out(List<Account> accounts)
    {
      if (ComboBoxHelper.UiThreadControl.InvokeRequired)
      {
        ComboBoxHelper.UiThreadControl.BeginInvoke(new Action(() => this.AccountLinking_Out(accounts)));
        return;
      }

      base.AccountLinking_Out(accounts);

      // When initializing the blotter, do not link this panel
      if (this.IsInitializing)
      {
        return;
      }

      // Selecting the "All" group is stored as the single id -1; otherwise the ids of the selected
      // groups are stored in selection order.
      this.selectedGroupIds = !this.userGroupLookup.SelectedItems.Any(group => group.GroupName == "All")
          ? new List<long>(this.userGroupLookup.SelectedItems.Select(group => group.GroupId))
          : new List<long> { -1 };
    }

    /// <summary>
    /// Loads the accounts from the session's account cache with the same flags the account lookup
    /// uses in PopulateFilters.
    /// </summary>
    protected virtual List<Account> GetAccounts()
    {
      return global::Charting.UserSession.Current.GetAccountCache().GetFilteredAccounts(true, true, false);
    }

    /// <inheritdoc />
    public override void ThemeChanged()
    {
      base.ThemeChanged();
      if (this.userGroupLookup != null)
      {
        this.userGroupLookup.ThemeChanged();
      }
      if (this.accountLookup != null)
      {
        this.accountLookup.ThemeChanged();
      }
      if (this.orderEntryButton != null)
      {
        this.orderEntryButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.menu.action_button_oe.png", false);
      }
      if (this.withdrawalButton != null)
      {
        this.withdrawalButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.menu.action_button_withdrawal.png", false);
      }
      if (this.transferButton != null)
      {
        this.transferButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.menu.action_button_transfer.png", false);
      }
      if (this.reportsButton != null)
      {
        this.reportsButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.menu.action_button_reports.png", false);
      }
      this.filterActiveImage = AppContext2.Instance.ThemeColors.GetBitmap("components.tables.16x16_icon_filter.png", false);
      if (this.phoneDealCheckControl != null)
      {
        this.phoneDealCheckControl.ThemeChanged();
      }
    }

    /// <inheritdoc />
    public override void Localize()
    {
      base.Localize();
      if (this.phoneDealCheckControl != null)
      {
        this.phoneDealCheckControl.ApplyLocalizedTexts();
      }
      this.accountLookup?.Localize();
      this.userGroupLookup?.Localize();
    }

    /// <inheritdoc />
    public override string PanelHeader => Charting.Localization2.Translate("panel.assetBalances");

    /// <inheritdoc />
    public override void destroy()
    {
      if (this.PositionStore != null)
      {
        this.PositionStore.AmountText = null;
        this.PositionStore.SelectionChanged -= this.OnTableSelectionChanged;
        this.PositionStore.FilterUpdated -= this.OnFilterUpdated;
      }
      if (this.phoneDealCheckControl != null)
      {
        this.phoneDealCheckControl.DetachEvents();
        this.phoneDealCheckControl = null;
      }
      base.destroy();
    }

    /// <inheritdoc />
    public override void RecalculateTotal()
    {
      base.RecalculateTotal();

      if (FeatureToggles.IsReportingPlugin())
      {
        this.recalculateTickCount++;
        if (this.recalculateTickCount % 6 == 0)
        {
          this.recalculateTickCount = 0;
        }
        else
        {
          return;
        }
      }

      // The dirty flag is cleared before the total is recomputed, so a change that arrives during
      // the recompute marks it dirty again for the next call.
      if (this.totalsDirty)
      {
        this.totalsDirty = false;
        this.UpdateTotalCurrency();
      }

      if (this.PositionStore != null)
      {
        this.PositionStore.UpdateAllItems(false);
      }
    }

    /// <summary>
    /// The main window's item timer: the rows RecalculateTotal marked take their accounts' values again.
    /// </summary>
    public override void UpdateItems()
    {
      this.PositionStore?.ProcessUpdates();
    }

    public override string ToString()
    {
      return "ASSET_BALANCES_PANEL";
    }

    /// <summary>
    /// Row keys are the account login, a colon and a balance: for multi-asset accounts one key per
    /// balance from its string form, for other accounts only the default balance's Id. Totals are
    /// marked dirty only when the total is not in account currency.
    /// </summary>
    private void OnAccountRemoved(TradeHistory.DataCache2 sender, Account acc)
    {
      if (this.PositionStore == null || acc == null)
      {
        return;
      }

      if (acc.AccountType == AccountType.MultiAsset)
      {
        foreach (AssetBalance assetBalance in acc.assetBalances.Values)
        {
          this.PositionStore.RemoveRow(acc.AccountLogin + ":" + assetBalance);
        }
      }
      else if (acc.assetBalanceDefault != null)
      {
        this.PositionStore.RemoveRow(acc.AccountLogin + ":" + acc.assetBalanceDefault.Id);
      }

      if (!this.IsTotalInAccountCurrency)
      {
        this.totalsDirty = true;
      }
    }

    /// <summary>
    /// In the reporting plugin, accounts hidden by the mode or a predefined filter get no rows.
    /// Existing rows are refreshed in place. When showEmptyBalances is off, empty balances of
    /// multi-asset accounts are skipped, as in AddAccountRows.
    /// </summary>
    protected virtual void MultiDataCache_OnAddAccountEvent(
      TradeHistory.DataCache2 sender,
      Account acc)
    {
      if (this.PositionStore == null || acc == null)
      {
        return;
      }

      if (FeatureToggles.IsReportingPlugin())
      {
        if (this.dataFilter.IsHiddenByMode(acc, false))
        {
          return;
        }

        if (this.dataFilter.IsHiddenByPredefinedFilter(acc, false))
        {
          return;
        }
      }

      foreach (AssetBalance assetBalance in acc.assetBalances.Values)
      {
        // The key has the same login:balance form that OnAccountRemoved uses for multi-asset
        // accounts, so an existing row is found and refreshed instead of being added twice.
        TableRow existingRowInfo = this.PositionStore.FindRow(acc.AccountLogin + ":" + assetBalance);

        if (existingRowInfo != null)
        {
          existingRowInfo.updateItem(existingRowInfo.Item);
        }
        else
        {
          if (acc.AccountType != AccountType.MultiAsset || this.showEmptyBalances || !assetBalance.IsEmpty)
          {
            this.PositionStore.GetOrCreateRow(new AccountRow(acc,
              global::Charting.AppContext.Instance.GetSettings(), assetBalance, assetBalance.Asset));
          }

          // A new balance marks the totals dirty only when the total currently uses account
          // currency.
          if (this.IsTotalInAccountCurrency)
          {
            this.totalsDirty = true;
          }
        }
      }
    }

    /// <summary>
    /// Each imported record whose description is "OK" counts as a success. Any other result is
    /// split on ';', empty pieces are dropped and each piece is translated, so "a;b" turns into
    /// "Ta. Tb. ". One message box per failing record shows its 1-based position in the list.
    /// </summary>
    private void OnImportAccountOperationsClick(object event_sender, EventArgs e)
    {
      try
      {
        AccountOperationsImportModel importModel = new AccountOperationsImportModel(new ImportFileSource());
        List<ImportAccountOperationItem> acctBalanceOperationRecs = TableImportForm<ImportAccountOperationItem>.ShowImportDialog(importModel);
        int successOpsCount = 0;
        for (int i = 0; i < acctBalanceOperationRecs.Count; i++)
        {
          ImportAccountOperationItem opRec = acctBalanceOperationRecs[i];
          string res = importModel.BuildImportDescription(opRec.Data);
          if (res == "OK")
          {
            successOpsCount++;
          }
          else
          {
            string[] errors = res.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder errorString = new StringBuilder();
            for (int j = 0; j < errors.Length; j++)
            {
              errorString.Append(Charting.Localization2.Translate(errors[j]) + ". ");
            }

            OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.ImportAccountOperations.ErrorInLine") + " " + (i + 1) + ": " + errorString, this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
          }
        }

        // A summary appears only when at least one record succeeded: the full-success text, or the
        // "n of m" form. Exceptions are logged and shown to the user.
        if (successOpsCount > 0)
        {
          if (successOpsCount == acctBalanceOperationRecs.Count)
          {
            OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.ImportAccountOperations.ImportSuccess"), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
          }
          else
          {
            OrderEntry2.AdvancedMessageBox.ShowWithFocus(string.Format("{0} {1} {2} {3}", successOpsCount, Charting.Localization2.Translate("screen.ImportAccountOperations.ImportOf"), acctBalanceOperationRecs.Count, Charting.Localization2.Translate("screen.ImportAccountOperations.AccountImportedSuccess")), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
          }
        }
      }
      catch (Exception ex)
      {
        Utils.LogException(ex, "AssetBalancesPanel::ImportAccountOperations");
        OrderEntry2.AdvancedMessageBox.ShowWithFocus(ex.Message, this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
      }
    }

    /// <inheritdoc />
    public override List<Account> GetLinkingAccount()
    {
      if (FeatureToggles.IsAppx())
      {
        return null;
      }

      switch (this.CurrentPanelMode)
      {
        case PanelMode.AccountName:
          return this.accountLookup.SelectedItems;
        case PanelMode.UserEmail:
          if (!this.IsEmailValid())
          {
            return null;
          }
          return global::Charting.UserSession.Current.GetAccountCache().GetAccountsByEmail(this.filterTextBox.Text);
        case PanelMode.UserLogin:
          if (ExtensionString.IsNullOrWhiteSpace(this.filterTextBox.Text))
          {
            return null;
          }
          return global::Charting.UserSession.Current.GetAccountCache().GetAccountsByUserLogin(this.filterTextBox.Text);
        case PanelMode.UserGroup:
          List<GroupItem> groupsToUse;
          // A group lookup with at most one item uses its default All item; selecting All links
          // the single All-accounts item, and otherwise the groups' accounts are joined with no
          // duplicate removal.
          if (this.userGroupLookup.Items.Count <= 1)
          {
            groupsToUse = new List<GroupItem>();
            groupsToUse.Add(this.userGroupLookup.DefaultAllItem);
          }
          else
          {
            groupsToUse = this.userGroupLookup.SelectedItems;
          }
          if (groupsToUse.Any(group => group.GroupName == "All"))
          {
            return new List<Account> { AccountLookup2.AllAccountItem };
          }

          return groupsToUse
            .SelectMany(group => global::Charting.UserSession.Current.GetAccountCache()
              .GetAccountsByGroup(group.GroupId))
            .ToList();
        default:
          return null;
      }
    }

    /// <inheritdoc />
    public override Account GetAccount()
    {
      ArrayList selectedRows = this.PositionStore.SelectedRows;
      if (selectedRows.Count > 0)
      {
        return ((AccountRow)selectedRows[0]).GetCurrentAccount();
      }

      return null;
    }

    /// <inheritdoc />
    public override List<ActionInfo> GetActions => this.actions;

    /// <inheritdoc />
    protected override void OnConnectToCore()
    {
      if (this.FeatureToggles != null)
      {
        global::Charting.UserSession.Current.GetAccountCache()
          .AccountAdded += new AccountEventHandler(this.MultiDataCache_OnAddAccountEvent);
        global::Charting.UserSession.Current.GetAccountCache()
          .AccountRemoved += new AccountEventHandler(this.OnAccountRemoved);

        global::Charting.UserSession.Current.AddConnectionStateHandler(new Action(this.UpdateAccountLinking));
      }
      ActionGate.StateUpdated += new Action(this.OnDataCacheRefresh);
      base.OnConnectToCore();
    }

    /// <inheritdoc />
    protected override void OnDisconnectFromCore()
    {
      if (this.FeatureToggles != null)
      {
        global::Charting.UserSession.Current.GetAccountCache()
          .AccountAdded -= new AccountEventHandler(this.MultiDataCache_OnAddAccountEvent);
        global::Charting.UserSession.Current.GetAccountCache()
          .AccountRemoved -= new AccountEventHandler(this.OnAccountRemoved);

        global::Charting.UserSession.Current.RemoveConnectionStateHandler(new Action(this.UpdateAccountLinking));
      }
      ActionGate.StateUpdated -= new Action(this.OnDataCacheRefresh);
      base.OnDisconnectFromCore();
    }

    /// <inheritdoc />
    public override void preparePopup()
    {
      try
      {
        base.preparePopup();

        ToolStripMenuItem item = this.GetMenuCommandById("panel.accounts.menu.ImportAccountOperations");
        item.Visible = global::Charting.UserSession.Current.DCache.Rules.isAllowedForMyUser("FUNCTION_FUNDING");
        item.Enabled = true;
        this.usersAdminSeparator.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN");
      }
      catch { }
    }

    /// <inheritdoc />
    public override ArrayList Properties
    {
      get
      {
        ArrayList properties = base.Properties;

        if (!FeatureToggles.IsReportingPlugin())
        {
          return properties;
        }

        if (this.dataFilter != null)
        {
          properties.AddRange(this.dataFilter.GetProperties());
        }

        switch (this.CurrentPanelMode)
        {
          case PanelMode.AccountName:
            if (this.accountLookup != null)
            {
              string selectedAccountsIds = !Account.IsAllLookupAccount(this.accountLookup.SelectedItems)
                ? SettingsSerializer.Serialize(this.accountLookup.SelectedItems.Select(acc => acc.AccountId).ToList())
                : string.Empty;
              properties.Add(new PropertyItem("selectedAccountsIds", selectedAccountsIds, 3, "property.hidden"));
            }

            break;
          case PanelMode.UserEmail:
          case PanelMode.UserLogin:
            properties.Add(new PropertyItem("selectedUserEmail", this.filterTextBox?.Text ?? string.Empty,
              3, "property.hidden"));
            properties.Add(new PropertyItem("selectedFilterType", this.filterTypeComboBox.SelectedIndex,
              0, "property.hidden"));
            break;
          case PanelMode.UserGroup:
            properties.Add(new PropertyItem("selectedUserGroup",
              this.userGroupLookup != null && this.selectedGroupIds != null
                ? string.Join(",", this.selectedGroupIds)
                : string.Empty, 3, "property.hidden"));
            break;
        }

        return properties;
      }
    }

    /// <summary>
    /// The toolbar is visible only in the reporting plugin, and the account buttons start disabled
    /// until a single row is selected.
    /// </summary>
    private void CreateToolBar()
    {
      this.toolBarPanel = new Panel()
      {
        Dock = DockStyle.Top,
        Height = 27
      };
      this.Controls.Add(this.toolBarPanel);

      this.buttonPanel = new ButtonPanel()
      {
        Dock = DockStyle.Fill,
        Spacing = 4
      };
      this.toolBarPanel.Controls.Add(this.buttonPanel);

      this.userGroupLookup = new UserGroupLookup();
      this.userGroupLookup.Margin = Padding.Empty;
      this.userGroupLookup.Width = 150;
      // Group selection allows several groups but never an empty selection; applying a selection
      // goes to OnUserGroupsSelected.
      this.userGroupLookup.SelectionApplied += this.OnUserGroupsSelected;
      this.userGroupLookup.AllowMultyFilterSaving = false;
      this.userGroupLookup.AllowMultySelect = true;
      this.userGroupLookup.AllowEmptySelection = false;
      this.userGroupLookup.AllowSearch = false;
      this.buttonPanel.Buttons.Add(this.userGroupLookup);

      this.accountLookup = new AccountLookup2();
      this.accountLookup.Margin = Padding.Empty;
      this.accountLookup.Width = 150;
      this.accountLookup.SelectionApplied += this.OnAccountsSelected;
      this.accountLookup.AllowMultyFilterSaving = true;
      this.accountLookup.AllowMultySelect = true;
      this.accountLookup.AllowSearch = false;
      this.accountLookup.ForceShow = true;
      this.buttonPanel.Buttons.Add(this.accountLookup);

      this.filterTextBox = new AdvancedTextBox();
      this.filterTextBox.MinimumSize = new Size(150, 21);
      this.filterTextBox.TextChanged += this.OnFilterTextChanged;
      this.buttonPanel.Buttons.Add(this.filterTextBox);

      this.filterTypeComboBox = new AdvancedComboBox();
      this.filterTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      this.filterTypeComboBox.DroppedDown = false;
      this.filterTypeComboBox.MaxDisplayedItems = 10;
      this.filterTypeComboBox.MaxDropDownWidth = 400;
      this.filterTypeComboBox.MinDropDownWidth = 20;
      this.filterTypeComboBox.Name = "filterTypeComboBox";
      this.filterTypeComboBox.SelectedIndex = -1;
      this.filterTypeComboBox.SelectedItem = null;
      this.filterTypeComboBox.Size = new Size(200, 21);
      // The combo is filled and its index set before SelectedIndexChanged is attached, so filling
      // it does not run OnFilterTypeChanged.
      this.FillFilterTypes();
      this.filterTypeComboBox.SelectedIndexChanged += this.OnFilterTypeChanged;
      this.buttonPanel.Buttons.Add(this.filterTypeComboBox);

      this.predefinedFiltersButton = this.CreateButton("panel.accounts.menu.PredefinedFilters");
      this.predefinedFiltersButton.Click += this.OnPredefinedFiltersClick;
      this.buttonPanel.Buttons.Add(this.predefinedFiltersButton);

      this.orderEntryButton = this.CreateButton("panel.accounts.menu.OrderEntry");
      this.orderEntryButton.Click += this.OnOrderEntryClick;
      this.buttonPanel.Buttons.Add(this.orderEntryButton);

      this.withdrawalButton = this.CreateButton("panel.accounts.menu.Withdrawal");
      this.withdrawalButton.Click += this.OnWithdrawalClick;
      this.buttonPanel.Buttons.Add(this.withdrawalButton);

      this.transferButton = this.CreateButton("panel.accounts.menu.Transfer");
      this.transferButton.Click += this.OnTransferClick;
      this.buttonPanel.Buttons.Add(this.transferButton);

      this.reportsButton = this.CreateButton("panel.accounts.menu.Reports");
      this.reportsButton.Click += this.OnReportsClick;
      this.buttonPanel.Buttons.Add(this.reportsButton);

      this.ShowToolBar = this.toolBarPanel.Visible = FeatureToggles.IsReportingPlugin();

      this.SetAccountButtonsEnabled(false);
    }

    /// <summary>
    /// Ignored unless the gate is enabled. Switches the mode, clears the text and forces a reload,
    /// because the old text belongs to the other filter type.
    /// </summary>
    private void OnFilterTypeChanged(object sender, EventArgs e)
    {
      if (!ActionGate.IsEnabled())
      {
        return;
      }

      this.DataFilter.SetMode(this.CurrentPanelMode);
      this.SetFilterText(null);
      this.ApplyPanelFilter(true);
    }

    /// <summary>
    /// Each item stores a number that CurrentPanelMode casts back to PanelMode, so login is stored
    /// as 2 and e-mail as 1. Index 1 selects e-mail and any other mode selects index 0, which is
    /// login.
    /// </summary>
    private void FillFilterTypes()
    {
      this.filterTypeComboBox.Items.Clear();

      this.filterTypeComboBox.Items.Add(new Utils.ComboItem(
        Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription(PanelMode.UserLogin)), 2));
      this.filterTypeComboBox.Items.Add(new Utils.ComboItem(
        Charting.Localization2.Translate(global::Core.Enums.EnumDescriptionExtensions.GetDescription(PanelMode.UserEmail)), 1));

      this.filterTypeComboBox.SelectedIndex =
        this.DataFilter.GetMode() switch
        {
          PanelMode.UserEmail => 1,
          PanelMode.UserLogin => 0,
          _ => 0
        };
    }

    private void OnPredefinedFiltersClick(object sender, EventArgs e)
    {
      PanelSettingsScreen.Show(this, Screens.DefaultPage.PredefinedFilters);
    }

    private void ApplyPanelFilter(bool forceRepopulate = false)
    {
      if (this.CurrentPanelMode == PanelMode.UserEmail)
      {
        bool isEmailValid = this.IsEmailValid();

        if (!isEmailValid && !this.lastEmailValid && !forceRepopulate)
        {
          return;
        }

        this.lastEmailValid = isEmailValid;
      }

      this.dataFilter.SetSearchText(this.filterTextBox.Text);
      this.dataFilter.SetMode(this.CurrentPanelMode);

      Task.Run(() => this.dataFilter.RefreshAsync());

      Task.Run(() => this.ReloadTable()).ContinueWith(t => { this.totalsDirty = true; });

      // With the gate enabled, the filter's accounts are linked only when no row is selected;
      // otherwise the All-accounts item is linked.
      if (ActionGate.IsEnabled())
      {
        List<Account> filteredAccounts = this.dataFilter.GetAccounts();

        if (this.PositionStore.SelectedRows.Count == 0)
        {
          this.AccountLinking_Out(filteredAccounts.ToList());
        }
      }
      else
      {
        this.AccountLinking_Out(new List<Account>() { AccountLookup2.AllAccountItem });
      }
    }

    /// <summary>
    /// Gets the current filter type based on the user selection.
    /// </summary>
    private PanelMode CurrentPanelMode
    {
      get
      {
        // Before CreateToolBar runs the combo is null, and any filter mode other than manual also
        // takes the mode from the gate.
        if (ActionGate.GetFilterMode() != FilterMode.Manual || this.filterTypeComboBox == null)
        {
          return this.DataFilter.GetMode();
        }

        // Case for when the user manualy selects the filter type
        return (PanelMode)((Utils.ComboItem)this.filterTypeComboBox.SelectedItem).value;
      }
    }

    /// <summary>
    /// Ignored while populating; user typing stores the text and applies the filter without forcing
    /// a reload.
    /// </summary>
    private void OnFilterTextChanged(object sender, EventArgs e)
    {
      if (this.isPopulating)
      {
        return;
      }

      this.filterText = this.filterTextBox.Text;
      this.ApplyPanelFilter(false);
    }

    private bool IsEmailValid()
    {
      return Regex.IsMatch(this.filterTextBox.Text, @".+\@.+\..+");
    }

    private AdvancedButton CreateButton(string localizationKey)
    {
      return new AdvancedButton()
      {
        Text = Charting.Localization2.Translate(localizationKey),
        AutoSize = true,
        TextAlign = ContentAlignment.MiddleRight,
        MinimumSize = new Size(0, 21),
        Padding = new Padding(20, 0, 0, 0),
        Style = AdvancedButtonStyle.Link
      };
    }

    /// <summary>
    /// All four account actions are enabled or disabled together.
    /// </summary>
    private void SetAccountButtonsEnabled(bool oneAccountSelected)
    {
      this.reportsButton.Enabled = oneAccountSelected;
      this.withdrawalButton.Enabled = oneAccountSelected;
      this.transferButton.Enabled = oneAccountSelected;
      this.orderEntryButton.Enabled = oneAccountSelected;
    }

    public void OnReportsClick(object sender, EventArgs evargs)
    {
      this.OpenReports();
    }

    /// <summary>
    /// Selected logins are joined with commas and the trailing comma is trimmed, so two rows give
    /// "L1,L2". The reporting plugin opens a new report panel; otherwise the report opens for those
    /// users.
    /// </summary>
    private void OpenReports()
    {
      ArrayList datas = this.PositionStore.SelectedRows;

      if (datas == null || datas.Count == 0)
      {
        return;
      }

      string logins = "";
      foreach (AccountRow blotterBusinessObject in datas)
      {
        logins += blotterBusinessObject.GetCurrentAccount().AccountLogin + ",";
      }

      if (logins.Length > 0)
      {
        logins = logins.Substring(0, logins.Length - 1);
      }

      if (FeatureToggles.IsReportingPlugin())
      {
        ReportPanel.OpenNewReportPanel(logins);
        return;
      }

      ReportPanel.ShowReportForUser(null, logins);
    }

    /// <summary>
    /// Ignored while populating. After the reload finishes, the accounts of the chosen groups, or
    /// the All item, are linked when no row is selected; AccountLinking_Out moves itself to the UI
    /// thread, so it can be called from this thread-pool continuation.
    /// </summary>
    private void OnUserGroupsSelected(List<GroupItem> userGroups)
    {
      if (this.isPopulating)
      {
        return;
      }

      this.RefreshSelectedGroupsAsync();

      Task.Run(() => this.ReloadTable()).ContinueWith(t =>
      {
        List<Account> accounts = !userGroups.Any(group => group.GroupName == "All")
          ? userGroups.SelectMany(group => global::Charting.UserSession.Current.GetAccountCache().GetAccountsByGroup(group.GroupId)).ToList()
          : new List<Account> { AccountLookup2.AllAccountItem };

        if (this.PositionStore.SelectedRows.Count == 0)
        {
          this.AccountLinking_Out(accounts);
        }

        this.totalsDirty = true;
      });
    }

    /// <summary>
    /// With the gate enabled, only the first asset-balance panel of the active workspace reacts and
    /// reloads through the filter. Otherwise the table is filtered by conditions built from the
    /// chosen accounts, and a lookup with at most one item uses its default All item.
    /// </summary>
    private void OnAccountsSelected(List<Account> accounts)
    {
      if (ActionGate.IsEnabled())
      {
        if (this.isPopulating || GetActivePanel() != this)
        {
          return;
        }

        this.ApplyPanelFilter(false);
        return;
      }

      List<Account> accountsToUse = this.accountLookup.Items.Count > 1 ? this.accountLookup.SelectedItems : this.accountLookup.DefaultAllItem.ToList();
      List<Condition2> filters = this.BuildAccountFilters(accountsToUse, 1);
      this.PositionStore.ApplyFilter(filters, false, true);
      if (this.PositionStore.SelectedRows.Count == 0)
      {
        this.AccountLinking_Out(this.accountLookup.SelectedItems);
      }
    }

    /// <summary>
    /// Order entry opens only when the session allows trading.
    /// </summary>
    public void OnOrderEntryClick(object sender, EventArgs evArgs)
    {
      if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING"))
      {
        return;
      }

      this.showOrder(sender, evArgs);
    }

    /// <summary>
    /// An account is passed only when exactly one row is selected; otherwise the transfer screen
    /// gets null.
    /// </summary>
    private void OnTransferClick(object sender, EventArgs e)
    {
      Account account = null;
      if (this.PositionStore.SelectedTableRows.Count == 1)
      {
        account = (this.PositionStore.SelectedTableRows[0].Item as AccountRow).GetCurrentAccount();
      }

      TransferForm.ShowTransferScreen(account);
    }

    /// <summary>
    /// Nothing happens without a withdrawal URL. A value without "http" opens the in-app form with
    /// the selected account and balance, both null unless exactly one row is selected; otherwise
    /// the URL opens in a browser panel.
    /// </summary>
    private void OnWithdrawalClick(object sender, EventArgs e)
    {
      if (Charting.ActiveTradeManager.WithdrawUrl != null)
      {
        if (!Charting.ActiveTradeManager.WithdrawUrl.Contains("http"))
        {
          Account account = null;
          AssetBalance assetBalance = null;
          if (this.PositionStore.SelectedTableRows.Count == 1)
          {
            AccountRow row = this.PositionStore.SelectedTableRows[0].Item as AccountRow;
            account = row.GetCurrentAccount();
            assetBalance = row.currentAssetBalance;
          }

          WithdrawalOperationForm.ShowWindow(account, assetBalance);
          return;
        }

        BrowserPanel.OpenUrl(Charting.ActiveTradeManager.WithdrawUrl);
      }
    }

    /// <summary>
    /// Selecting the All group sends the single id -1 to the filter before the refresh is awaited.
    /// </summary>
    internal async Task RefreshSelectedGroupsAsync()
    {
      ConcurrentBag<long> groupsToUse;
      if (!this.userGroupLookup.SelectedItems.Any(group => group.GroupName == "All"))
      {
        groupsToUse = new ConcurrentBag<long>(this.userGroupLookup.SelectedItems.Select(group => group.GroupId));
      }
      else
      {
        groupsToUse = new ConcurrentBag<long>();
        groupsToUse.Add(-1);
      }

      this.dataFilter.SetGroupIds(groupsToUse);
      await this.dataFilter.RefreshAsync();
    }

    /// <summary>
    /// Returns the first asset-balance panel found in the first active workspace that has one, or
    /// null when no active workspace holds such a panel.
    /// </summary>
    internal static AssetBalancesPanel GetActivePanel()
    {
      AssetBalancesPanel activePanel = null;
      for (int i = 0; i < TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces.Count; i++)
      {
        if (TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces[i].IsActive)
        {
          for (int j = 0; j < TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces[i].Panels.Count; j++)
          {
            if (TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces[i].Panels[j] is AssetBalancesPanel panel)
            {
              activePanel = panel;
              break;
            }
          }

          if (activePanel != null)
          {
            break;
          }
        }
      }

      return activePanel;
    }

    /// <summary>
    /// Only panels in the active workspace respond. Group mode repeats the group-selection path;
    /// every other mode forces a full reload.
    /// </summary>
    internal void OnDataCacheRefresh()
    {
      if (!TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.Panels.Contains(this))
      {
        return;
      }

      this.DataFilter.SetMode(this.CurrentPanelMode);
      if (this.CurrentPanelMode == PanelMode.UserGroup)
      {
        this.OnUserGroupsSelected(this.userGroupLookup.SelectedItems);
        return;
      }

      this.ApplyPanelFilter(true);
    }

    internal void ResetFilterData()
    {
      this.dataFilter.Reset();
    }

    /// <summary>
    /// Only used in the reporting plugin, and posted to the UI thread when needed. A connected
    /// session links this panel and turns on global account linking; a disconnected one unlinks
    /// only this panel and leaves the global flag as it is. Exceptions are swallowed.
    /// </summary>
    private void UpdateAccountLinking()
    {
      if (!FeatureToggles.IsReportingPlugin())
      {
        return;
      }

      try
      {
        if (ComboBoxHelper.UiThreadControl.InvokeRequired)
        {
          ComboBoxHelper.UiThreadControl.BeginInvoke(new Action(() => this.UpdateAccountLinking()));
          return;
        }

        if (global::Charting.UserSession.Current.IsConnected)
        {
          this.IsAccountLinked = true;
          AccountDetailsPanel.IsAccountLinking = true;
        }
        else
        {
          this.IsAccountLinked = false;
        }
      }
      catch { }
    }

    /// <summary>
    /// The predefined-filters button shows the filter icon while any filter is active and no image
    /// otherwise.
    /// </summary>
    private void OnActiveFiltersChanged(bool anyActiveFilters)
    {
      this.predefinedFiltersButton.Image = anyActiveFilters ? this.filterActiveImage : null;
    }

    private List<Account> GetSelectedLookupAccounts()
    {
      return this.accountLookup.SelectedItems;
    }

    /// <summary>
    /// An address that fails IsEmailValid gives an empty list instead of a cache lookup.
    /// </summary>
    private List<Account> GetAccountsByEmail()
    {
      if (!this.IsEmailValid())
      {
        return new List<Account>();
      }

      return global::Charting.UserSession.Current.GetAccountCache().GetAccountsByEmail(this.filterTextBox.Text);
    }

    /// <summary>
    /// Blank login text gives an empty list instead of a cache lookup.
    /// </summary>
    private List<Account> GetAccountsByUserLogin()
    {
      if (ExtensionString.IsNullOrWhiteSpace(this.filterTextBox.Text))
      {
        return new List<Account>();
      }

      return global::Charting.UserSession.Current.GetAccountCache().GetAccountsByUserLogin(this.filterTextBox.Text);
    }

    /// <summary>
    /// A selection containing the All group gives the single All-accounts item; otherwise the
    /// accounts of each selected group are joined.
    /// </summary>
    private List<Account> GetAccountsByGroups()
    {
      if (!this.userGroupLookup.SelectedItems.Any(group => group.GroupName == "All"))
      {
        return this.userGroupLookup.SelectedItems
          .SelectMany(group => global::Charting.UserSession.Current.GetAccountCache().GetAccountsByGroup(group.GroupId))
          .ToList();
      }

      return new List<Account>() { AccountLookup2.AllAccountItem };
    }

    /// <summary>
    /// An account gets rows only when neither the mode nor a predefined filter of the given gate
    /// hides it.
    /// </summary>
    private void AddFilteredAccounts(ActionGate filterDataProvider, List<Account> accounts)
    {
      foreach (Account account in accounts)
      {
        if (!filterDataProvider.IsHiddenByMode(account, true) && !filterDataProvider.IsHiddenByPredefinedFilter(account, true))
        {
          this.AddAccountRows(account);
        }
      }
    }
  }
}
