/*
 * Closes positions and cancels their orders for the positions panel, and handles the panel's theme
 * changes, teardown, order responses and grid clicks. ClosePositionsByMode builds a list of
 * position IDs from explicit IDs, the open-orders cache, selected rows or visible rows, depending
 * on the mode. It then passes that list to ClosePositionsByIds, which hands the matching positions
 * to CloseGroupedPositions and rewrites the same list in place. The rewritten list then drives
 * strategy-order cancellation and the filtering of leftover orders. The grid and menu handlers set
 * closePlacedFrom before calling ClosePositions, so the close is tagged with where it started.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountSelection;
using Accounts;
using App.Panels;
using Core2;
using DateSelector;
using Instruments2;
using Messages;
using OrderEntry2;
using QuickTableControls;
using TableRow = QuickTableControls.TableRow;

using AccountFilter = Trading.Orders2.OrderFilter;
using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using ActiveTradeManager = Charting.ActiveTradeManager;
using Condition2 = OrderTypes.Condition;
using TotalsCalculator = com.TalnoNor.Trading.cache.TotalsCalculator;
using ClosePositionMessage = App.Messages.OrderDetailsMessage;
using PositionMessageCache = TradeHistory.PositionOrderCache;
using QuickSltpManagerForm = App.Trading.Ui.QuickSltpManagerForm;
namespace Positions
{
    [Controls2.ScreenName("PositionsPanel")]
    public partial class PositionsPanel : ApplicationPanelBase
    {
        #region Agent methods

        /// <summary>
        /// Generic method for close positions
        /// </summary>
        /// <param name="mode">Mode (visible, selected or all positions)</param>
        /// <param name="instrument">Instrument</param>
        /// <param name="posIDs">List PositionIDs</param>
        /// <param name="needCancelOrders">Cancel orders or not</param>
        /// <param name="selectedPositions">Selected positions</param>
        /// <param name="visibleInTablePositions">Visible positions</param>
        /// <param name="placedFrom">Place from</param>
        /// <param name="app">App instance</param>
        public static void ClosePositionsByMode(PositionCloseAction mode, Trading.Orders.IInstrument instrument, List<string> posIDs, bool needCancelOrders,
            List<OrderTypes.Position2> selectedPositions, List<OrderTypes.Position2> visibleInTablePositions, PlacedFrom placedFrom = PlacedFrom.OTHER, AppContext app = null)
        {
            // Any exception is only logged, so a failure part-way through can leave some positions
            // closed and the orders not cancelled.
            try
            {
                if (app == null)
                    app = AppContext.Instance;

                // positionIds is the list handed on to closing and cancelling, instruments holds
                // distinct instrument-name and account-login pairs for CLOSE_SELECTED, and tOrders
                // holds the close messages the IDs are read from.
                var positionIds = new List<string>();
                var instruments = new List<string[]>();
                var tOrders = new List<ClosePositionMessage>();

                // Explicit IDs are used only in CLOSE_BY_IDS mode with a non-null list. The
                // caller's list object is used as is, so ClosePositionsByIds later rewrites the
                // caller's own list. If the list is null, the mode falls through to the
                // visible-rows branch, where none of its mode checks match and no ID is added.
                if (mode == PositionCloseAction.CLOSE_BY_IDS && posIDs != null)
                {
                    positionIds = posIDs;
                }
                else
                {
                    // CLOSE_ALL with order cancellation takes its IDs from every close message the
                    // cache can build, not from the table. Both the selection and the visible rows
                    // are ignored here.
                    if (needCancelOrders && mode == PositionCloseAction.CLOSE_ALL)
                    {
                        tOrders = ((PositionMessageCache)global::Charting.UserSession.Current.DCache.OpenOrdersCache).GetClosePositionMessages();
                        foreach (var t in tOrders)
                            if (!string.IsNullOrEmpty(t.Comment))
                                positionIds.Add(t.Comment);
                    }
                    else
                    {
                        // CLOSE_SELECTED works per selected position whose instrument matches the
                        // given instrument. It collects every cached position on the same tradable
                        // and account, not just the selected row.
                        if (mode == PositionCloseAction.CLOSE_SELECTED)
                        {
                            foreach (var pItPosition in selectedPositions)
                            {
                                if (pItPosition != null && pItPosition.GetInstrument() == instrument)
                                {
                                    // The pair is added only once, so selecting two positions on
                                    // the same instrument and account gives one entry. The
                                    // order-cancelling step later matches orders against these
                                    // pairs.
                                    if (instruments.Find(delegate (string[] points)
                                    {
                                        return points[0] == pItPosition.Tradable.FullName &&
                                               points[1] == pItPosition.GetAccount().AccountLogin;
                                    }) == null)
                                    {
                                        instruments.Add(new[]
                                        {
                                            pItPosition.Tradable.FullName,
                                            pItPosition.GetAccount().AccountLogin
                                        });
                                    }
                                    foreach (var oPz in global::Charting.UserSession.Current.DCache.OpenOrdersCache.GetPositions(
                                        pItPosition.Tradable, pItPosition.GetAccount()))
                                    {
                                        var container = ((PositionMessageCache)
                                            global::Charting.UserSession.Current.DCache.OpenOrdersCache).CreateClosePositionMessage(oPz);
                                        // A cached position's message is kept only when its
                                        // account login and tradable ID match the selected
                                        // position. It also has to be absent from tOrders already
                                        // and carry a non-empty position ID in Comment.
                                        if (container.Account != null && container.Instrument != null &&
                                            container.Account.AccountLogin == pItPosition.GetAccount().AccountLogin && container.Instrument.TradableId == pItPosition.Tradable.TradableId && !tOrders.Contains(container))
                                        {
                                            if (!string.IsNullOrEmpty(container.Comment))
                                            {
                                                tOrders.Add(container);
                                                positionIds.Add(container.Comment);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In all other modes a close message is built for each visible row,
                            // with the position ID stored in Comment. Positions filtered out of
                            // the table are therefore never considered.
                            foreach (var pItPosition in visibleInTablePositions)
                            {
                                var container = new ClosePositionMessage();
                                container.Account = pItPosition.GetAccount();
                                container.Contract = pItPosition.Tradable;
                                container.Instrument = pItPosition.GetInstrument().InstrumentDescription;
                                container.Comment = pItPosition.GetPositionId();
                                container.ProductType = CachedInstrument.GetDefaultProductType(pItPosition.GetInstrument(), pItPosition.GetAccount());
                                tOrders.Add(container);
                            }

                            foreach (var t in tOrders)
                            {
                                if (!string.IsNullOrEmpty(t.Comment))
                                {
                                    // CLOSE_ALL here (without order cancellation) takes every
                                    // visible ID. The other modes look the position up again in
                                    // the cache and skip IDs it no longer knows.
                                    if (mode == PositionCloseAction.CLOSE_ALL)
                                        positionIds.Add(t.Comment);
                                    else
                                    {
                                        var pos = global::Charting.UserSession.Current.DCache.OpenOrdersCache.FindPositionById(t.Comment);
                                        if (pos != null)
                                        {
                                            if (mode == PositionCloseAction.CLOSE_PROFIT || mode == PositionCloseAction.CLOSE_LOSS)
                                            {
                                                // A profit of exactly zero, or no value, matches
                                                // neither mode. For example, 12.5 is closed by
                                                // CLOSE_PROFIT, -3 is closed by CLOSE_LOSS, and 0 is
                                                // left open.
                                                var profitability = GetPositionProfit(pos);
                                                if (profitability.HasValue)
                                                {
                                                    if (profitability.Value > 0) //profitable
                                                    {
                                                        if (mode == PositionCloseAction.CLOSE_PROFIT)
                                                            positionIds.Add(t.Comment);
                                                    }
                                                    else if (profitability.Value < 0)
                                                    {
                                                        if (mode == PositionCloseAction.CLOSE_LOSS)
                                                            positionIds.Add(t.Comment);
                                                    }

                                                }
                                            }
                                            if (mode == PositionCloseAction.CLOSE_LONG || mode == PositionCloseAction.CLOSE_SHORT)
                                            {
                                                //long - 10000 else 10001
                                                if (pos.GetSide() == 10000 && mode == PositionCloseAction.CLOSE_LONG)
                                                    positionIds.Add(t.Comment);
                                                else if (pos.GetSide() == 10001 && mode == PositionCloseAction.CLOSE_SHORT)
                                                    positionIds.Add(t.Comment);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The ID list is narrowed to accessible items only when the user has both
                // functions. The filter returns a new list, so the caller's list is then no longer
                // the one that gets rewritten.
                if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PHONEDEALER") &&
                    global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN"))
                    positionIds = AccountFilter.FilterAccessibleItems(positionIds);

                // This call runs synchronously and replaces the contents of positionIds.
                // Afterwards the list holds only the found positions that were not closed as a
                // complete group, and both the cancellation task below and the external-order
                // check use that reduced list.
                ClosePositionsByIds(positionIds, placedFrom, app);

                // Strategy orders for the IDs are cancelled on a worker thread, with failures
                // reported through ShowOrderResult. The PlacedFrom value is converted through its
                // integer value into the trade manager's enum.
                Task.Run(() => global::Charting.UserSession.Current.DCache.ConnectionManager.CancelOrdersForStrategy(positionIds, ShowOrderResult, null,
                    (ActiveTradeManager.PlacedFrom)(int)placedFrom, null, null));

                // Separate orders are cancelled only for CLOSE_ALL and CLOSE_SELECTED. Other modes
                // never reach this step, even with the flag set.
                if (needCancelOrders)
                {
                    if (mode == PositionCloseAction.CLOSE_ALL || mode == PositionCloseAction.CLOSE_SELECTED)
                    {
                        var orders = global::Charting.UserSession.Current.DCache.OpenOrdersCache.GetOrders();
                        var orderIds = new List<string>();

                        var externalOrderList = new List<OrderTypes.ProtectiveOrder>();

                        foreach (var order in orders)
                        {
                            if (mode == PositionCloseAction.CLOSE_ALL)
                            {
                                // In CLOSE_ALL, independent orders and orders whose position ID is
                                // "-1" are cancelled directly. Orders tied to a position wait for
                                // the check below.
                                if (order.IsIndependent() || order.GetPositionId() == "-1")
                                {
                                    orderIds.Add(order.GetId());
                                }
                                else
                                {
                                    externalOrderList.Add(order);
                                }
                            }
                            else if (mode == PositionCloseAction.CLOSE_SELECTED)
                            {
                                // In CLOSE_SELECTED, an order is cancelled only if its instrument
                                // name and account login match one of the collected pairs.
                                var points = instruments.Find(delegate (string[] sss)
                                {
                                    return sss[0] == order.Instrument.FullName &&
                                           sss[1] == order.GetAccount().AccountLogin;
                                });
                                if (points != null && order.GetInstrument().FullName == points[0] && order.GetAccount().AccountLogin == points[1])
                                    orderIds.Add(order.GetId());
                            }
                        }

                        foreach (var order in externalOrderList)
                        {
                            // A position-bound order is cancelled only when its position ID is in
                            // neither positionIds nor orderIds. Orders of positions being closed
                            // by ID are therefore left alone.
                            if (!positionIds.Contains(order.GetPositionId()) && !orderIds.Contains(order.GetPositionId()))
                                orderIds.Add(order.GetId());
                        }

                        // The order list is captured by the lambda and cancelled on a worker
                        // thread, so this method returns before the cancellations finish.
                        Task.Run(() => global::Charting.UserSession.Current.DCache.ConnectionManager.CancelOrderList(orderIds, ShowOrderResult, null,
                        (ActiveTradeManager.PlacedFrom)(int)placedFrom));
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Question message
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="caption">Caption</param>
        /// <returns></returns>
        public static DialogResult ConfirmAction(string message, string caption)
        {
            // When confirmations are turned off, Yes is returned without showing a dialog.
            if (!Utils.ShowConfirmation) return DialogResult.Yes;
            // The confirmation flag is passed by reference, so the message box can change it and
            // later calls may return Yes without asking.
            return AdvancedMessageBox.ShowMessage(message, caption, MessageBoxButtons.YesNo,
                ref Utils.ShowConfirmation, AdvancedMessageBoxIcon.Warning, null, true);
        }

        public static double? GetPositionProfit(OrderTypes.Position2 position)
        {
            // The user's own setting wins when it is on. When it is off, the totals calculator's
            // settings decide whether the open value uses the legal-entity name.
            var useLegalEntityName = true;
            if (!global::Charting.UserSession.Current.GetUserSettings().UseLegalEntityName)
                useLegalEntityName = ((TotalsCalculator)global::Charting.UserSession.Current.DCache).GetSettings().UseLegalEntityName;
            return position.GetOpenValue(useLegalEntityName);
        }

        public static void ShowOrderResult(CloseRequest parameter)
        {
            // Used as the failure callback for both cancellation requests; only the result's
            // message text is shown.
            Utils.ShowError(parameter.Message);
        }

        public static void ClosePositionsByIds(List<string> ids, PlacedFrom placedFrom = PlacedFrom.OTHER, AppContext app = null)
        {
            try
            {
                // Both branches give the current session, so the app argument does not change
                // which cache is searched.
                var dc = (app != null) ? global::Charting.UserSession.Current : global::Charting.UserSession.Current;
                var listClosePos = new List<OrderTypes.Position2>();

                // IDs with no matching position are dropped here, so an unknown or stale ID just
                // disappears from the list.
                for (var i = 0; i < ids.Count; i++)
                {
                    var pos = dc.DCache.FindPosition(ids[i]);
                    if (pos != null)
                    {
                        listClosePos.Add(pos);
                    }
                }

                CloseGroupedPositions(listClosePos, placedFrom);

                // The caller's list is overwritten in place. It ends up holding the IDs of the
                // found positions that CloseGroupedPositions did not remove, and
                // ClosePositionsByMode relies on this for its cancellation steps.
                ids.Clear();
                for (var i = 0; i < listClosePos.Count; i++)
                {
                    ids.Add(listClosePos[i].GetPositionId());
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Closes only groups whose every member is in the list. It removes those members from the
        /// list, so the caller sees what was left out of a complete group.
        /// </summary>
        public static void CloseGroupedPositions(List<OrderTypes.Position2> listClosePos, PlacedFrom placedFrom = PlacedFrom.OTHER)
        {
            var app = AppContext.Instance;
            var dc = global::Charting.UserSession.Current;
            try
            {
                // Positions are bucketed by group ID. Nulls and positions without a group are
                // never added, so they always stay in the caller's list.
                var hashGroupPosition = new Dictionary<long, List<OrderTypes.Position2>>();
                for(var i = 0; i < listClosePos.Count; i++)
                {
                    var v = listClosePos[i];

                    if (v != null && v.HasGroupId())
                    {
                        if (!hashGroupPosition.ContainsKey(v.GetGroupId()))
                        {
                            hashGroupPosition[v.GetGroupId()] = new List<OrderTypes.Position2>();
                        }

                        hashGroupPosition[v.GetGroupId()].Add(v);
                    }
                }

                var listGroupTemp = new List<Int64>();

                foreach (var k in hashGroupPosition.Keys)
                {
                    var listGroup = dc.DCache.OpenOrdersCache.GetGroupPositions(k);

                    // A group counts as complete when the number passed in equals the cache's
                    // member count. For example, two of three members leave the group untouched,
                    // while three of three close it as a group and remove all three from the list.
                    if (hashGroupPosition[k].Count == listGroup.Count)
                    {
                        listGroupTemp.Add(k);

                        var part = hashGroupPosition[k];

                        // This loop runs to the cache group's count, which here equals the size of
                        // the bucket.
                        for (var i = 0; i < listGroup.Count; i++)
                        {
                            listClosePos.Remove(part[i]);
                        }
                    }
                }

                // The group closes are sent only after all buckets have been checked, so the list
                // has already been trimmed when each group is closed.
                for (var i = 0; i < listGroupTemp.Count; i++)
                {
                    CloseGroupPositions(dc, listGroupTemp[i], placedFrom);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        #endregion

        #region ToolStripMenuItem methods

        private void OnToggleAutoRefreshClick(object sender, EventArgs e)
        {
            // The auto-refresh menu item flips the store's AllowReorder flag.
            PositionStore.AllowReorder = !PositionStore.AllowReorder;
        }

        private void OnToggleToolBarClick(object sender, EventArgs e)
        {
            ShowToolBar = !ShowToolBar;
        }

        private void OnToggleGroupingClick(object sender, EventArgs e)
        {
            // The grouping menu item flips ShowZeroPositions.
            ShowZeroPositions = !ShowZeroPositions;
        }

        /// <summary>
        /// Call after changed theme
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            var theme = AppContext2.Instance.ThemeColors;

            if (PositionStore != null)
            {
                // Images in custom columns
                foreach (var column in PositionStore.Rows)
                {
                    var row = column.Cells;
                    row[45, true].Button.Image = row[58, true].Button.Image = theme.GetBitmap("common_icons.16x16_icon_remove_default.png");
                    row[45, true].Button.HoverImage = row[58, true].Button.HoverImage = theme.GetBitmap("common_icons.16x16_icon_remove_hover.png");
                }

                // The store gets its own theme update before a repaint is requested, so the new
                // icons and colours appear together.
                PositionStore.ThemeChanged();
                PositionStore.RequestRepaint();
            }

            // The header panel is recoloured even when there is no position store.
            headerPanel.BackColor = theme.Colors.Window_BackgroundColor;
        }

        /// <summary>
        /// Destroy panels and did unregister
        /// </summary>
        public override void destroy()
        {
            // The quick SL/TP form is let go of any owner window before the panel is destroyed.
            QuickSltpManagerForm.Instance.Owner = null;

            // The data provider is cleared and the event handlers are removed before the store is
            // disposed, so no grid event reaches this panel after disposal.
            if (PositionStore != null)
            {
                PositionStore.DataProvider = null;
                PositionStore.SelectionChanged -= OnPositionsChanged;
                PositionStore.MouseDown -= OnGridMouseDown;
                PositionStore.RowDoubleClicked -= OnRowDoubleClick;
                PositionStore.AfterButtonItem -= OnContextMenuAction;
                PositionStore.Dispose();
                PositionStore = null;
            }

            // Each toolbar and menu handler is removed only when its control exists. A few
            // controls are listed twice, and removing a handler that is not attached does nothing.
            if (modifyButton != null) modifyButton.Click -= OnModifyClick;
            if (modifyMenuItem != null) modifyMenuItem.Click -= OnModifyClick;
            if (closeAllButton != null) closeAllButton.Click -= closeAllPositions;
            if (closeSelectedButton != null) closeSelectedButton.Click -= OnCloseSelectedPositions;
            if (openPositionsDialogButton != null) openPositionsDialogButton.Click -= OnOpenPositionsDialogClick;
            if (closeInstrumentsMenuItem != null) closeInstrumentsMenuItem.Click -= OnCloseInstrumentsClicked;
            if (closeMarketMenuItem != null) closeMarketMenuItem.Click -= OnClosePositionsMarket;
            if (closeLimitMenuItem != null) closeLimitMenuItem.Click -= OnClosePositionsAtLimit;

            if (breakevenMenuItem != null) breakevenMenuItem.Click -= OnBreakevenClick;
            if (closeAccountsMenuItem != null) closeAccountsMenuItem.Click -= OnCloseAccountsClicked;
            if (closeInstrumentsMenuItem != null) closeInstrumentsMenuItem.Click -= OnCloseInstrumentsClicked;
            if (closeGroupMenuItem != null) closeGroupMenuItem.Click -= OnCloseGroupMenuClicked;
            if (closeAllMenuItem != null) closeAllMenuItem.Click -= OnCloseAllClick;

            if (closeProfitMenuItem != null) closeProfitMenuItem.Click -= OnClosePositiveClick;
            if (closeLossMenuItem != null) closeLossMenuItem.Click -= OnCloseNegativeClick;
            if (closeAllMenuItem != null) closeAllMenuItem.Click -= OnCloseAllClick;

            if (importPositionsMenuItem != null) importPositionsMenuItem.Click -= ImportPositionsClick;

            if (modifyContextMenuItem != null) modifyContextMenuItem.Click -= OnModifyClick;

            // The drop-down item lists are emptied and the references dropped. Only the actions
            // drop-down is also disposed.
            if (closeDropDown != null) { closeDropDown.DropDownItems.Clear(); closeDropDown = null; }
            if (toolsDropDown != null) { toolsDropDown.DropDownItems.Clear(); toolsDropDown = null; }
            if (actionsDropDown != null) { actionsDropDown.DropDownItems.Clear(); actionsDropDown.Dispose(); actionsDropDown = null; }
            if (closeByDropDown != null) { closeByDropDown.DropDownItems.Clear(); closeByDropDown = null; }

            if (headerContextMenu != null)
            {
                headerContextMenu.Closing -= OnToolStripDropDownClosing;
                headerContextMenu.Opening -= OnPopupOpening;
                // Handlers are removed from each menu item of the header context menu; items that
                // are not ToolStripMenuItem are skipped.
                for (int i = 0; i < headerContextMenu.Items.Count; i++)
                {
                    var item = headerContextMenu.Items[i] as ToolStripMenuItem;
                    if (item != null)
                    {
                        item.CheckedChanged -= OnMenuItemCheckedChanged;
                        item.MouseDown -= OnMenuItemMouseDown;
                    }
                }
                headerContextMenu = null;
            }

            // The base teardown runs last, after this panel has released its own controls.
            base.destroy();
        }

        /// <summary>
        /// Show order response
        /// </summary>
        private void OnOrderResponse(string response)
        {
            // Responses that arrive after destroy has cleared the store are ignored.
            if (PositionStore == null) return;

            // Calls from other threads are posted back to the grid's UI thread and handled again
            // there.
            if (PositionStore.InvokeRequired)
            {
                PositionStore.BeginInvoke(new Resources.StringHandler(OnOrderResponse), response);
                return;
            }

            // Only this exact response text is treated as success and not shown. Any other text,
            // including other error codes, is shown as an error.
            if (response == "<error code=\"29\">Accepted</error>")
            {
                return;
            }
            Utils.ShowError(response);
        }

        #endregion

        #region Cell event methods

        /// <summary>
        /// Grid double click event, close position
        /// </summary>
        private void OnRowDoubleClick(QuickTable table, TableRow row)
        {
            // Double-click closing can be turned off through the localizer's hidden flag, and it
            // also does nothing in read-only mode.
            if (Localization.Localizer.IsHidden("panel.positions.doubleClickAvailability")) return;
            if (Utils.IsReadOnlyMode) return;

            if (PositionStore != null && PositionStore.SelectedRows != null && PositionStore.SelectedRows.Count > 0)
            {
                // Only the first selected row is checked for whether it may be closed, even when
                // several rows are selected.
                var q = TradeHistory.TradeAllowance.CheckPositionClose((PositionStore.SelectedRows[0] as PositionRow).Position, false, true);
                if (q.IsAllowed)
                {
                    closePlacedFrom = PlacedFrom.POSITIONS_PANEL_DB_CLICK;
                    ClosePositions(true);
                    return;
                }
                // The message depends on the reason: external and missing-base-shares reasons show
                // the check's own text, a trading halt shows its own translated text, and any
                // other reason shows a generic one.
                switch (q.Reason)
                {
                    case IsAllowedResponceReason.IAExternal:
                    case IsAllowedResponceReason.IANoBaseSharesFound:
                        AdvancedMessageBox.ShowErrorDialog(q.Message, null);
                        break;
                    case IsAllowedResponceReason.IATradingHaltedInTheTradingSessionwide:
                        AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.positions.closingdisabledbytradinghalted"), null);
                        break;
                    default:
                        AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.positions.closingdisabled"), null);
                        break;
                }
            }
        }

        /// <summary>
        /// Handle cell button click
        /// </summary>
        public void OnContextMenuAction(ITableItem item, int index)
        {
            try
            {
                // Columns 10 and 50 set the stop-loss flag (hooks "SL" and "SLL"), column 11 sets
                // the take-profit flag and column 43 sets the product-type quantity flag. Each is
                // passed to ModifyPositions with its hook name.
                if (index == 10 || index == 11 || index == 50 || index == 43)
                {
                    var selPos = GetSelectedPositions();
                    // The SL/TP check covers all selected positions. The order check uses only the
                    // first selected position's stop-loss and take-profit orders.
                    if (selPos.Count >= 1 &&
                        (TradeHistory.TradeAllowance.CheckPositionsSlTp(selPos.ToArray()).IsBlocked ||
                        TradeHistory.TradeAllowance.CheckOrdersModify(new OrderTypes.ProtectiveOrder[] { selPos[0].GetStopLossOrder(), selPos[0].GetTakeProfitOrder() }).IsBlocked))
                    {
                        bool isSL = false, isTP = false, isPTQty = false;
                        string hookname = string.Empty;
                        if (index == 10) { isSL = true; hookname = "SL"; }
                        else if (index == 50) { isSL = true; hookname = "SLL"; }
                        else if (index == 11) { isTP = true; hookname = "TP"; }
                        else if (index == 43) { isPTQty = true; hookname = "ProductTypeQty"; }
                        ModifyPositions(isSL, isTP, isPTQty, false, false, 0, PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU, hookname);
                    }
                }
                else if (index == 45)
                {
                    closePlacedFrom = PlacedFrom.POSITIONS_PANEL_CONTEXT_MENU;

                    // If the clicked row is the only selected row, it is closed directly.
                    // Otherwise the selection is reduced to the clicked row first, so the button
                    // closes just its own row.
                    if (PositionStore.SelectedRows.Count == 1 && PositionStore.SelectedRows[0] == item) ClosePositions(true);
                    else
                    {
                        PositionRow pItem = item as PositionRow;
                        if (pItem != null)
                        {
                            PositionStore.ClearSelectedItems();
                            PositionStore.SelectItem(pItem.Row);
                            ClosePositions(true);
                        }
                    }
                }
                else if (index == 58)
                {
                    // This path does not set closePlacedFrom, so the close keeps whatever value
                    // was set last.
                    ClosePositions(false);
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        private void OnTableChanged(QuickTable table, List<Condition2> arg2, bool arg3)
        {
            // Any table change sets IsInitialLoad back to true.
            IsInitialLoad = true;
        }

        #endregion
    }
}
