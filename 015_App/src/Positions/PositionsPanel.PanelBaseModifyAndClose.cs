/*
 * Runs the positions grid's selection-driven actions: it reports the selected row's instrument and
 * account for panel linking, filters the grid by linked accounts, checks break-even preconditions,
 * opens modify and close dialogs, builds and sends close requests, and reverses positions. Most
 * instance methods read grControl.SelectedRecords, cast each entry to PositionItem and its Record
 * to BaseOrderPosition, and pass the results to dialog or service calls. The static helpers build
 * a ClosePositionRequest and send it on a pool task, or submit one reverse request per position.
 * ShowPositionsForm and OnPositionsFormClosed share the static formInstances map, which keeps one
 * PositionsForm per owner until that form closes.
 */
#region Using Directive

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Positions;

using Utils = com.TalnoNor.Trading.util.Utils;

using AdvancedCharts;
using App.Login;
using OptionTrader.Ui;
using Resources;
using Services;
using Orders;
using GridItems;
using GridControls;
#endregion

namespace Positions
{
    /// <summary>
    /// Position information panel.
    /// </summary>
    [CaseId("PositionsPanel")]
    public partial class PositionsPanel : PanelBase
    {
        public override List<Account> GetLinkingAccount()
        {
            // Returns null when GetAccount finds no selected row, because of the null-conditional
            // call.
            return GetAccount()?.ToList();
        }

        public override Instrument GetLinkingSymbol()
        {
            return getInstrument();
        }

        /// <summary>
        /// Only the first entry of SelectedRecords is used, so with several rows selected the first
        /// one's instrument is returned; an empty selection gives null.
        /// </summary>
        public override Instrument getInstrument()
        {
            ArrayList alSelectedRecords = grControl.SelectedRecords;
            if (alSelectedRecords.Count > 0)
                return ((BaseOrderPosition)((PositionItem)alSelectedRecords[0]).Record).Instrument();
            return null;
        }

        /// <summary>
        /// Like getInstrument, this reads only the first selected row and returns null when nothing
        /// is selected.
        /// </summary>
        public override Account GetAccount()
        {
            ArrayList alSelectedRecords = grControl.SelectedRecords;
            if (alSelectedRecords.Count > 0)
                return ((BaseOrderPosition)((PositionItem)alSelectedRecords[0]).Record).Account();
            return null;
        }

        /// <summary>
        /// When screener filtering is active and the link carries anything other than exactly one
        /// account (zero or several), the grid filter is set to null and the base linking is
        /// skipped entirely.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, PanelBase app = null)
        {
            if (FeatureFlags.EnableSelectionUpdateFilterScreeners() && ScreenerCache.HasActiveScreeners() && accounts.Count != 1)
            {
                grControl.setFilter(null, false, true);
                return; // dont allow multiple selection when filter screener is on
            }
            base.AccountLinking_In(accounts, app);
            // A null condition list is passed to setFilter just as in the screener branch, while
            // an empty list skips the call and leaves the current filter in place.
            List<BaseCondition> condition = CreateAccountLinkingFilterConditions(accounts, 1);
            if (condition == null || condition.Count > 0)
                grControl.setFilter(condition, false, true);
        }

