/*
 * Implements the orders panel's order actions. It saves and restores the checked state of the
 * panel's menu items through its property list. It collects the orders behind the selected grid
 * rows and sends modify requests that either bind two orders to each other or set their link to
 * "-1". It fills the grid from the order cache on a background task that a newer run can cancel.
 * It sends double-clicks and menu clicks to the modify or cancel dialogs. The main shared state is
 * gridView.ActiveRows, m_PlacedFrom, CTS_BackgroundRowsProcessing and populateRunning, and
 * populate leads to PopulateByTimer, then PopulateOrders, then ResetBackgroundProcessing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AccountDetails;
using App.ModifyOrders;
using BasketPanel;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
namespace Positions
{
    [PanelName("OrdersPanel")]
    public partial class OrdersPanel : ChartPanelBase
    {
        /// <summary>
        /// Counts the non-null orders whose IsFilled is false. singleOrderID ends up holding the id
        /// of the last such order, so it names the single open order only when the count is 1, and
        /// stays null when the count is 0. For example, [filled A, null, open B, open C] gives 2,
        /// with C's id.
        /// </summary>
        private int CountActiveOrders(List<Orders2.Order2> ordersArray, out string singleOrderID)
        {
            int active_orders_num = 0;
            singleOrderID = null;
            for (int i = 0; i < ordersArray.Count; i++)
            {
                Orders2.Order2 curOrder = ordersArray[i];

                if (curOrder != null)
                {
                    if (!curOrder.IsFilled())
                    {
                        active_orders_num++;
                        singleOrderID = curOrder.GetOrderId();
                    }
                }
            }

            return active_orders_num;
        }

        /// <summary>
        /// Restores menu check states from a saved property list, using the same keys that the
        /// Properties getter writes, and then hands the full list to the base class.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            // When SL/TP is not allowed, any saved show_sl_tp entry is ignored. The value is
            // applied only if it is really a bool, so any other value leaves the item as it is.
            if (Global.FeatureFlags.IsFunctionAllowed("FUNCTION_SLTP", null))
            {
                try
                {
                    object obj = Globals.OrderParam.FindValue(properties, "show_sl_tp");

                    ToolStripMenuItem item = GetMenuCommandById("panel.orders.menu.Show_SL/TP");

                    if (obj != null && item != null && obj is bool)
                    {
                        item.Checked = (bool)obj;
                    }
                }
                catch (Exception)
                {
                }
            }

            // One try covers every cancel and modify item. An entry whose value is not a bool
            // throws at the cast and leaves the items after it unchanged. An item with no entry
            // keeps its current state.
            try
            {
                Globals.OrderParam prop = Globals.OrderParam.Find(properties, "CancelAllButtonMI");

                if (prop != null)
                {
                    CancelAllButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "CancelBuyButtonMI");

                if (prop != null)
                {
                    CancelBuyButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "CancelSellButtonMI");

                if (prop != null)
                {
                    CancelSellButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "CancelStopsButtonMI");

                if (prop != null)
                {
                    CancelStopsButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "CancelLimitsButtonMI");

                if (prop != null)
                {
                    CancelLimitsButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "CancelDayButtonMI");

                if (prop != null)
                {
                    CancelDayButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "CancelGTCButtonMI");

                if (prop != null)
                {
                    CancelGTCButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "CancelSelectedButtonMI");

                if (prop != null)
                {
                    CancelSelectedButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "CancelByInstrumentButtonMI");

                if (prop != null)
                {
                    CancelByInstrumentButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "ModifyOrderButtonMI");

                if (prop != null)
                {
                    ModifyOrderButtonMI.Checked = (bool)prop.GetValue();
                }

                prop = Globals.OrderParam.Find(properties, "AsMarketButtonMI");

                if (prop != null)
                {
                    AsMarketButtonMI.Checked = (bool)prop.GetValue();
                }
            }
            catch { }

            // Runs after the menu restores and whatever they throw, because both try blocks catch
            // their exceptions.
            base.callBack(properties);
        }

        /// <summary>
        /// The getter adds this panel's entries after the base entries. Restoring those values does
        /// not go through the setter; it goes through callBack.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;

                // Stays false when SL/TP is not allowed or the menu item is missing, so a saved
                // layout then records the option as unchecked.
                bool show_sl_tp = false;

                if (Global.FeatureFlags.IsFunctionAllowed("FUNCTION_SLTP", null))
                {
                    ToolStripMenuItem item = GetMenuCommandById("panel.orders.menu.Show_SL/TP");

                    if (item != null)
                    {
                        show_sl_tp = item.Checked;
                    }
                }

                // Every entry is written on every read, so callBack always finds each of these
                // keys in a list produced here.
                properties.Add(new Globals.OrderParam("show_sl_tp", show_sl_tp, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("CancelAllButtonMI", CancelAllButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("CancelBuyButtonMI", CancelBuyButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("CancelSellButtonMI", CancelSellButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("CancelStopsButtonMI", CancelStopsButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("CancelLimitsButtonMI", CancelLimitsButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("CancelDayButtonMI", CancelDayButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("CancelGTCButtonMI", CancelGTCButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("CancelSelectedButtonMI", CancelSelectedButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("CancelByInstrumentButtonMI", CancelByInstrumentButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("ModifyOrderButtonMI", ModifyOrderButtonMI.Checked, 4, "property.hidden"));
                properties.Add(new Globals.OrderParam("AsMarketButtonMI", AsMarketButtonMI.Checked, 4, "property.hidden"));
                return properties;
            }

            // Passes the list on to the base class only; the menu items are not touched here.
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Sends a modify for the selected orders, reporting back through OnOrderNotification. Each
        /// active row is cast to OrderRow, so a row of any other type throws, and the empty catch
        /// ends the handler before any request is sent.
        /// </summary>
        public void ModifySelectedOrdersClick(object sender, EventArgs e)
        {
            try
            {
                ArrayList r = gridView.ActiveRows;

                if (r.Count == 0)
                {
                    return;
                }

                List<Orders2.Order2> ordersArray = new List<Orders2.Order2>();

                for (int i = 0; i < r.Count; i++)
                {
                    ordersArray.Add(((OrderRow)r[i]).Order);
                }

                ModifyOrdersWithLinks(ordersArray, new OrderCallback(OnOrderNotification));
            }
            catch { }
        }

        /// <summary>
        /// Static so other panels can call it with their own callback. The first order's account
        /// decides which permission branch runs.
        /// </summary>
        public static void ModifyOrdersWithLinks(List<Orders2.Order2> orders, OrderCallback ModifyCallback)
        {
            if (orders.Count == 0)
            {
                return;
            }

            Orders2.Order2 first = orders[0];

            Account selectedAccount = first.GetAccount();

            if (Session.AppContext.GetInstance().FeatureFlags.DCache.GetPermissions().IsAllowed("FUNCTION_ADVANCED_OCO_MODE", selectedAccount))
            {
                string[] boundToParams = new string[orders.Count];
                string[] textParams = new string[orders.Count];

                boundToParams[0] = first.GetOrderId();
                textParams[0] = first.GetGroupOrOrderText();

                for (int i = 1; i < boundToParams.Length; i++)
                {
                    first = orders[i];

                    boundToParams[i] = first.GetOrderId();
                    textParams[i] = first.GetGroupOrOrderText();

                    if (first.GetAccount() != selectedAccount)
                    {
                        return;
                    }
                }

                return;
            }

            //Bound to or bound from all others.
            if (orders.Count == 2)
            {
                // Linking happens only with exactly two non-null orders: each is modified to be
                // bound to the other's id. With one order or three or more, nothing is sent.
                Orders2.Order2 rowOrder1 = orders[0];
                Orders2.Order2 rowOrder2 = orders[1];

                if (rowOrder1 != null && rowOrder2 != null)
                {
                    // The two requests are independent, so the first can be sent even if the
                    // second later fails.
                    UpdateOrder(rowOrder1, rowOrder2.GetOrderId(), ModifyCallback);
                    UpdateOrder(rowOrder2, rowOrder1.GetOrderId(), ModifyCallback);
                }
            }
        }

        /// <summary>
        /// Same row collection as ModifySelectedOrdersClick, but passes the orders to CancelOrders,
        /// which sets each order's link to "-1" rather than to another order's id.
        /// </summary>
        public void CancelSelectedOrdersClick(object sender, EventArgs e)
        {
            try
            {
                ArrayList r = gridView.ActiveRows;

                if (r.Count == 0)
                {
                    return;
                }

                List<Orders2.Order2> ordersArray = new List<Orders2.Order2>();

                for (int i = 0; i < r.Count; i++)
                {
                    ordersArray.Add(((OrderRow)r[i]).Order);
                }

                CancelOrders(ordersArray, new OrderCallback(OnOrderNotification));
            }
            catch { }
        }

        /// <summary>
        /// Sends modify requests with boundTo "-1"; it does not send cancel requests.
        /// </summary>
        public static void CancelOrders(List<Orders2.Order2> orders, OrderCallback ModifyCallback)
        {
            if (orders.Count == 0)
            {
                return;
            }

            Orders2.Order2 first = orders[0];

            Account selectedAccount = first.GetAccount();

            // With the permission, every non-null order in the list is sent, whatever the count.
            // Without it, orders are sent only when there are exactly two and both are non-null.
            if (Session.AppContext.GetInstance().FeatureFlags.DCache.GetPermissions().IsAllowed("FUNCTION_ADVANCED_OCO_MODE", selectedAccount))
            {
                for (int i = 0; i < orders.Count; i++)
                {
                    first = orders[i];

                    //Unbound
                    if (first != null)
                    {
                        UpdateOrder(first, "-1", ModifyCallback);
                    }
                }

                return;
            }

            if (orders.Count == 2)
            {
                Orders2.Order2 rowOrder1 = orders[0];
                Orders2.Order2 rowOrder2 = orders[1];

                if (rowOrder1 != null && rowOrder2 != null)
                {
                    UpdateOrder(rowOrder1, "-1", ModifyCallback);
                    UpdateOrder(rowOrder2, "-1", ModifyCallback);
                }
            }
        }

        /// <summary>
        /// Order callbacks can arrive off the UI thread. BeginInvoke queues this same method on the
        /// UI thread and returns at once, and the queued call then finds InvokeRequired false and
        /// runs CancelBrowserSelection.
        /// </summary>
        public void OnOrderNotification(OrderCallbackArgs parameter)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new OrderCallback(OnOrderNotification), new object[] { parameter });

                return;
            }

            Utils.CancelBrowserSelection(parameter.Order);
        }

        /// <summary>
        /// Builds a modify request from the order's own fields, changing only boundTo and, for
        /// stop-limit orders, the price.
        /// </summary>
        private static void UpdateOrder(Orders2.Order2 order, string boundTo, OrderCallback ModifyCallback)
        {
            double price = order.GetPrice();
            OrderRequest parameters;

            if (order.GetOrderType() == 10034) //if stop limit
            {
                // The spread comes from AskSpread when the side is 10000 and from BidSpread for
                // any other side.
                double spread = 0;

                if (order.GetSide() == 10000)
                {
                    spread = order.Instrument.LastQuote.AskSpread(order.GetAccount(), order.Instrument, true);
                }
                else
                {
                    spread = order.Instrument.LastQuote.BidSpread(order.GetAccount(), order.Instrument, true);
                }

                // Side 10001 gives spread minus price, and any other side gives price minus
                // spread. With price 5 and spread 2, side 10001 gives -3 and the others give 3,
                // before tick rounding.
                if (order.GetSide() == 10001)
                {
                    price = spread - price;
                }
                else
                {
                    price -= spread;
                }

                // Rounds through decimal to the instrument's tick for this account and side, then
                // converts back to double for the request.
                price = (double)Utils.RoundToTick(order.GetInstrumentTick(), order.GetAccount(), order.GetSide(), (decimal)price, true);
            }

            // The request goes through the factory of the order's own account data, so each order
            // of a pair can go to a different factory.
            OrderFactory factory = order.GetAccountData().GetOrderFactory();

            // Expiration is passed only when the TIF equals 11003, and DateTime.MinValue
            // otherwise. The SL/TP flag is true if the order is either kind.
            parameters = OrderFactory.CreateModifyRequest(order.GetOrderId(), order.Instrument, order.GetCalc(), order.GetOrderType(),

            order.GetTif(), price, order.GetLots(), boundTo, order.GetAccount(),

            order.GetSide(), new OrderCallback(ModifyCallback), order.GetTif() == 11003 ? order.GetExpiration() : DateTime.MinValue, order.IsSLOrder || order.IsTPOrder,

            PlacedFrom.None, -1d, null, null, null
            );

            factory.ModifyOrder(parameters);
        }

        /// <summary>
        /// The symbol shared with linked panels is the instrument of the first active row.
        /// </summary>
        public override Orders2.Instrument2 GetLinkingSymbol()
        {
            return getInstrument();
        }

        /// <summary>
        /// Returns null when no row is active. The first active row is cast to OrderRow, so a row
        /// of another type throws here.
        /// </summary>
        public override Orders2.Instrument2 getInstrument()
        {
            ArrayList activeRow = gridView.ActiveRows;

            if (activeRow.Count > 0)
            {
                Orders2.Order2 order = ((OrderRow)activeRow[0]).Order;

                return order.Instrument;
            }

            return null;
        }

        /// <summary>
        /// Refreshes this panel's summary before the base total update runs.
        /// </summary>
        public override void UpdateTotal()
        {
            RefreshSummary();
            base.UpdateTotal();
        }

        /// <summary>
        /// Runs on the background task started by PopulateByTimerTask. It resets the grid state,
        /// then adds one row for each order that GetOrdersList(true) returns, checking for
        /// cancellation between rows.
        /// </summary>
        private void PopulateOrders()
        {
            ResetBackgroundProcessing();
            List<Orders2.Order2> ordersList = GetOrdersList(true);
            // The token is read after the reset, so it belongs to this run's new source. When a
            // later populate cancels it, this loop returns early and leaves the grid frozen and
            // IsPopulating true for the newer run to finish.
            CancellationToken token = CTS_BackgroundRowsProcessing.Token;

            // Each row gets the next global row index, and its info window is shown as soon as the
            // row is added.
            Action<Orders2.Order2> updateRow = order =>
            {
                Grid.GridRow row = gridView.AddRow(CreateOrderItem(null, order, Global.NextRowIndex()));
                ShowOrderInfoWindow(row);

                return;
            };

            foreach (Orders2.Order2 order in ordersList)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                updateRow(order);
            }

            // Unfreezing and clearing IsPopulating happen only when the loop finishes without
            // being cancelled.
            gridView.UnfreezeGridView(null);
            gridView.IsPopulating = false;
            gridView.NotifyModifyInfoWindow(null);
        }

        /// <summary>
        /// Cancels the previous run's source unless it is already cancelled, then replaces it.
        /// Cancelling before the replacement is what lets an older PopulateOrders loop see the
        /// request and stop.
        /// </summary>
        private void ResetBackgroundProcessing()
        {
            if (CTS_BackgroundRowsProcessing != null && !CTS_BackgroundRowsProcessing.IsCancellationRequested)
            {
                CTS_BackgroundRowsProcessing.Cancel();
            }

            CTS_BackgroundRowsProcessing = new CancellationTokenSource();

            // Clears the item indexes and freezes the grid before rows are re-added;
            // PopulateOrders unfreezes it when it completes.
            gridView.RemoveItemIndexes();

            gridView.IsPopulating = true;

            gridView.FreezeGridView();
        }

        /// <summary>
        /// Reads from the shared order cache, passing activeOnly through unchanged. Subclasses may
        /// override it to supply a different list.
        /// </summary>
        protected virtual List<Orders2.Order2> GetOrdersList(bool activeOnly)
        {
            return Session.AppContext.GetInstance().FeatureFlags.GetOrderCache().GetOrders(activeOnly);
        }

        /// <summary>
        /// An async void override, so the caller regains control at the first await and cannot
        /// observe when the work ends. Exceptions are caught inside the task.
        /// </summary>
        public override async void populate()
        {
            await PopulateByTimerTask();
        }

        /// <summary>
        /// Task.Run moves the work off the calling thread, and any exception is logged under the
        /// OrdersPanel::Populate tag instead of being thrown further.
        /// </summary>
        private Task PopulateByTimerTask()
        {
            return Task.Run(() =>
            {
                try
                {
                    PopulateByTimer();

                    return;
                }
                catch (Exception ex)
                {
                    Utils.EventLog(ex, "OrdersPanel::Populate");
                }

                return;
            });
        }

        /// <summary>
        /// Does nothing unless the panel is docked and the session is connected. Without
        /// FUNCTION_SHOW_ORDERS, the grid is only frozen and no rows are loaded.
        /// </summary>
        private void PopulateByTimer()
        {
            if (panelState != PanelState.DockablePanel)
                return;

            if (!Session.AppContext.GetInstance().FeatureFlags.IsConnected())
                return;

            if (!Global.FeatureFlags.IsFunctionAllowed("FUNCTION_SHOW_ORDERS", null))
            {
                gridView.FreezeGridView();

                return;
            }

            // populateRunning stays true for the whole of the base populate, the row loading and
            // the summary refresh.
            populateRunning = true;

            // The base populate runs before this panel's rows are loaded. The info window is
            // notified again after PopulateOrders, which also notifies it when it completes.
            base.populate();
            PopulateOrders();
            gridView.NotifyModifyInfoWindow(null);
            RefreshSummary();

            populateRunning = false;
        }

        /// <summary>
        /// In FCM linking mode with linking enabled, any account count other than one resets the
        /// grid's linked-account view with null and skips the base handling.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, ChartPanelBase app = null)
        {
            if (Session.AccountLinkingSettings.IsFCM() && Orders2.LinkingMode.IsEnabled() && accounts.Count != 1)
            {
                gridView.ModifyGUIBasedOnLinkedAccount(null, false, true);

                return;
            }

            base.AccountLinking_In(accounts, app);

            // The grid is updated when the result is null or non-empty; an empty list leaves the
            // current view unchanged.
            List<Orders2.OrderGroup> accs = GetAccountEntries(accounts, 16);

            if (accs == null || accs.Count > 0)
            {
                gridView.ModifyGUIBasedOnLinkedAccount(accs, false, true);
            }
        }

        /// <summary>
        /// Double-clicking opens the modify dialog for the first active row when the user has the
        /// trading function and the order passes CanCancel. If CanCancel fails, its message is
        /// shown. If CanCancel passes but the trading function is missing, the cancelling-forbidden
        /// warning is shown.
        /// </summary>
        private void OrdersGrid_DoubleClick(Grid.GridControl table, Grid.GridRow row)
        {
            if (Utils.IsInDesignMode())
            {
                return;
            }

            m_PlacedFrom = PlacedFrom.Orders_dbl_clk;

            ArrayList r = gridView.ActiveRows;

            if (r.Count > 0)
            {
                Orders2.Order2 first = ((OrderRow)r[0]).Order;

                bool hasTradingRight = Session.AppContext.GetInstance().FeatureFlags.HasFunction("FUNCTION_TRADING");
                Session.ActionResult cr = Session.OrderValidator.CanCancel(first, false, false, false);

                if (hasTradingRight && cr.Result == true)
                {
                    // Passing a null sender with EventArgs.Empty makes ShowModifyDialog record the
                    // action as Orders_dbl_clk.
                    ShowModifyDialog(null, EventArgs.Empty);

                    return;
                }
                else if (!cr.Result)
                {
                    AccountDetails2.MessageBox.Show(cr.ResultMessage(), Globals.Localization.GetText("panel.orders.Warning"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", AccountDetails2.MessageOptions.None);

                    return;
                }

                AccountDetails2.MessageBox.Show(Globals.Localization.GetText("panel.orders.CancellingForbidden"), Globals.Localization.GetText("panel.orders.Warning"), MessageBoxButtons.OK, AdvancedMessageBoxIcon.Warning, true, null, null, true, "", AccountDetails2.MessageOptions.None);
            }
        }

        /// <summary>
        /// Returns the ItemId of the first selected item, or an empty string when there is no grid
        /// or no selection.
        /// </summary>
        public virtual string SelectedRowId
        {
            get
            {
                if (gridView != null && gridView.SelectedItems != null && gridView.SelectedItems.Count > 0)
                {
                    return gridView.SelectedItems[0].Item.ItemId;
                }

                return "";
            }
        }

        /// <summary>
        /// Records where the action came from: a null sender with EventArgs.Empty means a
        /// double-click, a null sender with any other args means the context menu, and any non-null
        /// sender means OrdersCancelClick. This value is set even when no rows are active.
        /// </summary>
        public void ShowModifyDialog(object event_sender, System.EventArgs e)
        {
            ArrayList r = gridView.ActiveRows;

            if (r != null)
            {
                if (event_sender == null)
                {
                    m_PlacedFrom = e == EventArgs.Empty ? PlacedFrom.Orders_dbl_clk : PlacedFrom.OrdersPanelContextMenu;
                }
                else
                {
                    m_PlacedFrom = PlacedFrom.OrdersCancelClick;
                }

                // With several rows, only OrderRows whose order passes CanCancel and whose account
                // has local access go to the launcher, and the launcher opens only if at least one
                // row qualifies.
                if (r.Count > 1)
                {
                    List<Orders2.Position3> ords = new List<Orders2.Position3>();

                    for (int i = 0; i < r.Count; i++)
                    {
                        if (r[i] is OrderRow)
                        {
                            if (Session.OrderValidator.CanCancel((r[i] as OrderRow).Order, false, false, false).Result && PermissionChecks.HasLocalAccess((r[i] as OrderRow).GetCurrentAccount(), null))
                            {
                                ords.Add((r[i] as OrderRow).Order);
                            }
                        }
                    }

                    if (ords.Count > 0)
                    {
                        OrderDialogLauncher.ShowForm(true, ords, null, null);
                    }
                }
                else if (r.Count == 1)
                {
                    // A single row must pass the same checks. After the dialog opens, m_PlacedFrom
                    // is reset to OrdersByRow for later actions.
                    if (r[0] is OrderRow && Session.OrderValidator.CanCancel((r[0] as OrderRow).Order, false, false, false).Result && PermissionChecks.HasLocalAccess((r[0] as OrderRow).GetCurrentAccount(), null))
                    {
                        ModifyDialog.ShowForOrder((r[0] as OrderRow).Order, m_PlacedFrom, this);

                        m_PlacedFrom = PlacedFrom.OrdersByRow;
                    }
                }
            }
        }

        /// <summary>
        /// Requires the first active row to be an OrderRow, then gathers every OrderRow and passes
        /// the client-order-id selection as the launcher's third argument. No CanCancel or access
        /// check is made here.
        /// </summary>
        public void OnCancelOrdersClick(object event_sender, System.EventArgs e)
        {
            ArrayList r = gridView.ActiveRows;

            if (r.Count > 0 && r[0] is OrderRow)
            {
                List<Orders2.Order2> ords = new List<Orders2.Order2>();

                for (int i = 0; i < r.Count; i++)
                {
                    if (r[i] is OrderRow)
                    {
                        ords.Add((r[i] as OrderRow).Order);
                    }
                }

                OrderDialogLauncher.ShowForm(true, null, OrdersWithClientOrderId(ords), null);
            }
        }

        /// <summary>
        /// Same gathering as OnCancelOrdersClick, but the orders are passed grouped by TIF as the
        /// launcher's fourth argument.
        /// </summary>
        public void OnCancelAllOrdersClick(object event_sender, System.EventArgs e)
        {
            ArrayList r = gridView.ActiveRows;

            if (r.Count > 0 && r[0] is OrderRow)
            {
                List<Orders2.Order2> ords = new List<Orders2.Order2>();

                for (int i = 0; i < r.Count; i++)
                {
                    if (r[i] is OrderRow)
                    {
                        ords.Add((r[i] as OrderRow).Order);
                    }
                }

                OrderDialogLauncher.ShowForm(true, null, null, OrdersByOrderTif(ords));
            }
        }

        /// <summary>
        /// Maps the caller to ModifyOrders arguments. (null, null) means the context menu, and a
        /// null sender with the shared EventArgs.Empty instance means by row. butModifyMenu is the
        /// only sender that sets isByGroup, and any other caller counts as OrdersCancelClick.
        /// </summary>
        public void OnCancelMenuClick(object sender, EventArgs e)
        {
            if (sender == null && e == null)
            {
                ModifyOrders(false, false, false, false, PlacedFrom.OrdersPanelContextMenu);
            }
            else if (sender == null && e == EventArgs.Empty)
            {
                ModifyOrders(false, false, false, false, PlacedFrom.OrdersByRow);
            }
            else if (sender == butModifyMenu)
            {
                ModifyOrders(false, false, false, true, PlacedFrom.OrdersCancelClick);
            }
            else
            {
                ModifyOrders(false, false, false, false, PlacedFrom.OrdersCancelClick);
            }
        }

        /// <summary>
        /// Fills the full overload's extra parameters with false, 0, false and null, and passes the
        /// rest through unchanged.
        /// </summary>
        private void ModifyOrders(bool isSLselected, bool isTPselected, bool isProductTypeQtySelected, bool isByGroup, PlacedFrom ModifyFromScreen, string focusedControl = null)
        {
            ModifyOrders(isSLselected, isTPselected, isProductTypeQtySelected, isByGroup, false, 0, ModifyFromScreen, focusedControl, false, null);
        }
    }
}
