/*
 * Drives the context menu and toolbar of the positions panel. UpdateButtonStates runs each time
 * the menu opens and on ReInitialize. It decides which menu items and toolbar buttons show, from
 * function rights, session settings, the resource hidden list, FIFO state and the current
 * selection. Menu clicks are sent to MenuActions using the item's Tag string. BuildCloseMenu fills
 * the algotrading submenu from the long and short sides of the selected positions. Other handlers
 * set button labels with a filtered suffix, import positions, open the position dialog, submit an
 * exercise cancellation, and block a single dropdown close when _preventContextMenuClosing is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.util;
using dd;
using dx;
using eh;
using yup;
using System;
using com.TalnoNor.Trading.controls.element;
using AdvancedCharts;
using OptionTrader.Ui;
using __n51efacc570613adad23852d8;
using __na69090d0ad68153963f07a9b;
using __nf920d086f3f0288a0e5a62be;
using __n3c5ab1db6fffeb6af52bfeb8;

namespace Positions
{
    [UiTag("PositionsPanel")]
    public partial class PositionsPanel : PanelBase
    {
        private void OnMenuItemClick(object sender, EventArgs e)
        {
            // Senders that are not ToolStripMenuItem are ignored; the item's Tag must be non-null,
            // because its string form is the action name passed to MenuActions.
            ToolStripMenuItem itemClicked = sender as ToolStripMenuItem;
            if (itemClicked == null) return;
      
            MenuActions.RunAction(itemClicked.Tag.ToString(), this);
        }

        protected virtual bool AddMenuNew => true;

        /// <summary>
        /// Virtual factory, so a derived panel can return its own PositionItem type for each
        /// position without changing the table code.
        /// </summary>
        public virtual PositionItem CreatePositionItem(IPosition pos, SessionSettings sessionSettings)
        {
            return new PositionItem(pos, sessionSettings);
        }

        private void OnRefreshClick(object sender, EventArgs e)
        {
            CacheSelectedPositionPrice();
        }

        private void UpdateButtonStates()
        {
            // Collects each distinct master account id among selected positions that have an
            // account, allow copy trading and are allowed by the session check. For example, three
            // positions where two share master id 7 and one has no account give [7], so the count
            // is 1. Only the count is used later, to gate adjust stops and close profitable.
            List<IPosition> selectedPositions = GetSelctedPositions();
            List<long> accountsSelected = new List<long>();
            foreach (IPosition pos in selectedPositions)
            {
                if (pos.Account() != null)
                {
                    // The number 10031 is passed through unchanged as part of the request.
                    ActionStatus settings = SessionsRef.GetSessionSettings(new AccountsRequest(new List<Account> { pos.Account()},
                        pos.Contract(), 10031, pos.SessionId));
                    if (pos.AllowCopyTrading() && settings.Allowed && !accountsSelected.Contains(pos.MasterAccountId()))
                    {
                        accountsSelected.Add(pos.MasterAccountId());
                    }
                }
            }

            bool isExerciseOption = SessionsRef.GetSessionSettings(true, false).Allowed;

            // Despite the name, this is true only when the first selected item with a Position
            // fails IsPositionStateValid. Every other selected item is not looked at.
            bool hasOpenPositions = CompareFirstPosition(positionsTable.SelectedItems);
            // Every item below also requires that its Tag is not on the hidden list, so a null Tag
            // on any of these items would throw when Tag.ToString() is called.
            closeToolStripMenuItem.Available = !Resources.Instance.CheckNAHidden(closeToolStripMenuItem.Tag.ToString()) && hasOpenPositions;
            adjustStopsMenuItem.Available = (FunctionAccess.HasFunction("FUNCTION_POSITIONSADMIN") ||
                                            FunctionAccess.IsAccountsAvailable("FUNCTION_SLTP")) &&
                                            !Resources.Instance.CheckNAHidden(adjustStopsMenuItem.Tag.ToString()) &&
                                            accountsSelected.Count > 0 &&
                                            FunctionAccess.IsAccountsAvailable("FUNCTION_MAM");
            activateAlgotradingMenuItem.Available = FunctionAccess.IsAccountsAvailable("FUNCTION_SLTP") &&
                                                     !Resources.Instance.CheckNAHidden(
                                                         activateAlgotradingMenuItem.Tag.ToString()) && hasOpenPositions;

            metadataItem.Available = FunctionAccess.IsAccountsAvailable("FUNCTION_SLTP") &&
                                                     !Resources.Instance.CheckNAHidden(
                                                         metadataItem.Tag.ToString()) && hasOpenPositions;

            // Reverse all depends only on the close-disable right and the hidden list, not on the
            // selection or FIFO accounts.
            reverseAllMenuItem.Available = (!FunctionAccess.IsAccountsAvailable("FUNCTION_CLOSE_POSITIONS_DISABLE") &&
                                            !Resources.Instance.CheckNAHidden(reverseAllMenuItem.Tag.ToString()));
            reverseToolStripMenuItem.Available = 
                (!FunctionAccess.IsAccountsAvailable("FUNCTION_CLOSE_POSITIONS_DISABLE") &&
                                                 !Resources.Instance
                                                     .CheckNAHidden(reverseToolStripMenuItem.Tag.ToString()) && !Utils.HaveOpenFIFOAccounts());

            closeShortMenuItem.Available = SessionsRef.GetSessionSettings(true, true)
                                                    .Allowed &&
                                                !Resources.Instance
                                                    .CheckNAHidden(closeShortMenuItem.Tag.ToString()) && !Utils.HaveOpenFIFOAccounts();
            closeLongMenuItem.Available = SessionsRef.GetSessionSettings(true, true)
                                                    .Allowed &&
                                                !Resources.Instance
                                                    .CheckNAHidden(closeLongMenuItem.Tag.ToString()) && !Utils.HaveOpenFIFOAccounts();
            // Unlike its neighbours, this item does not check the hidden list. It needs at least
            // one qualifying master account from the loop above.
            closeProfitableMenuItem.Available =
                                                    !FunctionAccess.IsAccountsAvailable("FUNCTION_CLOSE_POSITIONS_DISABLE") &&
                                                    accountsSelected.Count > 0 && 
                                                    FunctionAccess.IsAccountsAvailable("FUNCTION_MAM") && !Utils.HaveOpenFIFOAccounts();
            closeNegMenuItem.Available = SessionsRef.GetSessionSettings(true, true).Allowed &&
                                                    !Resources.Instance.CheckNAHidden(closeNegMenuItem.Tag.ToString()) && !Utils.HaveOpenFIFOAccounts();
            closeAllMenuItem.Available = SessionsRef.GetSessionSettings(true, true).Allowed &&
                !FunctionAccess.IsAccountsAvailable("FUNCTION_CLOSE_POSITIONS_DISABLE") &&
                (!Resources.Instance.CheckNAHidden(closeAllMenuItem.Tag.ToString()) ) && !Utils.HaveOpenFIFOAccounts(); 
            // The mutual rebalance item follows the session setting held in isExerciseOption.
            mutualRebalanceMenuItem.Available = isExerciseOption &&
                                                !Resources.Instance.CheckNAHidden(mutualRebalanceMenuItem.Tag.ToString());

            mutualCloseMenuItem.Available = FunctionAccess.IsAccountsAvailable("FUNCTION_MUTUAL_CLOSE") &&
                                            !Resources.Instance.CheckNAHidden(mutualCloseMenuItem.Tag.ToString()) &&
                                            FunctionAccess.HasFunction("FUNCTION_MUTUAL_CLOSE");

            // Read once here and used twice: it hides close-by-type now and, further down, the
            // positive, negative and type toolbar toggles.
            bool isFifoEnabled = FunctionAccess.HasFunction("FUNCTION_FIFO_POSITIONS");

            closeInvertedMenuItem.Available = !FunctionAccess.IsAccountsAvailable("FUNCTION_CLOSE_POSITIONS_DISABLE") &&
                                            !Resources.Instance.CheckNAHidden(closeInvertedMenuItem.Tag.ToString());
            closeTypeMenuItem.Available = !FunctionAccess.IsAccountsAvailable("FUNCTION_CLOSE_POSITIONS_DISABLE") &&
                                            !Resources.Instance.CheckNAHidden(closeTypeMenuItem.Tag.ToString()) && !Utils.HaveOpenFIFOAccounts() && !isFifoEnabled;
            reverseTypeMenuItem.Available = SessionsRef.GetSessionSettings(true, true).Allowed && 
                                            !Resources.Instance.CheckNAHidden(reverseTypeMenuItem.Tag.ToString()) && !Utils.HaveOpenFIFOAccounts();
            reverseInvertedMenuItem.Available = SessionsRef.GetSessionSettings(true, true).Allowed && 
                                            !Resources.Instance.CheckNAHidden(reverseInvertedMenuItem.Tag.ToString()) && !Utils.HaveOpenFIFOAccounts();
            
            // This item sets Visible instead of Available, unlike the others.
            positionsDetailsMenuItem.Visible = FunctionAccess.HasFunction("FUNCTION_POSITIONSADMIN") &&
                                                 !Resources.Instance.CheckNAHidden(positionsDetailsMenuItem.Tag.ToString());
            showDetailsOnHoveringMenuItem.Available = !Resources.Instance.CheckNAHidden(showDetailsOnHoveringMenuItem.Tag.ToString());
            // These check marks mirror the panel's current settings, so the menu shows the present
            // choice each time it opens.
            showPositionsDetailsMenuItem.Checked = positionsTable.ShowPositionsDetails;
            showToolBarMenuItem.Checked = ShowToolBar;
            expandLegsTypeMenuItem.Checked = GroupExpanded;
            showToolBarMenuItem.Available = IsToolBarAvailable;

            // The Count > 0 guard is needed because All returns true on an empty list, which would
            // otherwise show the item with nothing selected. Export to clipboard needs every
            // selected position to be European, not expired, with an exercise status other than
            // None.
            exportToClipboardToolStripMenuItem.Available = selectedPositions.Count > 0 && selectedPositions.All(pos =>
                pos.Contract().ExerciseStyle == ExerciseStyleOption.EUROPEAN && pos.ExerciseStatus() != OptionExerciseStatus.None && !pos.IsExpired());

            // Export and exercise is the counterpart: every selected position must be European,
            // not expired and still have exercise status None, so the two items never both show
            // for the same selection.
            exportAndExerciseToolStripMenuItem.Available = selectedPositions.Count > 0 && selectedPositions.All(pos =>
                pos.Contract().ExerciseStyle == ExerciseStyleOption.EUROPEAN && pos.ExerciseStatus() == OptionExerciseStatus.None && !pos.IsExpired());

            cancelExerciseToolStripMenuItem.Available = selectedPositions.Count > 0 && selectedPositions.All(pos =>
                SessionsRef.GetSessionSettingsForPosition(pos).Allowed);

            // With no context menu, the method stops here, and the toolbar buttons keep whatever
            // visibility they had.
            if (positionsContextMenu == null)
            {
                return;
            }

            // Read again here. The toolbar
            // toggle loop below reads it, so it must run before that loop.
            isExerciseOption = SessionsRef.GetSessionSettings(true, false).Allowed;
            
            try
            {
                // Sets each item that sits directly in positionsContextMenu from the hidden list
                // alone. For any such item, this replaces the value assigned earlier in the
                // method. Nested dropdown items are not visited.
                for (int i = 0; i < positionsContextMenu.Items.Count; i++)
                {
                    positionsContextMenu.Items[i].Available = !Resources.Instance.CheckNAHidden(positionsContextMenu.Items[i].Tag.ToString());
                }

                foreach (ToolStripMenuItem menuItem in new[]
                {
                    showCloseAllButtonItem, showCloseSelectedButtonItem, showReverseSelectedButtonItem, showReverseAllButtonItem,
                    showCloseNegativeButtonItem, showClosePositiveButtonItem, showCloseLongButtonItem, showCloseShortButtonItem
                })
                {
                    // Only toggles that are currently available are touched. When the session
                    // disallows the action, the toggle is hidden, so its toolbar button stays
                    // hidden below until the session allows it again; the toggle stays checked.
                    if (menuItem != null)
                        if (menuItem.Available)
                        {
                            menuItem.Enabled = isExerciseOption;
                            if (!isExerciseOption) menuItem.Available = false;
                        }
                }

                // With FIFO positions on, the positive, negative, type and reverse-type toggles
                // are hidden, so the visibility lines below hide their buttons while keeping the
                // user's check marks.
                if (isFifoEnabled)
                {
                    showClosePositiveButtonItem.Available = showCloseNegativeButtonItem.Available = showCloseTypeButtonItem.Available = showReverseTypeButtonItem.Available = false;
                }

                // The hidden-list check for this toggle uses adjustStopsMenuItem's Tag, so both
                // are hidden or shown together by that entry.
                showAdjustStopsButtonItem.Available = FunctionAccess.IsAccountsAvailable("FUNCTION_SLTP") && !Resources.Instance.CheckNAHidden(adjustStopsMenuItem.Tag.ToString());
                // A toolbar button is shown only when its toggle is both checked by the user and
                // currently available. Hiding the toggle therefore hides the button without
                // changing the user's checked choice.
                adjustStopsButton.Visible = showAdjustStopsButtonItem.Checked && showAdjustStopsButtonItem.Available;
                closeAllButton.Visible = showCloseAllButtonItem.Checked && showCloseAllButtonItem.Available;
                closeSelectedButton.Visible = showCloseSelectedButtonItem.Checked && showCloseSelectedButtonItem.Available;
                reverseAllButton.Visible = showReverseAllButtonItem.Checked && showReverseAllButtonItem.Available;
                closeNegativeButton.Visible = showCloseNegativeButtonItem.Checked && showCloseNegativeButtonItem.Available;
                closePositiveButton.Visible = showClosePositiveButtonItem.Checked && showClosePositiveButtonItem.Available;
                closeInvertedButton.Visible = showCloseInvertedButtonItem.Checked && showCloseInvertedButtonItem.Available;
                closeTypeButton.Visible = showCloseTypeButtonItem.Checked && showCloseTypeButtonItem.Available;
                mutualCloseButton.Visible = showMutualCloseButtonItem.Checked && showMutualCloseButtonItem.Available;
                reverseTypeButton.Visible = showReverseTypeButtonItem.Checked && showReverseTypeButtonItem.Available;
                reverseSelectedButton.Visible = showReverseSelectedButtonItem.Checked && showReverseSelectedButtonItem.Available;

                // Runs only after all button visibilities above are set.
                ShowAmountAccordingToParentIfNeeded();
            }
            catch (Exception ex)
            {
                // Any exception from the visibility updates goes to Utils.ProcessException and
                // does not leave this method, so buttons after the failing line keep their
                // previous state.
                Utils.ProcessException(ex);
            }
        }

        public override void SetAmountText(string text, bool hasFilter, string filterStr)
        {
            // The base class handles the amount text first; this override only relabels the
            // bulk-action buttons.
            base.SetAmountText(text, hasFilter, filterStr);
            // filterAppend is either empty or a space followed by the filtered label, which each
            // label gets directly.
            string filterAppend = "";

            if (hasFilter)
            {
                // For example, with a filter active the close-all button reads the close-all
                // label, a space, and then the filtered label. Without a filter, each button gets
                // its plain label.
                filterAppend = " " + Resources.Instance.GetText("panels.positions.buttons.filtered");
            }

            reverseAllButton.Text = Resources.Instance.GetText("panels.positions.buttons.reverseAll") + filterAppend;
            closeAllButton.Text = Resources.Instance.GetText("panels.positions.buttons.closeAll") + filterAppend;
            closeNegativeButton.Text = Resources.Instance.GetText("panels.positions.buttons.closeNegative") + filterAppend;
            closePositiveButton.Text = Resources.Instance.GetText("panels.positions.buttons.closePositive") + filterAppend;
            closeShortButton.Text =Resources.Instance.GetText("panels.positions.buttons.closeShort") + filterAppend;
            closeLongButton.Text =Resources.Instance.GetText("panels.positions.buttons.closeLong") + filterAppend;
        }

        /// <summary>
        /// Returns false for a null list, an empty list, or a list where no item has a Position.
        /// Items are cast to PositionItem, so any other element type throws.
        /// </summary>
        private static bool CompareFirstPosition(ArrayList selPositions)
        {
            bool hasReceivedPositions = false;
            if (selPositions != null)
            {
                foreach (PositionItem item in selPositions)
                {
                    if (item.Position != null)
                    {
                        // The first item with a Position decides the result and the loop stops, so
                        // the state of later selections has no effect.
                        hasReceivedPositions = !SessionsRef.IsPositionStateValid(item.Position.Contract(), item.Position.Account());
                        break;
                    }
                }
            }

            return hasReceivedPositions;
        }

        private void BuildCloseMenu(object sender, EventArgs e)
        {
            // Scans the selection once to learn whether any valid long side and any valid short
            // side with a positive amount exist, and whether all contracts share one point size.
            ArrayList selectedPos = positionsTable.SelectedItems;
            bool longExistsInAccount = false;
            bool shortExistsInAccount = false;
            // Contract matching can only be true in the contracts-match-in-account offset mode; in
            // any other mode it starts false and stays false.
            var isContractMatched = Utils.OffsetMode == OffsetModeView.CONTRACTS_MACTH_IN_ACCOUNT;
            double? contractsSize = null;
            for (int i = 0; i < selectedPos.Count; i++)
            {
                // Each selected entry is cast to PositionItem. Entries without a Position are
                // skipped and do not affect the flags.
                IPosition pos = ((PositionItem)selectedPos[i]).Position;
                if (pos == null)
                {
                    continue;
                }

                if (pos.LongPosition() != null && pos.LongPosition().Amount() > 0 && SessionsRef.IsPositionStateValid(pos.LongPosition(), false, false, false).Allowed)
                {
                    longExistsInAccount = true;
                }
                if (pos.ShortPosition() != null && pos.ShortPosition().Amount() > 0 && SessionsRef.IsPositionStateValid(pos.ShortPosition(), false, false, false).Allowed)
                {
                    shortExistsInAccount = true;
                }
                if (isContractMatched && pos.Contract() != null)
                {
                    // Matching ends at the first change in point size. For example, sizes 0.01,
                    // 0.01, 0.1 give false at the third, and contractsSize ends as 0.1, the last
                    // size seen.
                    if (contractsSize.HasValue && contractsSize.Value != pos.Contract().PointSize)
                    {
                        isContractMatched = false;
                    }
                    contractsSize = pos.Contract().PointSize;
                }
            }


            // When the algotrading item is disabled, its dropdown is emptied, so no items from an
            // earlier build stay behind.
            if (activateAlgotradingMenuItem.Enabled)
                MenuBuilder.FormatMenu(activateAlgotradingMenuItem, new MenuBuilderCallback(ModifyStopsAndTargets), longExistsInAccount, shortExistsInAccount, Rebalance, PlacedFrom.POSITION_LEP_REBALANCE, isContractMatched, contractsSize);
            else
                activateAlgotradingMenuItem.DropDownItems.Clear();
        }

        #region OtherMethods

        private void ImportPositions(object sender, EventArgs e)
        {
            try
            {
                PositionTableImporter impoter =  new PositionTableImporter();

                // Each loaded row reports through isFound whether it was matched. The messages
                // below are driven only by that count.
                List<PositionImportRow> positions = DataLoader<PositionImportRow>.Load(impoter);

                int successfullyImportedPositions = positions.Count(x => x.isFound == true);

                // Zero matches shows no message at all. A full match shows the success text. A
                // partial match shows "n of m" text, for example "3", the of-text, "5" and the
                // imported text when 3 of 5 rows are found.
                if (successfullyImportedPositions > 0)
                {
                    if (successfullyImportedPositions == positions.Count)
                    {
                        MessageBoxes.Show(Resources.Instance.GetText("screen.ImportPositions.ImportSuccess"), Resources.Instance.GetText("screen.ImportPositions.Title"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBoxes.Show($"{successfullyImportedPositions} {Resources.Instance.GetText("screen.ImportPositions.ImportOf")} {positions.Count} {Resources.Instance.GetText("screen.ImportPositions.PositionImportedSuccess")}", Resources.Instance.GetText("screen.ImportPositions.Title"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is written to the console and shown in a box that uses the Information
                // icon, like the success path.
                Console.WriteLine(ex.Message);
                MessageBoxes.Show(ex.Message, Resources.Instance.GetText("screen.ImportPositions.Title"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information);
            }
        }

        private void OpenPositionDialog(object sender, EventArgs e)
        {
            // Takes the first selected position, or null when nothing is selected, and passes it
            // on unchanged.
            var position = GetSelctedPositions().FirstOrDefault();
            PositionDialogs.ShowPositionDialog(this, position);
        }

        private void ConfirmCancelExercise(object sender, EventArgs e)
        {
            // Needs at least one selected position, because position.Symbol() is called on the
            // first one to build the prompt.
            var position = GetSelctedPositions().FirstOrDefault();
            if (MessageBoxes.Ask(Resources.Instance.GetText("screen.exerciseOption.Confirmation.CancelExercise") + " " + position.Symbol(), string.Empty, MessageBoxButtons.YesNo, AdvancedMessageBoxIcon.Question) == DialogResult.Yes)
            {
                // After a Yes answer, the submission runs on a thread-pool thread and is not
                // awaited. The handler returns at once, and any exception inside the task is not
                // observed here.
                Task.Run(() =>
                {
                        PositionDialogs.SubmitExercise(position, ExerciseMode.CancelExercise);
                    
                });
            }
        }

        public void OnMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Availability is recomputed on every opening, so the menu reflects the selection and
            // rights at that moment; the opening is never cancelled.
            UpdateButtonStates();
        }

        public override void ReInitialize()
        {
            // The base reinitialization runs before the states are recomputed. The table refresh
            // and repaint run only when the table exists.
            base.ReInitialize();
            UpdateButtonStates();
            if (positionsTable != null)
            {
                UpdateUI();
                positionsTable.RefreshData();
                positionsTable.Repaint();
            }
        }

        private void OnDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // The flag cancels one close and is then cleared on every closing event, so only the
            // next close after it is set is blocked.
            if (_preventContextMenuClosing)
            {
                e.Cancel = true;
            }

            _preventContextMenuClosing = false;
        }
        #endregion
    }
}
