/*
 * Sets the visibility, enabled state and captions of the orders panel's context menu just before
 * it opens. It draws on the selected rows, the user's function rights, the localizer's per-command
 * switches and OrderService permission checks. The first selected row's order picks one of two
 * branches. With an order selected and trading not locked, per-order checks set the modify, SL/TP,
 * execute-as-market and group items, and group dropdowns are rebuilt on the fly. Otherwise those
 * items are denied with one shared reason. A closing block, run after either branch, settles the
 * cancel-all and cancel items and returns early on connection loss, trading lock or empty
 * selection.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppSettings;
using Calendar;
using Localization;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace AccountsUi
{
    [ControlName("OrdersPanel")]
    public partial class OrdersPanel : Panels.ApplicationPanel
    {
        /// <summary>
        /// Runs the base preparation first so the inherited items are set before this panel's own.
        /// Several items are written more than once and the last write wins, so the order of
        /// statements matters: early visibility of the cancel-all items is overwritten later, and a
        /// later ApplyState can disable an item that an earlier line enabled.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();
            // Each entry is cast to AccountsPanel.OrderRow below, so the selection is expected to
            // hold only such wrappers.
            ArrayList selectedOrders = SelectionState.SelectedRows;
            // ids feeds the OrderService checks, while order comes from the first row of
            // selectedOrders.
            List<Order> ids = GetSelectedOrderIds();
            // order stays null when no row is selected, and that null sends control to the deny
            // branch further down.
            Order order = ((selectedOrders.Count > 0) ? ((AccountsPanel.OrderRow)selectedOrders[0]).Order : null);
            // Items are looked up by command id and any lookup may return null, which is why most
            // uses below are guarded.
            ToolStripMenuItem menuModifyOrder = this.GetMenuCommandById("panel.orders.menu.ModifyOrder");
            ToolStripMenuItem menuExecuteAsMarket = this.GetMenuCommandById("panel.orders.menu.ExecuteAsMarket");
            ToolStripMenuItem menuCancelOrder = this.GetMenuCommandById("panel.orders.menu.CancelOrder");
            ToolStripMenuItem menuCancelAllByInstrument = this.GetMenuCommandById("panel.orders.menu.CancelAllByInstrument");
            ToolStripMenuItem menuCancelAllForAccount = this.GetMenuCommandById("panel.orders.menu.CancelAllForAccount");
            ToolStripMenuItem menuCancelAllOrders = this.GetMenuCommandById("panel.orders.menu.CancelAllOrders");
            ToolStripMenuItem menuShowSlTp = this.GetMenuCommandById("panel.orders.menu.Show_SL/TP");
            ToolStripMenuItem menuRemove = this.GetMenuCommandById("panel.orders.menu.Remove");
            ToolStripMenuItem menuLinkAsOco = this.GetMenuCommandById("panel.orders.menu.LinkAsOCO");
            ToolStripMenuItem menuUnlinkAsOca = this.GetMenuCommandById("panel.orders.menu.UnLinkAsOCO");
            System.Windows.Forms.ToolStripMenuItem menuExecuteAsMarketSelected = this.GetMenuCommandById("panel.orders.menu.ExecuteAsMarket_selected");
            // The settings item's Tag holds its command id, which the localizer uses to switch the
            // command off.
            this.menuPanelSettings.Available = !Localizer.IsMenuCommandDisabled(this.menuPanelSettings.Tag.ToString());
            this.menuToggleOption.Checked = SelectionState.ToggleState;
            this.menuShowToolBar.Checked = this.ShowToolBar;
            this.menuShowToolBar.Available = this.CanShowToolBar;
            // This visibility is provisional; the CanCancelAll checks below overwrite it, and in
            // the selected-order branch both conditions are combined.
            if (menuCancelAllByInstrument != null)
            {
                menuCancelAllByInstrument.Visible = !Localizer.IsMenuCommandDisabled("panel.orders.menu.CancelAllByInstrument");
            }
            if (menuCancelAllForAccount != null)
            {
                menuCancelAllForAccount.Visible = !Localizer.IsMenuCommandDisabled("panel.orders.menu.CancelAllForAccount");
            }
            // cad holds whether the user has the trading function; it gates cancel, modify, SL/TP
            // modify, execute-as-market and remove.
            bool cad = AppContext2.AppContext.CurrentUser().FunctionAccess.HasFunction("FUNCTION_TRADING");
            bool lsf = false;
            // lsf becomes true as soon as one selected order is a stop-loss kit, and the loop
            // stops at that order.
            for (int i = 0; i < ids.Count; i++)
            {
                Order order1 = ids[i];
                if (order1.IsStopLossKit())
                {
                    lsf = true;
                    break;
                }
            }
            if (menuShowSlTp != null)
            {
                // SL/TP display needs the SLTP function, unrestricted function access and a
                // command not switched off.
                menuShowSlTp.Visible = AppContext2.AppContext.CurrentUser().FunctionAccess.IsFunctionAllowed("FUNCTION_SLTP", null) && !FeatureFlags.FunctionAccess.IsRestricted() && !Localizer.IsMenuCommandDisabled(menuShowSlTp.Tag.ToString());
            }
            if (menuCancelOrder != null)
            {
                // Cancel is also hidden while trading is locked.
                menuCancelOrder.Visible = cad && !Localizer.IsMenuCommandDisabled(menuCancelOrder.Tag.ToString()) && !Utils.IsTradingLocked();
            }
            if (menuModifyOrder != null)
            {
                menuModifyOrder.Visible = cad && !Localizer.IsMenuCommandDisabled(menuModifyOrder.Tag.ToString());
            }
            if (this.menuModifySLandTP != null)
            {
                // SL/TP modify additionally needs at least one stop-loss kit among the selection.
                this.menuModifySLandTP.Visible = (cad && !Localizer.IsMenuCommandDisabled(this.menuModifySLandTP.Tag.ToString())) && lsf;
            }
            if (menuExecuteAsMarket != null)
            {
                menuExecuteAsMarket.Visible = cad && !Localizer.IsMenuCommandDisabled(menuExecuteAsMarket.Tag.ToString());
            }
            if (menuExecuteAsMarket != null)
            {
                // Unlike the neighbouring items, this one does not depend on cad, only on the
                // localizer switch and the trading lock.
                menuExecuteAsMarketSelected.Visible = !Localizer.IsMenuCommandDisabled(menuExecuteAsMarketSelected.Tag.ToString()) && !Utils.IsTradingLocked();
            }
            if (menuRemove != null)
            {
                menuRemove.Visible = cad && !Localizer.IsMenuCommandDisabled(menuRemove.Tag.ToString());
            }
            if (menuCancelAllByInstrument != null)
            {
                // Replaces the localizer-based visibility set above with OrderService's cancel-all
                // answer alone.
                menuCancelAllByInstrument.Visible = OrderService.CanCancelAll(false, true).Allowed;
            }
            if (menuCancelAllForAccount != null)
            {
                menuCancelAllForAccount.Visible = OrderService.CanCancelAll(false, true).Allowed;
            }
            // The plain orders of the selected rows are gathered for the OCO link and unlink
            // checks.
            List<Order> orders = new List<Order>();
            foreach (AccountsPanel.OrderRow wrapper in selectedOrders)
            {
                orders.Add(wrapper.Order);
            }
            menuLinkAsOco.Visible = Utils.CanLinkAsOco(orders) && !Localizer.IsMenuCommandDisabled(menuLinkAsOco.Tag.ToString());
            menuUnlinkAsOca.Visible = Utils.CanUnlinkOco(orders) && !Localizer.IsMenuCommandDisabled(menuUnlinkAsOca.Tag.ToString());
            // cr allows with any row selected and otherwise denies with a localized reason; it is
            // applied to the four selection items and reassigned later as a shared deny reason.
            MenuState cr = (selectedOrders.Count > 0 ? MenuState.Allow() : MenuState.Deny(Localizer.GetString("IsAllowedResponceReason.NoOrdersSelected")));
            if (this.selectionMenuItem1 != null)
            {
                GlobalUtils.ApplyState(this.selectionMenuItem1, cr);
            }
            if (this.selectionMenuItem2 != null)
            {
                GlobalUtils.ApplyState(this.selectionMenuItem2, cr);
            }
            if (this.selectionMenuItem3 != null)
            {
                GlobalUtils.ApplyState(this.selectionMenuItem3, cr);
            }
            if (this.selectionMenuItem4 != null)
            {
                GlobalUtils.ApplyState(this.selectionMenuItem4, cr);
            }
            if (menuCancelAllOrders != null)
            {
                // Cancel-all is shown on permission and switch, but enabled only when
                // GetSelectedOrders returns entries; otherwise it is denied with "No orders".
                menuCancelAllOrders.Visible = OrderService.CanCancelAll(false, true).Allowed && !Localizer.IsMenuCommandDisabled("panel.orders.menu.CancelAllOrders");
                if (GetSelectedOrders().Count > 0)
                {
                    menuCancelAllOrders.Enabled = true;
                }
                else
                {
                    GlobalUtils.ApplyState(menuCancelAllOrders, MenuState.Deny("No orders"));
                }
            }
            // Copies every order in the user's order store (the Select is an identity projection),
            // so the first execute-as-market state reflects the whole store, not the selection.
            List<Order> orderList = new List<Order>(AppContext2.AppContext.CurrentUser().FunctionAccess.GetOrderStore().GetOrders(false).Cast<Order>().Select(s => s));
            ActionResult moc = OrderService.CanExecuteAsMarket(orderList.ToArray());
            GlobalUtils.ApplyState(menuExecuteAsMarket, moc);
            // Per-order branch: only reached with a selected order while trading is not locked.
            if (order != null && !Utils.IsTradingLocked())
            {
                // If modify is denied, the result falls back to whether the first order's
                // stop-loss child, or failing that its take-profit child, can be cancelled, so
                // Modify can still be enabled through an attached SL/TP.
                ActionResult csc = OrderService.CanModify(ids.ToArray());
                if (!csc.Allowed)
                {
                    if (ids[0].GetStopLossOrder() != null)
                    {
                        csc = OrderService.CanCancel(new Order[] { ids[0].GetStopLossOrder() });
                    }
                    else if (ids[0].GetTakeProfitOrder() != null)
                    {
                        csc = OrderService.CanCancel(new Order[] { ids[0].GetTakeProfitOrder() });
                    }
                }
                if (menuModifyOrder != null)
                {
                    GlobalUtils.ApplyState(menuModifyOrder, csc);
                }
                // bfb is the cancel permission for the selection; it drives both
                // cancelSelectedItem and menuCancelOrder.
                ActionResult bfb = OrderService.CanCancel(ids.ToArray());
                menuCancelAllByInstrument.Text = Localizer.GetString("panel.orders.menu.CancelAllByInstrument");
                menuCancelAllForAccount.Text = Localizer.GetString("panel.orders.menu.CancelAllForAccount");
                if (this.cancelSelectedItem != null)
                {
                    this.cancelSelectedItem.Enabled = bfb.Allowed;
                }
                // Final visibility for these two items in this branch: service permission and
                // localizer switch together.
                menuCancelAllByInstrument.Visible = OrderService.CanCancelAll(false, true).Allowed && !Localizer.IsMenuCommandDisabled("panel.orders.menu.CancelAllByInstrument");
                menuCancelAllForAccount.Visible = OrderService.CanCancelAll(false, true).Allowed && !Localizer.IsMenuCommandDisabled("panel.orders.menu.CancelAllForAccount");
                GlobalUtils.ApplyState(menuCancelOrder, bfb);
                // The instrument and account items call CanCancelSimilar with the same order and
                // differ only in which of the last two flags is true.
                GlobalUtils.ApplyState(menuCancelAllByInstrument, OrderService.CanCancelSimilar(order, false, true, false));
                GlobalUtils.ApplyState(menuCancelAllForAccount, OrderService.CanCancelSimilar(order, false, false, true));
                // With three rows the caption reads "<CancelSelected> <SelectedOrders> [3]"; with
                // one row it reads "<CancelOrder> [display id]".
                if (selectedOrders.Count > 1)
                {
                    menuCancelOrder.Text = Localizer.GetString("panel.orders.menu.CancelSelected") + " " + Localizer.GetString("panel.orders.menu.SelectedOrders") + " [" + selectedOrders.Count.ToString() + "]";
                }
                else
                {
                    menuCancelOrder.Text = Localizer.GetString("panel.orders.menu.CancelOrder") + " [" + order.GetDisplayId() + "]";
                }
                // Collects distinct group ids of selected group orders and flags any non-group
                // order; rows with null orders are skipped. For example, rows in groups 7, 7 and 9
                // plus one plain order give listGroups [7, 9] and openOrder true.
                bool openOrder = false;
                List<long> listGroups = new List<long>();
                for (int i = 0; i < selectedOrders.Count; i++)
                {
                    AccountsPanel.OrderRow wrapper = (AccountsPanel.OrderRow)selectedOrders[i];
                    if ((wrapper.Order != null) && (wrapper.Order.IsGroupOrder() && !(listGroups.Contains(wrapper.Order.GroupId()))))
                    {
                        listGroups.Add(wrapper.Order.GroupId());
                    }
                    else if ((wrapper.Order != null) && (!wrapper.Order.IsGroupOrder()))
                    {
                        openOrder = true;
                    }
                }
                if (this.menuModifyGroup != null)
                {
                    // Modify group is enabled only for exactly one group with no plain order mixed
                    // in. It is visible when modify is allowed, a group exists, MAM is allowed and
                    // the command is not switched off.
                    this.menuModifyGroup.Enabled = ((listGroups.Count == 1) && !openOrder);
                    this.menuModifyGroup.ToolTipText = "";
                    this.menuModifyGroup.Visible = csc.Allowed && ((listGroups.Count > 0) && (FeatureFlags.FunctionAccess.IsFunctionAllowed("FUNCTION_MAM", null) && !Localizer.IsMenuCommandDisabled(this.menuModifyGroup.Tag.ToString())));
                }
                // bt and cu are the stop-loss and take-profit modify permissions for the whole
                // selection.
                ActionResult bt = OrderService.CanModifyStopLoss(ids.ToArray());
                ActionResult cu = OrderService.CanModifyTakeProfit(ids.ToArray());
                bool cv = false;
                bool cw = false;
                // cv becomes true if any selected order has a stop-loss child with positive
                // quantity that passes CanCancelSimilar; cw does the same for take-profit
                // children.
                for (int i = 0; i < ids.Count; i++)
                {
                    Order item = ids[i];
                    if (item != null)
                    {
                        if (item.GetStopLossOrder() != null)
                        {
                            if ((item.GetStopLossOrder().Quantity > 0) && (OrderService.CanCancelSimilar(item.GetStopLossOrder(), false, false, false)).Allowed)
                            {
                                cv = true;
                            }
                        }
                        if (item.GetTakeProfitOrder() != null)
                        {
                            if ((item.GetTakeProfitOrder().Quantity > 0) && (OrderService.CanCancelSimilar(item.GetTakeProfitOrder(), false, false, false)).Allowed)
                            {
                                cw = true;
                            }
                        }
                    }
                }
                // cx becomes true for the first row that is neither a stop-loss nor a take-profit
                // order and either has an order type other than 10031 or a BindTo of "-1" or
                // empty. Without such a row the SL/TP item is denied below.
                bool cx = false;
                foreach (AccountsPanel.OrderRow wrapper in SelectionState.SelectedRows)
                {
                    if ((!wrapper.Order.IsStopLossOrder()) && (!wrapper.Order.IsTakeProfitOrder()))
                    {
                        if ((wrapper.Order.GetOrderType() != 10031) || ((wrapper.Order.BindTo == "-1") || (wrapper.Order.BindTo == "")))
                        {
                            cx = true;
                            break;
                        }
                    }
                }
                if (menuModifySLandTP != null)
                {
                    // hasTPSL is not declared in this method, so the result is kept on the panel
                    // after the call.
                    hasTPSL = (bt.Allowed || cu.Allowed);
                    if (!hasTPSL)
                    {
                        GlobalUtils.ApplyState(menuModifySLandTP, bt);
                    }
                    else
                    {
                        menuModifySLandTP.Enabled = true;
                    }
                    // A false cx overrides everything with a deny. Otherwise a cancellable SL or
                    // TP child enables the item even when bt and cu both denied it.
                    if (!cx)
                    {
                        GlobalUtils.ApplyState(menuModifySLandTP, MenuState.Deny("Selected no SLTP order"));
                    }
                    else if (cv | cw)
                    {
                        menuModifySLandTP.Enabled = true;
                    }
                    // For multi-row selections, an absolute SL or TP value on any order denies the
                    // item. The item is also denied when an order has no TP value, its SL is unset
                    // or in Auto mode, and the SL/TP offset option is off.
                    if (menuModifySLandTP.Enabled && (SelectionState.SelectedRows.Count > 1))
                    {
                        bool cey = true;
                        bool cf = false;
                        foreach (AccountsPanel.OrderRow wrapper in SelectionState.SelectedRows)
                        {
                            if ((!double.IsNaN(wrapper.Order.StopLossValue()) && (wrapper.Order.StopLossMode() == IOrderEntryView.OffsetMode.Absolute)) || (!double.IsNaN(wrapper.Order.TakeProfitValue()) && (wrapper.Order.TakeProfitMode() == IOrderEntryView.OffsetMode.Absolute)))
                            {
                                cey = false;
                                break;
                            }
                            if (double.IsNaN(wrapper.Order.TakeProfitValue()))
                            {
                                if (double.IsNaN(wrapper.Order.StopLossValue()) || (wrapper.Order.StopLossMode() == IOrderEntryView.OffsetMode.Auto))
                                {
                                    if (!Utils.IsSlTpOffsetEnabled())
                                    {
                                        cf = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!cey)
                        {
                            GlobalUtils.ApplyState(menuModifySLandTP, MenuState.Deny("To modify group of orders, each one has to take SL/TP values in offset"));
                        }
                        // When both rules fail, this second deny is applied last, so its reason is
                        // the one left on the item.
                        if (cf)
                        {
                            GlobalUtils.ApplyState(menuModifySLandTP, MenuState.Deny("To modify group of orders, the option Set SL/TP values in offset has to take value true"));
                        }
                    }
                    // The submenu is filled lazily when the item is enabled and empty, and cleared
                    // when it is disabled so that no old entries remain.
                    if ((menuModifySLandTP.DropDownItems != null))
                    {
                        if (menuModifySLandTP.Enabled && (menuModifySLandTP.DropDownItems.Count == 0))
                        {
                            this.PopulateSlTpMenu(null, null);
                        }
                        if (!menuModifySLandTP.Enabled)
                        {
                            menuModifySLandTP.DropDownItems.Clear();
                        }
                    }
                }

                // Execute as Market
                if (menuExecuteAsMarket != null)
                {
                    string symbol = null;
                    // CountActiveOrders returns a count and one symbol. moc is recomputed for the
                    // selection only, replacing the whole-store result for the selected-item
                    // state.
                    int mamCountExecutedOrders = CountActiveOrders(ids, out symbol);
                    moc = OrderService.CanExecuteAsMarket(ids.ToArray());
                    if (mamCountExecutedOrders <= 0)
                    {
                        GlobalUtils.ApplyState(menuExecuteAsMarketSelected, MenuState.Deny("Unable to modify order opened through MAM panel"));
                    }
                    else
                    {
                        GlobalUtils.ApplyState(menuExecuteAsMarketSelected, moc);
                    }
                    ToolStripMenuItem bmp = menuExecuteAsMarketSelected;
                    String btn = Localizer.GetString("panel.orders.menu.ExecuteAsMarket");
                    String buy;
                    // Caption examples: a count of 1 gives "<ExecuteAsMarket> [symbol]", 0 gives
                    // no suffix, and 4 gives "<ExecuteAsMarket> <SelectedOrders> [4]".
                    switch (mamCountExecutedOrders)
                    {
                        case 1:
                            buy = " [" + symbol + "]";
                            break;

                        case 0:
                            buy = "";
                            break;

                        default:
                            buy = " " + Localizer.GetString("panel.orders.menu.SelectedOrders") + " [" + mamCountExecutedOrders.ToString() + "]";
                            break;
                    }
                    bmp.Text = btn + buy;


                    // The group execute item starts visible when a group exists. Its dropdown is
                    // cleared on every popup so children do not pile up across openings.
                    this.menuExecuteAsMarketAllByGroup.Visible = ((listGroups.Count > 0) && !Localizer.IsMenuCommandDisabled("panel.orders.menu.ExecuteAsMarket"));
                    if (!(listGroups.Count > 0))
                    {
                        GlobalUtils.ApplyState(this.menuExecuteAsMarketAllByGroup, MenuState.Deny("listGroups.Count <= 0"));
                    }
                    else
                    {
                        GlobalUtils.ApplyState(this.menuExecuteAsMarketAllByGroup, MenuState.Allow());
                    }
                    this.menuExecuteAsMarketAllByGroup.DropDownItems.Clear();
                    if ((listGroups.Count == 0) || !FeatureFlags.FunctionAccess.IsFunctionAllowed("FUNCTION_MAM", null))
                    {
                        this.menuExecuteAsMarketAllByGroup.Visible = false;
                    }
                    else if (listGroups.Count == 1)
                    {
                        // With one group, the item itself carries the group id in Tag and has no
                        // dropdown.
                        this.menuExecuteAsMarketAllByGroup.Text = Localizer.GetString("panel.orders.menu.ExecuteAsMarketAllByGroup") + " [" + listGroups[0].ToString() + "]";
                        this.menuExecuteAsMarketAllByGroup.Tag = listGroups[0].ToString();
                    }
                    else if (listGroups.Count > 1)
                    {
                        // With several groups, Tag is cleared and each child carries its own id.
                        // The "All" child gets the comma-joined ids with a trailing comma; groups
                        // 7 and 9 give "7,9,".
                        this.menuExecuteAsMarketAllByGroup.Text = Localizer.GetString("panel.orders.menu.ExecuteAsMarketAllByGroup");
                        this.menuExecuteAsMarketAllByGroup.Tag = null;
                        var listGroupsText = "";
                        for (int i = 0; i < listGroups.Count; i++)
                        {
                            System.Windows.Forms.ToolStripMenuItem menuItem = new ToolStripMenuItem("[" + listGroups[i].ToString() + "]");
                            menuItem.Click += this.CloseOrdersFromMenu;
                            menuItem.Tag = listGroups[i].ToString();
                            this.menuExecuteAsMarketAllByGroup.DropDownItems.Add(menuItem);
                            listGroupsText += listGroups[i].ToString() + ",";
                        }

                        //Adding All button
                        var menuItemAll = new ToolStripMenuItem("All");
                        menuItemAll.Click += this.CloseOrdersFromMenu;
                        menuItemAll.Tag = listGroupsText;
                        this.menuExecuteAsMarketAllByGroup.DropDownItems.Add(menuItemAll);


                    }
                }

                if (this.menuCancelAllByGroup != null)
                {
                    // Checks whether an order like the first selected one could be placed on its
                    // account, instrument, type and side; the result gates the group cancel item.
                    MenuState mmcCsc = OrderService.CheckPlaceOrder(new List<Account>() { order.GetAccount() }, order.GetInstrument(), order.GetOrderType(), order.Operation, -1, -1, -1, false, false, false, true, null, true, false);
                    if ((order != null) && FeatureFlags.FunctionAccess.IsFunctionAllowed("FUNCTION_MAM", null) && mmcCsc.Allowed)
                    {
                        // Closing by market is offered for hedging accounts, or when the
                        // close-positions-disable function is not allowed.
                        bool hasCloseMarket = (order.TradingAccount.TradingPositionType == TradingPositionType.Hedging) || !FeatureFlags.FunctionAccess.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null);
                        // The dropdown is rebuilt from scratch each time, just like the group
                        // execute item.
                        this.menuCancelAllByGroup.DropDownItems.Clear();
                        if (listGroups.Count == 0)
                        {
                            this.menuCancelAllByGroup.Visible = false;
                        }
                        else if (listGroups.Count == 1)
                        {
                            // Visibility follows the item's own command id, not the group id
                            // stored in the Tag just below. The multi-group branch does the same.
                            this.menuCancelAllByGroup.Visible = (hasCloseMarket && !Localizer.IsMenuCommandDisabled("panel.orders.menu.CancelAllByGroup"));
                            this.menuCancelAllByGroup.Text = Localizer.GetString("panel.orders.menu.CancelAllByGroup") + " [" + listGroups[0].ToString() + "]";
                            this.menuCancelAllByGroup.Tag = listGroups[0].ToString();
                        }
                        else if (listGroups.Count > 1)
                        {
                            this.menuCancelAllByGroup.Visible = (hasCloseMarket && !Localizer.IsMenuCommandDisabled("panel.orders.menu.CancelAllByGroup"));
                            this.menuCancelAllByGroup.Text = Localizer.GetString("panel.orders.menu.CancelAllByGroup");
                            this.menuCancelAllByGroup.Tag = null;
                            var text = "";
                            for (int i = 0; i < listGroups.Count; i++)
                            {
                                // Same pattern as the execute dropdown, with
                                // CancelOrdersByGroupMenu as handler; children, including "All",
                                // are visible only when hasCloseMarket is true.
                                System.Windows.Forms.ToolStripMenuItem menuItem = new ToolStripMenuItem("[" + listGroups[i].ToString() + "]");
                                menuItem.Click += new EventHandler(this.CancelOrdersByGroupMenu);
                                menuItem.Tag = listGroups[i].ToString();
                                this.menuCancelAllByGroup.DropDownItems.Add(menuItem);
                                menuItem.Visible = hasCloseMarket;
                                text += listGroups[i].ToString() + ",";
                            }
                            var menuItemAll = new ToolStripMenuItem("All");
                            menuItemAll.Click += this.CancelOrdersByGroupMenu;
                            menuItemAll.Tag = text;
                            this.menuCancelAllByGroup.DropDownItems.Add(menuItemAll);
                            menuItemAll.Visible = hasCloseMarket;
                        }
                    }
                    else
                    {
                        // Hidden when MAM is not allowed or the placement check fails.
                        this.menuCancelAllByGroup.Visible = false;
                    }
                }
            }
            else
            {
                // Deny branch, also taken when an order is selected but trading is locked. The
                // reason is chosen in priority order: connection lost, then trading locked, then
                // no selection.
                if (Utils.IsConnectionLost())
                {
                    cr = MenuState.Deny(IsAllowedResponceReason.ConnectionLost.ToString());
                }
                else if (Utils.IsTradingLocked())
                {
                    cr = MenuState.Deny(IsAllowedResponceReason.TradingLocked.ToString());
                }
                else
                {
                    cr = MenuState.Deny("No orders selected");
                }
                GlobalUtils.ApplyState(menuModifyOrder, cr);
                if (menuModifySLandTP != null)
                {
                    GlobalUtils.ApplyState(menuModifySLandTP, cr);
                    menuModifySLandTP.DropDownItems.Clear();
                }
                // The group execute item is hidden only for a trading lock; otherwise it stays as
                // set earlier and only gets the deny state.
                if (Utils.IsTradingLocked())
                {
                    this.menuExecuteAsMarketAllByGroup.Visible = false;
                }
                if (this.menuModifyGroup != null)
                {
                    GlobalUtils.ApplyState(this.menuModifyGroup, cr);
                }
                GlobalUtils.ApplyState(menuExecuteAsMarketSelected, cr);
                menuExecuteAsMarketSelected.Text = Localizer.GetString("panel.orders.menu.ExecuteAsMarket");
                GlobalUtils.ApplyState(this.menuExecuteAsMarketAllByGroup, cr);
                menuCancelOrder.Text = Localizer.GetString("panel.orders.menu.CancelOrder");
                menuCancelAllByInstrument.Text = Localizer.GetString("panel.orders.menu.CancelAllByInstrument");
                menuCancelAllForAccount.Text = Localizer.GetString("panel.orders.menu.CancelAllForAccount");
                this.menuCancelAllByGroup.Visible = false;
                GlobalUtils.ApplyState(menuCancelOrder, cr);
                GlobalUtils.ApplyState(menuCancelAllByInstrument, cr);
                GlobalUtils.ApplyState(menuCancelAllForAccount, cr);
                // AllowDrop mirrors whether the cancel item ended up enabled.
                menuCancelOrder.AllowDrop = menuCancelOrder.Enabled;
            }
            // Runs after either branch and can override earlier states, including the bfb result
            // on cancelSelectedItem. Connection loss and trading lock deny all three cancel items
            // and return. With nothing selected, only the cancel-all and cancel-selected items are
            // denied, and cancelAllItem keeps its state.
            if (Utils.IsConnectionLost())
            {
                cr = MenuState.Deny(IsAllowedResponceReason.ConnectionLost.ToString());
                GlobalUtils.ApplyState(menuCancelAllOrders, cr);
                GlobalUtils.ApplyState(this.cancelSelectedItem, cr);
                GlobalUtils.ApplyState(this.cancelAllItem, cr);
                return;
            }
            else if (Utils.IsTradingLocked())
            {
                cr = MenuState.Deny(IsAllowedResponceReason.TradingLocked.ToString());
                GlobalUtils.ApplyState(menuCancelAllOrders, cr);
                GlobalUtils.ApplyState(this.cancelSelectedItem, cr);
                GlobalUtils.ApplyState(this.cancelAllItem, cr);
                return;
            }
            else if (GetSelectedOrders().Count <= 0)
            {
                cr = MenuState.Deny("No orders");
                GlobalUtils.ApplyState(menuCancelAllOrders, cr);
                GlobalUtils.ApplyState(this.cancelSelectedItem, cr);
                return;
            }
            else if (!OrderService.CanCancelAll(false, true).Allowed && (ids.Count == 0))
            {
                cr = MenuState.Deny("No orders selected");
                GlobalUtils.ApplyState(menuCancelAllOrders, cr);
                GlobalUtils.ApplyState(this.cancelSelectedItem, cr);
                GlobalUtils.ApplyState(this.cancelAllItem, cr);
                return;
            }
            else
            {
                menuCancelAllOrders.Enabled = true;
                this.cancelSelectedItem.Enabled = true;
                this.cancelAllItem.Enabled = true;
            }
        }
    }
}
