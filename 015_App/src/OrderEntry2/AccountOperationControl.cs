/*
 * Shows account operation records in a sortable, filterable QuickTable, where the user can edit
 * the cross price or counter amount and send approve or decline requests. The constructor builds
 * and configures the table, registers OnAccountOperationUpdated with the current UserSession and
 * loads the theme bitmaps; Unsubscribe is its counterpart and undoes the registration.
 * LoadOperations fills the table from the session's list, and update callbacks add or refresh
 * single rows; both pass each row through UpdateRowEditors, so only pending operations get editors
 * and buttons. A button click builds an AccountOperationRequest that SendRequest runs on a worker
 * thread, and ShowRequestResult reports a failed reply on the UI thread.
 */
using Accounts;
using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Connection;
using Core2;
using Instruments2;
using QuickTableControls;
using Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TableRow = QuickTableControls.TableRow;
using Condition2 = OrderTypes.Condition;
using AccountOperationInfo = OrderTypes.AccountOperationRecord;
using AccountOperationHandler = OrderTypes.AccountOperationHandler;

namespace OrderEntry2
{
    public partial class AccountOperationControl : UserControl, IThemeable
    {
        /// <summary>
        /// Holds every row; it is created in the constructor and also handed to the panel as its
        /// PositionStore.
        /// </summary>
        private QuickTable table;
        /// <summary>
        /// Parent panel; Unsubscribe clears it.
        /// </summary>
        private AccountOperationPanel accountPanel;
        /// <summary>
        /// These bitmaps are reloaded by ThemeChanged and copied by reference into the button cell
        /// styles of columns 8 and 9, so rows styled before a theme change keep the old images
        /// until UpdateRowEditors runs on them again.
        /// </summary>
        private Bitmap approveImage;
        private Bitmap approveHoverImage;
        private Bitmap declineImage;
        private Bitmap declineHoverImage;
        /// <summary>
        /// Worker that sends the latest approve or decline request; each new click aborts the
        /// previous worker, so at most one is tracked.
        /// </summary>
        private Thread requestThread;
        private System.ComponentModel.IContainer components;
        private Panel panelMain;

        /// <summary>
        /// Designer layout; the constructor later docks panelMain to fill the control, which
        /// overrides this fixed location and size.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelMain = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Location = new System.Drawing.Point(70, 41);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(152, 86);
            this.panelMain.TabIndex = 0;
            // 
            // AccountOperationCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.panelMain);
            this.Name = "AccountOperationCtrl";
            this.Size = new System.Drawing.Size(512, 240);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Only components is disposed here; the session subscription is removed by Unsubscribe,
        /// not by Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        public AccountOperationControl(AccountOperationPanel parentPanel)
        {
            this.InitializeComponent();
            this.accountPanel = parentPanel;
            this.table = new QuickTable();
            // An empty AccountOperationRow is bound as the column template.
            this.table.BindTable(new AccountOperationRow(), this.accountPanel);
            // The table takes its look from the theme and the row's column parameters: the panel
            // hands it no style object of its own in this version.
            this.table.AllowSorting = true;
            this.table.AllowColumnFilter = true;
            this.table.HeaderVisible = true;
            this.table.AllowGrouping = false;
            this.table.FullRowSelect = true;
            this.table.AllowRowDrag = false;
            this.table.Dock = DockStyle.Fill;
            if (FeatureToggles.IsMobile()) {
                this.table.DisplayMode = TableSelectionMode.Touch;
                this.table.TouchScrolling = true;
            }
            // Column 10, the counter amount, is moved to display position 7 before SortColumns is
            // called; elsewhere in this file, indices are data column numbers, not display
            // positions.
            this.table.tableColumns[10].DisplayIndex = 7;
            this.table.SortColumns();
            // Columns 8 and 9 become button columns that the user cannot change and that are drawn
            // without grid lines.
            this.table.tableColumns[8].UserChange = false;
            this.table.tableColumns[9].UserChange = false;
            this.table.tableColumns[8].AllwaysDrawGrid = false;
            this.table.tableColumns[9].AllwaysDrawGrid = false;
            this.table.tableColumns[8].IsButtonColumn = true;
            this.table.tableColumns[9].IsButtonColumn = true;
            this.table.tableColumns[5].RendereNumberChanged = true;
            this.table.tableColumns[10].RendereNumberChanged = true;
            this.panelMain.Controls.Add(this.table);
            this.table.BringToFront();
            // Button clicks and finished edits come back through these two handlers together with
            // the data column index.
            this.table.AfterButtonItem += new QuickTable.AfterButtonHandler(this.OnCellButtonClick);
            this.table.AfterEditItem += new QuickTable.AfterEditHandler(this.OnCellEdited);
            if (FeatureToggles.IsMobile()) {
                this.table.AmountText = new QuickTable.AmountTextHandler(parentPanel.SetAmountText);
            }
            this.table.MouseClick += new MouseEventHandler(parentPanel.OnAccountSelectionClick);
            if (this.accountPanel != null) {
                this.accountPanel.PositionStore = this.table;
            }
            this.panelMain.Dock = DockStyle.Fill;
            // Unsubscribe removes this subscription with a new delegate; that works because
            // delegates to the same method on the same instance compare equal.
            global::Charting.UserSession.Current.AddAccountOperationHandler(new AccountOperationHandler(this.OnAccountOperationUpdated));
            // Loads the button bitmaps last, so UpdateRowEditors has images before any row is
            // added.
            this.ThemeChanged();
        }

