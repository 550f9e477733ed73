/*
 * Runs the close, reverse and stop-loss/take-profit actions of a positions grid panel, plus its
 * account and instrument linking. Button and hotkey handlers read the rows selected in
 * SelectionState, filter or regroup them, and pass each position on to PositionActions.Run, to an
 * order-link request or to a reverse call. Static helpers build a close request from a position's
 * order data, latest quote and route, then queue it on the thread pool through the position's
 * data-cache sender. The static positionsWindows table holds one mutual-closing window per owner:
 * an entry is added when the window is first shown and removed by its Closed handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using AccountsPanel;
using App.Gui.Login;
using Dialogs;
using Localization;
using NetTrader;
using OrderEntry;
using Panels;
using QuickTables;
using Requests;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace AccountsUi
{
    [ControlName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanel
    {
        //Check stop loss and take profit modification for the selected positions
        public ActionResult GetStopLossCheck() 
        {
            // Runs the group-modification check over every selected position before the loop
            // below.
            ActionResult result = OrderService.CheckGroupModification(GetSelectedPositions().ToArray());

            // If the group check succeeded and any selected position has a stop or take-profit
            // order, a new success result replaces the check's own result. In every other case the
            // check's result is returned unchanged.
            bool isPositionsWithGroup = false;
            ArrayList positions = SelectionState.SelectedItems;
            if (positions != null)
                foreach (PositionItem pi in positions)
                {
                    // Rows without a position are skipped, so the casts below never see null.
                    if (pi.Position != null)
                        if (((Calendar.Order)pi.Position).GetStopOrder() != null || ((Calendar.Order)pi.Position).GetTakeProfitOrder() != null)
                            if (result.IsSuccess)
                            {
                                isPositionsWithGroup = true;
                                break;
                            }
                }
            if (isPositionsWithGroup)
                return new ActionResult() { IsSuccess = isPositionsWithGroup };
            else
                return result;            
        }

        //Close button click handler
        public void OnClosePositionClicked(object event_sender, EventArgs e)
        {
            // Delegates to closePosition for the current selection.
            closePosition();
        }

        //Close all button click handler
        public void OnCloseAllClick(object sender, EventArgs e)
        {
            ArrayList positions = SelectionState.SelectedItems;
            // Only the first selected row decides whether the selection is treated as options. Any
            // exception while reading its instrument counts as "not an option".
            bool isOption = false;
            try
            {
                if (positions.Count > 0)
                    isOption = ((PositionItem)positions[0]).GetCurrentInstrument().TradingPositionType == TradingPositionType.Option;
            }
            catch
            {
                isOption = false;
            }

            // Exits for options, or when either function is not granted. The trading right is read
            // from the current user, while the positions-admin right is read from FeatureFlags.
            if (isOption || !AppContext2.AppContext.CurrentUser().FunctionAccess.isFunctionAllowed("FUNCTION_TRADING") || !FeatureFlags.FunctionAccess.isFunctionAllowed("FUNCTION_POSITIONSADMIN"))
                return;

            PlacedFrom Placed_from;
            // A null sender means the call came from a hotkey rather than from a panel control,
            // and the placed-from value records that.
            if (sender == null)
            {
                Placed_from = PlacedFrom.HotKey;
            }
            else
            {
                Placed_from = PlacedFrom.PositionsPanel;
            }

            // Creates one order-link request per selected row, passing the position, its data
            // cache and the placed-from value. The request objects are not kept.
            foreach (PositionItem pi in SelectionState.SelectedItems)
                new OrderLinkRequest(true, pi.Position, true, ((DataCacheBusinessObject)pi.Position).DataCache, Placed_from, true);
        }

        //Get linking account string
        public override string GetLinkingAccount()
        {            
            // The null-conditional yields null when nothing is selected, because getAccount then
            // returns null.
            return (getAccount())?.ToString();
        }
        
        //Get linking symbol object
        public override Calendar.Instrument2 GetLinkingSymbol()
        {
            return getInstrument();
        }

        //Get instrument object for positions(return instrument for first position)
        public override Calendar.Instrument2 getInstrument()
        {
            // Uses the first selected row only and returns null for an empty selection. getAccount
            // below follows the same rule.
            ArrayList rows = SelectionState.SelectedItems;
            if (rows.Count > 0)
                return ((Calendar.Order)((PositionItem)rows[0]).Position).getInstrument();
            return null;
        }


        //Get account for first position item
        public override Account getAccount()
        {
            ArrayList rows = SelectionState.SelectedItems;
            if (rows.Count > 0)
                return ((Calendar.Order)((PositionItem)rows[0]).Position).getAccount();
            return null;
        }

        //Account Linking panel processing method
        public override void AccountLinking_In(string newName, ApplicationPanel app = null)
        {
            base.AccountLinking_In(newName, app);
            // An empty parsed list leaves the selection untouched. A null result or a non-empty
            // list is handed to transfer_accounts.
            var accounts = ParseAccountFilter(newName, 1);
            if (accounts == null || accounts.Count > 0)
                SelectionState.transfer_accounts(accounts, false, true);
        }

        //Mouse down handler of the panel
        public void OnPanelMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                // Hit-tests the grid at the mouse point and reads the tooltip of the hit,
                // discarding the value. Any exception is logged and not passed to the caller.
                if (SelectionState == null) return;

                GridHitInfo b = SelectionState.GetHitInfoAt(e.Location);

                if (b != null) _ = b.ToolTip;
            }
            catch (Exception exc)
            {
                Utils.LogError(exc);
            }
        }

        //Remember the instrument of the first selected position for linking
        void UpdateLinkedInstrument() { 
            // An empty selection leaves the linked instrument and the change flag as they were.
            if (SelectionState.SelectedItems.Count > 0)
            {
                PositionItem pi = (PositionItem)SelectionState.SelectedItems[0];
                linkedInstrument = ((Calendar.Order)pi.Position).getInstrument();
                linkedInstrumentChanged = true;
            }
        }

        //the method checks that the stop loss of the selected position can be moved to breakeven. return true if error is empty
        bool ValidateBreakevenSl(out string message, bool checkPrice = false)
        {
            // Checks run in a fixed order, and the first failure sets the message and returns
            // false. Example: with two rows selected, the message comes from
            // SelectedPositionCountMoreThan1 and no route or stop-order check runs.
            message = null;
            if (SelectionState.SelectedItems == null || SelectionState.SelectedItems.Count == 0) { message = MenuState.Create("No positions selected").GetMessage(); return false; }
            if (SelectionState.SelectedItems.Count > 1) { message = MenuState.Create(IsAllowedResponceReason.SelectedPositionCountMoreThan1).GetMessage(); return false; }

            var pi = (PositionItem)SelectionState.SelectedItems[0];
            // The instrument must have at least one of the two listed route ids.
            if (!Utils.isContainsRoute(((Calendar.Order)pi.Position).getInstrument(), new int[] { 10073, 10030 }))
            {
                message = Localizer.Localize("panel.positions.breakeven.routeOrderType");
                return false;
            }

            if (((Calendar.Order)pi.Position).GetStopOrder() == null) { message = Localizer.Localize("panel.positions.breakeven.slOrderIsNotExists"); return false; }
            
                // Asks the order service whether a stop loss may be placed for the existing stop
                // order, and returns its message on refusal.
                var validRes = OrderService.CheckStopLossPlacingIsAllowed(((Calendar.Order)pi.Position).GetStopOrder());
                if (!validRes.IsSuccess)
                {
                    message = validRes.GetMessage();
                    return false;
                }
            

            // The automatic-price check runs only when checkPrice is true.
            if (checkPrice && !Utils.slAuto(pi.Position)) { message = Localizer.Localize("breakeven.slModificationPriceWarning"); return false; }

            // A position whose option exercise status is Undone is rejected.
            if (pi.Position.GetOptionExerciseStatus() == OptionExerciseStatus.Undone) { message = MenuState.Create(IsAllowedResponceReason.PositionStatusIsNotUndone).GetMessage(); return false; }

            return true;
        }

        //Quick SLTP button handler
        public void OnQuickSltpClick(object sender, EventArgs e)
        {
            // When both arguments are null, the call came from a hotkey. All three branches pass
            // no SL/TP preselection, no quick mode and a zero tick offset.
            if (sender == null && e == null)
            {
                ModifySlTp(false, false, false, false, 0, PlacedFrom.HotKey);
                return;
            }

            // Only the break-even button turns on by-group mode.
            if (sender == BreakEvenBTN)
            {
                ModifySlTp(false, false, true, false, 0, PlacedFrom.PositionsPanel);
                return;
            }

            ModifySlTp(false, false, false, false, 0, PlacedFrom.PositionsPanel);
        }
     
        //Is close position enabled
        public static bool CanClosePosition(Calendar.IPosition p)
        {
            // All four conditions must hold. The first one is negated, so closing is allowed only
            // when the close-disable function is not granted to the user.
            return
                (!AppContext2.AppContext.CurrentUser().FunctionAccess.isFunctionAllowedForAccount("FUNCTION_CLOSE_POSITIONS_DISABLE", null))
                && (!Localizer.IsHidden("screen.closePosition.title"))
                && !Utils.isLockTradingAfterEndTrading()
                && OrderService.CheckPositionModification(p, false, false, true, false).IsSuccess;
        }

        //The method create Stop Loss, Take Profit, All SLTP
        void ModifySlTp(bool isSLselected, bool isTPselected, bool isByGroup, bool isQuickSLTP, int tickOffset, PlacedFrom inModifyFromScreen, string focusControl = null, bool usePointSize = false, double? pointSize = null)
        {
            PlacedFrom placedFrom = inModifyFromScreen;
            // An Undefined origin is recorded as the positions panel.
            if (placedFrom == PlacedFrom.Undefined) placedFrom = PlacedFrom.PositionsPanel;
            ArrayList posArrayList = SelectionState.SelectedItems;
            if (posArrayList != null)
            {
                //filter
                ArrayList toRemove = new ArrayList();
                // Rows whose account the user does not confirm with Yes are first collected and
                // then removed after the loop. Removing them inside the indexed loop would shift
                // indexes and skip rows.
                for (int k = 0; k < posArrayList.Count; k++)
                    if (DialogService.ConfirmAccount(((PositionItem)posArrayList[k]).GetCurrentAccount()) != System.Windows.Forms.DialogResult.Yes)
                        toRemove.Add(posArrayList[k]);

                for (int k = 0; k < toRemove.Count; k++)
                    posArrayList.Remove(toRemove[k]);

                // by group
                if (isByGroup)
                {
                    // Keeps one row per group link id, and the last row seen for an id wins. Rows
                    // without linked positions are dropped. Example: rows A and B in group 7 plus
                    // an unlinked row C leave only B.
                    Dictionary<long, PositionItem> posGroup = new Dictionary<long, PositionItem>();
                    foreach (PositionItem pi in posArrayList)
                        if (pi.Position != null && ((Calendar.Order)pi.Position).IsHasLinkedPositions())
                            posGroup[((Calendar.Order)pi.Position).GetGroupLinkId()] = pi;                    

                    posArrayList.Clear();
                    foreach (long k in posGroup.Keys)
                        posArrayList.Add(posGroup[k]);
                }
                
                // This list is used only by the quick SL/TP offset confirmation.
                List<Calendar.Order> posList = new List<Calendar.Order>();
                foreach (PositionItem pi in posArrayList)                
                    posList.Add((Calendar.Order)pi.Position);

                // If the user declines the offset confirmation, nothing is modified for any
                // position.
                if (isQuickSLTP)
                    if (!ModifyOrderScreen.ConfirmOffsetModification(posList, isSLselected, isTPselected, tickOffset, usePointSize, pointSize))
                        return;

                foreach (PositionItem pi in posArrayList)
                {
                    // A position is passed on if the open-position modify check succeeds, or if it
                    // already has a stop or take-profit order even when that check fails. Partial
                    // close is always off on this path.
                    if (OrderService.CheckOpenPositionModify(pi.Position).IsSuccess || (pi.Position != null && (((Calendar.Order)pi.Position).GetStopOrder() != null || ((Calendar.Order)pi.Position).GetTakeProfitOrder() != null)))
                       PositionActions.Run(new ClosePositionArgs() {Position = pi.Position,
                                                                               IncludeLinkedOrders = true,
                                                                               CanClose = CanClosePosition(pi.Position),
                                                                               Owner = this,                                                                      
                                                                               TickOffset = tickOffset,
                                                                               IsSLSelected = isSLselected,
                                                                               IsTPSelected = isTPselected,
                                                                               IsByGroup = isByGroup,
                                                                               IsQuickSLTP = isQuickSLTP,
                                                                               IsPartialCloseAllowed = false,
                                                                               PlacedFrom = placedFrom,
                                                                               FocusControl = focusControl
                        });
                }
            }
        }
        
        //Opens the mutual closing window for the selected positions
        void OnOpenPositionsWindow(object event_sender, EventArgs e)
        {
            // Opens nothing unless the mutual-closing form accepts the current selection.
            if (MutualClosingForm.IsMutualCloseAllowed(SelectionState.SelectedItems))
            {
                List<Calendar.IPosition> posList = new List<Calendar.IPosition>();
                foreach (PositionItem pi in SelectionState.SelectedItems)
                    posList.Add(pi.Position);
                ShowPositionsWindow(this, posList);
            }
        }

        public static void ShowPositionsWindow(object owner, List<Calendar.IPosition> posList) {
            // A null lookup means this owner has no open window yet. An existing window is only
            // focused, and the new position list is ignored.
            MutualClosingForm  qsf = (MutualClosingForm)positionsWindows[owner];
            if (qsf == null)
            {
                qsf = new MutualClosingForm(posList);
                positionsWindows[owner] = qsf;
                // The Closed handler removes the entry again, so the next call for the same owner
                // creates a new window.
                qsf.Closed += OnPositionsWindowClosed;
                qsf.Open();
            }
            qsf.Focus();
        }

        /// <summary>
        /// Looks up the owner by window value and removes its key only after the loop, because
        /// removing during enumeration of the dictionary would break the enumeration.
        /// </summary>
        public static void OnPositionsWindowClosed(object sender, EventArgs e)
        {
            object findKey = null;
            foreach (DictionaryEntry de in positionsWindows)
                if (de.Value == sender)
                {
                    findKey = de.Key;
                    break;
                }

            if (findKey != null)                
                positionsWindows.Remove(findKey);            
        }

        //Close the whole position
        public static void ClosePosition(Calendar.IPosition position, PlacedFrom Placed_from = PlacedFrom.Undefined)
        {
            // Closes the whole position by passing the order's full amount.
            ClosePosition(position, (double)((Calendar.Order)position).Amount, Placed_from);
        }

        //Build the market order that closes the position
        public static ClosePositionsRequest BuildCloseOrder(Calendar.IPosition position, double amount)
        {
            // The request is created before the try block, so if a step fails the partly filled
            // request is still returned after the error is logged.
            ClosePositionsRequest request = new ClosePositionsRequest();
            try
            {
                Calendar.Order order = (Calendar.Order)position;
                IClosePositionsRequest closeRequest = request;
                closeRequest.SetInstrument(order.getInstrument());
                closeRequest.SetInstrumentDescription(order.InstrumentData.InstrumentDescription);
                // An amount of exactly zero means the full order amount.
                closeRequest.SetAmount(amount == 0d ? (double)order.Amount : amount);
                request.OrderId = 0L;
                closeRequest.SetPositionId(order.GetPositionId());
                closeRequest.Account = order.getAccount();
                closeRequest.SetSide(order.GetSide());
                closeRequest.SetOrderType(50000);
                request.GroupId = order.GetGroupLinkId().ToString();
                closeRequest.Mode = Captions.RequestMode.Close;
                closeRequest.SetProductType(order.ProductType);

                // The quote comes from the instrument, or else from the function-access last
                // quote. With no quote at all, no price is set.
                Quote1Message quote = order.getInstrument().LastQuote;
                if (quote == null)
                    quote = AppContext2.AppContext.CurrentUser().FunctionAccess.GetLastQuote(order.getInstrument());
                if (quote != null)
                {
                    // When the side equals code 10000 the bid-side spread price is used, otherwise
                    // the ask-side price. Both are normalized with a zero second argument.
                    if (order.GetSide() == 10000)
                        closeRequest.SetPrice(Utils.NormalizePrice(quote.BidSpread(order.getAccount(), order.InstrumentData), 0d));
                    else
                        closeRequest.SetPrice(Utils.NormalizePrice(quote.AskSpread(order.getAccount(), order.InstrumentData), 0d));
                }

                // Time in force is the first of four codes the route allows, each tested with the
                // same second argument. The last choice also sets an expiry one year after server
                // time. If there is no route, or no code matches, no time in force is set.
                Route route = AppContext2.AppContext.CurrentUser().FunctionAccess.DCache.GetRoutes().GetRoute(order.GetRouteId());
                if (route != null)
                {
                    if (route.IsAllowableTif(10011, 10031))
                        closeRequest.SetTimeInForce(10011);
                    else if (route.IsAllowableTif(10010, 10031))
                        closeRequest.SetTimeInForce(10010);
                    else if (route.IsAllowableTif(10008, 10031))
                        closeRequest.SetTimeInForce(10008);
                    else if (route.IsAllowableTif(11003, 10031))
                    {
                        closeRequest.SetTimeInForce(11003);
                        closeRequest.SetExpiration(Utils.GetServerTime().AddYears(1));
                    }
                }
            }
            catch (Exception exc)
            {
                Utils.LogError(exc);
            }
            return request;
        }

        //Close position by the given quantity
        public static void ClosePosition(Calendar.IPosition position, double amount, PlacedFrom Placed_from)
        {
            // Builds the request and stamps its origin, then queues SendRequest on the thread pool
            // with the request and OnCloseResult as the callback. The method returns before the
            // send completes.
            ClosePositionsRequest request = BuildCloseOrder(position, amount);
            ((IClosePositionsRequest)request).SetPlacedFrom(Placed_from);
            ThreadPoolHelper.QueueWork(new WaitCallback(((DataCacheBusinessObject)position).DataCache.GetSender().SendRequest), new object[] { request, new Dispatch.ResultCallback(OrderTypeChecker.OnCloseResult) });
        }

        //Show the close position dialog
        public static void ShowClosePositionDialog(Calendar.IPosition position, PlacedFrom Placed_from = PlacedFrom.Undefined, Form owner = null, bool showNextTimeCheckbox = true, bool ignoreLockTrading = false, double? qtyToClose = null)
        {
            // In disconnected mode an error box is shown and no dialog opens.
            if (AppContext2.AppContext.CurrentUser().GetConnection().IsDisconnected())
            {
                AdvancedMessageBox.ShowError(Localizer.Localize("general.messageBox.Function is not allowed in disconnected mode!"), null);
                return;
            }

            // Linked orders are included only when the position has SL/TP or OCO/VOCO orders and
            // the modify-position screen is visible. Partial close needs a non-CFD instrument,
            // unlocked trading, ignoreLockTrading false, and no OCO/VOCO orders.
            PositionActions.Run(new ClosePositionArgs() {CanClose = true,
                                                         IncludeLinkedOrders = OrderService.IsPositionHasSLTP_OCOVOCOorders(position) && !Localizer.IsHidden("screen.modifyOrder.modifyPosition"),
                                                         IsClosing = true,
                                                         PlacedFrom = Placed_from,
                                                         Position = position,
                                                         IsPartialCloseAllowed = !Utils.isCFDInstrument(((Calendar.Order)position).InstrumentData, ((Calendar.Order)position).getAccount()) && !Utils.IsTradingLocked && !ignoreLockTrading && !OrderTypeChecker.HasOcoVocoOrders(position),
                                                         Owner = owner,
                                                         ShowNextTimeCheckbox = showNextTimeCheckbox,
                                                         IgnoreLockTrading = ignoreLockTrading,
                                                         QtyToClose = qtyToClose
            });
        }

        //Reverse the selected positions
        public void OnReversePositionClick(object event_sender, EventArgs e)
        {
            try
            {
                if (SelectionState == null || SelectionState.SelectedItems == null) return;
                ArrayList pis = SelectionState.SelectedItems;
                // A drop-down menu item as sender marks a context-menu request. This choice
                // affects both the confirmation dialog and the placed-from value.
                bool isContexMenuRequest = event_sender is ToolStripDropDownItem;

                int notReversedPositionCount = 0;
                List<Calendar.Order> pList = new List<Calendar.Order>();
                string errMess = null;

                // A row is collected only if reversing is available for it and it has no linked
                // positions. Each linked row counts as not reversed. Rows that are unlinked but
                // not reversible are neither collected nor counted.
                for (int i = 0; i < pis.Count; i++)
                {
                    if (pis[i] is PositionItem && ((PositionItem)pis[i]).Position.IsReverseAvailable() && !((Calendar.Order)((PositionItem)pis[i]).Position).IsHasLinkedPositions())
                    {
                        pList.Add((Calendar.Order)((PositionItem)pis[i]).Position);
                    }

                    if (((Calendar.Order)((PositionItem)pis[i]).Position).IsHasLinkedPositions())
                        notReversedPositionCount++;
                }

                // Each collected position for which IsInvalidPosition returns false adds to the
                // not-reversed count. The list itself is left unchanged.
                foreach (Calendar.Order p in pList)
                {
                    if (!IsInvalidPosition((Calendar.IPosition)p))
                    {
                        notReversedPositionCount++;
                    }
                }

                // Example: three rows, one of them linked, and one of the other two failing
                // IsInvalidPosition give a count of 2, which is formatted into the localized
                // reverse error.
                errMess = notReversedPositionCount == 0 ? null : Localizer.Localize("positions.reverseError", new string[] { notReversedPositionCount.ToString() }, null);

                DialogResult reslt = DialogResult.Yes;

                // The confirmation is shown only for context-menu requests, and only when the
                // do-not-show flag is set or there is an error message. Otherwise the result stays
                // Yes.
                if ((Utils.doNotShowReverseConfirmation || !string.IsNullOrEmpty(errMess)) && isContexMenuRequest)
                {
                    string titleText;
                    if (SelectionState.SelectedItems.Count > 1)
                        titleText = Localizer.Localize("panel.positions.confirmation.ReverseSelectedPositions");
                    else
                        titleText = Localizer.Localize("panel.positions.confirmation.ReversePosition");

                    // The do-not-show flag is passed to the dialog by reference.
                    reslt = AdvancedMessageBox.ShowInstrumentDialog(titleText, Captions.ConfirmationText(), MessageBoxButtons.YesNo, ref Utils.doNotShowReverseConfirmation, null, null, null, errMess, true, "");

                }

                // Duplicate positions are removed only when both phone-dealer and users-admin
                // functions are granted.
                if (AppContext2.AppContext.CurrentUser().FunctionAccess.isFunctionAllowed("FUNCTION_PHONEDEALER") && AppContext2.AppContext.CurrentUser().FunctionAccess.isFunctionAllowedForAccount("FUNCTION_USERSADMIN", null))
                    pList = DialogService.RemoveDuplicatePositions(pList);

                if (reslt == DialogResult.Yes)

                {
                    // The reverse call is skipped when the first selected row has no position. The
                    // origin is the positions panel for context-menu requests and the reverse
                    // button otherwise.
                    if (pis.Count > 0 && ((PositionItem)pis[0]).Position != null)
                        Orders2.AccountQueries.ReversePositions(pList, isContexMenuRequest ? PlacedFrom.PositionsPanel : PlacedFrom.ReverseButton);

                    // After reversing, any error message is logged as a warning.
                    if (!string.IsNullOrEmpty(errMess))
                        Utils.LogError("Position reverse reject", errMess, Calendar.LogLevel.Warning);
                }
            }
            catch (Exception exc)
            {
                // Any failure in the handler is logged with a method tag rather than passed to the
                // caller.
                Utils.LogError(exc, "PositionsPanel::ReversePositionItem_Click");
            }
        }
        
        //Update settings in positions panel
        public override void UpdateSettings(bool showLots)
        {
            // The selection text is refreshed before the base panel applies the new setting.
            if (SelectionState != null)
                SelectionState.updateText(false);

            base.UpdateSettings(showLots);
        }
    }
}
