/*
 * Decides which positions-panel commands the user can see and use, based on the current selection,
 * feature entitlements, localizer access tags and trading rights. UpdateButtonStates runs from
 * OnOpening and from ReInitialize. It first collects the accounts of open selected positions that
 * pass transaction validation. It then sets the mi menu items, and finally shows each toolbar
 * button only if its matching mnu item is both Checked and Available. OnSelectionMenuOpening
 * builds the stop-loss/take-profit submenu from the selection as a whole, and SetAmountText
 * relabels the bulk-action buttons when a filter is active.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;

using OrderEntry;
using NetTrader;
using Panels;
using AccountsPanel;
using AppSettings;
using Calendar;
using Localization;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.util;

using System.Collections.Generic;
using System.Linq;

namespace AccountsUi
{
    /// <summary>
    /// The positions panel to display positions.
    /// </summary>
    [ControlName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanel
    {
        /// <summary>
        /// The order matters: the mi items are set first, the mstripPositions items are then reset
        /// from their tags, and toolbar visibility is derived last from those final mnu states.
        /// </summary>
        private void UpdateButtonStates()
        {
            List<IPosition> selectedPositions = GetSelectedPositions();
            // Holds distinct account ids, so a count above zero means at least one open, validated
            // position is selected.
            List<long> validAccounts = new List<long>();

            foreach (IPosition position in selectedPositions)
            {
                if (position.GetAccount() != null)
                {
                    // The validation runs once per position, using only that position's own
                    // account as the account list.
                    MenuState result = OrderService.ValidateTransaction(new List<Account> { position.GetAccount() }, position.GetInstrument(), 10031, position.ProductType, -1, -1, -1, false, false, false, true, null, true, false);

                    // Contains keeps ids unique; for example, two open positions on account 5 add
                    // 5 only once. Closed positions and failed validations add nothing.
                    if (position.IsOpen() && result.Valid && !validAccounts.Contains(position.GetAccountId()))
                        validAccounts.Add(position.GetAccountId());
                }
               
            }

            bool override_value = FeatureFlags.FunctionAccess.IsAdmin("FUNCTION_FIFO_POSITIONS");

            // Becomes true as soon as any selected item's position belongs to the user, so mixed
            // selections still qualify.
            bool selection_usersToolbar = HasActiveSelection(SelectionState.SelectedItems);

            miClosesl.Available = !Localizer.IsNoAccess(miClosesl.Tag.ToString()) && selection_usersToolbar;
            // Besides the entitlement checks, this needs validAccounts to be non-empty, unlike the
            // selection-based checks on the neighbouring items.
            miArrangeSLTP.Available = (FeatureFlags.FunctionAccess.IsAdmin("FUNCTION_POSITIONSADMIN") || FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_SLTP", null)) && !Localizer.IsNoAccess(miArrangeSLTP.Tag.ToString()) && validAccounts.Count > 0 && FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_MAM", null);
            miOpenMAM.Available = FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_SLTP", null) && !Localizer.IsNoAccess(miOpenMAM.Tag.ToString()) && selection_usersToolbar;
            miCancelMAM.Available = FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_SLTP", null) && !Localizer.IsNoAccess(miCancelMAM.Tag.ToString()) && selection_usersToolbar;
            miPositionAsOrder.Available = (!FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsNoAccess(miPositionAsOrder.Tag.ToString()));
            miClosePosition.Available = !FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsNoAccess(miClosePosition.Tag.ToString()) && !Utils.IsLite();
            miReverse.Available = OrderService.CanTrade(true, true).Valid && !Localizer.IsNoAccess(miReverse.Tag.ToString()) && !Utils.IsLite();
            miCloseAll.Available = OrderService.CanTrade(true, true).Valid && !Localizer.IsNoAccess(miCloseAll.Tag.ToString()) && !Utils.IsLite();
            miReverseAll.Available = !FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && validAccounts.Count > 0 && FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_MAM", null) && !Utils.IsLite();
            miCloseOpen.Available = OrderService.CanTrade(true, true).Valid && !Localizer.IsNoAccess(miCloseOpen.Tag.ToString()) && !Utils.IsLite();
            // Close Matched is offered only to users who hold FIFO admin rights.
            miCloseMatched.Available = override_value && !Localizer.IsNoAccess(miCloseMatched.Tag.ToString());
            miMutualClose.Available = FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_MUTUAL_CLOSE", null) && !Localizer.IsNoAccess(miMutualClose.Tag.ToString()) && FeatureFlags.FunctionAccess.IsAdmin("FUNCTION_MUTUAL_CLOSE");
            override_value = FeatureFlags.FunctionAccess.IsAdmin("FUNCTION_FIFO_POSITIONS");
            miLightProps.Available = !FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsNoAccess(miLightProps.Tag.ToString());
            // The negated override_value hides Open Ticket for FIFO admins.
            miOpenTicket.Available = !FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsNoAccess(miOpenTicket.Tag.ToString()) && !Utils.IsLite() && !override_value;
            miPositionInfo.Available = OrderService.CanTrade(true, true).Valid && !Localizer.IsNoAccess(miPositionInfo.Tag.ToString()) && !Utils.IsLite();
            miOrderInfo.Available = OrderService.CanTrade(true, true).Valid && !Localizer.IsNoAccess(miOrderInfo.Tag.ToString()) && !Utils.IsLite();
            miProfitLoss.Available = OrderService.CanTrade(true, true).Valid && !FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_CLOSE_POSITIONS_DISABLE", null) && !Localizer.IsNoAccess(miProfitLoss.Tag.ToString()) && !Utils.IsLite();
            // This sets Visible, not Available, unlike the surrounding items.
            miRollPeriod.Visible = (FeatureFlags.FunctionAccess.IsAdmin("FUNCTION_POSITIONSADMIN") && !Localizer.IsNoAccess(miRollPeriod.Tag.ToString()));
            miShortenPeriod.Available = !Localizer.IsNoAccess(miShortenPeriod.Tag.ToString());
            miParentOne.Checked = SelectionState.ShowAllLevels;
            miShowToolBar.Checked = ShowToolBar;
            miDisplayTrades.Checked = DisplayTrades;
            miShowToolBar.Available = ToolBarAllowed;
            // The Count check is required because All returns true on an empty list. Every
            // selected position must be a long European option whose exercise status differs from
            // NOT_EXERCISED.
            miExerciseStatus.Available = (selectedPositions.Count > 0 && selectedPositions.All((IPosition pos) => pos.GetInstrument().ExerciseStyle == ExerciseStyleOption.EUROPEAN && pos.GetExerciseStatus() != OptionExerciseStatus.NOT_EXERCISED && !pos.IsShort()));
            // This mirrors the previous item but requires NOT_EXERCISED. For a non-empty
            // selection, at most one of the two exercise items can be available.
            miExercise.Available = selectedPositions.Count > 0 && selectedPositions.All((IPosition pos) => pos.GetInstrument().ExerciseStyle == ExerciseStyleOption.EUROPEAN && pos.GetExerciseStatus() == OptionExerciseStatus.NOT_EXERCISED && !pos.IsShort());
            miOffsetNDFDates.Available = Utils.isForwardOffsetEnabled;
         
            // Without the strip, only the mi items above are updated and the toolbar is left as it
            // was.
            if (mstripPositions == null) return;

            // This asks CanTrade with a different second argument from the calls above, and the
            // result gates the bulk close and reverse commands below.
            bool flag = OrderService.CanTrade(true, false).Valid;
            try
            {
                for (int i = 0; i < mstripPositions.Items.Count; i++)
                {
                    // This overwrites each strip item's Available from its tag alone and discards
                    // any earlier value.
                    mstripPositions.Items[i].Available = !Localizer.IsNoAccess(mstripPositions.Items[i].Tag.ToString());
                }

                // Runs after the tag loop, so only commands that passed their access check reach
                // here; without trading rights they are disabled and hidden, which also
                // removes their toolbar buttons below.
                foreach (ToolStripMenuItem menu in new ToolStripMenuItem[] { mnuCloseAll, mnuReverseAndCloseAll, mnuCloseOpen, mnuReverseAll, mnuCloseNegative, mnuClosePositive, mnuCloseShort, mnuCloseLong })
                {
                    // Some of these fields may be null, so they are skipped rather than
                    // dereferenced.
                    if (menu != null)
                    {
                        if (menu.Available)
                        {
                            menu.Enabled = flag;
                            if (!flag)
                            {
                                menu.Available = false;
                            }
                        }
                    }
                }
                // For FIFO admins, the positive and negative close or reverse commands are
                // withdrawn after the tag loop has made them available.
                if (override_value)
                {
                    mnuReverseAndCloseNegative.Available = mnuReverseAndClosePositive.Available = false;
                    mnuClosePositive.Available = mnuCloseNegative.Available = false;
                }
                mnuOpenSLTPPlacement.Available = FeatureFlags.FunctionAccess.IsEntitled("FUNCTION_SLTP", null) && !Localizer.IsNoAccess(miCancelMAM.Tag.ToString());

                // Each toolbar button appears only when the user has checked its menu item and the
                // command is currently available.
                tbSLTP.Visible = mnuOpenSLTPPlacement.Checked && mnuOpenSLTPPlacement.Available;
                tbCloseAll.Visible = mnuCloseAll.Checked && mnuCloseAll.Available;
                tbReverseAndCloseAll.Visible = mnuReverseAndCloseAll.Checked && mnuReverseAndCloseAll.Available;
                tbReverseAll.Visible = mnuReverseAll.Checked && mnuReverseAll.Available;
                tbCloseNegative.Visible = mnuCloseNegative.Checked && mnuCloseNegative.Available;
                tbClosePositive.Visible = mnuClosePositive.Checked && mnuClosePositive.Available;
                tbShowGrid.Visible = mnuShowGrid.Checked && mnuShowGrid.Available;
                tbReverseAndCloseNegative.Visible = mnuReverseAndCloseNegative.Checked && mnuReverseAndCloseNegative.Available;
                tbOffsetNDFDates.Visible = mnuOffsetNDFDates.Checked && mnuOffsetNDFDates.Available;
                tbReverseAndClosePositive.Visible = mnuReverseAndClosePositive.Checked && mnuReverseAndClosePositive.Available;
                tbCloseOpen.Visible = mnuCloseOpen.Checked && mnuCloseOpen.Available;
                // This runs last, so it sees the final visibility of every button.
                RefreshButtons();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so any toolbar lines after the failing
                // one keep their previous state.
                Utils.Dump(ex);
            }
        }

        /// <summary>
        /// Returns false for a null or empty list. Each element is cast to PositionItem by the
        /// foreach, so an element of another type throws.
        /// </summary>
        private static bool HasActiveSelection(ArrayList selPositions)
        {
            bool retVal = false;
            if (selPositions != null)
            {
                foreach (PositionItem item in selPositions)
                {
                    if (item.Position != null && item.Position.BelongsToUser())
                    {
                        // The break stops the scan at the first position that belongs to the user.
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// This scans the whole selection to build the aggregate stop-loss/take-profit submenu. A
        /// single qualifying position is enough to set sltpOpened or mamOpened.
        /// </summary>
        private void OnSelectionMenuOpening(object sender, EventArgs e)
        {
            ArrayList selPositions = SelectionState.SelectedItems;
            bool sltpOpened = false;
            bool mamOpened = false;
            // Product prices can only be shown under the PrincipalCashOffsetAfter view, and only
            // while every instrument seen so far shares one PointSize.
            bool displayProductPrices = Utils.posFiltr == OffsetModeView.PrincipalCashOffsetAfter;
            double? displayProductPriceMultiplier = null;
            for(int i = 0; i < selPositions.Count; i++)
            {
                IPosition currentSelPosition = ((PositionItem)selPositions[i]).Position;
                if (currentSelPosition != null)
                {
                    // A stop-loss counts only if it exists, has a positive rate and passes rate
                    // validation.
                    if (currentSelPosition.GetStopLoss() != null && currentSelPosition.GetStopLoss().Rate > 0 && OrderService.ValidateRate(currentSelPosition.GetStopLoss(), false, false, false).Valid)
                        sltpOpened = true;

                    if (currentSelPosition.GetTakeProfit() != null && currentSelPosition.GetTakeProfit().Rate > 0 && OrderService.ValidateRate(currentSelPosition.GetTakeProfit(), false, false, false).Valid)
                        mamOpened = true;

                    if(displayProductPrices && currentSelPosition.GetInstrument() != null)
                    {
                        // With point sizes 0.0001, 0.0001 and 0.01, the third one differs, so
                        // displayProductPrices turns false and the multiplier ends as 0.01. Later
                        // positions no longer enter this block.
                        if (displayProductPriceMultiplier != null && displayProductPriceMultiplier != currentSelPosition.GetInstrument().PointSize)
                            displayProductPrices = false;

                        displayProductPriceMultiplier = currentSelPosition.GetInstrument().PointSize;
                        
                    }
                }

            }
            // When the item is disabled, the submenu is cleared so that entries from an earlier
            // selection are not shown.
            if (miOpenMAM.Enabled)
                MenuBuilder.AddAggregateMenu(miOpenMAM, new MenuHandler(ModifySlTp), sltpOpened, mamOpened, mnuNDFSettlementOr, PlacedFrom.Positions, displayProductPrices, displayProductPriceMultiplier, null);
            else
                miOpenMAM.DropDownItems.Clear();
        }
 
        private void OnOptionsClick(object sender, EventArgs e)
        {
            using (OptionsDialog optionsDialog = new OptionsDialog())
            {
                optionsDialog.ShowDialog();
            }
        }
        private void OnOrdersClick(object sender, EventArgs e)
        {
            // Only the first selected position is used, and it is null when nothing is selected.
            IPosition position = GetSelectedPositions().FirstOrDefault();
            ExerciseOptionForm.Show(this, position);
        }
        private void OnHistoryClick(object sender, EventArgs e)
        {
            ExerciseOptionForm.ConfirmExercise(GetSelectedPositions().FirstOrDefault());
        }

        /// <summary>
        /// Switches the first selected position between NDS and NDO. Any other product type is
        /// passed on as NONE.
        /// </summary>
        private void OnToggleProductTypeClick(object sender, EventArgs e)
        {
            IPosition position = GetSelectedPositions().FirstOrDefault();
            if (position != null)
            {
                ProductType productType = ProductType.NONE;

                if (position.ProductType == ProductType.NDS)
                    productType = ProductType.NDO;
                else if (position.ProductType == ProductType.NDO)
                    productType = ProductType.NDS;

                ReverseNDFClose(position, productType);
            }
        }

        /// <summary>
        /// Button states are recomputed each time the menu opens, so they follow the selection and
        /// entitlements current at that moment.
        /// </summary>
        public void OnOpening(object sender, CancelEventArgs e)
        {
            UpdateButtonStates();
        }

        public override void ReInitialize()
        {
            // The base reinitialisation runs first, then the button states are recomputed. Column
            // and list refreshes happen only when SelectionState exists.
            base.ReInitialize();
            UpdateButtonStates();
            if (SelectionState != null)
            {
                ApplyColumnVisibility();
                SelectionState.Refresh();
                SelectionState.UpdateManagedList();
            }
        }

        private void OnMenuClosing(object sender, System.Windows.Forms.ToolStripDropDownClosingEventArgs e)
        {
            // The cancel flag keeps the menu open for a single closing attempt and is then reset,
            // so the next close goes through.
            if (cancel)
            {
                e.Cancel = true;
            }
            cancel = false;
        }

        public override void SetAmountText(string text, bool hasFilter, string filterStr)
        {
            base.SetAmountText(text, hasFilter, filterStr);

            // Stays empty without a filter, so the labels are plain translations. With a filter,
            // each label becomes its translation followed by a space and the translated filtered
            // word.
            string filtered = "";
            if (hasFilter)
            {
                filtered = " " + Localizer.GetTranslatedResource("panels.positions.buttons.filtered");
            }

            // Only these six bulk-action buttons get the suffix, because each of them acts on the
            // whole filtered list.
            tbReverseAll.Text = Localizer.GetTranslatedResource("panels.positions.buttons.reverseAll")  + filtered;
            tbCloseAll.Text = Localizer.GetTranslatedResource("panels.positions.buttons.closeAll") + filtered;
            tbCloseNegative.Text = Localizer.GetTranslatedResource("panels.positions.buttons.closeNegative") + filtered;
            tbClosePositive.Text = Localizer.GetTranslatedResource("panels.positions.buttons.closePositive") + filtered;
            tbCloseShort.Text = Localizer.GetTranslatedResource("panels.positions.buttons.closeShort") + filtered;
            tbCloseLong.Text = Localizer.GetTranslatedResource("panels.positions.buttons.closeLong") + filtered;
        }
    }
}