        /// <summary>
        /// Detaches the control from the session and the panel: it removes the update handler,
        /// drops the mobile amount-text callback, aborts any pending request thread and releases
        /// the panel reference.
        /// </summary>
        public void Unsubscribe()
        {
            global::Charting.UserSession.Current.RemoveAccountOperationHandler(new AccountOperationHandler(this.OnAccountOperationUpdated));
            if (this.table != null) {
                this.table.AmountText = null;
            }
            try {
                if (this.requestThread != null) {
                    this.requestThread.Abort();
                    this.requestThread = null;
                }
            } catch {
                //'There is no thread Status = Running'
            }
            this.accountPanel = null;
        }

        public void ThemeChanged()
        {
            if (this.table != null) {
                this.table.ThemeChanged();
            }
            this.approveImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_apply_default.png", false);
            this.approveHoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_apply_hover.png", false);
            this.declineImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            this.declineHoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
        }

        /// <summary>
        /// Adds or refreshes one row when the session reports an operation change. A linear scan
        /// finds the row by operation Id. A matching row is redrawn from the item it already holds,
        /// since accOperInfo is not copied into it; otherwise a new row is built from accOperInfo.
        /// Editors are recomputed in both cases because a status that has left 0 must lose its edit
        /// styles and buttons.
        /// </summary>
        public void OnAccountOperationUpdated(TradeHistory.DataCache2 sender, AccountOperationInfo accOperInfo)
        {
            try {
                if (accOperInfo == null) {
                    return;
                }
                TableRow iItem = null;
                for (int i = 0; i < this.table.Rows.Count; i++) {
                    if (this.table.Rows[i].Item is AccountOperationRow) {
                        AccountOperationRow ao = (AccountOperationRow)this.table.Rows[i].Item;
                        if (ao.AccountOperation != null && (ao.AccountOperation.Id == accOperInfo.Id)) {
                            iItem = this.table.Rows[i];
                            break;
                        }
                    }
                }
                if ((iItem != null)) {
                    iItem.updateItem(iItem.Item);
                } else {
                    AccountOperationRow fe = new AccountOperationRow(accOperInfo, Charting.AppContext.Instance.GetSettings());
                    iItem = this.table.GetOrCreateRow(fe);
                }
                this.UpdateRowEditors(iItem);
                this.table.ProcessUpdates();
            } catch (Exception exc) {
                // Failures are logged, not rethrown, so they do not reach the session callback.
                Utils.LogException(exc);
            }
        }

        /// <summary>
        /// Rebuilds the whole table: it clears all rows and creates one row per session record,
        /// each with its editors set. Every call creates new row objects, so ItemId values keep
        /// rising across reloads. If a call throws, the table stays empty or partly filled after
        /// ResetRows.
        /// </summary>
        public void LoadOperations()
        {
            try {
                this.table.ResetRows();
                List<AccountOperationInfo> vResult = global::Charting.UserSession.Current.GetAccountOperations();
                for (int i = 0; i < vResult.Count; i++) {
                    AccountOperationRow ao = new AccountOperationRow(vResult[i], Charting.AppContext.Instance.GetSettings());
                    TableRow iItem = this.table.GetOrCreateRow(ao);
                    this.UpdateRowEditors(iItem);
                }
            } catch (Exception exc) {
                Utils.LogException(exc);
            }
        }

