/*
 * Refreshes the orders panel's context menu just before it opens, deciding for each command
 * whether it is shown, whether it is enabled, what caption it carries and what tooltip explains a
 * refusal. preparePopup reads the current selection from TradeMainPanel.selected and looks up menu
 * items by command id. It then applies feature checks from AppContext's FunctionAccess and
 * localization-tag checks. After that it runs either the selection branch, taken when a first
 * selected order exists and cancel windows are not hidden, or the fallback branch. It ends with a
 * chain of early returns for the cancel-all commands. Verdicts come from TradingInfo checks as
 * ActionStatus or GroupSummary values passed to setCustomTooltipToolStripItem, and
 * CountNonGroupOrders supplies the count and order ID used in the Execute As Market caption.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System.Collections;
using AdvancedCharts;
using Resources;


namespace Positions
{
    [TradeControlDescription("OrdersPanel")]
    public partial class OrdersPanel : PanelBase
    {
        #region Popup Menu Management
        /// <summary>
        /// Calls the base implementation first, so every visibility, caption and tooltip set here
        /// is applied on top of what the base class prepared.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();
            #region Collect Information
            // The selection holds OrderTableRow entries; order is the first row's order, or null
            // when nothing is selected, and that null test picks the main branch further down.
            ArrayList selectedOrders = TradeMainPanel.selected;
            // ordersArray is the list handed to the TradingInfo checks for the selection, while
            // ordersArrayAll below is built straight from the rows.
            List<Order> ordersArray = GetSelectedOrders();
            Order order = selectedOrders.Count > 0 ? ((OrderTableRow)selectedOrders[0]).order : null;

            // Items are resolved by command id, and several uses below test them for null before
            // touching them.
            ToolStripMenuItem miModifyOrder = GetMenuCommandById("panel.orders.menu.ModifyOrder");
            ToolStripMenuItem miExecuteAsMarket = GetMenuCommandById("panel.orders.menu.ExecuteAsMarket");
            ToolStripMenuItem miCancelOrder = GetMenuCommandById("panel.orders.menu.CancelOrder");
            ToolStripMenuItem miCancelAllByInstrument = GetMenuCommandById("panel.orders.menu.CancelAllByInstrument");
            ToolStripMenuItem miCancelAllForAccount = GetMenuCommandById("panel.orders.menu.CancelAllForAccount");
            ToolStripMenuItem miCancelAllOrders = GetMenuCommandById("panel.orders.menu.CancelAllOrders");
            ToolStripMenuItem m_miRemove = GetMenuCommandById("panel.orders.menu.Remove");
            ToolStripMenuItem miLinkAsOCO = GetMenuCommandById("panel.orders.menu.LinkAsOCO");
            ToolStripMenuItem miUnLinkAsOCO = GetMenuCommandById("panel.orders.menu.UnLinkAsOCO");
            ToolStripMenuItem miExecuteAsMarket_selected = GetMenuCommandById("panel.orders.menu.ExecuteAsMarket_selected");

            // An item whose Tag still equals a raw localization tag is treated as untranslated and
            // hidden; the same test recurs for many items below.
            miCancelReplaceBracket.Available = !Language.isLocalizationTag(miCancelReplaceBracket.Tag.ToString());
            // The checked states mirror current panel state, so reopening the menu reflects
            // toggles made since the last opening.
            miGroupByStrategy.Checked = TradeMainPanel.showStrategyGroup;
            checkTwsToolBarMenuVisibility.Checked = ShowToolBar;
            checkTwsToolBarMenuVisibility.Available = isTWSConnectionMode;

            // The visibility set here is replaced by the account check further down, and again
            // inside the selection branch.
            if (miCancelAllByInstrument != null)
                miCancelAllByInstrument.Visible = !Language.isLocalizationTag("panel.orders.menu.CancelAllByInstrument");

            if (miCancelAllForAccount != null)
                miCancelAllForAccount.Visible = !Language.isLocalizationTag("panel.orders.menu.CancelAllForAccount");

            // Trading being enabled gates modify, cancel, execute and remove; protective orders
            // being available hides Set SL/TP instead.
            bool isFunctionTradingEnabled = AppContext.getInstance().FunctionAccess.isFunctionEnabled("FUNCTION_TRADING");
            bool protectiveOrders = AppContext.getInstance().FunctionAccess.isFunctionAvailable("PROTECTIVE_ORDERS");
            bool bOneSLTPOrder = true;

            // Cancel is also hidden whenever the cancel-windows hiding mode is on.
            if (miCancelOrder != null)
                miCancelOrder.Visible = isFunctionTradingEnabled && !Language.isLocalizationTag(miCancelOrder.Tag.ToString()) && !Utils.hideCancelWindowsEnabled();

            if (miModifyOrder != null)
                miModifyOrder.Visible = isFunctionTradingEnabled && !Language.isLocalizationTag(miModifyOrder.Tag.ToString());

            // Set SL/TP needs trading enabled, protective orders unavailable and a translated
            // caption.
            if (m_SetSLTPMenuItem != null)
                m_SetSLTPMenuItem.Visible = isFunctionTradingEnabled && !protectiveOrders && !Language.isLocalizationTag(m_SetSLTPMenuItem.Tag.ToString()) && bOneSLTPOrder;

            if (miExecuteAsMarket != null)
                miExecuteAsMarket.Visible = isFunctionTradingEnabled && !Language.isLocalizationTag(miExecuteAsMarket.Tag.ToString());

            if (miExecuteAsMarket != null)
                miExecuteAsMarket_selected.Visible = !Language.isLocalizationTag(miExecuteAsMarket_selected.Tag.ToString()) && !Utils.hideCancelWindowsEnabled();

            if (m_miRemove != null)
                m_miRemove.Visible = isFunctionTradingEnabled && !Language.isLocalizationTag(m_miRemove.Tag.ToString());

            // Both cancel-all-by items now take their visibility from the selected-accounts
            // permission alone, overriding the localization result set above.
            if (miCancelAllByInstrument != null)
                miCancelAllByInstrument.Visible = TradingInfo.CheckSelectedAccounts(false, true).IsAllowed;

            if (miCancelAllForAccount != null)
                miCancelAllForAccount.Visible = TradingInfo.CheckSelectedAccounts(false, true).IsAllowed;

            // Collects each selected row's order in selection order so the OCO link item shows
            // when Utils.allIsNotOCO accepts the set and the unlink item shows when
            // Utils.allOrdersContainOneOCO does.
            List<Order> ordersArrayAll = new List<Order>();
            foreach (OrderTableRow item in selectedOrders)
            {
                ordersArrayAll.Add(item.order);
            }
            miLinkAsOCO.Visible = Utils.allIsNotOCO(ordersArrayAll) && !Language.isLocalizationTag(miLinkAsOCO.Tag.ToString());
            miUnLinkAsOCO.Visible = Utils.allOrdersContainOneOCO(ordersArrayAll) && !Language.isLocalizationTag(miUnLinkAsOCO.Tag.ToString());
            #endregion


            #region Set Context Menu Commands State
            //enable/ disable cancel all orders
            ActionStatus cancelAllOrdersReason = selectedOrders.Count > 0 ? ActionStatus.NoReason() : ActionStatus.IsAllowedResponceReasonCreator(Language.getLocalizedStringOrOriginal("IsAllowedResponceReason.NoOrdersSelected"));
            // One verdict, no reason when at least one row is selected and a "no orders selected"
            // reason otherwise, is applied in turn to cancel-selected, cancel-by-group and both
            // modify-all-by items through the reused variable o.
            ToolStripMenuItem o = miCancelSelected;
            if (o != null)
            {
                o.setCustomTooltipToolStripItem(cancelAllOrdersReason);
            }
            o = miCancelSelectedByGroup;
            if (o != null)
            {
                o.setCustomTooltipToolStripItem(cancelAllOrdersReason);
            }
            o = miModifyAllByNewOffset;
            if (o != null)
            {
                o.setCustomTooltipToolStripItem(cancelAllOrdersReason);
            }
            o = miModifyAllByNewPercent;
            if (o != null)
            {
                o.setCustomTooltipToolStripItem(cancelAllOrdersReason);
            }

            // reason stays null until the fallback branch or one of the closing early returns
            // builds it.
            ActionStatus reason = null;
            if (miCancelAllOrders != null)
            {
                miCancelAllOrders.Visible = TradingInfo.CheckSelectedAccounts(false, true).IsAllowed && !Language.isLocalizationTag("panel.orders.menu.CancelAllOrders");
                // With internal orders excluded, a count above zero enables Cancel All Orders; at
                // zero only the "No orders" tooltip is set and Enabled is left as it was.
                if (getAllOrdersExceptInternal().Count > 0)
                {
                    miCancelAllOrders.Enabled = true;
                }
                else
                {
                    miCancelAllOrders.setCustomTooltipToolStripItem(ActionStatus.IsAllowedResponceReasonCreator("No orders"));
                }
            }

            // Copies every order from the order cache via getOrders(false), so this Execute As
            // Market verdict covers all cached orders rather than the selection.
            List<Order> ordersFullArray = new List<Order>(from Order o1 in AppContext.getInstance().FunctionAccess.getOrderCache().getOrders(false) select o1);
            GroupSummary iarr_exec_rm = TradingInfo.CheckExecuteAsMarket(ordersFullArray.ToArray());
            miExecuteAsMarket.setCustomTooltipToolStripItem(iarr_exec_rm);

            // The selection branch needs both a first selected order and cancel windows not
            // hidden; otherwise the else branch below gives every selection-based item one shared
            // refusal.
            if (order != null && !Utils.hideCancelWindowsEnabled()) //cancel only selected orders
            {
                // iarr is kept, because the modify-all item's visibility later depends on it as
                // well.
                GroupSummary iarr = TradingInfo.CheckModify(ordersArray.ToArray());
                if (miModifyOrder != null)
                    miModifyOrder.setCustomTooltipToolStripItem(iarr);

                // The cancel verdict for the selection gates the strategy-group cancel item and
                // becomes the tooltip of the single-cancel item.
                GroupSummary arrCAOB = TradingInfo.CheckCancel(ordersArray.ToArray());
                miCancelAllByInstrument.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.CancelAllByInstrument");
                miCancelAllForAccount.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.CancelAllForAccount");

                if (miCancelByStrategyGroup != null)
                    miCancelByStrategyGroup.Enabled = arrCAOB.IsAllowed;

                miCancelAllByInstrument.Visible = TradingInfo.CheckSelectedAccounts(false, true).IsAllowed && !Language.isLocalizationTag("panel.orders.menu.CancelAllByInstrument");
                miCancelAllForAccount.Visible = TradingInfo.CheckSelectedAccounts(false, true).IsAllowed && !Language.isLocalizationTag("panel.orders.menu.CancelAllForAccount");

                miCancelOrder.setCustomTooltipToolStripItem(arrCAOB);
                // The two cancel-all checks differ only in the positional booleans, one pattern
                // for the instrument item and one for the account item, both judged from the first
                // selected order.
                miCancelAllByInstrument.setCustomTooltipToolStripItem(TradingInfo.CheckCancelAll(order, false, true, false));
                miCancelAllForAccount.setCustomTooltipToolStripItem(TradingInfo.CheckCancelAll(order, false, false, true));
                // Caption example: with three rows selected it reads the localized CancelSelected
                // text, a space, the SelectedOrders text and " [3]"; with one row it is the
                // CancelOrder text and the order ID in brackets.
                if (selectedOrders.Count > 1)
                {
                    miCancelOrder.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.CancelSelected") + " " + Language.getLocalizedStringOrOriginal("panel.orders.menu.SelectedOrders") + " [" + selectedOrders.Count + "]";
                }
                else
                {
                    miCancelOrder.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.CancelOrder") + " [" + order.getOrderID() + "]";
                }

                //Check for MAM
                bool someOrdersDoNotExist = false;
                // Builds the distinct managed account group IDs of existing orders, so rows in
                // groups 5, 5 and 7 give [5, 7]; a non-existing order sets someOrdersDoNotExist,
                // and rows with a null order are skipped.
                List<long> listGroups = new List<long>();
                foreach (OrderTableRow item in selectedOrders)
                {
                    if (item.order != null && item.order.isExistOrder() && !listGroups.Contains(item.order.getManagedAccountGroupID()))
                    {
                        listGroups.Add(item.order.getManagedAccountGroupID());
                    }
                    else if (item.order != null && !item.order.isExistOrder())
                    {
                        someOrdersDoNotExist = true;
                    }
                }

                if (miModifyAllOrders != null)
                {
                    // Modify All is enabled only for exactly one group with every order existing,
                    // and shown only when modify is allowed, a group exists, the MAM function is
                    // available and the caption is translated.
                    miModifyAllOrders.Enabled = listGroups.Count == 1 && !someOrdersDoNotExist;
                    miModifyAllOrders.ToolTipText = "";  
                    miModifyAllOrders.Visible = iarr.IsAllowed && listGroups.Count > 0 && FunctionAccess.IsFunctionAvailable("FUNCTION_MAM", (Account)null) && !Language.isLocalizationTag(miModifyAllOrders.Tag.ToString());
                }

                // Separate SL and TP modify verdicts; either one being allowed is enough to enable
                // Set SL/TP below.
                GroupSummary isAllow1 = TradingInfo.CheckModifySL(ordersArray.ToArray());
                GroupSummary isAllow2 = TradingInfo.CheckModifyTP(ordersArray.ToArray());
                bool isRelatedOrders = false;
                // isRelatedOrders turns true at the first selected row that is neither an SL nor a
                // TP order, nor of sec type 10031 with a parent ID other than "-1" or empty.
                foreach (OrderTableRow item in TradeMainPanel.selected)
                {
                    if (!item.order.IsSLOrder && !item.order.IsTPOrder && !(item.order.getSecType() == 10031 && item.order.getParentID() != "-1" && item.order.getParentID() != "") )
                    {
                        isRelatedOrders = true;
                        break;
                    }
                }

                #region ModifyAllByOffset
                if (m_SetSLTPMenuItem != null)
                {
                    // The combined SL-or-TP verdict is stored in bModifyAllEnable; when both are
                    // refused, the SL verdict supplies the tooltip.
                    bModifyAllEnable = isAllow1.IsAllowed || isAllow2.IsAllowed;
                    if (!bModifyAllEnable)
                    {
                        m_SetSLTPMenuItem.setCustomTooltipToolStripItem(isAllow1);
                    }
                    else
                    {
                        m_SetSLTPMenuItem.Enabled = true;
                    }

                    // Set after the enable decision, so a selection without any related order ends
                    // with this refusal even if SL or TP modify was allowed.
                    if (!isRelatedOrders)
                    {
                        m_SetSLTPMenuItem.setCustomTooltipToolStripItem(ActionStatus.IsAllowedResponceReasonCreator("Selected no SLTP order"));
                    }

                    // The group checks run only when the item is still enabled and more than one
                    // row is selected.
                    if (m_SetSLTPMenuItem.Enabled && TradeMainPanel.selected.Count > 1)
                    {
                        bool isAllowToModifyGroupOfOrders = true;
                        bool isToSetCheckTPSLOption = false;
                        foreach (OrderTableRow item in TradeMainPanel.selected)
                        {
                            // A row whose SL or TP price is set in absolute PRICE mode stops the
                            // scan and refuses group modification.
                            if ((!double.IsNaN(item.order.getSLPriceForCancel()) && item.order.getSLOffsetType() == StopLevelMode.BaseOffsetType.PRICE)
                                || (!double.IsNaN(item.order.getTPPriceForCancel()) && item.order.getTPOffsetType() == StopLevelMode.BaseOffsetType.PRICE))
                            {
                                isAllowToModifyGroupOfOrders = false;
                                break;
                            }
                            // A row with no TP price and either no SL price or an SL in
                            // BID_ASK_AS_POINTS mode, outside the OTC product class, stops the
                            // scan with the offset-option refusal; since both tests break, at most
                            // one flag is set, from the first row that trips either.
                            if (double.IsNaN(item.order.getTPPriceForCancel()) && (double.IsNaN(item.order.getSLPriceForCancel()) || item.order.getSLOffsetType() == StopLevelMode.BaseOffsetType.BID_ASK_AS_POINTS))
                            {
                                if (!Utils.isOTCProductClass())
                                {
                                    isToSetCheckTPSLOption = true;
                                    break;
                                }
                            }
                        }
                        if (!isAllowToModifyGroupOfOrders)
                        {
                            m_SetSLTPMenuItem.setCustomTooltipToolStripItem(ActionStatus.IsAllowedResponceReasonCreator("To modify group of orders, each one has to take SL/TP values in offset"));
                        }
                        if (isToSetCheckTPSLOption)
                        {
                            m_SetSLTPMenuItem.setCustomTooltipToolStripItem(ActionStatus.IsAllowedResponceReasonCreator("To modify group of orders, the option Set SL/TP values in offset has to take value true"));
                        }
                    }

                    // The quick SL/TP submenu is filled on demand by calling the dropdown handler
                    // with null arguments when the item is enabled and empty, and cleared when
                    // disabled so stale entries do not stay behind.
                    if (m_SetSLTPMenuItem.DropDownItems != null)
                    {
                        if (m_SetSLTPMenuItem.Enabled == true && m_SetSLTPMenuItem.DropDownItems.Count == 0)
                        {
                            OnQuickSltpDropDownOpening(null, null); 
                        }

                        if (m_SetSLTPMenuItem.Enabled == false)
                        {
                            m_SetSLTPMenuItem.DropDownItems.Clear();
                        }
                    }
                }
                #endregion


                // The count from CountNonGroupOrders decides both the tooltip and the caption of
                // the selected-orders Execute As Market item.
                if (miExecuteAsMarket != null)
                {
                    string loggedInAccoutnName = null;
                    int num = CountNonGroupOrders(ordersArray, out loggedInAccoutnName);
                    iarr_exec_rm = TradingInfo.CheckExecuteAsMarket(ordersArray.ToArray());
                    // With at least one counted order the selection verdict is shown; with none,
                    // the MAM refusal is shown instead.
                    if (num > 0)
                    {
                        miExecuteAsMarket_selected.setCustomTooltipToolStripItem(iarr_exec_rm);
                    }
                    else
                    {
                        miExecuteAsMarket_selected.setCustomTooltipToolStripItem(ActionStatus.IsAllowedResponceReasonCreator("Unable to modify order opened through MAM panel"));
                    }
                    o = miExecuteAsMarket_selected;
                    string text = Language.getLocalizedStringOrOriginal("panel.orders.menu.ExecuteAsMarket");
                    string str;
                    // Caption example: 0 gives the bare localized text, 1 appends " [" plus the
                    // returned order ID plus "]", and 3 appends a space, the SelectedOrders text
                    // and " [3]".
                    switch (num)
                    {
                        case 0:
                            str = "";
                            break;
                        case 1:
                            str = " [" + loggedInAccoutnName + "]";
                            break;
                        default:
                            str = " " + Language.getLocalizedStringOrOriginal("panel.orders.menu.SelectedOrders") + " [" + num.ToString() + "]";
                            break;
                    }
                    o.Text = text + str;

                    // The group item shows when at least one group exists and its caption is
                    // translated, and its dropdown is emptied so it is rebuilt on every opening.
                    miExecuteAsMarketAllByGroup.Visible = listGroups.Count > 0 && !Language.isLocalizationTag("panel.orders.menu.ExecuteAsMarket");
                    if (listGroups.Count <= 0)
                    {
                        miExecuteAsMarketAllByGroup.setCustomTooltipToolStripItem(ActionStatus.IsAllowedResponceReasonCreator("listGroups.Count <= 0"));
                    }
                    else
                    {
                        miExecuteAsMarketAllByGroup.setCustomTooltipToolStripItem(ActionStatus.NoReason());
                    }
                    miExecuteAsMarketAllByGroup.DropDownItems.Clear();

                    // With no groups or no MAM function it is hidden; one group goes into caption
                    // and Tag; several groups give one sub-item per group plus "All", whose Tag
                    // joins the IDs with a trailing comma, so groups 5 and 7 give "5,7,".
                    if (listGroups.Count == 0 || !FunctionAccess.IsFunctionAvailable("FUNCTION_MAM", (Account)null))
                    {
                        miExecuteAsMarketAllByGroup.Visible = false;
                    }
                    else if (listGroups.Count == 1)
                    {
                        miExecuteAsMarketAllByGroup.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.ExecuteAsMarketAllByGroup") + " [" + listGroups[0].ToString() + "]";
                        miExecuteAsMarketAllByGroup.Tag = listGroups[0].ToString();
                    }
                    else if (listGroups.Count > 1)
                    {
                        miExecuteAsMarketAllByGroup.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.ExecuteAsMarketAllByGroup");
                        miExecuteAsMarketAllByGroup.Tag = null;
                        string strAll = "";
                        for (int i = 0; i < listGroups.Count; i++)
                        {
                            ToolStripMenuItem tsmi = new ToolStripMenuItem("[" + listGroups[i].ToString() + "]");
                            tsmi.Click += executeAsMarketAllByGroup_Click;
                            tsmi.Tag = listGroups[i].ToString();
                            miExecuteAsMarketAllByGroup.DropDownItems.Add(tsmi);
                            strAll += listGroups[i].ToString() + ",";
                        }
                        ToolStripMenuItem allTsmi = new ToolStripMenuItem("All");
                        allTsmi.Click += executeAsMarketAllByGroup_Click;
                        allTsmi.Tag = strAll;
                        miExecuteAsMarketAllByGroup.DropDownItems.Add(allTsmi);
                    }
                }

                #region CancelAllByGroup
                if (miCancelAllOrdersByGroup != null)
                {
                    // The account check uses the first selected order's account, symbol, sec type
                    // and product class.
                    ActionStatus iarr2 = TradingInfo.CheckAccounts(new AccountsRequest(new List<Account>() { order.getAccount() }, order.getSymbol(), order.getSecType(), order.productClass));
                    if (order != null && FunctionAccess.IsFunctionAvailable("FUNCTION_MAM", (Account)null) && iarr2.IsAllowed)
                    {
                        // Managed accounts count as present when the first order's managed account
                        // is of DEPO position type or the close-positions-disable function is not
                        // available.
                        bool bHasManagedAccounts = order.managedAccount.TradingPositionType == TradingPositionType.DEPO || FunctionAccess.IsFunctionAvailable("FUNCTION_CLOSE_POSITIONS_DISABLE", (Account)null) == false;
                        // Emptied first so each opening rebuilds the group submenu from the
                        // current selection.
                        miCancelAllOrdersByGroup.DropDownItems.Clear();
                        if (listGroups.Count == 0)
                        {
                            miCancelAllOrdersByGroup.Visible = false;
                        }
                        else if (listGroups.Count == 1)
                        {
                            // Visibility follows the item's own command id, not the group ID stored
                            // in the Tag just below. The multi-group branch does the same.
                            miCancelAllOrdersByGroup.Visible = bHasManagedAccounts && !Language.isLocalizationTag("panel.orders.menu.CancelAllByGroup");
                            miCancelAllOrdersByGroup.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.CancelAllByGroup") + " [" + listGroups[0].ToString() + "]";
                            miCancelAllOrdersByGroup.Tag = listGroups[0].ToString();
                        }
                        else if (listGroups.Count > 1)
                        {
                            // Same layout as the execute-by-group submenu, with the cancel handler
                            // on each sub-item and every sub-item's visibility following
                            // bHasManagedAccounts.
                            miCancelAllOrdersByGroup.Visible = bHasManagedAccounts && !Language.isLocalizationTag("panel.orders.menu.CancelAllByGroup");
                            miCancelAllOrdersByGroup.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.CancelAllByGroup");
                            miCancelAllOrdersByGroup.Tag = null;
                            string strAll = "";
                            for (int i = 0; i < listGroups.Count; i++)
                            {
                                ToolStripMenuItem tsmi = new ToolStripMenuItem("[" + listGroups[i].ToString() + "]");
                                tsmi.Click += cancelOrderGroup_Popup;
                                tsmi.Tag = listGroups[i].ToString();

                                miCancelAllOrdersByGroup.DropDownItems.Add(tsmi);
                                tsmi.Visible = bHasManagedAccounts;
                                strAll += listGroups[i].ToString() + ",";
                            }
                            ToolStripMenuItem allTsmi = new ToolStripMenuItem("All");
                            allTsmi.Click += cancelOrderGroup_Popup;
                            allTsmi.Tag = strAll;

                            miCancelAllOrdersByGroup.DropDownItems.Add(allTsmi);
                            allTsmi.Visible = bHasManagedAccounts;
                        }
                    }
                    else
                    {
                        // Hidden when there is no first order, the MAM function is unavailable or
                        // the account check refuses.
                        miCancelAllOrdersByGroup.Visible = false;
                    }
                }
                #endregion
            }
            #endregion
            else
            {
                // Reason precedence: the auto-spreader filter first, then cancel-windows hiding,
                // otherwise a plain "No orders selected".
                if (Utils.filterAutoSpreaderEnabled())
                {
                    reason = ActionStatus.IsAllowedResponceReasonCreator(IsAllowedResponceReason.AUTO_SPREADER_ORDER.ToString());
                }
                else if (Utils.hideCancelWindowsEnabled())
                {
                    reason = ActionStatus.IsAllowedResponceReasonCreator(IsAllowedResponceReason.OMS_CANCEL_WINDOWS_HIDING.ToString());
                }
                else
                {
                    reason = ActionStatus.IsAllowedResponceReasonCreator("No orders selected");
                }

                miModifyOrder.setCustomTooltipToolStripItem(reason);
                if (m_SetSLTPMenuItem != null)
                {
                    m_SetSLTPMenuItem.setCustomTooltipToolStripItem(reason);
                    m_SetSLTPMenuItem.DropDownItems.Clear();
                }

                // In hiding mode the execute-by-group item is removed entirely rather than only
                // carrying a refusal tooltip.
                if (Utils.hideCancelWindowsEnabled())
                {
                    miExecuteAsMarketAllByGroup.Visible = false;
                }

                if (miModifyAllOrders != null)
                {
                    miModifyAllOrders.setCustomTooltipToolStripItem(reason);
                }

                miExecuteAsMarket_selected.setCustomTooltipToolStripItem(reason);
                // Captions are reset to plain localized text so counts or IDs from an earlier
                // opening do not linger.
                miExecuteAsMarket_selected.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.ExecuteAsMarket");

                miExecuteAsMarketAllByGroup.setCustomTooltipToolStripItem(reason);

                miCancelOrder.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.CancelOrder");
                miCancelAllByInstrument.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.CancelAllByInstrument");
                miCancelAllForAccount.Text = Language.getLocalizedStringOrOriginal("panel.orders.menu.CancelAllForAccount");

                miCancelAllOrdersByGroup.Visible = false;
                miCancelOrder.setCustomTooltipToolStripItem(reason);
                miCancelAllByInstrument.setCustomTooltipToolStripItem(reason);
                miCancelAllForAccount.setCustomTooltipToolStripItem(reason);
                // Drag-drop on the cancel item follows its current enabled state.
                miCancelOrder.AllowDrop = miCancelOrder.Enabled;
            } //if (order != null && !Utils.hideCancelWindowsEnabled())

            // The cancel-all commands are checked in order: auto-spreader filter, cancel-windows
            // hiding, no orders, then no account permission with no selection; the first match
            // sets its reason and returns.
            if (Utils.filterAutoSpreaderEnabled())
            {
                reason = ActionStatus.IsAllowedResponceReasonCreator(IsAllowedResponceReason.AUTO_SPREADER_ORDER.ToString());
                miCancelAllOrders.setCustomTooltipToolStripItem(reason);
                miCancelByStrategyGroup.setCustomTooltipToolStripItem(reason);
                miCancelAllFiltered.setCustomTooltipToolStripItem(reason);
                return;
            }

            if (Utils.hideCancelWindowsEnabled())
            {
                reason = ActionStatus.IsAllowedResponceReasonCreator(IsAllowedResponceReason.OMS_CANCEL_WINDOWS_HIDING.ToString());
                miCancelAllOrders.setCustomTooltipToolStripItem(reason);
                miCancelByStrategyGroup.setCustomTooltipToolStripItem(reason);
                miCancelAllFiltered.setCustomTooltipToolStripItem(reason);
                return;
            }

            // In this case the filtered-cancel item keeps whatever state it already had, unlike
            // the other early returns.
            if (getAllOrdersExceptInternal().Count <= 0)
            {
                reason = ActionStatus.IsAllowedResponceReasonCreator("No orders");
                miCancelAllOrders.setCustomTooltipToolStripItem(reason);
                miCancelByStrategyGroup.setCustomTooltipToolStripItem(reason);
                return;
            }

            // Refused only when both hold: the selected-accounts check fails and nothing is
            // selected.
            if (!TradingInfo.CheckSelectedAccounts(false, true).IsAllowed && ordersArray.Count == 0)
            {
                reason = ActionStatus.IsAllowedResponceReasonCreator("No orders selected");
                miCancelAllOrders.setCustomTooltipToolStripItem(reason);
                miCancelByStrategyGroup.setCustomTooltipToolStripItem(reason);
                miCancelAllFiltered.setCustomTooltipToolStripItem(reason);
                return;
            }
            // Reached only when no early return fired, so all three cancel-all items become
            // enabled.
            miCancelAllOrders.Enabled = true;
            miCancelByStrategyGroup.Enabled = true;
            miCancelAllFiltered.Enabled = true;
        }

        /// <summary>
        /// Counts the non-null orders for which isExistOrder returns false and returns the ID of
        /// the last one counted, or null at zero; for three orders where the second and third fail
        /// the test, it returns 2 and the third's ID, and callers use that ID only when the count
        /// is 1.
        /// </summary>
        private int CountNonGroupOrders(List<Order> ordersArray, out string singleOrderID)
        {
            int loggedInAccoutnOrders = 0;
            singleOrderID = null;
            Order order;
            for (int i = 0; i < ordersArray.Count; i++)
            {
                order = ordersArray[i];
                if (order != null)
                {
                    if (!order.isExistOrder())
                    {
                        loggedInAccoutnOrders++;
                        singleOrderID = order.getOrderID();
                    }
                }
            }
            return loggedInAccoutnOrders;
        }
        #endregion

    }
}
