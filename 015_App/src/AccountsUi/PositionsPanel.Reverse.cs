/*
 * Handles the positions panel's reverse commands and its product-type change. Each reverse handler
 * builds a list of unlocked Order positions, either from the current selection or from all
 * displayed rows, and builds a warning message. It asks for confirmation only when invoked from a
 * context-menu item, and it narrows the list by user permission for some sessions. It then passes
 * the list to AccountQueries.PositionReverse, tagged with the menu or button origin.
 * Utils.ForceMessageBox is shared by all three handlers and passed by reference, so the dialog can
 * change it for later calls. ChangeProductType works on a single position and checks the session
 * connection before changing anything.
 */
namespace AccountsUi
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.util;

    using ae;
    using AccountsPanel;
    using AppSettings;
    using Calendar;
    using Localization;
    using OrderEntry;
    using Orders2;
    using Panels;
    using QuickTables;

    using AppContext = AppContext2.AppContext;
    using Utils = com.TalnoNor.Trading.util.Utils;

    [ControlName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanel
    {
        #region Context menu
        /// <summary>
        /// Reverse Position by Symbol
        /// </summary>
        /// <param name="event_sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event Arguments
        /// </param>
        public void ReverseBySymbol(object event_sender, System.EventArgs e)
        {
            try
            {
                ArrayList selectedItems = SelectionState.SelectedItems;

                // A ToolStripDropDownItem sender means a context-menu click; any other sender,
                // such as a button, skips the confirmation dialog and tags the reversal as placed
                // from the button.
                bool fromContextMenu = event_sender is ToolStripDropDownItem;

                // Only the first qualifying selected position supplies the instrument and login
                // pair, because the loop breaks after one match; with no qualifying selection the
                // list stays empty and no position is collected below.
                List<string[]> instrumentServerNLogins = new List<string[]>();
                for (int i = 0; i < selectedItems.Count; i++)
                {
                    if (selectedItems[i] is PositionItem && ((PositionItem)selectedItems[i]).Position.IsItem() && ((PositionItem)selectedItems[i]).Position != null && (((Order)((PositionItem)selectedItems[i]).Position).GetInstrument() != null))
                    {
                        instrumentServerNLogins.Add(new string[] { ((Order)((PositionItem)selectedItems[i]).Position).GetInstrumentFullName(), ((Order)((PositionItem)selectedItems[i]).Position).GetPositionAccount().AccountLogin });
                        break;
                    }
                }

                List<Order> pItPositions = new List<Order>();
                // Scans every position in the session, not just the selected rows, so all unlocked
                // positions on the same instrument and account are reversed together.
                List<IPosition> its = AppContext.CurrentUser().Session.GetBlockPositions().GetPositions();
                for (int i = 0; i < its.Count; i++)
                {
                    // A failure on one position is swallowed so the scan continues with the rest.
                    try
                    {
                        IPosition pos = its[i];
                        if (pos != null && instrumentServerNLogins.Find(p => p[0] == ((Order)pos).GetInstrumentFullName() && p[1] == ((Order)pos).GetPositionAccount().AccountLogin) != null)
                        {
                            // Locked positions are left out silently here, while the other two
                            // handlers count them into their warning.
                            if (!((Order)pos).IsLocked())
                            {
                                pItPositions.Add((Order)pos);
                            }
                        }
                    }
                    catch
                    { }
                }

                string msg = string.Empty;

                // msg is null only when at least one position was collected and IsInvalidPosition
                // returns true for the first one; in every other case, including an empty list, it
                // holds the reverse-error text with the translated word for all.
                if (pItPositions.Count > 0 && IsInvalidPosition((IPosition)pItPositions[0]))
                {
                    msg = null;
                }
                else
                {
                    msg = Localizer.Translate("positions.reverseError", new string[] { Localizer.Translate("PammPerformanceCtrl.All") }, null);
                }
                // Defaults to Yes, so a button click, or a menu click with no message and no
                // forced box, goes ahead without asking.
                DialogResult result = DialogResult.Yes;
                if ((Utils.ForceMessageBox || !string.IsNullOrEmpty(msg)) && fromContextMenu)
                {
                    // ForceMessageBox is passed by reference, so the dialog may change whether
                    // later reverse commands show a confirmation.
                    result = AdvancedMessageBox.ShowInstrumentDialog(Localizer.Translate("panel.positions.confirmation.ReverseByInstrument"), Captions.Confirmation(), MessageBoxButtons.YesNo, ref Utils.ForceMessageBox, null, null, null, msg, true, "");
                }

                // Filtering applies only to a session with the phone-dealer function and
                // users-admin permission, and it runs after confirmation, so msg was built from
                // the unfiltered list.
                if (AppContext.CurrentUser().Session.HasFunction("FUNCTION_PHONEDEALER") && AppContext.CurrentUser().Session.HasPermission("FUNCTION_USERSADMIN", null))
                {
                    pItPositions = DialogService.FilterByUserPermission(pItPositions);
                }

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    if (pItPositions.Count > 0)
                    {
                        AccountQueries.PositionReverse(pItPositions, fromContextMenu ? PlacedFrom.TradingPanelMenu : PlacedFrom.TradingPanelButton);
                    }

                    // The reject message is logged even when some positions were sent for
                    // reversal.
                    if (!string.IsNullOrEmpty(msg))
                    {
                        Utils.LogToFile("Position reverse reject", msg, LogMessageType.Error);
                    }
                }
            }
            catch (Exception exc)
            {
                Utils.LogToFile(exc, "PositionsPanel::ReverseBySymbolItem_Click");
            }
        }

        /// <summary>
        /// Reverse by account
        /// </summary>
        /// <param name="event_sender">
        /// Event Sender
        /// </param>
        /// <param name="e">
        /// Event Arguments
        /// </param>
        public void ReverseByAccount(object event_sender, System.EventArgs e)
        {
            try
            {
                bool fromContextMenu = event_sender is ToolStripDropDownItem;

                int groupPartCount = 0;
                // groupPartCount comes back as the number of locked positions on the selected
                // accounts.
                List<Order> positions = GetPositionsByAccount(ref groupPartCount);

                // tmpCount starts from the locked count and adds each collected position for which
                // IsInvalidPosition returns false; for example, 2 locked plus 3 unlocked, of which
                // one is not invalid, gives 3.
                int tmpCount = groupPartCount;
                foreach (Order position in positions)
                {
                    if (!IsInvalidPosition((IPosition)position))
                    {
                        tmpCount++;
                    }

                }

                // A count of zero leaves msg null, so the menu path asks only when ForceMessageBox
                // is set.
                string msg = tmpCount == 0 ? null : Localizer.Translate("positions.reverseError", new[] { tmpCount.ToString() }, null);
                DialogResult result = DialogResult.Yes;

                if ((Utils.ForceMessageBox || !string.IsNullOrEmpty(msg)) && fromContextMenu)
                {
                    result = AdvancedMessageBox.ShowInstrumentDialog(Localizer.Translate("panel.positions.confirmation.ReverseByAccount"), Captions.Confirmation(), MessageBoxButtons.YesNo, ref Utils.ForceMessageBox, null, null, null, msg, true, "");
                }

                if (AppContext.CurrentUser().Session.HasFunction("FUNCTION_PHONEDEALER") && AppContext.CurrentUser().Session.HasPermission("FUNCTION_USERSADMIN", null))
                {
                    positions = DialogService.FilterByUserPermission(positions);
                }

                if (result == DialogResult.Yes)
                {
                    // Unlike the other two handlers, the reject message is logged only when
                    // nothing was left to reverse.
                    if (positions.Count > 0)
                        AccountQueries.PositionReverse(positions, fromContextMenu ? PlacedFrom.TradingPanelMenu : PlacedFrom.TradingPanelButton);
                    else if (!string.IsNullOrEmpty(msg))
                        Utils.LogToFile("Position reverse reject", msg, LogMessageType.Error);
                }
            }
            catch (Exception exc)
            {
                Utils.LogToFile(exc, "PositionsPanel::ReverseByAccountItem_Click");
            }
        }

        /// <summary>
        /// Gets the Positions By Current Account
        /// </summary>
        /// <returns>List of Positions</returns>
        private List<Order> GetPositionsByAccount(ref int groupPartCount)
        {
            List<Order> positions = new List<Order>();
            ArrayList sI = SelectionState.SelectedItems;
            try
            {
                // Collects each distinct account login among the selected positions; the Contains
                // check skips repeats.
                List<string> logins = new List<string>();
                for (int i = 0; i < sI.Count; i++)
                {
                    if ((sI[i] is PositionItem) && ((PositionItem)sI[i]).Position.IsItem() && ((PositionItem)sI[i]).Position != null && (((Order)((PositionItem)sI[i]).Position).GetPositionAccount() != null) && (!logins.Contains(((Order)((PositionItem)sI[i]).Position).GetPositionAccount().AccountLogin)))
                    {
                        logins.Add(((Order)((PositionItem)sI[i]).Position).GetPositionAccount().AccountLogin);
                    }
                }

                // Every session position on one of those accounts is taken, whatever its
                // instrument; locked ones are not returned but are counted into groupPartCount.
                List<IPosition> its = AppContext.CurrentUser().Session.GetBlockPositions().GetPositions();
                for (int i = 0; i < its.Count; i++)
                {
                    IPosition pos = its[i];
                    if ((pos != null && ((Order)pos).GetPositionAccount() != null) && (logins.Contains(((Order)pos).GetPositionAccount().AccountLogin)))
                    {
                        if (!((Order)pos).IsLocked())
                        {
                            positions.Add((Order)pos);
                        }
                        else
                            groupPartCount++;
                    }
                }
            }
            catch (Exception exc)
            {
                // On an exception the partly built list is returned and groupPartCount keeps
                // whatever was added so far, so callers go on with a partial result.
                Utils.LogToFile(exc, "PositionsPanel::GetPostitionsByAccount");
            }
            return positions;
        }

        /// <summary>
        /// Reverses All positions in PositionsPanel
        /// </summary>
        /// <param name="event_sender">
        /// Event Sender
        /// </param>
        /// <param name="e">
        /// Event Arguments
        /// </param>
        public void ReverseAllPositions(object event_sender, System.EventArgs e)
        {
            try
            {
                List<Order> positions = new List<Order>();

                bool fromContextMenu = event_sender is ToolStripDropDownItem;

                ArrayList sI = new ArrayList();

                int tmpCount = 0;

                // Only rows that are visible and whose node is displayed take part; other rows are
                // neither reversed nor counted.
                foreach (TreeRow item in SelectionState.AllRows)
                {
                    if (item.DataItem is PositionItem)
                    {
                        IPosition position = ((PositionItem)item.DataItem).Position;
                        if (item.Visible && ((PositionItem)item.DataItem).Node.IsDisplayed)
                        {
                            // Locked or closed positions go straight into tmpCount instead of the
                            // list.
                            if (!((Order)position).IsLocked() && (!((Order)position).IsClosed()))
                            {
                                sI.Add(position);
                            }
                            else
                            {
                                tmpCount++;
                            }
                        }
                    }
                }

                // Null entries are dropped while copying into the typed Order list.
                for (int i = 0; i < sI.Count; i++)
                {
                    IPosition pIt = (IPosition)sI[i];
                    if (pIt != null)
                    {
                        positions.Add((Order)pIt);
                    }
                }

                // The warning count therefore covers locked and closed rows plus positions where
                // IsInvalidPosition is false; for example, one locked row and two such positions
                // give 3.
                foreach (Order position in positions)
                {
                    if (!IsInvalidPosition((IPosition)position))
                    {
                        tmpCount++;
                    }

                }

                string msg = tmpCount == 0 ? null : Localizer.Translate("positions.reverseError", new[] { tmpCount.ToString() }, null);

                DialogResult result = DialogResult.Yes;
                if ((Utils.ForceMessageBox || !string.IsNullOrEmpty(msg)) && fromContextMenu)
                {
                    result = AdvancedMessageBox.ShowInstrumentDialog(Localizer.Translate("panel.positions.confirmation.ReverseAllPositions"), Captions.Confirmation(), MessageBoxButtons.YesNo, ref Utils.ForceMessageBox, null, null, null, msg, true, "");
                }

                if (AppContext.CurrentUser().Session.HasFunction("FUNCTION_PHONEDEALER") && AppContext.CurrentUser().Session.HasPermission("FUNCTION_USERSADMIN", null))
                {
                    positions = DialogService.FilterByUserPermission(positions);
                }

                if (result == DialogResult.Yes)
                {
                    if (positions.Count > 0)
                        AccountQueries.PositionReverse(positions, fromContextMenu ? PlacedFrom.TradingPanelMenu : PlacedFrom.TradingPanelButton);
                    // Logged whenever a message exists, whether or not positions were sent.
                    if (!string.IsNullOrEmpty(msg))
                        Utils.LogToFile("Position reverse reject", msg, LogMessageType.Error);
                }
            }
            catch (Exception exc)
            {
                Utils.LogToFile(exc, "PositionsPanel::ReverseAllPositions");
            }
        }
        #endregion

        /// <summary>
        /// Changes one position's product type, refusing in disconnected mode and asking first only
        /// while Utils.ConfirmProductTypeChange is set.
        /// </summary>
        private static void ChangeProductType(IPosition position, ProductType newProductType)
        {
            if (AppContext.CurrentUser().GetCachedData().IsSessionDisconnected())
            {
                AdvancedMessageBox.ShowError(Localizer.Translate("general.messageBox.Function is not allowed in disconnected mode!"), null);
                return;
            }
            // With confirmations off, the change is applied with no dialog.
            if (!Utils.ConfirmProductTypeChange)
            {
                IPosition.SetProductType(position, newProductType);
                return;
            }

            // The prompt is filled with the current and new product types, the instrument display
            // name, the volume from PositionItem.GetVolume with the user's permissions, and the
            // formatted open price; ConfirmProductTypeChange goes by reference so the dialog may
            // switch off later confirmations.
            if (AdvancedMessageBox.ShowInstrumentDialogMarshaled(string.Format(Localizer.Translate("panel.positions.confirmation.ModifyProductType"), ((Order)position).ProductType, newProductType, ((Order)position).InstrumentDescription.DisplayName, PositionItem.GetVolume(position, AppContext.CurrentUser().GetUserPermissions()), ((Order)position).InstrumentDescription.formatPrice(position.OpenPrice, true)), Localizer.Translate("general.messageBox.Confirmation"), MessageBoxButtons.YesNo, ref Utils.ConfirmProductTypeChange, null, null, null, null, true) == DialogResult.Yes)
            {
                IPosition.SetProductType(position, newProductType);
            }
        }

        /// <summary>
        /// Runs once for the type before its first use, so every PositionsPanel instance shares
        /// this one rowsHashtable.
        /// </summary>
        static PositionsPanel()
        {
            rowsHashtable = new Hashtable();
        }
    }
}
