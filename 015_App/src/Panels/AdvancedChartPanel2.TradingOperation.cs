/*
 * Dispatches a trading action started on the chart, selected by a ChartOperation value, to order,
 * position, dialog or chart-scale routines. Placement first fills the supplied order parameter
 * dictionary with chart defaults and may turn it into a stop-limit with a computed limit price. It
 * then sends the dictionary either to the order entry form or to chartControl. Move operations
 * build one ModifyRequestData: for positions, or when the session is not enabled, they set prices
 * directly; otherwise they compose stop-loss and take-profit targets in absolute, relative or tick
 * mode. They then await SendAsync and fire the caller's callbacks.
 */
namespace Panels
{
    using AccountsUi;
    using App.Gui.Login;
    using AppSettings;
    using Calendar;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.util;
    using Localization;
    using ModelBinding;
    using NetTrader;
    using PriceModel;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using LorbeVik.Cache.Instruments;
    using WidgetKit;

    [ControlName("AdvancedChartPanel")]
    public partial class AdvancedChartPanel2 : ApplicationPanel, Localization.IChartPanelHost, IChartPanelHost, IPanelDataSource<ChartPanelData>
    {
        /// <summary>
        /// Handles all the trading operations started from the chart.
        /// </summary>
        /// <param name="parentOrder"></param>
        public async void ExecuteTradingOperation(Order parentOrder, ChartOperation AdvancedChartTradingOperation, TradingOperationValues AdvancedChartTradingOperationValues)
        {
            // Every case ends in break or return; a value not listed reaches default and does
            // nothing.
            switch (AdvancedChartTradingOperation)
            {
                case ChartOperation.NONE:
                    break;
                case ChartOperation.TRADING_PLACE:
                    // Placement needs a non-empty parameter dictionary; a null values object, a
                    // null dictionary or an empty one returns without placing anything.
                    if (AdvancedChartTradingOperationValues == null || AdvancedChartTradingOperationValues.OrderParams == null || AdvancedChartTradingOperationValues.OrderParams.Count == 0)
                        return;
                    // These keys are written unconditionally, so any "lTif" the caller supplied is
                    // replaced by the chart's default time in force.
                    AdvancedChartTradingOperationValues.OrderParams["fromChart"] = true;
                    AdvancedChartTradingOperationValues.OrderParams["place"] = true;
                    AdvancedChartTradingOperationValues.OrderParams["lTif"] = chartSettings.DefaultTif;
                    // Conversion happens only when AutoStopLimit is on and the order type code is
                    // 10073; the unboxing casts here and below assume "lOrdType", "lBuySell" and
                    // "dStopPrice" hold an int, an int and a double.
                    if (Utils.AutoStopLimit && (int)AdvancedChartTradingOperationValues.OrderParams["lOrdType"] == 10073)
                    {
                        // The conversion to type code 10033 is gated on an allowance check for the
                        // selected account, this instrument and the chart quantity; if it is not
                        // allowed, the original order type and prices are kept.
                        if (OrderService.CheckOrderTypeAllowed(new List<com.TalnoNor.Trading.cache.Account>() { chartControl.SelectedAccount }, this.Instrument, 10033, chartControl.OrderQuantity, -1, -1, -1, false, false, false, true, (DataCache2)null, true, false).Allowed)
                        {
                            AdvancedChartTradingOperationValues.OrderParams["lOrdType"] = 10033;
                            double limit_pf = 0d;
                            double stop_pf = (double)AdvancedChartTradingOperationValues.OrderParams["dStopPrice"];
                            // The limit is placed StopLimitOffsetTicks away from the stop, with
                            // the sign chosen by the side code: with an offset of 3, side 10000
                            // passes +3 ticks to CalculatePrice and any other side passes −3.
                            if ((int)AdvancedChartTradingOperationValues.OrderParams["lBuySell"] == 10000)
                                limit_pf = (double)this.Instrument.CalculatePrice(stop_pf, (decimal)Utils.StopLimitOffsetTicks, true);
                            else
                                limit_pf = (double)this.Instrument.CalculatePrice(stop_pf, (decimal)(-Utils.StopLimitOffsetTicks), true);
                            AdvancedChartTradingOperationValues.OrderParams["dPrice"] = limit_pf;
                            // The stop price is written back with the same value it was read with;
                            // only "dPrice" changes.
                            AdvancedChartTradingOperationValues.OrderParams["dStopPrice"] = stop_pf;
                        }
                    }
                    // When OCO parameters are attached, they receive the same stop-limit offset
                    // and default time in force as the main order.
                    if (AdvancedChartTradingOperationValues.OrderParams.ContainsKey("OCOParams"))
                    {
                        OcoParams ocoParams = (OcoParams)AdvancedChartTradingOperationValues.OrderParams["OCOParams"];
                        ocoParams.StopLimitOffset = Utils.StopLimitOffsetTicks;
                        AdvancedChartTradingOperationValues.OrderParams["lTif"] = chartSettings.DefaultTif;
                        ocoParams.Tif = chartSettings.DefaultTif;
                    }
                    // This type check sees the order type after any conversion above; type code
                    // 10076 always skips the order entry form and goes to chartControl.
                    if (chartView.Options.UseOrderEntryForm && (int)AdvancedChartTradingOperationValues.OrderParams["lOrdType"] != 10076)
                    {
                        PlaceOrderViaOe(AdvancedChartTradingOperationValues.OrderParams);
                        break;
                    }
                    // Without the form, the prepared dictionary is handed to chartControl as its
                    // pending order parameters.
                    chartControl.OrderParams = AdvancedChartTradingOperationValues.OrderParams;
                    break;
                case ChartOperation.TRADING_CANCEL:
                    OrderBatchHelper.CancelOrder(parentOrder, PlacedFrom.CHART, null);
                    break;
                case ChartOperation.TRADING_CANCEL_ALL_CHART_ORDERS_IN_CHART_INSTR:
                    // The null-conditional only guards the instrument, so parentOrder itself must
                    // be non-null here; a missing instrument puts a null entry in the list.
                    ClosePositionsForm.ShowCloseDialog(true, null, new List<InstrumentDescription>() { parentOrder.getInstrument()?.InstrumentDescription }, null);
                    break;
                case ChartOperation.TRADING_CANCEL_ALL_CHART_ORDERS_IN_CHART_ACCOUNT:
                    // Same dialog as above, filtered by the order's account login instead of by
                    // instrument.
                    ClosePositionsForm.ShowCloseDialog(true, null, null, parentOrder.getAccount().AccountLogin);
                    break;
                case ChartOperation.TRADING_EXECUTE_AS_MARKET:
                    // The single order is wrapped in an ArrayList because the helper takes a
                    // collection.
                    OrdersPanel.ExecuteOrdersAsMarket(this, new ArrayList() { parentOrder }, PlacedFrom.CHART);
                    break;
                case ChartOperation.TRADING_VISUAL_START:
                    // The visual-trading start is not awaited here, so this method returns without
                    // waiting for it.
                    StartVisualTradingAsync(parentOrder, AdvancedChartTradingOperation, AdvancedChartTradingOperationValues);
                    break;
                case ChartOperation.TRADING_CLOSE_POSITION:
                    // A confirmation dialog is shown when the user setting asks for it or the
                    // position type requires one; otherwise the position is closed at once. The
                    // casts expect parentOrder to be an IPosition.
                    if (Utils.ConfirmClosePosition || OrderTypeChecker.RequiresDialog((IPosition)parentOrder))
                    {
                        PositionsPanel.ShowClosePositionDialog((IPosition)parentOrder, PlacedFrom.CHART_TRADE, null, true, false, null);
                        break;
                    }
                    PositionsPanel.ClosePosition((IPosition)parentOrder, PlacedFrom.CHART);
                    break;
                case ChartOperation.TRADING_CANCEL_ALL:
                    // Passing no instrument or account filters opens the close dialog for
                    // everything.
                    ClosePositionsForm.ShowCloseDialog(false, null, null, null);
                    break;
                case ChartOperation.TRADING_OPEN_LAST_VER:
                    // The request object is not kept, so all of its effect comes from its
                    // constructor.
                    new OrderLinkRequest(true, (IPosition)parentOrder, true, ((DataCacheBusinessObject)parentOrder).FDataCache, PlacedFrom.CHART_TRADE, true);
                    break;
                case ChartOperation.TRADING_MOVE:
                case ChartOperation.TRADING_MOVE_LIMIT:
                case ChartOperation.TRADING_MOVE_BY_PRICE:
                case ChartOperation.TRADING_MOVE_LIMIT_BY_PRICE:
                case ChartOperation.TRADING_MOVE_STOP_LIMIT:
                    // All five move variants share this case; the request collects changes until
                    // the single SendAsync call further down.
                    ModifyRequestData params_ = new ModifyRequestData(parentOrder, PlacedFrom.CHART);
                    // Two paths: positions, or a session that is not enabled, get direct price
                    // fields; enabled-session orders get a full set of price targets.
                    if (parentOrder is IPosition || !dataProvider.Session.IsEnabled())
                    {
                        if (AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE || AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE_BY_PRICE)
                        {
                            // In tick mode the reference is the order's price, or the Level1 bid
                            // or ask when the price source is the instrument, chosen by side code
                            // 10000; NaN reference or chart values become 0 before the tick
                            // conversion.
                            if (AdvancedChartTradingOperationValues.InTicks && Utils.IsEnabled())
                            {
                                double Tick_pf = parentOrder.getPrice();
                                if (parentOrder.OrderStockData != null && parentOrder.OrderStockData.CurPriceSource == CurPriceSource.INSTRUMENT)
                                {
                                    Tick_pf = (parentOrder.getBuySell() == 10000) ? parentOrder.OrderStockData.Level1.getBid(parentOrder.getAccount()) : parentOrder.OrderStockData.Level1.getAsk(parentOrder.getAccount());
                                }
                                params_.SetPrice((double)this.Instrument.CaclulateTicks(Utils.NaNToDefault(Tick_pf, 0d), (decimal)Utils.NaNToDefault(AdvancedChartTradingOperationValues.Price, 0d), true));
                            }
                            else
                            {
                                params_.SetPrice(AdvancedChartTradingOperationValues.Price);
                                if (parentOrder.HasStopLossLimit)
                                {
                                    // Keeps the stop-loss order's distance from its entry.
                                    // Example: stop-loss price 95, entry 96, new price 100 gives
                                    // stop price 95 + (100 − 96) = 99.
                                    params_.SetStopPrice(parentOrder.getStopLossOrder().Price + (params_.GetPrice() - parentOrder.getStopLossOrder().getEntryPrice()));
                                }
                                else if (Utils.AutoStopLimit)
                                {
                                    // An automatic stop-limit stop price is added only when there
                                    // is no stop-loss order or its type code is 10034.
                                    if (parentOrder.getStopLossOrder() == null || parentOrder.getStopLossOrder().getOrderType() == 10034)
                                    {
                                        // The offset is negated for side code 10000 and applied to
                                        // the new chart price, not to the old one.
                                        int lssp_pf = Utils.StopLimitOffsetTicks;
                                        if (parentOrder.getBuySell() == 10000)
                                            lssp_pf = -lssp_pf;
                                        params_.SetStopPrice((double)this.Instrument.CalculatePrice(AdvancedChartTradingOperationValues.Price, (decimal)lssp_pf, false));
                                    }
                                }
                            }
                            // The tick flag and price mode are set for both the tick and the
                            // absolute sub-paths.
                            params_.SetInTicks(AdvancedChartTradingOperationValues.InTicks);
                            params_.SetModifyMode(ModifyMode.Price);
                        }
                        else if (AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE_LIMIT || AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE_LIMIT_BY_PRICE)
                        {
                            // Limit moves change only the limit price field.
                            params_.SetLimitPrice(AdvancedChartTradingOperationValues.Price);
                            params_.SetModifyMode(ModifyMode.LimitPrice);
                        }
                        else if (AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE_STOP_LIMIT)
                        {
                            // The stop-limit move keeps the stop-loss order's entry as the price
                            // and uses the chart price as the stop; a stop-loss order must exist
                            // here.
                            params_.SetPrice(parentOrder.getStopLossOrder().getEntryPrice());
                            params_.SetStopPrice(AdvancedChartTradingOperationValues.Price);
                            params_.SetModifyMode(ModifyMode.Price);
                        }
                    }
                    else
                    {
                        // Relative targets are used when there is no take profit and either no
                        // stop loss or a tick-mode stop loss (and ticks are the default), when an
                        // existing take profit or stop loss is in Relative mode, or when the order
                        // type code is 10034.
                        bool relative = double.IsNaN(parentOrder.getTakeProfitPrice()) && ((double.IsNaN(parentOrder.getStopLossPrice()) || parentOrder.getStopLossMode() == IOrderEntryView.OffsetMode.Ticks) && Utils.UseTicksByDefault())
                            || !double.IsNaN(parentOrder.getTakeProfitPrice()) && parentOrder.getTakeProfitMode() == IOrderEntryView.OffsetMode.Relative
                            || !double.IsNaN(parentOrder.getStopLossPrice()) && parentOrder.getStopLossMode() == IOrderEntryView.OffsetMode.Relative
                            || parentOrder.getOrderType() == 10034;
                        // These are defaults: the chart price seeds both targets, and each branch
                        // below copies back the targets it must leave untouched.
                        double stopLoss = AdvancedChartTradingOperationValues.Price;
                        IOrderEntryView.OffsetMode stopLossMode = AdvancedChartTradingOperationValues.InTicks ? IOrderEntryView.OffsetMode.Ticks : relative ? IOrderEntryView.OffsetMode.Relative : IOrderEntryView.OffsetMode.Absolute;
                        double takeProfit = AdvancedChartTradingOperationValues.Price;
                        IOrderEntryView.OffsetMode takeProfitMode = relative ? IOrderEntryView.OffsetMode.Relative : IOrderEntryView.OffsetMode.Absolute;
                        // In tick mode the stop-loss limit starts as NaN; otherwise it starts from
                        // the order's current value.
                        double stopLossLimit = AdvancedChartTradingOperationValues.InTicks ? Double.NaN : parentOrder.getStopLossLimitPrice();
                        if (AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE || AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE_BY_PRICE)
                        {
                            if (AdvancedChartTradingOperationValues.InTicks)
                            {
                                // In tick mode the chart value is negated before conversion, so
                                // the stop-loss is stored as a tick distance from the order price.
                                stopLoss = (double)this.Instrument.CaclulateTicks(parentOrder.Price, -(decimal)AdvancedChartTradingOperationValues.Price, true);
                                stopLossLimit = Double.NaN;
                            }
                            else
                            {
                                // A stop-loss limit is computed when one already exists, or when
                                // AutoStopLimit is on and the stop loss is absent or in tick mode.
                                bool calc_stop = parentOrder.HasStopLossLimit || Utils.AutoStopLimit && (double.IsNaN(parentOrder.getStopLossPrice()) || parentOrder.getStopLossMode() == IOrderEntryView.OffsetMode.Ticks);
                                if (relative)
                                {
                                    // The price difference becomes ticks. Example: order price 100
                                    // and chart price 101.5 pass a difference of 1.5 to
                                    // CaclulateTicks.
                                    stopLoss = (double)this.Instrument.CaclulateTicks(parentOrder.Price, (decimal)AdvancedChartTradingOperationValues.Price - (decimal)parentOrder.Price, true);
                                    // A new relative limit is the plain offset in ticks; an
                                    // existing limit keeps the value set before this branch.
                                    if (calc_stop && !parentOrder.HasStopLossLimit)
                                        stopLossLimit = Utils.StopLimitOffsetTicks;
                                }
                                else
                                {
                                    stopLoss = AdvancedChartTradingOperationValues.Price;
                                    if (calc_stop)
                                    {
                                        if (!parentOrder.HasStopLossLimit)
                                        {
                                            // For a new absolute limit the offset is negated for
                                            // side code 10000 and applied to the new stop price.
                                            int lssp_pf = (parentOrder.getBuySell() == 10000) ? -Utils.StopLimitOffsetTicks : Utils.StopLimitOffsetTicks;
                                            stopLossLimit = (double)this.Instrument.CalculatePrice(stopLoss, (decimal)lssp_pf, false);
                                        }
                                        else
                                        {
                                            // An existing limit moves by the same amount as the
                                            // stop. Example: limit 94, old stop 95, new stop 97
                                            // gives 96.
                                            stopLossLimit = parentOrder.getStopLossLimitPrice() + (stopLoss - parentOrder.getStopLossPrice());
                                        }
                                    }
                                }
                            }
                            // Moving the stop leaves the take profit and its mode as they are.
                            takeProfit = parentOrder.getTakeProfitPrice();
                            takeProfitMode = parentOrder.getTakeProfitMode();
                        }
                        else if (AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE_LIMIT || AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE_LIMIT_BY_PRICE)
                        {
                            // Moving the limit keeps the stop loss; the take profit becomes a tick
                            // distance when relative, otherwise the chart price, with the mode
                            // chosen above.
                            stopLoss = parentOrder.getStopLossPrice();
                            stopLossMode = parentOrder.getStopLossMode();
                            takeProfit = relative ? (double)this.Instrument.CaclulateTicks(parentOrder.Price, (decimal)AdvancedChartTradingOperationValues.Price - (decimal)parentOrder.Price, true) : AdvancedChartTradingOperationValues.Price;
                        }
                        else if (AdvancedChartTradingOperation == ChartOperation.TRADING_MOVE_STOP_LIMIT)
                        {
                            // The stop-limit move keeps both main targets and changes only the
                            // stop-loss limit.
                            stopLoss = parentOrder.getStopLossPrice();
                            stopLossMode = parentOrder.getStopLossMode();
                            takeProfit = parentOrder.getTakeProfitPrice();
                            takeProfitMode = parentOrder.getTakeProfitMode();
                            if (relative)
                            {
                                // The change is measured from the order's stop-limit reference
                                // price; a difference of zero triggers neither sign flip below.
                                decimal increaseOrDecrease = (decimal)AdvancedChartTradingOperationValues.Price - (decimal)parentOrder.getStopLimitReferencePrice();
                                stopLossLimit = (double)this.Instrument.CaclulateTicks(parentOrder.getStopLimitReferencePrice(), increaseOrDecrease, true);
                                if (increaseOrDecrease > 0 && parentOrder.getBuySell() == 10000)
                                {
                                    //Negative ticks if increasing and is buy order.
                                    stopLossLimit = -stopLossLimit;
                                }
                                else if (increaseOrDecrease < 0 && parentOrder.getBuySell() == 10001)
                                {
                                    //Negative ticks if decreasing and is sell order.
                                    stopLossLimit = -stopLossLimit;
                                }
                            }
                            else
                            {
                                // In absolute mode the chart price becomes the stop-loss limit
                                // directly.
                                stopLossLimit = AdvancedChartTradingOperationValues.Price;
                            }
                        }
                        // All five target fields are sent together, which is why the branches
                        // above carry unchanged values over instead of leaving them out.
                        params_.PriceTargets = new PriceTargetValues() { StopLossMode = stopLossMode, StopLoss = stopLoss, StopLossLimit = stopLossLimit, TakeProfitMode = takeProfitMode, TakeProfit = takeProfit };
                    }
                    // OnCompleted runs whether the modification succeeded or not; the result is
                    // checked only afterwards.
                    String modifyOrderTransId = await params_.SendAsync();
                    AdvancedChartTradingOperationValues.OnCompleted?.Invoke();
                    // Failure is detected by the "<error code" substring in the returned
                    // transaction string, and OnError fires only if one was supplied.
                    if (modifyOrderTransId.IndexOf("<error code") != -1 && AdvancedChartTradingOperationValues.OnError != null)
                        AdvancedChartTradingOperationValues.OnError.Invoke();
                    break;
                case ChartOperation.TRADING_CANCEL_STOP_LOSS:
                    // For positions, or when the session is not enabled, a confirmation path with
                    // code 2 cancels the stop loss; otherwise a modification clears both stop
                    // values to NaN and keeps the take profit.
                    if (parentOrder is IPosition || !dataProvider.Session.IsEnabled())
                    {
                        ModifyOrderScreen.ConfirmAndCancelPosition(parentOrder, 2, PlacedFrom.CHART);
                        break;
                    }
                    await new ModifyRequestData(parentOrder, PlacedFrom.CHART)
                    {
                        PriceTargets = new PriceTargetValues() { StopLoss = Double.NaN, StopLossLimit = Double.NaN, StopLossMode = parentOrder.getStopLossMode(), TakeProfit = parentOrder.getTakeProfitPrice(), TakeProfitMode = parentOrder.getTakeProfitMode() }
                    }.SendAsync();
                    break;
                case ChartOperation.TRADING_CANCEL_TAKE_PROFIT:
                    // Mirror of the stop-loss case: code 3 on the confirmation path; otherwise the
                    // take profit is cleared and the stop-loss values are kept.
                    if (parentOrder is IPosition || !dataProvider.Session.IsEnabled())
                    {
                        ModifyOrderScreen.ConfirmAndCancelPosition(parentOrder, 3, PlacedFrom.CHART);
                        break;
                    }
                    await new ModifyRequestData(parentOrder, PlacedFrom.CHART)
                    {
                        PriceTargets = new PriceTargetValues() { StopLoss = parentOrder.getStopLossPrice(), StopLossLimit = parentOrder.getStopLossLimitPrice(), StopLossMode = parentOrder.getStopLossMode(), TakeProfit = Double.NaN, TakeProfitMode = parentOrder.getTakeProfitMode() }
                    }.SendAsync();
                    break;
                case ChartOperation.TRADING_CLOSE_WITH_STOP:
                    // Only positions that have a stop-loss order are closed here; anything else
                    // returns silently.
                    IPosition position = parentOrder as IPosition;
                    if (position == null || ((Order)position).getStopLossOrder() == null)
                        return;
                    await PositionsPanel.ClosePositionAsync(position, PlacedFrom.CHART);
                    break;
                case ChartOperation.TRADING_VISIUAL_TRADING:
                    // Visual trading is delegated entirely to the chart control with the same
                    // values.
                    chartControl.VisualTrading(parentOrder, ChartOperation.TRADING_VISIUAL_TRADING, AdvancedChartTradingOperationValues);
                    break;
                case ChartOperation.RESET_MIN_MAX:
                    // The chart price is nudged 30 pixels through the scale, with the direction
                    // set by whether it lies below the current maximum. Both bounds then shift by
                    // the same span, so the range width is kept.
                    double distance = chartView.Graph.MaxPrice;
                    double distanceBot = chartView.Graph.MinPrice;
                    double newP = AdvancedChartTradingOperationValues.Price;
                    if (newP < distance)
                    {
                        newP = chartView.Graph.Scale.ToPrice(chartView.Graph.Scale.ToPixel(newP) + 30d);
                    }
                    else
                    {
                        newP = chartView.Graph.Scale.ToPrice(chartView.Graph.Scale.ToPixel(newP) - 30d);
                    }
                    // Example with max 110 and min 100: a nudged price of 105 gives span −5 and
                    // range 95..105; a price of 112 gives span 12 and range 112..122.
                    double localSpan = newP <= distance && newP >= distanceBot ? newP - distance : newP - distanceBot;
                    // Auto scaling is switched off first so the manual range set next is not
                    // recalculated.
                    chartView.Graph.AutoScale = false;

                    chartView.Graph.SetMinMaxScale(distanceBot + localSpan, distance + localSpan, (ScaleOptions)null, true);
                    break;
                default:
                    break;
            }
        }
    }
}
