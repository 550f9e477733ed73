/*
 * A trading panel that shows open orders in a quick table and keeps it in step with the order
 * cache. Cache events for orders, and for the stop and take orders of positions, all end in
 * RefreshOrderItem, BaseDataCache_AddOrderEvent or BaseDataCache_RemoveOrderEvent. These find rows
 * by order id, then add, update or remove them. PopulateRow then sets each row's cell styles and
 * read-only rules from what TradeAllowance permits for the order. The action gate's events rebuild
 * the whole table. OnConnectToCore and OnDisconnectFromCore must stay paired so no handler
 * outlives the panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using AccountSelection;
using Accounts;
using App.Panels;
using OrderEntry2;
using QuickTableControls;
using RssManagement;
using TableRow = QuickTableControls.TableRow;
using ApplicationHost = Charting.UserSession;
using QuickSltpManagerForm = App.Trading.Ui.QuickSltpManagerForm;

namespace Positions
{
    [Controls2.ScreenName("OrdersPanel")]
    public partial class OrdersPanel : ApplicationPanelBase
    {
        /// <summary>
        /// In read-only mode no actions are offered: the getter returns null, not an empty list, so
        /// callers must handle null.
        /// </summary>
        public override List<ActionInfo> GetActions
        {
            get { return Utils.IsReadOnlyMode ? null : actionList; }
        }

        protected override void OnConnectToCore()
        {
            // Every handler added here is removed in OnDisconnectFromCore with the same delegate,
            // so the two lists must be kept in step or the panel keeps receiving events after
            // disconnect. The order book's events: OrderOpened (a new working order), OrderChanged
            // (the book's OrderUpdated: an order's fields were updated) and OrderRemoved.
            global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderOpened += BaseDataCache_AddOrderEvent;
            // The DCache handlers for positions get the whole position. The forwarding methods
            // below pull out its stop or take order.
            global::Charting.UserSession.Current.DCache.AddTakeOrderAddedHandler(HandlePositionAddedTakeOrder);
            global::Charting.UserSession.Current.DCache.AddStopOrderAddedHandler(HandlePositionAddedStopOrder);
            global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderChanged += HandleOrderUpdated;
            global::Charting.UserSession.Current.DCache.AddOrderChangedHandler(HandleOrderChanged);
            global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderRemoved += BaseDataCache_RemoveOrderEvent;
            global::Charting.UserSession.Current.DCache.AddTakeOrderRemovedHandler(HandlePositionRemovedTakeOrder);
            global::Charting.UserSession.Current.DCache.AddStopOrderRemovedHandler(HandlePositionRemovedStopOrder);
            // Both action gate events share one handler, which rebuilds the table only while the
            // panel is in a workspace.
            Instruments2.ActionGate.StateUpdated += ReloadIfVisible;
            Instruments2.ActionGate.StateChanged += ReloadIfVisible;

            // The base connect runs after the subscriptions are in place.
            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            // Each line here undoes the matching subscription in OnConnectToCore, using the same
            // method group.
            global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderOpened -= BaseDataCache_AddOrderEvent;
            global::Charting.UserSession.Current.DCache.RemoveTakeOrderAddedHandler(HandlePositionAddedTakeOrder);
            global::Charting.UserSession.Current.DCache.RemoveStopOrderAddedHandler(HandlePositionAddedStopOrder);
            global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderChanged -= HandleOrderUpdated;
            global::Charting.UserSession.Current.DCache.RemoveOrderChangedHandler(HandleOrderChanged);
            global::Charting.UserSession.Current.DCache.OpenOrdersCache.OrderRemoved -= BaseDataCache_RemoveOrderEvent;
            global::Charting.UserSession.Current.DCache.RemoveTakeOrderRemovedHandler(HandlePositionRemovedTakeOrder);
            global::Charting.UserSession.Current.DCache.RemoveStopOrderRemovedHandler(HandlePositionRemovedStopOrder);
            Instruments2.ActionGate.StateUpdated -= ReloadIfVisible;
            Instruments2.ActionGate.StateChanged -= ReloadIfVisible;

            // Unsubscribing comes before the base disconnect, the reverse of the connect order.
            base.OnDisconnectFromCore();
        }

        public override void destroy()
        {
            // The quick SL/TP form is let go of any owner window before the panel is torn down.
            QuickSltpManagerForm.Instance.Owner = null;
            // Menus are cleared and released before base.destroy runs. Each is set to null so a
            // second call skips it.
            if (dropDownMenu != null)
            {
                dropDownMenu.DropDownItems.Clear();
                dropDownMenu.Dispose();
                dropDownMenu = null;
            }

            // PositionStore itself is kept; only its popup menu and this panel's handlers are
            // detached.
            if (PositionStore != null)
            {
                PositionStore.PopupMenu = null;
                PositionStore.RowDoubleClicked -= OnOrderDoubleClick;
                PositionStore.AfterButtonItem -= HandleColumnEdit;
                PositionStore.MouseDown -= OnMouseMoveOrders;
            }

            if (subDropDownMenu != null)
            {
                subDropDownMenu.DropDownItems.Clear();
                subDropDownMenu = null;
            }
            if (contextMenu != null)
            {
                contextMenu.Closing -= OnToolStripClosing;
                contextMenu.Opening -= OnToolStripOpening;
                // Only ToolStripMenuItem entries carry the checked and mouse handlers; separators
                // and other items are skipped by the cast.
                for (int i = 0; i < contextMenu.Items.Count; i++)
                {
                    ToolStripMenuItem tsmi = contextMenu.Items[i] as ToolStripMenuItem;
                    if (tsmi != null)
                    {
                        tsmi.CheckedChanged -= OnMenuItemCheckedChanged;
                        tsmi.MouseDown -= OnMenuItemMouseDown;
                        tsmi = null;
                    }
                }
                contextMenu = null;
            }
            base.destroy();
        }

        public override void ThemeChanged()
        {
            // The base theme update runs first. The table's own ThemeChanged and repaint follow
            // after the row images are swapped.
            base.ThemeChanged();
            if (PositionStore != null)
            {
                foreach (TableRow row in PositionStore.Rows)
                {
                    // Column 46 holds the remove icon, and its bitmaps are theme-specific, so
                    // every order row is given the new images before the grid repaints (group
                    // rows have no item and no cell style); new rows get them from PopulateRow.
                    if (row.Item == null || row.Cells[46, true].Style == null)
                        continue;
                    row.Cells[46, true].Style.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                    row.Cells[46, true].Style.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                }
                PositionStore.ThemeChanged();
                PositionStore.RequestRepaint();
            }
            // The toolbar background is set directly because it is not part of the table's
            // theming.
            toolBarPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
        }

        /// <summary>
        /// Redraws the row for an order that is already shown without changing its model. It does
        /// nothing when no row matches the order id or the row holds no OrderTableModel.
        /// </summary>
        private void RefreshOrderItem(OrderTypes.ProtectiveOrder order)
        {
            TableRow rw = PositionStore.FindRow(OrderTableModel.GetOrderId(order));
            if (rw != null)
            {
                OrderTableModel item = rw.Item as OrderTableModel;
                if (item != null)
                {
                    rw.RefreshColumns(item);
                    // The new texts are shown at the table's next paint.
                    PositionStore.RequestRepaint();
                }
            }
        }

        /// <summary>
        /// Forwards the position's stop order to the shared remove path; the null sender is not
        /// read there. A position with no stop order is ignored.
        /// </summary>
        protected void HandlePositionRemovedStopOrder(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            if (PositionStore == null)
                return;
            if (position.GetStopOrder() != null)
                BaseDataCache_RemoveOrderEvent(null, position.GetStopOrder());
        }

        /// <summary>
        /// Same as the stop case, for the position's take order.
        /// </summary>
        protected void HandlePositionRemovedTakeOrder(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            if (PositionStore == null)
                return;
            if (position.GetTakeOrder() != null)
                BaseDataCache_RemoveOrderEvent(null, position.GetTakeOrder());
        }

        /// <summary>
        /// Sends the position's stop order through the shared add path, which adds a row or updates
        /// the existing one.
        /// </summary>
        protected void HandlePositionAddedStopOrder(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            if (PositionStore == null)
                return;
            if (position.GetStopOrder() != null)
                BaseDataCache_AddOrderEvent(null, position.GetStopOrder());
        }

        /// <summary>
        /// Refreshes the row's texts and then runs the add path. The add path either creates the
        /// row or swaps in the new order instance and restyles it. The refresh is wasted work when
        /// no row exists yet, because FindRow returns null.
        /// </summary>
        protected void HandleOrderUpdated(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {
            if (PositionStore == null)
                return;
            RefreshOrderItem(order);
            BaseDataCache_AddOrderEvent(null, order);
        }

        /// <summary>
        /// Same as the stop case, for the position's take order.
        /// </summary>
        protected void HandlePositionAddedTakeOrder(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {
            if (PositionStore == null)
                return;
            if (position.GetTakeOrder() != null)
                BaseDataCache_AddOrderEvent(null, position.GetTakeOrder());
        }

        /// <summary>
        /// Unlike HandleOrderUpdated, only redraws an existing row; it never creates one or
        /// recomputes cell styles.
        /// </summary>
        protected void HandleOrderChanged(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {
            if (PositionStore == null)
                return;
            RefreshOrderItem(order);
        }

        /// <summary>
        /// Virtual so derived panels can change removal. The error is only logged when no row
        /// matches, and RemoveRow is still called with the id.
        /// </summary>
        protected virtual void BaseDataCache_RemoveOrderEvent(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {
            if (PositionStore == null)
                return;
            string orderId = OrderTableModel.GetOrderId(order);
            if (PositionStore.FindRow(orderId) == null)
                Utils.LogError("Can't remove order " + orderId + " becouse item isn't exist");
            PositionStore.RemoveRow(orderId);
        }

        /// <summary>
        /// Virtual shared add-or-update path. Rows are keyed by OrderTableModel.GetOrderId, so a
        /// later event for the same order updates its row and never adds a second one.
        /// </summary>
        protected virtual void BaseDataCache_AddOrderEvent(TradeHistory.DataCache2 sender, OrderTypes.ProtectiveOrder order)
        {
            if (PositionStore == null)
                return;
            // With no action gate available, the hide check is skipped and every order is shown.
            Instruments2.ActionGate actionGate = global::Charting.UserSession.Current.GetAccountSelection();

            // Orders whose account the action gate blocks are never added, but an existing row
            // for such an order is neither updated nor removed here.
            if (actionGate != null && actionGate.IsHiddenByMode(order.GetAccount(), false))
                return;

            TableRow rw = PositionStore.FindRow(OrderTableModel.GetOrderId(order));
            if (rw == null)
            {
                // The model is built through the virtual CreateOrderItem, so a derived panel's
                // model type is used for rows too. The row is styled at once and the method
                // returns here.
                rw = PositionStore.GetOrCreateRow(CreateOrderItem(null, order, global::Charting.AppContext.Instance.GetSettings()));
                PopulateRow(rw);
                return;
            }
            else
            {
                ITableItem orderItem = rw.Item;
                if (orderItem is OrderTableModel)
                {
                    OrderTableModel item = (OrderTableModel)orderItem;
                    // The row's model object is kept and only its order is replaced.
                    // ReadOnlyCondition lambdas built earlier capture the model, so they read the
                    // new order from then on.
                    if (object.ReferenceEquals(item.CurrentOrder, order) == false)
                        item.CurrentOrder = order;
                    rw.RefreshColumns(orderItem);
                }
            }
            // Styling runs again because read-only and enabled choices depend on the order's
            // current type and flags.
            PopulateRow(rw);
        }

        /// <summary>
        /// Full rebuild: ResetRows clears the table and populate refills it. This lets the action
        /// gate's hide rules apply to rows already shown.
        /// </summary>
        private void ReloadIfVisible()
        {
            if (!TalnoNor.Workspaces.WorkspaceManager.Instance.GetItemsOfType<ApplicationPanelBase>().Contains(this))
                return;

            if (PositionStore != null)
                PositionStore.ResetRows();
            populate();
        }

        /// <summary>
        /// Walks every column index of the table and sets the cell's style and editability for the
        /// row's order. Any exception is logged and swallowed, so a failure leaves the remaining
        /// columns as they were.
        /// </summary>
        private void PopulateRow(TableRow row)
        {
            try
            {
                if (PositionStore == null || row == null)
                    return;
                OrderTableModel item = row.Item as OrderTableModel;
                if (item == null)
                    return;

                // The switch below keys on column positions, so reordering tableColumns changes
                // which cells get which rule.
                for (int i = 0; i < PositionStore.tableColumns.Count; i++)
                {
                    CellStyle cp = null;
                    switch (i)
                    {
                        // Columns 0 and 52 only update the model's text; cp stays null, so any
                        // earlier style on these cells is cleared below.
                        case 0:
                            UpdateInstrumentColumn(item);
                            break;
                        case 52:
                            UpdateSecondaryColumn(item);
                            break;
                        case 5:
                            cp = new CellStyle { Kind = 174, Wrap = false };
                            // The choice between a fixed rule and a live one is made now, from the
                            // order's type at this call. A fixed rule stays until PopulateRow runs
                            // again. A live rule reads the order each time it is evaluated.
                            if (item.CurrentOrder.IsStopOrder())
                                row.Cells[i, true].ReadOnlyCondition = () => true;
                            else
                                row.Cells[i, true].ReadOnlyCondition = () => item.CurrentOrder.IsActivatedLimit;
                            break;
                        case 6:
                            cp = new CellStyle { Kind = 174, Wrap = false };
                            // For these three order types the cell is always read-only. Otherwise
                            // editing follows CanEditOrder with checkSl false, which tests the
                            // take-profit flag.
                            if (item.CurrentOrder.OrderType == 10031 || item.CurrentOrder.OrderType == 10034 || item.CurrentOrder.OrderType == 10073)
                                row.Cells[i, true].ReadOnlyCondition = () => true;
                            else
                                row.Cells[i, true].ReadOnlyCondition = () => !CanEditOrder(item, false);
                            break;
                        case 7:
                            cp = new CellStyle { Kind = 174, Wrap = false };
                            // Trailing types, type 10031 and activated limits are fixed read-only.
                            // Otherwise CanEditOrder is called with checkSl true, which tests the
                            // stop-loss flag.
                            if (OrderTypes.OrderStatusMapper.IsTrailingType(item.CurrentOrder.OrderType) || item.CurrentOrder.OrderType == 10031 || item.CurrentOrder.IsActivatedLimit)
                                row.Cells[i, true].ReadOnlyCondition = () => true;
                            else
                                row.Cells[i, true].ReadOnlyCondition = () => !CanEditOrder(item, true);
                            break;
                        case 21:
                        case 22:
                            cp = new CellStyle();
                            cp.Kind = 174;
                            cp.Wrap = false;
                            break;
                        case 41:
                        case 43:
                        case 49:
                        case 50:
                            cp = new CellStyle();
                            cp.Kind = 174;
                            cp.Wrap = false;
                            // These cells become read-only once the order can no longer be
                            // cancelled.
                            row.Cells[i, true].ReadOnlyCondition = () => !IsOrderActive(item);
                            break;
                        case 42:
                        case 44:
                            cp = new CellStyle();
                            cp.Kind = 174;
                            cp.Wrap = false;
                            // These cells follow modify permission rather than cancel permission.
                            row.Cells[i, true].ReadOnlyCondition = () => !IsOrderEnabled(item);
                            break;
                        case 46:
                            cp = new CellStyle();
                            cp.Kind = 174;
                            cp.Image = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
                            cp.HoverImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
                            // The remove cell is editable only while cancelling is allowed. Its
                            // images are replaced on theme change by ThemeChanged.
                            row.Cells[i, true].ReadOnlyCondition = () => !IsOrderActive(item);
                            break;
                    }
                    // Cells that had no style and get none are left alone. A cell that had a style
                    // but gets cp null has it cleared.
                    if (cp != null || row.Cells[i, true].Style != null)
                    {
                        // Column 6 for types 10034 or 10073, and column 7 for trailing types, are
                        // always enabled. For other styled cells, IsEnabled is the opposite of
                        // IsOrderEnabled. For example, column 21 on a modifiable order gets
                        // IsEnabled false, and on one that cannot be modified gets true. Cells
                        // whose cp is null are always enabled.
                        row.Cells[i, true].Style = cp;
                        if ((i == 6 && (item.CurrentOrder.OrderType == 10034 || item.CurrentOrder.OrderType == 10073)) ||
                            (i == 7 && OrderTypes.OrderStatusMapper.IsTrailingType(item.CurrentOrder.OrderType)))
                            row.Cells[i, true].IsEnabled = true;
                        else
                            row.Cells[i, true].IsEnabled = !IsOrderEnabled(item) || cp == null;
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Price editing rule. With the set-price flag, the answer is false while a new limit price
        /// is pending. Without it, stop orders are refused, and the SL flag (checkSl true) or the
        /// TP flag (checkSl false) must be set. Every case not refused falls through to the modify
        /// check.
        /// </summary>
        private bool CanEditOrder(OrderTableModel item, bool checkSl)
        {
            if (TradeHistory.TradeAllowance.HasSetPriceFlag(item.CurrentOrder.GetActionFlags(), item.CurrentOrder.GetStateFlags()))
            {
                if (item.CurrentOrder.NewLimitPrice() != null)
                    return false;
            }
            else
            {
                if (item.CurrentOrder.IsStopOrder())
                    return false;

                if (checkSl ? !Utils.HasSetSlFlag(item.CurrentOrder.GetActionFlags(), item.CurrentOrder.GetStateFlags()) :
                              !Utils.HasSetTpFlag(item.CurrentOrder.GetActionFlags(), item.CurrentOrder.GetStateFlags()))
                    return false;
            }
            return IsOrderEnabled(item);
        }
        /// <summary>
        /// True only for a non-null order whose cancel check is allowed. The three false arguments
        /// go unchanged to CheckOrderCancel.
        /// </summary>
        private bool IsOrderActive(OrderTableModel item)
        {
            return item.CurrentOrder != null && TradeHistory.TradeAllowance.CheckOrderCancel(item.CurrentOrder, false, false, false).IsAllowed;
        }
        /// <summary>
        /// Static because it reads only the model. A null order counts as not modifiable.
        /// </summary>
        private static bool IsOrderEnabled(OrderTableModel item)
        {
            return item.CurrentOrder != null && TradeHistory.TradeAllowance.CheckOrderModify(item.CurrentOrder).IsAllowed;
        }
        public override string ToString()
        {
            return "ORDERSPANEL";
        }

        /// <summary>
        /// Setup order: the table is bound before jbInit, and the search control is wired before
        /// ShowToolBar is set.
        /// </summary>
        public OrdersPanel(Charting.AppContext panel) : base(panel)
        {
            placedFrom = PlacedFrom.ORDERS_PANEL_HOT_BTN;
            isTradingPanel = true;
            panelMode = ApplicationPanelBase.PanelViewMode.Table;
            PositionStore = new QuickTable();
            // BindTable gets a template model from the current session with no order. Per-order
            // models come later from BaseDataCache_AddOrderEvent.
            PositionStore.BindTable(CreateOrderItem(global::Charting.UserSession.Current, null, global::Charting.AppContext.Instance.GetSettings()), this);
            PositionStore.tableColumns[4].CellRenderer = new QuickTableControls.CellStyle();
            isGridReady = true;
            isLayoutReady = true;
            // hideToolBarSetting is true when the localized ShowToolbar flag is false, and the
            // ShowToolBar setter reads it.
            hideToolBarSetting = !Localization.Localizer.GetBoolean("panel.orders.menu.ShowToolbar");
            jbInit();
            UpdatePanelName();
            SetUpSearchControl(null, toolBarPanel, false);
            // This goes through the overridden setter. It hides toolBarPanel and calls
            // SetUpSearchControl again with null in place of the toolbar.
            ShowToolBar = false;
        }

        /// <summary>
        /// Factory for every order model the panel creates, the template included. A derived panel
        /// can return a subclass here.
        /// </summary>
        public virtual OrderTableModel CreateOrderItem(ApplicationHost multiCache, OrderTypes.ProtectiveOrder order, SessionSettings sessionSettings)
        {
            return new OrderTableModel(multiCache, order, sessionSettings);
        }

        public override string PanelHeader
        {
            get { return Charting.Localization2.Translate("panel.orders"); }
        }

        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            // The toolbar is visible only when both value and hideToolBarSetting are true. For
            // example, with the localized flag false, setting true shows it; with the flag true,
            // it stays hidden whatever is set. The search control is moved to toolBarPanel when
            // shown and detached with null otherwise.
            set
            {
                toolBarPanel.Visible = base.ShowToolBar = value && hideToolBarSetting;
                SetUpSearchControl(null, ShowToolBar ? toolBarPanel : null, false);
            }
        }
    }
}
