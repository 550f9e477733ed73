/*
 * Shows one grid row per asset balance of each account. The rows are narrowed by whichever toolbar
 * filter FilterDataProvider reports: the accounts combo, an email text box or the user-group
 * picker. The constructor runs jbInit, which builds the context menu, the table, the search
 * toolbar and the bottom action strip. OnConnectToCore subscribes to cache events for added
 * accounts, balance changes, filter changes and user settings, and OnDisconnectFromCore removes
 * the same handlers. populate runs PopulateBalance on a worker thread, and the PopulateData refill
 * it can start clears the table and adds rows again. Selection changes announce accounts to linked
 * panels and enable the action buttons. The totalNeedsToBeRecalculated flag is raised by data and
 * filter handlers and consumed by RecalculateTotal.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Accounting;
using ActionMenu;
using App.AccountDetailsWidgets;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Common;
using Dialogs;
using Filtering;
using Funding;
using Grid;
using Hosting;
using Model;
using Panels;
using PanelStates;
using Preferences;
using Trading.Shell;
using Ui;
using UserManagement;
using Workspace;

namespace Positions
{
    /// <summary>
    /// Окно, отражающее актуальные остатки по счетам
    /// </summary>
    [ScreenName("AssetBalancesPanel")]
    public class AssetBalancesPanel : PanelBase
    {
        /// <summary>
        /// Its visibility is set in preparePopup from the FUNCTION_USERSADMIN permission.
        /// </summary>
        private ToolStripSeparator webSeparatorCommand = new ToolStripSeparator();
        /// <summary>
        /// Group codes of the last user-group selection, with the single value -1 standing for an
        /// "All" selection. Properties saves it as a comma-joined string, callBack restores it, and
        /// SetFilterControlText uses it to reselect groups after the picker is refilled.
        /// </summary>
        private List<long> selectedUserGroupId = new List<long>();
        /// <summary>
        /// Raised by population, row filtering and account or balance events, and cleared by
        /// RecalculateTotal when it reruns setTotalRowUseAccountCurrency. It starts true so the
        /// first total pass decides the total currency.
        /// </summary>
        private bool totalNeedsToBeRecalculated = true;
        /// <summary>
        /// Row without a data source, passed to table.Initialize so the table can take its column
        /// set from it.
        /// </summary>
        private AssetBalanceRow templateRow = new AssetBalanceRow((RowSource)null);
        /// <summary>
        /// Recomputed on each PopulateData run. It only affects COMMOD_DEAL accounts, whose empty
        /// balances are skipped when it is false.
        /// </summary>
        private bool showEmptyBalances = true;
        private ActionControl pnlActionControl;
        /// <summary>
        /// Account of the single selected row, or null when zero or several rows are selected.
        /// onOneRowSelected compares against it so that selecting another balance of the same
        /// account does not announce the account again.
        /// </summary>
        private Account currentAccountInfo;
        /// <summary>
        /// Whether the email text matched IsEmail at the last refresh. It lets the first edit that
        /// makes the text invalid still refresh the filter once, while later invalid edits are
        /// skipped.
        /// </summary>
        private bool lastEmailValid;
        private Panel panelSearchControl;
        private ActionToolBar toolBar;
        private UserGroupControl userGroupControl;
        private AccountsControl accountsControl;
        private AdvancedButton pnlOrderEntry;
        private AdvancedButton pnlWithdrawal;
        private AdvancedButton pnlTransfer;
        private AdvancedButton pnlReports;
        private AdvancedTextBox emailControl;
        /// <summary>
        /// True while PopulateBalance refills the controls after the cache is ready.
        /// accountsControl_SelectionChanged ignores selection events under filtering while it is
        /// set.
        /// </summary>
        private bool populating;
        /// <summary>
        /// Counts RecalculateTotal calls for phone dealer agents, so that only every sixth call
        /// goes past the base recalculation.
        /// </summary>
        private int fillTableInteruptCounter;
        private List<PanelAction> actions;

        public AssetBalancesPanel(Ui.AppContext application)
            : base(application)
        {
            // jbInit must build the table and the controls before UpdatePanelName and Localize
            // run, because Localize reaches pnlActionControl. isLoaded is set only after the
            // build.
            this.StartPosition = FormStartPosition.Manual;
            jbInit();
            UpdatePanelName();
            isLoaded = true;
            IS_PHONE_DEALER_AGENT = Session.IsPhoneDealerAgent();
            Localize();
            // минимальный размер окна
            SetMinimumSize(794, 350);
            FinishInitialization();
        }

        private bool TotalUsesAccountCurrency
        {
            // Reads the flag from the table's first item, which setTotalRowUseAccountCurrency
            // updates together with every visible row. It is false when there is no table, no
            // first item, or a first item that is not an AssetBalanceRow.
            get
            {
                var l = table?.FirstItem as AssetBalanceRow;
                return l != null && l.UseAccountCurrency;
            }
        }

        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // For phone dealer agents the search panel follows the value and base.ShowToolBar
                // is updated. For everyone else the search panel is hidden and the base value is
                // left unchanged, so the getter keeps returning the old value.
                if (Session.IsPhoneDealerAgent())
                {
                    panelSearchControl.Visible = base.ShowToolBar = value;
                    return;
                }
                panelSearchControl.Visible = false;
            }
        }

        /// <summary>
        /// Событие срабатывает потоком сразу после подключения окна к MultiDataCache
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            // The user-group picker in the action strip is shown only when both the phone dealer
            // and the users-admin permissions are granted.
            if (pnlActionControl != null && Context != null)
            {
                pnlActionControl.ShowUserGroups =
                    Context.Cache.IsAllowed("FUNCTION_PHONEDEALER") &&
                    Context.Cache.IsAllowedForAccount("FUNCTION_USERSADMIN", null);
            }
            if (table == null)
            {
                return;
            }
            // A source-less row supplies the default column parameters. Hidden is copied column by
            // column only when the table has exactly as many columns as the row reports, so a
            // table with a different column layout is left as it is.
            var dummy = new AssetBalanceRow((RowSource)null);
            var columnsCnt = dummy.ColumnCount();
            var routingTableColumnCount = table.tableColumns.Count;
            if (routingTableColumnCount == columnsCnt)
            {
                for (var i = 0; i < columnsCnt; i++)
                {
                    var colProps = dummy.GetColumnParams(i);
                    table.tableColumns[i].Hidden = colProps.Hidden;
                }
            }
        }

        /// <summary>
        /// Инициализация основной части окна 
        /// </summary>
        public override void jbInit()
        {
            // The menu is rebuilt with the import command alone. Its Tag holds the localization
            // key, and preparePopup uses that key to find the item again through
            // GetMenuCommandById.
            appContextMenu.Items.Clear();
            commandFundingOperations = new ToolStripMenuItem(LocalizationManager.GetString("panel.accounts.menu.ImportAccountOperations"));
            commandFundingOperations.Click += SetTransactions_Click;
            commandFundingOperations.Tag = "panel.accounts.menu.ImportAccountOperations";
            appContextMenu.Items.Add(commandFundingOperations);
            // The command is enabled only when the preferences data is already loaded and grants
            // FUNCTION_FUNDING. Otherwise it starts disabled, and preparePopup sets it enabled
            // each time the popup opens.
            if (Application != null && Application.Cache != null && Application.Cache.DCache != null && Application.Cache.DCache.GetDBPreferencesData() != null)
            { 
                commandFundingOperations.Enabled = Application.Cache.DCache.GetDBPreferencesData().isAllowedForMyUser("FUNCTION_FUNDING");
            }else{
                commandFundingOperations.Enabled = false;
            }
            SetToolControls(true);
            // The Fill-docked table is added before the Top search panel, and the Bottom action
            // strip is sent to the back. WinForms docks controls from the back of the z-order
            // first, so both strips take their edges before the table fills the space left.
            table = new AdvancedTable();
            table.Initialize(templateRow, this);
            table.AllowSorting = true;
            table.Dock = DockStyle.Fill;
            table.AllowGrouping = true;
            table.AllowTotal = true;
            table.ShowGridLines = true;
            table.RowContextMenu = appContextMenu;
            table.AmountTextProvider = SetAmountText;
            table.SelectionChanged += table_SelectionChanged;
            table.RowsFiltered += Table_RowsFiltered;

            this.Controls.Add(table);
            InitSearchPanel();
            // Applies the current order-ticket linking setting once the table exists. Later
            // changes arrive through the subscription made in OnConnectToCore.
            OnUserSettingsChanged();
            
            // Phone dealer agents get a pin column with pin shading in the grid.
            if (Session.IsPhoneDealerAgent())
            {
                table.PinShadow = PinShadowType.Pin;
                table.ShowPinColumn = true;
            }

            // The columns tested by ColumnId stay visible. Every other column is hidden and given
            // a display index counting up from 40 in table order, so the first hidden column gets
            // 40, the next 41, and so on, placing them after the visible ones.
            int cntHidden = 40;
            foreach (AdvancedTableColumn column in table.tableColumns)
            {
                if (column.ColumnId == 1 ||
				    column.ColumnId == 64 ||
				    column.ColumnId == 2 ||
				    column.ColumnId == 66 ||
				    column.ColumnId == 20 ||
				    column.ColumnId == 32 ||
				    column.ColumnId == 33 ||
				    column.ColumnId == 67 ||
				    column.ColumnId == 24 || 
				    column.ColumnId == 42)
                {
                    column.Visible = true;
                }
                else
                {
                    column.Visible = false;
                    column.DisplayIndex = cntHidden++;
                }
            }
            // These explicit positions, indexed by position in tableColumns, replace the
            // sequential indexes given above. ApplyDisplayOrder then applies the whole order and
            // RefreshColumns redraws the columns.
            table.tableColumns[1].DisplayIndex = 0;  
            table.tableColumns[64].DisplayIndex = 1;
            table.tableColumns[65].DisplayIndex = 2;
            table.tableColumns[2].DisplayIndex = 6; 
            table.tableColumns[20].DisplayIndex = 8; 
            table.tableColumns[42].DisplayIndex = 9; 
            table.tableColumns[66].DisplayIndex = 10; 
            table.tableColumns[32].DisplayIndex = 11; 
            table.tableColumns[33].DisplayIndex = 12; 
            table.tableColumns[67].DisplayIndex = 21; 
            table.tableColumns[24].DisplayIndex = 22; 
            table.tableColumns[69].DisplayIndex = 23; 
            table.tableColumns[70].DisplayIndex = 24; 
            
            // This column is marked Hidden separately from the Visible pass above.
            table.tableColumns[100].Hidden = true;
            table.ApplyDisplayOrder();
            table.RefreshColumns();
            // The base initialization runs only after the table is fully configured.
            base.jbInit();

            pnlActionControl = new ActionControl();
            pnlActionControl.Dock = DockStyle.Bottom;
            pnlActionControl.Height = 30;
            this.Controls.Add(pnlActionControl);
            pnlActionControl.SendToBack();

            // Context can still be null during construction. ReInitialize repeats this permission
            // check once the panel is connected.
            if (Context != null)
            {
                pnlActionControl.ShowUserGroups = Context.Cache.IsAllowed("FUNCTION_PHONEDEALER") &&
                                                  Context.Cache.IsAllowedForAccount("FUNCTION_USERSADMIN", null);
            }

            ProcessHotkeysMenu();

            HelpTopic = "accountsPanel.helpIndex";
            ThemeChanged();

            // Only phone dealer agents bind the search control to the toolbar panel. Other users
            // get it without a host panel.
            if (Session.IsPhoneDealerAgent())
                InitializeSearchControl(table, panelSearchControl);
            else
                InitializeSearchControl(table, null);
        }

        /// <summary>
        /// Изменилось выделение строк
        /// </summary>
        /// <param name="sender">панель</param>
        /// <param name="e">аргументы события</param>
        private void table_SelectionChanged(object sender, EventArgs e)
        {
            // Exactly one selected row goes to onOneRowSelected. No selection or several rows go
            // to onZeroOrMoreThanOneRowsSelected.
            if (table != null && table.SelectedItems.Count == 1)
            {
                onOneRowSelected();
                return;
            }

            onZeroOrMoreThanOneRowsSelected();
        }

        /// <summary>
        /// Determines the selected accounts.
        /// </summary>
        /// <returns>The accounts.</returns>
        private List<Account> GetAccountsFilteredByToolbarControls()
        {
            // While a single row is marked as selected, the accounts combo selection is returned
            // whatever the filter mode. onZeroOrMoreThanOneRowsSelected calls this method before
            // it clears currentAccountInfo, so a deselection right after a single selection also
            // takes this branch.
            if (currentAccountInfo != null)
            {
                return GetSelectedAccounts();
            }
            
            // Filtering states other than the three handled below leave this list empty.
            var acctsByUserRadio = new List<Account>() { };

            switch (FilterDataProvider.AccountsFiltering())
            {
                case FilteringState.FilteringByAccounts:
                    acctsByUserRadio = GetSelectedAccounts();
                    break;
                case FilteringState.FilteringByEmail:
                    acctsByUserRadio = GetEmailFilteredAccounts();
                    break;
                case FilteringState.FilteringByUserGroup:
                    acctsByUserRadio = GetGroupFilteredAccounts();   
                    break;
            }
            
            return acctsByUserRadio;
        }

        /// <summary>
        /// Нет выделенной строки
        /// </summary>
        private void onZeroOrMoreThanOneRowsSelected()
        {
            // Only phone dealer agents with an empty selection announce the toolbar-filtered
            // accounts. A multi-row selection announces nothing.
            if (Session.IsPhoneDealerAgent() && table != null && table.SelectedItems.Count == 0)
            {
                AccountLinking_Out(GetAccountsFilteredByToolbarControls());
            }
            
            // With zero or several rows selected, every action button is disabled and the
            // remembered account is dropped.
            SetReportsButtonsEnabled(false);
            currentAccountInfo = null;
        }

        /// <summary>
        /// Выделена строка
        /// </summary>
        private void onOneRowSelected()
        {
            // A selected item that is not an AssetBalanceRow, or a row without an account, gives
            // null. In that case nothing is announced and currentAccountInfo becomes null.
            Account acc = (table.SelectedItems[0] as AssetBalanceRow)?.Account;
            
            if (acc != null)
            {
                if (pnlActionControl != null)
                {
                    pnlActionControl.SelectedAccounts = acc.ToList();
                }

                // Accounts are compared by reference, so moving between two balance rows of the
                // same account does not announce it again.
                if (currentAccountInfo != acc)
                {
                    AccountLinking_Out(acc.ToList());
                }
            }
            
            // The action buttons are enabled only for phone dealer agents.
            if (Session.IsPhoneDealerAgent() && table.SelectedItems.Count == 1)
            {
                SetReportsButtonsEnabled(true);
            }
            currentAccountInfo = acc;
        }
        
        /// <summary>
        /// Recalculates the total row.
        /// </summary>
        private void Table_RowsFiltered(AdvancedTable arg1, List<TableRowKey> arg2, bool arg3)
        {
            // Only the flag is set here. The currency decision for the total row is made later in
            // RecalculateTotal.
            totalNeedsToBeRecalculated = true;
        }

        /// <summary>
        /// Загружает данные в таблицу
        /// </summary>
        public override async void populate()
        {
            // In email mode isPopulating is left as it is during the load. In the other modes it
            // is true around the await, so AccountLinking_Out skips saving group ids while rows
            // are reloaded.
            if (FilterDataProvider.AccountsFiltering() == FilteringState.FilteringByEmail)
            {
                await AccountsPopulate();
                return;
            }
            
            isPopulating = true;
            // AccountsPopulate catches its own exceptions, so the task completes normally and
            // isPopulating is reset even when loading fails.
            await AccountsPopulate();
            isPopulating = false; 
        }
        
        /// <summary>
        /// PopulateBalance runs on the thread pool, and its exceptions are logged instead of
        /// reaching populate.
        /// </summary>
        private Task AccountsPopulate() => Task.Run(() =>
        {
            try
            {
                PopulateBalance();
            }
            catch (Exception pE)
            {
                Utils.ExceptionLog(pE, "AccountsPanel::Populate");
            }
        });

        /// <summary>
        /// Создает и заполняет таблицу балансов 
        /// </summary>
        private void PopulateBalance()
        {
            // PrepareAccountFiltering marshals itself to the UI thread, so the right filter
            // control is shown before any data is read.
            PrepareAccountFiltering();
            // A panel that is not connected only clears its table.
            if (CurrentMode != PanelMode.Connected)
            {
                if (table != null) table.ClearTable();
                return;
            }
            
            var multiDataCache = Ui.AppContext.GetInstance().Cache;
            // While the cache is not ready nothing is loaded, the table keeps its rows and
            // populating stays false.
            if (!multiDataCache.IsReady())
            {
                return;
            }

            populating = true;
            base.populate();
            if (pnlActionControl != null) pnlActionControl.UpdateUserGroups();
            // Depending on the filter mode, this refills the filter control and can start the
            // table refill.
            SetFilterControlText(multiDataCache);
            
            // In Smart terminal mode with order-ticket linking on, the row of the globally linked
            // account is selected again. Only the first row of that account is selected.
            if (Session.GetTerminalMode() == TerminalMode.Smart &&
                PanelSettings.LinkWithOrderTicket)
            {
                var selectedAccount = EventHub.Instance.Linking.SelectedAccount;
                if (selectedAccount != null)
                {
                    var row = table.Rows.FirstOrDefault(r => r.Item is AssetBalanceRow l && l.Account == selectedAccount);
                    if (row != null)
                    {
                        table.SelectRow(row);
                    }
                }
            }

            populating = false;
        }

        private void SetFilterControlText(MultiDataCache multiDataCache)
        {
            switch (FilterDataProvider.AccountsFiltering())
            {
                // In accounts mode, PopulateData is started on its own task while the combo list
                // is refilled on this thread, so the two run at the same time.
                case FilteringState.FilteringByAccounts:
                    if (accountsControl != null)
                    {
                        Task.Run(PopulateData);
                        var accounts = multiDataCache.GetAccountInfoData().GetAccounts(true, true, false);
                        accountsControl.SetComboItemsList(accounts, true, AccountsControl.AllAccountsItem, true);
                    }
                    break;
                // The email text is cleared and a refresh is forced past the validity guard. The
                // search text becomes empty, so PopulateData adds no rows in email mode.
                case FilteringState.FilteringByEmail:
                    ClearEmailControl();
                    RefreshIfEmailControlIsPopulated(true);
                    break;
                // The group list is refilled, and the stored ids are selected again unless they
                // hold only -1. For example, {-1} selects nothing here, while {5, -1} selects the
                // group whose code is 5.
                case FilteringState.FilteringByUserGroup:
                    if (userGroupControl != null)
                    {
                        var groups = multiDataCache.DCache.GetUserGroupData().GetUserGroups();
                        userGroupControl.SetComboItemsList(groups, true, null, true);
                        
                        var hasGroups = selectedUserGroupId.Any(groupId => groupId != -1);
                        if (hasGroups)
                        {
                            var userGroupList = groups.Where(x => selectedUserGroupId.Contains(x.GetGroupCode())).ToList(); 
                            userGroupControl.SelectedItems = userGroupList;
                        }
                    }
                    break;
            }
        }

        private void PrepareAccountFiltering()
        {
            // The method runs again synchronously on the UI thread when called from a worker, such
            // as PopulateBalance.
            if (InvokeRequired)
            {
                Invoke(new Action(PrepareAccountFiltering));
                return;
            }

            // All three filter controls are hidden before exactly one is shown. The default branch
            // covers accounts mode and any state not listed.
            accountsControl.Visible = userGroupControl.Visible = emailControl.Visible = false;
            switch (FilterDataProvider.AccountsFiltering())
            {
                case FilteringState.FilteringByEmail:
                    emailControl.Visible = true;
                    break;
                case FilteringState.FilteringByUserGroup:
                    userGroupControl.Visible = true;
                    break;
                default:
                    accountsControl.Visible = true;
                    break;
            }
        }

        private void ClearEmailControl()
        {
            // Text is set on the control's own thread, because SetFilterControlText runs on a
            // worker.
            if (emailControl.InvokeRequired)
            {
                emailControl.Invoke(new Action(ClearEmailControl));
                return;
            }

            emailControl.Text = string.Empty;
        }
        
        /// <summary>
        /// Заполняет данные в таблице
        /// </summary>
        private void PopulateData()
        {
            table.ClearRows(); //Очищает строки в таблице
            table.ClearTable(); //Очищает таблицу
            table.SuspendCallbacks = true; //Удаление колбэков для предотвращения дублирования сигналов об изменении состояния
            try
            {
                // Recomputed on every refill from the TERMINAL_HTML permission.
                showEmptyBalances = !Context.Cache.IsAllowed("TERMINAL_HTML");
                var filterDataProvider = Context.Cache.GetFilterDataProvider();
                var accounts = GetAccounts();
                var filteringState = FilterDataProvider.AccountsFiltering(); 

                // Accounts mode adds every account from GetAccounts without asking the filter
                // provider. The narrowing by the combo is done by table filtering in
                // accountsControl_SelectionChanged.
                switch (filteringState)
                {
                    case FilteringState.FilteringByAccounts:
                        foreach (var tempAccount in accounts)
                        {
                            PopulateAccount(tempAccount);
                        }
                        break;
                    case FilteringState.FilteringByEmail:
                        // An empty email search adds no rows, so the table stays empty until an
                        // address is entered.
                        if (filterDataProvider.IsSearchEmpty())
                        {
                            break;
                        }
                        PopulateAccounts(filterDataProvider, accounts);
                        break;
                    case FilteringState.FilteringByUserGroup:
                        PopulateAccounts(filterDataProvider, accounts);
                        break;
                }
                
                // Set only when filling succeeded. After an exception the catch below logs it, and
                // the steps after it still run.
                totalNeedsToBeRecalculated = true;
            }
            catch (Exception ex)
            {
                Utils.ExceptionLog(ex, "AssetBalancesPanel::PopulateData");
            }

            // Runs even after a failure, so callbacks are resumed and the totals are computed over
            // whatever rows were added.
            table.RestoreSelection(null);
            table.SuspendCallbacks = false; // возобновление работы колбэеков
            table.RecalculateTotals(); // пересчет итогов
        }

        /// <summary>
        /// Fills the table.
        /// </summary>
        private void PopulateAccount(Account account)
        {
            foreach (var assetBalance in account.assetBalances.Values)
            {
                // Every balance of a non-COMMOD_DEAL account gets a row. For a COMMOD_DEAL
                // account, an empty balance gets a row only when showEmptyBalances is true.
                if (account.AccountType != AccountType.COMMOD_DEAL || showEmptyBalances || !assetBalance.IsEmpty)
                {
                    table.AddItem(new AssetBalanceRow(account, Context.GetCrossPositionDataProvider(), 
                        assetBalance, assetBalance.Asset));
                }
            }
        }

        /// <summary>
        /// Fills the table with the accounts that pass the filter.
        /// </summary>
        private void PopulateAccounts(FilterDataProvider filterDataProvider, List<Account> accounts)
        {
            foreach (var account in accounts)
            {
                // The filter checks here pass true, while MultiDataCache_OnAddAccountEvent passes
                // false for the same checks.
                if (!filterDataProvider.IsAccountFilteredOut(account, true) && !filterDataProvider.IsAccountHidden(account, true))
                {
                    PopulateAccount(account);
                }
            }
        }

        /// <summary>
        /// Определяет, нужно ли вычислять и отображать общий итог по каждой из валют,
        /// или же общий итог необходимо посчитать и отобразить по валюте данного счета
        /// </summary>
        private void setTotalRowUseAccountCurrency()
        {
            // Walks the visible rows and keeps the first asset seen. When a row with another asset
            // appears, it switches to the cache's default asset and stops comparing. For example,
            // visible USD, USD gives USD in single-currency mode, while USD, EUR gives the default
            // asset and false.
            bool useAccountCurrency = true;
            Asset accountCurrency = null;

            AssetBalanceRow firstVisibleItem = table.FirstItem as AssetBalanceRow;
            List<AdvancedTableRow> visibleRows = table.Rows.Where(row => row.IsVisible).ToList();
            List<AssetBalanceRow> visibleItems = new List<AssetBalanceRow>();

            foreach (AdvancedTableRow visibleRow in visibleRows) {
                AssetBalanceRow visibleItem = visibleRow.Item as AssetBalanceRow;
            
                if (visibleItem != null) {
                    visibleItems.Add(visibleItem);
                    if (useAccountCurrency)
                    {
                        if (accountCurrency == null) {
                            accountCurrency = visibleItem.AssetBalance?.Asset;
                        }
                        else if (accountCurrency != visibleItem.AssetBalance?.Asset) {
                            useAccountCurrency = false;
                            accountCurrency = Application.Cache.DCache.GetDefaultAsset();
                        }
                    }
                }
            }

            // Every visible row gets the same flag. With no visible rows the flag stays true and
            // the currency stays null.
            visibleItems.ForEach(visibleItem => visibleItem.UseAccountCurrency = useAccountCurrency);
            // The first item holds the total's currency and flag, and TotalUsesAccountCurrency
            // reads them back from it.
            if (firstVisibleItem != null)
            {
                firstVisibleItem.TotalCurrency = accountCurrency;
                firstVisibleItem.UseAccountCurrency = useAccountCurrency;
            }
        }

        /// <summary>
        /// Объявляет и связывает счета.
        /// </summary>
        /// <param name="accounts">исходные счет.</param>
        /// <param name="app">The application.</param>
        public override void AccountLinking_In(List<Account> accounts, PanelBase app = null)
        {
            // Incoming linking is applied only for phone dealer agents with filtering disabled.
            // The equality check skips an account list the combo already shows.
            if (!Session.IsPhoneDealerAgent() ||
                FilterDataProvider.IsFilteringEnabled() ||
                Account.IsEqualLists(accountsControl.SelectedItems, accounts))
            {
                return;
            }
            accountsControl.SelectedItems = accounts;
        }

        /// <summary>
        /// Объявляет и связывает счёт.
        /// </summary>
        /// <param name="accounts"></param>
        public override void AccountLinking_Out(List<Account> accounts)
        {
            // The accounts are announced through the base class before the group selection is
            // recorded.
            base.AccountLinking_Out(accounts);

            if (isPopulating)
            {
                return;
            }

            // Re-reads the group picker on each announcement. Groups with codes 3 and 7 give {3,
            // 7}, and any group named "All" gives {-1}.
            selectedUserGroupId = !userGroupControl.SelectedItems.Any(group => group.GetName() == "All")
                ? new List<long>(userGroupControl.SelectedItems.Select(group => group.GetGroupCode()))
                : new List<long> { -1 };
        }
        
        protected virtual List<Account> GetAccounts()
        {
        	// Virtual, so a subclass can supply another account source. The arguments match the
        	// ones SetFilterControlText passes.
        	return Context.Cache.GetAccountInfoData().GetAccounts(true, true, false);
        }

        /// <summary>
        /// Обработка изменения темы
        /// </summary>
        public override void ThemeChanged()
        {
            // Each control is checked for null, so the method can run before a control is created
            // and after destroy has cleared pnlActionControl.
            base.ThemeChanged();
            if (userGroupControl != null)
            {
                userGroupControl.ThemeChanged();
            }

            if (accountsControl != null)
            {
                accountsControl.ThemeChanged();
            }

            if (pnlOrderEntry != null)
            {
                // Button images are reloaded from the current theme by file key.
                pnlOrderEntry.Image = (Image)ThemeHost.GetInstance().Images.GetBitmap("b_toolbar.menu.action_button_oe.png", false);
            }

            if (pnlWithdrawal != null)
            {
                pnlWithdrawal.Image = (Image)ThemeHost.GetInstance().Images.GetBitmap("b_toolbar.menu.action_button_withdrawal.png", false);
            }

            if (pnlTransfer != null)
            {
                pnlTransfer.Image = (Image)ThemeHost.GetInstance().Images.GetBitmap("b_toolbar.menu.action_button_transfer.png", false);
            }

            if (pnlReports != null)
            {
                pnlReports.Image = (Image)ThemeHost.GetInstance().Images.GetBitmap("b_toolbar.menu.action_button_reports.png", false);
            }

            if (pnlActionControl != null)
            {
                pnlActionControl.ThemeChanged();
            }
        }
        
        public override void Localize()
        {
            base.Localize();
            // The constructor calls this after jbInit, so the action strip normally exists by
            // then.
            if (pnlActionControl != null) pnlActionControl.Localize();
        }

        /// <summary>
        /// Gets the panel header.
        /// </summary>
        public override string PanelHeader
        {
            get { return LocalizationManager.GetString("panel.assetBalances"); }
        }
        
        /// <summary>
        /// Уничтожает ресурсы, используемые окном
        /// </summary>
        public override void destroy()
        {
            if (table != null)
            {
                // Table handlers are detached before the base cleanup. The cache handlers are
                // removed in OnDisconnectFromCore instead.
                table.AmountTextProvider = null;
                table.SelectionChanged -= table_SelectionChanged;
                table.RowsFiltered -= Table_RowsFiltered;
            }
            //unsubscribe events
            if (pnlActionControl != null)
            {
                pnlActionControl.Unsubscribe();
                pnlActionControl = null;
            }
            base.destroy();
        }

        /// <summary>
        /// Пересчитывает итоговую строку
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            // For phone dealer agents, calls 1 to 5 return after the base recalculation, and call
            // 6 resets the counter and continues. A raised flag stays pending through the skipped
            // calls.
            if (Session.IsPhoneDealerAgent())
            {
                fillTableInteruptCounter++;
                if (fillTableInteruptCounter % 6 == 0)
                {
                    fillTableInteruptCounter = 0;
                }
                else return;
            }

            // The currency decision reruns only when flagged, while the total row is refreshed on
            // every call that gets this far.
            if (totalNeedsToBeRecalculated)
            {
                totalNeedsToBeRecalculated = false;
                setTotalRowUseAccountCurrency();
            }

            table?.RefreshTotal(false);
        }


        /// <summary>
        /// Gets the string name of the window.
        /// </summary>
        public override string ToString()
        {
            // Fixed identifier returned whatever the panel's current state.
            return "ASSET_BALANCES_PANEL";
        }
        
        /// <summary>
        /// Updates the rows of the account's balances
        /// </summary>
        private void onChangeBalances(DataCache sender, Account acc)
        {
            if (table == null || acc == null) return;
            // For COMMOD_DEAL accounts, the update uses a key built from the login, a colon and
            // each balance. For other accounts it uses only the default balance's Id.
            if (acc.AccountType == AccountType.COMMOD_DEAL)
            {
                foreach (var assetBalance in acc.assetBalances.Values)
                {
                    table.UpdateRow(acc.AccountLogin + ":" + assetBalance);
                }
            }
            else if(acc.assetBalanceDefault != null)
            {
                table.UpdateRow(acc.AccountLogin + ":" + acc.assetBalanceDefault.Id);
            }

            // The total is flagged only when it is not in single-currency mode.
            if (!TotalUsesAccountCurrency)
            {
                totalNeedsToBeRecalculated = true;
            }
        }
        
        protected virtual void MultiDataCache_OnAddAccountEvent(DataCache sender, Account acc)
        {
            if (table == null || acc == null) return;
            // With filtering on, accounts the provider filters out or hides get no rows.
            if (FilterDataProvider.IsFilteringEnabled())
            {
                var filterDataProvider = Context.Cache.GetFilterDataProvider();
                if (filterDataProvider.IsAccountFilteredOut(acc, false) || filterDataProvider.IsAccountHidden(acc, false))
                {
                    return;
                }
            }
            
            foreach (var assetBalance in acc.assetBalances.Values)
            {
                // The row key is built the same way as in onChangeBalances, from the login, a
                // colon and the balance.
                var prevLine = table.FindRow(acc.AccountLogin + ":" + assetBalance);
                
                // Update
                if (prevLine != null)
                {
                    // An existing row is refreshed with its own item and no new row is added.
                    prevLine.updateItem(prevLine.Item);
                    continue;
                }
                
                // Add row
                if (acc.AccountType != AccountType.COMMOD_DEAL || showEmptyBalances || !assetBalance.IsEmpty)
                {
                    // Empty balances are skipped unless showEmptyBalances is set. As in
                    // PopulateAccount, this applies only to COMMOD_DEAL accounts.
                    table.AddItem(new AssetBalanceRow(acc, Context.GetCrossPositionDataProvider(),
                        assetBalance, assetBalance.Asset));
                }

                // Unlike onChangeBalances, each balance of the new account flags the total only
                // when it is in single-currency mode.
                if (TotalUsesAccountCurrency)
                {
                    totalNeedsToBeRecalculated = true;
                }
            }
        }
        
        /// <summary>
        /// Импортирует операции по счетам
        /// </summary>
        private void SetTransactions_Click(object event_sender, EventArgs e)
        {
            try
            {
                // The importer asks for a file through the dialog, and the loader returns one
                // entry per operation read.
                FundingOperationsImporter importer = new FundingOperationsImporter(new ImportFileDialog());
                List<FundingOperationToImportFormat> operationToImportList = ImportLoader<FundingOperationToImportFormat>.Load(importer);
                int cntImported = 0;
                for (int i = 0; i < operationToImportList.Count; i++)
                {
                    FundingOperationToImportFormat operationToImport = operationToImportList[i];
                    // Validate returns "OK" or a semicolon-separated list of localization keys.
                    // For "a;b" the message reads the localized a, ". ", the localized b and ". ".
                    // Positions are reported one-based as i + 1.
                    String strErrors = importer.Validate(operationToImport.Operation);
                    if (strErrors == "OK")
                    {
                        cntImported += 1;
                    }
                    else
                    {
                        string[] strErrorsIDs = strErrors.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
                        StringBuilder strErrorsBuilder = new StringBuilder();
                        for (int j = 0; j < strErrorsIDs.Length; j++)
                        {
                            strErrorsBuilder.Append(LocalizationManager.GetString(strErrorsIDs[j]) + ". ");
                        }
                        MessageDialog.ShowMessage(LocalizationManager.GetString("screen.ImportAccountOperations.ErrorInLine") + " " + (i+1).ToString() + ": " + strErrorsBuilder.ToString(),Text,MessageBoxButtons.OK,AdvancedMessageBoxIcon.None);
                    }
                }
                // A summary appears only when at least one entry passed. All of them gives the
                // success text, while 3 of 5 gives "3", the "of" text, "5" and the success text.
                if (cntImported > 0)
                {
                    if (cntImported == operationToImportList.Count)
                    {
                        MessageDialog.ShowMessage(LocalizationManager.GetString("screen.ImportAccountOperations.ImportSuccess"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageDialog.ShowMessage(cntImported + " " + LocalizationManager.GetString("screen.ImportAccountOperations.ImportOf") + " " + operationToImportList.Count + " " + LocalizationManager.GetString("screen.ImportAccountOperations.AccountImportedSuccess"), Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception er)
            {
                // Any exception is written to the console and shown to the user.
                Console.WriteLine(er.Message);
                MessageDialog.ShowMessage(er.Message, Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.None);
            }
        }

        public override List<Account> GetLinkingAccount()
        {
            // When linking is disabled no accounts are offered for linking.
            if (Session.IsLinkingDisabled())
            {
                return null;
            }

            switch (FilterDataProvider.AccountsFiltering())
            {
                case FilteringState.FilteringByAccounts:
                    return accountsControl.SelectedItems; 
                case FilteringState.FilteringByEmail:
                {
                    // Email mode offers accounts only for text that matches IsEmail, and null
                    // otherwise.
                    return !IsEmail()
                        ? null
                        : Application.Cache.GetAccountInfoData().GetAccountsByEmail(emailControl.Text);
                }
                case FilteringState.FilteringByUserGroup:
                {
                    // A picker with at most one item is treated as an "All" selection. "All" gives
                    // the single AllAccountsItem placeholder. Otherwise the result joins the
                    // accounts of each selected group, and SelectMany keeps an account once for
                    // each group it belongs to.
                    var groups = userGroupControl.Items.Count <= 1 
                        ? new List<UserGroup> { userGroupControl.DefaultAllItem } 
                        : userGroupControl.SelectedItems;
                    var hasAll = groups.Any(group => group.GetName() == "All");

                    return hasAll
                        ? new List<Account> { AccountsControl.AllAccountsItem }
                        : groups.Select(group => Application.Cache.GetAccountInfoData().GetAccountsByUserGroup(group.GetGroupCode())).SelectMany(accounts => accounts).ToList();
                }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Determines the selected account.
        /// </summary>
        /// <returns>account.</returns>
        public override Account GetAccount()
        {
            // The account of the first selected row, or null when nothing is selected.
            ArrayList selectedRows = table.SelectedItems;
            if (selectedRows.Count > 0)
            {
                return ((AssetBalanceRow)selectedRows[0]).Account;
            }
            return null;
        }

        public override List<PanelAction> GetActions { get { return actions; } }

        /// <summary>
        /// При подключении окна к MultiDataCache производит подписку на события
        /// </summary>
        protected override void OnConnectToCore()
        {
            // Each subscription here has a matching removal in OnDisconnectFromCore. Both take the
            // filter provider from the AppContext singleton rather than from Context.
            if (Context != null)
            {
                Context.Cache.GetAccountInfoData().AddAccountAddedHandler(MultiDataCache_OnAddAccountEvent);
                Context.Cache.GetAccountInfoData().AddBalancesChangedHandler(onChangeBalances);
                Ui.AppContext.GetInstance().Cache.GetFilterDataProvider().SubscribeFiltersChanged(OnAccountsChanged);
                Context.Cache.SubscribeUserSettingsChanged(OnUserSettingsChanged);
            }
            
            base.OnConnectToCore();
        }

        /// <summary>
        /// При отключении от MultiDataCache производит отписку от событий
        /// </summary>
        protected override void OnDisconnectFromCore()
        {
            if (Context != null)
            {
                Context.Cache.GetAccountInfoData().RemoveAccountAddedHandler(MultiDataCache_OnAddAccountEvent);
                Context.Cache.GetAccountInfoData().RemoveBalancesChangedHandler(onChangeBalances);
                Ui.AppContext.GetInstance().Cache.GetFilterDataProvider().UnsubscribeFiltersChanged(OnAccountsChanged);
                Context.Cache.UnsubscribeUserSettingsChanged(OnUserSettingsChanged);
            }
            base.OnDisconnectFromCore();
        }

        public override void preparePopup()
        {
            try
            {
                base.preparePopup();
                // The import command is found by the Tag key set in jbInit. Any exception, such as
                // missing preferences data, is swallowed and the rest of the menu setup is
                // skipped.
                ToolStripMenuItem openAccountOperations = GetMenuCommandById("panel.accounts.menu.ImportAccountOperations");
                openAccountOperations.Visible = Context.Cache.DCache.GetDBPreferencesData().isAllowedForMyUser("FUNCTION_FUNDING");
                openAccountOperations.Enabled = true;
                webSeparatorCommand.Visible = Context.Cache.IsAllowed("FUNCTION_USERSADMIN");
            }
            catch
            {
                // ignored
            }
        }

        public override ArrayList Properties 
        {
            get 
            {
                var resultList = base.Properties;
                // group filter parameters cannot be saved when not PhoneDealerAgent
                if (!Session.IsPhoneDealerAgent())
                    return resultList;
                // The ids are saved as a hidden property, so {3, 7} becomes "3,7" and an "All"
                // selection becomes "-1". Without a group picker the value is empty.
                resultList.Add(new PropertyItem("selectedUserGroup", (userGroupControl != null ? string.Join(",", selectedUserGroupId) : string.Empty), 3, "property.hidden"));
                return resultList;
            } 
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            // group filter parameters cannot be saved when not PhoneDealerAgent
            if (!Session.IsPhoneDealerAgent())
                return;

            // A missing or empty value keeps the current ids. "3,7" is parsed back into [3, 7],
            // and a non-numeric entry makes Int64.Parse throw.
            string ug = PropertyItem.FirstOf(properties, "selectedUserGroup") as String;
            if (ug != null && !String.IsNullOrEmpty(ug))
            {
                selectedUserGroupId = ug.Split(',')
                    .Select(s => Int64.Parse(s))
                    .ToList();
            }
        }
        
        /// <summary>
        /// Создает панель фильтров и кнопок действий
        /// </summary>
        private void InitSearchPanel()
        {
            // A 27-pixel top strip holds one toolbar with three filter controls and four action
            // buttons. PrepareAccountFiltering shows only one of the filter controls at a time.
            panelSearchControl = new Panel { Dock = DockStyle.Top, Height = 27 };
            Controls.Add(panelSearchControl);

            toolBar = new ActionToolBar { Dock = DockStyle.Fill, ItemSpacing = 4 };
            panelSearchControl.Controls.Add(toolBar);

            // Выборанные счета/ГП/еmail({... v})
            userGroupControl = new UserGroupControl();
            userGroupControl.Margin = Padding.Empty;
            userGroupControl.Width = 150;
            userGroupControl.SelectionChanged += userGroupControl_SelectionChanged;
            // The group picker allows a single selection, while the accounts combo is multi-select
            // and offers an "All" item.
            userGroupControl.IsMulti = false;
            userGroupControl.IsEditableText = true;
            userGroupControl.IsAdvanced = false;
            userGroupControl.IsSearchBox = false;
            
            toolBar.Items.Add(userGroupControl);
          
            accountsControl = new AccountsControl();
            accountsControl.Margin = Padding.Empty;
            accountsControl.Width = 150;
            accountsControl.SelectionChanged += accountsControl_SelectionChanged;
            accountsControl.IsMulti = true;
            accountsControl.IsEditableText = true;
            accountsControl.IsSearchBox = false;
            accountsControl.ShowAllItem = true;
            toolBar.Items.Add(accountsControl);

            emailControl = new AdvancedTextBox();
            emailControl.MinimumSize = new Size(150, 21);
            // Every text change goes through the validity guard in
            // RefreshIfEmailControlIsPopulated, without forcing a refresh.
            emailControl.TextChanged += emailControl_TextChanged;
            toolBar.Items.Add(emailControl);

            pnlOrderEntry = CreateActionButton("panel.accounts.menu.OrderEntry");
            pnlOrderEntry.Click += OnOrderEntryClicked;
            toolBar.Items.Add(pnlOrderEntry);

            pnlWithdrawal = CreateActionButton("panel.accounts.menu.Withdrawal");
            pnlWithdrawal.Click += withdrawalButton_Click;
            toolBar.Items.Add(pnlWithdrawal);

            pnlTransfer = CreateActionButton("panel.accounts.menu.Transfer");
            pnlTransfer.Click += transferButton_Click;
            toolBar.Items.Add(pnlTransfer);

            pnlReports = CreateActionButton("panel.accounts.menu.Reports");
            pnlReports.Click += OnReportsClicked;
            toolBar.Items.Add(pnlReports);

            // The strip and the action panel flag follow phone dealer status. The buttons start
            // disabled until one row is selected.
            makeActionPanelDisplayed = panelSearchControl.Visible = Session.IsPhoneDealerAgent();
            SetReportsButtonsEnabled(false);
        }

        /// <summary>
        /// Validates the email control .
        /// </summary>
        private void emailControl_TextChanged(object sender, EventArgs e)
        {
            // The refresh is not forced, so edits that leave the text invalid twice in a row are
            // skipped.
            RefreshIfEmailControlIsPopulated(false);
        }

        /// <summary>
        /// Checks whether the email field holds an address.
        /// </summary>
        /// <returns>Return true if the string matches at least 1 character before '@' and at least 1 character after and',' before and after</returns>
        private bool IsEmail()
        {
            return Regex.IsMatch(emailControl.Text, @".+\@.+\..+");
        }
        
        /// <summary>
        /// Создает кнопку
        /// </summary>
        ///<returns>кнопка</returns>
        private AdvancedButton CreateActionButton(string localizationKey)
        {
            // The text is right-aligned with 20 pixels of left padding. The theme image is
            // assigned later in ThemeChanged.
            return new AdvancedButton
            {
                Text = LocalizationManager.GetString(localizationKey),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleRight,
                MinimumSize = new Size(0, 21),
                Padding = new Padding(20, 0, 0, 0),
                Style = AdvancedButtonStyle.SmallTextLowWidth
            };
        }
        
        /// <summary>
        /// Populates and refreshes the emailControl if it's set
        /// </summary>
        private void RefreshIfEmailControlIsPopulated(bool forceRepopulate = false)
        {
            var emailIsValid = IsEmail();
            if (!emailIsValid && !lastEmailValid && !forceRepopulate)
            {
                return;
            }

            lastEmailValid = emailIsValid;
            var filterDataProvider = Context.Cache.GetFilterDataProvider();
            // The search text is handed to the provider before the filtered accounts are
            // calculated from it.
            filterDataProvider.SetSearchText(emailControl.Text);
            // PopulateData runs once the filter calculation has finished. The total is flagged
            // once PopulateData has finished or failed.
            Task.Run(() => filterDataProvider.CalculateFilteredAccountsAndAssets())
                .ContinueWith(_ => PopulateData())
                .ContinueWith(t => totalNeedsToBeRecalculated = true);

            // Linking runs at once and does not wait for the table refill. With filtering on and
            // no row selected, it announces the accounts for the current text. With filtering off,
            // it announces the AllAccountsItem placeholder.
            if (FilterDataProvider.IsFilteringEnabled())
            {
                List<Account> accList = Application.Cache.GetAccountInfoData().GetAccountsByEmail(emailControl.Text);
                if (table.SelectedItems.Count == 0)
                {
                    this.AccountLinking_Out(accList);
                }
            }else{
                this.AccountLinking_Out(new List<Account> {AccountsControl.AllAccountsItem});
            }
        }

        /// <summary>
        /// задает состояние кнопок панели на состояние выделнных строк
        /// </summary>
        private void SetReportsButtonsEnabled(bool oneAccountSelected)
        {
            // Each of the four action buttons ends with the state given by oneAccountSelected.
            pnlWithdrawal.Enabled = pnlTransfer.Enabled = pnlReports.Enabled = oneAccountSelected;
            pnlOrderEntry.Enabled = pnlTransfer.Enabled = oneAccountSelected;
            pnlOrderEntry.Enabled = pnlOrderEntry.Enabled = oneAccountSelected;
        }

        public void OnReportsClicked(object sender, EventArgs evargs)
        {
            ShowReport();
        }

        /// <summary>
        /// Invokes the internal reports.
        /// </summary>
        private void ShowReport()
        {
            ArrayList accounts  = table.SelectedItems;
            if (accounts == null || accounts.Count == 0) return;

            // Logins of all selected rows are comma-joined without a trailing comma, so logins 101
            // and 102 give "101,102". A login appears once for each of its selected rows.
            string logins = "";

            foreach (AssetBalanceRow accountInfo in accounts) {
                logins += accountInfo.Account.AccountLogin.ToString() + ",";
            }
            if (logins.Length > 0) logins = logins.Substring(0, logins.Length - 1);

            // Phone dealer agents pass the logins as the first argument, and other users as the
            // second with null first.
            if (Session.IsPhoneDealerAgent())
            {
                MainApplication.ShowXLReport(logins);
            }
            else
            {
                MainApplication.ShowXLReport(null, logins);
            }
        }

        /// <summary>
        /// Фильтрация таблицы по ГП
        /// </summary>
        private void userGroupControl_SelectionChanged(List<UserGroup> userGroups)
        {
            // PopulateData runs once RefreshGroupsAsync has finished.
            RefreshGroupsAsync()
                .ContinueWith(_ => PopulateData())
                .ContinueWith(_ =>
                {
                    // After the refill, the accounts to announce are computed from the event's
                    // group list, the same way GetGroupFilteredAccounts does it for the picker.
                    var accounts = !userGroups.Any(group => group.GetName() == "All")
                        ? userGroups
                            .Select(group => Application.Cache.GetAccountInfoData().GetAccountsByUserGroup(group.GetGroupCode()))
                            .SelectMany(groupAccounts => groupAccounts)
                            .ToList()
                        : new List<Account> { AccountsControl.AllAccountsItem };

                    // Accounts are announced only when no row is selected, and the total is
                    // flagged in either case.
                    if (table.SelectedItems.Count == 0)
                    {
                        AccountLinking_Out(accounts);
                    }

                    totalNeedsToBeRecalculated = true;
                });
        }
        
        /// <summary>
        /// Filters the accounts table.
        /// </summary>
        private void accountsControl_SelectionChanged(List<Account> accounts)
        {
            // With filtering on, the event is ignored while populating or when this panel is not
            // the first AssetBalancesPanel in the active tab group. Otherwise the provider path is
            // refreshed without forcing.
            if (FilterDataProvider.IsFilteringEnabled())
            {
                if (populating || FindOpenInstance() != this)
                    return;

                RefreshIfEmailControlIsPopulated(false);
                return;
            }
            
            // Without filtering the table is filtered locally. A combo with at most one item falls
            // back to its default "All" item.
            var topFilteredByAccounts = (accountsControl.Items.Count > 1 ? accountsControl.SelectedItems : accountsControl.DefaultAllItem.ToList());       
            var selectedRows = GetRowsWillBeShown(topFilteredByAccounts, 1);
            table.ApplyFilter(selectedRows, false, true);
            // The combo selection is announced only when no row is selected.
            if (table.SelectedItems.Count == 0)
            {
                AccountLinking_Out(accountsControl.SelectedItems);
            }
        }

        /// <summary>
        /// Opens order ticket
        /// </summary>
        public void OnOrderEntryClicked(object sender, EventArgs evArgs)
        {
            // Without FUNCTION_TRADING the click does nothing.
            if (!Application.Cache.IsAllowed("FUNCTION_TRADING"))
            {
                return;
            }
            showOrder(sender, evArgs);
        }

        /// <summary>
        /// Опен конф/нет/тран
        /// </summary>
        private void transferButton_Click(object sender, EventArgs e)
        {
            Account acc = null;
            // The account is taken only when exactly one row is selected, and the request is sent
            // with null otherwise.
            if (table.SelectedRows.Count == 1)
            {
                acc = ((AssetBalanceRow)table.SelectedRows[0].Item).Account;
            }
            XLManager.SendRequest(acc);
        }

        /// <summary>
        /// Опен вывод денег
        /// </summary>
        private void withdrawalButton_Click(object sender, EventArgs e)
        {
            // Nothing happens without a withdrawal URL. A value without "http" opens the in-app
            // withdrawal with the single selected row's account and balance, or nulls. Any other
            // value is opened as a link.
            if (ExternalLinks.GetWithdrawalUrl() != null)
            {
                if (!ExternalLinks.GetWithdrawalUrl().Contains("http"))
                {
                    Account acc = null;
                    AssetBalance asset = null;
                    if (table.SelectedRows.Count == 1)
                    {
                        AssetBalanceRow row = table.SelectedRows[0].Item as AssetBalanceRow;
                        acc = row.Account;
                        asset = row.AssetBalance;
                    }
                    WithdrawalCharges.ShowMoneyWithdrawal(acc, asset);
                }else{
                    BrowserAdvancedManager.StartProcessWithString(ExternalLinks.GetWithdrawalUrl());
                }
            }
        }

        /// <summary>
        /// Prepares filtered Account list by users group.
        /// </summary>
        internal async Task RefreshGroupsAsync()
        {
            var filterDataProvider = Context.Cache.GetFilterDataProvider();
            // An "All" selection becomes the single id -1, as in AccountLinking_Out.
            var hasAll = userGroupControl.SelectedItems.Any(group => group.GetName() == "All");

            var selectedGroupIds = !hasAll
                ? new ConcurrentBag<long>(userGroupControl.SelectedItems.Select(group => group.GetGroupCode()))
                : new ConcurrentBag<long>(new long[] { -1 });

            filterDataProvider.SetSelectedUserGroupIds(selectedGroupIds);
            // A failure here ends the returned task with an error. The continuation in
            // userGroupControl_SelectionChanged still runs PopulateData afterwards.
            await filterDataProvider.CalculateFilteredAccountsAndAssets();
        }
        
        /// <summary>
        /// Finds the panel in the active tab group
        /// </summary>
        internal static AssetBalancesPanel FindOpenInstance()
        {
            AssetBalancesPanel assetBalances = null;
            // Searches only active tab groups and returns the first AssetBalancesPanel in tab
            // order, or null. The inner break ends the tab scan and the outer break ends the group
            // scan.
            for (int iTabGroup = 0; iTabGroup < WorkspaceHost.Current.TabGroups.Count; iTabGroup++)
            {
                if (WorkspaceHost.Current.TabGroups[iTabGroup].Active)
                {
                    for (int i = 0; i < WorkspaceHost.Current.TabGroups[iTabGroup].Tabs.Count; i++)
                    {
                        if (WorkspaceHost.Current.TabGroups[iTabGroup].Tabs[i] is AssetBalancesPanel)
                        {
                            assetBalances = (AssetBalancesPanel)WorkspaceHost.Current.TabGroups[iTabGroup].Tabs[i];
                            break;
                        }
                    }
                    if (assetBalances != null) break;
                }
            }
            return assetBalances;
        }

        /// <summary>
        /// Prepare grid filtering   
        /// </summary>
        internal void OnAccountsChanged()
        {
            // Acts only when this panel is in the active tab group and filtering is enabled.
            if (!WorkspaceHost.Current.ActiveTabGroup.Tabs.Contains(this) || !FilterDataProvider.IsFilteringEnabled())
                return;
            // Group mode reruns the group refresh with the current picker selection. Every other
            // mode forces the email-path refresh.
            if(FilterDataProvider.AccountsFiltering() == FilteringState.FilteringByUserGroup)
            {
                userGroupControl_SelectionChanged(userGroupControl.SelectedItems);
                return;
            }
            RefreshIfEmailControlIsPopulated(true);
        }

        /// <summary>
        /// Applies the order ticket linking setting
        /// </summary>
        private void OnUserSettingsChanged()
        {
            if (!Session.IsPhoneDealerAgent())
            {
                return;
            }
            try
            {
                // Settings events can arrive off the UI thread, so the handler is queued onto the
                // main window asynchronously.
                if (MainWindow.Instance.InvokeRequired)
                {
                    MainWindow.Instance.BeginInvoke(new Action(() => OnUserSettingsChanged()));
                    return;
                }
                if (UserSettings.IsOrderTicketLinkingEnabled())
                {
                    linkedWithOrderTicket = true;
                    PanelSettings.LinkWithOrderTicket = true;
                }
                else
                {
                    // Turning linking off clears only linkedWithOrderTicket and leaves
                    // PanelSettings.LinkWithOrderTicket as it was.
                    linkedWithOrderTicket = false;
                }
            }
            catch
            {
                // ignored
            }
        }

        private List<Account> GetSelectedAccounts()
        {
            return accountsControl.SelectedItems;
        }

        private List<Account> GetEmailFilteredAccounts()
        {
            // Text that does not match IsEmail gives an empty list, not null.
            if (!IsEmail())
            {
                return new List<Account>();
            }
            return Application.Cache.GetAccountInfoData().GetAccountsByEmail(emailControl.Text);
        }

        private List<Account> GetGroupFilteredAccounts()
        {
            // Any selected group named "All" gives the single AllAccountsItem placeholder.
            // Otherwise the accounts of every selected group are joined.
            if (!userGroupControl.SelectedItems.Any(group => group.GetName() == "All"))
            {
                return userGroupControl.SelectedItems
                    .Select(group => Application.Cache.GetAccountInfoData().GetAccountsByUserGroup(group.GetGroupCode()))
                    .SelectMany(accounts => accounts)
                    .ToList();
            }
            return new List<Account> { AccountsControl.AllAccountsItem };
        }
    }
}
