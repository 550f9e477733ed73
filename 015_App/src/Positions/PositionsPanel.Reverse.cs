/*
 * Reverses the user's open positions from the positions grid in four scopes: the selected rows,
 * every open position sharing the first selected row's instrument and account, every open position
 * in the selected rows' accounts, and every shown row. Each handler builds a list, leaving out
 * positions flagged HasSuperPosition and counting them toward a warning. It shows a Yes/No dialog
 * only when the sender is a ToolStripDropDownItem and either popup routing is on or a warning
 * exists. It then narrows the list by account access for users holding both phone-dealer and
 * user-admin functions, and hands it to ReversePositionsAsync tagged with its source. The
 * remaining members are small row and refresh helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Panels;
using Accounts;
using Controls2;
using DateSelector;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using com.TalnoNor.Trading.util;
using ListPos = System.Collections.Generic.List<OrderTypes.Position2>;
using Position = OrderTypes.Position2;
using TableRow = QuickTableControls.TableRow;

using AccountFilter = Trading.Orders2.OrderFilter;
using EventKind = OrderTypes.QuoteField2;
namespace Positions
{
    //=================================================================

    [ScreenName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Reverses the selected rows. Own positions without a super position are collected. The
        /// warning count starts at the number of selected rows that have a super position, own or
        /// not, and grows by one for each collected position for which IsPositionInvalid returns
        /// false. Example: one group member row plus two own standalone rows, both passing that
        /// check, give a count of 3.
        /// </summary>
        public void ReversePositionItemClick(object event_sender, System.EventArgs e)
        {
            // Any exception is logged under the handler name and not rethrown, so the UI event
            // never receives it.
            try
            {
                // Without a store or a selection the handler returns before any dialog or send.
                if (PositionStore == null || PositionStore.SelectedRows == null)
                    return;

                ArrayList selRows = PositionStore.SelectedRows;
                // True only for events from a ToolStripDropDownItem; it chooses the PlacedFrom tag
                // and is a required condition for showing the confirmation.
                bool is2click = event_sender is ToolStripDropDownItem;
                int groupPartCount = 0;
                List<OrderTypes.Position2> myPos = new List<OrderTypes.Position2>();
                for (int i = 0; i < selRows.Count; i++)
                {
                    if (selRows[i] is PositionRow
                        && ((PositionRow)selRows[i]).Position.IsMine()
                        && !((PositionRow)selRows[i]).Position.HasSuperPosition)
                        myPos.Add(((PositionRow)selRows[i]).Position);

                    if (selRows[i] is PositionRow
                        && ((PositionRow)selRows[i]).Position.HasSuperPosition)
                        groupPartCount++;
                }
                foreach (OrderTypes.Position2 pos in myPos)
                    if (!IsPositionInvalid(pos))
                        groupPartCount++;

                // A zero count leaves the message null, so the dialog shows no warning and nothing
                // is logged; otherwise the count is passed into the localized text.
                string reverseCheckMessage = ((groupPartCount == 0) ? null : Localizer.GetString("positions.reverseError", new string[] { groupPartCount.ToString() }, null));

                // Starts as Yes so that, when no dialog is shown, the reversal proceeds without
                // asking.
                DialogResult dr = DialogResult.Yes;

                // The routing flag is passed by reference, so the dialog can change it and that
                // change applies to later reversals in all four handlers.
                if ((Utils.needUseOrderPopupRouting || !String.IsNullOrEmpty(reverseCheckMessage)) && is2click)
                {
                    string message;
                    // The wording depends on how many rows are selected, not on how many positions
                    // were collected.
                    if (PositionStore.SelectedRows.Count > 1)
                        message = Charting.Localization2.Translate("panel.positions.confirmation.ReverseSelectedPositions");
                    else
                        message = Charting.Localization2.Translate("panel.positions.confirmation.ReversePosition");
                    dr = AdvancedMessageBox.ShowWithInstrumentAndWarnings(message, Charting.Localization2.Translate("screen.confirmation.ReversePosition"), MessageBoxButtons.YesNo, ref Utils.needUseOrderPopupRouting, null, null, null, reverseCheckMessage, true, "");
                }
                // Runs after the dialog, so any count shown there reflects the list before the
                // access filter.
                if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PHONEDEALER") && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN", null))
                    myPos = AccountFilter.FilterAccessibleItems(myPos);
                if (dr == DialogResult.Yes)
                {
                    // Only the user's own positions collected above are sent; group header rows
                    // and an empty selection send nothing.
                    if (myPos.Count > 0)
                    {
                        // Drop-down item events are tagged as double-click, everything else as
                        // context menu.
                        ReversePositionsAsync(myPos, is2click ? PlacedFrom.POSITIONS_PANEL_DB_CLICK : PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
                    }
                    // Logged only after a Yes answer, and logged even when positions were sent.
                    if (!String.IsNullOrEmpty(reverseCheckMessage))
                        Utils.Log("Position reverse reject", reverseCheckMessage, EventKind.Warning);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "PositionsPanel::ReversePositionItem_Click");
            }
        }
        /// <summary>
        /// Reverses every own open position in the trading cache that matches the instrument full
        /// name and account login of the first qualifying selected row. Positions with a super
        /// position are left out, and no group count is kept here.
        /// </summary>
        public void ReverseBySymbolItemClick(object event_sender, System.EventArgs e)
        {
            try
            {
                ArrayList selRows = PositionStore.SelectedRows;
                bool is2click = event_sender is ToolStripDropDownItem;

                List<string[]> instruments = new List<string[]>();
                for (int i = 0; i < selRows.Count; i++)
                    if (selRows[i] is PositionRow
                        && ((PositionRow)selRows[i]).Position != null
                        && ((PositionRow)selRows[i]).Position.IsMine()
                        && ((PositionRow)selRows[i]).Position.GetInstrument() != null)
                    {
                        instruments.Add(new string[] { ((PositionRow)selRows[i]).Position.GetInstrumentFullName(), ((PositionRow)selRows[i]).Position.GetAccount().AccountLogin });
                        // Only the first own row with an instrument sets the match key, so
                        // selecting rows from two instruments reverses only the first instrument.
                        break;
                    }

                List<OrderTypes.Position2> myPos = new List<OrderTypes.Position2>();
                // Candidates come from the session's cache of own open positions, not from the
                // grid, so positions not currently shown can be included.
                List<OrderTypes.Position2> myPositions = global::Charting.UserSession.Current.GetTradingCache().GetListOpenMine();
                for (int i = 0; i < myPositions.Count; i++)
                {
                    // A position whose name or account lookup throws is skipped, and the scan
                    // continues with the next one.
                    try
                    {
                        OrderTypes.Position2 pos = myPositions[i];
                        if (pos != null && instruments.Find(
                                    delegate(string[] p)
                                    {
                                        return p[0] ==
                                                 pos.GetInstrumentFullName()
                                                 && p[1] == pos.GetAccount().AccountLogin;
                                    }) != null
                                    && !(pos.HasSuperPosition))
                            myPos.Add(pos);
                    }
                    catch { }
                }

                string reverseCheckMessage = "";
                // The message is null only when at least one position was found and
                // IsPositionInvalid returns true for the first one. An empty list, or a first
                // position for which it returns false, sets the localized error, using the text
                // translated from the PammPerformanceCtrl.All key in place of a count.
                if (myPos.Count > 0 && IsPositionInvalid(myPos[0]))
                    reverseCheckMessage = null;
                else
                    reverseCheckMessage = Localizer.GetString("positions.reverseError", new string[] { Charting.Localization2.Translate("PammPerformanceCtrl.All") }, null);

                DialogResult dr = DialogResult.Yes;
                if ((Utils.needUseOrderPopupRouting || !String.IsNullOrEmpty(reverseCheckMessage)) && is2click)
                {
                    dr = AdvancedMessageBox.ShowWithInstrumentAndWarnings(Charting.Localization2.Translate("panel.positions.confirmation.ReverseByInstrument"), Charting.Localization2.Translate("screen.confirmation.ReversePosition"), MessageBoxButtons.YesNo, ref Utils.needUseOrderPopupRouting, null, null, null, reverseCheckMessage, true, "");
                }
                if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PHONEDEALER") && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN", null))
                    myPos = AccountFilter.FilterAccessibleItems(myPos);
                if (dr == DialogResult.Yes)
                {
                    // An empty list sends nothing, but the warning is still logged after a Yes
                    // answer.
                    if (myPos.Count > 0)
                    {
                        ReversePositionsAsync(myPos, is2click ? PlacedFrom.POSITIONS_PANEL_DB_CLICK : PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
                    }
                    if (!String.IsNullOrEmpty(reverseCheckMessage))
                        Utils.Log("Position reverse reject", reverseCheckMessage, EventKind.Warning);
                }

            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "PositionsPanel::ReverseBySymbolItem_Click");
            }
        }



        /// <summary>
        /// Reverses all own open positions in every account that appears among the selected own
        /// rows. GetPositionsByAccount returns those positions and reports super-position members
        /// through the ref argument. That count seeds errorCount, which then grows for each
        /// returned position for which IsPositionInvalid returns false.
        /// </summary>
        public void ReverseByAccountItemClick(object event_sender, System.EventArgs e)
        {
            try
            {
                bool is2click = event_sender is ToolStripDropDownItem;
                int groupPartCount = 0;
                // Must start at zero because the helper only adds to it.
                List<OrderTypes.Position2> myPositions = GetPositionsByAccount(ref groupPartCount);
             
                int errorCount = groupPartCount;
                foreach(OrderTypes.Position2 pos in myPositions)
                    if(!IsPositionInvalid(pos))
                        errorCount++;

                string reverseCheckMessage = ((errorCount == 0) ? null : Localizer.GetString("positions.reverseError", new string[] { errorCount.ToString() }, null));
                DialogResult dr = DialogResult.Yes;
                if ((Utils.needUseOrderPopupRouting || !String.IsNullOrEmpty(reverseCheckMessage)) && is2click)
                {
                    dr = AdvancedMessageBox.ShowWithInstrumentAndWarnings(Charting.Localization2.Translate("panel.positions.confirmation.ReverseByAccount"), Charting.Localization2.Translate("screen.confirmation.ReversePosition"),
                          MessageBoxButtons.YesNo, ref Utils.needUseOrderPopupRouting, null, null, null, reverseCheckMessage, true, "");
                }
                if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PHONEDEALER") && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN", null))
                    myPositions = AccountFilter.FilterAccessibleItems(myPositions);
                if (dr == DialogResult.Yes)
                {
                    // Unlike the other handlers, the warning is logged only when nothing is sent.
                    // For example, every position in the accounts had a super position, or the
                    // access filter removed them all.
                    if (myPositions.Count > 0)
                    {
                        ReversePositionsAsync(myPositions, is2click ? PlacedFrom.POSITIONS_PANEL_DB_CLICK : PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
                    }
                    else if(!String.IsNullOrEmpty(reverseCheckMessage))
                        Utils.Log("Position reverse reject", reverseCheckMessage, EventKind.Warning);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "PositionsPanel::ReverseBySymbolItem_Click");
            }
        }

        /// <summary>
        /// Gathers the distinct account logins of the selected own rows, then keeps each cached own
        /// open position whose login is in that set. Example: rows from accounts A, A and B give
        /// {A, B}; an open position in B with a super position adds 1 to groupPartCount instead of
        /// joining the list. On an exception it logs and returns whatever was gathered so far, so
        /// callers get a partial or empty list rather than an exception.
        /// </summary>
        private ListPos GetPositionsByAccount(ref int groupPartCount)
        {
            ListPos myPositions = new ListPos();
            ArrayList selRows = PositionStore.SelectedRows;
            try
            {
                List<string> accounts = new List<string>();
                for (int i = 0; i < selRows.Count; i++)
                {
                    if (selRows[i] is PositionRow 
                        && ((PositionRow)selRows[i]).Position.IsMine()
                        && ((PositionRow)selRows[i]).Position != null 
                        && ((PositionRow)selRows[i]).Position.GetAccount() != null
                        && !accounts.Contains(((PositionRow)selRows[i]).Position.GetAccount().AccountLogin))
                        accounts.Add(((PositionRow)selRows[i]).Position.GetAccount().AccountLogin);
                }
                // Source is the session cache, not the grid, so every open position in a selected
                // account is considered.
                ListPos allPositions = global::Charting.UserSession.Current.GetTradingCache().GetListOpenMine();
                for (int i = 0; i < allPositions.Count; i++)
                {
                    OrderTypes.Position2 pos = allPositions[i];
                    if (pos != null && pos.GetAccount() != null && accounts.Contains(pos.GetAccount().AccountLogin))
                        if (!pos.HasSuperPosition)
                            myPositions.Add(pos);
                        else
                            groupPartCount++;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "PositionsPanel::GetPostitionsByAccount");
            }
            return myPositions;
        }


        /// <summary>
        /// Reverses every row the grid currently shows, regardless of selection. Only PositionRow
        /// items that are visible and whose parent is expanded are considered, so positions under
        /// collapsed groups are neither sent nor counted.
        /// </summary>
        public void ReverseAllPositionsClick(object event_sender, System.EventArgs e)
        {
            try
            {
                ListPos positions = new ListPos();
                bool is2click = event_sender is ToolStripDropDownItem;

                ArrayList gridRows = new ArrayList(); 
                int groupPartCount = 0;

               foreach(TableRow row in PositionStore.Rows)
                {   
                    if(row.Item is PositionRow)
                    {
                        OrderTypes.Position2 pos = ((PositionRow)row.Item).Position;

                        if (row.Visible && row.ParentExpanded)
                        {
                            // Rows with a super position or a block are counted toward the warning
                            // instead of being sent.
                            if (!pos.HasSuperPosition && !pos.IsBlocked())
                                gridRows.Add(pos);
                            else
                                groupPartCount++;
                        }
                    }
                }
                // A second pass copies the non-null entries into the typed list that is filtered
                // and sent.
                for (int i = 0; i < gridRows.Count; i++)
                {
                    OrderTypes.Position2 pos = (OrderTypes.Position2)gridRows[i];
                    if (pos != null)
                        positions.Add(pos);
                }
                // The empty value is always replaced a few lines below by null or the localized
                // error.
                string reverseCheckMessage = "";
                foreach (OrderTypes.Position2 position in positions)
                    if (!IsPositionInvalid(position))
                        groupPartCount++;
                reverseCheckMessage = ((groupPartCount == 0) ? null : Localizer.GetString("positions.reverseError", new string[] { groupPartCount.ToString() }, null));
                DialogResult dr = DialogResult.Yes;

                if ((Utils.needUseOrderPopupRouting || !String.IsNullOrEmpty(reverseCheckMessage)) && is2click)
                {
                    dr = AdvancedMessageBox.ShowWithInstrumentAndWarnings(Charting.Localization2.Translate("panel.positions.confirmation.ReverseAllPositions"), Charting.Localization2.Translate("screen.confirmation.ReversePosition"), MessageBoxButtons.YesNo, ref Utils.needUseOrderPopupRouting, null, null, null, reverseCheckMessage, true, "");
                }
                if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PHONEDEALER") && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN", null))
                    positions = AccountFilter.FilterAccessibleItems(positions);
                if (dr == DialogResult.Yes)
                {
                    if (positions.Count > 0)
                    {
                        ReversePositionsAsync(positions, is2click ? PlacedFrom.POSITIONS_PANEL_DB_CLICK : PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
                    }
                    if (!String.IsNullOrEmpty(reverseCheckMessage))
                        Utils.Log("Position reverse reject", reverseCheckMessage, EventKind.Warning);
                }


            }
            catch (Exception ex)
            {
                Utils.LogException(ex, "PositionsPanel::ReverseAllPositions");
            }
        }




        /// <summary>
        /// Runs once for the type before first use, so _releasedIds is one Hashtable shared by
        /// every panel instance.
        /// </summary>
        static PositionsPanel()
        {
            _releasedIds = new Hashtable();
        }
  
        /// <summary>
        /// Only the command buttons are refreshed; row contents are not rebuilt here.
        /// </summary>
        private void RefreshPositions()
        {
            RefreshCommandButtons();
        }
    
        /// <summary>
        /// GetOrCreateRow receives an item built from the position and the application settings.
        /// Tags are applied to the returned row before BuildPositionRow fills it.
        /// </summary>
        private void AddPositionRow(OrderTypes.Position2 position)
        {
            TableRow graphicRow =
             PositionStore.GetOrCreateRow(CreatePositionItem(position, global::Charting.AppContext.Instance.GetSettings()));

            ApplyPositionTags(graphicRow, position);
            BuildPositionRow(graphicRow);
        }

        /// <summary>
        /// A full refresh delegates entirely to PopulatePositions.
        /// </summary>
        private void RefreshAllRows()
        {
            PopulatePositions();
        }
        /// <summary>
        /// DebuggerHidden makes the debugger step over this method, including its call into the
        /// base populate.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        private void Populate()
        {
            base.populate();
        }
    }
}