        /// <summary>
        /// Writes an edited cross price (column 6) or counter amount (column 10) back into the
        /// operation record and derives the other value through Quantity. The value must be a boxed
        /// double; any other type throws on the cast and is logged. The finally block refreshes the
        /// row's columns and repaints even when the edit fails, so the cells show the record's
        /// values afterwards.
        /// </summary>
        public void OnCellEdited(Object sender, ITableItem item, int index, Object value, int comboIndex)
        {
            AccountOperationRow ao = item as AccountOperationRow;
            try {
                if (ao == null) {
                    return;
                }
                if (ao.AccountOperation == null) {
                    return;
                }
                AccountOperationInfo accOperInfo = ao.AccountOperation;
                Account account = global::Charting.UserSession.Current.GetAccountCache().FindAccountById(accOperInfo.CounterAccountId);
                // Rounding precision comes from the counter account's default asset. If that
                // account is missing, is a multi-asset account, or has no default balance, the
                // registered asset of the operation is used instead.
                Asset asset = account == null || account.AccountType == AccountType.MultiAsset || account.assetBalanceDefault == null ? global::Charting.UserSession.Current.DCache.FindAsset(accOperInfo.InstrumentId) : account.assetBalanceDefault.Asset;

                // Other column indices change nothing but still trigger the refresh in finally.
                switch (index) {
                    case 6:
                        accOperInfo.LotMultiplier = (double)value;
                        // Example: LotMultiplier 1.5 and Quantity 200 with asset.Point 2 give
                        // Total = Round(|1.5 * 200|, 2) = 300; the sign of the product is dropped.
                        accOperInfo.Total = Math.Round(Math.Abs((double)value * accOperInfo.Quantity), asset.Point);
                        break;
                    case 10:

                        accOperInfo.Total = (double)value;
                        // Example: Total -450 and Quantity 300 give LotMultiplier = Round(|-450 /
                        // 300|, 5) = 1.5; five places match the step of the column 6 editor. A
                        // Quantity of 0 yields infinity, or NaN for a zero total, and Math.Round
                        // returns it unchanged.
                        accOperInfo.LotMultiplier = Math.Round(Math.Abs((double)value / accOperInfo.Quantity), 5);
                        break;
                }
            } catch (Exception exc) {
                Utils.LogException(exc);
            } finally {
                if (this.table != null) {
                    if (ao?.Row != null) {
                        ao.Row.RefreshColumns(ao);
                        this.table.RequestRepaint();
                    }
                }
            }
        }

        /// <summary>
        /// Turns a click in column 8 or 9 into an AccountOperationRequest carrying the operation
        /// Id, Quantity and current LotMultiplier, with action 1 for column 8 and 2 for column 9.
        /// Rows without a resolved Account or operation are ignored. Any previous request thread is
        /// aborted first, and the new request starts on a worker so the click handler does not wait
        /// for the server.
        /// </summary>
        private void OnCellButtonClick(ITableItem item, int index)
        {
            if (!(item is AccountOperationRow)) {
                return;
            }
            AccountOperationRow ao = (AccountOperationRow)item;
            if (ao.Account == null || ao.AccountOperation == null) {
                return;
            }
            if (index == 8 || index == 9) {
                AccountOperationRequest pReq = new AccountOperationRequest();
                pReq.SetRequestId(ao.AccountOperation.Id);
                pReq.SetAmount(ao.AccountOperation.Quantity);
                pReq.SetCrossPrice(ao.AccountOperation.LotMultiplier);
                pReq.SetAction(index == 8 ? 1 : 2);
                try {
                    if (this.requestThread != null) {
                        this.requestThread.Abort();
                        this.requestThread = null;
                    }
                } catch {
                    //'There is no thread Status = Running'
                }
                this.requestThread = ThreadPool2.StartThread(new WaitCallback(this.SendRequest), pReq);
            }
        }

