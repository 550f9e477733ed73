/*
 * Shows and edits the accounts of one portfolio group in an embedded, non-detachable table panel,
 * with a tool bar holding a search control and an add button. SetGroup clears the table and fills
 * it through PopulateAccounts, which builds an AccountRow per account and styles its cells. The
 * add button, the Delete key, the remove button column and the session's free-account assignment
 * events all change the group and then add or remove rows. Changes to which accounts are present
 * or active are announced through ActiveAccountsChanged, and row selection through
 * AccountSelected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.PortfolioManagement.Groups;
using AccountLookup;
using AccountSelection;
using Core2;
using PortfolioGroups;
using Positions;
using QuickTableControls;
using Resources;
using TablePanel = App.Panels.ApplicationPanelBase;
using PmGroup = PortfolioGroups.AccountGroup;

namespace App.PortfolioManagement
{
    internal class PortfolioAccountsPanel : TablePanel
    {
        private Panel toolBarPanel;

        private AdvancedButton addButton;

        /// <summary>
        /// The group whose accounts are shown. While it is null, the add button is disabled and the
        /// add, remove and assign handlers return early.
        /// </summary>
        private PmGroup currentGroup;

        /// <summary>The panel's application context (= the base's application): its session settings.</summary>
        private global::Charting.AppContext session => application;

        /// <summary>
        /// Raised after rows are added or removed, or after an account's Active flag changes.
        /// </summary>
        public event Action ActiveAccountsChanged;

        /// <summary>
        /// Carries the first selected row's account, or null when nothing is selected.
        /// </summary>
        public event Action<Account> AccountSelected;
        /// <summary>
        /// Order matters here. The table must exist before the tool bar, ThemeChanged and SetGroup
        /// reach PositionStore. addButton must exist before Localize sets its tooltip and
        /// SetGroup(null, null) disables it.
        /// </summary>
        public PortfolioAccountsPanel(global::Charting.AppContext application) : base(application)
        {
            TopLevel = false;
            base.Dock = DockStyle.Fill;
            ShowAccountSelector = (ShowSymbolSelector = false);
            showSummary = false;
            IsDetachable = false;
            Visible = true;
            showAccountBalance = true;
            ShowStatusBar = false;
            IsEmbedded = true;
            FormBorderStyle = FormBorderStyle.None;
            HasHeader = false;
            allowDetach = false;
            ShowLinkButton = false;
            ShowSettingsButton = false;
            showExportButton = false;
            Width = 300;
            // The panel's table (the base creates none), filling the panel under the tool bar added below.
            PositionStore = new QuickTable { Dock = DockStyle.Fill };
            Controls.Add(PositionStore);
            // The bound template row has no portfolio account. The handlers below ignore such
            // rows.
            PositionStore.BindTable(new AccountRow(), this);
            // Clicks in column 112 arrive at OnAfterViewCellValueChange, which removes that row's
            // account from the group.
            PositionStore.tableColumns[112].IsButtonColumn = true;
            PositionStore.AfterButtonItem += OnAfterViewCellValueChange;
            PositionStore.AfterEditItem += OnViewCellValueChange;
            PositionStore.KeyDown += OnKeyDown;
            PositionStore.SelectionChanged += OnSelectionChanged;
            InitializeColumns();
            SuspendLayout();
            toolBarPanel = new Panel();
            toolBarPanel.Dock = DockStyle.Top;
            toolBarPanel.Size = new Size(300, 26);
            Controls.Add(toolBarPanel);
            InitializeSearchControl(null, toolBarPanel);
            ShowToolBar = true;
            addButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)addButton).BeginInit();
            addButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            addButton.Location = new Point(1, 0);
            addButton.Size = new Size(25, 25);
            addButton.Style = AdvancedButtonStyle.ToolBar;
            addButton.Click += OnAddDictionaryButtonClick;
            ((System.ComponentModel.ISupportInitialize)addButton).EndInit();
            toolBarPanel.Controls.Add(addButton);
            ResumeLayout(performLayout: false);
            ThemeChanged();
            Localize();
            // Starts with no group: an empty table and a disabled add button.
            SetGroup(null, null);
            // Assignment events are followed only when the panel has an application context.
            // destroy uses the same check before unsubscribing.
            if (session != null)
            {
                global::Charting.UserSession.Current.GetFreeAccounts().AccountAssigned += OnAccountAssigned;
                global::Charting.UserSession.Current.GetFreeAccounts().AccountUnassigned += OnAccountUnassigned;
            }
        }


        /// <summary>
        /// Matches rows by the AccountId of their portfolio account. Every row item is cast to
        /// AccountRow, and when nothing matches, SelectItem receives null.
        /// </summary>
        private void SelectRow(PmAccount obj)
        {
            if (PositionStore.Rows.Count == 0 || obj == null)
            {
                return;
            }

            TableRow rowById = PositionStore.Rows.FirstOrDefault(r =>
                ((AccountRow)r.Item).PortfolioAccount.AccountId == obj.AccountId);
                
            PositionStore.SelectItem(rowById);
        }

        /// <summary>
        /// Returns null when nothing is selected or the selected row has no portfolio account.
        /// </summary>
        internal PmAccount GetSelectedAccount()
        {
            return (PositionStore.SelectedTableRows.FirstOrDefault()?.Item as AccountRow)?.PortfolioAccount;
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (PositionStore.SelectedRows.Count > 0)
            {
                AccountSelected?.Invoke(((AccountRow)PositionStore.SelectedRows[0]).GetCurrentAccount());
                return;
            }

            AccountSelected?.Invoke(null);
        }

        /// <summary>
        /// Delete removes every selected account through the same path as the remove button. The
        /// selection is copied to a list first because each removal takes rows out of the table
        /// during the loop.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete)
            {
                return;
            }
            
            foreach (AccountRow r in PositionStore.SelectedRows.Cast<AccountRow>().Where(x=>x!=null).ToList())
            {
                OnAfterViewCellValueChange(r, 112);                
            }
        }
        

        /// <summary>
        /// Left empty because rows come from SetGroup and the account handlers instead.
        /// </summary>
        public override void populate()
        {
        }

        /// <summary>
        /// Clears all rows before loading the new group's accounts, then selects pmAccount's row if
        /// one is given. A null group leaves the table empty.
        /// </summary>
        public void SetGroup(PmGroup group, PmAccount pmAccount)
        {
            currentGroup = group;
            addButton.Enabled = currentGroup != null;
            PositionStore.ResetRows();
            if (currentGroup != null)
            {
                PopulateAccounts(currentGroup.GetPmAccounts());
            }
            SelectRow(pmAccount);
        }

        /// <summary>
        /// Shows the session's free accounts in a lookup dialog and adds the chosen ones to the
        /// current group. It returns without changes when there is no free-accounts provider, no
        /// group or an empty choice.
        /// </summary>
        private void OnAddDictionaryButtonClick(object sender, EventArgs e)
        {
            var accountsProvider = global::Charting.UserSession.Current?.DCache?.GetFreeAccounts();
            if (accountsProvider == null || currentGroup == null)
            {
                return;
            }

            var selectedAccounts = AccountLookupComboBox<Account>.ShowLookupDialog(accountsProvider.GetAccounts(), this.FindForm(), true, false);
            if (selectedAccounts.Count == 0)
            {
                return;
            }

            // The list CreateAccounts returns is what becomes new rows. Rows already shown are
            // left as they are.
            var selectedPmAccounts = currentGroup.CreateAccounts(selectedAccounts.Select(x => x.AccountId).ToList(), false);
            currentGroup.NotifyChanged();
            PopulateAccounts(selectedPmAccounts);
        }

        /// <summary>
        /// Appends rows without clearing existing ones. Group expansion is saved before the batch
        /// and groups are rebuilt after it, with live updating on in between. Accounts whose
        /// Account is null are skipped, and ActiveAccountsChanged fires even for an empty list.
        /// </summary>
        private void PopulateAccounts(List<PmAccount> pmAccounts)
        {
            PositionStore.SaveGroupExpansion();
            PositionStore.IsLiveUpdating = true;
            foreach (PmAccount r in pmAccounts)
            {
                if (r.Account != null)
                {
                    // Each row is built from the account's default asset balance and that
                    // balance's asset.
                    AccountRow accountRow = new AccountRow(r.Account, session?.GetSettings(), r.Account.assetBalanceDefault,
                        r.Account.assetBalanceDefault.Asset) { PortfolioAccount = r };
                    TableRow row = PositionStore.GetOrCreateRow(accountRow);
                    SetupRowColors(row);
                    AccountRow.ApplyRowColumns(PositionStore, row);
                }
            }
            PositionStore.RebuildGroups(null);
            PositionStore.IsLiveUpdating = false;
            PositionStore.RequestRepaint();
            ActiveAccountsChanged?.Invoke();
        }
        
        /// <summary>
        /// Called both when a row is created and when the theme changes, so the highlight follows
        /// the current theme.
        /// </summary>
        private void SetupRowColors(TableRow row)
        {
            row.Cells[27, true].HighlightColor = AppContext2.Instance.ThemeColors.Colors.PortfolioManagementOwnerColumnColor;
        }

        /// <summary>
        /// Showing or hiding the tool bar also attaches the search control to toolBarPanel or
        /// detaches it. The null check covers calls made before toolBarPanel exists.
        /// </summary>
        public override bool ShowToolBar
        {
            get => base.ShowToolBar;
            set
            {
                base.ShowToolBar = value;
                if (toolBarPanel != null)
                {
                    toolBarPanel.Visible = value;
                }
                SetUpSearchControl(null, ShowToolBar ? toolBarPanel : null, false);
            }
        }

        /// <summary>
        /// Refreshes the add icon, and for every row the remove icons in cell 112 and the column 27
        /// highlight. Each row must already carry a style in cell 112, as ApplyRowColumns gives it.
        /// </summary>
        public override void ThemeChanged()
        {
            if (addButton != null)
            {
                addButton.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_add.png", false);
            }
            if (PositionStore != null)
            {
                foreach (TableRow item in PositionStore.Rows)
                {
                    CellStyle style = item.Cells[112, true].Style;
                    style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                    style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                    SetupRowColors(item);
                }
            }
            base.ThemeChanged();
        }

        public override void Localize()
        {
            TooltipTypes.ToolTipR.Instance().SetToolTip(addButton, global::Charting.Localization2.Translate("panel.PortfolioManagement.AccountsPanel.AddButton.Tooltip"), false, false);
            base.Localize();
        }

        /// <summary>
        /// Unsubscribes under the same session check used when subscribing. It also detaches the
        /// table's button, edit and selection handlers before the base cleanup.
        /// </summary>
        public override void destroy()
        {
            if (session != null)
            {
                global::Charting.UserSession.Current.GetFreeAccounts().AccountAssigned -= OnAccountAssigned;
                global::Charting.UserSession.Current.GetFreeAccounts().AccountUnassigned -= OnAccountUnassigned;
            }

            if (PositionStore != null)
            {
                PositionStore.AfterButtonItem -= OnAfterViewCellValueChange;
                PositionStore.AfterEditItem -= OnViewCellValueChange;
                PositionStore.SelectionChanged -= OnSelectionChanged;
            }
            base.destroy();
        }
        
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // The column layout is applied again after the base reset.
            InitializeColumns();
        }
        
        /// <summary>
        /// Makes only columns 111, 1, 27, 2 and 112 visible, in that order. Each one gets its
        /// position in newColumnOrder as its DisplayIndex; for example, column 27 gets 2. Columns
        /// 111 and 112 are also unhidden, and every other column is made invisible.
        /// </summary>
        private void InitializeColumns()
        {
            var newColumnOrder = new[] {111, 1, 27, 2, 112};
            for (int i = 0; i < PositionStore.tableColumns.Count; i++)
            {
                if (newColumnOrder.Contains(i))
                {
                    if (i == 111 || i == 112)
                    {
                        PositionStore.tableColumns[i].Hidden = false;
                    }
                    PositionStore.tableColumns[i].DisplayIndex = Array.FindIndex(newColumnOrder, w => w == i);
                    PositionStore.tableColumns[i].Visible = true;
                }
                else
                {
                    PositionStore.tableColumns[i].Visible = false;
                }
            }
            PositionStore.CollectUpdateColumns();
            PositionStore.SortColumns();
        }

        /// <summary>
        /// Also reached from the Delete key and from unassignment events. Only index 112 acts, and
        /// the row is removed only when the group reports that it removed the account.
        /// </summary>
        private void OnAfterViewCellValueChange(ITableItem item, int index)
        {
            var accountItem = item as AccountRow;
            PmAccount pmAccount = accountItem?.PortfolioAccount;
            if (pmAccount == null)
            {
                return;
            }
            if (currentGroup == null)
            {
                return;
            }

            if (index == 112)
            {
                if (currentGroup.RemoveAccount(pmAccount))
                {
                    PositionStore.RemoveRow(accountItem.ItemId);
                    ActiveAccountsChanged?.Invoke();
                }
            }
        }
        /// <summary>
        /// An edit in column 111 sets the account's Active flag from the cell value, which must be
        /// a bool. Any edit of a row with a portfolio account then refreshes that row and repaints
        /// the table.
        /// </summary>
        private void OnViewCellValueChange(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            var accountItem = item as AccountRow;
            PmAccount pmAccount = accountItem?.PortfolioAccount;
            if (pmAccount == null)
            {
                return;
            }

            if (index == 111)
            {
                pmAccount.Active = (bool) value;
                ActiveAccountsChanged?.Invoke();
            }
            accountItem.Row.RefreshColumns(accountItem);
            PositionStore.RequestRepaint();
        }

        /// <summary>
        /// Acts only when the assigned model matches the current group. NotifyChanged runs only if
        /// an account was created, but PopulateAccounts runs either way.
        /// </summary>
        private void OnAccountAssigned(int modelId, string accountId)
        {
            if (currentGroup != null && currentGroup.ModelId == modelId)
            {
                var createdPmAccounts = currentGroup.CreateAccounts(new List<string> { accountId }, true);
                if (createdPmAccounts.Count > 0)
                {
                    currentGroup.NotifyChanged();
                }

                PopulateAccounts(createdPmAccounts);
            }
        }

        /// <summary>
        /// modelId is not checked; the row is matched only by accountId. The loop stops after the
        /// first match because the removal changes PositionStore.Rows.
        /// </summary>
        private void OnAccountUnassigned(int modelId, string accountId)
        {
            foreach (var row in PositionStore.Rows)
            {
                var accountItem = (row?.Item as AccountRow);
                PmAccount pmAccount = accountItem?.PortfolioAccount;
                if (pmAccount != null && pmAccount.AccountId == accountId)
                {
                    OnAfterViewCellValueChange(accountItem, 112);
                    break;
                }
            }
        }
    }
}
