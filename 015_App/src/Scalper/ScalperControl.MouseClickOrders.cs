/*
 * Turns mouse clicks on the scalper ladder into trading actions. Depending on the hit area, a
 * click places an order, modifies the current position, cancels the orders at a price line,
 * toggles stop-loss or take-profit, or switches the quantity preset. The static PlaceOrder fills a
 * shared OrderBuilder from its arguments and submits it. CancelOrders splits orders into plain
 * cancels, sent from a thread-pool callback, and stop-loss/take-profit modifications, run as a
 * task. Shared state ties these parts together: firstClickPrice for two-click orders,
 * m_movementOrders and modifyingOrders for pending price changes, and openedOrderIds for orders
 * confirmed as opened.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element.Scalper;
using com.TalnoNor.Trading.util;
using Connection;
using Core2;
using Execution;
using Instruments2;
using Parties;
using Resources;

using ChartMode = Scalper.HitTestArea;
using OrderSide = App.Alerts.OffsetType;
using AccountFilter = TradeHistory.AccountFilter;
using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using OrderExecutionHelper = OrderTypes.OrderStatusMapper;
using OrderRemovedCallback = Scalper.RemoveOrderCallback;
using static global::OrderEntry.OrderEntryExtensions;
using HistoryRequests2;
namespace Scalper
{
    public partial class ScalperControl : Control, Resources.IRefreshableView, IQuoteListener, Resources.IPropertyProvider, Resources.ISettingsOwner
    {
        /// <summary>
        /// Runs only when the message contains the translated "opened successfully" text. It then
        /// takes the first run of digits in the message and adds it to openedOrderIds. For example,
        /// a message holding "77" and later "4521" records "77".
        /// </summary>
        private void ParseOpenedOrderId(string obj)
        {
            if (obj.Contains(Charting.Localization2.Translate("general.trading.openedSuccessfully")))
            {
                var value = Regex.Match(obj, @"\d+")?.Value;
                if (value != null)
                {
                    openedOrderIds.Add(value);
                }
            }
        }

        /// <summary>
        /// Its (sender, position) shape fits a data-cache handler. It drops the position's id from
        /// openedOrderIds, the set that ParseOpenedOrderId fills, so an id does not stay listed
        /// after its position is removed.
        /// </summary>
        private void HandleOrderRemoved(TradeHistory.DataCache2 sender, OrderTypes.Position2 pos)
        {
            if (openedOrderIds.Contains(((OrderTypes.PositionBase)pos).GetId()))
            {
                openedOrderIds.Remove(((OrderTypes.PositionBase)pos).GetId());
            }
        }

        /// <summary>
        /// Setting firstClickPrice to -1.0 restores the sentinel that OnMouseClick reads as "no
        /// first click yet", so the two-click order path stops at that check until a new first
        /// price is set.
        /// </summary>
        public void ResetPendingOrders()
        {
            if (m_movementOrders.Count > 0)
            {
                m_movementOrders.Clear();
            }
            firstClickPrice = -1.0;
            panelHost.NeedsRedraw = true;
        }

        /// <summary>
        /// Decides whether moving from firstPrice to secondPrice passes over a reference price. The
        /// reference is ask when the left button is down at the moment of the call, read from the
        /// static Control.MouseButtons rather than from the event, and bid otherwise. Example with
        /// ask 100: first 99.5 and second 100.2 gives true, while second 99.8 gives false. A first
        /// price exactly equal to the reference takes the else branch, so the second price must
        /// then be below it.
        /// </summary>
        public static bool IsPriceCrossed(double firstPrice, double secondPrice, double ask, double bid)
        {
            bool result = false;
            if (MouseButtons == MouseButtons.Left)
            {
                if (firstPrice < ask)
                {
                    result = (secondPrice > ask);
                }
                else
                {
                    result = (secondPrice < ask);
                }
            }
            else if (firstPrice < bid)
            {
                result = (secondPrice > bid);
            }
            else
            {
                result = (secondPrice < bid);
            }
            return result;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // The overlay panel gets the click first; when it handles the click, none of the
            // ladder actions below run.
            if (!overlayPanel.HandleClick(e.X, e.Y))
            {
                // HitTest maps the pixel to an area and a price. The one-account list exists only
                // for the allowance check that follows.
                var hit = HitTest(e.X, e.Y); var clickPrice = hit.Price; List<Account> accounts = new List<Account>();
                accounts.Add(TradingAccount);
                // Orders are placed only from the left stop-loss/take-profit bar areas, and only
                // when the trading account passes the allowance check for at least one of three
                // order types.
                if (HasTradableAccounts(accounts) && (hit.Area == ChartMode.SLBarLeft || hit.Area == ChartMode.TPBarLeft))
                {
                    if (e.Button != System.Windows.Forms.MouseButtons.Middle && clickPrice != 0.0 && IsOrderingEnabled)
                    {
                        // The middle-button, zero-price and ordering checks repeat the outer test.
                        // A locked ladder still accepts the click when ignoreLock is set.
                        if ((!isLocked || ignoreLock) && e.Button != System.Windows.Forms.MouseButtons.Middle && clickPrice != 0.0 && IsOrderingEnabled)
                        {
                            // Three modes, in priority order: ShowLots builds a two-price order
                            // from firstClickPrice and this click, ShowPositionLine moves the
                            // current position, and otherwise a single-click order is placed.
                            if (ShowLots)
                            {
                                if (!ValidateOrder(0.0, 10000))
                                {
                                    return;
                                }
                                // Without a recorded first price (the -1.0 sentinel) this click
                                // does nothing here; this branch never sets firstClickPrice
                                // itself.
                                if (firstClickPrice == -1.0)
                                {
                                    return;
                                }
                                // The fourth argument is ask for a left click and bid otherwise,
                                // but IsPriceCrossed picks its own reference from the current
                                // button state.
                                if (!IsPriceCrossed(firstClickPrice, clickPrice, ask, (e.Button == System.Windows.Forms.MouseButtons.Left) ? ask : bid))
                                {
                                    return;
                                }
                                // PlaceOrder sets Price and StopPrice separately for this type, so
                                // both limitPrice and stopPrice must be filled below.
                                int orderType = 10076;
                                double quantity = CurrentModel.Quantity;
                                // The open position's quantity replaces the active preset's
                                // quantity only when a position exists and usePositionQuantity is
                                // set.
                                if (currentPosition != null && usePositionQuantity)
                                {
                                    quantity = currentPosition.GetQuantity();
                                }
                                int side = (e.Button == System.Windows.Forms.MouseButtons.Left) ? 10000 : 10001;
                                double limitPrice = 0.0;
                                // Of the two prices, the one on the near side of the market
                                // becomes the limit for side 10000 and the stop for the other
                                // side. Example, left click, ask 100, first 99.5, click 100.3:
                                // limit 99.5, stop 100.3. Right click, bid 100, first 99.5, click
                                // 100.4: limit 100.4, stop 99.5.
                                double stopPrice = 0.0; if (side == 10000)
                                {
                                    if (firstClickPrice < ask)
                                    {
                                        limitPrice = firstClickPrice;
                                        stopPrice = clickPrice;
                                    }
                                    else
                                    {
                                        limitPrice = clickPrice;
                                        stopPrice = firstClickPrice;
                                    }
                                }
                                else if (firstClickPrice < bid)
                                {
                                    limitPrice = clickPrice;
                                    stopPrice = firstClickPrice;
                                }
                                else
                                {
                                    limitPrice = firstClickPrice;
                                    stopPrice = clickPrice;
                                }
                                // In strategy mode the stop-loss/take-profit settings and the
                                // strategy id go with the order. The non-strategy call below
                                // passes stop-loss and take-profit as disabled.
                                if (isStrategyMode)
                                {
                                    // Each offset comes from either the ticks field or the points
                                    // field, chosen by its mode, and the matching trigger type is
                                    // UsingTicks or Default.
                                    double slValue = (StopLossMode == OffsetModeView.Ticks) ? slTicksOffset : slPointsOffset;
                                    OrderSide slType = (StopLossMode == OffsetModeView.Ticks) ? OrderSide.UsingTicks : OrderSide.Default;
                                    double tpValue = (TakeProfitMode == OffsetModeView.Ticks) ? tpTicksOffset : tpPointsOffset;
                                    OrderSide tpType = (TakeProfitMode == OffsetModeView.Ticks) ? OrderSide.UsingTicks : OrderSide.Default;
                                    orderBuilder.SetPlacedFrom(PlacedFrom.TRADINGSYSTEMLIST);
                                    orderBuilder.SetStrategyId(strategyPanel.StrategyId);
                                    orderBuilder.SetLeverage(Utils.GetLeverage(account, instrument));
                                    PlaceOrder(orderBuilder, instrument, account, orderType, limitPrice, side, quantity, Utils.GetDefaultTif(orderType, instrument), SelectedProductType, stopPrice, IsStopLossEnabled, slTrailing, slValue, slType, stopLossLimitOffset, IsTakeProfitEnabled, tpValue, tpType, new DateTime?(Utils.GetExpireTime(orderType, Utils.DefaultTifMode, Utils.DefaultExpireDate, Utils.DefaultExpireTime, instrument)), Utils.UseStopLimitOrders, Utils.StopLimitOffset, Utils.tif_Stop, true); 
                                    return;
                                }
                                orderBuilder.SetPlacedFrom(PlacedFrom.SCALPER);
                                orderBuilder.SetLeverage(Utils.GetLeverage(account, instrument));
                                PlaceOrder(orderBuilder, instrument, account, orderType, limitPrice, side, quantity, Utils.GetDefaultTif(orderType, instrument), SelectedProductType, stopPrice, false, false, 0.0, OrderSide.Default, null, false, 0.0, OrderSide.Default, new DateTime?(Utils.GetExpireTime(orderType, Utils.DefaultTifMode, Utils.DefaultExpireDate, Utils.DefaultExpireTime, instrument)), Utils.UseStopLimitOrders, Utils.StopLimitOffset, Utils.tif_Stop, true);
                                return;
                            }
                            else if (ShowPositionLine)
                            {
                                // The position path validates with zero quantity, then silently
                                // does nothing when there is no current position.
                                if (!ValidateOrder(0.0, 10000))
                                {
                                    return;
                                }
                                OrderTypes.Position2 position = currentPosition;
                                if (position != null)
                                {
                                    // The new price is recomputed from the hit's Y pixel through
                                    // the scale settings and the best bid/ask, not taken from
                                    // hit.Price.
                                    double price = scaleSettings.PriceAtPixel(hit.Y, ladderRect.Y, ladderRect.Height, bestBid, bestAsk);
                                    ModifyPositionAction(position, price, slTrailing, isStrategyMode ? PlacedFrom.TRADINGSYSTEMLIST : PlacedFrom.SCALPER);
                                    return;
                                }
                            }
                            else
                            {
                                bool showBidLine = ShowBidLine;
                                int side = (e.Button == System.Windows.Forms.MouseButtons.Left) ? 10000 : 10001;
                                double price = hit.Price;
                                double stopPrice = 0.0;
                                // Order type starts at 10030. ShowBidLine switches it to 10073, or
                                // to 10033 when stop-limit orders are enabled. ShowAskLine then
                                // overrides it to 10031.
                                int orderType = 10030;
                                if (showBidLine)
                                {
                                    orderType = 10073;
                                    if (Utils.UseStopLimitOrders)
                                    {
                                        orderType = 10033;
                                        if (side == 10000)
                                        {
                                            // For stop-limit the clicked price becomes the stop
                                            // and the limit is shifted by the offset, positive for
                                            // side 10000 and negative otherwise. For example, with
                                            // offset 2 on a click at 100, a side-10000 order gets
                                            // price CalculatePrice(100, 2, true) and stop 100.
                                            price = (double)instrument.CalculatePrice(hit.Price, (decimal)Utils.StopLimitOffset, true);
                                            stopPrice = hit.Price;
                                        }
                                        else
                                        {
                                            price = (double)instrument.CalculatePrice(hit.Price, (decimal)(-Utils.StopLimitOffset), true);
                                            stopPrice = hit.Price;
                                        }
                                    }
                                }
                                // Checked after the bid line, so it wins when both flags are on.
                                // The price then becomes the current ask or bid by side, though
                                // stopPrice keeps any value set above.
                                if (ShowAskLine)
                                {
                                    orderType = 10031;
                                    price = ((side == 10000) ? ask : bid);
                                }
                                double quantity = CurrentModel.Quantity;
                                if (currentPosition != null && usePositionQuantity)
                                {
                                    quantity = currentPosition.GetQuantity();
                                }
                                // Unlike the other two modes, this path validates with the real
                                // quantity and side.
                                if (!ValidateOrder(quantity, side))
                                {
                                    return;
                                }
                                double slValue = (StopLossMode == OffsetModeView.Ticks) ? slTicksOffset : slPointsOffset;
                                OrderSide slType = (StopLossMode == OffsetModeView.Ticks) ? OrderSide.UsingTicks : OrderSide.Default;
                                double tpValue = (TakeProfitMode == OffsetModeView.Ticks) ? tpTicksOffset : tpPointsOffset;
                                OrderSide tpType = (TakeProfitMode == OffsetModeView.Ticks) ? OrderSide.UsingTicks : OrderSide.Default;
                                // Strategy orders first pass the panel's input validation and take
                                // duration and expiry from the panel. Here stop-limit replacement
                                // for the stop leg is off, with offset 0.0 and stop TIF 0.
                                if (isStrategyMode)
                                {
                                    if (!strategyPanel.ValidateInput(true, false, false, true))
                                    {
                                        return;
                                    }
                                    orderBuilder.SetPlacedFrom(PlacedFrom.TRADINGSYSTEMLIST);
                                    orderBuilder.SetStrategyId(strategyPanel.StrategyId);
                                    orderBuilder.SetLeverage(Utils.GetLeverage(account, instrument));
                                    PlaceOrder(orderBuilder, instrument, account, orderType, price, side, quantity, strategyPanel.Duration, SelectedProductType, stopPrice, IsStopLossEnabled, slTrailing, slValue, slType, stopLossLimitOffset, IsTakeProfitEnabled, tpValue, tpType, new DateTime?(strategyPanel.ExpireTime), false, 0.0, 0, true);
                                    return;
                                }
                                orderBuilder.SetPlacedFrom(PlacedFrom.SCALPER);
                                orderBuilder.SetLeverage(Utils.GetLeverage(account, instrument));
                                PlaceOrder(orderBuilder, instrument, account, orderType, price, side, quantity, Utils.GetDefaultTif(orderType, instrument), SelectedProductType, stopPrice, IsStopLossEnabled, slTrailing, slValue, slType, stopLossLimitOffset, IsTakeProfitEnabled, tpValue, tpType, new DateTime?(Utils.GetExpireTime(orderType, Utils.DefaultTifMode, Utils.DefaultExpireDate, Utils.DefaultExpireTime, instrument)), false, 0.0, 0, true);
                                return;
                            }
                        }
                    }
                }
                // A left click on a price line cancels the orders grouped at the clicked price.
                // GetOrderPrice supplies each order's pending target price, so orders being moved
                // group where they are drawn.
                if (hit.Area == ChartMode.Line)
                {
                    if (e.Button == System.Windows.Forms.MouseButtons.Left && clickPrice != 0.0 && !isLocked && IsOrderingEnabled)
                    {
                        List<PriceLevelInfo> levels = GroupOrdersByPrice(account, instrument, new Func<OrderTypes.ProtectiveOrder, double>(GetOrderPrice), clickPrice, null, new ProductType?(SelectedProductType));
                        if (levels.Count == 0)
                        {
                            return;
                        }
                        // Only the first price level is used. IsLimitPart and PrimarySwitcher
                        // decide which of its orders the click targets.
                        List<OrderTypes.ProtectiveOrder> orders = GetOrdersForClick(levels[0], hit.IsLimitPart, PrimarySwitcher);
                        if (orders.Count > 0)
                        {
                            CancelOrders(orders);
                        }
                    }
                }
                else if (hit.Area == ChartMode.StopLossButton)
                {
                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        // Only the checked flag flips. IsStopLossEnabled still also needs
                        // slTpEnabled and stopLossAvailable, so the effective state may not
                        // change.
                        IsStopLossEnabled = !IsStopLossEnabled;
                    }
                }
                else if (hit.Area == ChartMode.TakeProfitButton)
                {
                    if (e.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        IsTakeProfitEnabled = !IsTakeProfitEnabled;
                    }
                }
                else if (hit.Area == ChartMode.Preset1Button)
                {
                    // Preset buttons respond to any mouse button and select model indexes 0 to 2.
                    SetActivePreset(0);
                }
                else if (hit.Area == ChartMode.Preset2Button)
                {
                    SetActivePreset(1);
                }
                else if (hit.Area == ChartMode.Preset3Button)
                {
                    SetActivePreset(2);
                }
            }
        }

        /// <summary>
        /// True when the accounts are allowed at least one of order types 10030, 10031 or 10073 for
        /// this instrument and the selected product type. Evaluation stops at the first allowed
        /// type.
        /// </summary>
        private bool HasTradableAccounts(List<Account> accs)
        {
            AccountFilter accountFilter = new AccountFilter(accs, instrument, 10030, SelectedProductType);
            AccountFilter accountFilter2 = new AccountFilter(accs, instrument, 10031, SelectedProductType);
            AccountFilter accountFilter3 = new AccountFilter(accs, instrument, 10073, SelectedProductType);
            return TradeHistory.TradeAllowance.Evaluate(accountFilter).IsAllowed || TradeHistory.TradeAllowance.Evaluate(accountFilter2).IsAllowed || TradeHistory.TradeAllowance.Evaluate(accountFilter3).IsAllowed;
        }

        /// <summary>
        /// Fills the shared builder and submits it. It returns false for a null instrument or
        /// account, a declined confirmation, a failed PrepareRequest or any exception, and
        /// otherwise returns Submit's result. Fields not reset here stay from the builder's earlier
        /// use.
        /// </summary>
        public static bool PlaceOrder(OrderBuilder orderEntryBase, Trading.Orders.IInstrument instrument, Account account, int orderType, double price, int fBuySell, double amount, int tif, ProductType productType, double stopPrice = 0.0, bool Sl_Enabled = false, bool Sl_Trailing = false, double Sl_Value = 0.0, OrderSide SL_Type = OrderSide.Default, double? SLL_Value = null, bool Tp_Enabled = false, double Tp_Value = 0.0, OrderSide TP_Type = OrderSide.Default, DateTime? expireTime = null, bool UseStopLimitInsteadStop = false, double StopLimitOffsetForOCO = 0.0, int stopTif = 0, bool withoutConfirm = true)
        {
            bool result;
            try
            {
                if (instrument == null || account == null)
                {
                    result = false;
                }
                else
                {
                    // When withoutConfirm is true, the confirmation dialog runs first, and
                    // declining it returns before the builder is touched.
                    if (withoutConfirm)
                    {
                        if (!Dialogs.OrderConfirmDialog.Confirm(instrument, account, orderType, fBuySell, price))
                        {
                            return false;
                        }
                    }
                    bool result2 = false;
                    orderEntryBase.Instrument = instrument;
                    orderEntryBase.AccountName = account.AccountLogin;
                    orderEntryBase.SetComment(null);
                    orderEntryBase.TimeInForce = tif;
                    orderEntryBase.ProductType = productType;
                    // Extension fields are reset to -1 so type, TIF and offset values from an
                    // earlier order do not carry into this one.
                    if (orderEntryBase.GetExtension() != null)
                    {
                        orderEntryBase.GetExtension().StopTif = -1;
                        orderEntryBase.GetExtension().LimitTif = -1;
                        orderEntryBase.GetExtension().OrderType = -1;
                        orderEntryBase.GetExtension().StopLimitOffset = -1.0;
                    }
                    // Only a supplied expiry overwrites ExpireDate; with null the builder keeps
                    // its previous date.
                    if (expireTime != null)
                    {
                        orderEntryBase.ExpireDate = expireTime.Value;
                    }
                    orderEntryBase.Quantity = amount;
                    orderEntryBase.SetInitialQuantity(amount);
                    orderEntryBase.Side = fBuySell;
                    orderEntryBase.OrderType = orderType;
                    // Type 10031 ignores the price argument and takes the builder's spread price
                    // for the side. Limit types use the price with a NaN stop, 10073 uses the
                    // price for both fields, and 10076/10033 keep price and stopPrice apart.
                    if (orderEntryBase.OrderType == 10031)
                    {
                        orderEntryBase.Price = OrderBuilder.GetSpreadPrice(orderEntryBase.Instrument, orderEntryBase.Side, account, QuoteValid.ValidForMarket);
                        orderEntryBase.StopPrice = double.NaN;
                    }
                    else if (OrderExecutionHelper.IsLimitOrderType(orderType))
                    {
                        orderEntryBase.Price = price;
                        orderEntryBase.StopPrice = double.NaN;
                    }
                    else if (orderType == 10073)
                    {
                        orderEntryBase.Price = price;
                        orderEntryBase.StopPrice = price;
                    }
                    else if (orderType == 10076 || orderType == 10033)
                    {
                        orderEntryBase.Price = price;
                        orderEntryBase.StopPrice = stopPrice;
                        // The two-price types need an extension for StopTif, so one is created
                        // when missing.
                        if (orderEntryBase.GetExtension() == null)
                        {
                            orderEntryBase.SetExtension(new OrderExtension());
                        }
                        if (UseStopLimitInsteadStop)
                        {
                            orderEntryBase.GetExtension().OrderType = 10033;
                            orderEntryBase.GetExtension().StopLimitOffset = StopLimitOffsetForOCO;
                        }
                        // A stopTif of -1 means reuse the order's own TIF.
                        orderEntryBase.GetExtension().StopTif = ((stopTif == -1) ? tif : stopTif);
                    }
                    // The stop-loss/take-profit bracket is cleared each time so that an earlier
                    // order's bracket never leaks into this one.
                    orderEntryBase.SetSlTp(null);
                    if (Sl_Enabled || Tp_Enabled)
                    {
                        OrderTriggerState value = new OrderTriggerState();
                        if (Tp_Enabled)
                        {
                            value.LimitTriggerType = TP_Type;
                            value.TrailingPrice = Tp_Value;
                        }
                        if (Sl_Enabled)
                        {
                            // A trailing stop overrides the chosen stop-loss type. A stop-limit
                            // price is set only for a non-trailing stop when stop-limit orders are
                            // on, with a null SLL_Value falling back to Utils.StopLimitOffset.
                            value.StopTriggerType = (Sl_Trailing ? OrderSide.Trailing : SL_Type);
                            value.StopPrice = Sl_Value;
                            if (!Sl_Trailing && Utils.UseStopLimitOrders)
                            {
                                value.LimitPrice = (SLL_Value ?? Utils.StopLimitOffset);
                            }
                        }
                        orderEntryBase.SetSlTp(value);
                    }
                    if (orderEntryBase.PrepareRequest(Charting.AppContext.Instance.GetSettings(), true))
                    {
                        // Any placed-from tag other than these three is forced to SCALPER.
                        if (orderEntryBase.GetPlacedFrom() != PlacedFrom.SCALPER && orderEntryBase.GetPlacedFrom() != PlacedFrom.TRADINGSYSTEMLIST && orderEntryBase.GetPlacedFrom() != PlacedFrom.OPTION_MASTER)
                        {
                            orderEntryBase.SetPlacedFrom(PlacedFrom.SCALPER);
                        }
                        result2 = orderEntryBase.Submit(withoutConfirm, true, null);
                        // The tag is reset to OTHER after submitting, which is why each caller
                        // sets it again before calling PlaceOrder.
                        orderEntryBase.SetPlacedFrom(PlacedFrom.OTHER);
                    }
                    else
                    {
                        result = false;
                    }
                    result = result2;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and turned into a false result instead of reaching the
                // click handler.
                Utils.LogException(e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Ids containing "-SL" or "-TP" are modified with price 0.0 through RunModifyOrdersAsync,
        /// with RemovePendingOrder and OnOrderResponse as callbacks. All other ids are cancelled on
        /// the thread pool. Both paths run off the UI thread, and a null or empty list does
        /// nothing.
        /// </summary>
        private void CancelOrders(List<OrderTypes.ProtectiveOrder> ordersToCancel)
        {
            if (ordersToCancel != null)
            {
                if (ordersToCancel.Count != 0)
                {
                    List<string> list = new List<string>();
                    List<OrderTypes.ProtectiveOrder> ordersToModify = new List<OrderTypes.ProtectiveOrder>();
                    for (int i = 0; i < ordersToCancel.Count; i++)
                    {
                        string text = ((OrderTypes.PositionBase)ordersToCancel[i]).GetId();
                        if (text.Contains("-SL") || text.Contains("-TP"))
                        {
                            ordersToModify.Add(ordersToCancel[i]);
                        }
                        else
                        {
                            list.Add(text);
                        }
                    }
                    if (ordersToCancel.Count > 0)
                    {
                        ThreadPool2.QueueUserWorkItem(new WaitCallback(CancelOrdersCallback), list);
                    }
                    if (ordersToModify.Count > 0)
                    {
                        Task.Run(() => RunModifyOrdersAsync(new object[]
                        {
                            ordersToModify,
                            0.0,
                            new OrderRemovedCallback(RemovePendingOrder),
                            new CloseCallback(OnOrderResponse),
                            PlacedFrom.SCALPER
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. The type check guards the object argument, and the
        /// null-conditional skips the call when the instrument has no data cache. The placed-from
        /// tag follows the strategy mode.
        /// </summary>
        private void CancelOrdersCallback(object obj)
        {
            if (obj is List<string>)
            {
                List<string> list = (List<string>)obj; ((CachedInstrument)instrument).DataCache?.ConnectionManager.CancelOrders(list, new CloseCallback(OnCancelOrdersCompleted), null, isStrategyMode ? PlacedFrom.TRADINGSYSTEMLIST : PlacedFrom.SCALPER);
            }
        }

        /// <summary>
        /// A null response, a missing message or a message containing "error" drops every pending
        /// modification, not just the failed one, and redraws so that old target prices stop being
        /// used.
        /// </summary>
        private void OnOrderResponse(CloseRequest parameter)
        {
            if (parameter == null || parameter.Message == null || parameter.Message.Contains("error"))
            {
                modifyingOrders.Clear();
                panelHost.NeedsRedraw = true;
            }
        }

        /// <summary>
        /// Movement orders are searched first, matched by id, then modifying orders, matched by
        /// reference. The result is the pending target price, or -1.0 when the order has no pending
        /// move.
        /// </summary>
        private double GetOrderPrice(OrderTypes.ProtectiveOrder o)
        {
            for (int i = 0; i < m_movementOrders.Count; i++)
            {
                if (m_movementOrders[i].Order.GetId() == o.GetId())
                {
                    return m_movementOrders[i].TargetPrice;
                }
            }
            for (int j = 0; j < modifyingOrders.Count; j++)
            {
                if (modifyingOrders[j].Order == o)
                {
                    return modifyingOrders[j].TargetPrice;
                }
            }
            return -1.0;
        }

        /// <summary>
        /// Removes only the first entry whose order is the given object, or is the stop-loss or
        /// take-profit order of the given position, then returns.
        /// </summary>
        private void RemovePendingOrder(OrderTypes.PositionBase baseOrderPosition)
        {
            for (int i = 0; i < modifyingOrders.Count; i++)
            {
                if (modifyingOrders[i].Order == baseOrderPosition)
                {
                    modifyingOrders.RemoveAt(i);
                    return;
                }
                OrderTypes.Position2 position = baseOrderPosition as OrderTypes.Position2;
                if (position != null)
                {
                    if (((position.GetStopLossOrder() != null && position.GetStopLossOrder() == modifyingOrders[i].Order) || (position.GetTakeProfitOrder() != null && position.GetTakeProfitOrder() == modifyingOrders[i].Order)))
                    {
                        modifyingOrders.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// An out-of-range index, such as -1 or an index past the last preset, falls back to the
        /// first model, so quantityModels must hold at least one entry.
        /// </summary>
        private ScalperModel CurrentModel
        {
            get
            {
                if (activeModelIndex >= 0 && activeModelIndex < quantityModels.Length)
                {
                    return quantityModels[activeModelIndex];
                }
                return quantityModels[0];
            }
        }

        /// <summary>
        /// No bounds check is needed here because CurrentModel handles an out-of-range index.
        /// </summary>
        public void SetActivePreset(int index)
        {
            activeModelIndex = index;
            panelHost.NeedsRedraw = true;
        }

        /// <summary>
        /// All three flags must be true. The setter changes only the user's checked flag.
        /// </summary>
        private bool IsStopLossEnabled
        {
            get
            {
                return slTpEnabled && stopLossAvailable && stopLossChecked;
            }
            set
            {
                stopLossChecked = value;
            }
        }

        private bool IsTakeProfitEnabled
        {
            get
            {
                return slTpEnabled && takeProfitAvailable && takeProfitChecked;
            }
            set
            {
                takeProfitChecked = value;
            }
        }

        private ProductType SelectedProductType
        {
            get
            {
                // GeneralDefaults maps to the global default product type; any other value is cast
                // directly to ProductType.
                if (productType == ScalperProductType.GeneralDefaults)
                {
                    return Utils.DefaultProductType;
                }
                return (ProductType)productType;
            }
        }

        public bool IsTradingEnabled
        {
            get
            {
                // Read-only mode overrides the stored flag, whatever its value.
                return tradingEnabled && !Utils.IsReadOnlyMode;
            }
            set
            {
                tradingEnabled = value;
            }
        }

        public bool IsOrderingEnabled
        {
            get
            {
                // The account allowance is evaluated again on every read.
                return orderingEnabled && HasAllowedAccount;
            }
            set
            {
                orderingEnabled = value;
            }
        }

        public bool HasAllowedAccount
        {
            get
            {
                // Strategy mode defers to the strategy panel, and returns false when the panel is
                // null. Otherwise the allowance is checked for type 10031 under the Limit trading
                // model and 10030 under any other, using Utils.DefaultProductType.
                if (isStrategyMode)
                {
                    return strategyPanel != null && strategyPanel.IsTradingAllowed;
                }
                int securityCode = (openPositionModel.ScalperTradingModelType == ScalperTradingModelType.Limit) ? 10031 : 10030;
                return TradeHistory.TradeAllowance.Evaluate(new AccountFilter(new List<Account>
            {
                account
            }, Instrument, securityCode, Utils.DefaultProductType)).IsAllowed;
            }
        }

        public bool ConfirmOrders
        {
            // Write-only; the value is forwarded to the strategy panel and dropped when there is
            // none.
            set
            {
                if (strategyPanel != null)
                {
                    strategyPanel.ConfirmOrders = value;
                }
            }
        }

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            Keys keyCode = e.KeyCode;
            // Marking arrow keys as input keys makes WinForms deliver them to this control's key
            // handling instead of using them for focus navigation.
            if (keyCode == Keys.Left || keyCode == Keys.Up || keyCode == Keys.Right || keyCode == Keys.Down)
            {
                e.IsInputKey = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