        /// <summary>
        /// Runs on the worker thread. When DCache is null the confirmation is not sent, but
        /// ShowRequestResult is still called with the unsent request.
        /// </summary>
        private void SendRequest(Object obj)
        {
            try {
                AccountOperationRequest vReq = obj as AccountOperationRequest;
                if ((vReq == null)) {
                    return;
                }
                if (((global::Charting.UserSession.Current.DCache != null))) {
                    global::Charting.UserSession.Current.DCache.ConfirmAccountOperation(vReq);
                }
                this.ShowRequestResult(vReq);
            } catch (Exception e) {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// When called from the worker, this method re-queues itself with BeginInvoke and returns,
        /// so the message box is only ever shown by the thread that owns the control.
        /// </summary>
        private void ShowRequestResult(Object obj)
        {
            try {
                AccountOperationRequest vReq = obj as AccountOperationRequest;
                if ((vReq == null)) {
                    return;
                }
                if (((this.InvokeRequired))) {
                    this.BeginInvoke(new WaitCallback(this.ShowRequestResult), new object[] { obj });
                    return;
                }
                string s = vReq.GetResponseText();
                // An empty or null response counts as success; otherwise the text must contain
                // accepted. Example: a reply reading Request accepted shows nothing, while any
                // other non-empty text appears in an error box.
                bool success = true;
                if ((!string.IsNullOrEmpty(s))) {
                    success = s.IndexOf("accepted") > -1;
                }
                if (success == false) {
                    AdvancedMessageBox.ShowWithFocus(Utils.FormatServerMessage(s), "Request operation", MessageBoxButtons.OK, AdvancedMessageBoxIcon.Error, true, null, null, true, "", MessageBoxOptions.None);
                }
            } catch (Exception e) {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Sets the editor style and enabled state of every cell in a row. Only while the
        /// operation's Status is 0, which is shown as pending, do columns 8, 9 and 10 get a style,
        /// plus column 6 when OperationType is 17, shown as a transfer. Every other cell, and every
        /// cell of a non-pending operation, is enabled and has its style cleared. Each styled cell
        /// is marked not enabled, because disable is set in all four cases.
        /// </summary>
        private void UpdateRowEditors(TableRow row)
        {
            try {
                if (this.table == null || row == null || !(row.Item is AccountOperationRow)) {
                    return;
                }
                AccountOperationInfo ai = ((AccountOperationRow)row.Item).AccountOperation;
                if ((ai == null)) {
                    return;
                }
                for (int i = 0; i < this.table.tableColumns.Count; i++) {
                    CellStyle cmb = null;
                    bool disable = false;
                    switch (i) {
                        case 6:
                            if (ai.OperationType == 17) {
                                cmb = new CellStyle();
                                cmb.Kind = 1;
                                // Cross price editor range; the minimum and the increment are both
                                // 0.00001 (1 at scale 5), matching five decimal places.
                                cmb.Maximum = new decimal(1316134902, 2328, 0, false, 1);
                                cmb.Minimum = new decimal(1, 0, 0, false, 5);
                                cmb.DecimalPlaces = 5;
                                cmb.Increment = new decimal(1, 0, 0, false, 5);
                                disable = true;
                            }
                            break;
                        case 8:
                            cmb = new CellStyle();
                            // Both button columns share the same Kind and differ only in their
                            // bitmaps.
                            cmb.Kind = 174;
                            disable = true;
                            cmb.Image = this.approveImage;
                            cmb.HoverImage = this.approveHoverImage;
                            break;
                        case 9:
                            cmb = new CellStyle();
                            cmb.Kind = 174;
                            cmb.Image = this.declineImage;
                            cmb.HoverImage = this.declineHoverImage;
                            disable = true;
                            break;
                        case 10:
                            cmb = new CellStyle();
                            cmb.Kind = 1;
                            // The minimum has the same bits as the maximum with the sign flag set,
                            // so the range is symmetric around zero.
                            cmb.Maximum = new decimal(1316134902, 2328, 0, false, 1);
                            cmb.Minimum = new decimal(1316134902, 2328, 0, true, 1);
                            // Precision follows the counter account's default asset unless that
                            // account is missing or multi-asset, in which case the operation's
                            // instrument asset is used; with no asset at all the editor falls back
                            // to 2 places and a 0.01 step.
                            Account account = global::Charting.UserSession.Current.GetAccountCache().FindAccountById(ai.CounterAccountId);
                            Asset asset = global::Charting.UserSession.Current.DCache != null ? global::Charting.UserSession.Current.DCache.FindAsset(ai.InstrumentId) : null;
                            if (account != null && account.AccountType != AccountType.MultiAsset)
                                asset = account.assetBalanceDefault.Asset;
                            cmb.DecimalPlaces = asset != null ? asset.Point : 2;
                            cmb.Increment = asset != null ? (decimal)asset.MinChange : new decimal(1, 0, 0, false, 2);
                            disable = true;
                            break;
                    }

                    if (ai.Status == (0) && cmb != null) {
                        row.Cells[i, true].IsEnabled = !disable;
                        row.Cells[i, true].Style = cmb;
                    } else {
                        row.Cells[i, true].IsEnabled = true;
                        row.Cells[i, true].Style = null;
                    }
                }
            } catch (Exception e) {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Forwards the conditions to the table when the list is non-empty or null; an empty list
        /// leaves the current filter as it is.
        /// </summary>
        public void ApplyConditions(List<Condition2> conditions)
        {
            if (conditions == null || conditions.Count > 0) {
                this.table.ApplyFilter(conditions, false, true);
            }
        }
    }
}
