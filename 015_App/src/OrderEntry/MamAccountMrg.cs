/*
 * Shows the members of an account group in an editable grid and checks whether each selected
 * member can take the group's order. Setting AccountList binds each member to its cached account
 * and builds one row per member. Edits to the selection or quantity cells only set needsRecalc.
 * RecalculateMargins later recomputes the margin figures when that flag is set, validates every
 * bound row, counts errors on the group and clears the flag. The warning panel and its navigation
 * and exclude buttons take effect only after BindWarningControls has handed them in, and
 * ReleaseAccounts detaches them again.
 */
namespace OrderEntry {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.cache;
    using Panels;
    public partial class MamAccountMrg : System.Windows.Forms.UserControl, Localization.IPanelControl {
        /// <summary>
        /// Returns the grid built in the constructor, which is already docked inside
        /// panelAccountTable.
        /// </summary>
        public QuickTables.QuickTable2 Table {
            get {
                return  table;
            }

        }
        /// <summary>
        /// The setter unsubscribes from the old group first, so the old group stops marking this
        /// control stale. It subscribes to the new group only after RefreshAccounts has rebuilt the
        /// rows, and RefreshAccounts sets needsRecalc itself. Assigning null clears the grid and
        /// leaves no subscription.
        /// </summary>
        public Calendar.AccountGroup AccountList {
            get {
                return  accountList;
            }

            set {
                if ((accountList) != (null)) {
                    accountList.RemoveChangedHandler(OnAccountGroupChanged);
                }

                accountList = value;
                RefreshAccounts();
                if ((accountList) != (null)) {
                    accountList.AddChangedHandler(OnAccountGroupChanged);
                }

            }

        }
        /// <summary>
        /// Only marks the figures stale; the margin work waits until RecalculateMargins finds
        /// needsRecalc set.
        /// </summary>
        private void OnAccountGroupChanged() {
            needsRecalc = true;
        }
        /// <summary>
        /// InitializeComponent must run first, because the grid is added to panelAccountTable,
        /// which it creates. Grid settings are copied only when a parent panel is given; a null
        /// parent leaves the grid's own settings in place.
        /// </summary>
        public MamAccountMrg(Panels.MainPanel parentPanel) {
            InitializeComponent();
            ownerPanel = parentPanel;
            panelInfo.Visible = false;
            table = new QuickTables.QuickTable2();
            table.Initialize(new MamAccountTableModel(), ownerPanel);
            if ((ownerPanel) != (null)) {
                table.GridSettings = ownerPanel.GridSettings;
            }
            table.IsEditable = true;
            ConfigureColumns();
            // Routes every finished cell edit to OnCellValueChanged, which turns selection and
            // quantity edits into member changes.
            table.AfterEdit += new QuickTables.QuickTable2.CellEditedHandler(OnCellValueChanged);
            panelAccountTable.Controls.Add(table);
            table.Dock = System.Windows.Forms.DockStyle.Fill;
            table.BringToFront();
            table.RefreshTotals();
            // Loads the remove icons before any rows exist, because SetupRowEditors copies
            // removeIcon and removeHoverIcon into each new row's column 15.
            ThemeChanged();
        }
        /// <summary>
        /// Works on fixed column positions, so the table model must provide at least 20 columns,
        /// since index 19 is used. Column 15 holds the remove button that SetupRowEditors sets up.
        /// </summary>
        public void ConfigureColumns() {
            if ((table) != (null)) {
                table.ShowHeader = true;
                table.MultiSelect = true;
                table.FullRowSelect = true;
                table.ShowTotals = true;
                table.AllowColumnReorder = false;
                // Makes columns 1 through 10 sortable, except column 9, and resets their display
                // mode.
                for (int i = 1; (i < 11); i++) {
                    if ((i != 9)) {
                        table.tableColumns[i].Sortable = true;
                        table.tableColumns[i].DisplayMode = HotKeys.ColumnDisplayMode.Default;
                    }

                }

                table.tableColumns[0].Width = 50d;
                table.tableColumns[2].Hidden = true;
                table.tableColumns[3].Visible = false;
                table.tableColumns[12].Visible = false;
                table.tableColumns[13].Visible = false;
                table.tableColumns[19].Visible = false;
                // Swaps display positions: column 15 moves to position 20 and column 19 takes
                // position 15.
                table.tableColumns[15].DisplayIndex = 20;
                table.tableColumns[19].DisplayIndex = 15;
                // The column changes above reach the grid only through ApplyColumns and
                // UpdateLayout.
                table.ApplyColumns();
                table.UpdateLayout();
            }

        }
        /// <summary>
        /// Undoes BindWarningControls and the AccountList subscription, so neither the buttons nor
        /// the group keep calling into this control. The rows already in the grid stay, because
        /// accountList is cleared directly rather than through the AccountList setter.
        /// </summary>
        public void ReleaseAccounts() {
            if (((viewButton) != (null)) && ((nextButton) != (null))) {
                viewButton.Click -= OnNavigateErrorClick;
                excludeButton.Click -= OnExcludeClick;
                nextButton.Click -= OnNavigateErrorClick;
                prevButton.Click -= OnNavigateErrorClick;
            }

            ownerPanel = null;
            if ((accountList) != (null)) {
                accountList.RemoveChangedHandler(OnAccountGroupChanged);
            }

            accountList = null;
        }
        public void NoOp() {
        }
        /// <summary>
        /// Reads both icons from the current palette, then patches column 15 of every existing row
        /// so rows built under the old theme show the new icons. Rows whose column 15 has no format
        /// are skipped; SetupRowEditors assigns that format only to rows with a bound account.
        /// </summary>
        public void ThemeChanged() {
            removeIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            removeHoverIcon = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            if ((table) != (null)) {
                table.ThemeChanged();
                foreach (QuickTables.TreeRow row in table.Rows) {
                    if ((row.Item) != (null) && (row.Cells[15].Format) != (null)) {
                        row.Cells[15].Format.Image = removeIcon;
                        row.Cells[15].Format.HoverImage = removeHoverIcon;
                    }

                }

            }

            // The control and the table panel take the palette's window background so that no old
            // colour shows around the grid.
            this.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            panelAccountTable.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            if ((table) != (null)) {
                table.ThemeChanged();
            }

        }
        /// <summary>
        /// Rebuilds every row from the current group. With no group it empties the grid and returns
        /// early, which also skips setting needsRecalc. The cached account dictionary is fetched
        /// once. An exception is logged and leaves the rows added so far, and needsRecalc is still
        /// set.
        /// </summary>
        public void RefreshAccounts() {
            try {
                if ((accountList) == (null)) {
                    table.ClearRows();
                    table.RefreshTotals();
                    return;
                }
                Calendar.AccountGroup group = accountList;
                System.Collections.Generic.Dictionary<string, com.TalnoNor.Trading.cache.Account> accounts = AppContext2.AppContext.CurrentUser().Connection.GetAccounts();
                table.ClearRows();
                bool found = false;
                // Access rules exist only while a user is logged in. Otherwise rules stays null
                // and found stays false, and both are passed on to every member as they are.
                IOrderEntryView.AccessRule[] rules = ((AppContext2.AppContext.CurrentUser().Connection.DCache.LoggedUser) == (null)) ? (null) : AppContext2.AppContext.CurrentUser().Connection.DCache.GetAccessRules(AppContext2.AppContext.CurrentUser().Connection.DCache.LoggedUser.Pin, ref found);
                for (int i = 0; (i < group.GetMembers().Count); i++) {
                    // A member whose id is not in the dictionary is bound to null, and
                    // AddAccountRow then treats it as a row that cannot be selected.
                    group.GetMembers()[i].BindAccount((accounts.ContainsKey(group.GetMembers()[i].GetAccountId())) ? accounts[group.GetMembers()[i].GetAccountId()] : (null), rules, found);
                    // Each member gets its own model carrying the current user's preferences, and
                    // the model becomes the row's item.
                    MamAccountTableModel model = new MamAccountTableModel(group.GetMembers()[i], AppContext2.AppContext.CurrentUser().GetPreferences());
                    AddAccountRow(model);
                }

                // Marks the group modified even when it has no members, because the grid was
                // rebuilt either way.
                accountList.SetModified(true);
            } catch (System.Exception ex) {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

            needsRecalc = true;
        }
        /// <summary>
        /// Members without a cached account are deselected and their checkbox in column 0 is
        /// locked, so they count neither as active nor in the selection checks of
        /// RecalculateMargins. Null grid, item or member is ignored.
        /// </summary>
        public void AddAccountRow(MamAccountTableModel item) {
            try {
                if ((((table) == (null)) || ((item) == (null))) || ((item.Account) == (null))) {
                    return;
                }

                if ((item.Account.GetAccount() == null)) {
                    item.Account.IsSelected = false;
                }

                QuickTables.TreeRow row = table.AddRow(item);
                // UpdateRowColour needs item.Row and does nothing while it is null, so it runs
                // only after table.AddRow.
                UpdateRowColour(item);
                SetupRowEditors(row);
                // Locked after SetupRowEditors, which returns early for these rows and so adds no
                // editor that could unlock the checkbox.
                if ((item.Account.GetAccount() == null)) {
                    row.Cells[0].IsReadOnly = true;
                }

            } catch (System.Exception ex) {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

            needsRecalc = true;
        }
        /// <summary>
        /// Deselected members are drawn in the palette's disabled-button text colour and selected
        /// ones in the normal table colour. The palette is read each time, so the colours follow
        /// the current theme.
        /// </summary>
        private void UpdateRowColour(MamAccountTableModel accountMember) {
            try {
                if ((((accountMember) == (null)) || ((accountMember.Account) == (null))) || ((accountMember.Row) == (null))) {
                    return;
                }

                QuickTables.TreeRow row = accountMember.Row;
                if ((accountMember.Account.IsSelected == false)) {
                    row.ForeColour = AppContext2.ThemeManager.Current2().ThemePalette.Button_text_disable;
                }
                else {
                    row.ForeColour = AppContext2.ThemeManager.Current2().ThemePalette.TableForeColor;
                }

            } catch (System.Exception ex) {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

        }
        /// <summary>
        /// Walks every column index but creates formats only for columns 0, 5 and 15. The row must
        /// carry a MamAccountTableModel with a bound account, or it gets no editors. Column 0 feeds
        /// the selection and column 5 the quantity in OnCellValueChanged.
        /// </summary>
        private void SetupRowEditors(QuickTables.TreeRow row) {
            try {
                if (((((table) == (null)) || ((row) == (null))) || (!(((object)(row.Item)) is MamAccountTableModel)))) {
                    return;
                }

                MamAccountTableModel item = ((MamAccountTableModel)(row.Item));
                if (((((item) == (null)) || ((item.Account) == (null))) || ((item.Account.GetAccount()) == (null)))) {
                    return;
                }

                for (int i = 0; (i < table.tableColumns.Count); i++) {
                    QuickTables.CellFormat editor = null;
                    bool isProtectedColumn = true;
                    switch (i) {
                        case 0: {
                            editor = new QuickTables.CellFormat();
                            editor.EditorType = 4;
                            break;
                        }

                        case 5: {
                            editor = new QuickTables.CellFormat();
                            editor.EditorType = 1;
                            // The decimal constructor takes low, mid and high words, a sign and a
                            // scale, so 10000 at scale 1 is 1000.0 and 1 at scale 2 is 0.01. The
                            // quantity editor therefore ranges from 0.01 to 1000 in steps of 0.01.
                            editor.MaxValue = new decimal(10000, 0, 0, false, ((byte)(1)));
                            editor.MinValue = new decimal(1, 0, 0, false, ((byte)(2)));
                            editor.DecimalPlaces = 2;
                            editor.Increment = new decimal(1, 0, 0, false, ((byte)(2)));
                            break;
                        }

                        case 15: {
                            editor = new QuickTables.CellFormat();
                            editor.EditorType = 174;
                            // Uses the icons last loaded by ThemeChanged; later theme changes
                            // reach this format through the loop in ThemeChanged.
                            editor.Image = removeIcon;
                            editor.HoverImage = removeHoverIcon;
                            break;
                        }

                    }
                    if ((editor) != (null)) {
                        if ((i != 0)) {
                            row.Cells[i].IsReadOnly = (isProtectedColumn != true);
                        }
                        else {
                            row.Cells[0].IsReadOnly = false;
                        }

                        // Setting Format replaces any format the cell had before.
                        row.Cells[i].Format = editor;
                    }

                }

            } catch (System.Exception ex) {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

        }
        /// <summary>
        /// Passed as the callback to CalculateInitialMargin; when it fires, the next
        /// RecalculateMargins pass recomputes the figures.
        /// </summary>
        private void OnMarginCalculated() {
            needsRecalc = true;
        }
        /// <summary>
        /// Needs a grid, a group and an instrument on the group, or it returns and changes nothing.
        /// It makes one pass over the rows, recomputing figures only while needsRecalc is set and
        /// validating every bound row each time. It then adjusts the checkboxes, the warning panel
        /// and the totals. An exception is logged, and needsRecalc is left set because the line
        /// that clears it is skipped.
        /// </summary>
        public void RecalculateMargins() {
            try {
                if (((((table) == (null)) || ((accountList) == (null))) || ((accountList.GetInstrument()) == (null)))) {
                    return;
                }

                // The group's counters are rebuilt from scratch in each pass, so rows removed or
                // deselected since the last pass drop out of them.
                accountList.ErrorCount = 0;
                accountList.ActiveCount = 0;
                accountList.HasMixedAccountTypes = false;
                bool accType = false;
                bool accTypeSet = false;
                for (int i = 0; (i < table.Rows.Count); i++) {
                    QuickTables.TreeRow row = table.Rows[i];
                    if ((row.Item is MamAccountTableModel)) {
                        MamAccountTableModel item = ((MamAccountTableModel)(row.Item));
                        if ((item.Account) != (null)) {
                            UpdateRowColour(item);
                            // Flags the row for redraw so the new colours and values appear when
                            // RefreshRows runs at the end.
                            row.NeedsUpdate = true;
                            if ((item.Account.GetAccount()) != (null)) {
                                com.TalnoNor.Trading.cache.Account account = item.Account.GetAccount();
                                // While needsRecalc is clear the stored figures are reused; the
                                // checks below still run on them.
                                if ((needsRecalc == true)) {
                                    // Figures are computed only when the account has a data cache
                                    // and there is a last quote or the order type is not 10031.
                                    // Failing that, all four figures are reset to zero.
                                    if ((((account) != (null)) && ((account.DataCache) != (null))) && (((accountList.GetInstrument().LastQuote) != (null)) || (accountList.GetOrderType() != 10031))) {
                                        // Both spread-adjusted prices are 0 when there is no last
                                        // quote; they feed only the quantity calculation on the
                                        // next line.
                                        decimal lastAsk = (((accountList.GetInstrument().LastQuote) != (null)) ? ((decimal)(com.TalnoNor.Trading.util.Utils.ValueOrDefault(accountList.GetInstrument().LastQuote.AskSpread(account, accountList.GetInstrument()), 0d))) : ((decimal)(0m)));
                                        decimal lastBid = (((accountList.GetInstrument().LastQuote) != (null)) ? ((decimal)(com.TalnoNor.Trading.util.Utils.ValueOrDefault(accountList.GetInstrument().LastQuote.BidSpread(account, accountList.GetInstrument()), 0d))) : ((decimal)(0m)));
                                        // The side value 10000 is passed as a flag along with the
                                        // order type, the prices and the stop price; the result is
                                        // the quantity argument passed to all three margin calls.
                                        double qty = ((double)(com.TalnoNor.Trading.util.Utils.CalculateQuantity(((bool?)(null)), accountList.GetOrderType(), accountList.GetSide() == 10000, lastBid, lastAsk, ((decimal)(accountList.GetPrice())), ((decimal)(accountList.GetStopPrice())), ((System.Collections.ArrayList)(null)), ((Calendar.Instrument2)(null)))));
                                        double exMargin = account.DataCache.CalculateMargin(account, AppContext2.MarginCalcType.Margin, accountList.GetInstrument(), item.Account.GetQuantity(), accountList.GetSide(), qty, ((System.Action)(null)), accountList.GetOrderType(), ((double?)(accountList.GetStopPrice())), ((Dictionary<string, Calendar.IAdditionalInfo>)(null)), ((System.Collections.ArrayList)(null)), accountList.TradeMode);
                                        double estLossCcy = account.DataCache.CalculateMargin(account, AppContext2.MarginCalcType.EstimatedLoss, accountList.GetInstrument(), item.Account.GetQuantity(), accountList.GetSide(), qty, ((System.Action)(null)), accountList.GetOrderType(), ((double?)(accountList.GetStopPrice())), ((Dictionary<string, Calendar.IAdditionalInfo>)(null)), ((System.Collections.ArrayList)(null)), accountList.TradeMode);
                                        double initialMargin = account.DataCache.CalculateInitialMargin(account, accountList.GetInstrument(), item.Account.GetQuantity(), accountList.GetSide(), accountList.TradeMode, qty, OnMarginCalculated, accountList.GetOrderType(), ((double?)(accountList.GetStopPrice())));
                                        // Available margin minus the initial margin, for example
                                        // 5000 - 1200 = 3800. Without margin info the member keeps
                                        // its current after-trade funds.
                                        double afterTradeFunds = ((item.Account.MarginInfo) != (null)) ? (item.Account.MarginInfo.AvailableMargin - initialMargin) : item.Account.AfterTradeFunds;
                                        // All four values are stored only when the expected margin
                                        // is non-zero; a zero result leaves the previous figures,
                                        // including the initial margin, unchanged.
                                        if ((exMargin != 0)) {
                                            item.Account.ExpectedMargin = exMargin;
                                            item.Account.EstimatedLoss = estLossCcy;
                                            item.Account.InitialMargin = initialMargin;
                                            item.Account.AfterTradeFunds = afterTradeFunds;
                                        }

                                    }
                                    else {
                                        item.Account.ExpectedMargin = (double)(0d);
                                        item.Account.EstimatedLoss = (double)(0d);
                                        item.Account.AfterTradeFunds = (double)(0d);
                                        item.Account.InitialMargin = (double)(0d);
                                    }

                                }

                                // Reset on every pass, so an error clears itself once its cause is
                                // gone.
                                item.Account.HasError = false;
                                string error = null;
                                // Only selected members are checked for margin, funds and quantity
                                // and counted as active. A deselected member can still be flagged
                                // by the account-type check below.
                                if ((item.Account.IsSelected == true)) {
                                    // When FUNCTION_DO_NOT_MARGIN is enabled for the account, the
                                    // margin and funds checks are skipped, but the quantity check
                                    // still runs.
                                    bool doCheckMargin = (AppContext2.AppContext.CurrentUser().Connection.IsFunctionEnabled("FUNCTION_DO_NOT_MARGIN", account) == false);
                                    accountList.ActiveCount = (accountList.ActiveCount + 1);
                                    // For example, an expected margin of 2500 against 2000
                                    // available turns column 11 red and flags the row.
                                    if ((((doCheckMargin && ((item.Account.MarginInfo) != (null))) 
                                                && (item.Account.ExpectedMargin > item.Account.MarginInfo.AvailableMargin)))) {
                                        row.Cells[11].TextColour = Color.Red;
                                        item.Account.HasError = true;
                                        error = "panel.MamAccountMrg.Warning.Not enough margin";
                                    }
                                    else {
                                        row.Cells[11].TextColour = row.Cells[0].TextColour;
                                    }

                                    if (((doCheckMargin == true) 
                                                && (item.Account.AfterTradeFunds < 0))) {
                                        row.Cells[14].TextColour = Color.Red;
                                        item.Account.HasError = true;
                                        error = "panel.MamAccountMrg.Warning.AfterTradeFunds<0";
                                    }
                                    else {
                                        row.Cells[14].TextColour = row.Cells[0].TextColour;
                                    }

                                    // A quantity of zero or below is an error even though the
                                    // column 5 editor's lowest value is 0.01.
                                    if ((item.Account.GetQuantity() <= 0)) {
                                        row.Cells[1].TextColour = Color.Red;
                                        item.Account.HasError = true;
                                        error = "panel.MamAccountMrg.Warning.Wrong quantity";
                                    }
                                    else {
                                        row.Cells[1].TextColour = row.Cells[0].TextColour;
                                    }

                                }

                                if ((account != null)) {
                                    // The first row with a bound account sets the reference type,
                                    // which is whether it is a TYPE_LEAS account. Every later row
                                    // whose type differs is marked red in column 4 and flagged.
                                    // Only that first bound row ever serves as the reference.
                                    if ((accTypeSet == false)) {
                                        accType = (account.AccountType == com.TalnoNor.Trading.cache.AccountType.TYPE_LEAS);
                                        accTypeSet = true;
                                    }
                                    else {
                                        bool currentType = (account.AccountType == com.TalnoNor.Trading.cache.AccountType.TYPE_LEAS);
                                        if ((accType != currentType)) {
                                            row.Cells[4].TextColour = Color.Red;
                                            accountList.HasMixedAccountTypes = true;
                                            item.Account.HasError = true;
                                            error = "panel.MamAccountMrg.Warning.Wrong account type";
                                        }

                                    }

                                }

                                // Each failing check overwrites error, so only the last one is
                                // shown. A row with quantity 0 and too little margin shows the
                                // wrong-quantity text. A clean row has all four checked columns
                                // set back to column 0's colour.
                                if (item.Account.HasError) {
                                    accountList.ErrorCount = (accountList.ErrorCount + 1);
                                    item.Account.ErrorText = Localization.Localizer.GetText(error);
                                }
                                else {
                                    row.Cells[1].TextColour = row.Cells[0].TextColour;
                                    row.Cells[4].TextColour = row.Cells[0].TextColour;
                                    row.Cells[11].TextColour = row.Cells[0].TextColour;
                                    row.Cells[14].TextColour = row.Cells[0].TextColour;
                                    item.Account.ErrorText = ((string)(null));
                                }

                            }

                        }

                    }

                }

                // Every row's checkbox becomes read-only while the group mixes account types and
                // editable otherwise.
                for (int i = 0; (i < table.Rows.Count); i++) {
                    QuickTables.TreeRow row = table.Rows[i];
                    if ((accountList.ErrorCount > 0)) {
                        row.Cells[0].IsReadOnly = accountList.HasMixedAccountTypes;
                    }
                    else {
                        row.Cells[0].IsReadOnly = accountList.HasMixedAccountTypes;
                    }

                }

                // Runs after the loop so the panel sees the final ErrorCount.
                UpdateWarningPanel();
                needsRecalc = false;
                table.RefreshTotals();
                table.RefreshRows();
            } catch (System.Exception ex) {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

        }
        /// <summary>
        /// Does nothing until BindWarningControls has supplied the panel and label. When called off
        /// the UI thread it queues itself on the label's thread and returns, so any thread may call
        /// it.
        /// </summary>
        private void UpdateWarningPanel() {
            try {
                if ((((accountList == null) || ((incorrectAccPanel) == (null))) || ((warningLabel) == (null)))) {
                    return;
                }

                if ((warningLabel.InvokeRequired == true)) {
                    warningLabel.BeginInvoke(new Localization.ActionCallback(UpdateWarningPanel));
                    return;
                }

                if ((accountList.ErrorCount > 0)) {
                    incorrectAccPanel.Visible = true;
                    ownerPanel.EntryView.ExpandPanel();
                    // With one error only the view button shows; with two or more only the
                    // previous and next buttons show. With no errors only the panel is hidden, and
                    // the buttons keep their last visibility.
                    prevButton.Visible = nextButton.Visible = (accountList.ErrorCount > 1);
                    viewButton.Visible = (prevButton.Visible != true);
                }
                else {
                    incorrectAccPanel.Visible = false;
                }

            } catch (System.Exception ex) {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

        }
        /// <summary>
        /// Handles the grid's AfterEdit. Column 0 values are cast to bool and column 5 values to
        /// double; a failed cast is logged. Edits to other columns change nothing on the member but
        /// still run the bookkeeping in finally.
        /// </summary>
        public void OnCellValueChanged(object sender, GridItem item, int index, object value, int comboIndex) {
            if ((table == null)) {
                return;
            }

            MamAccountTableModel member = (item as MamAccountTableModel);
            if ((((member == null) || (member.Account == null)))) {
                return;
            }

            try {
                switch (index) {
                    case 0: {
                        if ((member != null)) {
                            member.Account.IsSelected = ((bool)(value));
                        }

                        break;
                    }

                    case 5: {
                        member.Account.SetQuantity(((double)(value)));
                        break;
                    }

                }

                // The finally block still runs after this return, so every edit that reaches the
                // try marks the figures stale, repaints the row and marks the group modified. The
                // early returns above skip all of that.
                return;
            } catch (System.Exception ex) {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            } finally {
                needsRecalc = true;
                if ((member.Row) != (null)) {
                    member.Row.RefreshAllCells(member);
                    table.Redraw();
                }

                accountList.SetModified(true);
                if ((index == 0)) {
                    // Only selection edits ask the group to update its selection.
                    accountList.UpdateSelection();
                }

            }

        }
        /// <summary>
        /// Shared by the view, next and previous buttons, which are told apart by sender. It builds
        /// a range of row indexes from the selection, scans forward when start &lt;= end and
        /// backward otherwise, then selects the first row with HasError and scrolls to it. With
        /// nothing selected the index is -1. When no flagged row is in range the selection stays.
        /// </summary>
        private void OnNavigateErrorClick(object sender, System.EventArgs e) {
            try {
                int selRow_Index = -1;
                MamAccountTableModel selItem = null;
                if ((table.SelectedItems.Count > 0)) {
                    // A selected item that is not a MamAccountTableModel makes this cast throw,
                    // and the exception is logged.
                    selItem = ((MamAccountTableModel)(table.SelectedItems[0]));
                }

                if ((((selItem) != (null)) 
                            && ((selItem.Row) != (null)))) {
                    selRow_Index = table.Rows.IndexOf(selItem.Row);
                }

                int start = 0;
                int end = 0;
                // With 5 rows and row 2 selected, next scans rows 3 to 4. With row 4 selected it
                // scans 0 to 4, and with nothing selected 0 to 4 as well.
                if ((sender == nextButton)) {
                    if ((selRow_Index == (table.Rows.Count - 1))) {
                        start = 0;
                        end = selRow_Index;
                    }
                    else {
                        start = (selRow_Index + 1);
                        end = (table.Rows.Count - 1);
                    }

                }
                else if ((sender == viewButton)) {
                    start = 0;
                    end = (table.Rows.Count - 1);
                }
                else if ((sender == prevButton)) {
                    if ((selRow_Index > 0)) {
                        start = (selRow_Index - 1);
                        end = 0;
                    }
                    else {
                        start = (table.Rows.Count - 1);
                        end = 0;
                    }

                }

                // The bounds are clamped into 0 to Count - 1 before indexing the rows.
                if ((start <= end)) {
                    if ((end == table.Rows.Count)) {
                        end--;
                    }

                    if ((start < 0)) {
                        start = 0;
                    }

                    for (int i = start; (i <= end); i++) {
                        MamAccountTableModel item = (table.Rows[i].Item as MamAccountTableModel);
                        if (((((item != null) 
                                    && ((item.Account) != (null)))
                                    && item.Account.HasError))) {
                            table.ClearSelection();
                            table.SelectRow(table.Rows[i]);
                            break;
                        }

                    }

                }
                else {
                    if ((start == table.Rows.Count)) {
                        start--;
                    }

                    if ((end < 0)) {
                        end = 0;
                    }

                    for (int i = start; (i >= end); i--) {
                        MamAccountTableModel item = (table.Rows[i].Item as MamAccountTableModel);
                        if (((((item != null) 
                                    && ((item.Account) != (null)))
                                    && item.Account.HasError))) {
                            table.ClearSelection();
                            table.SelectRow(table.Rows[i]);
                            break;
                        }

                    }

                }

                // Scrolls to the selected row, which is the newly selected flagged row when one
                // was found.
                if ((table.SelectedRows.Count > 0)) {
                    table.EnsureVisible(table.SelectedRows[0]);
                }

                table.Redraw();
            } catch (System.Exception ex) {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

        }
        /// <summary>
        /// Deselects every flagged member and marks its row for redraw. HasError and the group's
        /// counters keep their values until the next RecalculateMargins pass, which no longer runs
        /// the selection-only checks on these members.
        /// </summary>
        private void OnExcludeClick(object sender, System.EventArgs e) {
            try {
                for (int i = 0; (i < table.Rows.Count); i++) {
                    MamAccountTableModel item = (table.Rows[i].Item as MamAccountTableModel);
                    if ((((item != null) 
                                && ((item.Account) != (null))) 
                                && item.Account.HasError)) {
                        item.Account.IsSelected = false;
                        item.Row.NeedsUpdate = true;
                    }

                }

                table.RefreshRows();
            } catch (System.Exception ex) {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }

        }
        /// <summary>
        /// Stores the warning controls for UpdateWarningPanel and wires their clicks. The three
        /// navigation buttons share one handler that tells them apart by sender. Each call adds the
        /// handlers again, and ReleaseAccounts removes them.
        /// </summary>
        internal void BindWarningControls(System.Windows.Forms.Panel panelIncorrectAcc, com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel labWarning, com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton linkView, com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton linkPrev, com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton linkNext, com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton linkExclude) {
            incorrectAccPanel = panelIncorrectAcc;
            warningLabel = labWarning;
            viewButton = linkView;
            prevButton = linkPrev;
            nextButton = linkNext;
            excludeButton = linkExclude;
            viewButton.Click += OnNavigateErrorClick;
            excludeButton.Click += OnExcludeClick;
            nextButton.Click += OnNavigateErrorClick;
            prevButton.Click += OnNavigateErrorClick;
        }
        /// <summary>
        /// Disposes the designer component container when disposing; the base call then disposes
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if ((disposing && (components != null))) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// panelCommon fills the control and holds panelInfo, docked to the top at 58 pixels, and
        /// panelMain, which fills the remaining 250. panelAccountTable fills panelMain, and the
        /// constructor docks the grid there. Layout is suspended until every property is set.
        /// </summary>
        private void InitializeComponent() {
            panelCommon = new System.Windows.Forms.Panel();
            panelMain = new System.Windows.Forms.Panel();
            panelAccountTable = new System.Windows.Forms.Panel();
            panelInfo = new AdvancedPanel();
            panelCommon.SuspendLayout();
            panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelCommon
            // 
            panelCommon.Controls.Add(panelMain);
            panelCommon.Controls.Add(panelInfo);
            panelCommon.Dock = System.Windows.Forms.DockStyle.Fill;
            panelCommon.Location = new System.Drawing.Point(0, 0);
            panelCommon.Name = "panelCommon";
            panelCommon.Size = new System.Drawing.Size(635, 308);
            panelCommon.TabIndex = 121;
            // 
            // panelMain
            // 
            panelMain.Controls.Add(panelAccountTable);
            panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            panelMain.Location = new System.Drawing.Point(0, 58);
            panelMain.Name = "panelMain";
            panelMain.Size = new System.Drawing.Size(635, 250);
            panelMain.TabIndex = 115;
            // 
            // panelAccountTable
            // 
            panelAccountTable.Dock = System.Windows.Forms.DockStyle.Fill;
            panelAccountTable.Location = new System.Drawing.Point(0, 0);
            panelAccountTable.Name = "panelAccountTable";
            panelAccountTable.Size = new System.Drawing.Size(635, 250);
            panelAccountTable.TabIndex = 116;
            // 
            // panelInfo
            // 
            panelInfo.Dock = System.Windows.Forms.DockStyle.Top;
            panelInfo.Location = new System.Drawing.Point(0, 0);
            panelInfo.Name = "panelInfo";
            panelInfo.Size = new System.Drawing.Size(635, 58);
            panelInfo.TabIndex = 116;
            // 
            // Controls
            // 
            this.Controls.Add(panelCommon);
            this.Name = "MamAccountMrg";
            this.Size = new System.Drawing.Size(635, 308);
            panelCommon.ResumeLayout(false);
            panelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
