/*
 * Carries out the trading actions a user starts from the chart, through one async method that
 * switches on the operation kind and hands each kind to the order window, a dialog, the orders or
 * positions panel, or an OrderBuilder. New orders are prepared first: they get a status, possibly
 * a placed-from source, and possibly a switch to order type 10033 with a limit offset by
 * Utils.PriceStepsFQ steps. They are then sent through UpdateTicketInfo or loaded into the order
 * window. Stop-loss and take-profit edits write values straight onto the builder for managed
 * positions, but go through an OrderModifyParameters object for pending orders; both routes end in
 * ApplyParams and the optional callbacks. An axis reset moves the chart's visible price range so
 * that a given price lies 30 Y units inside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using LorbeVik.Cache.Instruments;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;

namespace AccountDetails {
    using App.ModifyOrders;
    using Globals;
    using IOrderEntry;
    using Orders2;
    using OrderModify;
    using Positions;
    using Session;

    [PanelName("AdvancedChartPanel")]
    internal partial class AdvancedChartPanel : ChartPanelBase, IChartPanel, IChartTradingHost, ChartEvents.IChartEventListener<ChartDrawing.ChartEventArgs>, Executors.IExecutorTargetProvider<ChartsExecutorTarget>, Executors.IExecutorTarget {
        /// <summary>
        /// This metod is called after an 'operation' relating to the editing or placing
        /// of an order on a chart.
        /// </summary>
        /// <param name="baseOrderPosition">The order as relates to the selected operation</param>
        /// <param name="AdvancedChartTradingOperation">The operation</param>
        /// <param name="AdvancedChartTradingOperationValues">Additional values for the operation as required (depending on the operation performed)</param>
        public async void ChartVisualTrading(OrderPosition baseOrderPosition, ChartTradingOperation AdvancedChartTradingOperation, ChartTradingOperationValues AdvancedChartTradingOperationValues)
        {
            // Operation kinds without a case here pass through the switch and nothing happens.
            switch (AdvancedChartTradingOperation)
            {
                case ChartTradingOperation.New:
                    {
                        // A New operation needs both the values object and its tradingNewOrder; if
                        // either is null the method returns and changes nothing.
                        if (AdvancedChartTradingOperationValues?.tradingNewOrder == null) return;
                        // Fast trading is used only when the setting is on and the order type is
                        // not 10076. An order of type 10076 therefore always goes to the order
                        // window, even when fast trading is enabled.
                        bool fastTrading = Context.TradingSettings.FastTrading &&
                            AdvancedChartTradingOperationValues.tradingNewOrder.GetOrderTypeId() != 10076;
                        // The placed-from source is set only on the order-window path, so a
                        // fast-traded order keeps whatever source it already carries.
                        if (!fastTrading)
                            AdvancedChartTradingOperationValues.tradingNewOrder.SetPlacedFrom(OrderWindow.VisualPlacedFrom);
                        // The order is marked AwaitCreated before the later adjustments, so it
                        // leaves this case with that status whichever route it takes.
                        AdvancedChartTradingOperationValues.tradingNewOrder.SetStatusId(OrderStatuses.AwaitCreated);

                        // The conversion needs all three conditions: the setting is on, the type
                        // is 10073 or 10033, and the account check for type 10033 on the selected
                        // account and profile allows it. Because && short-circuits, the account
                        // check only runs once the first two conditions hold.
                        if (Utils.EveryPriceToNearestTickLinkedToTargetTICK &&
                            (AdvancedChartTradingOperationValues.tradingNewOrder.GetOrderTypeId() == 10073 ||
                             AdvancedChartTradingOperationValues.tradingNewOrder.GetOrderTypeId() == 10033) &&
                            AccountCheckService.Check(new AccountCheckRequest(new List<Account>() { OrderWindow.SelectedAccount }, Instrument, 10033, OrderWindow.SelectedProfile)).IsAllowed)
                        {
                            // The type is set to 10033 whether the order started as 10073 or was
                            // already 10033.
                            AdvancedChartTradingOperationValues.tradingNewOrder.SetOrderTypeId(10033);
                            // The original price is read here and stays the order price. Only the
                            // limit is derived from it.
                            double price = AdvancedChartTradingOperationValues.tradingNewOrder.GetPrice().Value;
                            double limit;
                            // Indicator 10000 moves the limit by +PriceStepsFQ steps from the
                            // price, and any other indicator value moves it by −PriceStepsFQ
                            // steps. With PriceStepsFQ = 3, for example, CalculatePrice gets +3 or
                            // −3, with true as the last argument in both cases.
                            if (AdvancedChartTradingOperationValues.tradingNewOrder.GetBuySellIndicator() == 10000)
                                limit = (double)Instrument.CalculatePrice(price, Utils.PriceStepsFQ, true);
                            else
                                limit = (double)Instrument.CalculatePrice(price, -Utils.PriceStepsFQ, true);
                            // The limit is stored first, and the price is then written back
                            // unchanged from the value read above.
                            AdvancedChartTradingOperationValues.tradingNewOrder.SetLimit(limit);
                            AdvancedChartTradingOperationValues.tradingNewOrder.SetPrice(price);
                        }

                        // When the order supplies trigger parameters, their value becomes
                        // PriceStepsFQ, and both the parameters and the order are set to
                        // AwaitCreated.
                        if (AdvancedChartTradingOperationValues.tradingNewOrder.NewSLTPTriggerParameters() != null)
                        {
                            OrderFilter slTPTriggerParameters = AdvancedChartTradingOperationValues.tradingNewOrder.NewSLTPTriggerParameters();
                            slTPTriggerParameters.Value = Utils.PriceStepsFQ;
                            AdvancedChartTradingOperationValues.tradingNewOrder.SetStatusId(OrderStatuses.AwaitCreated);
                            slTPTriggerParameters.StatusID = OrderStatuses.AwaitCreated;
                        }

                        // An open order window is closed with this order before the order is
                        // either sent fast or applied to the window again.
                        if (OrderWindow.Visible)
                            OrderWindow.Close(AdvancedChartTradingOperationValues.tradingNewOrder);

                        // The same fastTrading flag that controlled the placed-from source now
                        // chooses between sending directly and filling the order window.
                        if (fastTrading)
                            UpdateTicketInfo(AdvancedChartTradingOperationValues.tradingNewOrder);
                        else
                            OrderWindow.ApplyParams(AdvancedChartTradingOperationValues.tradingNewOrder);

                        break;
                    }
                case ChartTradingOperation.Cancel:
                    {
                        // The explicit cast needs a pending order; any other position type throws
                        // InvalidCastException here.
                        ModifyDialog.CancelOrder((PendingOrderPosition)baseOrderPosition, PlacedFrom.Chart, null);
                    }
                    break;
                case ChartTradingOperation.UpdateInstrumentParameters:
                    {
                        // Only the instrument description list is filled. If the position has no
                        // instrument, the null-conditional puts a null entry into that one-item
                        // list.
                        OrderDialogLauncher.ApplyChartsParams(true, null, new List<InstrumentDescription>() { baseOrderPosition.GetInstrument()?.InstrumentDescription }, null);
                    }
                    break;
                case ChartTradingOperation.UpdateOrderParameters:
                    {
                        // Only the instrument key list is passed; the other list arguments stay
                        // null, in contrast to the instrument-parameters case above.
                        OrderDialogLauncher.ApplyChartsParams(true, null, null, baseOrderPosition.GetInstrumentKey().ToList());
                    }
                    break;
                case ChartTradingOperation.ChangeOrderType:
                    {
                        // The change to a market order goes ahead only after the user answers Yes
                        // to a localized confirmation. Any other answer leaves the order as it is.
                        if (OrdersPanel.ShowConfirmation(LanguageSettings.GetNodeStringValue("chart.menu.changeToMarket.confirmation.message"),
                            LanguageSettings.GetNodeStringValue("chart.menu.changeToMarket.confirmation.caption")) == DialogResult.Yes)
                        {
                            // The market close is placed for an ArrayList that holds just this one
                            // position.
                            OrdersPanel.PlaceMarketCloseElectronicOrders(this, new ArrayList() { baseOrderPosition }, PlacedFrom.Chart, false);
                        }
                    }
                    break;
                case ChartTradingOperation.ConvertToOCOOrder:
                    {
                        // The operation and its values are passed on unchanged, so
                        // ConvertToOCOOrder sees the same inputs this method got.
                        ConvertToOCOOrder((PendingOrderPosition)baseOrderPosition, AdvancedChartTradingOperation, AdvancedChartTradingOperationValues);
                    }
                    break;
                case ChartTradingOperation.CloseEntirePosition:
                    {
                        // The close dialog is shown when confirmations are turned on, or when the
                        // order type is restricted for this position. Otherwise the position is
                        // closed at once without asking.
                        if (Utils.ShowCloseConfirmation || OrderRestrictions.IsOrderTypeRestrictedByNonReset((ManagedOrderPosition)baseOrderPosition))
                        {
                            PositionsPanel.ShowClosePositionDialog((ManagedOrderPosition)baseOrderPosition, PlacedFrom.ChartCloseDialog, null, true, false, null);
                        }
                        else
                        {
                            PositionsPanel.ClosePosition((ManagedOrderPosition)baseOrderPosition, PlacedFrom.Chart);
                        }
                    }
                    break;
                case ChartTradingOperation.ApplyParamsWithErrorShowing:
                    {
                        // All three list arguments are null here, and the first argument is false,
                        // whereas the two update cases pass true.
                        OrderDialogLauncher.ApplyChartsParams(false, null, null, null);
                    }
                    break;
                // These five operations share one builder flow. Managed positions get their
                // stop-loss and take-profit values set directly on the builder, while pending
                // orders have theirs collected into OrderModifyParameters. Both routes then meet
                // at ApplyParams.
                case ChartTradingOperation.CreateLinkedStopLimitOrders:
                case ChartTradingOperation.CreateStopLimitOrder:
                case ChartTradingOperation.CreateObBOrder:
                case ChartTradingOperation.CreateStopOrder:
                case ChartTradingOperation.ExecuteObOOrder:
                    {
                        OrderBuilder chartTradingHelper = new OrderBuilder(baseOrderPosition, PlacedFrom.Chart);
                        // The as cast gives null for a position that is not managed, and that case
                        // moves to the pending-order branch.
                        ManagedOrderPosition tradingPosition = baseOrderPosition as ManagedOrderPosition;
                        if (tradingPosition != null)
                        {
                            // Default trigger prices are filled in only for the stop-loss and
                            // take-profit that the position already has; a missing one gets null.
                            chartTradingHelper.SLTriggerPrice = tradingPosition.HasSL
                                ? SLTPTriggerParameters.GetDefaultTriggerPrice(tradingPosition, true)
                                : null;
                            chartTradingHelper.TPTriggerPrice = tradingPosition.HasTP
                                ? SLTPTriggerParameters.GetDefaultTriggerPrice(tradingPosition, false)
                                : null;
                            // Linked stop-limit and ObB operations edit the stop-loss side, so
                            // they both end in StopLoss modify mode.
                            if (AdvancedChartTradingOperation == ChartTradingOperation.CreateLinkedStopLimitOrders || AdvancedChartTradingOperation == ChartTradingOperation.CreateObBOrder)
                            {
                                if (AdvancedChartTradingOperationValues.SLValueInTicks)
                                {
                                    // The position's stop-loss price is the reference point from
                                    // which the tick distance and the new stop price are computed.
                                    double price1 = tradingPosition.GetStopLossPrice();
                                    // If the stop-loss price or the operation price is NaN, the
                                    // method returns without ApplyParams, so neither callback
                                    // runs.
                                    if (double.IsNaN(price1) || double.IsNaN(AdvancedChartTradingOperationValues.Price)) return;
                                    // With a CurPrice source the reference point becomes the live
                                    // quote instead: the bid for indicator 10000 and the ask for
                                    // any other value. This replacement happens after the NaN
                                    // check above.
                                    if (tradingPosition.CurPriceSource != null && tradingPosition.CurPriceSource.CurPriceSource == CurPriceSource.CurPrice)
                                        price1 = tradingPosition.GetBuySellIndicator() == 10000 ? tradingPosition.CurPriceSource.Level1.getBid(tradingPosition.GetInstrumentKey()) : tradingPosition.CurPriceSource.Level1.getAsk(tradingPosition.GetInstrumentKey());

                                    // The stop-loss value is the tick count that CaclulateTicks
                                    // works out from the reference price and the operation price.
                                    chartTradingHelper.SetSLValue(
                                        (double)Instrument.CaclulateTicks(Utils.ZeroIfNoValue(price1, 0d),
                                                        (decimal)Utils.ZeroIfNoValue(AdvancedChartTradingOperationValues.Price, 0d), true));
                                    // The operation price is added to the reference price here, so
                                    // in ticks mode it acts as a distance. The sum is done in
                                    // decimal: for 1.1 + 0.2, double arithmetic gives
                                    // 1.3000000000000003, while decimal gives exactly 1.3.
                                    chartTradingHelper.SetSLPrice((double)((decimal)price1 +
                                                (decimal)AdvancedChartTradingOperationValues.Price));
                                }
                                else
                                {
                                    // Outside ticks mode the operation price is used directly as
                                    // the stop-loss value.
                                    chartTradingHelper.SetSLValue(AdvancedChartTradingOperationValues.Price);
                                    if (tradingPosition.HasStopLossLimit)
                                    {
                                        // An existing stop-limit keeps its gap to the stop. For
                                        // example, stop 100 with limit 99.5 moved to 101 gives a
                                        // new limit of 99.5 + (101 − 100) = 100.5.
                                        chartTradingHelper.SetSLLimitPrice(tradingPosition.GetStopLossOrder().GetOrderPrice() + (chartTradingHelper.GetSLValue()
                                                    - tradingPosition.GetStopLossOrder().GetStopPrice()));
                                    }
                                    else if (Utils.EveryPriceToNearestTickLinkedToTargetTICK)
                                    {
                                        // A new limit is derived only when there is no stop-loss
                                        // order yet, or when the existing one has type 10034.
                                        if (tradingPosition.GetStopLossOrder() == null
                                            || tradingPosition.GetStopLossOrder().GetOrderTypeId() == 10034)
                                        {
                                            // The sign here is the opposite of the New case:
                                            // indicator 10000 gets −PriceStepsFQ steps and any
                                            // other value gets +PriceStepsFQ. With PriceStepsFQ =
                                            // 2, for example, that is −2 or +2 steps from the
                                            // operation price.
                                            int shiftInPriceStepsFQ = Utils.PriceStepsFQ;
                                            if (tradingPosition.GetBuySellIndicator() == 10000)
                                            {
                                                shiftInPriceStepsFQ = -shiftInPriceStepsFQ;
                                            }
                                            chartTradingHelper.SetSLLimitPrice((double)Instrument.CalculatePrice(AdvancedChartTradingOperationValues.Price,
                                                    shiftInPriceStepsFQ, false));
                                        }
                                    }
                                }
                                // The ticks flag is copied onto the builder after either branch,
                                // so the builder knows how to read the stop-loss value.
                                chartTradingHelper.SetSLValueInTicks(AdvancedChartTradingOperationValues.SLValueInTicks);
                                // Only the linked stop-limit operation forces a default stop-loss
                                // trigger. This replaces the null set above when the position had
                                // no stop-loss.
                                if (AdvancedChartTradingOperation == ChartTradingOperation.CreateLinkedStopLimitOrders)
                                    chartTradingHelper.SLTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(tradingPosition, true);
                                chartTradingHelper.SetModifyMode(TriggerMode.StopLoss);
                            }
                            else if (AdvancedChartTradingOperation == ChartTradingOperation.CreateStopLimitOrder || AdvancedChartTradingOperation == ChartTradingOperation.CreateStopOrder)
                            {
                                // Both of these operations write the operation price as the
                                // take-profit value and switch the builder to TakeProfit mode.
                                chartTradingHelper.SetTPValue(AdvancedChartTradingOperationValues.Price);
                                if (AdvancedChartTradingOperation == ChartTradingOperation.CreateStopLimitOrder)
                                {
                                    // Only CreateStopLimitOrder forces a default take-profit
                                    // trigger price.
                                    chartTradingHelper.TPTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(tradingPosition, false);
                                }
                                chartTradingHelper.SetModifyMode(TriggerMode.TakeProfit);
                            }
                            else if (AdvancedChartTradingOperation == ChartTradingOperation.ExecuteObOOrder)
                            {
                                // The stop price stays as it is and only the limit moves to the
                                // operation price. A stop-loss order must exist here, because a
                                // null GetStopLossOrder() would throw NullReferenceException.
                                chartTradingHelper.SetSLValue(tradingPosition.GetStopLossOrder().GetStopPrice());
                                chartTradingHelper.SetSLLimitPrice(AdvancedChartTradingOperationValues.Price);
                                chartTradingHelper.SetModifyMode(TriggerMode.StopLoss);
                            }
                        }
                        else
                        {
                            // Any position that reaches here must be pending; other types throw
                            // InvalidCastException at this cast.
                            PendingOrderPosition pendingOrder = (PendingOrderPosition)baseOrderPosition;
                            // Because && binds tighter than ||, this is true if any one of four
                            // terms holds. The terms are: no take-profit, with the stop-loss
                            // missing or in Ticks mode and the every-price setting on; a
                            // take-profit in Offset mode; a stop-loss in Offset mode; or order
                            // type 10034. For example, a take-profit in Price mode with a
                            // stop-loss in Offset mode makes the third term true.
                            bool slInTicksStatus = double.IsNaN(pendingOrder.GetTakeProfitPrice())
                                && ((double.IsNaN(pendingOrder.GetStopLossPrice()) || pendingOrder.GetStopLossMode() == StopLossMode.Ticks)
                                    && Utils.IsEveryPriceToNearestTickEnabled())
                                || !double.IsNaN(pendingOrder.GetTakeProfitPrice())
                                && pendingOrder.GetTakeProfitMode() == StopLossMode.Offset
                                || !double.IsNaN(pendingOrder.GetStopLossPrice())
                                && pendingOrder.GetStopLossMode() == StopLossMode.Offset
                                || pendingOrder.GetOrderTypeId() == 10034;
                            // The stop-loss and take-profit both start as the operation price.
                            // Each branch below then puts back the order's existing values on the
                            // side it does not edit.
                            double sl = AdvancedChartTradingOperationValues.Price;
                            // The stop-loss mode is Ticks when the values are in ticks; otherwise
                            // it is Offset when the flag above is set, or Price when it is not.
                            StopLossMode sLBuySellActionTypeSL = AdvancedChartTradingOperationValues.SLValueInTicks
                                        ? StopLossMode.Ticks
                                        : (slInTicksStatus ? StopLossMode.Offset : StopLossMode.Price);
                            // Trigger prices start from their defaults only for a stop-loss or
                            // take-profit that already exists; a missing side gets null.
                            TriggerPrice? slTriggerPrice = !pendingOrder.HasSL
                                        ? null : SLTPTriggerParameters.GetDefaultTriggerPrice(pendingOrder, true);
                            double tp = AdvancedChartTradingOperationValues.Price;
                            StopLossMode pt = slInTicksStatus ? StopLossMode.Offset : StopLossMode.Price;
                            TriggerPrice? tpTriggerPrice = !pendingOrder.HasTP
                                    ? null : SLTPTriggerParameters.GetDefaultTriggerPrice(pendingOrder, false);
                            // In ticks mode the stop-limit starts as NaN; otherwise it starts as
                            // the order's current stop-limit price.
                            double slLimitOrderPriceInTicks = AdvancedChartTradingOperationValues.SLValueInTicks
                                ? double.NaN
                                : pendingOrder.GetStopLossLimitPrice();
                            if (AdvancedChartTradingOperation == ChartTradingOperation.CreateLinkedStopLimitOrders
                                || AdvancedChartTradingOperation == ChartTradingOperation.CreateObBOrder)
                            {
                                if (AdvancedChartTradingOperationValues.SLValueInTicks)
                                {
                                    // In ticks mode the stop-loss becomes the tick count that
                                    // CaclulateTicks works out from the order price and the
                                    // operation price.
                                    sl = (double)Instrument.CaclulateTicks(
                                        pendingOrder.GetOrderPrice(),
                                        (decimal)AdvancedChartTradingOperationValues.Price,
                                        true);
                                    slLimitOrderPriceInTicks = double.NaN;
                                }
                                else
                                {
                                    // The stop-limit is recalculated when the order already has
                                    // one. It is also recalculated when the setting is on and the
                                    // stop-loss is missing or kept in Ticks mode.
                                    bool isSLLimitOrderChanged = pendingOrder.HasStopLossLimit
                                                        || (Utils.EveryPriceToNearestTickLinkedToTargetTICK
                                                            && (double.IsNaN(pendingOrder.GetStopLossPrice()) || pendingOrder.GetStopLossMode() == StopLossMode.Ticks));
                                    if (slInTicksStatus)
                                    {
                                        // The stop-loss is expressed through the distance from the
                                        // order price. With order price 100 and operation price
                                        // 101.5, for example, CaclulateTicks receives a difference
                                        // of 1.5.
                                        sl = (double)Instrument.CaclulateTicks(
                                            pendingOrder.GetOrderPrice(),
                                            (decimal)AdvancedChartTradingOperationValues.Price
                                            - (decimal)pendingOrder.GetOrderPrice(),
                                            true);
                                        // A stop-limit created here is stored as the raw step
                                        // count PriceStepsFQ, not as a price, to match the offset
                                        // form of the stop-loss.
                                        if (isSLLimitOrderChanged && !pendingOrder.HasStopLossLimit)
                                        {
                                            slLimitOrderPriceInTicks = Utils.PriceStepsFQ;
                                        }
                                    }
                                    else
                                    {
                                        // In Price mode the stop-loss is the operation price
                                        // itself.
                                        sl = AdvancedChartTradingOperationValues.Price;
                                        if (isSLLimitOrderChanged)
                                        {
                                            if (!pendingOrder.HasStopLossLimit)
                                            {
                                                // Indicator 10000 takes −PriceStepsFQ steps and any
                                                // other value +PriceStepsFQ, the same sign rule as
                                                // the managed-position branch.
                                                int points = pendingOrder.GetBuySellIndicator() == 10000 ? -Utils.PriceStepsFQ : Utils.PriceStepsFQ;
                                                slLimitOrderPriceInTicks = (double)Instrument.CalculatePrice(sl,
                                                        points, false);
                                            }
                                            else
                                            {
                                                // An existing stop-limit moves by as much as the
                                                // stop moved. For example, limit 98 with stop 99
                                                // moved to 100 gives 98 + (100 − 99) = 99.
                                                slLimitOrderPriceInTicks = pendingOrder.GetStopLossLimitPrice()
                                                    + (sl - pendingOrder.GetStopLossPrice());
                                            }
                                        }
                                    }
                                }
                                if (AdvancedChartTradingOperation == ChartTradingOperation.CreateLinkedStopLimitOrders)
                                {
                                    // As in the managed branch, only the linked stop-limit
                                    // operation replaces the stop-loss trigger with its default.
                                    slTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(pendingOrder, true);
                                }
                                // The take-profit side is put back from the order, so these
                                // operations leave it as it was.
                                tp = pendingOrder.GetTakeProfitPrice();
                                pt = pendingOrder.GetTakeProfitMode();
                            }
                            else if (AdvancedChartTradingOperation == ChartTradingOperation.CreateStopLimitOrder
                                || AdvancedChartTradingOperation == ChartTradingOperation.CreateStopOrder)
                            {
                                // The stop-loss side is put back from the order, with its price
                                // and its mode.
                                sl = pendingOrder.GetStopLossPrice();
                                sLBuySellActionTypeSL = pendingOrder.GetStopLossMode();
                                if (AdvancedChartTradingOperation == ChartTradingOperation.CreateStopLimitOrder)
                                {
                                    tpTriggerPrice = SLTPTriggerParameters.GetDefaultTriggerPrice(pendingOrder, false);
                                }
                                // When the flag above is set, the take-profit is sent as ticks
                                // from the order price. Otherwise it is the operation price
                                // itself.
                                tp = slInTicksStatus
                                    ? (double)Instrument.CaclulateTicks(
                                        pendingOrder.GetOrderPrice(),
                                        (decimal)AdvancedChartTradingOperationValues.Price
                                        - (decimal)pendingOrder.GetOrderPrice(),
                                        true)
                                    : AdvancedChartTradingOperationValues.Price;
                            }
                            else if (AdvancedChartTradingOperation == ChartTradingOperation.ExecuteObOOrder)
                            {
                                // Both the stop-loss and the take-profit keep their current values
                                // and modes; only the stop-limit changes.
                                sl = pendingOrder.GetStopLossPrice();
                                sLBuySellActionTypeSL = pendingOrder.GetStopLossMode();
                                tp = pendingOrder.GetTakeProfitPrice();
                                pt = pendingOrder.GetTakeProfitMode();
                                if (slInTicksStatus)
                                {
                                    // The distance is taken from the activation price, not the
                                    // order price, and is worked out in decimal.
                                    decimal netDiff = (decimal)AdvancedChartTradingOperationValues.Price
                                            - (decimal)pendingOrder.GetActivationPrice();
                                    slLimitOrderPriceInTicks = (double)Instrument.CaclulateTicks(
                                            pendingOrder.GetActivationPrice(),
                                            netDiff,
                                            true);

                                    // The tick count is negated when the difference is positive
                                    // for indicator 10000, or negative for indicator 10001. For
                                    // example, indicator 10000 with activation 100 and price 100.5
                                    // gives netDiff 0.5, so the result is negated. Other indicator
                                    // values keep their sign.
                                    if (netDiff > 0 && baseOrderPosition.GetBuySellIndicator() == 10000)
                                    {
                                        slLimitOrderPriceInTicks = -slLimitOrderPriceInTicks;
                                    }
                                    else if (netDiff < 0 && baseOrderPosition.GetBuySellIndicator() == 10001)
                                    {
                                        slLimitOrderPriceInTicks = -slLimitOrderPriceInTicks;
                                    }
                                }
                                else
                                {
                                    // Outside offset mode the operation price becomes the
                                    // stop-limit value.
                                    slLimitOrderPriceInTicks = AdvancedChartTradingOperationValues.Price;
                                }
                            }

                            // All the values gathered above go into one parameters object; the
                            // braces that follow only group the assignments.
                            OrderModifyParameters replayTriggerParams
                                            = new OrderModifyParameters();
                            {
                                replayTriggerParams.ActualBrokerStopTypeID = sLBuySellActionTypeSL;
                                replayTriggerParams.BrokerStopLossPrice = sl;
                                replayTriggerParams.BrokerStopLossLimitPriceOriginal = slLimitOrderPriceInTicks;
                                replayTriggerParams.BrokerStopSavedTrigger = slTriggerPrice;
                                replayTriggerParams.BrokerTakeProfitPriceTypeID = pt;
                                replayTriggerParams.BrokerTakeProfitPrice = tp;
                                replayTriggerParams.BrokerTakeSavedTrigger = tpTriggerPrice;
                            }
                            chartTradingHelper.SetModifyParameters(replayTriggerParams);
                        }
                        // Both the managed and the pending routes meet here, and the builder's
                        // reply text is awaited.
                        string returnMessage = await chartTradingHelper.ApplyParams();
                        // The sent callback runs after ApplyParams finishes, whatever the reply
                        // says.
                        if (AdvancedChartTradingOperationValues.OnOrderSentWebSocketCallback != null)
                            AdvancedChartTradingOperationValues.OnOrderSentWebSocketCallback();
                        // The error callback runs in addition only when the reply contains the
                        // text "<error code".
                        if (returnMessage.IndexOf("<error code") != -1)
                        {
                            if (AdvancedChartTradingOperationValues.OrderErrorWebSocketCallback != null)
                                AdvancedChartTradingOperationValues.OrderErrorWebSocketCallback();
                        }
                    }
                    break;
                case ChartTradingOperation.SetBreakevenPoint:
                    {
                        ManagedOrderPosition tradingPosition = baseOrderPosition as ManagedOrderPosition;
                        // A breakeven point is set only for a managed position that has a
                        // stop-loss order; in any other case the method returns without doing
                        // anything.
                        if (tradingPosition == null || tradingPosition.GetStopLossOrder() == null)
                            return;
                        // The change goes ahead only after the user answers Yes to the localized
                        // confirmation, and the call is awaited.
                        if (PositionsPanel.ShowConfirmation(LanguageSettings.GetNodeStringValue("chart.menu.breakevenPoint.confirmation.message"),
                            LanguageSettings.GetNodeStringValue("chart.menu.breakevenPoint.confirmation.caption")) == DialogResult.Yes)
                        {
                            await PositionsPanel.SetBreakevenPoint(tradingPosition, PlacedFrom.Chart);
                        }
                    }
                    break;
                case ChartTradingOperation.SetSLAsOCOUsingNewAlgo:
                    {
                        ManagedOrderPosition tradingPosition = baseOrderPosition as ManagedOrderPosition;
                        if (tradingPosition != null)
                        {
                            // Managed positions hand the work to CancelProtectionOrder, passing 2
                            // here, while the take-profit case below passes 3.
                            ModifyOrderForm.CancelProtectionOrder(tradingPosition, 2, PlacedFrom.Chart);
                        }
                        else
                        {
                            // The as cast means a position that is neither managed nor pending
                            // falls through without any action.
                            PendingOrderPosition tradingPosition1 = baseOrderPosition as PendingOrderPosition;
                            if (tradingPosition1 != null)
                            {
                                OrderBuilder _cbaseOrderPosition = new OrderBuilder(tradingPosition1, PlacedFrom.Chart);
                                OrderModifyParameters _params = new OrderModifyParameters();
                                {
                                    // NaN clears the stop-loss price and its limit. The stop-loss
                                    // mode and the whole take-profit side are taken from the order
                                    // so that they stay the same.
                                    _params.BrokerStopLossPrice = double.NaN;
                                    _params.BrokerStopLossLimitPriceOriginal = double.NaN;
                                    _params.ActualBrokerStopTypeID = tradingPosition1.GetStopLossMode();
                                    _params.BrokerTakeProfitPrice = tradingPosition1.GetTakeProfitPrice();
                                    _params.BrokerTakeProfitPriceTypeID = tradingPosition1.GetTakeProfitMode();
                                }
                                _cbaseOrderPosition.SetModifyParameters(_params);
                                await _cbaseOrderPosition.ApplyParams();
                            }
                        }
                    }
                    break;
                case ChartTradingOperation.SetTPAsOCOUsingNewAlgo:
                    {
                        ManagedOrderPosition tradingPosition = baseOrderPosition as ManagedOrderPosition;
                        if (tradingPosition != null)
                        {
                            ModifyOrderForm.CancelProtectionOrder(tradingPosition, 3, PlacedFrom.Chart);
                        }
                        else
                        {
                            // Here a hard cast is used, unlike the stop-loss case above, so a
                            // position that is neither managed nor pending throws
                            // InvalidCastException.
                            PendingOrderPosition tradingPosition1 = (PendingOrderPosition)baseOrderPosition;
                            OrderBuilder _cbaseOrderPosition = new OrderBuilder(tradingPosition1, PlacedFrom.Chart);
                            OrderModifyParameters _params = new OrderModifyParameters();
                            {
                                // The stop-loss side is put back from the order and only the
                                // take-profit price is cleared with NaN, the mirror image of the
                                // stop-loss case.
                                _params.BrokerStopLossPrice = tradingPosition1.GetStopLossPrice();
                                _params.BrokerStopLossLimitPriceOriginal = tradingPosition1.GetStopLossLimitPrice();
                                _params.ActualBrokerStopTypeID = tradingPosition1.GetStopLossMode();
                                _params.BrokerTakeProfitPrice = double.NaN;
                                _params.BrokerTakeProfitPriceTypeID = tradingPosition1.GetTakeProfitMode();
                            }
                            _cbaseOrderPosition.SetModifyParameters(_params);
                            await _cbaseOrderPosition.ApplyParams();
                        }
                    }
                    break;
                case ChartTradingOperation.MoveToTarget:
                    // Moving to a target is handled entirely by the order window, which gets the
                    // same operation values.
                    OrderWindow.VisualTrading(baseOrderPosition, ChartTradingOperation.MoveToTarget, AdvancedChartTradingOperationValues);
                    break;
                case ChartTradingOperation.AxisYRangeReset:
                    var LowPrice = Context.Chart.LowPrice;
                    var HighPrice = Context.Chart.HighPrice;
                    // The operation price is the price that the reset should bring into view.
                    var maxPrice = AdvancedChartTradingOperationValues.Price;
                    var calule = 0.0;

                    // The price is turned into a Y coordinate, moved by 30 units, and turned back
                    // into a price. The move is +30 when the price is below the current low and
                    // −30 otherwise.
                    if (maxPrice < LowPrice)
                        calule = Context.Chart.PriceScale.YToPrice(Context.Chart.PriceScale.PriceToY(maxPrice) + 30);
                    else
                        calule = Context.Chart.PriceScale.YToPrice(Context.Chart.PriceScale.PriceToY(maxPrice) - 30);

                    // The shift is measured from the low edge when the computed price is at or
                    // below the low, and from the high edge otherwise. For example, with low 100
                    // and high 110, a computed price of 112 gives a shift of 2 and a new range of
                    // 102 to 112. A computed price of 95 gives −5 and a range of 95 to 105.
                    double diff = calule <= LowPrice ? calule - LowPrice : calule - HighPrice;
                    // Automatic scaling is switched off before the explicit range is set.
                    Context.Chart.AutoScale = false;
                    // The whole range keeps its height and moves by the shift; the maximum is
                    // passed first and then the minimum.
                    Context.Chart.SetMinMaxScale(HighPrice + diff, LowPrice + diff, null, true);

                    break;
            }
        }
    }
}
