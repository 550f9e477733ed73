/*
 * Builds lists of order IDs from a cancel mode and a set of visible orders and passes them to the
 * order cache for cancellation. It also keeps the orders panel's cancel, modify and as-market
 * toolbar buttons labelled, shown and enabled to match the grid and the user's permissions.
 * CancelLatestOrder and CancelOrdersForInstrument fetch the visible orders for an instrument and
 * account from the order cache and route them through CancelOrdersByMode. RefreshButtonStates runs
 * from OnShown and after every menu item toggle, reading the grid's selected and marked orders and
 * asking the order service for access. Localize and SetAmountText both write the button texts, and
 * SetAmountText rewrites seven of them with a filter suffix.
 */
namespace AccountsUi
{
    using Panels;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using System.Drawing;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms.Design;
    using System.Resources;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.util;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using ae;
    using AccountsPanel;
    using OrderEntry;
    using NetTrader;
    using QuickTables;
    using Order = Calendar.Order;
    using Instrument2 = Calendar.Instrument2;
    using Localizer = Localization.Localizer;

    [ControlName("OrdersPanel")]
    public partial class OrdersPanel : ApplicationPanel
    {
        /// <summary>
        /// These six type IDs are compared with the values from GetPositionTypeId,
        /// GetProcessingType and GetExpiryTypeId in both CancelOrdersByMode and
        /// RefreshButtonStates, so a button is enabled by the same test its cancel mode filters on;
        /// changing one constant changes both places.
        /// </summary>
        private const int PositionTypeLong = 10000;
        private const int PositionTypeShort = 10001;
        private const int ProcessingTypeStop = 10073;
        private const int ProcessingTypeLimit = 10030;
        private const int ExpiryTypeDay = 10011;
        private const int ExpiryTypeGTC = 10008;

        /// <summary>
        /// Mode 8 with a non-null posIDs cancels exactly those IDs; any other case filters
        /// visibleInTableOrders, where mode 0 takes every order, mode 1 takes orders matching both
        /// instrument and account, and modes 2 to 7 each match one type constant. A mode outside 0
        /// to 8, or mode 8 with null posIDs, collects nothing and still calls cancelOrdersByID with
        /// an empty list. Any exception is shown in a message box rather than rethrown, so callBack
        /// may then never run.
        /// </summary>
        static public void CancelOrdersByMode(int mode, Instrument2 instrument, Account account, List<string> posIDs, List<Order> visibleInTableOrders, Dispatch.ResultCallback callBack, PlacedFrom PlacedFrom = PlacedFrom.JSStc)
        {
            try
            {
                List<string> ordersIDs = new List<string>();
                // In mode 8 the caller's own list object becomes ordersIDs, with no copy made.
                if (mode == 8 && posIDs != null)
                    ordersIDs = posIDs;
                else
                {
                    // The orders are copied into an ArrayList and walked with a cast to Order.
                    // ArrayList.AddRange throws on a null collection, which the catch below turns
                    // into a message box.
                    ArrayList ordersArray = new ArrayList();
                    ordersArray.AddRange(visibleInTableOrders);
                    foreach (Order order in ordersArray)
                    {
                        switch (mode)
                        {
                            case 0:
                                ordersIDs.Add(order.Id);
                                break;
                            case 1:
                                // Mode 1 keeps an order only when instrument and account are both
                                // non-null, the order's instrument equals the resolved instrument
                                // and its account equals account. With a null instrument or
                                // account no order is collected.
                                Instrument2 orderInstrument = Calendar.NumberFormat.ResolveInstrument(instrument);
                                if (instrument != null && order.GetInstrument() == orderInstrument && account != null && order.GetAccount() == account)
                                    ordersIDs.Add(order.Id);
                                break;
                            case 2:
                                if (order.GetPositionTypeId() == PositionTypeLong)
                                    ordersIDs.Add(order.Id);
                                break;
                            case 3:
                                if (order.GetPositionTypeId() == PositionTypeShort)
                                    ordersIDs.Add(order.Id);
                                break;
                            case 4:
                                if (order.GetProcessingType() == ProcessingTypeStop)
                                    ordersIDs.Add(order.Id);
                                break;
                            case 5:
                                if (order.GetProcessingType() == ProcessingTypeLimit)
                                    ordersIDs.Add(order.Id);
                                break;
                            case 6:
                                if (order.GetExpiryTypeId() == ExpiryTypeDay)
                                    ordersIDs.Add(order.Id);
                                break;
                            case 7:
                                if (order.GetExpiryTypeId() == ExpiryTypeGTC)
                                    ordersIDs.Add(order.Id);
                                break;
                        }
                    }
                }

                // Only when the configuration enables FUNCTION_PHONEDEALER and the user has
                // FUNCTION_USERSADMIN (checked with no account) is the list passed through
                // RemoveOrdersOfOtherUsers. Otherwise every collected ID is sent.
                if (AppContext2.AppContext.CurrentUser().UserRole.IsFeatureEnabledByConfig("FUNCTION_PHONEDEALER") &&
                    AppContext2.AppContext.CurrentUser().UserRole.IsFeatureEnabled("FUNCTION_USERSADMIN", (Account)null))
                {
                    ordersIDs = DialogService.RemoveOrdersOfOtherUsers(ordersIDs);
                }

                // The cancel goes to the current user's order cache together with the callback and
                // the PlacedFrom origin; the outcome is reported through callBack, not returned.
                AppContext2.AppContext.CurrentUser().UserRole.DCache.GetOrders().cancelOrdersByID(ordersIDs, callBack, null, PlacedFrom);
            }
            catch (Exception e)
            {
                Utils.ShowMessageBox(e.Message, "");
            }
        }

