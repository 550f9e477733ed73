/*
 * Rebuilds the orders panel's context menu every time the popup is prepared, so no state from a
 * previous opening is relied on except the Tag values and child lists of the group items. It reads
 * the selected rows from PositionStore and treats the first row's order as the clicked order. It
 * then finds menu items by command id and sets their visibility from session function permissions
 * and localizer hidden flags. Enabled state and reasons come from TradeAllowance checks applied
 * through MenuHelper. One branch handles a clicked order outside the MAM panel with per-order
 * checks, labels and group submenus built at runtime; otherwise one not-allowed reason is applied
 * to every order-specific item. A closing block then gates the bulk-cancel items, so assignments
 * made later in the method take precedence over earlier ones.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

using TradeOrder = OrderTypes.ProtectiveOrder;
using AccountCheckResult = TradeHistory.TradeAccessResultSet;
namespace Positions
{
    [Controls2.ScreenName("OrdersPanel")]
    public partial class OrdersPanel : App.Panels.ApplicationPanelBase
    {
        public override void preparePopup()
        {
            // Runs the base preparation first so every setting made below is applied after it and
            // takes precedence.
            base.preparePopup();

            // Each selected row is an OrderTableModel, and row 0 supplies the clicked order. With
            // no rows selected the clicked order is null, which routes the method into the
            // not-allowed branch further down.
            ArrayList allSelectedOrders = PositionStore.SelectedRows;
            // The visible orders feed the modify, cancel, SL/TP and execute-selected checks, while
            // the orders collected from the trading cache further down feed the first
            // execute-as-market check.
            List<OrderTypes.ProtectiveOrder> visibleOrders = GetVisibleOrders();

            OrderTypes.ProtectiveOrder orderClicked = allSelectedOrders.Count > 0 ? (allSelectedOrders[0] as Accounts.OrderTableModel).CurrentOrder : null;

            // Items are looked up by command id; several are null-checked before use below.
            ToolStripMenuItem ModifyMenuItem = GetMenuCommandById("panel.orders.menu.ModifyOrder");
            ToolStripMenuItem ExecuteMenuItem = GetMenuCommandById("panel.orders.menu.ExecuteAsMarket");
            ToolStripMenuItem CancelOrderMenuItem = GetMenuCommandById("panel.orders.menu.CancelOrder");
            ToolStripMenuItem CancelAllByInstrumentMenuItem = GetMenuCommandById("panel.orders.menu.CancelAllByInstrument");
            ToolStripMenuItem CancelAllFromAccountMenuItem = GetMenuCommandById("panel.orders.menu.CancelAllForAccount");
            ToolStripMenuItem RemoveMenuItem = GetMenuCommandById("panel.orders.menu.CancelAllOrders");
            ToolStripMenuItem DeleteMenuItem = GetMenuCommandById("panel.orders.menu.Remove");
            ToolStripMenuItem OCOMenuItem = GetMenuCommandById("panel.orders.menu.LinkAsOCO");
            ToolStripMenuItem UnOCOMenuItem = GetMenuCommandById("panel.orders.menu.UnLinkAsOCO");
            ToolStripMenuItem ExecuteMenuItemSelected = GetMenuCommandById("panel.orders.menu.ExecuteAsMarket_selected");

            // A localizer hidden flag keyed by the item's Tag string decides availability here and
            // in most of the visibility expressions below.
            OrderModifyTagToolStripMenuItem.Available = !Localization.Localizer.IsHidden(OrderModifyTagToolStripMenuItem.Tag.ToString());
            UseModifyTagToolStripMenuItem.Checked = PositionStore.UseModifyTag;
            ShowToolbarToolStripMenuItem.Checked = ShowToolBar;
            // The toolbar toggle is checked from the current toolbar state and offered at all only
            // when hideToolBarSetting is set.
            ShowToolbarToolStripMenuItem.Available = hideToolBarSetting;

            if (CancelAllByInstrumentMenuItem != null)
            {
                CancelAllByInstrumentMenuItem.Visible = !Localization.Localizer.IsHidden("panel.orders.menu.CancelAllByInstrument");
            }
            if (CancelAllFromAccountMenuItem != null)
            {
                CancelAllFromAccountMenuItem.Visible = !Localization.Localizer.IsHidden("panel.orders.menu.CancelAllForAccount");
            }

            // These two session permissions drive most order commands: FUNCTION_TRADING gates
            // cancel, modify, execute and remove, and PROTECTIVE_ORDERS hides dropDownMenu.
            bool functionTrading = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING");
            bool functionProtective = global::Charting.UserSession.Current.IsFunctionAllowed("PROTECTIVE_ORDERS");

            bool tm = true;
            
            if (CancelOrderMenuItem != null)
            {
                CancelOrderMenuItem.Visible = functionTrading && !Localization.Localizer.IsHidden(CancelOrderMenuItem.Tag.ToString()) && !Utils.IsMAMPanel();
            }

            if (ModifyMenuItem != null)
            {
                ModifyMenuItem.Visible = functionTrading && !Localization.Localizer.IsHidden(ModifyMenuItem.Tag.ToString());
            }

            if (dropDownMenu != null)
            {
                // The drop-down is shown only when trading is allowed, protective orders are not,
                // and its Tag is not hidden by the localizer.
                dropDownMenu.Visible = (functionTrading && !functionProtective &&
                                       !Localization.Localizer.IsHidden(dropDownMenu.Tag.ToString())) && tm;
            }
            if (ExecuteMenuItem != null)
            {
                ExecuteMenuItem.Visible = functionTrading && !Localization.Localizer.IsHidden(ExecuteMenuItem.Tag.ToString());
            }
            if (ExecuteMenuItem != null)
            {
                ExecuteMenuItemSelected.Visible = !Localization.Localizer.IsHidden(ExecuteMenuItemSelected.Tag.ToString()) && !Utils.IsMAMPanel();
            }
            if (DeleteMenuItem != null)
            {
                DeleteMenuItem.Visible = functionTrading && !Localization.Localizer.IsHidden(DeleteMenuItem.Tag.ToString());
            }

            // Visibility here comes from the general trading check alone and replaces the
            // localizer-based value set above. Inside the clicked-order branch both conditions are
            // combined again.
            if (CancelAllByInstrumentMenuItem != null)
            {
                CancelAllByInstrumentMenuItem.Visible = TradeHistory.TradeAllowance.CheckGeneralTrading(false, true).IsAllowed;
            }
            if (CancelAllFromAccountMenuItem != null)
            {
                CancelAllFromAccountMenuItem.Visible = TradeHistory.TradeAllowance.CheckGeneralTrading(false, true).IsAllowed;
            }

            // Gathers the order behind every selected row so the OCO link and unlink items can
            // test the whole selection at once.
            List<OrderTypes.ProtectiveOrder> selected = new List<OrderTypes.ProtectiveOrder>();
            foreach (object item in allSelectedOrders)
            {
                selected.Add((item as Accounts.OrderTableModel).CurrentOrder);
            }

            OCOMenuItem.Visible = Utils.isAllOco(selected) && !Localization.Localizer.IsHidden(OCOMenuItem.Tag.ToString());
            UnOCOMenuItem.Visible = Utils.isAllUnOco(selected) && !Localization.Localizer.IsHidden(UnOCOMenuItem.Tag.ToString());

            // One shared result drives the four OCO items: allowed when at least one row is
            // selected, otherwise a translated no-orders-selected reason.
            TradeHistory.TradeAccessResult result = allSelectedOrders.Count > 0 ? TradeHistory.TradeAccessResult.CreateAllowed() : TradeHistory.TradeAccessResult.Create(Charting.Localization2.Translate("IsAllowedResponceReason.NoOrdersSelected"));
            if (AddOcoToolStripMenuItem != null) Core2.MenuHelper.ApplyValidation(AddOcoToolStripMenuItem, result, null);
            if (RemoveOcoToolStripMenuItem != null) Core2.MenuHelper.ApplyValidation(RemoveOcoToolStripMenuItem, result, null);
            if (AddOcoBracketToolStripMenuItem != null) Core2.MenuHelper.ApplyValidation(AddOcoBracketToolStripMenuItem, result, null);
            if (RemoveOcoBracketToolStripMenuItem != null) Core2.MenuHelper.ApplyValidation(RemoveOcoBracketToolStripMenuItem, result, null);

            TradeHistory.TradeAccessResult notAllowedResult = null;
            if (RemoveMenuItem != null)
            {
                // The item is shown only when general trading is allowed and the localizer does
                // not hide it. It is then enabled when the panel has any orders at all, otherwise
                // it is disabled with the reason "No orders".
                RemoveMenuItem.Visible = TradeHistory.TradeAllowance.CheckGeneralTrading(false, true).IsAllowed && !Localization.Localizer.IsHidden("panel.orders.menu.CancelAllOrders");
                if (GetAllOrders().Count > 0)
                {
                    RemoveMenuItem.Enabled = true;
                }
                else
                {
                    Core2.MenuHelper.ApplyValidation(RemoveMenuItem, TradeHistory.TradeAccessResult.Create("No orders"), null);
                }
            }

            // Takes every order from the session trading cache, not only the panel's rows. The
            // execute-as-market item is first checked against all of them and rechecked against
            // the visible orders inside the branch below.
            List<OrderTypes.ProtectiveOrder> allOrders = new List<OrderTypes.ProtectiveOrder>(from s in global::Charting.UserSession.Current.GetTradingCache().GetOrders(false).Cast<OrderTypes.ProtectiveOrder>() select s);
            AccountCheckResult executeAsMarketResult = TradeHistory.TradeAllowance.CheckOrdersExecuteAtMarket(allOrders.ToArray());
            Core2.MenuHelper.ApplyCheck(ExecuteMenuItem, executeAsMarketResult);
            // Per-order menu logic runs only with a clicked order and outside the MAM panel;
            // everything else falls to the else branch, which disables order-specific items with
            // one reason.
            if (orderClicked != null && !Utils.IsMAMPanel())
            {
                // The modify check covers all visible orders. Its IsBlocked value also decides
                // below whether the group execute item is shown.
                AccountCheckResult cmdModifyOrder = TradeHistory.TradeAllowance.CheckOrdersModify(visibleOrders.ToArray());
                if (ModifyMenuItem != null)
                {
                    Core2.MenuHelper.ApplyCheck(ModifyMenuItem, cmdModifyOrder);
                }
                AccountCheckResult cmdCancelOrder =
                    TradeHistory.TradeAllowance.CheckOrdersCancel(visibleOrders.ToArray());
                
                // Labels are reset on every opening because the else branch also rewrites them, so
                // neither branch can inherit the other's text.
                CancelAllByInstrumentMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.CancelAllByInstrument");
                CancelAllFromAccountMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.CancelAllForAccount");
                if (subDropDownMenu != null)
                {
                    subDropDownMenu.Enabled = cmdCancelOrder.IsBlocked;
                }
                CancelAllByInstrumentMenuItem.Visible = TradeHistory.TradeAllowance.CheckGeneralTrading(false, true).IsAllowed && !Localization.Localizer.IsHidden("panel.orders.menu.CancelAllByInstrument");
                CancelAllFromAccountMenuItem.Visible = TradeHistory.TradeAllowance.CheckGeneralTrading(false, true).IsAllowed && !Localization.Localizer.IsHidden("panel.orders.menu.CancelAllForAccount");
                Core2.MenuHelper.ApplyCheck(CancelOrderMenuItem, cmdCancelOrder);
                // Only the clicked order is checked for these two items. The last two boolean
                // arguments differ, by instrument versus by account, matching the two items.
                Core2.MenuHelper.ApplyValidation(CancelAllByInstrumentMenuItem, TradeHistory.TradeAllowance.CheckOrderCancel(orderClicked, false, true, false), null);
                Core2.MenuHelper.ApplyValidation(CancelAllFromAccountMenuItem, TradeHistory.TradeAllowance.CheckOrderCancel(orderClicked, false, false, true), null);
                // The cancel label reflects the selection size. For example, three rows give the
                // CancelSelected text, the SelectedOrders text and " [3]", while one row gives the
                // CancelOrder text plus the order id in brackets.
                if (allSelectedOrders.Count > 1)
                {
                    CancelOrderMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.CancelSelected") + " "
                        + (Charting.Localization2.Translate("panel.orders.menu.SelectedOrders")) + " [" + allSelectedOrders.Count.ToString() + "]";
                }
                else
                {
                    CancelOrderMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.CancelOrder") + " [" + (orderClicked as TradeOrder).GetId() + "]";
                }

                // Collects the distinct group ids of the selected orders, and any selected order
                // without a group id sets isBracketsSelected. For example, rows in groups 5, 5 and
                // 7 plus one ungrouped row give the groups [5, 7] with the flag set. A repeated id
                // matches neither condition and is skipped.
                bool isBracketsSelected = false;
                List<long> orderGroups = new List<long>();
                for (int i = 0; i < allSelectedOrders.Count; i++)
                {
                    Accounts.OrderTableModel selectedOrder = allSelectedOrders[i] as Accounts.OrderTableModel;
                    if (selectedOrder.CurrentOrder != null && (selectedOrder.CurrentOrder as TradeOrder).HasGroupId()
                        && !orderGroups.Contains((selectedOrder.CurrentOrder as TradeOrder).GetGroupId()))
                    {
                        orderGroups.Add((selectedOrder.CurrentOrder as TradeOrder).GetGroupId());
                    }
                    else if (selectedOrder.CurrentOrder != null && !(selectedOrder.CurrentOrder as TradeOrder).HasGroupId())
                    {
                        isBracketsSelected = true;
                    }
                }
                if (ExecuteMenuItemTagToolStripMenuItem != null)
                {
                    // Enabled only when the selection spans exactly one group and every selected
                    // order has a group id.
                    ExecuteMenuItemTagToolStripMenuItem.Enabled = orderGroups.Count == 1 && !isBracketsSelected;
                    ExecuteMenuItemTagToolStripMenuItem.ToolTipText = "";
                    // Shown only when the modify check reports blocked, at least one group was
                    // found, FUNCTION_MAM is allowed and the localizer does not hide the item.
                    ExecuteMenuItemTagToolStripMenuItem.Visible = cmdModifyOrder.IsBlocked && orderGroups.Count > 0 && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_MAM", null) && !Localization.Localizer.IsHidden(ExecuteMenuItemTagToolStripMenuItem.Tag.ToString());
                }
                if (dropDownMenu != null)
                {
                    // ValidateSlTpModify decides first. When it allows, the SL check is applied if
                    // it is not blocked, else the TP check if that is not blocked, else the SL
                    // check so its blocking reason is shown.
                    TradeHistory.TradeAccessResult isAllowedResult = ValidateSlTpModify();
                    if (isAllowedResult.IsAllowed)
                    {
                        AccountCheckResult cmdAddOCOOrder = TradeHistory.TradeAllowance.CheckOrdersSl(visibleOrders.ToArray());
                        AccountCheckResult cmdRemoveOCOOrder = TradeHistory.TradeAllowance.CheckOrdersTp(visibleOrders.ToArray());
                        if (!cmdAddOCOOrder.IsBlocked)
                        {
                            Core2.MenuHelper.ApplyCheck(dropDownMenu, cmdAddOCOOrder);
                        }
                        else if (!cmdRemoveOCOOrder.IsBlocked)
                        {
                            Core2.MenuHelper.ApplyCheck(dropDownMenu, cmdRemoveOCOOrder);
                        }
                        else
                        {
                            Core2.MenuHelper.ApplyCheck(dropDownMenu, cmdAddOCOOrder);
                        }
                    }
                    else
                    {
                        Core2.MenuHelper.ApplyValidation(dropDownMenu, isAllowedResult, null);
                    }

                    // Keeps the children in step with the enabled state: an enabled drop-down with
                    // no children is filled once through its opening handler, and a disabled one
                    // is emptied.
                    if (dropDownMenu.DropDownItems != null)
                    {
                        if (dropDownMenu.Enabled && dropDownMenu.DropDownItems.Count == 0)
                        {
                            OnQuickSltpDropDownOpening(null, null);
                        }
                        else if (!dropDownMenu.Enabled)
                        {
                            dropDownMenu.DropDownItems.Clear();
                        }
                    }
                }
                if (ExecuteMenuItem != null)
                {
                    string groupStr = null;
                    // CountSingleOrders returns a count and a label fragment for the visible
                    // orders. A count of zero or less disables the execute-selected item with a
                    // fixed message, and otherwise the execute check for the visible orders is
                    // applied.
                    int groupCount = CountSingleOrders(visibleOrders, out groupStr);
                    executeAsMarketResult = TradeHistory.TradeAllowance.CheckOrdersExecuteAtMarket(visibleOrders.ToArray());
                    if (groupCount <= 0)
                    {
                        Core2.MenuHelper.ApplyValidation(ExecuteMenuItemSelected, TradeHistory.TradeAccessResult.Create("Unable to modify order opened through MAM panel"), null);
                    }
                    else
                    {
                        Core2.MenuHelper.ApplyCheck(ExecuteMenuItemSelected, executeAsMarketResult);
                    }
                    // Label suffix by count: 1 appends " [groupStr]", 0 appends nothing, and any
                    // other value appends the SelectedOrders text with the count. For example, 4
                    // gives "... [4]".
                    ExecuteMenuItemSelected.Text = Charting.Localization2.Translate("panel.orders.menu.ExecuteAsMarket") +
                      ((groupCount == 1) ? (" [" + groupStr + "]") :
                       (groupCount == 0) ? ("") : (" " + (Charting.Localization2.Translate("panel.orders.menu.SelectedOrders")) + " [" + groupCount + "]"));
                    // The per-group execute item is shown only when groups exist and the
                    // ExecuteAsMarket key is not hidden, and it is enabled or disabled on the same
                    // group count.
                    ExecuteMenuItemMamTagToolStripMenuItem.Visible = orderGroups.Count > 0 && !Localization.Localizer.IsHidden("panel.orders.menu.ExecuteAsMarket");
                    if (orderGroups.Count <= 0)
                    {
                        Core2.MenuHelper.ApplyValidation(ExecuteMenuItemMamTagToolStripMenuItem, TradeHistory.TradeAccessResult.Create("listGroups.Count <= 0"), null);
                    }
                    else
                    {
                        Core2.MenuHelper.ApplyValidation(ExecuteMenuItemMamTagToolStripMenuItem, TradeHistory.TradeAccessResult.CreateAllowed(), null);
                    }

                    // Children are cleared before they are rebuilt so repeated openings do not
                    // pile up group entries.
                    ExecuteMenuItemMamTagToolStripMenuItem.DropDownItems.Clear();
                    // Any group item is hidden when no groups were found or FUNCTION_MAM is not
                    // allowed, overriding the visibility set just above.
                    if (orderGroups.Count == 0 || !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_MAM", null))
                    {
                        ExecuteMenuItemMamTagToolStripMenuItem.Visible = false;
                    }
                    else if (orderGroups.Count == 1)
                    {
                        // With one group, the item itself carries that group id as text in its Tag
                        // and shows it in brackets.
                        ExecuteMenuItemMamTagToolStripMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.ExecuteAsMarketAllByGroup") + " [" + orderGroups[0] + "]";
                        ExecuteMenuItemMamTagToolStripMenuItem.Tag = orderGroups[0].ToString();
                    }
                    else if (orderGroups.Count > 1)
                    {
                        // With several groups, the parent Tag is cleared and the item gets one
                        // child per group, each with its id as Tag, plus an "All" child. The "All"
                        // Tag joins the ids with commas and a trailing comma; for example, groups
                        // 5 and 7 give "5,7,".
                        ExecuteMenuItemMamTagToolStripMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.ExecuteAsMarketAllByGroup");
                        ExecuteMenuItemMamTagToolStripMenuItem.Tag = null;
                        string groups = "";
                        ToolStripMenuItem menuItem;
                        for (int i = 0; i < orderGroups.Count; i++)
                        {
                            menuItem = new ToolStripMenuItem("[" + orderGroups[i] + "]");
                            menuItem.Click += ExecuteSelectedOrders;
                            menuItem.Tag = orderGroups[i].ToString();
                            ExecuteMenuItemMamTagToolStripMenuItem.DropDownItems.Add(menuItem);                            
                            groups += orderGroups[i] + ",";
                        }
                        menuItem = new ToolStripMenuItem("All");
                        menuItem.Click += ExecuteSelectedOrders;
                        menuItem.Tag = groups;
                        ExecuteMenuItemMamTagToolStripMenuItem.DropDownItems.Add(menuItem);
                    }
                }
                if (CancelMenuItemTagToolStripMenuItem != null)
                {
                    // Evaluates access for a filter built from the clicked order's account,
                    // instrument, side and route. Together with FUNCTION_MAM, this result decides
                    // whether any group cancel entry appears.
                    TradeHistory.TradeAccessResult group0res = TradeHistory.TradeAllowance.Evaluate(
                        new Core2.AccountFilter(new List<Account>() { (orderClicked as TradeOrder).GetAccount() }, (orderClicked as TradeOrder).GetInstrument(), 
                            orderClicked.GetSide(), (orderClicked as TradeOrder).GetRoute()));
                    if (orderClicked != null && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_MAM", null) && group0res.IsAllowed)
                    {
                        // onlyChanged is true when the instrument's position type is ByInstrument
                        // or FUNCTION_CLOSE_POSITIONS_DISABLE is not allowed. It gates the
                        // visibility of every group cancel entry.
                        bool onlyChanged = (orderClicked as TradeOrder).Instrument.TradingPositionType == TradingPositionType.ByInstrument ||
                            !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null);

                        CancelMenuItemTagToolStripMenuItem.DropDownItems.Clear();
                        if (orderGroups.Count == 0)
                        {
                            CancelMenuItemTagToolStripMenuItem.Visible = false;
                        }
                        else if (orderGroups.Count == 1)
                        {
                            // Visibility reads the Tag left by the previous preparation before it
                            // is overwritten with the current group id; a null Tag yields hidden.
                            CancelMenuItemTagToolStripMenuItem.Visible = CancelMenuItemTagToolStripMenuItem.Visible = onlyChanged && CancelMenuItemTagToolStripMenuItem.Tag != null ? !Localization.Localizer.IsHidden(CancelMenuItemTagToolStripMenuItem.Tag.ToString()) : false;
                            CancelMenuItemTagToolStripMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.CancelAllByGroup") + " [" + orderGroups[0] + "]";
                            CancelMenuItemTagToolStripMenuItem.Tag = orderGroups[0].ToString();
                        }
                        else if (orderGroups.Count > 1)
                        {
                            // Same Tag-based visibility rule as the single-group case. The
                            // children below are built like the execute group menu but are wired
                            // to CloseGroup and also hidden unless onlyChanged.
                            CancelMenuItemTagToolStripMenuItem.Visible = onlyChanged && CancelMenuItemTagToolStripMenuItem.Tag != null ? !Localization.Localizer.IsHidden(CancelMenuItemTagToolStripMenuItem.Tag.ToString()) : false;
                            CancelMenuItemTagToolStripMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.CancelAllByGroup");
                            CancelMenuItemTagToolStripMenuItem.Tag = null;
                            string groups = "";
                            ToolStripMenuItem menuItem;
                            for (int i = 0; i < orderGroups.Count; i++)
                            {
                                menuItem = new ToolStripMenuItem("[" + orderGroups[i] + "]");
                                menuItem.Click += CloseGroup;
                                menuItem.Tag = orderGroups[i].ToString();
                                CancelMenuItemTagToolStripMenuItem.DropDownItems.Add(menuItem);
                                menuItem.Visible = onlyChanged;
                                groups += orderGroups[i] + ",";
                            }
                            menuItem = new ToolStripMenuItem("All");
                            menuItem.Click += CloseGroup;
                            menuItem.Tag = groups;
                            CancelMenuItemTagToolStripMenuItem.DropDownItems.Add(menuItem);
                            menuItem.Visible = onlyChanged;
                        }
                    }
                    else
                    {
                        // Hidden when the account filter is not allowed or FUNCTION_MAM is off,
                        // regardless of the groups found.
                        CancelMenuItemTagToolStripMenuItem.Visible = false;
                    }
                }
            }
            else
            {
                // The reason is chosen by precedence: the IsPro check first, then the MAM panel,
                // otherwise no orders selected.
                if (Utils.IsPro())
                {
                    notAllowedResult = TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.ProOnly.ToString());
                }
                else if (Utils.IsMAMPanel())
                {
                    notAllowedResult = TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.MAMOpenedOrderCanNotBeChanged.ToString());
                }
                else
                {
                    notAllowedResult = TradeHistory.TradeAccessResult.Create("No orders selected");
                }
                
                Core2.MenuHelper.ApplyValidation(ModifyMenuItem, notAllowedResult, null);
                if (dropDownMenu != null)
                {
                    Core2.MenuHelper.ApplyValidation(dropDownMenu, notAllowedResult, null);
                    // Without an applicable order, the drop-down's children are cleared so stale
                    // entries from an earlier opening cannot be used.
                    dropDownMenu.DropDownItems.Clear();
                }
                if (Utils.IsMAMPanel())
                {
                    ExecuteMenuItemMamTagToolStripMenuItem.Visible = false;
                }
                if (ExecuteMenuItemTagToolStripMenuItem != null)
                {
                    Core2.MenuHelper.ApplyValidation(ExecuteMenuItemTagToolStripMenuItem, notAllowedResult, null);
                }
                
                // The execute-selected and cancel labels are reset to their plain texts without
                // counts or ids, since nothing is selected for them to describe.
                Core2.MenuHelper.ApplyValidation(ExecuteMenuItemSelected, notAllowedResult, null);
                ExecuteMenuItemSelected.Text = Charting.Localization2.Translate("panel.orders.menu.ExecuteAsMarket");
                Core2.MenuHelper.ApplyValidation(ExecuteMenuItemMamTagToolStripMenuItem, notAllowedResult, null);
                CancelOrderMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.CancelOrder");
                CancelAllByInstrumentMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.CancelAllByInstrument");
                CancelAllFromAccountMenuItem.Text = Charting.Localization2.Translate("panel.orders.menu.CancelAllForAccount");
                CancelMenuItemTagToolStripMenuItem.Visible = false;
                Core2.MenuHelper.ApplyValidation(CancelOrderMenuItem, notAllowedResult, null);
                Core2.MenuHelper.ApplyValidation(CancelAllByInstrumentMenuItem, notAllowedResult, null);
                Core2.MenuHelper.ApplyValidation(CancelAllFromAccountMenuItem, notAllowedResult, null);

                // AllowDrop mirrors the enabled state that the validation just set.
                CancelOrderMenuItem.AllowDrop = CancelOrderMenuItem.Enabled;
            }

            // The closing block runs after either branch and gates the bulk-cancel items with the
            // same precedence: IsPro, then the MAM panel, then an empty panel, then the general
            // trading check.
            if (Utils.IsPro())
            {
                notAllowedResult = TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.ProOnly.ToString());
                Core2.MenuHelper.ApplyValidation(RemoveMenuItem, notAllowedResult, null);
                Core2.MenuHelper.ApplyValidation(subDropDownMenu, notAllowedResult, null);
                Core2.MenuHelper.ApplyValidation(secondSubDropDownMenu, notAllowedResult, null);
            }
            else if (Utils.IsMAMPanel())
            {
                notAllowedResult = TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.MAMOpenedOrderCanNotBeChanged.ToString());
                Core2.MenuHelper.ApplyValidation(RemoveMenuItem, notAllowedResult, null);
                Core2.MenuHelper.ApplyValidation(subDropDownMenu, notAllowedResult, null);
                Core2.MenuHelper.ApplyValidation(secondSubDropDownMenu, notAllowedResult, null);
            }
            else if (GetAllOrders().Count <= 0)
            {
                notAllowedResult = TradeHistory.TradeAccessResult.Create("No orders");
                Core2.MenuHelper.ApplyValidation(RemoveMenuItem, notAllowedResult, null);
                // In the empty-panel case, secondSubDropDownMenu is left as it was.
                Core2.MenuHelper.ApplyValidation(subDropDownMenu, notAllowedResult, null);
            }
            else
            {
                // When general trading is not allowed and no orders are visible, all three items
                // are disabled and the method returns before the enabling below.
                if (!TradeHistory.TradeAllowance.CheckGeneralTrading(false, true).IsAllowed && visibleOrders.Count == 0)
                {
                    notAllowedResult = TradeHistory.TradeAccessResult.Create("No orders selected");
                    Core2.MenuHelper.ApplyValidation(RemoveMenuItem, notAllowedResult, null);
                    Core2.MenuHelper.ApplyValidation(subDropDownMenu, notAllowedResult, null);
                    Core2.MenuHelper.ApplyValidation(secondSubDropDownMenu, notAllowedResult, null);
                    return;
                }

                // Otherwise all three items are enabled, overriding earlier settings such as the
                // subDropDownMenu state derived from the cancel check.
                RemoveMenuItem.Enabled = true;
                subDropDownMenu.Enabled = true;
                secondSubDropDownMenu.Enabled = true;
            }
        }
    }
}
