/*
 * Routes chart trading and alert actions to order, position and alert services. ChartVisualTrading
 * switches on the chart operation. For a new order it fills in the parameter table (default time
 * in force, an optional stop to stop limit conversion, OCO settings) and hands it either to an
 * order entry form through PlaceOrderViaOe or to the chart control. For moves of stop loss, take
 * profit or stop limit it builds one ModifyRequestData, filled either with plain prices or with
 * offset-mode price targets, and posts it asynchronously. PlaceOrderViaOe keeps at most one order
 * entry form in the oeForm field, reusing it until OnOeFormClosed releases it. ChartAlerts opens
 * or deletes an instrument alert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Calendar;
using com.TalnoNor.Trading.util;
using IOrderEntryView;
using Localization;
using OrderModels;


namespace Panels
{
    /// <summary>
    /// AdvancedChartPanel
    /// </summary>
    [ControlName("AdvancedChartPanel")]
    public partial class AdvancedChartPanel2 : ApplicationPanel, Localization.IChartPanelHost, IChartPanelHost, ModelBinding.IPanelDataSource<WidgetKit.ChartModel>
    {
        /// <summary>
        /// Side and order type codes compared with the boxed ints in the parameter table and with
        /// order getters; SideBuy versus SideSell decides which way each stop limit tick offset is
        /// signed.
        /// </summary>
        private const int SideBuy = 10000;
        private const int SideSell = 10001;
        private const int OrderTypeStopLimit = 10033;
        private const int OrderTypeLimit = 10034;
        private const int OrderTypeStop = 10073;
        private const int OrderTypeTrailingStopLimit = 10076;

        /// <summary>
        /// Because the method is async void, the caller gets control back at the first await and
        /// cannot observe when a posted request finishes or whether it throws. Operations with no
        /// case, and NONE, do nothing.
        /// </summary>
        public async void ChartVisualTrading(Order parentOrder, ChartOperation AdvancedChartTradingOperation, ChartOperationValues AdvancedChartTradingOperationValues)
        {
            switch (AdvancedChartTradingOperation)
            {
                case ChartOperation.NEW_ORDER:
                    // A null or empty parameter table ends the call with nothing placed or shown.
                    if (AdvancedChartTradingOperationValues == null || AdvancedChartTradingOperationValues.Values == null || AdvancedChartTradingOperationValues.Values.Count == 0)
                        return;
                    // These keys are set on every new order; the default time in force from chart
                    // settings replaces whatever lTif the chart supplied.
                    AdvancedChartTradingOperationValues.Values["fromChart"] = true;
                    AdvancedChartTradingOperationValues.Values["place"] = true;
                    AdvancedChartTradingOperationValues.Values["lTif"] = chartSettings.DefaultTif;

                    // Only a plain stop order is converted, and only when stop limit use is on and
                    // the order check for OrderTypeStopLimit on the selected account, instrument
                    // and product type succeeds; otherwise it stays a stop order. The (int) and
                    // (double) casts unbox, so lOrdType, lBuySell and dStopPrice must hold exactly
                    // those types or an InvalidCastException is thrown.
                    if (Utils.UseStopLimitOrders && (int)AdvancedChartTradingOperationValues.Values["lOrdType"] == OrderTypeStop)
                    {
                        var checkOrder = AppContext2.OrderService.GetOrderCheck(new List<com.TalnoNor.Trading.cache.Account>() { chartControl.SelectedAccount }, Instrument, OrderTypeStopLimit, chartControl.SelectedProductType, -1, -1, -1, false, false, false, true, null, true, false);
                        if (checkOrder.Success)
                        {
                            AdvancedChartTradingOperationValues.Values["lOrdType"] = OrderTypeStopLimit;
                            double stopLimitPrice = 0;
                            double stopPrice = (double)AdvancedChartTradingOperationValues.Values["dStopPrice"];
                            // The limit is derived from the stop price with StopLimitOffsetTicks,
                            // passed positive for a buy and negated for a sell.
                            if ((int)AdvancedChartTradingOperationValues.Values["lBuySell"] == SideBuy)
                                stopLimitPrice = (double)Instrument.CalculatePrice(stopPrice, Utils.StopLimitOffsetTicks, true);
                            else
                                stopLimitPrice = (double)Instrument.CalculatePrice(stopPrice, -Utils.StopLimitOffsetTicks, true);
                            AdvancedChartTradingOperationValues.Values["dPrice"] = stopLimitPrice;
                            // The stop price goes back into the table as the double that was read,
                            // next to the new limit in dPrice.
                            AdvancedChartTradingOperationValues.Values["dStopPrice"] = stopPrice;
                        }
                    }

                    // The OcoParams object is changed in place, so the caller's reference sees the
                    // same stop limit offset and time in force as the main order.
                    if (AdvancedChartTradingOperationValues.Values.ContainsKey("OCOParams"))
                    {
                        var _ocoParams = (OcoParams)AdvancedChartTradingOperationValues.Values["OCOParams"];

                        _ocoParams.StopLimitOffset = Utils.StopLimitOffsetTicks;
                        AdvancedChartTradingOperationValues.Values["lTif"] = chartSettings.DefaultTif;
                        _ocoParams.TimeInForce = chartSettings.DefaultTif;
                    }


                    // Trailing stop limit orders always go to the chart control, even when trading
                    // via order entry is switched on; every other type follows the setting.
                    if (chartView.TradingSettings.TradeViaOrderEntry && (int)AdvancedChartTradingOperationValues.Values["lOrdType"] != OrderTypeTrailingStopLimit)
                        PlaceOrderViaOe(AdvancedChartTradingOperationValues.Values);
                    else
                        chartControl.OrderParams = AdvancedChartTradingOperationValues.Values;
                    break;
                case ChartOperation.MODIFY_ORDER:
                    // Modification is handed to the batch helper with this panel as the source.
                    NetTrader.OrderBatchHelper.ModifyOrder(parentOrder, PlacedFrom.AdvancedChartPanel, null);
                    break;
                case ChartOperation.CLOSE_INSTRUMENT_POSITIONS:
                    // Closes the positions of the order's instrument; if GetInstrument returns
                    // null, the list holds one null entry because of the null-conditional access.
                    NetTrader.ClosePositionsForm.ShowCloseDialog(true, null, new List<LorbeVik.Cache.Instruments.InstrumentDescription>() { parentOrder.GetInstrument()?.InstrumentDescription }, null);
                    break;
                case ChartOperation.CLOSE_ACCOUNT_POSITIONS:
                    // Account-wide close, keyed by the login of the order's account.
                    NetTrader.ClosePositionsForm.ShowCloseDialog(true, null, null, parentOrder.GetAccount().AccountLogin);
                    break;
                case ChartOperation.EXECUTE_AT_MARKET:
                    // The single order is wrapped in an ArrayList because the market execution
                    // call takes a collection.
                    AccountsUi.OrdersPanel.ExecuteOrdersAsMarket(this, new ArrayList { parentOrder }, PlacedFrom.AdvancedChartPanel);
                    break;
                case ChartOperation.VISUAL_TRADING:
                    // Called without await, so this method finishes while visual trading continues
                    // on its own.
                    StartVisualTradingAsync(parentOrder, AdvancedChartTradingOperation, AdvancedChartTradingOperationValues);
                    break;
                case ChartOperation.CLOSE_POSITION:
                    // The dialog opens when confirmation is configured or the order type checker
                    // requires it; otherwise the position closes at once. The dialog path reports
                    // AdvancedChartOrder as its source and the direct path reports
                    // AdvancedChartPanel.
                    if (Utils.ConfirmPositionClose || NetTrader.OrderTypeChecker.RequiresCloseDialog((IPosition)parentOrder))
                    {
                        IPosition order = (IPosition)parentOrder;
                        PlacedFrom placedFrom = PlacedFrom.AdvancedChartOrder;
                        bool single = true;
                        bool awaitResponse = false;
                        Nullable<double> iceBergPrice = null;
                        AccountsUi.PositionsPanel.ShowClosePositionDialog(order, placedFrom, null, single, awaitResponse, iceBergPrice);
                    }
                    else
                    {
                        AccountsUi.PositionsPanel.ClosePosition((IPosition)parentOrder, PlacedFrom.AdvancedChartPanel);
                    }
                    break;
                case ChartOperation.CLOSE_ALL_POSITIONS:
                    NetTrader.ClosePositionsForm.ShowCloseDialog(false, null, null, null);
                    break;
                case ChartOperation.LINK_ORDER:
                    // Only the constructor is called and the object is not kept, so its effect
                    // depends entirely on what the constructor does.
                    new App.Gui.Login.OrderLinkRequest(true, (IPosition)parentOrder, true, ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)parentOrder).FDataCache, PlacedFrom.AdvancedChartOrder, true);
                    break;
                case ChartOperation.MOVE_STOP_LOSS:
                case ChartOperation.MOVE_TAKE_PROFIT:
                case ChartOperation.MOVE_POSITION_STOP_LOSS:
                case ChartOperation.MOVE_POSITION_TAKE_PROFIT:
                case ChartOperation.MOVE_STOP_LIMIT:
                    // All five move operations share one request. Positions, and orders when
                    // offset mode is off, get absolute prices through the setters; any other order
                    // gets a PriceTargets block with offset modes. In every case the dragged price
                    // arrives in StopPrice.
                    ModifyRequestData request = new ModifyRequestData(parentOrder, PlacedFrom.AdvancedChartPanel);
                    if (parentOrder is IPosition || !FeatureFlags.FunctionAccess.IsOffsetModeEnabled())
                    {
                        if (AdvancedChartTradingOperation == ChartOperation.MOVE_STOP_LOSS || AdvancedChartTradingOperation == ChartOperation.MOVE_POSITION_STOP_LOSS)
                        {
                            // Converting a trailing stop to a fixed one under offset mode passes a
                            // reference price and the dragged value, both rounded by
                            // Utils.RoundPrice, through CaclulateTicks. The reference is GetPrice,
                            // or the Level1 bid for a buy side and ask otherwise when the trailing
                            // price source is Level1.
                            if (AdvancedChartTradingOperationValues.TrailingStopToFixed && Utils.IsOffsetModeEnabled())
                            {
                                double currentPrice = parentOrder.GetPrice();
                                if (parentOrder.TrailingPriceSource != null && parentOrder.TrailingPriceSource.CurPriceSource == com.TalnoNor.Trading.cache.CurPriceSource.Level1)
                                {
                                    currentPrice = (parentOrder.GetSide() == SideBuy) ? parentOrder.TrailingPriceSource.Level1.getBid(parentOrder.GetAccount()) : parentOrder.TrailingPriceSource.Level1.getAsk(parentOrder.GetAccount());
                                }
                                request.SetStopPrice((double)Instrument.CaclulateTicks(Utils.RoundPrice(currentPrice, 0d), (decimal)Utils.RoundPrice(AdvancedChartTradingOperationValues.StopPrice, 0d), true));
                            }
                            else
                            {
                                request.SetStopPrice(AdvancedChartTradingOperationValues.StopPrice);
                                // An existing stop loss limit keeps its distance from the stop:
                                // limit = old limit + (new stop − old stop). Example: old stop
                                // 50.00, old limit 49.90, new stop 51.00 gives a limit of 50.90.
                                if (parentOrder.HasStopLossLimit)
                                    request.SetLimitPrice(parentOrder.GetBaseStopLossOrder().OrderPrice + (request.GetStopPrice() - parentOrder.GetBaseStopLossOrder().GetStopPrice()));
                                else if (Utils.UseStopLimitOrders)
                                {
                                    // A new limit is added only when there is no base stop loss
                                    // order, or when that order is of OrderTypeLimit. Its tick
                                    // offset is negated for a buy side, which is the opposite sign
                                    // to the NEW_ORDER conversion.
                                    if (parentOrder.GetBaseStopLossOrder() == null || parentOrder.GetBaseStopLossOrder().GetOrderType() == OrderTypeLimit)
                                    {
                                        int priceOffset = Utils.StopLimitOffsetTicks;
                                        if (parentOrder.GetSide() == SideBuy)
                                            priceOffset = -priceOffset;
                                        request.SetLimitPrice((double)Instrument.CalculatePrice(AdvancedChartTradingOperationValues.StopPrice, priceOffset, false));
                                    }
                                }
                            }
                            // The trailing flag and the StopLoss mode are set on both stop loss
                            // branches.
                            request.SetTrailingStopToFixed(AdvancedChartTradingOperationValues.TrailingStopToFixed);
                            request.SetModifyMode(ModifyMode.StopLoss);
                        }
                        else if (AdvancedChartTradingOperation == ChartOperation.MOVE_TAKE_PROFIT || AdvancedChartTradingOperation == ChartOperation.MOVE_POSITION_TAKE_PROFIT)
                        {
                            // For take profit, StopPrice is used as the target price.
                            request.SetTargetPrice(AdvancedChartTradingOperationValues.StopPrice);
                            request.SetModifyMode(ModifyMode.TakeProfit);
                        }
                        else if (AdvancedChartTradingOperation == ChartOperation.MOVE_STOP_LIMIT)
                        {
                            // Requires a base stop loss order: its stop price is kept and the
                            // dragged price becomes the limit.
                            request.SetStopPrice(parentOrder.GetBaseStopLossOrder().GetStopPrice());
                            request.SetLimitPrice(AdvancedChartTradingOperationValues.StopPrice);
                            request.SetModifyMode(ModifyMode.StopLoss);
                        }
                    }
                    else
                    {
                        // NaN marks an unset stop loss or take profit. Ticks are used when nothing
                        // fixed is set and ticks are the default, when an existing take profit or
                        // stop loss is already in Ticks mode, or for any OrderTypeLimit order.
                        // Example: a stop order with a Price-mode stop loss and no take profit
                        // fails all four clauses and uses Price mode.
                        bool useTicks = double.IsNaN(parentOrder.GetTakeProfit()) && ((double.IsNaN(parentOrder.GetStopLoss()) || parentOrder.GetStopLossMode() == OffsetMode.Trailing) && Utils.IsTicksModeDefault())
                            || !double.IsNaN(parentOrder.GetTakeProfit()) && parentOrder.GetTakeProfitMode() == OffsetMode.Ticks
                            || !double.IsNaN(parentOrder.GetStopLoss()) && parentOrder.GetStopLossMode() == OffsetMode.Ticks
                            || parentOrder.GetOrderType() == OrderTypeLimit;
                        // These defaults all take the dragged price; each branch below puts the
                        // order's current values back on the side it does not move.
                        double stopLoss = AdvancedChartTradingOperationValues.StopPrice;
                        OffsetMode stopLossMode = AdvancedChartTradingOperationValues.TrailingStopToFixed ? OffsetMode.Trailing : useTicks ? OffsetMode.Ticks : OffsetMode.Price;
                        double takeProfit = AdvancedChartTradingOperationValues.StopPrice;
                        OffsetMode takeProfitMode = useTicks ? OffsetMode.Ticks : OffsetMode.Price;
                        // Converting trailing to fixed clears the stop limit; otherwise the
                        // order's current stop limit is the starting value.
                        double stopLimit = AdvancedChartTradingOperationValues.TrailingStopToFixed ? double.NaN : parentOrder.GetStopLimit();
                        if (AdvancedChartTradingOperation == ChartOperation.MOVE_STOP_LOSS || AdvancedChartTradingOperation == ChartOperation.MOVE_POSITION_STOP_LOSS)
                        {
                            if (AdvancedChartTradingOperationValues.TrailingStopToFixed)
                            {
                                // Under trailing conversion the stop loss is CaclulateTicks of the
                                // order price with the negated dragged value, and the limit stays
                                // cleared.
                                stopLoss = (double)Instrument.CaclulateTicks(parentOrder.OrderPrice, -(decimal)AdvancedChartTradingOperationValues.StopPrice, true);
                                stopLimit = double.NaN;
                            }
                            else
                            {
                                // Because && binds tighter than ||, a limit applies when the order
                                // already has a stop loss limit, or when stop limit orders are on
                                // and there is no fixed stop loss yet (none, or a trailing one).
                                bool hasLimit = parentOrder.HasStopLossLimit || Utils.UseStopLimitOrders && (double.IsNaN(parentOrder.GetStopLoss()) || parentOrder.GetStopLossMode() == OffsetMode.Trailing);
                                if (useTicks)
                                {
                                    stopLoss = (double)Instrument.CaclulateTicks(parentOrder.OrderPrice, (decimal)AdvancedChartTradingOperationValues.StopPrice - (decimal)parentOrder.OrderPrice, true);
                                    if (hasLimit && !parentOrder.HasStopLossLimit)
                                        stopLimit = Utils.StopLimitOffsetTicks;
                                }
                                else
                                {
                                    stopLoss = AdvancedChartTradingOperationValues.StopPrice;
                                    if (hasLimit)
                                    {
                                        if (!parentOrder.HasStopLossLimit)
                                        {
                                            // The offset is negative for a buy side and positive
                                            // for a sell side, the same rule as the position path
                                            // above.
                                            int limitOffset = parentOrder.GetSide() == SideBuy ? -Utils.StopLimitOffsetTicks : Utils.StopLimitOffsetTicks;
                                            stopLimit = (double)Instrument.CalculatePrice(stopLoss, limitOffset, false);
                                        }
                                        else
                                        {
                                            // An existing limit moves with the stop. Example: stop
                                            // 20.00 to 20.50 with limit 19.95 gives 20.45.
                                            stopLimit = parentOrder.GetStopLimit() + (stopLoss - parentOrder.GetStopLoss());
                                        }
                                    }
                                }
                            }
                            // Stop loss moves resend the current take profit and its mode
                            // unchanged.
                            takeProfit = parentOrder.GetTakeProfit();
                            takeProfitMode = parentOrder.GetTakeProfitMode();
                        }
                        else if (AdvancedChartTradingOperation == ChartOperation.MOVE_TAKE_PROFIT || AdvancedChartTradingOperation == ChartOperation.MOVE_POSITION_TAKE_PROFIT)
                        {
                            stopLoss = parentOrder.GetStopLoss();
                            stopLossMode = parentOrder.GetStopLossMode();
                            takeProfit = useTicks ? (double)Instrument.CaclulateTicks(parentOrder.OrderPrice, (decimal)AdvancedChartTradingOperationValues.StopPrice - (decimal)parentOrder.OrderPrice, true) : AdvancedChartTradingOperationValues.StopPrice;
                        }
                        else if (AdvancedChartTradingOperation == ChartOperation.MOVE_STOP_LIMIT)
                        {
                            stopLoss = parentOrder.GetStopLoss();
                            stopLossMode = parentOrder.GetStopLossMode();
                            takeProfit = parentOrder.GetTakeProfit();
                            takeProfitMode = parentOrder.GetTakeProfitMode();
                            if (useTicks)
                            {
                                // The distance is measured from the current stop loss price. The
                                // tick result is negated when the limit moves up on a buy side or
                                // down on a sell side, so the stored sign follows side and
                                // direction.
                                decimal priceDelta = (decimal)AdvancedChartTradingOperationValues.StopPrice - (decimal)parentOrder.GetStopLossPrice();
                                stopLimit = (double)Instrument.CaclulateTicks(parentOrder.GetStopLossPrice(), priceDelta, true);
                                if (priceDelta > decimal.Zero && parentOrder.GetSide() == SideBuy)
                                    stopLimit = -stopLimit;
                                else if (priceDelta < decimal.Zero && parentOrder.GetSide() == SideSell)
                                    stopLimit = -stopLimit;
                            }
                            else
                            {
                                stopLimit = AdvancedChartTradingOperationValues.StopPrice;
                            }
                        }
                        // All five target values are sent, so the sides that are not moved are
                        // posted again with their current values.
                        request.PriceTargets = new PriceTargetValues()
                        {
                            StopLossMode = stopLossMode,
                            StopLoss = stopLoss,
                            StopLimit = stopLimit,
                            TakeProfitMode = takeProfitMode,
                            TakeProfit = takeProfit
                        };
                    }
                    // OnSuccess runs whenever PostData returns a result; OnFailure runs in
                    // addition when the response text contains an error code element.
                    string result = await request.PostData();
                    if (AdvancedChartTradingOperationValues.OnSuccess != null)
                    {
                        AdvancedChartTradingOperationValues.OnSuccess();
                    }
                    if (result.IndexOf("<error code") != -1)
                    {
                        if (AdvancedChartTradingOperationValues.OnFailure != null)
                        {
                            AdvancedChartTradingOperationValues.OnFailure();
                        }
                    }
                    break;
                case ChartOperation.CLOSE_ORDER_POSITION:
                    var position = parentOrder as IPosition;
                    // Only a position with a base stop loss order is closed here; anything else
                    // returns without action.
                    if (position == null || ((Order)position).GetBaseStopLossOrder() == null)
                        return;
                    await AccountsUi.PositionsPanel.ClosePositionAsync(position, PlacedFrom.AdvancedChartPanel);
                    break;
                case ChartOperation.REMOVE_STOP_LOSS:
                    // Positions, or orders when offset mode is off, go through the
                    // confirm-and-cancel screen; other orders post targets with stop loss and stop
                    // limit set to NaN while keeping take profit.
                    if (parentOrder is IPosition || !FeatureFlags.FunctionAccess.IsOffsetModeEnabled())
                    {
                        NetTrader.ModifyOrderScreen.ConfirmAndCancelPosition(parentOrder, 2, PlacedFrom.AdvancedChartPanel);
                    }
                    else
                    {
                        await new ModifyRequestData(parentOrder, PlacedFrom.AdvancedChartPanel)
                        {
                            PriceTargets = new PriceTargetValues()
                            {
                                StopLoss = double.NaN,
                                StopLimit = double.NaN,
                                StopLossMode = parentOrder.GetStopLossMode(),
                                TakeProfit = parentOrder.GetTakeProfit(),
                                TakeProfitMode = parentOrder.GetTakeProfitMode()
                            }
                        }.PostData();
                    }
                    break;
                case ChartOperation.REMOVE_TAKE_PROFIT:
                    // Mirror of stop loss removal: take profit becomes NaN, and the stop loss,
                    // stop limit and modes are resent as they are.
                    if (parentOrder is IPosition || !FeatureFlags.FunctionAccess.IsOffsetModeEnabled())
                    {
                        NetTrader.ModifyOrderScreen.ConfirmAndCancelPosition(parentOrder, 3, PlacedFrom.AdvancedChartPanel);
                    }
                    else
                    {
                        await new ModifyRequestData(parentOrder, PlacedFrom.AdvancedChartPanel)
                        {
                            PriceTargets = new PriceTargetValues()
                            {
                                StopLoss = parentOrder.GetStopLoss(),
                                StopLimit = parentOrder.GetStopLimit(),
                                StopLossMode = parentOrder.GetStopLossMode(),
                                TakeProfit = double.NaN,
                                TakeProfitMode = parentOrder.GetTakeProfitMode()
                            }
                        }.PostData();
                    }
                    break;
                case ChartOperation.DRAG_ORDER:
                    // Dragging is handled entirely by the chart control with the same values.
                    chartControl.VisualTrading(parentOrder, ChartOperation.DRAG_ORDER, AdvancedChartTradingOperationValues);
                    break;
                case ChartOperation.ADJUST_REFERENCE_LINE:
                    // Shifts the visible price range so that the reference line sits 30 pixels
                    // inside the scale. The offset is taken from the lower bound when the line is
                    // at or below the upper bound, and from the upper bound otherwise.
                    double upBound = chartView.PriceScale.UpperPrice, downBound = chartView.PriceScale.LowerPrice;
                    double referencePrice = AdvancedChartTradingOperationValues.StopPrice;
                    if (referencePrice < upBound)
                        referencePrice = chartView.PriceScale.Axis.PriceFromY(chartView.PriceScale.Axis.YFromPrice(referencePrice) + 30);
                    else
                        referencePrice = chartView.PriceScale.Axis.PriceFromY(chartView.PriceScale.Axis.YFromPrice(referencePrice) - 30);
                    // Example: with bounds 90 and 110, a shifted reference of 99 gives a
                    // difference of 9, and the new range is 99 to 119.
                    double priceDifference = referencePrice <= upBound ? referencePrice - downBound : referencePrice - upBound;
                    // AutoScale is turned off before the explicit bounds are set so they are not
                    // replaced by automatic scaling.
                    chartView.PriceScale.AutoScale = false;
                    chartView.PriceScale.SetMinMaxScale(downBound + priceDifference, upBound + priceDifference, null, true);
                    break;
                case ChartOperation.NONE:
                    break;
            }
        }

        /// <summary>
        /// ADD opens the alert screen with this panel as its host, DELETE removes the alert from
        /// the configuration holder, and any other operation is ignored.
        /// </summary>
        public void ChartAlerts(com.TalnoNor.Trading.Alerts.InstrumentAlert instrumentAlert, AlertOperation alertOperation)
        {
            switch (alertOperation)
            {
                case AlertOperation.ADD:
                    AlertUi.AlertScreen.OpenAlert(true, true, instrumentAlert, this);
                    break;
                case AlertOperation.DELETE:
                    AppConfiguration.ConfigurationHolder.GetInstance().DeleteAlert(instrumentAlert);
                    break;
            }
        }

        /// <summary>
        /// Handles the trade via OE.
        /// </summary>
        /// <param name="placeOrderParams">The place order parameters.</param>
        private void PlaceOrderViaOe(Hashtable placeOrderParams)
        {
            try
            {
                // The table is changed in place: place is reset to false after ChartVisualTrading
                // set it, and tradeViaOe marks it as routed through order entry.
                placeOrderParams["tradeViaOe"] = true;
                placeOrderParams["place"] = false;
                placeOrderParams["pAcc"] = Account.ToString();
                placeOrderParams["InstrumentDescription"] = Instrument?.InstrumentDescription;
                placeOrderParams["productType"] = chartControl.SelectedProductType;
                // The time in force for the form's combo comes from the chart settings, matching
                // the lTif already in the table.
                int lTif = chartSettings.DefaultTif;
                placeOrderParams["TiffCombo"] = lTif;
                // The expiry comes from the order type rules; if neither rule matches, expireTime
                // is left as the caller set it.
                if (OrderTypeRules.UsesDefaultExpiry((int)placeOrderParams["lOrdType"]))
                {
                    placeOrderParams["expireTime"] = Utils.DefaultExpireTime;
                }
                else if (OrderTypeRules.UsesAlternateExpiry((int)placeOrderParams["lOrdType"]))
                {
                    placeOrderParams["expireTime"] = Utils.AlternateExpireTime;
                }
                // Parameters are echoed on the chart only while the chart control is visible.
                if (chartControl.Visible)
                    chartControl.ShowOrderParams(placeOrderParams);
                // At most one form is kept. It is created when there is none or its panel is gone;
                // otherwise the open form just receives the new table and default amount.
                if (oeForm == null || oeForm.oeFormPanel == null)
                {
                    oeForm = new AdvancedOrderEntryPanel(AppContext2.AppContext.CurrentUser(), null, false, false);
                    // A form with no saved settings stores its defaults before it is populated.
                    if (!oeForm.HasSavedSettings)
                        oeForm.SaveDeafaultSettings(true);
                    oeForm.StartPosition = FormStartPosition.CenterScreen;
                    oeForm.populate();
                    ((OrderEntry2.NewStyleOrderEntryPanel2)oeForm.oeFormPanel).SlTpOffsetMode = true;
                    ((OrderEntry2.NewStyleOrderEntryPanel2)oeForm.oeFormPanel).OrderParams = placeOrderParams;
                    ((OrderEntry2.NewStyleOrderEntryPanel2)oeForm.oeFormPanel).SetAmount(chartSettings.DefaultAmount);
                    // Subscribing here is paired with the unsubscribe in OnOeFormClosed.
                    // CloseAfterFirstTrading makes the form close after one order, and the flags
                    // keep it out of the workspace, docking and linking.
                    oeForm.oeFormPanel.CloseRequested += OnOeFormClosed;
                    oeForm.oeFormPanel.CloseAfterFirstTrading = true;
                    oeForm.ShowInWorkspace = oeForm.AllowDocking = oeForm.SupportsLinking = false;
                    oeForm.IsTemporary = true;
                    oeForm.Owner = this;
                    RssManagement.WorkspaceRegistry.Current2.FormManager.ShowFormModal(oeForm, true, true);
                }
                else
                {
                    ((OrderEntry2.NewStyleOrderEntryPanel2)oeForm.oeFormPanel).OrderParams = placeOrderParams;
                    ((OrderEntry2.NewStyleOrderEntryPanel2)oeForm.oeFormPanel).SetAmount(chartSettings.DefaultAmount);
                }
            }
            catch (Exception e)
            {
                // Any failure while preparing or showing the form is passed to the shared
                // exception handler under this tag and is not rethrown.
                Utils.HandleException(e, "AdvancedChartPanel::TradeViaOe");
            }
        }

        /// <summary>
        /// Called when the order entry form asks to be closed.
        /// </summary>
        private void OnOeFormClosed()
        {
            // Unsubscribing before destroy and close stops a later close request from reaching a
            // released form. Clearing oeForm makes the next PlaceOrderViaOe create a new form.
            oeForm.oeFormPanel.CloseRequested -= OnOeFormClosed;
            oeForm.destroy();
            oeForm.Close();
            oeForm = null;
        }

    }
}