        /// <summary>
        /// Picks the visible order for the instrument and account with the greatest create time and
        /// cancels it alone. account is dereferenced for AccountId outside any try, so it must be
        /// non-null. The comparison is strict, so on equal times the earlier list entry wins:
        /// create ticks 5, 9, 9 select index 1. An empty list returns without any cancel call or
        /// callback.
        /// </summary>
        public static void CancelLatestOrder(Instrument2 instrument, Account account, PlacedFrom placeFrom)
        {
            List<Order> visibleOrdersBySymbol = ((AppContext2.OrderCacheSource)AppContext2.AppContext.CurrentUser().UserRole.DCache.GetOrderCache()).getVisibleOrdersBySymbol(instrument, account.AccountId);
            if (visibleOrdersBySymbol.Count == 0)
                return;

            Order lastPlacedOrder = visibleOrdersBySymbol[0];

            for (int i = 1; i < visibleOrdersBySymbol.Count; i++)
            {
                Order currentOrder = visibleOrdersBySymbol[i];

                //the idea is to search the latest placed order
                if (lastPlacedOrder.GetCreateTime().Ticks < currentOrder.GetCreateTime().Ticks)
                    lastPlacedOrder = currentOrder;
            }


            // Mode 8 with a one-element ID list means the null visible-orders argument is never
            // read.
            CancelOrdersByMode(8, instrument, account, new List<string>() { lastPlacedOrder.Id }, null, OrderBatchHelper.ShowCancelResult, placeFrom);
        }
        /// <summary>
        /// Passes the symbol-filtered visible orders to mode 1, which checks instrument and account
        /// again for each order. As above, account must be non-null.
        /// </summary>
        public static void CancelOrdersForInstrument(Instrument2 instrument, Account account, PlacedFrom placeFrom)
        {
            List<Order> visibleOrdersBySymbol = ((AppContext2.OrderCacheSource)AppContext2.AppContext.CurrentUser().UserRole.DCache.GetOrderCache()).getVisibleOrdersBySymbol(instrument, account.AccountId);

            CancelOrdersByMode(1, instrument, account, null, visibleOrdersBySymbol, OrderBatchHelper.ShowCancelResult, placeFrom);
        }
        /// <summary>
        /// Matches the ResultCallback signature. Called off the UI thread, it queues itself through
        /// BeginInvoke with the same argument and returns. On the UI thread it shows Result only
        /// when it contains the lowercase text "error", using a case-sensitive search. Exceptions
        /// are swallowed, so a failure here shows nothing.
        /// </summary>
        private void ShowErrorMessage(Dispatch.CallbackArgs parameter)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    BeginInvoke(new Dispatch.ResultCallback(ShowErrorMessage), new object[] { parameter });
                    return;
                }

