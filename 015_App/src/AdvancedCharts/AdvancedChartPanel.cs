/*
 * Carries out trading actions requested from an advanced chart by mapping each
 * ChartTradingOperation to a call on the order, position and trading-panel services that the panel
 * holds. New orders are adjusted first: they get a placed-from tag, a time in force and,
 * optionally, a conversion to order type 10033 with a derived limit price. They are then either
 * placed at once or handed to the trading panel. Stop-loss, take-profit and stop-limit drags
 * become a VisualModifyRequest that is executed asynchronously, with the caller's success and fail
 * callbacks. Cancel, close, market-change and breakeven actions go to the managers and panels,
 * some after a confirmation dialog. ScrollToPrice shifts the chart's vertical range instead of
 * trading.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.events;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.util.events;
using com.TalnoNor.util;
using Positions;
using Resources;
using StopLevelMode;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;

namespace AdvancedCharts
{
    internal partial class AdvancedChartPanel : PanelBase, IChartsExecutorSenderControl, IChartStyleControl, ICompleteness<ChartState>, IChartsExecutorEventTarget<ChartsExecutorTarget>, IChartAccessoryTradingControl
    {
        /// <summary>
        /// Single dispatcher for chart trading actions. The values argument carries the dragged or
        /// entered price (Value), whether it is an offset (IsOffset), a prepared order request and
        /// optional callbacks. baseOrderPosition is the order or position the action was made on;
        /// several branches cast it directly, so a wrong kind there throws InvalidCastException.
        /// </summary>
        private async Task ExecuteChartTradingOperationAsync(ChartTradingOperation AdvancedChartTradingOperation, ChartTradingOperationValues AdvancedChartTradingOperationValues, BaseOrderPosition baseOrderPosition)
        {
            // Every branch returns straight after its work, so at most one operation runs per
            // call.
            switch (AdvancedChartTradingOperation)
            {
                // None is a deliberate no-op.
                case ChartTradingOperation.None:
                    return;

                case ChartTradingOperation.PlaceOrder:
                {
                    // A missing values object or missing order request ends the call quietly, with
                    // no order created.
                    var orderRequest = AdvancedChartTradingOperationValues?.OrderRequest;
                    if (orderRequest == null)
                    {
                        return;
                    }
                    // Orders go straight to PlaceOrder only when direct trading is on and the
                    // order type is not 10076. Every other request is routed through the trading
                    // panel.
                    bool placeDirectly = ChartControl.Settings.DirectTrading && orderRequest.GetOrderType() != 10076;
                    if (!placeDirectly)
                    {
                        // Requests routed through the trading panel are tagged with the panel's
                        // visual placed-from value. Direct placements keep whatever tag the
                        // request already had.
                        orderRequest.SetPlacedFrom(TradingPanel.VisualPlacedFrom);
                    }
                    // The time in force always comes from the current order settings and overrides
                    // whatever the chart supplied.
                    orderRequest.SetTimeInForce(OrderSettings.TimeInForce);
                    // Conversion to order type 10033 needs three things: the stop-limit preference
                    // is on, the request is type 10073 or already 10033, and the account rules
                    // allow type 10033 for the selected account, instrument and product type.
                    if (Utils.UseStopLimitOrders
                        && (orderRequest.GetOrderType() == 10073 || orderRequest.GetOrderType() == 10033)
                        && AccountRules.Check(new AccountsRequest(new List<Account> { TradingPanel.SelectedAccount }, Instrument, 10033, TradingPanel.ProductType)).IsAllowed)
                    {
                        orderRequest.SetOrderType(10033);
                        // The entry price becomes the stop price. GetEntryPrice() is read with
                        // .Value, so a request reaching this point must carry an entry price.
                        double stopPrice = orderRequest.GetEntryPrice().Value;
                        double limitPrice;
                        // The limit is derived from the stop by StopLimitOffsetTicks ticks. For
                        // example, with an offset of 3, operation type 10000 passes +3 to
                        // CalculatePrice and any other operation type passes -3.
                        if (orderRequest.GetOperationType() == 10000)
                        {
                            limitPrice = (double)Instrument.CalculatePrice(stopPrice, Utils.StopLimitOffsetTicks, true);
                        }
                        else
                        {
                            limitPrice = (double)Instrument.CalculatePrice(stopPrice, -Utils.StopLimitOffsetTicks, true);
                        }
                        orderRequest.SetLimitPrice(limitPrice);
                        orderRequest.SetStopPrice(stopPrice);
                    }
                    // An attached stop loss gets the same tick offset for its limit and the same
                    // time in force as the main order, so both legs follow the user's settings.
                    if (AdvancedChartTradingOperationValues.OrderRequest.GetStopLoss() != null)
                    {
                        SlTpParams stopLossParams = AdvancedChartTradingOperationValues.OrderRequest.GetStopLoss();
                        stopLossParams.LimitOffset = Utils.StopLimitOffsetTicks;
                        AdvancedChartTradingOperationValues.OrderRequest.SetTimeInForce(OrderSettings.TimeInForce);
                        stopLossParams.TimeInForce = OrderSettings.TimeInForce;
                    }
                    // A visible trading panel is refreshed from the request before placement, so
                    // its fields show what the chart sent.
                    if (TradingPanel.Visible)
                    {
                        TradingPanel.UpdateFromRequest(AdvancedChartTradingOperationValues.OrderRequest);
                    }
                    if (placeDirectly)
                    {
                        PlaceOrder(AdvancedChartTradingOperationValues.OrderRequest);
                        return;
                    }
                    // Non-direct orders are only loaded into the trading panel here; the user
                    // submits them from there.
                    TradingPanel.ApplyParams(AdvancedChartTradingOperationValues.OrderRequest);
                    return;
                }

                case ChartTradingOperation.CancelOrder:
                    // Cancels a single order. baseOrderPosition must be an Order for this cast to
                    // succeed.
                    OrderActions.CancelOrder((Order)baseOrderPosition, PlacedFrom.ChartTrading, null);
                    return;

                case ChartTradingOperation.CancelOrdersByInstrument:
                    // Cancels orders for the instrument of the clicked item only. The accounts
                    // argument is left null.
                    OrderManager.CancelOrders(true, null, new List<InstrumentDescription> { baseOrderPosition.GetInstrument()?.InstrumentDescription }, null);
                    return;

                case ChartTradingOperation.CancelOrdersByAccounts:
                    // Cancels orders for the accounts of the clicked item, with no instrument
                    // filter.
                    OrderManager.CancelOrders(true, null, null, baseOrderPosition.GetAccounts().ToList());
                    return;

                case ChartTradingOperation.ChangeToMarket:
                    // Any answer other than Yes, including closing the dialog, abandons the change
                    // to market.
                    if (OrdersPanel.AskConfirmation(Localizer.GetMessage("chart.menu.changeToMarket.confirmation.message"), Localizer.GetMessage("chart.menu.changeToMarket.confirmation.caption")) != DialogResult.Yes)
                    {
                        return;
                    }
                    OrdersPanel.ChangeToMarket(this, new ArrayList { baseOrderPosition }, PlacedFrom.ChartTrading, false);
                    return;

                case ChartTradingOperation.ModifyOrder:
                    // Order modification is passed on whole to ModifyOrderFromChart, with the
                    // operation and values unchanged.
                    ModifyOrderFromChart((Order)baseOrderPosition, AdvancedChartTradingOperation, AdvancedChartTradingOperationValues);
                    return;

                case ChartTradingOperation.ClosePosition:
                    // Either the global close-confirmation preference or a per-position rule sends
                    // the user to the modify-position dialog instead of closing at once.
                    if (Utils.ConfirmClosePosition || OrderSettingsService.IsCloseConfirmationRequired((IPosition)baseOrderPosition))
                    {
                        PositionsPanel.OpenModifyPositionDialog((IPosition)baseOrderPosition, PlacedFrom.ChartTradingDialog, null, true, false, null);
                        return;
                    }
                    PositionsPanel.ClosePosition((IPosition)baseOrderPosition, PlacedFrom.ChartTrading);
                    return;

                case ChartTradingOperation.CancelAllOrders:
                    // The first argument is false here but true in the filtered cancels above, and
                    // every filter is null, so no instrument or account restriction applies.
                    OrderManager.CancelOrders(false, null, null, null);
                    return;

                case ChartTradingOperation.ModifyStopLoss:
                case ChartTradingOperation.ModifyTakeProfit:
                case ChartTradingOperation.ModifyStopLossKeepTrigger:
                case ChartTradingOperation.ModifyTakeProfitKeepTrigger:
                case ChartTradingOperation.ModifyStopLimit:
                {
                    // All five level-editing operations share one request. Positions set
                    // individual legs on it, while orders rebuild a full OrderLevels set. The
                    // request is executed once at the end.
                    VisualModifyRequest visualModifyRequest = new VisualModifyRequest(baseOrderPosition, PlacedFrom.ChartTrading);
                    IPosition position = baseOrderPosition as IPosition;
                    if (position != null)
                    {
                        // Triggers start from their defaults only for legs the position already
                        // has; a missing leg gets a null trigger. The KeepTrigger variants rely on
                        // these preset values.
                        visualModifyRequest.SlTrigger = baseOrderPosition.HasSL
                            ? SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, true)
                            : (TriggerPrice?)null;
                        visualModifyRequest.TpTrigger = baseOrderPosition.HasTP
                            ? SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, false)
                            : (TriggerPrice?)null;
                        // Stop-loss drag on a position. Value is either an absolute price or, when
                        // IsOffset is set, a distance from the current market price.
                        if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyStopLoss || AdvancedChartTradingOperation == ChartTradingOperation.ModifyStopLossKeepTrigger)
                        {
                            if (AdvancedChartTradingOperationValues.IsOffset)
                            {
                                double currentPrice = baseOrderPosition.GetCurrentPrice();
                                // With a Level1 quote source, the market price is the bid for side
                                // 10000 and the ask otherwise. Without it, the position's own
                                // current price is used.
                                if (baseOrderPosition.Quote != null && baseOrderPosition.Quote.CurPriceSource == CurPriceSource.Level1)
                                {
                                    currentPrice = baseOrderPosition.GetSide() == 10000
                                        ? baseOrderPosition.Quote.Level1.getBid(baseOrderPosition.GetAccounts())
                                        : baseOrderPosition.Quote.Level1.getAsk(baseOrderPosition.GetAccounts());
                                }
                                // A NaN market price or NaN dragged value abandons the whole
                                // operation before any request is sent, so no callbacks run.
                                if (double.IsNaN(currentPrice) || double.IsNaN(AdvancedChartTradingOperationValues.Value))
                                {
                                    return;
                                }
                                // The stop loss is set as a tick count derived from the market
                                // price and the offset, and its price is set separately.
                                visualModifyRequest.SetStopLoss((double)Instrument.CaclulateTicks(Utils.FixNaN(currentPrice, 0d), (decimal)Utils.FixNaN(AdvancedChartTradingOperationValues.Value, 0d), true));
                                // The sum is done in decimal, so a price of 1.1 plus an offset of
                                // 0.2 gives exactly 1.3 instead of a binary rounding result.
                                visualModifyRequest.SetStopLossPrice((double)((decimal)currentPrice + (decimal)AdvancedChartTradingOperationValues.Value));
                            }
                            else
                            {
                                visualModifyRequest.SetStopLoss(AdvancedChartTradingOperationValues.Value);
                                // An existing stop-limit keeps its gap to the stop. With a limit
                                // of 99.5, a stop of 100 and a new stop of 101, the new limit is
                                // 99.5 + (101 - 100) = 100.5.
                                if (baseOrderPosition.HasStopLossLimit)
                                {
                                    double limitPrice = ((BaseOrderPosition)position.GetStopLossOrder()).GetPrice();
                                    double? newStopLoss = visualModifyRequest.GetStopLoss();
                                    double stopPrice = position.GetStopLossOrder().GetStopPrice();
                                    visualModifyRequest.SetStopLimit(limitPrice + (newStopLoss - stopPrice));
                                }
                                else if (Utils.UseStopLimitOrders)
                                {
                                    // A fresh stop-limit is derived only when there is no
                                    // stop-loss order yet or the existing one is type 10034. Other
                                    // stop-loss order types are left without a stop-limit.
                                    if (position.GetStopLossOrder() == null || position.GetStopLossOrder().GetOrderType() == 10034)
                                    {
                                        int offsetTicks = Utils.StopLimitOffsetTicks;
                                        // The tick offset is negated for side 10000. With an
                                        // offset of 2, side 10000 passes -2 and the other side
                                        // passes +2.
                                        if (baseOrderPosition.GetSide() == 10000)
                                        {
                                            offsetTicks = -offsetTicks;
                                        }
                                        visualModifyRequest.SetStopLimit((double)Instrument.CalculatePrice(AdvancedChartTradingOperationValues.Value, offsetTicks, false));
                                    }
                                }
                            }
                            visualModifyRequest.SetIsOffset(AdvancedChartTradingOperationValues.IsOffset);
                            // The plain ModifyStopLoss resets the trigger to the default.
                            // ModifyStopLossKeepTrigger keeps the value preset above.
                            if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyStopLoss)
                            {
                                visualModifyRequest.SlTrigger = SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, true);
                            }
                            visualModifyRequest.SetWatchMode(ModifyWatchMode.StopLoss);
                        }
                        else if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyTakeProfit || AdvancedChartTradingOperation == ChartTradingOperation.ModifyTakeProfitKeepTrigger)
                        {
                            // Take-profit drag on a position. Value is always treated as an
                            // absolute price here, with no offset path.
                            visualModifyRequest.SetTakeProfit(AdvancedChartTradingOperationValues.Value);
                            if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyTakeProfit)
                            {
                                visualModifyRequest.TpTrigger = SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, false);
                            }
                            visualModifyRequest.SetWatchMode(ModifyWatchMode.TakeProfit);
                        }
                        else if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyStopLimit)
                        {
                            // A stop-limit drag keeps the current stop price and moves only the
                            // limit. The position must already have a stop-loss order, because
                            // GetStopLossOrder() is dereferenced directly.
                            visualModifyRequest.SetStopLoss(position.GetStopLossOrder().GetStopPrice());
                            visualModifyRequest.SetStopLimit(AdvancedChartTradingOperationValues.Value);
                            visualModifyRequest.SetWatchMode(ModifyWatchMode.StopLoss);
                        }
                    }
                    else
                    {
                        // Orders take the remaining path, so here baseOrderPosition must be an
                        // Order.
                        Order order = (Order)baseOrderPosition;
                        // Levels are expressed as tick offsets in any of four cases. The first is
                        // when there is no take profit, the stop loss is absent or relative, and
                        // trigger offsets are enabled. The second is an offset-mode take profit.
                        // The third is an offset-mode stop loss. The fourth is an order of type
                        // 10034.
                        bool useOffsets = double.IsNaN(order.GetTakeProfit()) && ((double.IsNaN(order.GetStopLoss()) || order.GetStopLossMode() == StopLevelType.Relative) && Utils.UseTriggerOffsets())
                            || !double.IsNaN(order.GetTakeProfit()) && order.GetTakeProfitMode() == StopLevelType.Offset
                            || !double.IsNaN(order.GetStopLoss()) && order.GetStopLossMode() == StopLevelType.Offset
                            || order.GetOrderType() == 10034;
                        // Both stop and take-profit start from the dragged value. The branches
                        // below replace the leg that is not being edited with the order's current
                        // value.
                        double stopLoss = AdvancedChartTradingOperationValues.Value;
                        // An offset drag makes the stop relative. Otherwise the order's offset
                        // rule picks between the offset and price modes.
                        StopLevelType stopLossMode = AdvancedChartTradingOperationValues.IsOffset
                            ? StopLevelType.Relative
                            : (useOffsets ? StopLevelType.Offset : StopLevelType.Price);
                        TriggerPrice? stopLossTrigger = baseOrderPosition.HasSL
                            ? SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, true)
                            : (TriggerPrice?)null;
                        double takeProfit = AdvancedChartTradingOperationValues.Value;
                        StopLevelType takeProfitMode = useOffsets ? StopLevelType.Offset : StopLevelType.Price;
                        TriggerPrice? takeProfitTrigger = baseOrderPosition.HasTP
                            ? SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, false)
                            : (TriggerPrice?)null;
                        // An offset drag clears the stop-limit (NaN). Otherwise the order's
                        // current stop-limit is kept unless a branch below recomputes it.
                        double stopLimit = AdvancedChartTradingOperationValues.IsOffset ? double.NaN : order.GetStopLimit();

                        if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyStopLoss || AdvancedChartTradingOperation == ChartTradingOperation.ModifyStopLossKeepTrigger)
                        {
                            if (AdvancedChartTradingOperationValues.IsOffset)
                            {
                                // With an offset drag, the stop becomes a tick count from the
                                // order's own price, not from the market price as with positions.
                                stopLoss = (double)Instrument.CaclulateTicks(baseOrderPosition.GetPrice(), (decimal)AdvancedChartTradingOperationValues.Value, true);
                                stopLimit = double.NaN;
                            }
                            else
                            {
                                // A stop-limit is kept or created when the order already has one,
                                // or when stop-limit orders are preferred and the stop loss is
                                // absent or relative.
                                bool hasStopLimit = baseOrderPosition.HasStopLossLimit || Utils.UseStopLimitOrders && (double.IsNaN(order.GetStopLoss()) || order.GetStopLossMode() == StopLevelType.Relative);
                                if (useOffsets)
                                {
                                    // In offset mode, the stop becomes the tick distance between
                                    // the order price and the dragged price. Dragging from 100 to
                                    // 98 passes a difference of -2 to CaclulateTicks.
                                    stopLoss = (double)Instrument.CaclulateTicks(baseOrderPosition.GetPrice(), (decimal)AdvancedChartTradingOperationValues.Value - (decimal)baseOrderPosition.GetPrice(), true);
                                    if (hasStopLimit && !baseOrderPosition.HasStopLossLimit)
                                    {
                                        // A new stop-limit in offset mode is the configured tick
                                        // count itself, not a price.
                                        stopLimit = Utils.StopLimitOffsetTicks;
                                    }
                                }
                                else
                                {
                                    stopLoss = AdvancedChartTradingOperationValues.Value;
                                    if (hasStopLimit)
                                    {
                                        if (!baseOrderPosition.HasStopLossLimit)
                                        {
                                            // A new stop-limit in price mode is placed
                                            // StopLimitOffsetTicks away from the new stop, negated
                                            // for side 10000.
                                            int tickCount = baseOrderPosition.GetSide() == 10000 ? -Utils.StopLimitOffsetTicks : Utils.StopLimitOffsetTicks;
                                            stopLimit = (double)Instrument.CalculatePrice(stopLoss, tickCount, false);
                                        }
                                        else
                                        {
                                            // An existing stop-limit shifts by the same amount as
                                            // the stop, keeping the gap between them.
                                            stopLimit = order.GetStopLimit() + (stopLoss - order.GetStopLoss());
                                        }
                                    }
                                }
                            }
                            if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyStopLoss)
                            {
                                stopLossTrigger = SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, true);
                            }
                            // The take profit is copied from the order, so sending the full level
                            // set leaves it unchanged.
                            takeProfit = order.GetTakeProfit();
                            takeProfitMode = order.GetTakeProfitMode();
                        }
                        else if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyTakeProfit || AdvancedChartTradingOperation == ChartTradingOperation.ModifyTakeProfitKeepTrigger)
                        {
                            // The stop loss and its mode are copied so that editing the take
                            // profit leaves them as they were.
                            stopLoss = order.GetStopLoss();
                            stopLossMode = order.GetStopLossMode();
                            if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyTakeProfit)
                            {
                                takeProfitTrigger = SLTPTriggerParameters.GetDefaultTriggerPrice(baseOrderPosition, false);
                            }
                            // In offset mode, the take profit becomes the tick distance from the
                            // order price to the dragged price. Otherwise it is the dragged price
                            // itself.
                            takeProfit = useOffsets
                                ? (double)Instrument.CaclulateTicks(baseOrderPosition.GetPrice(), (decimal)AdvancedChartTradingOperationValues.Value - (decimal)baseOrderPosition.GetPrice(), true)
                                : AdvancedChartTradingOperationValues.Value;
                        }
                        else if (AdvancedChartTradingOperation == ChartTradingOperation.ModifyStopLimit)
                        {
                            // A stop-limit drag on an order keeps both the stop loss and the take
                            // profit with their modes.
                            stopLoss = order.GetStopLoss();
                            stopLossMode = order.GetStopLossMode();
                            takeProfit = order.GetTakeProfit();
                            takeProfitMode = order.GetTakeProfitMode();
                            if (useOffsets)
                            {
                                // In offset mode, the limit is the tick distance from the order's
                                // trigger price.
                                decimal priceChange = (decimal)AdvancedChartTradingOperationValues.Value - (decimal)order.GetTriggerPrice();
                                stopLimit = (double)Instrument.CaclulateTicks(order.GetTriggerPrice(), priceChange, true);
                                // The sign is flipped when the limit moved up on side 10000 or
                                // down on side 10001. For example, a +4 tick move on side 10000 is
                                // stored as -4.
                                if (priceChange > decimal.Zero && baseOrderPosition.GetSide() == 10000)
                                {
                                    stopLimit = -stopLimit;
                                }
                                else if (priceChange < decimal.Zero && baseOrderPosition.GetSide() == 10001)
                                {
                                    stopLimit = -stopLimit;
                                }
                            }
                            else
                            {
                                stopLimit = AdvancedChartTradingOperationValues.Value;
                            }
                        }
                        // Orders receive every level at once, so each leg carries either its newly
                        // computed value or the order's existing one.
                        visualModifyRequest.SetOrderLevels(new OrderLevels
                        {
                            StopLossMode = stopLossMode,
                            StopLoss = stopLoss,
                            StopLimit = stopLimit,
                            StopLossTrigger = stopLossTrigger,
                            TakeProfitMode = takeProfitMode,
                            TakeProfit = takeProfit,
                            TakeProfitTrigger = takeProfitTrigger
                        });
                    }
                    // The request is awaited. The success action is then invoked on every
                    // completed execution, and the fail action is invoked in addition when the
                    // returned text contains an "<error code" marker.
                    string result = await visualModifyRequest.ExecuteAsync();
                    AdvancedChartTradingOperationValues.OperationSuccessAction?.Invoke();
                    if (result.IndexOf("<error code") != -1)
                    {
                        AdvancedChartTradingOperationValues.OperationFailAction?.Invoke();
                    }
                    return;
                }

                case ChartTradingOperation.RemoveStopLoss:
                {
                    // Positions remove the stop loss through StopsService with mode 2. Orders
                    // instead resend their levels with the stop cleared.
                    IPosition position = baseOrderPosition as IPosition;
                    if (position != null)
                    {
                        StopsService.RemoveStops(position, 2, PlacedFrom.ChartTrading);
                        return;
                    }
                    Order order = baseOrderPosition as Order;
                    // Items that are neither a position nor an order are ignored.
                    if (order == null)
                    {
                        return;
                    }
                    VisualModifyRequest visualModifyRequest = new VisualModifyRequest(baseOrderPosition, PlacedFrom.ChartTrading);
                    // NaN clears the stop loss and its limit, while the take profit and both modes
                    // are kept. No trigger fields are set on this request.
                    visualModifyRequest.SetOrderLevels(new OrderLevels
                    {
                        StopLoss = double.NaN,
                        StopLimit = double.NaN,
                        StopLossMode = order.GetStopLossMode(),
                        TakeProfit = order.GetTakeProfit(),
                        TakeProfitMode = order.GetTakeProfitMode()
                    });
                    await visualModifyRequest.ExecuteAsync();
                    return;
                }

                case ChartTradingOperation.RemoveTakeProfit:
                {
                    IPosition position = baseOrderPosition as IPosition;
                    if (position != null)
                    {
                        // Positions use StopsService with mode 3 here, mirroring the stop-loss
                        // removal above.
                        StopsService.RemoveStops(position, 3, PlacedFrom.ChartTrading);
                        return;
                    }
                    // The direct cast means a non-position item here must be an Order, unlike the
                    // null-checked cast in the stop-loss branch.
                    Order order = (Order)baseOrderPosition;
                    VisualModifyRequest visualModifyRequest = new VisualModifyRequest(baseOrderPosition, PlacedFrom.ChartTrading);
                    // Only the take profit is cleared. The stop loss, its limit and both modes are
                    // resent unchanged.
                    visualModifyRequest.SetOrderLevels(new OrderLevels
                    {
                        StopLoss = order.GetStopLoss(),
                        StopLimit = order.GetStopLimit(),
                        StopLossMode = order.GetStopLossMode(),
                        TakeProfit = double.NaN,
                        TakeProfitMode = order.GetTakeProfitMode()
                    });
                    await visualModifyRequest.ExecuteAsync();
                    return;
                }

                case ChartTradingOperation.MoveToBreakeven:
                {
                    IPosition position = baseOrderPosition as IPosition;
                    // Breakeven applies only to a position that already has a stop-loss order.
                    // Anything else, and any answer other than Yes, returns silently.
                    if (position == null || position.GetStopLossOrder() == null)
                    {
                        return;
                    }
                    if (PositionsPanel.AskConfirmation(Localizer.GetMessage("chart.menu.breakevenPoint.confirmation.message"), Localizer.GetMessage("chart.menu.breakevenPoint.confirmation.caption")) != DialogResult.Yes)
                    {
                        return;
                    }
                    await PositionsPanel.MoveStopLossToBreakevenAsync(position, PlacedFrom.ChartTrading);
                    return;
                }

                case ChartTradingOperation.VisualTrading:
                    // Visual trading is passed to the trading panel together with the item and the
                    // values.
                    TradingPanel.VisualTrading(baseOrderPosition, ChartTradingOperation.VisualTrading, AdvancedChartTradingOperationValues);
                    return;

                case ChartTradingOperation.ScrollToPrice:
                {
                    double visibleMinimum = ChartControl.ScaleY.VisibleMinimum;
                    double visibleMaximum = ChartControl.ScaleY.VisibleMaximum;
                    double price = AdvancedChartTradingOperationValues.Value;
                    // The target price is first moved 30 coordinate units along the axis, with the
                    // sign depending on whether it lies below the visible minimum. The range is
                    // then slid so that this adjusted price becomes the nearer edge.
                    if (price < visibleMinimum)
                    {
                        price = ChartControl.ScaleY.Converter.FromCoordinate(ChartControl.ScaleY.Converter.ToCoordinate(price) + 30d);
                    }
                    else
                    {
                        price = ChartControl.ScaleY.Converter.FromCoordinate(ChartControl.ScaleY.Converter.ToCoordinate(price) - 30d);
                    }
                    // The whole range slides by one amount. For a visible range of 100 to 110, an
                    // adjusted price of 95 gives a shift of -5 and a new range of 95 to 105, while
                    // an adjusted price of 115 gives +5 and a new range of 105 to 115.
                    double shift = price <= visibleMinimum ? price - visibleMinimum : price - visibleMaximum;
                    // Auto-scaling is switched off first, so that the manual range set next is not
                    // recalculated away.
                    ChartControl.ScaleY.AutoScale = false;
                    ChartControl.ScaleY.SetMinMaxScale(visibleMaximum + shift, visibleMinimum + shift, (ChartScaleOwner)null, true);
                    return;
                }

                // Operations without a case here are ignored.
                default:
                    return;
            }
        }
    }
}
