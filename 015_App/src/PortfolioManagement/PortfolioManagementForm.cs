/*
 * Shows a window with a list of portfolio models on the left and the accounts of the selected
 * model in a table on the right. LoadPortfolioModels fills the left list with a WITHOUT MODEL
 * entry plus one entry per model from the groups cache. Each selection change clears the table,
 * stores the parsed model id in _accountGroupId, and adds a row for every account id the groups
 * pack returns for it. A click in column 112 of an account row asks GroupService to remove that
 * account from the stored model. A static character buffer, shared by every instance, watches
 * typed keys and opens a new window on "*portfolio#".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.ConnectionSetup;
using App.Grid;
using App.Trading.Ui;
using GridCellEditors;

namespace PortfolioManagement
{
    public partial class PortfolioManagementForm : com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm
    {
        /// <summary>
        /// Id of the model whose accounts are shown; null while no parsable entry is selected, and
        /// row clicks do nothing in that state.
        /// </summary>
        private int? _accountGroupId;

        /// <summary>
        /// Creates the panels for displaying the portfolio models and their accounts.
        /// </summary>
        public PortfolioManagementForm()
        {
            this.Text = "Portfolio Mangement Console Screen";

            _pmGroupsListForm = new MultiSelectList()
            {
                ListIdentification = GridFlags.PortfolioModelList
            };
            _pmGroupsListForm.columns[1].ReadOnly = true;
            _pmGroupsListForm.SelectionChanged += PmGroupsListForm_SelectionChanged;

            _pmAccountListForm = new QuickTable();
            // A template row with no account gives the table its column set before any data is
            // added.
            _pmAccountListForm.SetRowTemplate(new di.AccountRow(null), null);

            // Column 112 acts as the remove action, matched by index in
            // PmAccountListForm_RowSelected.
            _pmAccountListForm.columns[112].IsActionColumn = true;

            _pmAccountListForm.RowSelected += PmAccountListForm_RowSelected;
            // Only columns 1 and 112 are shown, and each column's position in this array becomes
            // its display order (1 gets 0, 112 gets 1).
            var collumns = new[] { 1, 112 };
            for (var i = 0; i < _pmAccountListForm.columns.Count; i++)
            {
                if (collumns.Contains(i))
                {
                    // Of the shown columns, 112 is made editable here, while column 1 keeps the
                    // setting from the row template.
                    if (i == 111 || i == 112)
                        _pmAccountListForm.columns[i].ReadOnly = false;

                    _pmAccountListForm.columns[i].DisplayOrder = Array.FindIndex(collumns, w => w == i);
                    _pmAccountListForm.columns[i].Visible = true;
                }
                else
                {
                    // Every other column is hidden and locked.
                    _pmAccountListForm.columns[i].Visible = false;
                    _pmAccountListForm.columns[i].ReadOnly = true;
                }
            }

            // Column changes are applied first and the table is then rebuilt with them.
            _pmAccountListForm.UpdateColumns();
            _pmAccountListForm.Rebuild();

            // The table is added before the list, so WinForms docks the left list first and the
            // table fills the remaining space.
            _pmAccountListForm.Dock = DockStyle.Fill;
            _pmGroupsListForm.Dock = DockStyle.Left;

            Controls.Add(_pmAccountListForm);
            Controls.Add(_pmGroupsListForm);
        }

        /// <summary>
        /// Method that loads model portfolios into the left panel
        /// </summary>
        public void LoadPortfolioModels()
        {
            // A missing cache or pack at any step leaves the list untouched.
            var accountGroupPack = ApplicationContext.TerminalContext().ModuleBrokerage.DCache?.GetGroupsDataCache()?.GetGroupsPack();
            if (accountGroupPack is null)
                return;

            var models = new List<AppPaths.ListEntry>();
            // The WITHOUT MODEL entry uses id "-1", which later parses to -1 and is looked up with
            // GetAccountIds(-1) like any model.
            var withoutModel = new AppPaths.ListEntry();
            withoutModel.SetIsEnabled(true);
            withoutModel.SetId("-1");
            withoutModel.SetTitle("WITHOUT MODEL");
            models.Add(withoutModel);

            accountGroupPack.GetModels().ForEach(m =>
            {
                var entry = new AppPaths.ListEntry();
                entry.SetIsEnabled(true);
                entry.SetId(m.GetUid().ToString());
                entry.SetTitle(m.GetGroupName());
                models.Add(entry);
            });

            _pmGroupsListForm.SetData(models);

            // The count check keeps an empty list from being indexed.
            if (_pmGroupsListForm.TableData.Count > 0)
                _pmGroupsListForm.SelectItem(_pmGroupsListForm.TableData[0]);
        }

        /// <summary>
        /// Method that loads the accounts of the portfolio model selected in the left panel
        /// </summary>
        private void PmGroupsListForm_SelectionChanged(object sender, EventArgs e)
        {
            // State is reset before any check, so every early return leaves an empty table and a
            // null id.
            _accountGroupId = null;
            _pmAccountListForm.ClearList();

            if (_pmGroupsListForm.SelectedRows.Count == 0)
                return;

            var cell = _pmGroupsListForm.SelectedRows[0].Item as GridCell;
            if (cell == null)
                return;

            var value = cell.Data as AppPaths.ListEntry;
            if (value is null)
                return;

            if (string.IsNullOrEmpty(value.GetId()))
                return;

            // A non-numeric id stops here with _accountGroupId still null.
            if (!int.TryParse(value.GetId(), out var id))
                return;

            _accountGroupId = id;

            var accountGroupPack = ApplicationContext.TerminalContext().ModuleBrokerage.DCache?.GetGroupsDataCache();

            if (accountGroupPack is null)
                return;

            var group = accountGroupPack.GetGroupsPack();

            if (group is null)
                return;

            foreach (var accountId in group.GetAccountIds(id))
            {
                var account = ApplicationContext.TerminalContext().ModuleBrokerage.GetAccountCache().GetAccountByAccountId(accountId);
                if (account == null)
                {
                    // An id with no cached account shows one message for that account, and the
                    // loop goes on to the next id.
                    MessageBoxHelper.ShowWithFocus($"Account ID {accountId} assigned to system {group.GetGroupName()} ({group.GetGroupId()}) " +
                                    $" but not found in cache", null);
                    continue;
                }

                var pmAccount = com.TalnoNor.Trading.PortfolioManagement.Groups.PmAccount.Create(account);
                // Each row is built from the account, the last used asset and the account's
                // default asset balance.
                var itemData = new di.AccountRow(pmAccount.Account, ApplicationContext.TerminalContext().GetLastUsedAsset(), pmAccount.Account.assetBalanceDefault, pmAccount.Account.assetBalanceDefault.Asset);
                itemData.PortfolioAccount = pmAccount;
                di.AccountRow.OverWriteFieldForUid(_pmAccountListForm, _pmAccountListForm.AddItem(itemData));
            }
        }

        /// <summary>
        /// Holds at most the last 11 typed characters, which is the length of "*portfolio#". Being
        /// static, it is shared by all windows.
        /// </summary>
        private static Queue<char> _buf = new Queue<char>();

        /// <summary>
        /// Each call builds and shows a separate window, even when one is already open.
        /// </summary>
        private static void OpenNewPmModelWindow()
        {
            var form = new PortfolioManagementForm();
            form.LoadPortfolioModels();
            form.Show();
            form.BringToFront();
        }

        private void PmAccountListForm_RowSelected(GridItem item, int index)
        {
            var contentValue = item as di.AccountRow;
            var account = contentValue?.PortfolioAccount;
            if (account is null)
                return;

            //If we don't have an ID just return - We cant do anything, mean we haven't chosen from the list
            if (_accountGroupId is null)
                return;

            // The service is called only for column 112, and the row is removed only when the
            // service reports success.
            if (index == 112 && GroupService.RemoveAccountFromGroup(_accountGroupId.Value, account.Account, GroupKind.PortfolioModel))
                _pmAccountListForm.RemoveByUid(contentValue.ItemId);
        }

        /// <summary>
        /// Method that is invoked when a key is typed; opens the console on "*portfolio#".
        /// </summary>
        public static void OnKeyTyped(char ch)
        {
            _buf.Enqueue(ch);
            // For example, after typing "ab*portfolio#" the buffer holds "*portfolio#" and a
            // window opens on the final '#'.
            while (_buf.Count > 11)
                _buf.Dequeue();

            if (_buf.Last() == '#' && new string(_buf.ToArray()).Contains("*portfolio#"))
                OpenNewPmModelWindow();
        }
    }
}
