/*
 * Fills the positions grid from the position cache and turns row-menu, context-menu and group
 * actions into modify or close requests. populate checks the panel mode, data initialization and
 * the show-positions permission, then sets isPopulating and runs RefreshPositions either inline or
 * on a worker task; UpdateTotal does nothing while that flag is set. Closing goes through dialogs,
 * OrderService.ClosePositions, or the static CloseOrders, which bundles every non-zero amount into
 * one ClosePositionRequest sent over the first position's connection. Group closes are queued on
 * the thread pool with their arguments packed into one object that the static callbacks unpack.
 * The closePlacedFrom field must be set before closePosition runs, because both its dialog path
 * and its direct-close path read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using AccountPerformance;
using App.ConnectionSetup;
using App.Grid;
using App.PanelAccess;
using App.Trading.Ui;
using AppPaths;
using BrokerModels;
using BrokerResponses;
using Forms2;
using GridCellEditors;
using OrderEntry;
using TerminalServices;
using TradeRequests;
using Trading.Orders2;
using PlacedFrom = AppPaths.PlacementInfo.PlacedFrom;

namespace Positions
{
    //* This class describes the Positions panel.
    [ControlAlias("PositionsPanel")]
    public class PositionsPanel : TradePanel
    {
        //Row menu action
        public void HandleRowAction(GridItem item, int index)
        {
            // Any exception from the permission checks, the dialogs or the close path is logged
            // and swallowed, so a menu click never propagates it.
            try
            {
                
                // Indexes 10, 50, 11 and 43 all open the modify dialog and differ only in the flag
                // and header text set below; index 45 closes; any other index does nothing.
                if (index == 10 || index == 11 || index == 50 || index == 43)
                {
                    List<CachedOrder> lstPos = GetSelectedPositions();
                    // With no selection nothing happens; with several rows, only the first row's
                    // instrument and account go into the entity check.
                    if (lstPos.Count >= 1)
                    {
                        // Passing either check is enough: all selected positions modifiable, or
                        // the first position's instrument and account entities modifiable.
                        if (TradePermissions.CheckPositionsModifiable(lstPos.ToArray()).IsValidStatus ||
                            TradePermissions.CheckEntitiesModifiable(new TradeEntity[] { lstPos[0].GetInstrumentEntity(), lstPos[0].GetAccountEntity() }).IsValidStatus)
                        {
                            // Exactly one flag becomes true; for example index 10 and index 50
                            // both set SL and reach the dialog with the same flags, differing only
                            // in headerText "SL" versus "SLL".
                            bool SL = false, TP = false, ProductTypeQty = false;
                            string headerText = string.Empty;
                            if (index == 10)
                            {
                                SL = true;
                                headerText = "SL";
                            }
                            else if (index == 50)
                            {
                                SL = true;
                                headerText = "SLL";
                            }
                            else if (index == 11)
                            {
                                TP = true;
                                headerText = "TP";
                            }else if (index == 43)
                            {
                                ProductTypeQty = true;
                                headerText = "ProductTypeQty";
                            }
                            ShowModifyDialog(SL, TP, ProductTypeQty, false, false, 0, PlacedFrom.PositionsPanel, headerText, false, null);
                        }
                    }
                }
                else if (index == 45)
                {
                    // Set before closePosition because that method hands closePlacedFrom to the
                    // close dialog or the direct close.
                    closePlacedFrom = PlacedFrom.PositionsPanel;
                    // If the clicked row is already the only selection it is closed as is;
                    // otherwise the selection is replaced by the clicked row, since closePosition
                    // acts on the grid selection rather than on the item passed in.
                    if (positionGrid.SelectedItems.Count == 1 && positionGrid.SelectedItems[0] == item)
                    {
                        closePosition();                        
                    }
                    else
                    {
                        // A clicked item that is not an OrderRow leaves the selection alone and
                        // closes nothing.
                        if (item is OrderRow positionItem)
                        {
                            positionGrid.ClearSelection();

                            positionGrid.Select(positionItem.Row);                           
                            closePosition();                            
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public override void UpdateTotal()
        {
            // Skipped while populate runs so buttons and totals are not computed against a
            // half-filled grid; populate calls RefreshButtonStates itself once filling ends.
            if (isPopulating) return;
            // A pending symbol link is sent out once, on the first total update after it was
            // requested, and then cleared.
            if (symbolLinkPending && lastSelectedInstrument != null)
            {
                symbolLinkPending = false;
                SymbolLinking_Out(lastSelectedInstrument?.InstrumentDescription);
            }

            RefreshButtonStates();

            base.UpdateTotal();
        }

        //!Get a list of all current positions.
        protected virtual List<CachedOrder> GetPositionList()
        {
            // Open, pending and remaining positions are concatenated in that order; a position
            // present in more than one of these lists is not deduplicated here.
            List<CachedOrder> list = AppContext.DataContext.GetPositionCache().GetOpenPositions();
            list.AddRange(AppContext.DataContext.GetPositionCache().GetPendingPositions());
            list.AddRange(AppContext.DataContext.GetPositionCache().GetRemainingPositions());
            return list;
        }

        //!@brief Populates a table with all positions.
        //!Fills all rows of the table with the current positions.
        private void RefreshPositions()
        {            
            // Cancels a fill still in progress so only the newest run keeps adding rows; the older
            // loop sees its token and returns early.
            if (populateCancellation != null && !populateCancellation.IsCancellationRequested)
            {
                populateCancellation.Cancel();
            }
            populateCancellation = new CancellationTokenSource();
            var token = populateCancellation.Token;
            //removing all rows.
            positionGrid.RemoveAllRows();
            // IsPopulating brackets the bulk add, and EndPopulate followed by RefreshView finishes
            // the fill in one pass.
            positionGrid.IsPopulating = true; //populate starts
            positionGrid.Clear();

            // populate all rows.
            List<CachedOrder> posList = GetPositionList();

            // The token is checked before each position, so a cancelled run stops between rows
            // rather than mid-row.
            for (int i = 0; i < posList.Count; i++)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }
                CachedOrder position = posList[i];
                if (ShouldShowPosition(position))
                {
                    // Positions whose amount is exactly zero get no row.
                    if (((PositionRecord)position).GetAmount() != 0.0)
                    {
                        // Each shown position gets its row, then its note, then is attached, in
                        // that order, so the note is on the row before AttachRow sees it.
                        GridRow item = positionGrid.AddItem(CreatePositionItem(AppContext.DataContext, position, AppContext.GetDisplayOptions()));
                        ApplyPositionNote(item, position);
                        AttachRow(item);
                    }
                }
            }

            positionGrid.EndPopulate(null);
            positionGrid.IsPopulating = false; //populate ends
            positionGrid.RefreshView(null);
        }

        /// <summary>
        /// Runs the fill on a thread-pool task; populate awaits it only when IsAsyncPopulate is
        /// set.
        /// </summary>
        private Task RefreshPositionsAsync()
        {
            return Task.Run(() =>
            {
                this.RefreshPositions();
            });
        }

        /// <summary>
        /// Declared async void, so callers cannot await completion; every exception in the fill is
        /// caught and logged inside instead.
        /// </summary>
        public override async void populate()
        {

            // The first two gates return silently and leave the grid as it is; only a missing
            // show-positions permission clears it.
            if (panelMode != PanelMode.Active)
            {
                return;
            }
            if (TerminalServices.ApplicationContext.TerminalContext().DataContext.IsInitialized() == false)
            {
                return;
            }

            if (!AppContext.DataContext.IsFunctionAllowed("FUNCTION_SHOW_POSITIONS", null))
            {
                positionGrid.Clear();
                return;
            }
            try
            {
                // Set before base.populate and cleared in finally even when the fill throws, so
                // UpdateTotal resumes afterwards.
                this.isPopulating = true;
                base.populate();
                if (IsAsyncPopulate)
                {
                    await this.RefreshPositionsAsync();
                }
                else
                {
                    this.RefreshPositions();
                }
                // Runs after the fill has finished in both branches, because the async branch is
                // awaited first.
                RefreshButtonStates();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            finally
            {
                this.isPopulating = false;
            }
        }

        /// <summary>
        /// Internal positions are hidden unless showPositionDetails is on; every other position is
        /// shown.
        /// </summary>
        private bool ShouldShowPosition(CachedOrder position)
        {
            if (!showPositionDetails && position.IsInternal())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A note is applied only when details are shown and the position has a non-empty note; a
        /// hidden note clears the row's note, and in every other case the row's note is left
        /// untouched.
        /// </summary>
        private void ApplyPositionNote(GridRow row, CachedOrder position)
        {
            if (showPositionDetails && !String.IsNullOrEmpty(position.GetNote()))
            {
                if (position.IsNoteHidden())
                {
                    row.ClearNote();
                }
                else
                {
                    row.SetNote(position.GetNote());
                }
            }
        }

        //!@brief Close all open positions.
        //!Sends a closeposition message for every open position to the server
        public virtual void closeAllPositions(object event_sender, EventArgs e)
        {
            // Passes false and every filter as null, leaving the choice of positions to
            // OrderService.ClosePositions.
            OrderService.ClosePositions(false, null, null, null);
        }
  
        //callback method invoked when ContextMenu of close selected is invoked
        public void OnCloseClick(object event_sender, EventArgs e)
        {
            // A null sender marks the close as coming from a hotkey; any other sender counts as
            // the positions panel.
            closePlacedFrom = event_sender == null ? PlacedFrom.Hotkey : PlacedFrom.PositionsPanel;
            closePosition();
        }

        public void OnCloseByAccount(object event_sender, EventArgs e)
        {
            ArrayList source = positionGrid.SelectedItems;
            // Only the first selected item's type is checked; GetAccounts then collects accounts
            // from every selected OrderRow.
            if (source.Count > 0 && source[0] is OrderRow)
            {
                OrderService.ClosePositions(false, null, null, GetAccounts());
            }
        }

        public void OnCloseByInstrument(object event_sender, EventArgs e)
        {
            ArrayList source = positionGrid.SelectedItems;
            if (source.Count > 0 && source[0] is OrderRow)
            {
                // Same guard as closing by account, but the filter passed is the selected rows'
                // instrument descriptions.
                OrderService.ClosePositions(false, null, GetInstrumentDescriptions(), null);
            }
        }

        public void OnCloseGroupMenuClick(object event_sender, EventArgs e)
        {
            try
            {
                // The menu item's Tag must be a string of comma-separated group ids; for example
                // "12,x,7" yields keys 12 and 7, "x" is skipped because TryParse fails, and a
                // repeated id overwrites its earlier entry.
                if (event_sender is ToolStripMenuItem == false || ((ToolStripMenuItem)event_sender).Tag is string == false)
                {
                    return;
                }

                // Only a null selection is rejected; the selected rows themselves do not decide
                // which positions close.
                if (positionGrid.SelectedItems != null)
                {
                    var posList = new Dictionary<int, List<CachedOrder>>();
                    string[] strArr = ((string)((ToolStripMenuItem)event_sender).Tag).Split(',');
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        int userID = -1;
                        if (int.TryParse(strArr[i], out userID))
                            posList[userID] =
                                TerminalServices.ApplicationContext.TerminalContext().DataContext.GetPositionCache()
                                    .getPositionsByGroupId(userID);
                    }

                    if (posList.Count > 0)
                    {
                        // Each group is handled separately, giving one queued work item or one
                        // CloseOrders call per group.
                        foreach (int lLogin in posList.Keys)
                        {
                            List<CachedOrder> listPos = posList[lLogin];                         
                            
                            // In GeneralMode the group's positions are copied into CloseRequest
                            // entries and closed off-thread by ProcessCloseRequests; otherwise
                            // CloseOrders runs on the calling thread with each position's full
                            // amount.
                            if (Utils.GeneralMode)
                            {
                                if (listPos != null && listPos.Count > 0)
                                {
                                    List<CachedOrder> mergedListPos = new List<CachedOrder>();
                                    for (int i = 0; i < listPos.Count; i++)
                                    {
                                        mergedListPos.Add(listPos[i]);
                                    }
                                    List<CloseRequest> lstBulk = CloseRequestBuilder.Build(mergedListPos);
                                    // When Build returns null or an empty list, nothing is queued
                                    // for this group.
                                    if (lstBulk != null && lstBulk.Count >0)
                                    {
                                        ThreadPoolRunner.QueueUserWorkItem(ProcessCloseRequests, lstBulk);
                                    }
                                }
                            }
                            else
                                CloseOrders(listPos, null, PlacedFrom.PositionsPanel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Thread-pool entry that keeps only entries flagged Selected, pairing each position with
        /// its Amount at the same index so CloseOrders uses those amounts instead of the positions'
        /// own.
        /// </summary>
        public static void ProcessCloseRequests(object obj)
        {
            List<CloseRequest> lstBulk = obj as List<CloseRequest>;
            if (lstBulk == null) return;

            List<CachedOrder> listPos = new List<CachedOrder>();
            List<double> listAmount = new List<double>();
            for (int i = 0; i < lstBulk.Count; i++)
            {
                if (lstBulk[i].Selected)
                {
                    listPos.Add(lstBulk[i].Position);
                    listAmount.Add(lstBulk[i].Amount);
                }
            }
            CloseOrders(listPos, listAmount, PlacedFrom.PositionsPanel);
        }


        /// <summary>
        /// Looks up the group's positions and queues their close on the thread pool as an object
        /// array of the list and placedFrom; a null context or an empty group queues nothing.
        /// </summary>
        public static void CloseGroup(MarketDataContext mdc, long groupId, PlacedFrom placedFrom = default(PlacedFrom))
        {
            try
            {
                if (mdc != null)
                {
                    List<CachedOrder> posList = mdc.GetPositionCache().getPositionsByGroupId(groupId);
                    if (posList.Count > 0)
                        ThreadPoolRunner.QueueUserWorkItem(CloseGroupCallback, new object[] {posList,placedFrom});
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public static void CloseGroupCallback(object obj)
        {
            // Unpacks the array built by CloseGroup; placedFrom is read only when the array has
            // exactly two entries with a PlacedFrom in the second, otherwise the default is used.
            object[] arrOfObj = (object[])obj;
            if (arrOfObj.Length == 0) return;
            PlacedFrom pFrom = arrOfObj.Length == 2 && arrOfObj[1] is PlacedFrom ? (PlacedFrom)arrOfObj[1] : default(PlacedFrom);

            List<CachedOrder> posList = arrOfObj[0] as List<CachedOrder>;
            if (posList != null)
                CloseOrders(posList,null,pFrom);
        }

        /// <summary>
        /// Builds one close request per position with a non-zero amount and sends them together as
        /// one packet.
        /// </summary>
        private static void CloseOrders(List<CachedOrder> positions, List<double> amounts, PlacedFrom placedFrom = default(PlacedFrom))
        {
            try
            {
                if (positions == null || positions.Count == 0) return;

                bool isCloseSucceed = true;
                ClosePositionRequest mainPacket = null;
                List<ClosePositionRequest> listBulk = new List<ClosePositionRequest>();
                for (int i = 0; i < positions.Count; i++)
                {
                    CachedOrder position = positions[i];
                    // The amount at the same index is used when present, else the position's own
                    // amount; for example amounts {5} with two positions closes 5 of the first and
                    // the full amount of the second.
                    double amount = amounts != null && i < amounts.Count ? amounts[i] : ((PositionRecord)position).GetAmount();
                    if (amount != 0)
                    {
                        ClosePositionRequest bulkItem = CreateCloseRequest(position, amount);
                        ((TradeRequest)bulkItem).SetPlacedFrom(placedFrom);
                        // The first non-zero request becomes the main packet, and BulkItems holds
                        // every request including the main one.
                        if (mainPacket == null)
                            mainPacket = bulkItem;
                        listBulk.Add(bulkItem);
                    }
                }

                // The response handler is set on the main packet only; when every amount was zero
                // nothing is sent.
                if (mainPacket != null)
                {
                    mainPacket.BulkItems = listBulk;
                    ClosePositionRequest tmpPacket = mainPacket;
                    ((TradeRequest)tmpPacket).ResponseHandler = new ResponseCallback(PositionCloseHelper.OnCloseResponse);
                }
                else
                    return;

                // The whole packet goes through the connection of positions[0]'s owner context,
                // even when that position was skipped for a zero amount.
                string response = ((PositionRecord)positions[0]).GetOwnerContext().GetConnection().SendRequest(mainPacket).ResponseText;
                // Success means the response text contains "accepted"; a null response counts as
                // failure, and the result only decides whether the success message appears.
                if (response == null || response.IndexOf("accepted") == -1)
                    isCloseSucceed = false;

                if (Utils.ShowSuccessMessages && isCloseSucceed)
                {
                    MessageBoxHelper.ShowInfo(Localizer.Translate("Positions was closed successfully"), null);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        //!Close the selected positions. Sends a close message for each position to the server. 
        internal virtual void closePosition()
        {
            // The open-or-close permission is checked across every selected position before any
            // dialog or request.
            if (!TradePermissions.CheckOpenOrCloseAllowed(GetSelectedPositions().ToArray()).IsValidStatus)
            {
                MessageBoxHelper.ShowInfo(Localizer.Translate("panel.positions.closingdisabled"), null);
                return;
            }


            ArrayList arrs = positionGrid.SelectedItems;
            // A single selection needs foreign-account confirmation; it then opens the close
            // dialog when GeneralMode is on or either helper allows close by opposite, and closes
            // directly otherwise.
            if (arrs.Count == 1)
            {
                IEnumerator enumerator = arrs.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    OrderRow positionAsTag = (OrderRow)enumerator.Current;
                    if (OrderFilter.ConfirmForeignAccount(positionAsTag.GetCurrentAccount()))
                    {
                        if (Utils.GeneralMode
                            || PositionCloseHelper.IsClosedByOppositeAllowed(positionAsTag.Position)
                            || Utils.IsClosedByOppositeAllowed(((PositionRecord)positionAsTag.Position).Instrument, ((PositionRecord)positionAsTag.Position).GetAccount()))
                        {
                            ShowCloseDialog(positionAsTag.Position, closePlacedFrom, this, true, false, null);
                        }
                        else
                        {
                            ClosePositionWithoutDialog(positionAsTag.Position, closePlacedFrom);
                        }
                    }
                }
            }
            else if (!AppContext.DataContext.IsFeatureEnabled("FUNCTION_FIFO_POSITIONS"))
            {
                List<PositionRecord> posList = new List<PositionRecord>();
                // ht caches the ConfirmForeignAccount answer per UserLogin, so each login is
                // confirmed once however many of its rows are selected; rows without an account
                // are skipped.
                Hashtable ht = new Hashtable();              
                for (int i = 0; i < arrs.Count; i++)
                {
                    // check if the selected position is closable or not.
                    if (arrs[i] is OrderRow && ((OrderRow)arrs[i]).Position.IsClosable())
                    {
                        Account account = ((OrderRow)arrs[i]).GetCurrentAccount();
                        if (account == null)
                            continue;
                        string keyStr = account.UserLogin;
                        bool canClose;
                        if (!ht.ContainsKey(keyStr))
                        {
                            canClose = OrderFilter.ConfirmForeignAccount(account);
                            ht[keyStr] = canClose;
                        }                           
                        else
                            canClose = (bool)ht[keyStr];

                        if (canClose)
                            posList.Add((PositionRecord)((OrderRow)arrs[i]).Position);
                    }
                }                               
                if (posList.Count > 0)
                {
                    // The close-by-opposite decision is taken from the first collected position
                    // only and applied to the whole list: one ClosePositions call, or one direct
                    // close per position.
                    if (Utils.GeneralMode || PositionCloseHelper.IsClosedByOppositeAllowed(posList[0] as CachedOrder)
                        || Utils.IsClosedByOppositeAllowed(posList[0].Instrument, posList[0].GetAccount()))
                    {
                        OrderService.ClosePositions(false, posList, null, null);
                    }
                    else
                    {
                        for (int i = 0; i < posList.Count; i++)
                        {
                            ClosePositionWithoutDialog((CachedOrder)posList[i], closePlacedFrom);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Collects distinct instruments from selected rows; the loop stops once the list exceeds
        /// 10, so at most 11 descriptions return, and a null instrument yields a null description.
        /// </summary>
        private List<InstrumentDescription> GetInstrumentDescriptions()
        {
            ArrayList arrs = positionGrid.SelectedItems;
            if (arrs.Count >= 1)
            {
                List<Instrument> symbolsList = new List<Instrument>();
                for (int i = 0; i < arrs.Count; i++)
                {
                    if (arrs[i] is OrderRow)
                    {
                        if (!symbolsList.Contains(((PositionRecord)((OrderRow)arrs[i]).Position).Instrument))
                        {
                            Instrument ins = ((PositionRecord)((OrderRow)arrs[i]).Position).GetInstrument();
                            symbolsList.Add(ins);
                        }
                        if (symbolsList.Count > 10)
                            break;
                    }
                }
                return symbolsList.Select(x => x?.InstrumentDescription).ToList();
            }
            // An empty selection gives an empty list here, whereas GetAccounts returns null in the
            // same case.
            return new List<InstrumentDescription>();
        }

        /// <summary>
        /// Collects distinct accounts of selected rows, stopping once more than 10 are gathered, so
        /// at most 11 return.
        /// </summary>
        private List<Account> GetAccounts()
        {
            ArrayList arrs = positionGrid.SelectedItems;
            if (arrs.Count >= 1)
            {
                List<Account> accountsList = new List<Account>();
                for (int i = 0; i < arrs.Count; i++)
                {
                    if (arrs[i] is OrderRow)
                    {
                        if (!accountsList.Contains(((PositionRecord)((OrderRow)arrs[i]).Position).GetAccount()))
                        {
                            accountsList.Add(((PositionRecord)((OrderRow)arrs[i]).Position).GetAccount());

                        }
                        if (accountsList.Count > 10)
                            break;
                    }
                }
                return accountsList;
            }
            return null;
        }

        public List<CachedOrder> GetSelectedPositions()
        {
            // Selected items that are not OrderRow are skipped.
            return positionGrid.SelectedItems.OfType<OrderRow>().Select(posItem => posItem.Position).ToList();
        }

        /// <summary>
        /// Returns positions of rows that both have EditFlag set and are visible, in grid order.
        /// </summary>
        private List<CachedOrder> GetActivePositions()
        {
            List<CachedOrder> posList = new List<CachedOrder>();
            for (int i = 0; i < positionGrid.Rows.Count; i++)
            {
                OrderRow row = positionGrid.Rows[i].Item as OrderRow;
                if (row != null && (row.EditFlag) && (row.Row.Visible))
                {
                    posList.Add(row.Position);
                }
            }
            return posList;
        }
    }
}
