/*
 * Hosts a grid listing the accounts that follow one model portfolio. The constructor sets the
 * panel's base flags, binds the grid to an empty AccountTableItem for its column layout, and adds
 * search. populate later fills one row per account from the current session's calling group, then
 * recomputes columns and totals. The owner column gets a theme color on each row, and that color
 * is reapplied on every theme change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Panels;
using App.PortfolioManagement.AccountItems;
using com.TalnoNor.Trading.cache;
using QuickTableControls;
using TableRow = QuickTableControls.TableRow;
using GroupAccount = global::App.Portfolio.PortfolioSnapshot;

namespace App.PortfolioManagement.Accounts
{
    class AccountsPanel : ApplicationPanelBase
    {
        private global::Charting.AppContext app;
        private GroupAccount model;
        private QuickTable accountsGrid;
        private System.ComponentModel.IContainer components;

        public AccountsPanel(global::Charting.AppContext app, GroupAccount model)
        {
            TopLevel = false;
            Dock = DockStyle.Fill;
            isReadOnly = false;
            IsInitializing = false;
            isDirty = false;
            showTotals = false;
            Visible = true;
            isVisibleInitially = true;
            allowSorting = false;
            showFilter = false;
            FormBorderStyle = FormBorderStyle.None;
            isTopLevelShell = true;
            allowEditing = false;
            showFooter = false;
            showHeader = false;
            isResizable = false;

            accountsGrid = new QuickTable();
            accountsGrid.Dock = DockStyle.Fill;
            accountsGrid.BindTable(new AccountTableItem(), null);
            accountsGrid.AllowSorting = true;
            accountsGrid.simpleColoring = true;
            accountsGrid.AllowTotal = true;
            accountsGrid.AllowReorder = true;
            InitializeSearchControl(accountsGrid, null);
            Controls.Add(accountsGrid);

            this.app = app;
            this.model = model;
        }

        public override void populate()
        {
            base.populate();
            // Nothing is looked up when app is null; the group itself comes from the current user
            // session's data cache, not from app.
            var group = (app == null ? null : global::Charting.UserSession.Current.DCache)?.AccountCache?.GetGlobalContext().getCallingCtxGroup();
            if (group == null)
            {
                // Without a group the grid is left as it was.
                return;
            }
            // Live updating is switched on only for the batch of row insertions, and off again
            // before the columns are collected and applied and the total is recalculated.
            accountsGrid.IsLiveUpdating = true;
            foreach (Account account in group.GetAccountsForModel(model.PortfolioId))
            {
                TableRow row = accountsGrid.GetOrCreateRow(new AccountTableItem(account, app?.GetSettings()));
                AdjustOwnerColumnColorForTheme(row);
            }
            accountsGrid.IsLiveUpdating = false;
            accountsGrid.CollectUpdateColumns();
            accountsGrid.ApplyColumns(accountsGrid.Columns);
            RecalculateTotal();
        }

        private void AdjustOwnerColumnColorForTheme(TableRow row)
        {
            // Column 2 is the Owner column of AccountTableItem; the color is read from the current
            // theme each time.
            row.Cells[2, true].FillColor = AppContext2.Instance.ThemeColors.Colors.PortfolioManagementOwnerColumnColor;
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            
            if (accountsGrid != null)
            {
                // Existing rows keep the old fill until it is replaced here, because the color is
                // set only when populate adds a row or when the theme changes.
                foreach (TableRow row in accountsGrid.Rows)
                {
                    AdjustOwnerColumnColorForTheme(row);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "PortfolioModelAccountsPanel1";
        }
    }
}
