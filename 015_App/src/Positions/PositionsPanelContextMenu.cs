/*
 * Works out which context-menu entries and toolbar buttons of the positions panel are offered,
 * from the session's function permissions, localizer hiding, read-only mode, trading allowance and
 * the current selection. UpdateButtonStates does this work; it runs when the popup opens and on
 * ReInitialize, and it also fills the Quick SL/TP submenu through BuildCloseMenu. Option exercise
 * and abandon entries depend on CanExercisePositions and CanAbandonPositions, and several entries
 * on the market-closed flag from IsSelectionMarketClosed. Click handlers import positions from a
 * table dialog, open the exercise form for the first selected position, and confirm and submit an
 * exercise request on a background task. SetAmountText adds a filtered suffix to the bulk-action
 * button captions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Accounts;
using AccountImport;
using App.Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Connection;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using Resources;
using Screens;
using PositionRow = Accounts.PositionRow;
using IPositionBase = OrderTypes.PositionBase;
using AccountFilter = TradeHistory.AccountFilter;
using QuickSltpManagerForm = App.Trading.Ui.QuickSltpManagerForm;
using ExerciseRequestType = Connections.ExerciseStatus;

namespace Positions
{
    [ScreenName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Menu entries are all set before the early return when toolbarButtonsMenu is null, so
        /// toolbar entries and buttons are only updated when that menu exists; the toolbar part
        /// sits in a try so its failures are logged.
        /// </summary>
        private void UpdateButtonStates()
        {
            // The selection is read once and reused for the share count, the exercise checks and
            // the close-selected entry.
            List<OrderTypes.Position2> selectedPositions = GetSelectedPositions();

            // Distinct security ids of share positions whose account check passes; only the count
            // is used later, where above zero enables allocate-shares and close-MAM. Example: two
            // allowed share positions of one security in different accounts give a count of 1.
            List<long> shareSecurityIds = new List<long>();
            foreach (OrderTypes.Position2 item in selectedPositions)
            {
                // Positions with no account are skipped entirely, so they never count toward the
                // share ids.
                if (item.Account != null)
                {
                    // The account filter is checked against this position's own account,
                    // instrument and product type (a market order, 10031). A share only counts
                    // toward the share-based items when that check passes.
                    TradeHistory.TradeAccessResult validationResult = TradeHistory.TradeAllowance.Evaluate(new AccountFilter(new List<Account>
                    {
                        item.Account
                    }, item.Security(), 10031, item.ProductCategory));
                    // The Contains check keeps each security id once in the list.
                    if (item.IsShare() && validationResult.IsAllowed && !shareSecurityIds.Contains(item.SecurityId()))
                    {
                        shareSecurityIds.Add(item.SecurityId());
                    }
                }
            }

            bool isTransferAllowed = false;
            // Only the first selected row holding a position decides this flag, so a mixed
            // selection takes that row's market state.
            bool marketClosed = IsSelectionMarketClosed(PositionStore.SelectedRows);
            // The non-short-circuit & still gives the same result as && here; place-order is
            // offered only while that first position's market is reported as not open.
            placeOrderMenuItem.Available = !Localizer.IsHidden(placeOrderMenuItem.Tag.ToString()) & marketClosed;
            // Allocate-shares needs the admin or SLTP function, the MAM function, a visible tag
            // and at least one allowed share security.
            allocateSharesMenuItem.Available = (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN") || global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", null)) && (!Localizer.IsHidden(allocateSharesMenuItem.Tag.ToString()) && shareSecurityIds.Count > 0)
                && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_MAM", null);
            // Since & binds tighter than &&, this reads as SLTP allowed && (not hidden & market
            // closed); the quick SL/TP line below follows the same shape.
            modifyMenuItem.Available = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", null) && !Localizer.IsHidden(modifyMenuItem.Tag.ToString()) & marketClosed;
            quickSltpMenuItem.Available = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", null) && !Localizer.IsHidden(quickSltpMenuItem.Tag.ToString()) & marketClosed;
            // The Quick SL/TP submenu is filled here, as the orders panel fills its own: an item with no entries
            // does not open, so its DropDownOpening alone would never build them.
            if (quickSltpMenuItem.Available)
                BuildCloseMenu(quickSltpMenuItem, EventArgs.Empty);
            // Close and close-all disappear when the close-disable function is granted; close-all
            // is also withheld in read-only mode.
            closeMenuItem.Available = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsHidden(closeMenuItem.Tag.ToString());
            closeAllMenuItem.Available = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsHidden(closeAllMenuItem.Tag.ToString()) && !Utils.IsReadOnlyMode;
            // Reverse, double and the close long, short and negative entries all require the
            // general trading check with both arguments true; the toolbar part later checks with
            // the second argument false.
            reverseMenuItem.Available = TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed && !Localizer.IsHidden(reverseMenuItem.Tag.ToString()) && !Utils.IsReadOnlyMode;
            reverseAllMenuItem.Available = TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed && !Localizer.IsHidden(reverseAllMenuItem.Tag.ToString()) && !Utils.IsReadOnlyMode;
            // Close-MAM is not subject to localizer hiding, unlike the entries around it, and also
            // needs at least one allowed share security.
            closeMamMenuItem.Available = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && shareSecurityIds.Count > 0 && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_MAM", null)
                && !Utils.IsReadOnlyMode;
            doubleMenuItem.Available = TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed && !Localizer.IsHidden(doubleMenuItem.Tag.ToString()) && !Utils.IsReadOnlyMode;
            transferMenuItem.Available = isTransferAllowed && !Localizer.IsHidden(transferMenuItem.Tag.ToString());
            mutualCloseMenuItem.Available = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_MUTUAL_CLOSE", null) && !Localizer.IsHidden(mutualCloseMenuItem.Tag.ToString()) && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_MUTUAL_CLOSE");
            // The FIFO flag is read once: here it withholds partial close, and below it hides four
            // toolbar entries.
            bool fifoPositions = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_FIFO_POSITIONS");
            closeByMenuItem.Available = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsHidden(closeByMenuItem.Tag.ToString());
            partialCloseMenuItem.Available = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsHidden(partialCloseMenuItem.Tag.ToString()) && !Utils.IsReadOnlyMode && !fifoPositions;
            closeLongMenuItem.Available = TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed && !Localizer.IsHidden(closeLongMenuItem.Tag.ToString()) && !Utils.IsReadOnlyMode;
            closeShortMenuItem.Available = TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed && !Localizer.IsHidden(closeShortMenuItem.Tag.ToString()) && !Utils.IsReadOnlyMode;
            closeNegativeMenuItem.Available = TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed && !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null)
                && !Localizer.IsHidden(closeNegativeMenuItem.Tag.ToString()) && !Utils.IsReadOnlyMode;
            // The admin entry is governed through Visible rather than Available.
            adminMenuItem.Visible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN") && !Localizer.IsHidden(adminMenuItem.Tag.ToString());
            exportMenuItem.Available = !Localizer.IsHidden(exportMenuItem.Tag.ToString());
            // These Checked states mirror panel settings each time the menu opens; the totals
            // entry reflects PositionStore.AllowReorder.
            showTotalsMenuItem.Checked = PositionStore.AllowReorder;
            showToolBarMenuItem.Checked = ShowToolBar;
            showZeroPositionsMenuItem.Checked = ShowZeroPositions;
            showToolBarMenuItem.Available = ToolbarAllowed;
            cancelExerciseOptionMenuItem.Available = CanAbandonPositions(selectedPositions);
            exerciseOptionMenuItem.Available = CanExercisePositions(selectedPositions);
            // The Count check is needed because All over an empty list is true; every selected
            // position must pass its own trade evaluation.
            closeSelectedMenuItem.Available = selectedPositions.Count > 0 && selectedPositions.All((OrderTypes.Position2 pos) => TradeHistory.TradeAllowance.EvaluatePosition(pos).IsAllowed);
            if ((object)toolbarButtonsMenu == null)
            {
                return;
            }

            // General trading is evaluated once here and applied to every trading-dependent
            // toolbar entry.
            bool tradingAllowed = TradeHistory.TradeAllowance.CheckGeneralTrading(true, false).IsAllowed;
            try
            {
                // This pass resets each toolbar entry from localizer hiding alone, which is how an
                // entry hidden earlier by a trading block becomes visible again once trading
                // returns.
                for (int j = 0; j < toolbarButtonsMenu.Items.Count; j++)
                {
                    toolbarButtonsMenu.Items[j].Available = !Localizer.IsHidden(toolbarButtonsMenu.Items[j].Tag.ToString());
                }

                // Only these eight entries depend on trading; the SL/TP, modify, close-by, export
                // and partial-close entries are not affected by the trading check.
                ToolStripMenuItem[] array = new ToolStripMenuItem[8] { showCloseAllButtonItem, showCloseSelectedButtonItem, showReverseSelectedButtonItem, showReverseAllButtonItem, showCloseNegativeButtonItem, showClosePositiveButtonItem, showCloseLongButtonItem, showCloseShortButtonItem };
                for (int k = 0; k < array.Length; k++)
                {
                    ToolStripMenuItem toolStripMenuItem = array[k];
                    // Entries already hidden are skipped. When trading is not allowed, each
                    // remaining entry is disabled and hidden, so its button stays hidden below
                    // until trading returns; the entry keeps its checked setting.
                    if (toolStripMenuItem != null && toolStripMenuItem.Available)
                    {
                        toolStripMenuItem.Enabled = tradingAllowed;
                        if (!tradingAllowed)
                        {
                            toolStripMenuItem.Available = false;
                        }
                    }
                }

                // In FIFO mode these four entries are hidden after the passes above, whatever
                // those passes set.
                if (fifoPositions)
                {
                    showClosePositiveButtonItem.Available = (showCloseNegativeButtonItem.Available = (showCloseByButtonItem.Available = (showPartialCloseButtonItem.Available = false)));
                }

                // The SL/TP toolbar entry takes its hiding from the quick SL/TP menu item's tag,
                // not from its own.
                showSltpButtonItem.Available = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", null) && !Localizer.IsHidden(quickSltpMenuItem.Tag.ToString());
                // A button shows only when the user has checked its entry and that entry is
                // available, so hiding an entry hides its button while keeping the user's choice.
                sltpButton.Visible = showSltpButtonItem.Checked && showSltpButtonItem.Available;
                closeAllButton.Visible = showCloseAllButtonItem.Checked && showCloseAllButtonItem.Available;
                closeSelectedButton.Visible = showCloseSelectedButtonItem.Checked && showCloseSelectedButtonItem.Available;
                reverseAllButton.Visible = showReverseAllButtonItem.Checked && showReverseAllButtonItem.Available;
                closeNegativeButton.Visible = showCloseNegativeButtonItem.Checked && showCloseNegativeButtonItem.Available;
                closePositiveButton.Visible = showClosePositiveButtonItem.Checked && showClosePositiveButtonItem.Available;
                modifyButton.Visible = showModifyButtonItem.Checked && showModifyButtonItem.Available;
                closeByButton.Visible = showCloseByButtonItem.Checked && showCloseByButtonItem.Available;
                exportButton.Visible = showExportButtonItem.Checked && showExportButtonItem.Available;
                partialCloseButton.Visible = showPartialCloseButtonItem.Checked && showPartialCloseButtonItem.Available;
                reverseSelectedButton.Visible = showReverseSelectedButtonItem.Checked && showReverseSelectedButtonItem.Available;
                // The command buttons are refreshed after every visibility has been set.
                RefreshCommandButtons();

            }
            catch (Exception exception)
            {
                // Exceptions in the toolbar part are logged and swallowed; the menu entry states
                // set before the try stay as set.
                Utils.LogException(exception);
            }
        }

        /// <summary>
        /// True only when the whole selection fits one rule: every position American with status
        /// Empty and CheckAmount false, or every position European on its security's last trade
        /// date (compared with the session's server date) in a session period that allows exercise
        /// on that date, with status Empty. A selection mixing an American and a European option
        /// fails both rules and returns false; an empty selection also returns false.
        /// </summary>
        private bool CanExercisePositions(List<OrderTypes.Position2> selectedPositions)
        {
            if (!selectedPositions.Any())
            {
                return false;
            }

            if (selectedPositions.All((OrderTypes.Position2 pos) => pos.Security().ExerciseStyle == ExerciseStyleOption.American &&
                                                   pos.OptionExerciseStatus == OptionExerciseStatus.Empty &&
                                                   !pos.CheckAmount()))
            {
                return true;
            }

            return selectedPositions.All(delegate(OrderTypes.Position2 pos)
            {
                if (pos.Security().ExerciseStyle == ExerciseStyleOption.European && pos.Security().LastTradeDate == pos.Security().Session.ServerTodayDate)
                {
                    SessionPeriod currentSessionPeriod = pos.Security().Session.CurrentSessionPeriod;
                    if (currentSessionPeriod != null && currentSessionPeriod.IsAllowedExerciseOnLastTradeDate)
                    {
                        return pos.OptionExerciseStatus == OptionExerciseStatus.Empty;
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Same two rules as CanExercisePositions, except the exercise status must not be Empty, so
        /// only positions with an exercise status already set can be abandoned.
        /// </summary>
        private bool CanAbandonPositions(List<OrderTypes.Position2> selectedPositions)
        {
            if (!selectedPositions.Any())
            {
                return false;
            }

            if (selectedPositions.All((OrderTypes.Position2 pos) => pos.Security().ExerciseStyle == ExerciseStyleOption.American &&
                                                   pos.OptionExerciseStatus != OptionExerciseStatus.Empty &&
                                                   !pos.CheckAmount()))
            {
                return true;
            }

            return selectedPositions.All(delegate(OrderTypes.Position2 pos)
            {
                if (pos.Security().ExerciseStyle == ExerciseStyleOption.European && pos.Security().LastTradeDate == pos.Security().Session.ServerTodayDate)
                {
                    SessionPeriod currentSessionPeriod = pos.Security().Session.CurrentSessionPeriod;
                    if (currentSessionPeriod != null && currentSessionPeriod.IsAllowedExerciseOnLastTradeDate)
                    {
                        return pos.OptionExerciseStatus != OptionExerciseStatus.Empty;
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Returns false for a null list, for a list with no row holding a position, and when the
        /// first such position's market is open. Each item is cast to PositionRow, so the list must
        /// hold only that type.
        /// </summary>
        private static bool IsSelectionMarketClosed(ArrayList selPositions)
        {
            bool result = false;
            if (selPositions != null)
            {
                foreach (object item in selPositions)
                {
                    OrderTypes.Position2 position = ((PositionRow)item).Position;
                    if (position != null)
                    {
                        result = !TradeHistory.TradeAllowance.IsMarketOpen(position.Security(), position.Account);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Has an event-handler signature and is also called directly from UpdateButtonStates. The
        /// collected positions are only used to test whether any valid row is selected.
        /// </summary>
        private void BuildCloseMenu(object sender, EventArgs e)
        {
            ArrayList selectedRows = PositionStore.SelectedRows;
            List<IPositionBase> list = new List<IPositionBase>();
            for (int i = 0; i < selectedRows.Count; i++)
            {
                if (selectedRows[i] is PositionRow row && row.Position != null)
                {
                    list.Add(row.Position);
                }
            }

            // The Quick SL/TP submenu is rebuilt from the current selection only while the item is
            // enabled. Otherwise its old entries are cleared, so stale actions do not stay listed.
            if (quickSltpMenuItem.Enabled)
            {
                // With no position selected the SL/TP entries are left out and the remove entries are disabled.
                bool anySelected = list.Count > 0;
                // The callback forwards the first eight arguments to ModifyPositions and drops the
                // point-size pair; the same selection flag is passed for all three options.
                QuickSltpManagerForm.PopulateMenu(quickSltpMenuItem, (sl, tp, qty, byGroup, quick, offset, from, focus, usePointSize, pointSize) => ModifyPositions(sl, tp, qty, byGroup, quick, offset, from, focus), anySelected, anySelected, anySelected, PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
            }
            else
            {
                quickSltpMenuItem.DropDownItems.Clear();
            }
        }

        /// <summary>
        /// Shows the import dialog, then tries to import each returned row once inside Count, so
        /// importedCount is the number of rows that succeeded. No message appears when none
        /// succeed; all succeeding shows the success text, and a partial result shows a count
        /// sentence, for example 3 of 5 rows.
        /// </summary>
        private void ImportPositionsClick(object sender, EventArgs e)
        {
            try
            {
                ImportPositionsScreen positionImporter = new ImportPositionsScreen();
                List<ImportPositionItem> list = TableImportForm<ImportPositionItem>.ShowImportDialog(positionImporter);
                int importedCount = list.Count((ImportPositionItem data) => positionImporter.ImportPositionFromRows(data));
                if (importedCount <= 0)
                {
                    return;
                }

                if (importedCount == list.Count)
                {
                    AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.ImportPositions.ImportSuccess"),
                        Charting.Localization2.Translate("screen.ImportPositions.Title"), MessageBoxButtons.OK,
                        AdvancedMessageBoxIcon.Information, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                }
                else
                {
                    AdvancedMessageBox.ShowWithFocus($"{importedCount} {Charting.Localization2.Translate("screen.ImportPositions.ImportOf")} {list.Count} {Charting.Localization2.Translate("screen.ImportPositions.PositionImportedSuccess")}",
                        Charting.Localization2.Translate("screen.ImportPositions.Title"), MessageBoxButtons.OK,
                        AdvancedMessageBoxIcon.Information, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                }
            }
            catch (Exception ex)
            {
                // Import errors are written to the console and shown to the user.
                Console.WriteLine(ex.Message);
                AdvancedMessageBox.ShowWithFocus(ex.Message,
                    Charting.Localization2.Translate("screen.ImportPositions.Title"), MessageBoxButtons.OK,
                    AdvancedMessageBoxIcon.Information, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
            }
        }

        /// <summary>
        /// Opens the exercise form for the first selected position; with nothing selected
        /// FirstOrDefault gives null and that is passed on as is.
        /// </summary>
        private void ShowPositionDetailsClick(object sender, EventArgs e)
        {
            OrderTypes.Position2 position = GetSelectedPositions().FirstOrDefault();
            ExerciseOptionForm.OpenFor(this, position);
        }

        /// <summary>
        /// Acts on the first selected position only and does nothing when none is selected.
        /// </summary>
        private void CancelExerciseClick(object sender, EventArgs e)
        {
            OrderTypes.Position2 position = GetSelectedPositions().FirstOrDefault();
            if (position == null)
            {
                return;
            }

            if (AdvancedMessageBox.ShowOnUiThread(
                    $"{Charting.Localization2.Translate("screen.exerciseOption.Confirmation.CancelExercise")} {position.FormattedShortName()}",
                    string.Empty, MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The request is submitted on a thread-pool task so the UI thread is not held; the
                // task is not awaited, so its result and any exception are not observed here.
                Task.Run(delegate
                {
                    ExerciseOptionForm.SubmitExercise(position, ExerciseRequestType.RequestedExercise);
                });
            }
        }

        /// <summary>
        /// Recomputes every entry just before the context menu is shown, so the states reflect the
        /// selection at that moment.
        /// </summary>
        public void OnPopupOpening(object sender, CancelEventArgs e)
        {
            UpdateButtonStates();
        }

        /// <summary>
        /// Base reinitialization runs first; column visibility, layout and linking are then applied
        /// only when a position store exists.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            UpdateButtonStates();
            if (PositionStore != null)
            {
                ApplyColumnVisibility();
                PositionStore.ApplyColumnLayout();
                PositionStore.ApplyLink();
            }
        }

        /// <summary>
        /// keepMenuOpen is one-shot: it cancels a single closing of the dropdown and is cleared on
        /// every closing, so the next close goes through.
        /// </summary>
        private void OnToolStripDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (keepMenuOpen)
            {
                e.Cancel = true;
            }

            keepMenuOpen = false;
        }

        /// <summary>
        /// When a filter is active, the six bulk-action captions get a space and the translated
        /// filtered text appended; without a filter the suffix is empty, so captions revert on the
        /// next call. Buttons that act on the selection keep their captions.
        /// </summary>
        public override void SetAmountText(string text, bool hasFilter, string filterStr)
        {
            base.SetAmountText(text, hasFilter, filterStr);
            string filterSuffix = "";
            if (hasFilter)
            {
                filterSuffix = " " + Charting.Localization2.Translate("panels.positions.buttons.filtered");
            }

            reverseAllButton.Text = Charting.Localization2.Translate("panels.positions.buttons.reverseAll") + filterSuffix;
            closeAllButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeAll") + filterSuffix;
            closeNegativeButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeNegative") + filterSuffix;
            closePositiveButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closePositive") + filterSuffix;
            closeShortButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeShort") + filterSuffix;
            closeLongButton.Text = Charting.Localization2.Translate("panels.positions.buttons.closeLong") + filterSuffix;
        }
    }
}