                if (parameter != null && !string.IsNullOrEmpty(parameter.Result) && parameter.Result.IndexOf("error") != -1)
                {
                    Utils.ShowMessageBox(parameter.Result, "");
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Each plain button and its _LinkCount counterpart take their text from the same key, and
        /// the _LinkCount buttons also get a tooltip from the key plus ".tooltip". SetAmountText
        /// later overwrites seven of these _LinkCount texts.
        /// </summary>
        public override void Localize()
        {
            cancelAll.Text = Localizer.GetString("panels.orders.buttons.CancelAllButton");
            cancelBuyButton.Text = Localizer.GetString("panels.orders.buttons.CancelBuyButton");
            cancelSellButton.Text = Localizer.GetString("panels.orders.buttons.CancelSellButton");
            cancelStopsButton.Text = Localizer.GetString("panels.orders.buttons.CancelStopsButton");
            cancelLimitsButton.Text = Localizer.GetString("panels.orders.buttons.CancelLimitsButton");
            cancelDayButton.Text = Localizer.GetString("panels.orders.buttons.CancelDayButton");
            cancelGTCButton.Text = Localizer.GetString("panels.orders.buttons.CancelGTCButton");
            cancelSelectedButton.Text = Localizer.GetString("panels.orders.buttons.CancelSelectedButton");
            cancelByInstrumentButton.Text = Localizer.GetString("panels.orders.buttons.CancelByInstrumentButton");
            modifyOrder.Text = Localizer.GetString("panels.orders.buttons.ModifyOrder");
            asMarket.Text = Localizer.GetString("panels.orders.buttons.AsMarket");

            this.cancelAll_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelAllButton");
            this.cancelBuyButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelBuyButton");
            this.cancelSellButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelSellButton");
            this.cancelStopsButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelStopsButton");
            this.cancelLimitsButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelLimitsButton");
            this.cancelDayButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelDayButton");
            this.cancelGTCButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelGTCButton");
            this.cancelSelectedButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelSelectedButton");
            this.cancelByInstrumentButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelByInstrumentButton");
            this.modifyOrder_LinkCount.Text = Localizer.GetString("panels.orders.buttons.ModifyOrder");
            this.asMarket_LinkCount.Text = Localizer.GetString("panels.orders.buttons.AsMarket");

            cancelAll_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.CancelAllButton.tooltip");
            cancelBuyButton_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.CancelBuyButton.tooltip");
            cancelSellButton_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.CancelSellButton.tooltip");
            cancelStopsButton_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.CancelStopsButton.tooltip");
            cancelLimitsButton_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.CancelLimitsButton.tooltip");
            cancelDayButton_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.CancelDayButton.tooltip");
            cancelGTCButton_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.CancelGTCButton.tooltip");
            cancelSelectedButton_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.CancelSelectedButton.tooltip");
            cancelByInstrumentButton_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.CancelByInstrumentButton.tooltip");
            modifyOrder_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.ModifyOrder.tooltip");
            asMarket_LinkCount.Tooltip = Localizer.GetString("panels.orders.buttons.AsMarketButton.tooltip");

            // Instruments are validated before the names are rewritten. Any exception during the
            // row loop is swallowed so that base.Localize still runs.
            if (FilterOrdersGrid != null)
            {
                FilterOrdersGrid.ValidateInstruments();

                try
                {
                    foreach (TreeRow row in FilterOrdersGrid.ItemsArray)
                    {
                        OrderRow orderItem = row.Item as OrderRow;
                        if (orderItem != null)
                        {
                            RefreshInstrumentName(orderItem);
                        }
                    }
                }
                catch { }
            }
            base.Localize();
        }
        private void RefreshInstrumentName(OrderRow orderItem)
        {
            if (orderItem != null)
            {
                // Writes the display name into the first cell of the row's Instrument data; when
                // Order is null, the null-conditional passes a null instrument to
                // GetInstrumentLogoutName.
                orderItem.Instrument.RowData[0].curvalue = Utils.GetInstrumentLogoutName(orderItem.Order?.GetInstrument());
            }
        }

        /// <summary>
        /// The base runs first, then the seven bulk-cancel buttons get the localized text plus a
        /// space and the localized "filtered" word when hasFilter is true. For example, with
        /// hasFilter true the Cancel All text becomes the CancelAllButton string, a space, then the
        /// filtered string. The selected, by-instrument, modify and as-market buttons keep their
        /// texts, and text and filterStr are used only by the base.
        /// </summary>
        public override void SetAmountText(string text, bool hasFilter, string filterStr)
        {
            base.SetAmountText(text, hasFilter, filterStr);
            string filtered = "";
            if (hasFilter)
            {
                filtered = " " + Localizer.GetString("panels.orders.buttons.filtered");
            }

            this.cancelAll_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelAllButton") + filtered;
            this.cancelBuyButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelBuyButton") + filtered;
            this.cancelSellButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelSellButton") + filtered;
            this.cancelStopsButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelStopsButton") + filtered;
            this.cancelLimitsButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelLimitsButton") + filtered;
            this.cancelDayButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelDayButton") + filtered;
            this.cancelGTCButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelGTCButton") + filtered;

        }
        /// <summary>
        /// Does nothing unless the grid exists and ShowToolBar is true. Every exception is
        /// swallowed, so a failure part way leaves some buttons in their earlier state.
        /// </summary>
        private void RefreshButtonStates()
        {
            try
            {
                if (FilterOrdersGrid != null && ShowToolBar == true)
                {
                    // When modification is forbidden, every AdvancedButton in the first control of
                    // btnButtonListPanel is disabled and the container unchecked, and the method
                    // returns before any per-button logic. If that control is not an
                    // AutoHideToolstrip, the null dereference is caught by the outer catch.
                    if (Utils.CheckIfModificationForbidden())
                    {
                        AutoHideToolstrip delButton = this.btnButtonListPanel.Controls[0] as AutoHideToolstrip;
                        for (var i = 0; i < delButton.Buttons.Count; i++)
                        {
                            var b = delButton.Buttons[i] as AdvancedButton;
                            if (b != null)
                                b.Enabled = false;
                        }
                        buttonsContainer.Checked = false;

                        return;
                    }
                    else
                    {
                        // Only in a panel opened as a dialog, and only without trading access, is
                        // Cancel All hidden and its plain button unchecked.
                        if (!AppContext2.OrderService.IsAccessTrading(false, false).IsGranted && _openedAsDialog)
                        {
                            cancelAll_LinkCount.Visible = false;
                            if (cancelAll != null)
                                cancelAll.Checked = false;
                        }
                    }


                    // Selection-dependent buttons are updated only when the first selected row is
                    // an OrderRow; for any other row type their states are left as they were.
                    // Access checks use the marked orders from GetMarkedOrders, while modify
                    // access and the instrument label come from the first selected row.
                    if (FilterOrdersGrid.SelectedRows.Count > 0)
                    {
                        ArrayList orders = FilterOrdersGrid.SelectedRows;
                        List<Order> ordersArray = GetMarkedOrders();
                        if (FilterOrdersGrid.SelectedRows[0] is OrderRow)
                        {
                            Order firstOrder = ((OrderRow)orders[0]).Order;
                            this.cancelByInstrumentButton_LinkCount.Enabled = AppContext2.OrderService.IsAccessOrderBook(ordersArray.ToArray()).IsGranted;
                            this.cancelSelectedButton_LinkCount.Enabled = AppContext2.OrderService.IsAccessOrderBook(ordersArray.ToArray()).IsGranted;
                            this.modifyOrder_LinkCount.Enabled = AppContext2.OrderService.IsAccessModifyOrder(firstOrder).IsGranted;

                            string reason = null;
                            // With at least one active marked order, As Market follows the order
                            // service's as-market access for the marked orders. With none, it
                            // takes IsGranted from a MenuState.Forbidden result instead.
                            int activeOrdersCount = CountActiveOrders(ordersArray, out reason);
                            this.asMarket_LinkCount.Enabled = activeOrdersCount > 0
                                ? AppContext2.OrderService.IsAccessAsMarket(ordersArray.ToArray()).IsGranted
                                : AppContext2.MenuState.Forbidden("Unable to modify order opened through MAM panel").IsGranted;
                            // The by-instrument label gets the first order's instrument display
                            // name appended, or an empty name when the instrument is null.
                            string instrumentLogoutName = firstOrder.GetInstrument() != null ? firstOrder.GetInstrument().DisplayName : "";
                            cancelByInstrumentButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelByInstrumentButton") + " " + instrumentLogoutName;
                        }
                    }
                    else
                    {
                        // With no selection, the four selection buttons are disabled and the
                        // by-instrument label loses its instrument name.
                        this.cancelSelectedButton_LinkCount.Enabled = this.cancelByInstrumentButton_LinkCount.Enabled = this.asMarket_LinkCount.Enabled = false;
                        this.modifyOrder_LinkCount.Enabled = false;
                        this.cancelByInstrumentButton_LinkCount.Text = Localizer.GetString("panels.orders.buttons.CancelByInstrumentButton");
                    }

                    // The seven bulk-cancel buttons are all disabled when the grid has no items or
                    // the configuration does not enable FUNCTION_TRADING.
                    if (FilterOrdersGrid.ItemsArray.Count == 0 || !AppContext2.AppContext.CurrentUser().UserRole.IsFeatureEnabledByConfig("FUNCTION_TRADING"))
                    {
                        this.cancelAll_LinkCount.Enabled = this.cancelBuyButton_LinkCount.Enabled = this.cancelSellButton_LinkCount.Enabled =
                            this.cancelStopsButton_LinkCount.Enabled = this.cancelLimitsButton_LinkCount.Enabled = this.cancelDayButton_LinkCount.Enabled =
                            this.cancelGTCButton_LinkCount.Enabled = false;
                    }
                    else
                    {
                        bool areOrders = false;
                        bool isOrdersBuy = false;
                        bool isOrdersSell = false;
                        bool isOrdersStop = false;
                        bool isOrdersLimit = false;
                        bool isOrdersDayExpiry = false;
                        bool isOrdersGTCExpiry = false;

                        // Each flag turns on once any order from GetSelectedOrders has the
                        // matching type, null entries are skipped, and the loop stops early once
                        // all six are set. For example, a long limit day order followed by a short
                        // stop GTC order sets all six flags after two orders. Cancel All is
                        // enabled whenever the list is non-empty.
                        List<Order> ordersAll = GetSelectedOrders();
                        areOrders = ordersAll.Count > 0;
                        for (int i = 0; i < ordersAll.Count; i++)
                        {
                            if (isOrdersBuy && isOrdersSell && isOrdersStop && isOrdersLimit && isOrdersDayExpiry && isOrdersGTCExpiry)
                                break;
                            Order ordersArray = ordersAll[i];
                            if (ordersArray != null)
                            {
                                if (!isOrdersBuy && ordersArray.GetPositionTypeId() == PositionTypeLong)
                                    isOrdersBuy = true;
                                if (!isOrdersSell && ordersArray.GetPositionTypeId() == PositionTypeShort)
                                    isOrdersSell = true;
                                if (!isOrdersStop && ordersArray.GetProcessingType() == ProcessingTypeStop)
                                    isOrdersStop = true;
                                if (!isOrdersLimit && ordersArray.GetProcessingType() == ProcessingTypeLimit)
                                    isOrdersLimit = true;
                                if (!isOrdersDayExpiry && ordersArray.GetExpiryTypeId() == ExpiryTypeDay)
                                    isOrdersDayExpiry = true;
                                if (!isOrdersGTCExpiry && ordersArray.GetExpiryTypeId() == ExpiryTypeGTC)
                                    isOrdersGTCExpiry = true;
                                continue;
                            }
                        }

                        this.cancelAll_LinkCount.Enabled = areOrders;
                        this.cancelBuyButton_LinkCount.Enabled = isOrdersBuy;
                        this.cancelSellButton_LinkCount.Enabled = isOrdersSell;
                        this.cancelStopsButton_LinkCount.Enabled = isOrdersStop;
                        this.cancelLimitsButton_LinkCount.Enabled = isOrdersLimit;
                        this.cancelDayButton_LinkCount.Enabled = isOrdersDayExpiry;
                        this.cancelGTCButton_LinkCount.Enabled = isOrdersGTCExpiry;
                    }
                    // The container's checked state is set from a fresh
                    // CheckIfModificationForbidden call rather than the earlier result.
                    buttonsContainer.Checked = !Utils.CheckIfModificationForbidden();
                }
            }
            catch { }
        }

        /// <summary>
        /// Button states are computed before base.OnShown, so they are set before the base shown
        /// handling runs.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            RefreshButtonStates();
            base.OnShown(e);
        }

