/*
 * Menu and button handlers for the orders table. They turn the selected rows into modify screens,
 * market executions or group cancellations. Selected rows from PositionStore are filtered by
 * account confirmation and trade allowance before anything opens or is sent. Executions and
 * cancellations are queued on ThreadPool2 workers (Closeit, CancelOrdersWorker), which send
 * requests and wait for replies. The workers then pass error or success text back to the UI thread
 * through the two ShowToolTipMessage overloads. The remaining members toggle table display flags,
 * push the selected instrument out through symbol linking, and collect order lists from the table
 * rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Accounts;
using App.Panels;
using Bindings2;
using CancelRequests;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using DateSelector;
using Instruments2;
using OrderEntry2;
using QuickTableControls;
using Resources;
using Screens;
using LorbeVik.Cache.Orders;
using LorbeVik.MessageBox;
using TableRow = QuickTableControls.TableRow;

using AccountFilter = Trading.Orders2.OrderFilter;
using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using ApplicationHost = Charting.UserSession;
using OrderComparer = TradeHistory.OrderComparer;
using SltpSelection = OrderEntry.QuickSlTpParams;
namespace Positions
{
    [ScreenName("OrdersPanel")]
    public partial class OrdersPanel : ApplicationPanelBase
    {
        /// <summary>
        /// Only a sender equal to sltpmTooltip asks populate to reduce the selection to one row per
        /// group id. Every other sender or event argument, null ones included, opens the per-order
        /// modify flow with the hot-button source.
        /// </summary>
        public void HandleSelectionChanged(object sender, EventArgs e)
        {
            if (sender == null && e == null)
            {
                populate(false, false, false, false, PlacedFrom.ORDERS_PANEL_HOT_BTN);
            }
            else if (sender == null && e == EventArgs.Empty)
            {
                populate(false, false, false, false, PlacedFrom.ORDERS_PANEL_HOT_BTN);
            }
            else if (sender == sltpmTooltip)
            {
                populate(false, false, false, true, PlacedFrom.ORDERS_PANEL_HOT_BTN);
            }
            else
            {
                populate(false, false, false, false, PlacedFrom.ORDERS_PANEL_HOT_BTN);
            }
        }
        /// <summary>
        /// Forwards with isQuickSLTP false and offset 0, so the quick SL/TP confirmation and the
        /// skipping of SL/TP rows never apply on this path.
        /// </summary>
        private void populate(bool isSLselected, bool isTPselected, bool isProductTypeQtySelected, bool isByGroup, PlacedFrom ModifyFromScreen, string focusedControl = null)
        {
            populate(isSLselected, isTPselected, isProductTypeQtySelected, isByGroup, false, 0, ModifyFromScreen, focusedControl);
        }

        /// <summary>
        /// Opens modify screens for the selected rows. The selection is filtered by account,
        /// optionally reduced to one row per group, confirmed as a batch in quick SL/TP mode, and
        /// then handled row by row. SL/TP rows are routed to their parent position or order. Other
        /// rows open their own modify screen.
        /// </summary>
        private void populate(bool isSLselected, bool isTPselected, bool isProductTypeQtySelected, bool isByGroup, bool isQuickSLTP, double offset, PlacedFrom inModifyFromScreen, string focusedControl)
        {
            // PlacedFrom.OTHER is replaced with the hot-button source, so every screen opened here
            // reports a specific origin.
            PlacedFrom ModifyFromScreen = inModifyFromScreen == PlacedFrom.OTHER ? PlacedFrom.ORDERS_PANEL_HOT_BTN : inModifyFromScreen;
            ArrayList selectedRows = new ArrayList();
            // In quick SL/TP mode, rows that are themselves SL or TP orders are dropped, so the
            // offset is applied only through their parent orders.
            foreach (OrderTableModel r in PositionStore.SelectedRows)
            {
                if (isQuickSLTP && (r.CurrentOrder.IsSLOrder || r.CurrentOrder.IsTPOrder))
                {
                    continue;
                }
                selectedRows.Add(r);
            }
            // selectedRows was just created, so only the count matters: an empty selection does
            // nothing.
            if (selectedRows != null && selectedRows.Count > 0)
            {
                ArrayList arrayList = new ArrayList();
                List<OrderTypes.PositionBase> nList; // the orders whose SL/TP the quick change confirms (ConfirmSltpChange takes BaseOrderPosition)
                // Rows whose account fails ConfirmForeignAccount are collected first and removed
                // in a second loop. Removing them inside this forward index loop would shift the
                // list and skip the row after each removal.
                for (int j = 0; j < selectedRows.Count; j++)
                {
                    if (!AccountFilter.ConfirmForeignAccount(((OrderTableModel)selectedRows[j]).GetCurrentAccount()))
                    {
                        arrayList.Add(selectedRows[j]);
                    }
                }
                for (int k = 0; k < arrayList.Count; k++)
                {
                    selectedRows.Remove(arrayList[k]);
                }


                // Keys rows by group id, so a later row overwrites an earlier one with the same
                // id, and rows without a group id are dropped. Example: rows A (group 5), B (group
                // 5) and C (no group) leave only B.
                if (isByGroup)
                {
                    Dictionary<long, OrderTableModel> orders = new Dictionary<long, OrderTableModel>();
                    foreach (OrderTableModel row in selectedRows)
                    {
                        if (row.CurrentOrder != null && row.CurrentOrder.HasGroupId())
                        {
                            orders[row.CurrentOrder.GetGroupId()] = row;
                        }
                    }
                    selectedRows.Clear();
                    foreach (long groupId in orders.Keys)
                    {
                        long id = groupId;
                        selectedRows.Add(orders[(long)id]);
                    }
                }

                // nList holds the orders of the rows that survived the account and group filters,
                // in the same order.
                nList = new List<OrderTypes.PositionBase>();
                foreach (OrderTableModel row in selectedRows)
                {
                    nList.Add(row.CurrentOrder);
                }

                // The whole list goes to ConfirmSltpChange at once, so one answer covers every
                // row. Declining returns before any screen opens.
                if (isQuickSLTP && !ModifyOrderScreen.ConfirmSltpChange(nList, isSLselected, isTPselected, offset))
                {
                    return;
                }

                foreach (OrderTableModel row in selectedRows)
                {
                    // Rows whose order fails CheckOrderModify are skipped without any message.
                    if (TradeHistory.TradeAllowance.CheckOrderModify(row.CurrentOrder).IsAllowed)
                    {
                        // The id the order is bound to ("-1" = bound to none) keys the lookups
                        // below; an unbound order falls back to its position's id. The same "-1"
                        // test decides the type 10031 skip below.
                        String Status = row.CurrentOrder.GetBindToId() == "-1" ? row.CurrentOrder.GetPositionId() : row.CurrentOrder.GetBindToId();
                        // Outside quick mode, an SL or TP order is edited through what it is
                        // attached to: first a position found by Status, otherwise an order found
                        // by the same id.
                        if (row.CurrentOrder.DataCache.OpenOrdersCache.IsSlOrTpOrder(row.CurrentOrder) && !isQuickSLTP)
                        {
                            OrderTypes.Position2 m = row.CurrentOrder.DataCache.OpenOrdersCache.FindPosition(Status);
                            if (m != null)
                            {
                                // When the position's instrument is blocked for its account, the
                                // position action is not dispatched and the SL/TP order's own
                                // modify screen opens instead.
                                if (!TradeHistory.TradeAllowance.IsInstrumentBlocked(m.Instrument, m.GetAccount()))
                                {
                                    // The SltpSelection marks SL when the row is an SL order, and
                                    // TP otherwise. The position action is dispatched without a
                                    // dialog.
                                    ActionDispatcher.Dispatch(new PositionActionArgs
                                    {
                                        Position = m,
                                        IsModify = true,
                                        CanClose = PositionsPanel.CanClosePosition(m),
                                        Owner = this,
                                        Offset = offset,
                                        ByGroup = isByGroup,
                                        SltpSelection = new SltpSelection(isQuickSLTP, row.CurrentOrder.IsSLOrder, !row.CurrentOrder.IsSLOrder),
                                        ShowDialog = false,
                                        ProductTypeQtySelected = isProductTypeQtySelected
                                    });
                                }
                                else
                                {
                                    ModifyOrderScreen.OpenModifyScreen(row.CurrentOrder, offset, isSLselected, isTPselected, isByGroup, isQuickSLTP, focusedControl, ModifyFromScreen);
                                }
                            }
                            else
                            {

                                // With no position for Status, the order with that id is opened
                                // with offset 0 and quick mode off. If neither is found, the row
                                // opens nothing.
                                OrderTypes.ProtectiveOrder cmd = row.CurrentOrder.DataCache.OpenOrdersCache.FindOrder(Status);
                                if (cmd != null)
                                {
                                    ModifyOrderScreen.OpenModifyScreen(cmd, 0, isSLselected, isTPselected, isByGroup, false, focusedControl, ModifyFromScreen);
                                }
                            }
                            // Keeps SL/TP rows away from the general OpenModifyScreen call below.
                            continue;


                        }

                        // Status equals "-1" only when the bound id and the position id are both
                        // "-1". An order of type 10031 therefore opens a screen only in that case.
                        if (row.CurrentOrder.GetOrderType() == 10031 && Status != "-1")
                        {
                            continue;
                        }
                        // All other allowed rows open their own modify screen with the caller's
                        // SL/TP flags, offset and focus.
                        ModifyOrderScreen.OpenModifyScreen(row.CurrentOrder, offset, isSLselected, isTPselected, isByGroup, isQuickSLTP, focusedControl, ModifyFromScreen);
                    }
                }
            }
        }

        /// <summary>
        /// The menu item's Tag is a comma-separated list of group ids. Each id that parses and
        /// whose group has a non-null first order in the session trading cache is kept once,
        /// because of the dictionary key. Example: the Tag "12,x,12,40" yields keys 12 and 40 if
        /// both groups have orders.
        /// </summary>
        private void CloseGroup(object sender, EventArgs e)
        {
            try
            {
                if ((sender is ToolStripMenuItem) == false || (((ToolStripMenuItem)sender).Tag is String) == false)
                {
                    return;
                }
                // SelectedRows only gates the action; the groups themselves come from the Tag.
                if (PositionStore.SelectedRows != null)
                {
                    Dictionary<int, OrderTypes.ProtectiveOrder> execs = new Dictionary<int, OrderTypes.ProtectiveOrder>();
                    String[] ids = ((String)((ToolStripMenuItem)sender).Tag).Split(',');
                    for (int i = 0; i < ids.Length; i++)
                    {
                        int id = -1;
                        if (int.TryParse(ids[i], out id))
                        {
                            var possibleOrders = global::Charting.UserSession.Current.GetTradingCache().GetGroupOrders(id);
                            if (possibleOrders.Count > 0 && possibleOrders[0] != null)
                            {
                                execs[id] = possibleOrders[0];
                            }
                        }
                    }
                    // confirm starts as Yes, so the groups are cancelled without a prompt when
                    // confirmation is off. With no groups, the final loop simply does nothing.
                    DialogResult confirm = DialogResult.Yes;
                    if (Utils.ConfirmOrderCanceling && execs.Count > 0)
                    {
                        // Builds the id list for the dialog, for example "12,40" after the
                        // trailing comma is trimmed.
                        string orderIds = "";
                        foreach (int orderId in execs.Keys)
                        {
                            orderIds += orderId.ToString() + ",";
                        }
                        orderIds = orderIds.TrimEnd(',');
                        String message, title;
                        message = Charting.Localization2.Translate("panel.orders.AreYouSureYouWantToCloseAllOrdersByGroupId") + "?";
                        title = Charting.Localization2.Translate("panel.orders.ConfirmOrderCanceling");
                        ConfirmationParams<OrderConfirmationParameter> paramcontainer = new ConfirmationParams<OrderConfirmationParameter>();
                        paramcontainer.SetDictParameterText(new SortedDictionary<OrderConfirmationParameter, string>()
                        {
                             { OrderConfirmationParameter.OrderId,orderIds }

                        });

                        // Utils.ConfirmOrderCanceling is passed by reference, so the dialog can
                        // change the setting that controls later prompts.
                        confirm = ConfirmationDialog<OrderConfirmationParameter>.ShowConfirmation(paramcontainer, message, title, MessageBoxButtons.YesNo, ref Utils.ConfirmOrderCanceling, null, null, true, "", AdvancedMessageBoxIcon.Question, "");
                    }

                    if (confirm != DialogResult.Yes)
                    {
                        return;
                    }

                    // Each group is cancelled through its first order's own DataCache and group
                    // id, and each call queues a separate worker.
                    foreach (int id in execs.Keys)
                    {
                        var orderRequest = execs[id];
                        CancelGroupOrders(orderRequest.DataCache, orderRequest.GetGroupId());
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the menu action ends quietly.
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Shows parameter.Message, translated, in an error dialog titled with the translated
        /// "Confirmation". Off the UI thread it re-posts itself with BeginInvoke, so the calling
        /// worker does not wait. Without an AppContext or UI control nothing is shown.
        /// </summary>
        private static void ShowToolTipMessage(CloseRequest parameter)
        {
            System.Windows.Forms.Control c = Charting.AppContext.Instance != null ? ComboBoxHelper.UiThreadControl : null;
            if (c != null)
            {
                if (c.InvokeRequired)
                {
                    c.BeginInvoke(new CloseCallback(ShowToolTipMessage), new Object[] { parameter });
                }
                else
                {
                    AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate(parameter.Message), Charting.Localization2.Translate("Confirmation"));
                }
            }
        }

        /// <summary>
        /// Collects the selected rows whose order has no group id and whose account passes
        /// ConfirmForeignAccount. Non-order rows are ignored.
        /// </summary>
        public void ExecuteAllOrders(object sender, EventArgs e)
        {
            List<OrderTypes.ProtectiveOrder> Sls = new List<OrderTypes.ProtectiveOrder>();
            ArrayList SlsP = PositionStore.SelectedRows;
            if (SlsP != null)
            {

                for (int i = 0; i < SlsP.Count; i++)
                {
                    OrderTableModel row = SlsP[i] as OrderTableModel;
                    if (row != null)
                    {
                        if (!row.CurrentOrder.HasGroupId() && AccountFilter.ConfirmForeignAccount(row.GetCurrentAccount()))
                        {
                            Sls.Add(row.CurrentOrder);
                        }

                    }
                }
            }
            // Execution continues only when CheckOrdersModify reports IsBlocked as true; otherwise
            // the method returns without sending anything.
            if (!TradeHistory.TradeAllowance.CheckOrdersModify(Sls.ToArray()).IsBlocked)
            {
                return;
            }
            // Every branch makes the same call. A null sender reaches ExecuteAsMarket as null, and
            // that suppresses its confirmation prompt.
            if (sender != null && (sender as String) == "ex")
            {
                ExecuteAsMarket(sender, new ArrayList(Sls), PlacedFrom.ORDERS_PANEL_HOT_BTN, true);
            }
            else if (sender != null)
            {
                ExecuteAsMarket(sender, new ArrayList(Sls), PlacedFrom.ORDERS_PANEL_HOT_BTN, true);
            }
            else
            {
                ExecuteAsMarket(sender, new ArrayList(Sls), PlacedFrom.ORDERS_PANEL_HOT_BTN, true);
            }

        }

        /// <summary>
        /// The menu item's Tag lists group ids separated by commas, with empty entries removed. The
        /// first order of each group is taken. Duplicate ids are not merged, so "5,5" adds group
        /// 5's first order twice.
        /// </summary>
        public void ExecuteSelectedOrders(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a ToolStripMenuItem throws here, and the exception is
                // caught and logged below.
                if (((ToolStripMenuItem)sender).Tag == null)
                {
                    return;
                }
                List<OrderTypes.ProtectiveOrder> execs = new List<OrderTypes.ProtectiveOrder>();

                foreach (string id in ((ToolStripMenuItem)sender).Tag.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Convert.ToInt32 throws on a non-numeric id, so one bad entry aborts the
                    // whole action through the catch.
                    List<OrderTypes.ProtectiveOrder> possibleOrders = global::Charting.UserSession.Current.GetTradingCache().GetGroupOrders(Convert.ToInt32(id));
                    if (possibleOrders.Count > 0)
                    {
                        execs.Add(possibleOrders[0]);
                    }

                }
                if (execs.Count > 0)
                {
                    // Same rule as ExecuteAllOrders: the orders are sent only when the allowance
                    // check reports IsBlocked.
                    if (!TradeHistory.TradeAllowance.CheckOrdersModify(execs.ToArray()).IsBlocked)
                    {
                        return;
                    }
                    if (sender != null && (sender as String) == "ex")
                    {
                        ExecuteAsMarket(sender, new ArrayList(execs), PlacedFrom.ORDERS_PANEL_HOT_BTN, true);

                    }
                    else if (sender != null)
                    {
                        ExecuteAsMarket(sender, new ArrayList(execs), PlacedFrom.ORDERS_PANEL_HOT_BTN, true);
                    }
                    else
                    {
                        ExecuteAsMarket(sender, new ArrayList(execs), PlacedFrom.ORDERS_PANEL_HOT_BTN, true);
                    }
                }
            }
            catch (Exception exception)
            {
                Utils.LogException(exception);
            }
        }

        /// <summary>
        /// A null list does nothing. The prompt appears only when showConfirm is set, sender is
        /// non-null, InstantClosingConfirmOrders is on, and ShowYesNoMessage actually asks. Any
        /// exception, including one from the dialog, is swallowed without logging.
        /// </summary>
        public static void ExecuteAsMarket(object sender, ArrayList list, PlacedFrom placed_from = PlacedFrom.OTHER, bool showConfirm = true)
        {
            try
            {
                if (list == null)
                {
                    return;
                }

                if (showConfirm && sender != null && Utils.InstantClosingConfirmOrders && ShowYesNoMessage(Charting.Localization2.Translate("panel.orders.menu.ExecuteAsMarket.question"), Charting.Localization2.Translate("panel.orders.menu.ExecuteAsMarket")) != DialogResult.Yes)
                {
                    return;
                }
                // The two-element array carries the list and its source, which is the form Closeit
                // reads placed_from from.
                ThreadPool2.QueueUserWorkItem(new WaitCallback(Closeit), new object[] { list, placed_from });
            }
            catch
            {
            }
        }

        /// <summary>
        /// When ConfirmOnExecuteAtMarket is off, it returns Yes without showing anything. The
        /// setting is passed by reference, so the dialog can turn further prompts off.
        /// </summary>
        public static DialogResult ShowYesNoMessage(String message, String caption)
        {
            if (!Utils.ConfirmOnExecuteAtMarket)
            {
                return DialogResult.Yes;
            }

            return AdvancedMessageBox.ShowMessage(message, caption, MessageBoxButtons.YesNo,
                                        ref Utils.ConfirmOnExecuteAtMarket, AdvancedMessageBoxIcon.Question, null, true);
        }

        /// <summary>
        /// Runs on a ThreadPool2 worker. Orders are sent one at a time, and SendAndWaitForResponse
        /// blocks, so each request waits for the reply to the previous one.
        /// </summary>
        private static void Closeit(object parameters)
        {
            PlacedFrom placed_from = PlacedFrom.OTHER;

            Object[] args = parameters as Object[];

            if (args != null && args.Length != 0)
            {
                // The source screen is read only from a two-element array. Any other length sends
                // the requests as PlacedFrom.OTHER.
                if (args.Length == 2)
                {
                    placed_from = (PlacedFrom)args[1];
                }

                foreach (OrderTypes.ProtectiveOrder execution in (ArrayList)args[0])
                {
                    OrderModifyRequest execCloseReq = new OrderModifyRequest(execution, placed_from);
                    // When a quote is found, the limit price is Ask if the order's side equals
                    // 10000 and Bid otherwise. Without a quote the request keeps the limit price
                    // it was built with.
                    Quote1Message lastQuote = execution.GetInstrument().GetLastValidQuote(10031);
                    if (lastQuote != null)
                    {
                        execCloseReq.LimitPrice = execution.GetSide() == 10000 ? lastQuote.Ask : lastQuote.Bid;
                    }
                    execCloseReq.SetPriceAdjustmentMethod(10031);
                    // The request is marked by-group exactly when the order has a group id, and
                    // market-if-touched is switched off.
                    execCloseReq.SetByGroup(execution.HasGroupId());
                    execCloseReq.SetMarketIfTouched(false);

                    String str = execCloseReq.SendAndWaitForResponse();
                    // Each reply goes to the string overload, which shows only replies containing
                    // "error". Successful executions show nothing.
                    ShowToolTipMessage(str);
                }
            }

        }

        /// <summary>
        /// Null, empty or error-free replies are ignored. For an error reply, the message is pulled
        /// out with ExtractMessage and shown in red under the refused-order header. Invoke blocks
        /// the worker until the UI thread has run the lambda. Exceptions are swallowed.
        /// </summary>
        private static void ShowToolTipMessage(String str)
        {
            try
            {
                if (!string.IsNullOrEmpty(str))
                {
                    if (str.IndexOf("error") != -1)
                    {
                        MainForm.Instance.Invoke((Action)(() =>
                        {

                            List<TooltipCell> header = new List<TooltipCell>
                                        {
                                            new TooltipCell("panel.tooltiper.RefusedOrder")
                                        };

                            List<TooltipCell> row = new List<TooltipCell>
                                        {
                                            new TooltipCell(Utils.ExtractMessage(str,"error"), TooltipTextColor.Red, TooltipTextAlignment.Left)
                                        };

                            Utils.ShowToolTipWindow.Invoke(header, row);
                        } ));
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Opens the close-all-positions form, and only when the session has a DCache.
        /// </summary>
        protected virtual void CancelAll_Click(object sender, EventArgs e)
        {
            if (global::Charting.UserSession.Current.DCache != null)
            {
                ClosePositionsForm.ShowCloseAllPositions(true, null, null, null);
            }
        }

        /// <summary>
        /// A null cache or a group with no open orders queues nothing. Otherwise the group's order
        /// list is handed to CancelOrdersWorker on a pool thread.
        /// </summary>
        public static void CancelGroupOrders(DataCache2 mdc, long groupId)
        {
            try
            {
                if (mdc != null)
                {
                    List<OrderTypes.ProtectiveOrder> execs = mdc.OpenOrdersCache.GetGroupOrders(groupId);
                    if (execs.Count > 0)
                    {
                        ThreadPool2.QueueUserWorkItem(new WaitCallback(CancelOrdersWorker), execs);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Sends one cancel request for the whole group, built from the first order's group id and
        /// instrument. Success means a reply message containing "accepted"; a null message counts
        /// as failure. An empty list sends nothing, yet leaves istrue set for the notification
        /// check.
        /// </summary>
        public static void CancelOrdersWorker(Object obj)
        {
            try
            {
                List<OrderTypes.ProtectiveOrder> orders = obj as List<OrderTypes.ProtectiveOrder>;
                if (orders != null)
                {

                    bool istrue = true;
                    if (orders.Count > 0)
                    {
                        OrderTypes.ProtectiveOrder order = orders[0];
                        var rsp = CancelRequestFactory.Create(null, null, null, PlacedFrom.ORDERS_PANEL_HOT_BTN);
                        rsp.SetBusinessEntity(order.GetGroupId().ToString());
                        rsp.SetInstrument(order.GetInstrument());
                        rsp.SetInstrumentDescription(order.GetInstrument().InstrumentDescription);
                        string response = order.DataCache.GetRequestCache().Send(rsp).Message;
                        if (response == null || response.IndexOf("accepted") == -1)
                        {
                            istrue = false;
                        }
                    }
                    if (Utils.NotifySuccessfulCancellation && istrue)
                    {
                        // Goes through the CloseRequest overload, so the success text appears in
                        // that overload's dialog, marshalled to the UI thread.
                        ShowToolTipMessage(new CloseRequest(Charting.Localization2.Translate("Orders was canceled successfully"), null, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// With a selection, opens order entry linked to the first selected row's instrument and
        /// accounts. With no selection, the base behaviour runs.
        /// </summary>
        public override void showOrder(object sender, EventArgs e)
        {
            OrderTableModel selectedRow = null;
            if (PositionStore != null && PositionStore.SelectedRows != null && PositionStore.SelectedRows.Count > 0)
            {
                selectedRow = (OrderTableModel)PositionStore.SelectedTableRows[0].Item;
            }

            if (selectedRow != null)
            {
                OrderTypes.ProtectiveOrder order_In = selectedRow.CurrentOrder;
                var p = AccessControl.Instance.OpenOrderEntry(true, true, true, null, null, false);
                // The symbol link is skipped when the order has no instrument; the account link is
                // always applied.
                if (order_In.Instrument != null)
                    p.SymbolLinking_In(order_In.Instrument?.InstrumentDescription, null);
                p.AccountLinking_In(order_In.GetAccount().ToList(), null);
            }
            else
            {
                base.showOrder(sender, e);
            }
        }

        private void OnShowToolBarClick(object sender, EventArgs e)
        {
            // Flips the toolbar's visibility on each click.
            ShowToolBar = !ShowToolBar;
        }

        private void miOrdersViewTotals_Click(object sender, EventArgs e)
        {
            // Flips the totals row of the table on each click.
            PositionStore.ShowTotals = !PositionStore.ShowTotals;
        }

        private void OnShowAccountClick(object sender, EventArgs e)
        {
            // Flips whether child accounts are shown in the table on each click.
            PositionStore.IsShowChildAccount = !PositionStore.IsShowChildAccount;
        }

        /// <summary>
        /// With a selection, moving over a cell pushes the first selected row's instrument out on
        /// every mouse move. A null hit-test result is treated like a cell; other areas do nothing.
        /// </summary>
        private void OnMouseMoveOrders(object sender, MouseEventArgs e)
        {
            if (PositionStore != null && PositionStore.SelectedRows.Count > 0)
            {
                HitTestInfo2 hitTestResult = PositionStore.HitTest(e.Location);
                if (hitTestResult != null && hitTestResult.Area != HitArea.Cell)
                {
                    return;
                }
                SyncToInstrument();
            }
        }

        private void SyncToInstrument()
        {
            if (PositionStore.SelectedRows.Count == 0) return;

            OrderTableModel selectedRow = (OrderTableModel)PositionStore.SelectedRows[0];
            // A null instrument sends a null description out through SymbolLinking_Out.
            SymbolLinking_Out(selectedRow.CurrentOrder.GetInstrument()?.InstrumentDescription);
        }

        public override void UpdateSettings(bool showLots)
        {
            if (PositionStore != null)
            {
                // Marks the store as not populated before the base class applies the new lot
                // setting.
                PositionStore.SetPopulated(false);
            }

            base.UpdateSettings(showLots);
        }

        /// <summary>
        /// The orders the table lists after its filters (the rows shown), in row order; the
        /// cancel buttons act on them.
        /// </summary>
        private List<OrderTypes.ProtectiveOrder> GetFilterList()
        {
            // Hidden rows and rows without an order model or current order are left out.
            List<OrderTypes.ProtectiveOrder> orders = new List<OrderTypes.ProtectiveOrder>();
            foreach (TableRow row in PositionStore.Rows)
            {
                OrderTableModel model = row.Item as OrderTableModel;
                if (row.Visible && model != null && model.CurrentOrder != null)
                {
                    orders.Add(model.CurrentOrder);
                }
            }
            return orders;
        }

        /// <summary>The active orders of the cache, whether the table shows them or not.</summary>
        private List<OrderTypes.ProtectiveOrder> GetAllOrders()
        {
            return GetOrdersList(true);
        }

        /// <summary>
        /// Takes child rows whose model has children and whose row is expanded. The result is
        /// sorted with OrderComparer, so its order does not follow the table order.
        /// </summary>
        private List<OrderTypes.ProtectiveOrder> GetExpandedOrders()
        {
            List<OrderTypes.ProtectiveOrder> expandedOrders = new List<OrderTypes.ProtectiveOrder>();
            foreach (TableRow row in PositionStore.ChildRows)
            {
                var oBO = row.Item as OrderTableModel;
                if (oBO != null && oBO.HasChildren && oBO.Row.IsExpanded)
                {
                    OrderTypes.ProtectiveOrder order = oBO.CurrentOrder;
                    if (order != null)
                    {
                        expandedOrders.Add(order);
                    }
                }
            }
            expandedOrders.Sort(new OrderComparer());
            return expandedOrders;
        }

        private void OnRefreshConnectedOrders(OrderTypes.ProtectiveOrder order)
        {
            // Builds an item for the order with the current application settings, gets its row
            // from the store, and fills that row.
            TableRow row = PositionStore.GetOrCreateRow(CreateOrderItem(null, order, global::Charting.AppContext.Instance.GetSettings()));
            PopulateRow(row);
        }

        /// <summary>
        /// Errors from PopulateInternal are logged under the "OrdersPanel::Populate" tag and not
        /// rethrown, so a failed load leaves the table as it was.
        /// </summary>
        private void LoadOrders()
        {
            try
            {
                PopulateInternal();
            }
            catch (Exception e)
            {
                Utils.LogException(e, "OrdersPanel::Populate");
            }
        }
    }
}
