/*
 * Fills the positions table from the trading cache and handles the panel's close actions. populate
 * checks panel state, session readiness and permission, then runs PopulatePositions either inline
 * or on a pool thread, while _populating makes UpdateTotal return early. Each fill cancels the
 * previous one through the shared _populateCancellationTokenSource and wraps its store changes in
 * BeginUpdate and EndUpdate. Close requests come in through menu handlers and pass through
 * trade-allowance and account checks. They then open a close form or order entry, or reach
 * SendClosePositions, which packs the chosen positions into one parent message for the vendor
 * connection. Group closes move to ThreadPool2 first, and the callbacks unpack the arguments that
 * were packed for them.
 */
using AccountCheckResult = TradeHistory.TradeAccessResultSet;
using ApplicationHost = Charting.UserSession;
namespace Positions
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using App.Panels;
    using Accounts;
    using QuickTableControls;
    using Screens;
    using OrderEntry;
    using OrderEntry2;
    using DateSelector;
    using Core2;
    // Inside the block, after Core2 (whose AccountFilter would hide an alias at the file's top).
    using AccountFilter = Trading.Orders2.OrderFilter;
    using FeatureToggles = global::FeatureToggles;
    using Instruments2;
    using Messages;
    using Resources;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.controls.element;
    using com.TalnoNor.Trading.util;
    using System.Linq;
    using System;
    using System.Collections;
    using System.Threading.Tasks;
    using TableRow = QuickTableControls.TableRow;
    using PositionRow = Accounts.PositionRow;
    using AdvancedMessageBox = OrderEntry2.AdvancedMessageBox;
    using BasePosition = OrderTypes.Position2;
    using OrderDetailsMessage = App.Messages.OrderDetailsMessage;
    using ActiveTradeManager = Charting.ActiveTradeManager;

    [Controls2.ScreenName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Returns at once while _populating is set, so nothing here works on a half-filled store.
        /// Otherwise it sends out the saved primary instrument at most once, refreshes the command
        /// buttons, and then runs the base total update.
        /// </summary>
        public override void UpdateTotal()
        {
            if (_populating)
            {
                return;
            }

            if (_primaryInstrumentSaved && Trash != null)
            {
                // The flag is cleared before linking, so a later call does not send the same
                // instrument again until it is saved anew.
                _primaryInstrumentSaved = false;
                SymbolLinking_Out(Trash?.InstrumentDescription);
            }

            RefreshCommandButtons();

            base.UpdateTotal();
        }

        /// <summary>
        /// Starts from the cache's ActivePositions list and appends competition and watchlist
        /// positions to it with AddRange. Subclasses can override this to supply a different
        /// source.
        /// </summary>
        protected virtual List<OrderTypes.Position2> GetPositionList()
        {
            var res = global::Charting.UserSession.Current.GetTradingCache().ActivePositions;

            res.AddRange(global::Charting.UserSession.Current.GetTradingCache().GetCompetitionPositions());
            res.AddRange(global::Charting.UserSession.Current.GetTradingCache().GetWatchlistPositions());
            return res;
        }

        /// <summary>
        /// Runs on the UI thread or on a pool thread, depending on IsAsyncPopulate. Rows are made
        /// only for visible positions with a nonzero amount. A cancelled run leaves the loop before
        /// it replays queued events or calls EndUpdate, and leaves the store to the run that
        /// cancelled it, which has already called BeginUpdate again.
        /// </summary>
        private void PopulatePositions()
        {
            ResetPopulateToken();
            CancellationToken token = _populateCancellationTokenSource.Token;

            List<OrderTypes.Position2> list = GetPositionList();
            foreach (OrderTypes.Position2 position in list)
            {
                // The token is checked once per position, so a newer populate stops this loop at
                // the next item.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                if (!IsPositionVisible(position))
                {
                    continue;
                }

                if (position.GetPosAmount() != 0)
                {
                    TableRow row = PositionStore.GetOrCreateRow(CreatePositionItem(position, global::Charting.AppContext.Instance.GetSettings()));
                    ApplyPositionTags(row, position);
                    BuildPositionRow(row);
                }
            }

            // The flag is set before the add and remove events queued during the fill are replayed
            // through the live event handlers, with a null sender. Adds are replayed before
            // removes, and each queue is cleared after its replay.
            _populatedByGroupEvents = true;
            foreach (OrderTypes.Position2 position in _addedEventWaitingGroups.Values)
            {
                BaseDataCache_AddPositionEvent(null, position);
            }

            _addedEventWaitingGroups.Clear();
            foreach (OrderTypes.Position2 position in _removedEventWaitingGroups.Values)
            {
                BaseDataCache_RemovePositionEvent(null, position);
            }

            _removedEventWaitingGroups.Clear();
            IsInitialLoad = true;

            // EndUpdate comes only after all rows and replays are in. Clearing IsUpdating
            // afterwards tells the next ResetPopulateToken that no fill is still running, so it
            // saves group expansion again.
            PositionStore.EndUpdate(null);
            PositionStore.IsUpdating = false;
            PositionStore.UpdateActualSelection(null);
        }

        /// <summary>
        /// Called from populate's finally block after both success and failure. The base version
        /// does nothing.
        /// </summary>
        protected virtual void OnPopulateFinished()
        {
        }

        /// <summary>
        /// Cancels an earlier fill that has not been cancelled yet, then creates a fresh source
        /// whose token the new run reads. The store is put into update mode and emptied before any
        /// rows are added.
        /// </summary>
        private void ResetPopulateToken()
        {
            if (_populateCancellationTokenSource != null && !_populateCancellationTokenSource.IsCancellationRequested)
            {
                // The earlier run sees this at its next per-position check and returns.
                _populateCancellationTokenSource.Cancel();
            }
            _populateCancellationTokenSource = new CancellationTokenSource();

            // Group expansion is saved before ResetRows so that EndUpdate can restore it after reloading,
            // unless an earlier populate is still filling the store: its groups are new and open.
            if (!PositionStore.IsUpdating)
                PositionStore.SaveGroupExpansion();
            PositionStore.BeginUpdate();
            PositionStore.IsUpdating = true;
            PositionStore.ResetRows();
        }

        /// <summary>
        /// Decides whether the total row can show one account currency. It walks the visible
        /// position rows and compares each account's default balance asset with the first one
        /// found. Every visible position row and the total row then get the same InBaseCurrency
        /// value, and the total row gets the chosen asset.
        /// </summary>
        private void ApplyAccountCurrency()
        {
            bool useAccountCurrency = true;
            Asset defaultAssetBalance = null;
            PositionRow totalRow = PositionStore.Data as PositionRow;

            // Проверяем, все ли видимые ряды относятся к одной и той же валюте
            var visibleItems = PositionStore.UnorderedRows.ToList()
                .Where(row => row.Visible);

            // Collects all visible position rows so the final flag is applied to each of them,
            // including rows seen after the comparison stopped.
            List<PositionRow> visiblePositionsItems = new List<PositionRow>();

            foreach (TableRow totalItem in visibleItems)
            {
                if (totalItem.Item is PositionRow item)
                {
                    visiblePositionsItems.Add(item);

                    if (useAccountCurrency)
                    {

                        Account posAccount = item.GetCurrentAccount();
                        if (defaultAssetBalance == null)
                        {
                            // The first visible position row's account default asset becomes the
                            // reference for the rest.
                            defaultAssetBalance = posAccount.assetBalanceDefault?.Asset;
                        }
                        else if (defaultAssetBalance != (posAccount.assetBalanceDefault?.Asset))
                        {
                            // At the first mismatch, comparison stops and the total switches to
                            // the session's base asset. For example, assets A, A, B give the flag
                            // false and the base asset after the third row, and later rows are not
                            // compared.
                            useAccountCurrency = false;
                            defaultAssetBalance = global::Charting.UserSession.Current.DCache.GetBaseAsset();
                        }
                    }
                }
            }

            visiblePositionsItems.ForEach(visibleItem => visibleItem.InBaseCurrency = useAccountCurrency);

            // The total row comes from PositionStore.Data cast to PositionRow.
            totalRow.Asset = defaultAssetBalance;
            totalRow.InBaseCurrency = useAccountCurrency;
        }

        /// <summary>
        /// Task.Run moves the whole fill to a thread-pool thread, and the awaiting populate resumes
        /// when it ends.
        /// </summary>
        private Task PopulatePositionsAsync()
        {
            return Task.Run(() =>
            {
                this.PopulatePositions();
            });
        }

        /// <summary>
        /// As async void, it returns to its caller at the first await, and callers cannot await it
        /// or catch its exceptions. That is why the body logs failures itself. It does nothing
        /// unless the panel is activated and the session is ready.
        /// </summary>
        public override async void populate()
        {
            if (m_panelMode != FormActivation.PanelState.ACTIVATED)
            {
                return;
            }

            if (!global::Charting.UserSession.Current.IsReady)
            {
                return;
            }

            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SHOW_POSITIONS", null))
            {
                // Without the show-positions permission, the rows are cleared so no earlier
                // positions stay on screen.
                PositionStore.ResetRows();
                return;
            }

            try
            {
                // Set before base.populate and held through the whole fill, so any UpdateTotal
                // call in that window returns early.
                _populating = true;
                base.populate();

                if (IsAsyncPopulate)
                {
                    await PopulatePositionsAsync();
                }
                else
                {
                    PopulatePositions();
                }

                RefreshCommandButtons();

            }
            catch (Exception ex)
            {
                // Failures from either fill path are logged and swallowed. The finally block still
                // clears the flag and runs the finish hook.
                Utils.LogException(ex);
            }
            finally
            {
                _populating = false;
                OnPopulateFinished();
            }
        }

        /// <summary>
        /// Transactional positions are hidden unless ShowZeroPositions is on, and all other
        /// positions pass.
        /// </summary>
        private bool IsPositionVisible(OrderTypes.Position2 position)
        {
            if (!ShowZeroPositions && position.IsTransactionalPosition())
            {
                return false;
            }

            return true;
        }

        private void ApplyPositionTags(TableRow row, OrderTypes.Position2 position)
        {
            // Grouping applies only when zero positions are shown and the position has a non-empty
            // trans id. The originator's row adopts its children, and any other row is attached
            // under the parent keyed by that trans id.
            if (ShowZeroPositions && !string.IsNullOrEmpty(position.GetTransID()))
            {
                if (position.GetOriginator())
                {
                    row.AdoptChildRows();
                }
                else
                {
                    row.SetParent(position.GetTransID(), true);
                }
            }
        }

        public virtual void closeAllPositions(object event_sender, EventArgs e)
        {
            // Opens the close-all form with no preset positions, instruments or accounts.
            ClosePositionsForm.ShowCloseAllPositions(false, null, null, null);
        }

        public void OnClosePositionsMarket(object event_sender, EventArgs e)
        {
            // A null sender records the origin as OTHER, and any non-null sender records it as the
            // context menu. ClosePositions then reads ClosedFromPlace when it closes directly.
            if (event_sender == null)
            {
                ClosedFromPlace = PlacedFrom.OTHER;
            }
            else
            {
                ClosedFromPlace = PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU;
            }
            ClosePositions(true);
        }

        public void OnClosePositionsAtLimit(object event_sender, EventArgs e)
        {
            // A limit close does not set ClosedFromPlace, so it keeps whatever value was last
            // stored.
            ClosePositions(false);
        }

        public void OnCloseAccountsClicked(object event_sender, EventArgs e)
        {
            var array = PositionStore.SelectedRows;
            // Acts only when the first selected row is a position row. The form is then preset
            // with the distinct accounts of the selection.
            if (array.Count > 0 && array[0] is PositionRow)
            {
                ClosePositionsForm.ShowCloseAllPositions(false, null, null, GetSelectedAccounts());
            }
        }

        public void OnCloseInstrumentsClicked(object event_sender, EventArgs e)
        {
            var array = PositionStore.SelectedRows;
            if (array.Count > 0 && array[0] is PositionRow)
            {
                // Same check as the account variant, but the form is preset with the distinct
                // instruments of the selection.
                ClosePositionsForm.ShowCloseAllPositions(false, null, GetSelectedInstruments(), null);
            }
        }

        /// <summary>
        /// The menu item's Tag must be a string of comma-separated group numbers. For example,
        /// "3,7,x,3" loads groups 3 and 7: "x" fails to parse and is skipped, and the repeated 3
        /// just overwrites the same dictionary key. Any exception here is logged.
        /// </summary>
        public void OnCloseGroupMenuClicked(object event_sender, EventArgs e)
        {
            try
            {
                if (!(event_sender is ToolStripMenuItem) || !(((ToolStripMenuItem)event_sender).Tag is string))
                {
                    return;
                }

                if (PositionStore.SelectedRows != null)
                {
                    Dictionary<int, List<OrderTypes.Position2>> groupsPositions = new Dictionary<int, List<OrderTypes.Position2>>();
                    string[] groupIdStrings = ((string)((ToolStripMenuItem)event_sender).Tag).Split(',');

                    for (int i = 0; i < groupIdStrings.Length; i++)
                    {
                        int groupNumber = -1;
                        if (int.TryParse(groupIdStrings[i], out groupNumber))
                        {
                            groupsPositions[groupNumber] = global::Charting.UserSession.Current.DCache.OpenOrdersCache.GetGroupPositions(groupNumber);
                        }
                    }

                    if (groupsPositions.Count > 0)
                    {
                        foreach (int groupNumber in groupsPositions.Keys)
                        {
                            var positions = groupsPositions[groupNumber];
                            // With confirmation on, the group is copied and checked by
                            // IsReadyToClosePositions, and any tasks it returns are sent from a
                            // ThreadPool2 callback. With confirmation off, the group is sent at
                            // once on this thread with full position amounts.
                            if (Utils.confirmClosePosition)
                            {
                                if (positions != null && positions.Count > 0)
                                {
                                    List<OrderTypes.Position2> positionsOnly = new List<OrderTypes.Position2>();

                                    for (int i = 0; i < positions.Count; ++i)
                                    {
                                        positionsOnly.Add(positions[i]);
                                    }

                                    var tasks = QuoteUtils.IsReadyToClosePositions(positionsOnly);
                                    if (tasks != null && tasks.Count > 0)
                                    {

                                        ThreadPool2.QueueUserWorkItem(CloseGroupCallback, tasks);
                                    }
                                }
                            }
                            else
                            {
                                SendClosePositions(positions, null, PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
                            }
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
        /// Ignores any argument that is not a task list. Only tasks with CommonFlag set are kept,
        /// and positions and amounts are added in pairs so that amount i belongs to position i in
        /// SendClosePositions.
        /// </summary>
        public static void CloseGroupCallback(object obj)
        {
            if (!(obj is List<TaskCloseAsset> tasks))
            {
                return;
            }

            List<OrderTypes.Position2> positions = new List<OrderTypes.Position2>();
            List<double> amounts = new List<double>();
            for (int i = 0; i < tasks.Count; ++i)
            {
                if (tasks[i].CommonFlag)
                {
                    positions.Add(tasks[i].Position);
                    amounts.Add(tasks[i].Amount);
                }
            }

            SendClosePositions(positions, amounts, PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU);
        }

        /// <summary>
        /// Does nothing for a null host. A non-empty group is handed to ThreadPool2 as an object
        /// array of the positions and the origin, which CloseGroupPositionsCallback unpacks.
        /// </summary>
        public static void CloseGroupPositions(ApplicationHost host, long groupId, PlacedFrom placedFrom = PlacedFrom.OTHER)
        {
            try
            {
                if (host != null)
                {
                    List<OrderTypes.Position2> positions = host.DCache.OpenOrdersCache.GetGroupPositions(groupId);
                    if (positions.Count > 0)
                    {
                        ThreadPool2.QueueUserWorkItem(CloseGroupPositionsCallback, new object[] { positions, placedFrom });
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public static void CloseGroupPositionsCallback(object obj)
        {
            // The argument must be an object array; any other type makes this cast throw.
            object[] arguments = (object[])obj;

            if (arguments.Length == 0)
            {
                return;
            }

            // The origin falls back to OTHER unless the array has exactly two elements and the
            // second is a PlacedFrom.
            PlacedFrom placedFrom = arguments.Length == 2 && arguments[1] is PlacedFrom ? (PlacedFrom)arguments[1] : PlacedFrom.OTHER;
            List<OrderTypes.Position2> positions = arguments[0] as List<OrderTypes.Position2>;

            if (positions != null)
            {
                SendClosePositions(positions, null, placedFrom);
            }
        }

        /// <summary>
        /// Builds one close message per position with a nonzero amount, makes the first such
        /// message the parent, and sends the parent through the first position's connection
        /// manager. An empty or null list returns before anything is built.
        /// </summary>
        private static void SendClosePositions(List<OrderTypes.Position2> positions, List<double> amounts, PlacedFrom placedFrom = PlacedFrom.OTHER)
        {
            try
            {
                if (positions == null || positions.Count == 0)
                {
                    return;
                }

                bool showDialogForAccepted = true;

                OrderDetailsMessage parentExecInstruction = null;
                List<OrderDetailsMessage> toSubmitList = new List<OrderDetailsMessage>();

                for (int i = 0; i < positions.Count; i++)
                {
                    OrderTypes.Position2 position = positions[i];
                    // An amount is taken from amounts only when that list exists and has an entry
                    // at this index; otherwise the full position amount is used. For example,
                    // positions P, Q, R with amounts [0, 5] give no message for P, 5 for Q, and
                    // R's full amount for R.
                    double amount = amounts != null && i < amounts.Count ? amounts[i] : position.GetPosAmount();

                    if (amount != 0)
                    {
                        var execInst = BuildClosePositionMessage(position, amount);
                        // The panel's PlacedFrom is converted through its integer value into the
                        // trade manager's enum, so the two enums' values must stay aligned.
                        execInst.Origin = (ActiveTradeManager.PlacedFrom)(int)placedFrom;
                        
                        if (parentExecInstruction == null)
                        {
                            parentExecInstruction = execInst;
                        }

                        toSubmitList.Add(execInst);
                    }
                }

                if (parentExecInstruction != null)
                {
                    // The sub-orders make the request a close of several positions at once.
                    parentExecInstruction.SubOrders = toSubmitList;
                    // The parent is also the first entry in its own SubOrders list, since
                    // toSubmitList holds every message that was built.
                    parentExecInstruction.Venue = OrderActions.DispatchClosedPositionNotice;
                }

                // The reply counts as accepted only if its message contains the substring
                // "accepted", matched case-sensitively. A null message counts as not accepted.
                var success = positions[0].DataCache.ConnectionManager.ClosePositionOnVendor(parentExecInstruction).Message;
                if (success == null || success.IndexOf("accepted") == -1)
                {
                    showDialogForAccepted = false;
                }

                if (Utils.IsShowCommonMessage && showDialogForAccepted)
                {
                    // The dialog appears only when common messages are enabled and the reply was
                    // accepted.
                    AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("Positions was closed successfully"), null);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Checks the selection with the market or advanced allowance check, chosen by isMarket.
        /// When IsBlocked is false, the reasons are shown. Otherwise a limit close opens order
        /// entries, and a market close handles one position or sends several down the multi-close
        /// path.
        /// </summary>
        internal void ClosePositions(bool isMarket = true)
        {
            List<OrderTypes.Position2> positions = GetSelectedPositions();
            bool isSinglePos = positions.Count == 1;

            AccountCheckResult isPositionCloseAllowed = (isMarket ? TradeHistory.TradeAllowance.CheckPositionsClose(positions.ToArray()) : TradeHistory.TradeAllowance.CheckPositionsCloseAdvanced(positions.ToArray()));

            if (!isPositionCloseAllowed.IsBlocked)
            {
                ShowCloseNotAllowed(isSinglePos, isPositionCloseAllowed);
            }
            else
            {
                if (!isMarket)
                {
                    OpenClosePositionDialogs(positions);
                }
                else
                {
                    if (isSinglePos)
                    {
                        OrderTypes.Position2 position = positions.FirstOrDefault();
                        ClosePosition(position);
                    }
                    else
                    {
                        CloseFifoPositions(positions);
                    }
                }
            }
        }

        /// <summary>
        /// Returns early when FUNCTION_FIFO_POSITIONS is allowed or when filtering leaves nothing.
        /// Whether to show the form or close directly is decided by the first filtered position
        /// alone.
        /// </summary>
        private void CloseFifoPositions(List<OrderTypes.Position2> positions)
        {
            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_FIFO_POSITIONS"))
            {
                return;
            }

            List<BasePosition> instruments = FilterAllowedPositions(positions);

            if (instruments.Count <= 0)
            {
                return;
            }
            if (Utils.confirmClosePosition || OrderEligibility.ReadyToMultipleClose(instruments[0] as OrderTypes.Position2) || Utils.GetIsNetting(instruments[0].Instrument, instruments[0].GetAccount()))
            {
                ClosePositionsForm.ShowCloseAllPositions(false, instruments.Cast<OrderTypes.PositionBase>().ToList(), null, null);
            }
            else
            {
                for (int i = 0; i < instruments.Count; i++)
                {
                    // Each position is closed on its own, tagged with the origin last stored in
                    // ClosedFromPlace.
                    ClosePosition(instruments[i], ClosedFromPlace);
                }
            }
        }

        /// <summary>
        /// Keeps only positions that have multi-close enabled, a non-null account and confirmed
        /// foreign-account access. Confirmation runs once per account login and the result is
        /// cached in the Hashtable. For example, three positions on the same login trigger a single
        /// confirmation.
        /// </summary>
        private static List<BasePosition> FilterAllowedPositions(List<OrderTypes.Position2> positions)
        {
            List<BasePosition> instruments = new List<BasePosition>();
            Hashtable accountsForAccess = new Hashtable();

            foreach (OrderTypes.Position2 position in positions)
            {
                if (position.IsMultiCloseEnabled())
                {
                    // Check if we have access to Multiclose Positions (it's enough to check on every account only once)
                    Account account = position.GetAccount();

                    if (account != null)
                    {
                        string accountLogin = account.UserLogin;
                        bool checkAccess;

                        if (!accountsForAccess.ContainsKey(accountLogin))
                        {
                            checkAccess = AccountFilter.ConfirmForeignAccount(account);
                            accountsForAccess[accountLogin] = checkAccess;
                        }
                        else
                        {
                            checkAccess = (bool)accountsForAccess[accountLogin];
                        }

                        if (checkAccess)
                        {
                            instruments.Add(position);
                        }
                    }
                }
            }

            return instruments;
        }

        /// <summary>
        /// Stops when foreign-account access is not confirmed. It uses the same three conditions as
        /// the multi-close path to choose between the close dialog and an immediate close.
        /// </summary>
        private void ClosePosition(OrderTypes.Position2 position)
        {
            if (!AccountFilter.ConfirmForeignAccount(position.GetAccount()))
            {
                return;
            }

            if (Utils.confirmClosePosition || OrderEligibility.ReadyToMultipleClose(position) || Utils.GetIsNetting(position.Instrument, position.GetAccount()))
            {
                ShowClosePositionDialog(position, ClosedFromPlace, this, true, false, null);
            }
            else
            {
                ClosePosition(position, ClosedFromPlace);
            }
        }

        /// <summary>
        /// Opens one order entry per position and fills in its account, instrument, side and
        /// quantity. If an order entry cannot be obtained, the whole loop returns and the remaining
        /// positions get no entry.
        /// </summary>
        private void OpenClosePositionDialogs(IEnumerable<OrderTypes.Position2> positions)
        {
            foreach (OrderTypes.Position2 position in positions)
            {
                AdvancedOrderEntry orderEntry = (AccessControl.Instance.OpenOrderEntry(true, true, false, Screen.FromControl(this), position.Instrument?.InstrumentDescription, false) as AdvancedOrderEntryPanel)?.OrderEntryControl;
                if (orderEntry == null)
                {
                    return;
                }

                OrderParameters parameters = new OrderParameters();
                parameters.SetAccount(position.GetAccount());
                parameters.SetInstrument(position.GetInstrument().InstrumentDescription);
                // A position side of 10000 sets the order side to 10001, and any other side sets
                // it to 10000.
                parameters.SetSide(position.GetSide() == 10000 ? 10001 : 10000);
                parameters.SetQuantity(position.GetPosAmount());
                orderEntry.ApplyParams(parameters);
            }
        }

        /// <summary>
        /// For a single position, the first reason picks the message: trading halted, one of three
        /// codes that show the returned message as a warning, or a generic message. For several
        /// positions, only the generic message is shown.
        /// </summary>
        private static void ShowCloseNotAllowed(bool isSinglePos, AccountCheckResult closeAllowedResponce)
        {
            if (isSinglePos)
            {
                TradeHistory.TradeAccessResult isAllowedResp = closeAllowedResponce.Reasons.FirstOrDefault();
                IsAllowedResponceReason reasonCode = isAllowedResp.Reason;

                switch (reasonCode)
                {
                    case IsAllowedResponceReason.TradingHalted:
                        {
                            AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.positions.closingdisabledbytradinghalted"), null);
                            return;
                        }
                    case IsAllowedResponceReason.ReasonCodeSort:
                    case IsAllowedResponceReason.ReasonCodeDayNetExceedLimit:
                    case IsAllowedResponceReason.ReasonCodeContractsDayNetExceedLimit:
                        {
                            AdvancedMessageBox.ShowWithFocus(isAllowedResp.Message, Charting.Localization2.Translate("property.Warning"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
                            return;
                        }
                    default:
                        {
                            AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.positions.closingdisabled"), null);
                            return;
                        }
                }
            }

            AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.positions.closingdisabled"), null);
        }

        /// <summary>
        /// Returns the descriptions of the distinct instruments of the selected position rows. The
        /// loop breaks once more than ten have been collected, so at most eleven come back. With no
        /// selection it returns an empty list, and a null instrument maps to a null entry.
        /// </summary>
        private List<LorbeVik.Cache.Instruments.InstrumentDescription> GetSelectedInstruments()
        {
            var rows = PositionStore.SelectedRows;
            if (rows.Count >= 1)
            {
                List<IInstrument> instruments = new List<IInstrument>();

                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i] is PositionRow)
                    {
                        if (!instruments.Contains(((PositionRow)rows[i]).Position.Instrument))
                        {
                            IInstrument instrument = ((PositionRow)rows[i]).Position.GetInstrument();

                            instruments.Add(instrument);
                        }

                        if (instruments.Count > 10)
                        {
                            break;
                        }
                    }
                }

                return instruments.Select(x => x == null ? null : x.InstrumentDescription).ToList();
            }

            return new List<LorbeVik.Cache.Instruments.InstrumentDescription>();
        }

        /// <summary>
        /// Collects the distinct accounts of the selected position rows under the same limit of at
        /// most eleven. Unlike the instrument list, it returns null when nothing is selected.
        /// </summary>
        private List<Account> GetSelectedAccounts()
        {
            var rows = PositionStore.SelectedRows;
            if (rows.Count >= 1)
            {
                List<Account> accounts = new List<Account>();

                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i] is PositionRow)
                    {
                        if (!accounts.Contains(((PositionRow)rows[i]).Position.GetAccount()))
                        {
                            accounts.Add(((PositionRow)rows[i]).Position.GetAccount());
                        }

                        if (accounts.Count > 10)
                        {
                            break;
                        }
                    }
                }

                return accounts;
            }

            return null;
        }

        public List<OrderTypes.Position2> GetSelectedPositions()
        {
            // Rows that are not position rows are dropped, and the selection order is kept.
            return PositionStore.SelectedRows.OfType<PositionRow>().Select(posItem => posItem.Position).ToList();
        }

        /// <summary>
        /// Scans all rows, not just the selected ones, and returns the positions whose row has
        /// CheckBoxUNP on and UnpCell checked.
        /// </summary>
        private List<OrderTypes.Position2> GetPendingClosePositions()
        {
            List<OrderTypes.Position2> res = new List<OrderTypes.Position2>();

            for (int i = 0; i < PositionStore.UnorderedRows.Count; i++)
            {
                PositionRow row = PositionStore.UnorderedRows[i].Item as PositionRow;
                if (row != null && row.CheckBoxUNP && row.UnpCell.IsChecked)
                {
                    res.Add(row.Position);
                }
            }

            return res;
        }
    }
}