        /// <summary>
        /// Buttons start hidden, 22 pixels high and between 98 and 360 pixels wide. They are added
        /// to the container before AutoSize with GrowAndShrink is switched on.
        /// </summary>
        private void AddAdvancedButton(AdvancedButton button)
        {
            button.Size = new System.Drawing.Size(120, 22);
            button.AdvancedButtonStyle = AdvancedButtonStyle.GreyNoBorder;
            button.MaximumSize = new System.Drawing.Size(360, 22);
            button.MinimumSize = new System.Drawing.Size(98, 22);
            button.Visible = false;
            buttonsContainer.Buttons.Add(button);
            button.AutoSize = true;
            button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        }

        /// <summary>
        /// CheckOnClick makes each click toggle Checked, which raises CheckedChanged and so
        /// OnMenuItemCheckedChanged. The MouseDown handler sets skip_apply, and MouseDown is raised
        /// before the click that toggles the check.
        /// </summary>
        private void AddMenuItem(ToolStripMenuItem mi)
        {
            buttonsMenu.Items.Add(mi);
            mi.CheckOnClick = true;
            mi.CheckedChanged += new EventHandler(OnMenuItemCheckedChanged);
            mi.MouseDown += new MouseEventHandler(MarkMenuClicked);
        }
        private void MarkMenuClicked(object sender, MouseEventArgs e)
        {
            skip_apply = true;
        }
        /// <summary>
        /// The menu item's Tag, one of the localization keys, selects which _LinkCount button it
        /// shows or hides. A button is visible only when its item is checked and Available, and
        /// Cancel All also needs trading access. The (string) cast requires Tag to be a string or
        /// null. An unknown tag changes no button but still triggers a state refresh.
        /// </summary>
        private void OnMenuItemCheckedChanged(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem clickedItem = sender as ToolStripMenuItem;
                switch ((string)clickedItem.Tag)
                {
                    case "panels.orders.buttons.CancelAllButton":
                        cancelAll_LinkCount.Visible = clickedItem.Checked && AppContext2.OrderService.IsAccessTrading(false, true).IsGranted && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.CancelBuyButton":
                        cancelBuyButton_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.CancelSellButton":
                        cancelSellButton_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.CancelStopsButton":
                        cancelStopsButton_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.CancelLimitsButton":
                        cancelLimitsButton_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.CancelDayButton":
                        cancelDayButton_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.CancelGTCButton":
                        cancelGTCButton_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.CancelSelectedButton":
                        cancelSelectedButton_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.CancelByInstrumentButton":
                        cancelByInstrumentButton_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.ModifyOrder":
                        modifyOrder_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                    case "panels.orders.buttons.AsMarket":
                        asMarket_LinkCount.Visible = clickedItem.Checked && clickedItem.Available;
                        break;
                }
                RefreshButtonStates();
            }
        }
    }
}
