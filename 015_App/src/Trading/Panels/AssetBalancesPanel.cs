/*
 * Shows account asset balances in a sortable table, with one row per account and asset balance,
 * plus an optional action toolbar and a console strip at the bottom. The toolbar holds an account
 * chooser and order entry, withdrawal, transfer and reports buttons. jbInit builds the table,
 * toolbar and console and sets the default column layout. populate then rebuilds the rows on a
 * worker thread from the data cache, but only while the panel is floating. After connecting to the
 * core, account and asset balance events refresh or add single rows. Checking rows or changing the
 * chooser sends accounts out through linking and sets setUsdEquivalentTotal, which the throttled
 * RecalculateTotal reads to choose the currency for the totals hints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using TradeControls;
using TradeControls.Controls;
using TradeControls.Controls.SortableTable;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commands;
using com.TalnoNor.Trading.permissions;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using Localization;
using com.TalnoNor.Trading.common;
using App.Actions;
using App.AutoTrading;
using Shell;

namespace Trading.Panels
{
    [PanelRegistration("AssetBalancesPanel")]
    public class AssetBalancesPanel : NGCommandPanel
    {
        /// <summary>
        /// Separator whose visibility preparePopup ties to the FUNCTION_USERSADMIN permission.
        /// </summary>
        private ToolStripSeparator menuSeparator = new ToolStripSeparator();
        private ConsoleControlLocal console;
        private Panel actionToolbarPanel;
        private HBox hBox;
        private AccountChooseControl accountChoose;
        private AdvancedButton orderEntryButton;
        private AdvancedButton withdrawButton;
        private AdvancedButton transferButton;
        private AdvancedButton reportsButton;
        /// <summary>
        /// Flag that asks the next RecalculateTotal pass to run AssetBalancesApplyHintsMode. It is
        /// set whenever rows, checks or the chooser change, and cleared once it has been consumed.
        /// </summary>
        private bool setUsdEquivalentTotal = true;
        /// <summary>
        /// Settings object handed to the table in jbInit. It is created without an account, and the
        /// hints mode later writes its Asset and IsHintsFromAccountCurrency.
        /// </summary>
        private AssetBalancesFormulirovator myGridFormulirovator = new AssetBalancesFormulirovator(null);
        /// <summary>
        /// Recomputed on each table rebuild as "TERMINAL_HTML not allowed". While it is true, empty
        /// balances of Deposit accounts still get rows.
        /// </summary>
        private bool useOldColors = true;
        /// <summary>
        /// Counts RecalculateTotal calls so that, in actions mode, only every sixth call does the
        /// full work.
        /// </summary>
        private int _throttleCounter;
        private List<OrderProperty> accountOrderProperties;

        /// <summary>
        /// In actions mode the setter stores the value in the base property and uses the same value
        /// for the toolbar's visibility. Otherwise the toolbar panel is always hidden, whatever is
        /// assigned.
        /// </summary>
        public override bool ShowToolBar { get => base.ShowToolBar; set => actionToolbarPanel.Visible = (MulticonnectionSettings.IsActionsOnPanelsEnabled() ? base.ShowToolBar = value : actionToolbarPanel.Visible = false); }
        /// <summary>
        /// Reads the flag from the table's settings object and falls back to false when the table
        /// or its settings are not there.
        /// </summary>
        private bool IsHintsFromAccountCurrency { get => (myTable?.Settings as AssetBalancesFormulirovator)?.IsHintsFromAccountCurrency ?? false; }

        /// <summary>
        /// jbInit must run before Localize and SetSize, because Localize reaches the console that
        /// jbInit creates.
        /// </summary>
        public AssetBalancesPanel(ShellContext application) : base(application)
        {
            StartPosition = FormStartPosition.Manual;

            jbInit();
            UpdatePanelName();

            isMarketDataRequestEnabled = true;
            useExceptionHandler = MulticonnectionSettings.IsActionsOnPanelsEnabled();
            Localize();
            SetSize(794, 350);
            CreateHBoxContainer();
        }

        /// <summary>
        /// Reapplies the permission-based watchlist flag to the console. It also resets each
        /// column's Hidden flag from a fresh formulirovator's defaults, but only when the table's
        /// column count still matches the formulirovator's count, so a table with a different
        /// column set is left alone.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();

            if (console != null && shell != null)
            {
                console.IsAllowedAddToWatchlist = shell.DC.GetIsAllowedNC("FUNCTION_PHONEDEALER") && shell.DC.GetIsAllowed("FUNCTION_USERSADMIN", null);
            }
            if (myTable != null)
            {
                AssetBalancesFormulirovator formulirovator = new AssetBalancesFormulirovator(null);
                int colsCount = formulirovator.ColumnCount();
                if (myTable.tableColumns.Count == colsCount)
                {
                    for (int colNumber = 0; colNumber < colsCount; colNumber++)
                    {
                        AssetBalancesFormulirovatorColumnOptions columnOptions = formulirovator.GetColumnParams(colNumber);
                        myTable.tableColumns[colNumber].Hidden = columnOptions.hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the read-only toolbar's import menu, the table and its event wiring, the action
        /// toolbar, the default column layout and the console, in that order.
        /// </summary>
        public override void jbInit()
        {
            toolBarWhenReadOnly.Items.Clear();
            m_MenuImportAccountOperations = new ToolStripMenuItem(localizator.Text("panel.accounts.menu.ImportAccountOperations"));
            m_MenuImportAccountOperations.Click += new EventHandler(MenuImportAccountOperations_Click);
            m_MenuImportAccountOperations.Tag = "panel.accounts.menu.ImportAccountOperations";
            toolBarWhenReadOnly.Items.Add(m_MenuImportAccountOperations);

            // The import item is enabled only when the current user can be resolved and holds
            // FUNCTION_FUNDING. Any missing link in the shell chain leaves it disabled.
            if (shell != null && shell.DC != null && shell.DC.DCache != null && shell.DC.DCache.GetMyUser() != null)
            {
                m_MenuImportAccountOperations.Enabled = shell.DC.DCache.GetMyUser().isAllowedForMyUser("FUNCTION_FUNDING");
            }
            else
            {
                m_MenuImportAccountOperations.Enabled = false;
            }

            ChangeVisibilityForCheckAccount(true);

            myTable = new SortableTable();
            myTable.Initialize(myGridFormulirovator, this);
            myTable.isLinkingEnabled = true;
            myTable.Dock = DockStyle.Fill;
            myTable.isStatusbarInvisible = true;
            myTable.AllowTotal = true;
            myTable.showStatusBar = true;
            myTable.toolStripPanel = toolBarWhenReadOnly;
            // SetAmountText is called back when the table reports it is empty.
            myTable.isTableEmptyCallback = SetAmountText;
            myTable.CheckedRowsChanged += new EventHandler(myTable_CheckedItemsChanged);
            myTable.CheckedItemsChanged += new Action<SortableTable, List<FormulirovatorMain>, bool>(myTable_CheckedItemsChanged);

            this.Controls.Add(myTable);

            // The toolbar must exist before the actions-mode layout below and before
            // InitializeSearchControl uses actionToolbarPanel.
            PrepareActions();
            if (MulticonnectionSettings.IsActionsOnPanelsEnabled())
            {
                myTable.columnLayout = LayoutColumn.NameHeight;
                myTable.isMobileView = true;
            }

            //перекрываем показ нужных колонок
            int hiddenIndex = 40; // отсчитываем с 40, чтоб в дефолт не вошло случайно

            // Only columns whose ID is in the list below stay visible. Every other column is
            // hidden and given a rising display index, so hidden columns line up behind the
            // visible ones in their original order.
            foreach (SortableTableColumn column in myTable.tableColumns)
            {
                if (column.ID != 1 && column.ID != 64 && column.ID != 2 && column.ID != 66 && column.ID != 20 && column.ID != 32 && column.ID != 33 && column.ID != 67 && column.ID != 24 && column.ID != 42)
                {
                    column.Visible = false;
                    column.DisplayIndex = hiddenIndex++;
                }
                else
                    column.Visible = true;
            }

            //после скрытия или показа надо их одвинуть.
            myTable.tableColumns[1].DisplayIndex = 0;
            myTable.tableColumns[64].DisplayIndex = 1;
            myTable.tableColumns[65].DisplayIndex = 2;
            myTable.tableColumns[2].DisplayIndex = 6;
            myTable.tableColumns[20].DisplayIndex = 8;
            myTable.tableColumns[42].DisplayIndex = 9;

            myTable.tableColumns[66].DisplayIndex = 10;

            myTable.tableColumns[32].DisplayIndex = 11;
            myTable.tableColumns[33].DisplayIndex = 12;
            myTable.tableColumns[67].DisplayIndex = 21;
            myTable.tableColumns[24].DisplayIndex = 22;
            myTable.tableColumns[69].DisplayIndex = 23;
            myTable.tableColumns[70].DisplayIndex = 24;

            myTable.tableColumns[100].Hidden = true;

            // User column settings are loaded after the default layout above, so whatever they
            // hold is applied on top of those defaults. Sorting is applied next.
            myTable.LoadUserColumnsXmlSettings();
            myTable.ApplySorting();
            base.jbInit();
            console = new ConsoleControlLocal();
            console.Dock = DockStyle.Bottom;
            console.Height = 30;
            Controls.Add(console);
            // SendToBack keeps the bottom-docked console laid out outside the fill-docked table.
            console.SendToBack();

            if (shell != null)
            {
                console.IsAllowedAddToWatchlist = shell.DC.GetIsAllowedNC("FUNCTION_PHONEDEALER") && shell.DC.GetIsAllowed("FUNCTION_USERSADMIN", null);
            }
            
            ProcessHotkeysMenu();
            HelpTopic = "accountsPanel.helpIndex";
            ThemeChanged();
            if (MulticonnectionSettings.IsActionsOnPanelsEnabled())
            {
                InitializeSearchControl(myTable, actionToolbarPanel);
            }
            else
            {
                InitializeSearchControl(myTable, null);
            }
        }

        /// <summary>
        /// Handles CheckedRowsChanged. When rows are checked, the first checked row's settlement
        /// account goes to the console and out through account linking. In actions mode, exactly
        /// one checked row enables the action buttons. With more rows, or outside actions mode, the
        /// buttons keep their current state. With no rows checked, actions mode links out the
        /// chooser's selection, and the buttons are always disabled.
        /// </summary>
        private void myTable_CheckedItemsChanged(object sender, EventArgs e)
        {
            if (myTable != null && myTable.checkedRows.Count > 0)
            {
                AssetBalancesFormulirovator formulirovator = myTable.checkedRows[0] as AssetBalancesFormulirovator;
                if (formulirovator?.settlementAccount != null)
                {
                    if (console != null)
                    {
                        console.ConsoleAccounts = formulirovator.settlementAccount.ToList();
                    }
                    
                    AccountLinking_Out(formulirovator.settlementAccount.ToList());
                }
                if (MulticonnectionSettings.IsActionsOnPanelsEnabled() && myTable.checkedRows.Count == 1)
                {
                    SetPanelButtonsStatus(true);
                    return;
                }
            }
            else
            {
                if (MulticonnectionSettings.IsActionsOnPanelsEnabled() && myTable != null && myTable.checkedRows.Count == 0)
                {
                    AccountLinking_Out(accountChoose.SelectedItems);
                }
                SetPanelButtonsStatus(false);
            }
        }

        /// <summary>
        /// Handles the CheckedItemsChanged overload. Its only job is to mark the totals hints for
        /// recomputation on the next RecalculateTotal.
        /// </summary>
        private void myTable_CheckedItemsChanged(SortableTable sensder, List<FormulirovatorMain> list, bool useOldColors)
        {
            setUsdEquivalentTotal = true;
        }

        /// <summary>
        /// async void override: IsPopulation stays true while the worker task runs and is cleared
        /// when that task finishes. The task catches its own exceptions, so it always completes.
        /// </summary>
        public async override void populate()
        {
            IsPopulation = true;
            await AssetBalancesAsyncPopulate();
            IsPopulation = false;
        }

        /// <summary>
        /// Runs the synchronous populate on the thread pool and logs any exception instead of
        /// letting it escape.
        /// </summary>
        private Task AssetBalancesAsyncPopulate()
        {
            return Task.Run(() =>
           {
               try
               {
                   AssetBalancesSyncPopulate();
               }
               catch (Exception ex)
               {
                   Utils.PrintException(ex, "AccountsPanel::Populate");
               }
           });
        }

        /// <summary>
        /// When the panel is not floating, it only locks the table and returns without loading
        /// rows. It also returns early until the data cache reports it is loaded.
        /// </summary>
        private void AssetBalancesSyncPopulate()
        {
            if (curDockState != PanelDockState.Floating)
            {
                if (myTable != null)
                {
                    myTable.Lock();
                }
                return;
            }
            DataCache dataCache = ShellContext.GetInstance().DC;
            if (!dataCache.IsDataCacheLoaded())
                return;

            base.populate();

            // The table rebuild runs on a further task and is waited on, so the console colors and
            // the chooser are updated only after the rows exist.
            Task.Run(() => AssetBalancesUpdateTable()).Wait();
            if (console != null)
                console.UpdateColors();
            if (accountChoose != null)
            {
                // The chooser is refilled with the same account query that GetAccounts uses by
                // default.
                List<Account> accounts = dataCache.GetMultiDataCache().GetAccountsByUserAssigned(true, true, false);
                accountChoose.PopulateItems(accounts, true, AccountChooseControl.MultipleAccountsMode);
            }

            // In full terminal mode with show-in-terminal on, the row whose settlement account is
            // the linking context's selected account gets checked. That re-raises the check
            // handlers and the linking.
            if (MulticonnectionSettings.GetTerminalMode() == TerminalMode.Full
                && UserPreferences.isShowInTerminal)
            {
                var selectedAccount = workspaceManager.moduleContainer.linkingContext.selectedAccount;
                if (selectedAccount != null)
                {
                    var item = myTable.Items.FirstOrDefault(row => (row.rowData as AssetBalancesFormulirovator)?.settlementAccount == selectedAccount);
                    if (item != null)
                    {
                        myTable.SetCheckedRow(item);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows between Lock and UnLock. The PopulateFreezed, flag reset and UnLock
        /// steps come after the catch, so the table is unlocked even when building rows throws.
        /// </summary>
        private void AssetBalancesUpdateTable()
        {
            myTable.ApplyFiltersAndSorting();
            myTable.Lock();
            myTable.updateFromDataCache = true; // генерим ивенты в другом потоке между lock/unlock, чтоб не запаривать с пересчетом totalow (totalrows)
            try
            {
                useOldColors = !shell.DC.GetIsAllowedNC("TERMINAL_HTML");
                List<Account> accounts = GetAccounts();
                for (int i = 0; i < accounts.Count; i++)
                {
                    foreach (var assetBalance in accounts[i].assetBalances.Values)
                    {
                        // A row is added for every asset balance of non-Deposit accounts. For a
                        // Deposit account an empty balance is skipped, unless old colors are on.
                        if (accounts[i].AccountType != AccountType.Deposit || useOldColors || !assetBalance.IsEmpty)
                            myTable.AddItem(new AssetBalancesFormulirovator(accounts[i], shell.GetDataCache(), assetBalance, assetBalance.Asset));
                    }
                }

                // Marks the hints for recomputation so the totals follow the new rows.
                setUsdEquivalentTotal = true;
            }
            catch (Exception ex)
            {
                Utils.PrintException(ex, "AssetBalancesPanel::UpdateTable");
            }

            myTable.PopulateFreezed(null);
            myTable.updateFromDataCache = false;
            myTable.UnLock();
        }

        /// <summary>
        /// Chooses the currency for the totals hints from the visible rows, not the checked ones
        /// despite the variable name. If every visible row's settlement asset is the same, that
        /// asset is used and IsHintsFromAccountCurrency is true. At the first different asset it
        /// switches to the data cache's base currency and stops comparing. Example: EUR, EUR, USD
        /// gives the base currency and false. With no visible rows, Asset becomes null and the flag
        /// stays true.
        /// </summary>
        private void AssetBalancesApplyHintsMode()
        {
            bool useAccountCurrency = true;
            Asset settlementCurrency = null;
            AssetBalancesFormulirovator hintFormulirovator = myTable.Settings as AssetBalancesFormulirovator;
            List<SortableTableRow> checkedItems = myTable.Items.Where(row => row.visible).ToList();
            List<AssetBalancesFormulirovator> formulirovators = new List<AssetBalancesFormulirovator>();
            foreach (SortableTableRow checkedRow in checkedItems)
            {
                AssetBalancesFormulirovator visibleItem = checkedRow.rowData as AssetBalancesFormulirovator;
                if (visibleItem != null)
                {
                    formulirovators.Add(visibleItem);
                    if (useAccountCurrency)
                    {
                        if (settlementCurrency == null)
                        {
                            settlementCurrency = visibleItem.settlementAssetBalance?.Asset;
                        }
                        else if (settlementCurrency != visibleItem.settlementAssetBalance?.Asset)
                        {
                            useAccountCurrency = false;
                            settlementCurrency = shell.DC.DCache.GetBaseCurrency();
                        }
                    }
                }
            }
            // The chosen mode is written both to every visible row and to the table's settings
            // object, which IsHintsFromAccountCurrency reads.
            formulirovators.ForEach(visibleItem => visibleItem.IsHintsFromAccountCurrency = useAccountCurrency);
            hintFormulirovator.Asset = settlementCurrency;
            hintFormulirovator.IsHintsFromAccountCurrency = useAccountCurrency;
        }
        /// <summary>
        /// Only in actions mode do incoming linked accounts update the chooser. The assignment is
        /// skipped when the lists are already equal, so an unchanged selection does not re-raise
        /// the chooser's change event.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, NGCommandPanel app = null)
        {
            if (MulticonnectionSettings.IsActionsOnPanelsEnabled())
            {
                if (!Account.IsEqualLists(accountChoose.SelectedItems, accounts))
                {
                    accountChoose.SelectedItems = accounts;
                }
            }
        }

        /// <summary>
        /// Accounts that get rows in a full rebuild. Subclasses may override this to narrow the
        /// set.
        /// </summary>
        protected virtual List<Account> GetAccounts()
        {
            return shell.DC.GetMultiDataCache().GetAccountsByUserAssigned(true, true, false);
        }

        /// <summary>
        /// Reloads each action button's image from the current theme and passes the theme change on
        /// to the chooser and the console, skipping any of them that are null.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (accountChoose != null)
            {
                accountChoose.ThemeChanged();
            }
            if (orderEntryButton != null)
            {
                orderEntryButton.Image = Theme.GetInstance().Current.GetBitmap("b_toolbar.menu.action_button_oe.png", false);
            }
            if (withdrawButton != null)
            {
                withdrawButton.Image = Theme.GetInstance().Current.GetBitmap("b_toolbar.menu.action_button_withdrawal.png", false);
            }
            if (transferButton != null)
            {
                transferButton.Image = Theme.GetInstance().Current.GetBitmap("b_toolbar.menu.action_button_transfer.png", false);
            }
            if (reportsButton != null)
            {
                reportsButton.Image = Theme.GetInstance().Current.GetBitmap("b_toolbar.menu.action_button_reports.png", false);
            }
            if (console != null)
            {
                console.ThemeChanged();
            }
        }

        public override void Localize()
        {
            base.Localize();
            if (console != null)
            {
                console.LocalizeConsoleButton();
            }
        }

        public override string PanelHeader
        {
            get
            {
                return localizator.Text("panel.assetBalances");
            }
        }

        /// <summary>
        /// Detaches the table callbacks before the base teardown. Removing with new delegate
        /// instances works because C# delegates compare equal by target and method.
        /// </summary>
        public override void destroy()
        {
            if (myTable != null)
            {
                myTable.isTableEmptyCallback = null;
                myTable.CheckedRowsChanged -= new EventHandler(myTable_CheckedItemsChanged);
                myTable.CheckedItemsChanged -= new Action<SortableTable, List<FormulirovatorMain>, bool>(myTable_CheckedItemsChanged);
            }
            if (console != null)
            {
                console.DestroyConsoleButton();
                console = null;
            }

            base.destroy();
        }

        /// <summary>
        /// In actions mode a counter lets through only every sixth call. Calls 1 to 5 return early,
        /// and call 6 resets the counter to 0 and continues. The hints are recomputed only when
        /// setUsdEquivalentTotal is set, and the flag is cleared first so the recompute runs once
        /// per request.
        /// </summary>
        public override void RecalculateTotal()
        {
            base.RecalculateTotal();

            if (MulticonnectionSettings.IsActionsOnPanelsEnabled())
            {
                _throttleCounter++;
                if (_throttleCounter % 6 == 0)
                    _throttleCounter = 0;
                else
                    return;
            }

            if (setUsdEquivalentTotal)
            {
                setUsdEquivalentTotal = false;
                AssetBalancesApplyHintsMode();
            }

            if (myTable != null)
            {
                myTable.RecalculateTotal(false);
            }
        }

        public override string ToString()
        {
            return "ASSET_BALANCES_PANEL";
        }

        /// <summary>
        /// Refreshes the rows of an account whose balances changed. For a Deposit account it
        /// recalculates one row per asset balance. For any other account it recalculates only the
        /// row keyed by the default balance's Id, and does nothing when there is no default
        /// balance.
        /// </summary>
        private void AssetBalancesOnAssetBalanceChanged(SystemItem sender, Account acc)
        {
            if (myTable == null || acc == null)
                return;
            if (acc.AccountType == AccountType.Deposit)
                foreach (AssetBalance assetBalance in acc.assetBalances.Values)
                    myTable.ReCalculateRowData($"{acc.AccountLogin}:{assetBalance}");
            else if (acc.assetBalanceDefault != null)
                myTable.ReCalculateRowData($"{acc.AccountLogin}:{acc.assetBalanceDefault.Id}");

            // The hints are recomputed only when they are not currently taken from the account
            // currency.
            if (!IsHintsFromAccountCurrency)
                setUsdEquivalentTotal = true;
        }

        /// <summary>
        /// Subscribed to the account-changed event. For each of the account's asset balances it
        /// updates the existing row with that key, or adds a new row when none exists.
        /// </summary>
        protected virtual void MultiDataCache_OnAddAccountEvent(SystemItem sender, Account acc)
        {
            if (myTable == null || acc == null)
                return;

            foreach (AssetBalance assetBalance in acc.assetBalances.Values)
            {
                var tableRow = myTable.RowByKey($"{acc.AccountLogin}:{assetBalance}");
                if (tableRow != null)
                {
                    tableRow.updateItem(tableRow.rowData);
                }
                else
                {
                    // As in AssetBalancesUpdateTable, an empty balance is skipped only for a
                    // Deposit account, unless old colors are on.
                    if (acc.AccountType != AccountType.Deposit || useOldColors || !assetBalance.IsEmpty)
                        myTable.AddItem(new AssetBalancesFormulirovator(acc, shell.GetDataCache(), assetBalance,
                            assetBalance.Asset));
                    // When a new row appears while the hints use the account currency, the hints
                    // are recomputed, since the new row may bring a different currency.
                    if (IsHintsFromAccountCurrency)
                        setUsdEquivalentTotal = true;
                }
            }
        }

        /// <summary>
        /// Imports account operations for each JSON account the importer lists. An "OK" result
        /// counts as a success. Any other result is split on ';' into message keys, each key is
        /// localized, and they are shown in one box labelled with the 1-based entry number. A
        /// summary is shown afterwards only when at least one entry succeeded.
        /// </summary>
        private void MenuImportAccountOperations_Click(object event_sender, EventArgs e)
        {
            try
            {
                AccountImporter accountImporter = new AccountImporter(new AppSettingsReader());
                List<JsonAccount> jsonAccounts = Importer<JsonAccount>.GetListOfObjects(accountImporter);
                int nNotErrorCount = 0;
                for (int i = 0; i < jsonAccounts.Count; i++)
                {
                    JsonAccount jsonAccount = jsonAccounts[i];
                    string strError = accountImporter.LoadAccountOperations(jsonAccount.id);
                    if (strError == "OK")
                    {
                        nNotErrorCount++;
                        continue;
                    }
                    string[] textError = strError.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
                    System.Text.StringBuilder strLine = new System.Text.StringBuilder();
                    for (int si = 0; si < textError.Length; si++)
                    {
                        strLine.Append(localizator.Text(textError[si]) + ". ");	
                    }
                    MessageBoxEx.Show(localizator.Text("screen.ImportAccountOperations.ErrorInLine") + " " + (i + 1) +
                                      ": " + strLine.ToString(), this.Text, MessageBoxButtons.OK,
                                      AdvancedMessageBoxIcon.None, true,
                                      null, null, true, "", AdvancedMessageBoxStyle.WhiteBlue);
                }
                if (nNotErrorCount > 0)
                {
                    // Example: with 3 of 5 entries succeeding, the second message reads as the
                    // success count, the "of" text, the total, then the success text. When all 5
                    // succeed, the single success text is shown instead.
                    if (nNotErrorCount == jsonAccounts.Count)
                        MessageBoxEx.Show(localizator.Text("screen.ImportAccountOperations.ImportSuccess"), this.Text,
                                          MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information, true,
                                          null, null, true, "", AdvancedMessageBoxStyle.WhiteBlue);
                    else
                        MessageBoxEx.Show(string.Format("{0} {1} {2} {3}", nNotErrorCount,
                                                        localizator.Text("screen.ImportAccountOperations.ImportOf"),
                                                        jsonAccounts.Count,
                                                        localizator.Text("screen.ImportAccountOperations.AccountImportedSuccess")),
                                          this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information, true,
                                          null, null, true, "", AdvancedMessageBoxStyle.WhiteBlue);
                }
            }
            catch (Exception ex)
            {
                // Import failures outside the per-entry errors are written to the console and
                // shown to the user.
                System.Console.WriteLine(ex.Message);
                MessageBoxEx.Show(ex.Message, this.Text, MessageBoxButtons.OK,
                                  AdvancedMessageBoxIcon.None, true,
                                  null, null, true, "", AdvancedMessageBoxStyle.WhiteBlue);
            }
        }

        /// <summary>
        /// The chooser's selection is offered for linking only when multiconnection is off.
        /// Otherwise null is returned.
        /// </summary>
        public override List<Account> GetLinkingAccount()
        {
            if (!MulticonnectionSettings.IsMulticonnectionEnabled())
                return accountChoose.SelectedItems;
            return null;
        }

        /// <summary>
        /// Returns the first checked row's settlement account, or null when nothing is checked.
        /// </summary>
        public override Account getAccount()
        {
            ArrayList checkedRows = myTable.checkedRows;
            if (checkedRows.Count > 0)
            {
                return ((AssetBalancesFormulirovator)checkedRows[0]).settlementAccount;
            }
            return null;
        }

        public override List<OrderProperty> GetActions
        {
            get { return accountOrderProperties; }
        }

        /// <summary>
        /// Account events are routed to MultiDataCache_OnAddAccountEvent and balance events to the
        /// balance handler. OnDisconnectFromCore removes the same pair.
        /// </summary>
        protected override void OnConnectToCore()
        {
            if (shell != null)
            {
                shell.DC.GetMultiDataCache().OnAccountChangedEvent += new SystemItem.Action2param(MultiDataCache_OnAddAccountEvent);
                shell.DC.GetMultiDataCache().OnAssetBalanceChangedEvent += new SystemItem.Action2param(AssetBalancesOnAssetBalanceChanged);
            }
            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            if (shell != null)
            {
                shell.DC.GetMultiDataCache().OnAccountChangedEvent -= new SystemItem.Action2param(MultiDataCache_OnAddAccountEvent);
                shell.DC.GetMultiDataCache().OnAssetBalanceChangedEvent -= new SystemItem.Action2param(AssetBalancesOnAssetBalanceChanged);
            }
            base.OnDisconnectFromCore();
        }

        /// <summary>
        /// Shows the import item only to users with FUNCTION_FUNDING and re-enables it. The
        /// separator follows FUNCTION_USERSADMIN. Any exception while adjusting the menu is caught
        /// and dropped.
        /// </summary>
        public override void preparePopup()
        {
            try
            {
                base.preparePopup();

                ToolStripMenuItem importAccountOperations = GetMenuCommandById("panel.accounts.menu.ImportAccountOperations");
                importAccountOperations.Visible = shell.DC.DCache.GetMyUser().isAllowedForMyUser("FUNCTION_FUNDING");
                importAccountOperations.Enabled = true;

                menuSeparator.Visible = shell.DC.GetIsAllowedNC("FUNCTION_USERSADMIN");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the action toolbar: the single-mode account chooser (with the all-accounts and
        /// total choices enabled) followed by the four buttons, added left to right in an HBox. The
        /// toolbar starts visible only in actions mode, and all buttons start disabled.
        /// </summary>
        private void PrepareActions()
        {
            actionToolbarPanel = new Panel() { Dock = DockStyle.Top, Height = 27 };
            this.Controls.Add(actionToolbarPanel);

            hBox = new HBox() { Dock = DockStyle.Fill, IndentBetweenItems = 4 };
            actionToolbarPanel.Controls.Add(hBox);

            accountChoose = new AccountChooseControl();
            accountChoose.Margin = Padding.Empty;
            accountChoose.Width = 150;
            accountChoose.onAccountChanged += OnAccountChanged;
            accountChoose.SingleMode = true;
            accountChoose.IsAllAccountsSelectable = true;
            accountChoose.IsTotalItemSelected = true;
            hBox.ControlCollection.Add(accountChoose);

            orderEntryButton = PrepareButton("panel.accounts.menu.OrderEntry");
            orderEntryButton.Click += new EventHandler(OnOrderEntryClick);
            hBox.ControlCollection.Add(orderEntryButton);

            withdrawButton = PrepareButton("panel.accounts.menu.Withdrawal");
            withdrawButton.Click += new EventHandler(WitdrawalClicked);
            hBox.ControlCollection.Add(withdrawButton);

            transferButton = PrepareButton("panel.accounts.menu.Transfer");
            transferButton.Click += new EventHandler(TransferButtonClicked);
            hBox.ControlCollection.Add(transferButton);

            reportsButton = PrepareButton("panel.accounts.menu.Reports");
            reportsButton.Click += new EventHandler(OnReportsClick);
            hBox.ControlCollection.Add(reportsButton);

            toolBarVisible = actionToolbarPanel.Visible = MulticonnectionSettings.IsActionsOnPanelsEnabled();
            SetPanelButtonsStatus(false);
        }

        /// <summary>
        /// Creates an auto-sized toolbar button with localized text. The 20-pixel left padding
        /// leaves room for the themed image that ThemeChanged sets.
        /// </summary>
        AdvancedButton PrepareButton(string localizationKey)
        {
            return new AdvancedButton()
            {
                Text = localizator.Text(localizationKey),
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleRight,
                MinimumSize = new System.Drawing.Size(0, 21),
                Padding = new System.Windows.Forms.Padding(20, 0, 0, 0),
                Style = AdvancedButtonStyle.mobileSelectionButton
            };
        }

        /// <summary>
        /// All four action buttons share one enabled state.
        /// </summary>
        void SetPanelButtonsStatus(bool oneAccountSelected)
        {
            orderEntryButton.Enabled =
                transferButton.Enabled =
                withdrawButton.Enabled =
                reportsButton.Enabled = oneAccountSelected;
        }

        public void OnReportsClick(object sender, EventArgs evargs)
        {
            GetReports();
        }

        /// <summary>
        /// Builds a comma-separated list of the checked rows' settlement accounts and trims the
        /// trailing comma. For example, two accounts A and B give "A,B,", which becomes "A,B".
        /// Actions mode and the classic mode call different ReportsClick overloads.
        /// </summary>
        private void GetReports()
        {
            ArrayList checkedRows = myTable.checkedRows;
            if (checkedRows == null || checkedRows.Count == 0)
                return;
            string logins = "";
            foreach (AssetBalancesFormulirovator formulirovator in checkedRows)
            {
                logins += formulirovator.settlementAccount.ToString() + ",";
            }
            if (logins.Length > 0)
            {
                logins = logins.Substring(0, logins.Length - 1);
            }
            if (MulticonnectionSettings.IsActionsOnPanelsEnabled())
            {
                MenuItemsClickHandlers.ReportsClick(logins);
            }
            else
            {
                MenuItemsClickHandlers.ReportsClick(null, logins);
            }
        }

        /// <summary>
        /// When the chooser holds more than one item, its selection is used. Otherwise its default
        /// all item is used. The matching rows are then checked, and if none match, the chooser's
        /// selection is linked out directly. The event's own argument is not used.
        /// </summary>
        private void OnAccountChanged(List<Account> accounts)
        {
            List<Account> currentAccounts = accountChoose.Items.Count > 1 ? accountChoose.SelectedItems : accountChoose.DefaultAllItem.ToList();
            List<FormulirovatorMain> formulirovators = ConvertAccountsToFormulirovators(currentAccounts, 1);
            myTable.SetCheckedRows(formulirovators, false, true);

            if (myTable.checkedRows.Count == 0)
            {
                AccountLinking_Out(accountChoose.SelectedItems);
            }

            //Чтоб заменить USD эквивалент в нижней части
            setUsdEquivalentTotal = true;
        }

        /// <summary>
        /// Opens order entry only for users allowed FUNCTION_TRADING.
        /// </summary>
        public void OnOrderEntryClick(object sender, EventArgs evArgs)
        {
            if (!shell.DC.GetIsAllowedNC("FUNCTION_TRADING"))
                return;
            showOrder(sender, evArgs);
        }

        /// <summary>
        /// The selected account is passed only when exactly one row is checked. Otherwise the
        /// transfer handler receives null.
        /// </summary>
        private void TransferButtonClicked(object sender, EventArgs e)
        {
            Account selectedAccount = null;
            if (myTable.CheckedRows.Count == 1)
            {
                selectedAccount = (myTable.CheckedRows[0].rowData as AssetBalancesFormulirovator).settlementAccount;
            }
            TransferClickHandler.TransferToAnotherAccountClick(selectedAccount);
        }

        /// <summary>
        /// Does nothing when the string from ReplacedDashedColorString is null. A string containing
        /// "http" is opened in the browser. Any other string starts the withdrawal handler, with
        /// the account and balance of the single checked row, or nulls when that is not exactly one
        /// row.
        /// </summary>
        private void WitdrawalClicked(object sender, EventArgs e)
        {
            if (DashedBackground.ReplacedDashedColorString() != null)
            {
                if (!DashedBackground.ReplacedDashedColorString().Contains("http"))
                {
                    Account selectedAccount = null;
                    AssetBalance assetBalance = null;
                    if (myTable.CheckedRows.Count == 1)
                    {
                        var tableRow = myTable.CheckedRows[0].rowData as AssetBalancesFormulirovator;
                        selectedAccount = tableRow.settlementAccount;
                        assetBalance = tableRow.settlementAssetBalance;
                    }
                
                    WithdrawalClickHandler.WithdrawalClick(selectedAccount, assetBalance);
                }
                else
                {
                    UrlHelpers.OpenInBrowser(DashedBackground.ReplacedDashedColorString());
                }
            }
        }
    }
}
