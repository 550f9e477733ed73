/*
 * Runs the orders panel's order actions: applying stop-loss and take-profit, cancelling orders by
 * group, executing selected orders as market, opening modify dialogs and the order ticket, and
 * linking the selected symbol to other panels. Actions read rows from SelectionState, filter them,
 * often ask DialogService.ConfirmAccount per row and check OrderService update rights before doing
 * anything. Editing screens open directly on the calling thread, while order placement and group
 * cancellation are queued to ThreadPoolHelper workers. Those workers send requests through
 * ModifyRequestData or the order's data-cache message processor and return results to the UI
 * through Invoke or BeginInvoke. Flags in Utils decide whether confirmations and success messages
 * appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using AccountsPanel;
using App.Gui.Login;
using AppSettings;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Dialogs;
using Dispatch;
using Localization;
using MessageParsing;
using NetTrader;
using OrderEntry;
using Panels;
using QuickTables;
using Ui2;

namespace AccountsUi
{
    [ControlName("OrdersPanel")]
    public partial class OrdersPanel : ApplicationPanel
    {
        /// <summary>
        /// Filters the selection, confirms each row's account, optionally keeps one position per
        /// group, asks one batch confirmation in quick mode, then opens an editor for each order
        /// the user may update. Bound orders outside quick mode are edited through the order they
        /// are bound to: a conversion-dependent position gets PositionEditDialog, any other
        /// position the modify screen on the selected order, and a non-position bound order (live,
        /// else history) the modify screen with zero offset.
        /// </summary>
        private void ApplyStopLossTakeProfit(bool isSLselected, bool isTPselected, bool isByGroup, bool isQuickSLTP, int tickOffset, PlacedFrom inModifyFromScreen, String focusedControl, bool usePointSize = false, double? pointSize = null)
        {
            var modifyFromScreen = inModifyFromScreen;
            // None is replaced with OrdersView so every editing screen opened below receives a
            // concrete origin.
            if (modifyFromScreen == PlacedFrom.None)
            {
                modifyFromScreen = PlacedFrom.OrdersView;
            }

            var _orders = new ArrayList();
            foreach (OrderRow item in SelectionState.SelectedItems)
            {
                // In quick mode stop and limit orders are left out; outside quick mode every
                // selected row is kept.
                if (!isQuickSLTP || (!item.Order.IsStopOrder() && !item.Order.IsLimitOrder()))
                {
                    _orders.Add(item);
                }
            }
            if (_orders?.Count > 0)
            {
                // Declined rows are collected first and removed after the loop, so the index-based
                // loop over _orders is not shifted by removals while it runs.
                var listToRemove = new ArrayList();
                for (int i = 0; i < _orders.Count; i++)
                {
                    if (DialogService.ConfirmAccount(((OrderRow)_orders[i]).GetCurrentAccount()) != DialogResult.Yes)
                    {
                        listToRemove.Add(_orders[i]);
                    }
                }
                for (int i = 0; i < listToRemove.Count; i++)
                {
                    _orders.Remove(listToRemove[i]);
                }

                // By-group mode keeps only positions, one per group id; with two positions in the
                // same group, the one later in the selection overwrites the earlier, and
                // non-position rows are dropped.
                if (isByGroup)
                {
                    var orderByGroupId = new Dictionary<long, OrderRow>();
                    foreach (OrderRow item in _orders)
                    {
                        if (item.Order != null && item.Order.IsPosition())
                        {
                            orderByGroupId[item.Order.GetGroupId()] = item;
                        }
                    }
                    // The list is rebuilt from the dictionary, so its order follows the
                    // dictionary's key enumeration, not the original selection.
                    _orders.Clear();
                    foreach (long l in orderByGroupId.Keys)
                    {
                        int key = (int) l;
                        _orders.Add(orderByGroupId[key]);
                    }
                }

                {
                    var filteruserles = new List<Order>();
                    foreach (OrderRow orderItem in _orders)
                    {
                        filteruserles.Add(orderItem.Order);
                    }
                    // One confirmation covers the whole batch; declining it returns before any
                    // editor opens.
                    if (isQuickSLTP)
                    {
                        if (!ModifyOrderScreen.ConfirmOffsetModification(filteruserles, isSLselected, isTPselected, tickOffset, usePointSize, pointSize))
                            return;
                    }

                    //adjusting all selected orders
                    foreach (OrderRow ordersItem in _orders)
                    {
                        var checkedAccount = new List<Account>();
                        checkedAccount.Add(ordersItem.Order.GetCurrentAccount());
                        // Orders without update rights are skipped without any message.
                        if (OrderService.GetInstance(ordersItem.Order).HaveUpdateRights)
                        {
                            // A BindTo of "-1" falls back to the order's own security, so
                            // instrumentId is the bound id when there is one.
                            var instrumentId = ordersItem.Order.BindTo != "-1" ? ordersItem.Order.BindTo : ordersItem.Order.GetSecurity();
                            // The bound-order path is taken only outside quick mode; quick mode
                            // always goes to the branch below.
                            if (((DataCacheBusinessObject)ordersItem.Order).FDataCache.GetOrdersCache().ContainsBoundOrder(ordersItem.Order) && !isQuickSLTP)
                            {
                                Order boundOrder = ((DataCacheBusinessObject)ordersItem.Order).FDataCache.GetOrdersCache().GetOrder(instrumentId);
                                if (boundOrder != null)
                                {
                                    IPosition position = boundOrder as IPosition;
                                    if (position != null)
                                    {
                                        // Because this branch is only reached when isQuickSLTP is
                                        // false, isByQuickSLTP is always false here; a stop order
                                        // leaves only stop-loss editable, any other order only
                                        // take-profit.
                                        if (((Order)position).IsConversionDependent())
                                        {
                                            PositionEditDialog.Show(new ClosePositionArgs()
                                            {
                                                position = position,
                                                fixedinstrView = true,
                                                canClose = PositionsPanel.CanClosePosition(position),
                                                owner = this,
                                                tickOffset = tickOffset,
                                                tpDisable = ordersItem.Order.IsStopOrder(),
                                                slDisable = !ordersItem.Order.IsStopOrder(),
                                                byGroup = isByGroup,
                                                isByQuickSLTP = isQuickSLTP,
                                                isQuickSLTP = false
                                            });
                                        }
                                        else
                                        {
                                            ModifyOrderScreen.ShowModifyScreen(ordersItem.Order, tickOffset, isSLselected, isTPselected, isByGroup,
                                                isQuickSLTP, focusedControl, modifyFromScreen);
                                        }
                                    }
                                    else
                                    {
                                        ModifyOrderScreen.ShowModifyScreen(boundOrder, 0, isSLselected, isTPselected, isByGroup,
                                            false, focusedControl, modifyFromScreen);
                                    }
                                }
                                else
                                {
                                    // When the bound order is not in the live cache the history
                                    // cache is tried; if it is missing there too, nothing opens
                                    // for this row.
                                    boundOrder = ((DataCacheBusinessObject)ordersItem.Order).FDataCache.GetOrdersCache().GetHistoryOrder(instrumentId);
                                    if (boundOrder != null)
                                    {
                                        ModifyOrderScreen.ShowModifyScreen(boundOrder, 0, isSLselected, isTPselected, isByGroup,
                                            false, focusedControl, modifyFromScreen);
                                    }
                                }
                            }
                            else
                            {
                                // Orders whose security type equals 10031 are skipped when
                                // instrumentId is anything other than "-1"; all others open the
                                // modify screen with the caller's offset and flags.
                                if (ordersItem.Order.GetSecurityType() != 10031 || instrumentId == "-1")
                                {
                                    ModifyOrderScreen.ShowModifyScreen(ordersItem.Order, tickOffset, isSLselected, isTPselected, isByGroup,
                                        isQuickSLTP, focusedControl, modifyFromScreen);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The menu item's Tag holds comma-separated group ids. For Tag "12,x,15", 12 and 15 are
        /// parsed and x is skipped; each group with a cached order keeps its first order as a
        /// representative, one confirmation lists "12,15", and each group is then cancelled through
        /// CancelGroupOrders. Exceptions are reported, not rethrown.
        /// </summary>
        private void CancelOrdersByGroupMenu(object sender, System.EventArgs e)
        {
            try
            {
                if (!(sender is ToolStripMenuItem && ((ToolStripMenuItem) sender).Tag is string))
                {
                    return;
                }

                // The group ids come from the Tag, yet a null selection still ends the action
                // here.
                if (SelectionState.SelectedItems == null)
                {
                    return;
                }

                var _ordersForGroup = new Dictionary<int, Order>();
                string ordersForGroup = (string) ((ToolStripMenuItem) sender).Tag;
                string[] strSplit = ordersForGroup.Split(new char[] {','});
                for (int i = 0; i < strSplit.Length; i++)
                {
                    int groupID = -1;
                    // Entries that are not integers are ignored, and a repeated id maps to the
                    // same dictionary key, so each group is cancelled once.
                    if (Int32.TryParse(strSplit[i], out groupID))
                    {
                        List<Order> orders = AppContext2.AppContext.CurrentUser().DataCacheController.GetOrdersCache()
                            .GetOrdersByGroupId(groupID, false);
                        if (orders.Count > 0 && orders[0] != null)
                        {
                            _ordersForGroup[groupID] = orders[0];
                        }
                    }
                }

                var dr = DialogResult.Yes;
                // AskGroupCancelConfirmation is passed by ref, so the dialog may change it for
                // later calls; when no group resolved, no dialog appears and dr stays Yes.
                if (Utils.AskGroupCancelConfirmation && _ordersForGroup.Count > 0)
                {
                    string groupIdsMess = "";
                    foreach (int groupId in _ordersForGroup.Keys)
                    {
                        groupIdsMess = groupIdsMess + groupId + ",";
                    }

                    groupIdsMess = groupIdsMess.TrimEnd(',');

                    dr = AdvancedMessageBox.ShowWithNextCheck(
                        Localizer.GetString("panel.orders.AreYouSureYouWantToCloseAllOrdersByGroupId") +
                        ":\n" + groupIdsMess + " ?"
                        , Localizer.GetString("panel.orders.ConfirmOrderCanceling"),
                        MessageBoxButtons.YesNo, ref Utils.AskGroupCancelConfirmation, AdvancedMessageBoxIcon.None, null, true, null);
                }

                if (dr != DialogResult.Yes)
                {
                    return;
                }

                foreach (int groupId in _ordersForGroup.Keys)
                {
                    Order order = _ordersForGroup[groupId];
                    // The representative order supplies both the data cache and the group id used
                    // for cancellation.
                    CancelGroupOrders(((DataCacheBusinessObject)order).FDataCache.GetDataCache(), order.GetGroupId());
                }
            }
            catch (Exception ex)
            {
                Utils.reportException(ex);
            }
        }

        /// <summary>
        /// When called off the UI thread it re-posts itself to the main control with BeginInvoke
        /// and returns; on the UI thread it shows the error box. With no current user or no main
        /// control the message is dropped.
        /// </summary>
        private static void ShowMessageOnUiThread(CallbackArgs parameter)
        {
            Control parent = AppContext2.AppContext.CurrentUser() != null ? ComboHelper.MainControl : null;
            if (parent != null)
            {
                if (parent.InvokeRequired)
                {
                    parent.BeginInvoke(new ResultCallback(ShowMessageOnUiThread), new object[] {parameter});
                    return;
                }

                // Message is passed through the localizer as a key; the title is the localized
                // "Confirmation".
                AdvancedMessageBox.ShowError(Localizer.GetString(parameter.Message), Localizer.GetString("Confirmation"));
            }
        }

        /// <summary>
        /// Reads the processor's message for the order's account and, when it contains "accepted"
        /// and success messages are enabled, shows a success notice. The account name comes from
        /// the message's account parameter, or from AccountId when that is empty, giving text like
        /// "... [account: A1]".
        /// </summary>
        private static void NotifyOrderCanceled(object obj)
        {
            Order o = (Order) obj;
            string m = ((DataCacheBusinessObject)o).FDataCache.GetMessageProcessor().GetMessage(o.GetCurrentAccount(), "");
            if (m != null && m.IndexOf("accepted") > 0 && Utils.ShowCancelConfirmation)
            {
                string accountName = MsgParser.MsgParseParam(m, "accepted", "account");
                if (accountName.Length == 0)
                {
                    accountName = o.GetCurrentAccount().AccountId;
                }

                accountName = "account: " + accountName;
                ShowMessageOnUiThread(new CallbackArgs(Localizer.GetString("Orders was canceled successfully") + " [" + accountName + "]", null, true));
            }
        }

        /// <summary>
        /// Collects selected rows that are not positions and whose account the user confirms,
        /// checks update rights for the whole batch, then executes them as market orders. The
        /// origin tag depends on sender: the string "ex" gives Positions_ExecuteAll, any other
        /// non-null sender OrdersView, null Unknown.
        /// </summary>
        public void CloseAllOrders(Object sender, EventArgs e)
        {
            ArrayList _orders = SelectionState.SelectedItems;
            var ordersForInstrument = new List<Order>();
            if (_orders != null)
            {
                for (int i = 0; i < _orders.Count; i++)
                {
                    OrderRow item = _orders[i] as OrderRow;
                    if (item != null && !item.Order.IsPosition() &&
                        DialogService.ConfirmAccount(item.GetCurrentAccount()) == DialogResult.Yes)
                    {
                        ordersForInstrument.Add(item.Order);
                    }
                }
            }

            // Rights are checked for the batch as one; if they are missing, no order is executed,
            // and an empty list still reaches this check.
            if (!OrderService.GetInstanceForOrders(ordersForInstrument.ToArray()).HaveUpdateRights)
            {
                return;
            }

            if (sender != null && sender as string == "ex")
            {
                ExecuteOrdersAsMarket(sender, new ArrayList(ordersForInstrument), PlacedFrom.Positions_ExecuteAll);
            }
            else if (sender != null)
            {
                ExecuteOrdersAsMarket(sender, new ArrayList(ordersForInstrument), PlacedFrom.OrdersView);
            }
            else
            {
                ExecuteOrdersAsMarket(sender, new ArrayList(ordersForInstrument), PlacedFrom.Unknown);
            }
        }

        /// <summary>
        /// Resolves each comma-separated group id in the menu item's Tag to the first cached order
        /// of that group and executes those orders as market. Empty entries are removed by the
        /// split; a non-numeric entry makes Convert.ToInt32 throw, which ends the whole action in
        /// the catch below.
        /// </summary>
        public void CloseOrdersFromMenu(Object sender, EventArgs e)
        {
            try
            {
                if (((ToolStripMenuItem) sender).Tag == null)
                {
                    return;
                }

                var ordersForInstrument = new List<Order>();
                string[] ordersForGroup = ((ToolStripMenuItem) sender).Tag.ToString()
                    .Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
                foreach (string groupId in ordersForGroup)
                {
                    List<Order> orders = AppContext2.AppContext.CurrentUser().DataCacheController.GetOrdersCache()
                        .GetOrdersByGroupId(Convert.ToInt32(groupId), false);
                    if (orders.Count > 0)
                    {
                        ordersForInstrument.Add(orders[0]);
                    }
                }

                if (ordersForInstrument.Count > 0)
                {
                    if (!OrderService.GetInstanceForOrders(ordersForInstrument.ToArray()).HaveUpdateRights)
                    {
                        return;
                    }

                    // The same sender-to-origin mapping as CloseAllOrders is applied here.
                    if (sender != null && sender as string == "ex")
                    {
                        ExecuteOrdersAsMarket(sender, new ArrayList(ordersForInstrument), PlacedFrom.Positions_ExecuteAll);
                    }
                    else if (sender != null)
                    {
                        ExecuteOrdersAsMarket(sender, new ArrayList(ordersForInstrument), PlacedFrom.OrdersView);
                    }
                    else
                    {
                        ExecuteOrdersAsMarket(sender, new ArrayList(ordersForInstrument), PlacedFrom.Unknown);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.reportException(ex);
            }
        }

        /// <summary>
        /// A null list is ignored. The question is asked only when sender is non-null and the
        /// setting is on, so a null sender executes without asking; Cancel stops the action. Any
        /// exception here is swallowed.
        /// </summary>
        public static void ExecuteOrdersAsMarket(object sender, ArrayList list, PlacedFrom placed_from = PlacedFrom.None)
        {
            try
            {
                if (list == null)
                {
                    return;
                }

                if (sender != null && Utils.AskExecuteAsMarketConfirmation &&
                    AdvancedMessageBox.ShowWithOptions(Localizer.GetString("panel.orders.menu.ExecuteAsMarket.question"),
                        Localizer.GetString("panel.orders.menu.ExecuteAsMarket"), MessageBoxButtons.OKCancel,
                        AdvancedMessageBoxIcon.Question, true, null, null, true) == DialogResult.Cancel)
                {
                    return;
                }

                // Placement runs on a pool thread so the UI is not blocked; the two-element array
                // is what the worker checks before reading the origin from index 1.
                ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(ExecuteOrdersAsMarketWorker),
                    new Object[] {list, placed_from});
            }
            catch
            {
                //ignored
            }
        }


        /// <summary>
        /// For each order in turn, builds a modify request with price type 10031, the order's
        /// position flag and no edit form, then places it. The price comes from the last valid
        /// quote: buy/sell code 10000 takes Ask, any other takes Bid; with no quote the price is
        /// not set.
        /// </summary>
        private static void ExecuteOrdersAsMarketWorker(Object parameters)
        {
            PlacedFrom placed_from = PlacedFrom.None;
            if (parameters is Object[] && ((Object[]) parameters).Length > 0)
            {
                if (((Object[]) parameters).Length == 2)
                {
                    placed_from = (PlacedFrom) ((Object[]) parameters)[1];
                }
                foreach (Order o in (ArrayList) ((Object[]) parameters)[0])
                {
                    ModifyRequestData op = new ModifyRequestData(o, placed_from);
                    Quote1Message q = o.GetInstrumentCache().GetLastValidQuote(10031);
                    if (q != null)
                    {
                        op.SetPrice((o.GetBuySell() == 10000 ? q.Ask : q.Bid));
                    }

                    op.SetPriceType(10031);
                    op.SetIsPosition(o.IsPosition());
                    op.SetShowEditForm(false);
                    // Every placement result is checked for an error before the next order is
                    // sent.
                    ShowRefusedOrderError(op.PlaceOrder());
                }
            }
        }

        /// <summary>
        /// Shows a refused-order message only when the result contains "error"; the content is the
        /// text Utils.SubstringFrom takes from "error". Invoke is synchronous, so the calling
        /// worker waits until the UI has handled it. Exceptions are swallowed.
        /// </summary>
        private static void ShowRefusedOrderError(string str)
        {
            try
            {
                if (!string.IsNullOrEmpty(str) && str.IndexOf("error") != -1)
                    MainForm.Instance.Invoke(new Action(() =>
                    {
                        List<ResourceMessage> messageHeading = new List<ResourceMessage>()
                        {
                            new ResourceMessage("panel.tooltiper.RefusedOrder")
                        };

                        List<ResourceMessage> content = new List<ResourceMessage>()
                        {
                            new ResourceMessage(Utils.SubstringFrom(str, "error"), MessageSeverity.Error, MessageOptions.None)
                        };
                        Utils.MessagesArrived(messageHeading, content);
                    }));
            }
            catch
            {
                //ignored
            }
        }

        /// <summary>
        /// The close dialog opens only once the current user's data cache has its DCache set.
        /// </summary>
        protected virtual void CancelAll_Click(object sender, System.EventArgs e)
        {
            if (AppContext2.AppContext.CurrentUser().DataCacheController.DCache != null)
            {
                ClosePositionsForm.ShowCloseDialog(true, null, null, null);
            }
        }


        /// <summary>
        /// Looks up the group's orders in the given cache and, when any exist, queues
        /// NotifyGroupCancelResult with that list; a null cache or an empty group does nothing.
        /// </summary>
        public static void CancelGroupOrders(DataCache2 mdc, long groupId)
        {
            try
            {
                if (mdc != null)
                {
                    var _orders = mdc.GetOrdersCache().GetOrdersByGroupId(groupId, false);
                    if (_orders.Count > 0)
                    {
                        ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(NotifyGroupCancelResult), _orders);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.reportException(ex);
            }
        }

        /// <summary>
        /// Sends one StopAllOrders request for the whole group, using the first order's group id
        /// and instrument. The result counts as success only when the reply contains "accepted"; an
        /// empty list sends nothing and keeps imok true.
        /// </summary>
        public static void NotifyGroupCancelResult(object obj)
        {
            try
            {
                var _orders = obj as List<Order>;
                if (_orders != null)
                {
                    bool imok = true;
                    if (_orders.Count > 0)
                    {
                        Order o = _orders[0];
                        string m = ((DataCacheBusinessObject)o).FDataCache.GetMessageProcessor().StopAllOrders(o.GetGroupId().ToString(), o.CurrentInstrument,
                            "", PlacedFrom.None);
                        if (m == null || m.IndexOf("accepted") == -1)
                        {
                            imok = false;
                        }
                    }

                    if (Utils.ShowCancelConfirmation && imok)
                    {
                        ShowMessageOnUiThread(new CallbackArgs(Localizer.GetString("Orders was canceled successfully"), null, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.reportException(ex);
            }
        }

        /// <summary>
        /// One OrderLinkRequest is constructed per selected row; the instance is not stored.
        /// </summary>
        public void OpenModifyForAllOrders(Object sender, EventArgs e)
        {
            foreach (OrderRow ovett in SelectionState.SelectedItems)
            {
                Order o = ovett.Order;
                new OrderLinkRequest(false, o, true, ((DataCacheBusinessObject)o).FDataCache, PlacedFrom.None, true);
            }
        }

        /// <summary>
        /// Uses the first active row: opens an order ticket, then links it to that order's
        /// instrument description and account login. With no active row the base behaviour runs
        /// instead.
        /// </summary>
        public override void showOrder(Object sender, EventArgs e)
        {
            OrderRow orderForShow = null;
            if (SelectionState != null && SelectionState.ActiveRows != null && SelectionState.ActiveRows.Count > 0)
            {
                orderForShow = (OrderRow) (object) SelectionState.ActiveRows[0].Item;
            }

            if (orderForShow != null)
            {
                Order o = orderForShow.Order;
                ApplicationPanel orderEntryControl =
                    PanelFactory.WindowManager.ShowOrderTicket(true, true, true, null, null);
                // The symbol is linked only when the order has an instrument; the account is
                // linked whenever a ticket was returned.
                if (orderEntryControl != null && o.CurrentInstrument != null)
                {
                    orderEntryControl.SymbolLinking_In(o.CurrentInstrument?.InstrumentDescription, null);
                }

                if (orderEntryControl != null)
                {
                    orderEntryControl.AccountLinking_In(o.GetCurrentAccount().AccountLogin, null);
                }
            }
            else
            {
                base.showOrder(sender, e);
            }
        }

        private void ToggleToolBar(object sender, System.EventArgs e)
        {
            ShowToolBar = !ShowToolBar;
        }

        private void ToggleDisplayFlag(object sender, System.EventArgs e)
        {
            // Flips group display on the selection state itself.
            SelectionState.ShowGroups = !SelectionState.ShowGroups;
        }

        /// <summary>
        /// With a selection, a hit on any area other than the footer returns early; a null hit or a
        /// footer hit links the first selected order's symbol.
        /// </summary>
        private void HandleGridMouseUp(object sender, MouseEventArgs e)
        {
            if (SelectionState != null && SelectionState.SelectedItems.Count > 0)
            {
                GridHitInfo item = SelectionState.HitTest(e.Location);
                if (item != null && item.Area != HitTestArea.Footer)
                {
                    return;
                }

                LinkSymbolOfFirstOrder();
            }
        }


        /// <summary>
        /// Sends the first selected row's instrument description out; when the row has no
        /// instrument cache, null is sent.
        /// </summary>
        private void LinkSymbolOfFirstOrder()
        {
            if (SelectionState.SelectedItems.Count == 0)
            {
                return;
            }

            OrderRow orderada = (OrderRow) SelectionState.SelectedItems[0];
            SymbolLinking_Out(orderada.Order.GetInstrumentCache()?.InstrumentDescription);
        }

        /// <summary>
        /// Lots display on the selection state is always turned off, whatever showLots is, while
        /// the base class still receives showLots.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            if (SelectionState != null)
            {
                SelectionState.SetUseLots(false);
            }

            base.UpdateSettings(showLots);
        }

        /// <summary>
        /// Keeps only enabled depth-0 rows with an order, so child rows are left out, and returns
        /// them sorted by OrderRecordComparer.
        /// </summary>
        private List<Order> GetSelectedOrders()
        {
            var ordersFromPanel = new List<Order>();
            foreach (TreeRow holder in SelectionState.SelectedRows)
            {
                OrderRow orderItem = holder.Item as OrderRow;
                if (orderItem != null
                    && orderItem.isEnabled
                    && orderItem.Node.isDepth0)
                {
                    Order ordertemp = orderItem.Order;
                    if (ordertemp != null)
                    {
                        ordersFromPanel.Add(ordertemp);
                    }
                }
            }

            ordersFromPanel.Sort(new OrderRecordComparer());
            return ordersFromPanel;
        }

        /// <summary>
        /// Exceptions from PopulateCore are reported with a panel tag instead of propagating to the
        /// caller.
        /// </summary>
        private void PopulateOrders()
        {
            try
            {
                PopulateCore();
            }
            catch (Exception ex)
            {
                Utils.reportException(ex, "OrdersPanel::Populate");
            }
        }
    }
}