        public void OnPanelMouseDown(Object sender, MouseEventArgs e)
        {
            // Any exception from hit-testing the row or reading its record is logged, so the mouse
            // handler never throws.
            try
            {
                if (grControl == null)
                    return;
                GridRow dRow = grControl.GetRowAt(e.Location);
                if (dRow != null)
                {
                    _ = dRow.Record;
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }
        }

        /// <summary>
        /// Stores the first selected position's instrument in selectedInstrument and raises
        /// selectedChanged; with no selection both fields stay unchanged.
        /// </summary>
        private void CacheSelectedPositionPrice()
        {
            if (grControl.SelectedRecords.Count > 0)
            {
                PositionItem row = (PositionItem)grControl.SelectedRecords[0];
                selectedInstrument = ((BaseOrderPosition)row.Record).Instrument();
                selectedChanged = true;
            }
        }

        /// <summary>
        /// Runs its checks in a fixed order and stops at the first failure, writing a user-facing
        /// reason to message: exactly one row is selected, the route supports one of the listed
        /// order types, a stop-loss order exists and may be modified, the optional price check
        /// passes, the exercise status is not CA, and the product is not a trading strategy.
        /// message stays null only when it returns true.
        /// </summary>
        private bool ValidateBreakEven(out string message, bool checkPrice = false)
        {
            message = null;
            if (grControl.SelectedRecords == null || grControl.SelectedRecords.Count == 0)
            {
                message = ActionStatus.NotAllowed("No positions selected").GetReason();
                return false;
            }

            // A multiple selection is rejected outright; the remaining checks inspect only a
            // single row.
            if (grControl.SelectedRecords.Count > 1)
            {
                message = ActionStatus.NotAllowed(IsAllowedResponceReason.CannotModifyMultiplePositions).GetReason();
                return false;
            }

            var SelecteRow = (PositionItem)grControl.SelectedRecords[0];
            if (!Utils.ContainsRouteOrderType(((BaseOrderPosition)SelecteRow.Record).Instrument(), new int[] { 10073, 10030 }))
            {
                message = Translator.GetRTCaptionOrDefaultValue("panel.positions.breakeven.routeOrderType");
                return false;
            }
            // The stop-loss check must come before IsAllowedToModifyOrder, which receives that
            // same order.
            if (SelecteRow.Record.StopLossOrder() == null)
            {
                message = Translator.GetRTCaptionOrDefaultValue("panel.positions.breakeven.slOrderIsNotExists");
                return false;
            }
            var isAllowed = Messages.IsAllowedToModifyOrder(SelecteRow.Record.StopLossOrder());
            if (!isAllowed.IsAllowed)
            {
                message = isAllowed.GetReason();
                return false;
            }
            // Runs only when checkPrice is true; with the default argument the price condition is
            // not evaluated.
            if (checkPrice && !Utils.checkPriceForStopLossModification(SelecteRow.Record))
            {
                message = Translator.GetRTCaptionOrDefaultValue("breakeven.slModificationPriceWarning");
                return false;
            }
            if (SelecteRow.Record.ExerciseStatus() == OptionExerciseStatus.CA)
            {
                message = ActionStatus.NotAllowed(IsAllowedResponceReason.UnableToModify_ExerciseAlgorithmSymbol).GetReason();
                return false;
            }
            if (((BaseOrderPosition)SelecteRow.Record).ProductType == ProductType.TradingStrategy)
            {
                message = ActionStatus.NotAllowed(IsAllowedResponceReason.UnableToModify_TradingStrategies).GetReason();
                return false;
            }
            return true;
        }

        public void ClosePositionClick(object sender, EventArgs e)
        {
            // A call with both sender and e null counts as a hotkey invocation, and any real event
            // source maps to PositionsPanel.
            var placedFrom = sender == null && e == null ? PlacedFrom.PositionsPanelHotKey : PlacedFrom.PositionsPanel;
            var isByGroup = sender == smiByAnotherGroup;
            var isQuickSLTP = sender == smitQuickSLTP;
            // The stop-loss and take-profit flags are false and the tick offset is 0, so the
            // dialog opens with no side preselected.
            ModifyStopsAndTargets(false, false, isQuickSLTP, isByGroup, false, 0, placedFrom);
        }

        /// <summary>
        /// All four conditions must hold. They are checked left to right with short-circuiting, so
        /// IsAllowedToCloseOrder runs only when the close function, the close screen and market
        /// trading are all enabled.
        /// </summary>
        public static bool CanClosePosition(IPosition p)
        {
            return !AppContext.GetCurrent().TradeCacheProxy.isFunctionEnabled("FUNCTION_CLOSE_POSITIONS_DISABLE", null) &&
             !Translator.IsScreenDisabled("screen.closePosition.title") &&
             !Utils.isDisableTradingForMarket() && Messages.IsAllowedToCloseOrder(p, false, false, false).IsAllowed;
        }

        /// <summary>
        /// Defaults an Undefined source to PositionsPanel, drops selected rows whose account fails
        /// the entity filter, can reduce the selection to one row per master position, can apply
        /// quick SL/TP in bulk, and then opens one edit dialog per remaining row.
        /// </summary>
        private void ModifyStopsAndTargets(bool isSLselected, bool isTPselected, bool isProductTypeQtySelected, bool isByGroup, bool isQuickSLTP, int tickOffset, PlacedFrom inModifyFromScreen, string focusControl = null, bool usePointSize = false, double? pointSize = null)
        {
            var modifyFromScreen = inModifyFromScreen;
            if (modifyFromScreen == PlacedFrom.Undefined)
                modifyFromScreen = PlacedFrom.PositionsPanel;
            ArrayList alSelectedRecords = grControl.SelectedRecords;
            if (alSelectedRecords != null)
            {
                // Rows to drop are gathered first and removed in a second loop, because removing
                // from the ArrayList while indexing forward would skip the element after each
                // removed one.
                ArrayList tempAlSelectedRecords = new ArrayList();
                for (int i = 0; i < alSelectedRecords.Count; i++)
                {
                    if (!PositionsService.CheckEntityFilter(((PositionItem)alSelectedRecords[i]).GetCurrentAccount(), null))
                        tempAlSelectedRecords.Add(alSelectedRecords[i]);
                }
                for (int i = 0; i < tempAlSelectedRecords.Count; i++)
                    alSelectedRecords.Remove(tempAlSelectedRecords[i]);
                // Grouping keeps only rows whose position isNotMasterOrCorePosition, keyed by
                // MasterPositionID, and the last row per master in selection order wins. For
                // example, rows A and B under master 7 and row C under master 9 become B and C.
                if (isByGroup)
                {
                    Dictionary<long, PositionItem> tempDict = new Dictionary<long, PositionItem>();
                    foreach (PositionItem r in alSelectedRecords)
                    {
                        if (r.Record != null && ((BaseOrderPosition)r.Record).isNotMasterOrCorePosition())
                            tempDict[((BaseOrderPosition)r.Record).MasterPositionID()] = r;
                    }

                    // The list is rebuilt from the dictionary, so in by-group mode directly
                    // selected master or core rows are dropped and the order follows dictionary
                    // enumeration.
                    alSelectedRecords.Clear();
                    foreach (long parentPosID in tempDict.Keys)
                    {
                        alSelectedRecords.Add(tempDict[parentPosID]);
                    }
                }

                var positions = new List<BaseOrderPosition>();
                foreach (var r in alSelectedRecords)
                {
                    positions.Add((BaseOrderPosition)((PositionItem)r).Record);
                }
                // In quick mode a false result from QuickSetPosition returns before any dialog
                // opens; a true result still goes on to open the dialogs.
                if (isQuickSLTP && !StopsService.QuickSetPosition(positions, isSLselected, isTPselected, tickOffset, usePointSize, pointSize))
                    return;
                foreach (PositionItem grRecord in alSelectedRecords)
                {
                    // A dialog opens when modifying is allowed, or otherwise when the position
                    // already has a stop-loss or take-profit order; rows that fail both are
                    // skipped without notice.
                    if (Messages.IsAllowedToModifyPosition(grRecord.Record).IsAllowed || (grRecord.Record != null && (grRecord.Record.StopLossOrder() != null || grRecord.Record.TakeProfitOrder() != null)))
                    {
                        // isClosePosition is worked out per position through CanClosePosition, and
                        // the confirmation message is turned off for these modify dialogs.
                        OrderDialogService.ShowSafeEditForm(new OrderDialogRequest()
                        {
                            position = grRecord.Record,
                            isModifyPosition = true,
                            isClosePosition = CanClosePosition(grRecord.Record),
                            parentControl = this,
                            tickOffset = tickOffset,
                            isByGroup = isByGroup,
                            qsDetails = new QuickSLTPDetails(isQuickSLTP, isSLselected, isTPselected),
                            showConfirmMsg = false,
                            inModifyFromScreen = modifyFromScreen,
                            focusControl = focusControl,
                            isProductTypeQtySelected = isProductTypeQtySelected
                        });
                    }
                }
            }
        }

        private void ShowSelectedPositionsForm(object event_sender, System.EventArgs e)
        {
            // ValidateRecords checks the whole selection before any record is read; then every
            // Record is collected in selection order and one form is shown with this panel as its
            // owner.
            if (PositionsForm.ValidateRecords(grControl.SelectedRecords))
            {
                List<IPosition> positions = new List<IPosition>();
                foreach (PositionItem row in grControl.SelectedRecords)
                {
                    positions.Add(row.Record);
                }
                ShowPositionsForm(this, positions);
            }
        }

        public override void UpdateSettings(bool showLots)
        {
            if (grControl != null)
            {
                // Column text updates are switched off before the base class applies the lots
                // setting; when grControl is null only the base call runs.
                grControl.SetShouldUpdateColumnText(false);
            }
            base.UpdateSettings(showLots);
        }

        public static void ShowPositionsForm(Object owner, List<IPosition> posList)
        {
            // A new form is created, registered, hooked to Closed and executed only when none is
            // stored for this owner; otherwise the existing form is just focused and posList is
            // ignored.
            PositionsForm cpform = (PositionsForm)formInstances[owner];
            if (cpform == null)
            {
                cpform = new PositionsForm(posList);
                formInstances[owner] = cpform;
                cpform.Closed += OnPositionsFormClosed;
                cpform.ExecutePositions();
            }
            cpform.Focus();
        }

        public static void OnPositionsFormClosed(Object sender, System.EventArgs e)
        {
            Object owner = null;
            // The map is scanned by value to find the owner of the closing form. The entry is
            // removed after the loop ends, since changing the collection during foreach would
            // break the enumeration.
            foreach (DictionaryEntry de in formInstances)
            {
                if (de.Value == sender)
                {
                    owner = de.Key;
                    break;
                }
            }
            // A form that is not found in the map is ignored; once its entry is removed, the next
            // ShowPositionsForm call for that owner creates a fresh form.
            if (owner != null)
            {
                formInstances.Remove(owner);
            }
        }

        public static void ClosePosition(IPosition position, PlacedFrom Placed_from = PlacedFrom.Undefined)
        {
            // Closes the whole tradeable quantity by passing TradeableLots explicitly as the
            // amount.
            ClosePosition(position, (double)((BaseOrderPosition)position).TradeableLots(), Placed_from);
        }

        /// <summary>
        /// Builds the close request for the specified position
        /// </summary>
        /// <param name="position">Specified position to close</param>
        /// <param name="amount">Specified the quantity to close a position</param>
        public static ClosePositionRequest BuildClosePositionMessage(IPosition position, double amount)
        {
            ClosePositionRequest vendorMessage = new ClosePositionRequest();
            // request is the same object seen through its interface, so setters called on either
            // reference fill vendorMessage.
            IClosePositionRequest request = vendorMessage;

            // A failure while filling fields is logged and the partly filled message is still
            // returned, so callers always get a non-null request.
            try
            {
                BaseOrderPosition orderPosition = (BaseOrderPosition)position;
                request.Set_Instrument(orderPosition.Instrument());
                request.Set_InstrumentDescription(orderPosition.Symbol.InstrumentDescription);
                // An amount of 0 means close everything: with 5 tradeable lots, amount 0 sends 5,
                // while amount 2 sends 2.
                request.Set_Amount(amount == 0 ? (double)orderPosition.TradeableLots() : amount);
                vendorMessage.Id = 0;
                request.Set_LeverageValue(orderPosition.Leverage());
                request.Account = orderPosition.Account();
                request.Set_Direction(orderPosition.Direction());
                request.Set_MaxDealDeviation(50000);
                // LinkingWith carries the master position ID as a string so that the response can
                // be matched back to it.
                vendorMessage.LinkingWith = orderPosition.MasterPositionID().ToString(); //Link with response
                request.CloseType = TradeEnums.CloseType.ICE;  //Default to Immediate
                request.Set_ProductType(orderPosition.ProductType);

                // Prefers the instrument's last quote and falls back to a cache snapshot; with
                // neither, no close spread is set.
                Quote1Message quote = orderPosition.Instrument().LastQuote;
                if (quote == null)
                    quote = AppContext.GetCurrent().TradeCacheProxy.GetSnapshotQuote(orderPosition.Instrument());
                if (quote != null)
                {
                    // The spread side depends on direction: code 10000 takes the bid spread and
                    // any other value takes the ask spread, each converted to points with 0 as the
                    // second argument.
                    if (orderPosition.Direction() == 10000)
                        request.Set_CloseSpread(Utils.convertToPoints(quote.BidSpread(orderPosition.Account(), orderPosition.Symbol, true), 0d));
                    else
                        request.Set_CloseSpread(Utils.convertToPoints(quote.AskSpread(orderPosition.Account(), orderPosition.Symbol, true), 0d));
                }

                // TIF codes are tried against the route in a fixed preference order and the first
                // allowed one wins; if no route is found or none is allowed, TIF is left unset.
                Route r = AppContext.GetCurrent().TradeCacheProxy.DCache.GetRouteCache().GetByRouteID(orderPosition.RouteId());
                if (r != null)
                {
                    if (r.IsAllowableTif(10011, 10031))
                        request.Set_TIF(10011);
                    else if (r.IsAllowableTif(10010, 10031))
                        request.Set_TIF(10010);
                    else if (r.IsAllowableTif(10008, 10031))
                        request.Set_TIF(10008);
                    else if (r.IsAllowableTif(11003, 10031))
                    {
                        // Only this last TIF option sets an expiry, one year after the server time
                        // returned by getIceServerTime.
                        request.Set_TIF(11003);
                        request.Set_ExpireDateTime(Utils.getIceServerTime().AddYears(1));
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Log(e);
            }
            return vendorMessage;
        }

        /// <summary>
        /// Closes the specified position
        /// </summary>
        /// <param name="position">The position to close</param>
        /// <param name="amount">Quantity of the position to close</param>
        public static void ClosePosition(IPosition position, double amount, PlacedFrom Placed_from)
        {
            // Source and response handler are set before sending; Send runs on a pool task whose
            // result and exceptions this method does not observe, so it returns at once.
            ClosePositionRequest closePositionVendorMessage = BuildClosePositionMessage(position, amount);
            ((IClosePositionRequest)closePositionVendorMessage).Set_ClosePlacedFrom(Placed_from);
            ((IClosePositionRequest)closePositionVendorMessage).ResponseHandler = OrderSettingsService.OnClosePositionResponse;
            Task.Run(() => { return ((BaseOrderPosition)position).Connector().GetConnection().Send(closePositionVendorMessage); });
        }

        /// <summary>
        /// Opens the close and modify dialog for the given position
        /// </summary>
        /// <param name="position">The position to close</param>
        public static void OpenModifyPositionDialog(IPosition position, PlacedFrom Placed_from = PlacedFrom.Undefined, Form owner = null, bool showNextTimeCheckbox = true, bool ignoreLockTrading = false, double? qtyToClose = null)
        {
            // In disconnected mode a message box is shown and no dialog opens.
            if (AppContext.GetCurrent().GetConnectionState().IsDisconnectionMode())
            {
                MessageBoxes.Show(Translator.GetRTCaptionOrDefaultValue("general.messageBox.Function is not allowed in disconnected mode!"), null);
                return;
            }
            // Modifying is offered only when closing is allowed and the modify-position screen is
            // enabled. The confirmation shows only when deal pop-ups are off for the symbol and
            // account, closing confirmation is not skipped, lock trading is not ignored and the
            // position is not entry-only.
            OrderDialogService.ShowSafeEditForm(new OrderDialogRequest()
            {
                isClosePosition = true,
                isModifyPosition = Messages.IsClosePositionAllowed(position) && !Translator.IsScreenDisabled("screen.modifyOrder.modifyPosition"),
                isV2 = true,
                inModifyFromScreen = Placed_from,
                position = position,
                showConfirmMsg = !Utils.isDealPopUpEnable(((BaseOrderPosition)position).Symbol, ((BaseOrderPosition)position).Account()) && !Utils.SkipClosingConfirmation && !ignoreLockTrading && !OrderSettingsService.isEntryOnly(position),
                parentControl = owner,
                showNextTimeCheckbox = showNextTimeCheckbox,
                ignoreLockTrading = ignoreLockTrading,
                qtyToClose = qtyToClose
            });
        }

        /// <summary>
        /// Sends a reverse request for each of the given positions
        /// </summary>
        /// <param name="positions">Positions to reverse</param>
        public static Task ReversePositionsAsync(List<IPosition> positions, PlacedFrom placedFrom)
        {
            // The whole loop runs on a pool thread. Positions that fail IsAllowedToClosePosition
            // are skipped without notice, and every other position gets its own reverse request
            // submitted on its own connector.
            return Task.Run(() =>
            {
                if (positions.Count == 0)
                    return;

                for (int i = 0; i < positions.Count; i++)
                {
                    IPosition position = positions[i];

                    if (Messages.IsAllowedToClosePosition(position, false, false).IsAllowed)
                    {
                        ReversePositionRequest cpvmsg = PositionRequestFactory.CreateReverseRequest(position, placedFrom);
                        ((BaseOrderPosition)position).Connector().GetConnection().Submit(cpvmsg);
                    }
                }
            }
            );
        }
        /// <summary>
        /// Collects tradeable master or core positions, counts rejected rows into a message, asks
        /// for confirmation when needed, can narrow the list for phone dealing, and then reverses
        /// asynchronously.
        /// </summary>
        public void ReversePositionItemClick(object event_sender, System.EventArgs e)
        {
            try
            {
                if (grControl == null || grControl.SelectedRecords == null)
                    return;
                ArrayList alSelectedRecords = grControl.SelectedRecords;
                // The source is worked out from the sender type: context-menu items count as the
                // panel and anything else as a hotkey, which affects both the prompt and
                // PlacedFrom.
                bool isContextualMenu = event_sender is ToolStripDropDownItem;
                int notAllowedReverseRecordsCount = 0;
                List<IPosition> reversePos = new List<IPosition>();
                for (int i = 0; i < alSelectedRecords.Count; i++)
                {
                    // A row becomes a candidate only if it is a PositionItem, tradeable, and a
                    // master or core position; a non-master row adds to the rejection count
                    // instead.
                    if ((alSelectedRecords[i] is PositionItem) && (((PositionItem)alSelectedRecords[i]).Record.IsTradeable()) && !((BaseOrderPosition)((PositionItem)alSelectedRecords[i]).Record).isNotMasterOrCorePosition())
                    {
                        reversePos.Add(((PositionItem)alSelectedRecords[i]).Record);
                    }
                    if (((BaseOrderPosition)((PositionItem)alSelectedRecords[i]).Record).isNotMasterOrCorePosition())
                    {
                        notAllowedReverseRecordsCount++;
                    }
                }
                // Candidates that fail isAllowedToReverse are only counted here; the list passed
                // on is checked again by ReversePositionsAsync's own close check.
                foreach (IPosition p in reversePos)
                {
                    if (!isAllowedToReverse(p))
                        notAllowedReverseRecordsCount++;
                }
                // Two rejected rows, for example, give positions.reverseError with "2" as its
                // argument; no rejections leave message null.
                string message = (notAllowedReverseRecordsCount == 0) ? null : Translator.GetRTCaptionOrDefaultValue("positions.reverseError", new string[] { notAllowedReverseRecordsCount.ToString() }, null);
                DialogResult dialogResult = DialogResult.Yes;
                // The dialog appears only from a context menu, and only when
                // Utils.SkipAllConfrimMsgsOn is true or a rejection message exists; hotkey use
                // always proceeds as Yes. The flag is passed by ref, so the dialog can change it.
                if ((Utils.SkipAllConfrimMsgsOn || !string.IsNullOrEmpty(message)) && isContextualMenu)
                {
                    var QuestionText = (grControl.SelectedRecords.Count > 1) ? Translator.GetRTCaptionOrDefaultValue("panel.positions.confirmation.ReverseSelectedPositions") : Translator.GetRTCaptionOrDefaultValue("panel.positions.confirmation.ReversePosition");
                    dialogResult = MessageBoxes.Show(QuestionText,
                                                                  Translator.GetRTCaptionOrDefaultValue("screen.confirmation.ReversePosition"),
                                                                  MessageBoxButtons.YesNo,
                                                                  ref Utils.SkipAllConfrimMsgsOn, null, null, null, message, true, "");
                }

                // When phone dealing is available and user administration is enabled, the list is
                // narrowed by GetPositionsByReqRequired before sending.
                if (AppContext.GetCurrent().TradeCacheProxy.isFunctionAvailable("FUNCTION_PHONEDEALER") && AppContext.GetCurrent().TradeCacheProxy.isFunctionEnabled("FUNCTION_USERSADMIN", null))
                    reversePos = PositionsService.GetPositionsByReqRequired(reversePos);

                if (dialogResult == DialogResult.Yes)
                {
                    // Sending depends on the first selected row having a non-null Record, and the
                    // rejection message is logged after the send is started.
                    if (((PositionItem)alSelectedRecords[0]).Record != null)
                    {
                        ReversePositionsAsync(reversePos, isContextualMenu ? PlacedFrom.PositionsPanel : PlacedFrom.HotKey);
                    }
                    if (!string.IsNullOrEmpty(message))
                    {
                        Utils.Log("Position reverse reject", message, ApplogType.INFO);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex, "PositionsPanel::ReversePositionItem_Click");
            }
        }

        /// <summary>
        /// Takes only the first qualifying selected row, since the loop breaks, to get an
        /// instrument name and account login, then reverses every master or core security position
        /// in the cache that has that same pair.
        /// </summary>
        public void ReverseBySymbolItemClick(object event_sender, System.EventArgs e)
        {
            try
            {
                ArrayList alSelectedRecords = grControl.SelectedRecords;
                bool isContextualMenu = event_sender is ToolStripDropDownItem;
                List<string[]> eq = new List<string[]>();
                for (int i = 0; i < alSelectedRecords.Count; i++)
                {
                    if ((alSelectedRecords[i] is PositionItem) && ((PositionItem)alSelectedRecords[i]).Record != null && (((PositionItem)alSelectedRecords[i]).Record.IsTradeable()) && ((BaseOrderPosition)((PositionItem)alSelectedRecords[i]).Record).Instrument() != null)
                    {
                        eq.Add(new string[] { ((BaseOrderPosition)((PositionItem)alSelectedRecords[i]).Record).GetInstrumentName(), ((BaseOrderPosition)((PositionItem)alSelectedRecords[i]).Record).Account().AccountLogin });
                        break;
                    }
                }

                List<IPosition> positions = new List<IPosition>();
                var securities = AppContext.GetCurrent().TradeCacheProxy.GetPositionCache().GetSecurityPos();
                for (int x = 0; x < securities.Count; x++)
                {
                    try
                    {
                        IPosition pos = securities[x];
                        // Exceptions for a single cache entry are swallowed so that one bad entry
                        // does not stop the scan.
                        if (pos != null && eq.Find(p => p[0] == ((BaseOrderPosition)pos).GetInstrumentName() && p[1] == ((BaseOrderPosition)pos).Account().AccountLogin) != null && !((BaseOrderPosition)pos).isNotMasterOrCorePosition())
                            positions.Add(pos);
                    }
                    catch { }
                }
                string message = "";
                // Only the first matched position is checked with isAllowedToReverse; if nothing
                // matched or that check fails, the message uses the "All" caption instead of a
                // count.
                if (positions.Count > 0 && isAllowedToReverse(positions[0]))
                    message = null;
                else
                    message = Translator.GetRTCaptionOrDefaultValue("positions.reverseError", new string[] { Translator.GetRTCaptionOrDefaultValue("PammPerformanceCtrl.All") }, null);

                DialogResult dialogResult = DialogResult.Yes;
                if ((Utils.SkipAllConfrimMsgsOn || !string.IsNullOrEmpty(message)) && isContextualMenu)
                {
                    dialogResult = MessageBoxes.Show(Translator.GetRTCaptionOrDefaultValue("panel.positions.confirmation.ReverseByInstrument"),
                                                                  Translator.GetRTCaptionOrDefaultValue("screen.confirmation.ReversePosition"),
                                                                  MessageBoxButtons.YesNo,
                                                                  ref Utils.SkipAllConfrimMsgsOn, null, null, null, message, true, "");
                }

                if (AppContext.GetCurrent().TradeCacheProxy.isFunctionAvailable("FUNCTION_PHONEDEALER") && AppContext.GetCurrent().TradeCacheProxy.isFunctionEnabled("FUNCTION_USERSADMIN", null))
                    positions = PositionsService.GetPositionsByReqRequired(positions);

                if (dialogResult == DialogResult.Yes)
                {
                    // An empty list skips sending, but a rejection message is still logged when
                    // the user confirms.
                    if (positions.Count > 0)
                    {
                        ReversePositionsAsync(positions, isContextualMenu ? PlacedFrom.PositionsPanel : PlacedFrom.HotKey);
                    }
                    if (!string.IsNullOrEmpty(message))
                    {
                        Utils.Log("Position reverse reject", message, ApplogType.INFO);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Log(ex, "PositionsPanel::ReverseBySymbolItem_Click");
            }
        }
    }
}
