/*
 * Turns scalper actions into order requests: it opens buy or sell orders, adds to or reduces the
 * selected position, cancels or closes orders, and moves the stop-loss, take-profit and
 * trailing-stop prices of the working order. The four scalp submit methods share one path. They
 * return when trading is disabled, then take the level amount, or the selected position's amount
 * when useSelectedAmount is set. Next they derive an order type and price from their trading
 * model, check the position limit, tag the shared orderProcessor with the panel origin and call
 * PlaceOrder. Manual mode turns those four into market orders at price 0. The embedded order panel
 * built here sends amount, offsets, quick OCO and product type back through ReadSettingsFromPanel,
 * which is registered as its refresh handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using AppSettings;
using Calendar;
using CoreTypes;
using Dispatch;
using Localization;
using OrderEntry2;
using Orders2;
using Panels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element.Scalper;
using com.TalnoNor.Trading.util;

namespace App.Scalper
{
    public partial class ScalperControl : Control, IScalperHost, IQuoteListener, IThemeable, ILotDisplay
    {
        /// <summary>
        /// Order type and side codes passed to PlaceOrder, GetPriceForAmount and
        /// CheckPositionLimit; SideBuy is also compared with Order.GetBuySell() to decide the
        /// direction of add and reduce orders.
        /// </summary>
        private const int OrderTypeLimit = 10030;
        private const int OrderTypeMarket = 10031;
        private const int SideBuy = 10000;
        private const int SideSell = 10001;

        /// <summary>
        /// Prices an amount from the pair quote of the current instrument and account. A buy uses
        /// the pair's high-bid calculator and any other side uses the low-ask calculator. It
        /// returns 0 when there is no instrument, no pair quote, no calculator, or an exception,
        /// which is reported first, so callers get price 0 instead of an error.
        /// </summary>
        private double GetPriceForAmount(double amount, int buysell)
        {
            try
            {
                if (instrument == null)
                {
                    return 0;
                }
                MarketPairQuote converter = ProductLookup.FindPairQuote(CurrentInstrument, CurrentAccount);
                if (converter == null)
                {
                    return 0;
                }
                // Any side value other than SideBuy, including SideSell, selects the low-ask
                // calculator.
                IQuoteCalculator calculator = buysell == SideBuy ? converter.HighBidQuoteCalculator : converter.LowAskQuoteCalculator;
                return calculator != null ? calculator.CalculateQuote(amount, instrument) : 0;
            }
            catch (Exception ex)
            {
                // Failures are reported through Utils.HandleException and turned into price 0
                // rather than being rethrown.
                Utils.HandleException(ex);
                return 0;
            }
        }

        #region Order Scalper Events
        /// <summary>
        /// submit buy order
        /// </summary>
        public void SubmitBuyScalp()
        {
            // Returns before any price or limit work when trading is disabled.
            if (IsTradingEnabled == false) return;
            int scalperPriceType = OrderTypeMarket;
            double price = 0;
            int buySell = SideBuy;

            // check volume
            double amount = CurrentLevel.Amount;
            // When a position is selected and useSelectedAmount is set, the order copies that
            // position's amount instead of the level amount; the cast requires the selection to be
            // an Order.
            if (selectedPosition != null && useSelectedAmount)
                amount = ((Order)selectedPosition).Amount;

            ScalperTradingModel tradingModel = buyTradingModel;

            // check scalper mode types
            // market order
            if (IsManualMode == true || tradingModel.ScalperTradingModelType == ScalperTradingModelType.MARKET)
            {
                // Manual mode takes this branch whatever the model type, so a manual click always
                // sends a market order with price 0.
                scalperPriceType = OrderTypeMarket;
                price = 0;
            }
            // limit price
            else if (tradingModel.ScalperTradingModelType == ScalperTradingModelType.LIMIT)
            {
                scalperPriceType = OrderTypeLimit;
                if (instrument != null)
                {
                    // The limit price is the level reference from GetLevelOffsetLimit shifted by
                    // the negated LimitOffset; with LimitOffset 5 the shift passed is -5, the
                    // opposite sign to the +5 that SubmitSellScalp passes.
                    price = (double)instrument.CalculatePrice(GetLevelOffsetLimit(tradingModel), (decimal)(-tradingModel.LimitOffset), true);
                }
                else
                {
                    // Without an instrument the limit order is still built, with price 0.
                    price = 0;
                }
            }
            // fixed value
            else if (tradingModel.ScalperTradingModelType == ScalperTradingModelType.FIXED_VALUE)
            {
                scalperPriceType = OrderTypeLimit;
                // The fixed-value price comes from the pair-quote calculator for the model's
                // Volume, not for the order amount, and is 0 when no quote or calculator is found.
                price = GetPriceForAmount(tradingModel.Volume, buySell);
            }

            // The position-limit check runs after pricing and before anything is sent; when it
            // fails the click returns without placing an order.
            if (!CheckPositionLimit(amount, buySell))
            {
                return;
            }

            // The origin is set on the shared orderProcessor immediately before PlaceOrder, so the
            // order is tagged as coming from the DOM panel scalper or the standalone scalper
            // according to isDomPanelMode.
            orderProcessor.SetPlacedFrom(isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
            // Duration and expiry are derived from the chosen order type, so market and limit
            // orders can get different defaults; the remaining arguments are fixed values that
            // every scalp method passes unchanged.
            PlaceOrder(orderProcessor, instrument, account, scalperPriceType, price,
                buySell, amount, Utils.GetDefaultDuration(scalperPriceType, instrument), SelectedProductType, 0, false, false, 0, null, false, 0, Utils.GetDefaultExpireTime(scalperPriceType, Utils.ExpireDays, Utils.ExpireHours, Utils.ExpireMinutes, instrument), false, 0, 0, true);
        }

        /// <summary>
        /// submit sell order
        /// </summary>
        public void SubmitSellScalp()
        {
            if (IsTradingEnabled == false) return;
            int scalperPriceType = OrderTypeMarket;
            double price = 0;
            // Same path as SubmitBuyScalp, but with the sell model, the sell side code and the
            // opposite limit offset sign.
            int buySell = SideSell;

            // check volume
            double amount = CurrentLevel.Amount;
            if (selectedPosition != null && useSelectedAmount)
                amount = ((Order)selectedPosition).Amount;

            ScalperTradingModel tradingModel = sellTradingModel;

            // check scalper mode types
            // market order
            if (IsManualMode == true || tradingModel.ScalperTradingModelType == ScalperTradingModelType.MARKET)
            {
                scalperPriceType = OrderTypeMarket;
                price = 0;
            }
            // limit price
            else if (tradingModel.ScalperTradingModelType == ScalperTradingModelType.LIMIT)
            {
                scalperPriceType = OrderTypeLimit;
                if (instrument != null)
                {
                    // The sell limit passes +LimitOffset, mirroring the buy side; an offset of 3
                    // gives +3 here and -3 in SubmitBuyScalp.
                    price = (double)instrument.CalculatePrice(GetLevelOffsetLimit(tradingModel), (decimal)tradingModel.LimitOffset, true);
                }
                else
                {
                    price = 0;
                }
            }
            // fixed value
            else if (tradingModel.ScalperTradingModelType == ScalperTradingModelType.FIXED_VALUE)
            {
                scalperPriceType = OrderTypeLimit;
                // GetPriceForAmount with SideSell selects the low-ask calculator.
                price = GetPriceForAmount(tradingModel.Volume, buySell);
            }

            if (!CheckPositionLimit(amount, buySell))
            {
                return;
            }

            orderProcessor.SetPlacedFrom(isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
            PlaceOrder(orderProcessor, instrument, account, scalperPriceType, price,
                buySell, amount, Utils.GetDefaultDuration(scalperPriceType, instrument), SelectedProductType, 0, false, false, 0, null, false, 0, Utils.GetDefaultExpireTime(scalperPriceType, Utils.ExpireDays, Utils.ExpireHours, Utils.ExpireMinutes, instrument), false, 0, 0, true);
        }

        /// <summary>
        /// add to the selected position on its own side
        /// </summary>
        public void ReplaceOrderBuySide()
        {
            if (IsTradingEnabled == false) return;
            // Adding requires a selected position, because the new order reuses that position's
            // side to enlarge it.
            if (selectedPosition == null) return;

            int scalperPriceType = OrderTypeMarket;
            double price = 0;
            int buySell = ((Order)selectedPosition).GetBuySell();

            // check volume
            double amount = CurrentLevel.AddAmount;
            // AddAmount is the default, replaced by the selected position's full amount when
            // useSelectedAmount is set.
            if (selectedPosition != null && useSelectedAmount)
                amount = ((Order)selectedPosition).Amount;
            // The add model is separate from the buy and sell models, so its type and offset can
            // differ from plain scalp clicks.
            ScalperTradingModel tradingModel = addTradingModel;

            // check scalper mode types
            // market order
            if (IsManualMode == true || tradingModel.ScalperTradingModelType == ScalperTradingModelType.MARKET)
            {
                scalperPriceType = OrderTypeMarket;
                price = 0;
            }
            // limit price
            else if (tradingModel.ScalperTradingModelType == ScalperTradingModelType.LIMIT)
            {
                scalperPriceType = OrderTypeLimit;
                if (buySell == SideBuy)
                {
                    // ScalperOrderType is set on addTradingModel before GetLevelOffsetLimit
                    // receives the model, so that call sees the side of the position; the value
                    // stays on the model after this method returns.
                    tradingModel.ScalperOrderType = ScalperOrderType.BUY_LIMIT;
                }
                else
                {
                    tradingModel.ScalperOrderType = ScalperOrderType.SELL_LIMIT;
                }
                // The shift is -LimitOffset for a buy position and +LimitOffset for a sell one;
                // with LimitOffset 4 a buy gives -4 and a sell gives -4 * -1 = +4, the same signs
                // as SubmitBuyScalp and SubmitSellScalp.
                price = (double)instrument.CalculatePrice(GetLevelOffsetLimit(tradingModel), (decimal)(-tradingModel.LimitOffset * (buySell == SideBuy ? 1 : -1)), true);
            }
            // fixed value
            else if (tradingModel.ScalperTradingModelType == ScalperTradingModelType.FIXED_VALUE)
            {
                scalperPriceType = OrderTypeLimit;
                // The fixed-value price is looked up for the side of the position, so it uses the
                // same calculator choice as a plain scalp on that side.
                price = GetPriceForAmount(tradingModel.Volume, buySell);
            }

            if (!CheckPositionLimit(amount, buySell))
            {
                return;
            }

            orderProcessor.SetPlacedFrom(isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
            PlaceOrder(orderProcessor, instrument, account, scalperPriceType, price,
                buySell, amount, Utils.GetDefaultDuration(scalperPriceType, instrument), SelectedProductType, 0, false, false, 0, null, false, 0, Utils.GetDefaultExpireTime(scalperPriceType, Utils.ExpireDays, Utils.ExpireHours, Utils.ExpireMinutes, instrument), false, 0, 0, true);
        }

        /// <summary>
        /// reduce the selected position from the opposite side
        /// </summary>
        public void ReplaceOrderSellSide()
        {
            if (IsTradingEnabled == false) return;
            if (selectedPosition == null) return;

            int scalperPriceType = OrderTypeMarket;
            double price = 0;
            // The order goes on the side opposite the position: a buy position (SideBuy) gives
            // SideSell, and any other side gives SideBuy.
            int buySell = ((Order)selectedPosition).GetBuySell() == SideBuy ? SideSell : SideBuy;

            // check volume
            double amount = CurrentLevel.ReduceAmount;
            // ReduceAmount is capped at the position's size, so 5 against a position of 3 sends 3;
            // useSelectedAmount then replaces it with the full position amount.
            if (amount > ((Order)selectedPosition).Amount)
                amount = ((Order)selectedPosition).Amount;
            if (selectedPosition != null && useSelectedAmount)
                amount = ((Order)selectedPosition).Amount;

            // The reduce model is used for these opposite-side orders, independent of the add, buy
            // and sell models.
            ScalperTradingModel tradingModel = reduceTradingModel;

            // check scalper mode types
            // market order
            if (IsManualMode == true || tradingModel.ScalperTradingModelType == ScalperTradingModelType.MARKET)
            {
                scalperPriceType = OrderTypeMarket;
                price = 0;
            }
            // limit price
            else if (tradingModel.ScalperTradingModelType == ScalperTradingModelType.LIMIT)
            {
                scalperPriceType = OrderTypeLimit;
                if (buySell == SideBuy)
                {
                    tradingModel.ScalperOrderType = ScalperOrderType.BUY_LIMIT;
                }
                else
                {
                    tradingModel.ScalperOrderType = ScalperOrderType.SELL_LIMIT;
                }
                scalperPriceType = OrderTypeLimit;
                // The shift is LimitOffset * -1 when reducing with a buy and * +1 when reducing
                // with a sell; with LimitOffset 2 that gives -2 or +2, the same signs as the other
                // limit paths.
                price = (double)instrument.CalculatePrice(GetLevelOffsetLimit(tradingModel), (decimal)(tradingModel.LimitOffset * (buySell == SideBuy ? -1 : 1)), true);
            }
            // fixed value
            else if (tradingModel.ScalperTradingModelType == ScalperTradingModelType.FIXED_VALUE)
            {
                scalperPriceType = OrderTypeLimit;
                price = GetPriceForAmount(tradingModel.Volume, buySell);
            }

            if (!CheckPositionLimit(amount, buySell))
            {
                return;
            }

            orderProcessor.SetPlacedFrom(isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
            PlaceOrder(orderProcessor, instrument, account, scalperPriceType, price,
                buySell, amount, Utils.GetDefaultDuration(scalperPriceType, instrument), SelectedProductType, 0, false, false, 0, null, false, 0, Utils.GetDefaultExpireTime(scalperPriceType, Utils.ExpireDays, Utils.ExpireHours, Utils.ExpireMinutes, instrument), false, 0, 0, true);
        }

        /// <summary>
        /// request cancel
        /// </summary>
        public void RequestCancel()
        {
            // No order request is sent here; the method only raises cancelRequested and marks the
            // level state's CancelPending.
            cancelRequested = true;
            levelState.CancelPending = true;
        }
        #endregion

        /// <summary>
        /// cancel the selected order
        /// </summary>
        public void CancelOrder()
        {
            try
            {
                if (IsTradingEnabled == false) return;

                // The position-limit check with amount 0 gates even a cancel; when it fails
                // nothing is cancelled.
                if (!CheckPositionLimit(0, SideBuy))
                    return;

                // The field is copied into a local before the null check, so the same object is
                // both tested and cast.
                IPosition selection = selectedPosition;
                // check if selection is not null
                if (selection != null)
                {
                    // The selection is cast to Order and sent as a one-item list, tagged with the
                    // panel origin.
                    AccountQueries.CancelOrders(new List<Order> { (Order)selection }, isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported through Utils.HandleException and not rethrown, so a
                // failed cancel leaves the control usable.
                Utils.HandleException(ex);
            }
        }

        /// <summary>
        /// close selected and cancel all open orders
        /// </summary>
        public void CancelAllOrders()
        {
            if (IsTradingEnabled == false) return;

            // Closes the selected position first, then cancels the account's grouped deals and
            // orders; both callees repeat the trading and limit checks themselves.
            CancelOrderOnServer();
            CancelOpenOrdersForAccount();
        }

        /// <summary>
        /// close selected
        /// </summary>
        public void CancelOrderOnServer()
        {
            try
            {
                if (IsTradingEnabled == false) return;

                if (!CheckPositionLimit(0, SideBuy))
                    return;

                IPosition selection = selectedPosition;
                if (selection != null)
                {
                    // This closes the selected position through the close-positions view, passing
                    // false as its first flag and a one-item ArrayList, and does not cancel a
                    // pending order.
                    CloseAllPositionsView.ClosePositions(false, new ArrayList() { selection }, isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
                }
            }
            catch (Exception ex)
            {
                Utils.HandleException(ex);
            }
        }

        /// <summary>
        /// close all
        /// </summary>
        public void CancelOpenOrdersForAccount()
        {
            try
            {
                if (IsTradingEnabled == false) return;

                if (!CheckPositionLimit(0, SideBuy))
                    return;

                List<string> dealsAndOrders = new List<string>();

                // Groups the account's items for the current instrument and product type, using
                // GetOrderPrice as the price source and -1 and null for the remaining arguments.
                List<Selection> selections = GroupOrders(account, instrument, GetOrderPrice, -1, null, SelectedProductType);

                // Deal ids and order ids from every selection are flattened into one list, deals
                // before orders within each selection; both are read as DataCacheBusinessObject
                // ids.
                for (int i = 0; i < selections.Count; i++)
                {
                    for (int j = 0; j < selections[i].deals.Count; j++)
                    {
                        dealsAndOrders.Add(((DataCacheBusinessObject)selections[i].deals[j]).Id);
                    }
                    for (int j = 0; j < selections[i].orders.Count; j++)
                    {
                        dealsAndOrders.Add(((DataCacheBusinessObject)selections[i].orders[j]).Id);
                    }
                }

                // When nothing was grouped no request is made; otherwise a single CancelItems call
                // carries every id and reports back through HandleCancelResult.
                if (dealsAndOrders.Count > 0)
                {
                    AppContext2.AppContext.CurrentUser().Session.DCache.GetOrderService().CancelItems(dealsAndOrders, HandleCancelResult, null, isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
                }
            }
            catch (Exception ex)
            {
                Utils.HandleException(ex);
            }
        }

        /// <summary>
        /// Result callback for the bulk cancel. When called off the UI thread, it reposts itself
        /// with BeginInvoke and returns, so only the UI-thread pass shows anything. Only messages
        /// containing the lowercase text "error" are shown, matched case-sensitively. Null results,
        /// empty messages and exceptions are all ignored.
        /// </summary>
        private void HandleCancelResult(CallbackArgs result)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new ResultCallback(HandleCancelResult), new object[] { result });
                }
                else
                {
                    if (result != null && !string.IsNullOrEmpty(result.Message))
                    {
                        if (result.Message.IndexOf("error") != -1)
                        {
                            Utils.ShowMessage(result.Message, "");
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// set stoploss on the working order
        /// </summary>
        public void ShiftStopLossPrice()
        {
            // Stop-loss shifting needs a listed working order and a passing limit check; otherwise
            // the order is left as it is.
            if (IsWorkingOrderListed() == false)
                return;

            if (!CheckPositionLimit(0, SideBuy))
                return;

            IPosition selection = FindWorkingOrder;
            // The stop moves from the open price by stopLossOffset, minus for a buy and plus for a
            // sell, truncated to int; an offset of 12.7 on a buy gives (int)(-12.7) = -12.
            if (selection != null)
            {
                // get new stoploss price according to the scalper delta settings (offset => stopLOSSdelta * point)
                double price = (double)((Order)selection).Instrument.CalculatePrice(selection.GetOpenPrice(), (int)((((Order)selection).GetBuySell() == SideBuy ? -1 : 1) * stopLossOffset), true);
                // Sends the modified price with the flag false, while ClosePositionAtLastQuote
                // passes true for the trailing stop.
                SubmitModifiedOrder((Order)selection, price, false, isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
            }
        }

        /// <summary>
        /// set takeprofit on the working order
        /// </summary>
        public void ShiftTakeProfitPrice()
        {
            if (IsWorkingOrderListed() == false)
                return;

            if (!CheckPositionLimit(0, SideBuy))
                return;

            IPosition selection = FindWorkingOrder;
            // Take-profit uses the opposite sign to the stop: plus takeProfitOffset for a buy and
            // minus for a sell, also truncated to int, so 8.9 on a sell gives -8.
            if (selection != null)
            {
                // get new tp price according to the scalper delta settings (offset => takeprofitdelta * point)
                // decrease or increase for Buy and Sell
                double price = (double)((Order)selection).Instrument.CalculatePrice(selection.GetOpenPrice(), (int)((((Order)selection).GetBuySell() == SideBuy ? 1 : -1) * takeProfitOffset), true);
                SubmitModifiedOrder((Order)selection, price, false, isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
            }
        }

        /// <summary>
        /// set trailing stop on the working order
        /// </summary>
        public void ClosePositionAtLastQuote()
        {
            // Only the position-limit check gates this method; it does not call
            // IsWorkingOrderListed or test IsTradingEnabled.
            if (!CheckPositionLimit(0, SideBuy))
            {
                return;
            }
            IPosition selection = FindWorkingOrder;
            // The working order, its instrument and that instrument's LastQuote must all be
            // present; otherwise nothing is sent.
            if (selection != null && ((Order)selection).Instrument != null && ((Order)selection).Instrument.LastQuote != null)
            {
                // get new tsl price according to the selection price and point delta
                double price = (double)Utils.CalculateTrailingStopPrice(((Order)selection).Instrument, ((Order)selection).GetInstrumentId(), ((Order)selection).GetBuySell(), (decimal)trailingStopOffset, false, false);
                // The trailing-stop price is submitted with the flag true, unlike the plain
                // stop-loss and take-profit shifts.
                SubmitModifiedOrder((Order)selection, price, true, isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
            }
        }
        #region Take Profit Scalper Events
        /// <summary>
        /// submit sell limit order
        /// </summary>
        public void SubmitTakeProfitSell()
        {
            if (IsTradingEnabled == false) return;

            // get volume to open
            double amount = CurrentLevel.Amount;
            // The take-profit orders use the level amount, or the selected position's amount when
            // useSelectedAmount is set.
            if (selectedPosition != null && useSelectedAmount)
                amount = ((Order)selectedPosition).Amount;

            // Here the limit is checked with the amount that is sent.
            if (!CheckPositionLimit(amount, SideSell))
                return;

            orderProcessor.SetPlacedFrom(isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
            // Sends a sell limit at the stored sellLimitPrice, with Utils.DefaultDuration and a
            // null expiry instead of the type-derived defaults of the scalp methods.
            PlaceOrder(orderProcessor, instrument, account, OrderTypeLimit, sellLimitPrice,
                SideSell, amount, Utils.DefaultDuration, SelectedProductType, 0, false, false, 0, null, false, 0, null, false, 0, 0, true);
        }

        /// <summary>
        /// submit buy limit order
        /// </summary>
        public void SubmitTakeProfitBuy()
        {
            if (IsTradingEnabled == false) return;

            // get volume to open
            double amount = CurrentLevel.Amount;
            if (!CheckPositionLimit(amount, SideBuy))
                return;

            if (selectedPosition != null && useSelectedAmount)
                amount = ((Order)selectedPosition).Amount;

            orderProcessor.SetPlacedFrom(isDomPanelMode ? PlacedFrom.DOM_PANEL_SCALPER : PlacedFrom.X_TRADER_SCALPER);
            // Sends a buy limit at the stored buyLimitPrice, with the same fixed duration and null
            // expiry as the sell side.
            PlaceOrder(orderProcessor, instrument, account, OrderTypeLimit, buyLimitPrice,
                SideBuy, amount, Utils.DefaultDuration, SelectedProductType, 0, false, false, 0, null, false, 0, null, false, 0, 0, true);
        }
        #endregion

        #region property methods
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // While the application is read-only, assignments are ignored, so neither the flag
                // nor the cursor changes.
                if (AppState.ApplicationState.IsReadOnly() == true)
                    return;
                isEnabled = value;
                UpdateCursor();
            }
        }

        public bool IsManualMode
        {
            get
            {
                return isManualMode;
            }
            set
            {
                // The setter stores the value and calls UpdateCursor even when the value is
                // unchanged; the flags below follow the same pattern.
                isManualMode = value;
                UpdateCursor();
            }
        }

        public bool IsAutoRefresh
        {
            get
            {
                return isAutoRefresh;
            }
            set
            {
                isAutoRefresh = value;
                UpdateCursor();
            }
        }

        public bool IsPriceLocked
        {
            get
            {
                return isPriceLocked;
            }
            set
            {
                isPriceLocked = value;
                UpdateCursor();
            }
        }

        public bool IsQuickOcoEnabled
        {
            get
            {
                return isQuickOcoEnabled;
            }
            set
            {
                isQuickOcoEnabled = value;
                UpdateCursor();
            }
        }
        #endregion

        /// <summary>
        /// lost focus
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(EventArgs e)
        {
            // Clearing the flags through their properties calls UpdateCursor for each one; in
            // read-only state the IsEnabled assignment is dropped by its setter.
            IsEnabled = false;
            IsManualMode = false;
            IsAutoRefresh = false;

            // Quick OCO survives focus loss only in DOM panel mode.
            if (!isDomPanelMode)
                IsQuickOcoEnabled = false;

            // The selected-amount override is cleared, so the next scalp after refocusing uses the
            // level amounts again.
            useSelectedAmount = false;
            IsPriceLocked = false;

            base.OnLostFocus(e);
        }

        /// <summary>
        /// fill amount and focus the order panel
        /// </summary>
        public void RefreshPanel()
        {
            if (orderPanel != null)
                orderPanel.FillAmountAndFocus();
        }

        /// <summary>
        /// called on subwindow clicked
        /// </summary>
        /// <param name="buySell"></param>
        /// <param name="panel"></param>
        public void ShowOrderTicket(int buySell, PlacedFrom panel)
        {
            // Forwards to NewStyleOrderEntryPanel2.CancelNearestOrders for the current instrument
            // and account with the given side and origin; no ticket is opened here.
            NewStyleOrderEntryPanel2
                .CancelNearestOrders(CurrentInstrument, CurrentAccount, buySell, panel);
        }

        /// <summary>
        /// get placed control 
        /// </summary>
        /// <returns></returns>
        public Control CreateContentPanel()
        {
            // Switches the price grid to compact, right-aligned prices and marks the control as
            // not standalone before building the order panel.
            priceGrid.IsCompact = true;
            priceGrid.PriceAlignment = DataGridViewContentAlignment.MiddleRight;
            isStandalone = false;
            return BuildScalperPanel();
        }

        /// <summary>
        /// add placed form control
        /// </summary>
        /// <returns></returns>
        private Control BuildScalperPanel()
        {
            // sell buy controls
            orderPanel = new CompactOrderPanel(AppContext2.AppContext.CurrentUser().Session, AppContext2.AppContext.CurrentUser().GetOrderSettings());
            // The orderPanel field is replaced on every build, and the handlers below are attached
            // to the new instance; the panel is configured and populated before being docked into
            // its host.
            orderPanel.ShowTotals = false;
            orderPanel.IsEmbedded = true;
            orderPanel.Populate();
            orderPanel.Dock = DockStyle.Fill;

            AdvancedPanel panelHost = new AdvancedPanel();
            panelHost.Dock = System.Windows.Forms.DockStyle.Right;
            // The host is docked to the right at a fixed width of 126 pixels, with the order panel
            // filling it.
            panelHost.Width = 126;
            panelHost.Controls.Add(orderPanel);
            // attach order operations
            orderPanel.OnBeforeSubmitOrder += new BeforeSubmitOrderHandler(UpdateDurationAndExpiry);

            // add refresh handlers
            orderPanel.RefreshHandler = new RefreshCallback(ReadSettingsFromPanel);
            // Trading stays inactive after the panel is built until something else turns it on.
            IsTradingActive = false;

            return panelHost;
        }

        /// <summary>
        /// set default duration and expire time before submit
        /// </summary>
        /// <returns></returns>
        private void UpdateDurationAndExpiry(int OrderType)
        {
            // Registered as the panel's before-submit handler; in DOM panel mode, or before the
            // panel exists, the panel's duration and expiry are left unchanged.
            if (orderPanel != null && isDomPanelMode == false)
            {
                // set default valid time
                orderPanel.Duration = Utils.GetDefaultDuration(OrderType, instrument);
                orderPanel.ExpireTime = Utils.GetDefaultExpireTime(OrderType, Utils.ExpireDays, Utils.ExpireHours, Utils.ExpireMinutes, instrument);
            }
        }

        public void ReadSettingsFromPanel()
        {
            try
            {
                // Missing keys turn quick OCO, trailing stop and the SL/TP enable flags off, while
                // offsets are reloaded only for the enabled sides and otherwise keep their old
                // values. Any exception, such as a failed cast or conversion, is swallowed and
                // skips the rest of the update, including the redraw.
                Hashtable priceSettings = orderPanel.GetPrices();

                if (priceSettings.ContainsKey("quickOCO"))
                    IsQuickOcoEnabled = (bool)priceSettings["quickOCO"];
                else
                    IsQuickOcoEnabled = false;

                if (priceSettings.ContainsKey("trailingStop"))
                    useTrailingStop = (bool)priceSettings["trailingStop"];
                else
                    useTrailingStop = false;

                // IsBidEnabled follows the stop-loss switch and IsAskEnabled the take-profit
                // switch; each is false when its key is missing.
                IsBidEnabled = priceSettings.ContainsKey("slPrice_enabled") && (bool)priceSettings["slPrice_enabled"];
                IsAskEnabled = priceSettings.ContainsKey("tpPrice_enabled") && (bool)priceSettings["tpPrice_enabled"];

                // In DOM panel mode the raw panel values become the offsets directly; otherwise
                // Utils.CalculateOffset converts them using the order processor's offset types,
                // mode and price source.
                if (isDomPanelMode == true)
                {
                    if (IsBidEnabled)
                    {
                        stopLossOffset = Convert.ToDouble(priceSettings["slPrice"]);
                        // slLimitPrice is optional; without it stopLossLimitOffset becomes null
                        // instead of keeping an earlier value.
                        stopLossLimitOffset = priceSettings.ContainsKey("slLimitPrice") ? (double?)Convert.ToDouble(priceSettings["slLimitPrice"]) : null;
                    }

                    if (IsAskEnabled)
                        takeProfitOffset = Convert.ToDouble(priceSettings["tpPrice"]);

                    // instrument have allow fractional ticks and offset type is points
                    Instrument2 panelInstrument = orderPanel.GetInstrument();
                    // With fractional forex ticks and points mode, the offsets are multiplied by
                    // 10, so a panel stop-loss of 15 becomes 150 and a limit offset of 5 becomes
                    // 50.
                    if (panelInstrument != null && panelInstrument.AllowUseFractinalTicksForForex && Utils.OffsetMode == OffsetModeView.POINTS)
                    {
                        // Only the offsets reloaded above are multiplied, so each is scaled once.
                        if (IsBidEnabled)
                        {
                            stopLossOffset = stopLossOffset * 10;
                            if (stopLossLimitOffset.HasValue)
                                stopLossLimitOffset *= 10;
                        }
                        if (IsAskEnabled)
                            takeProfitOffset = takeProfitOffset * 10;
                    }
                }
                else
                {
                    // The first CalculateOffset argument is true for stop-loss and false for
                    // take-profit; both calls take the panel's instrument, account and processor
                    // settings.
                    if (IsBidEnabled)
                    {
                        // get new SL price
                        stopLossOffset = (double)Utils.CalculateOffset(true, (decimal)Convert.ToDouble(priceSettings["slPrice"]), orderPanel.GetInstrument(), orderPanel.GetAccount(), orderPanel.OrderProcessor.GetStopLossOffsetType(), orderPanel.OrderProcessor.GetTakeProfitOffsetType(), orderPanel.OrderProcessor.GetOffsetMode(), orderPanel.OrderProcessor.GetPriceSource(), true, false);
                    }

                    if (IsAskEnabled)
                    {
                        // get new TP price
                        takeProfitOffset = (double)Utils.CalculateOffset(false, (decimal)Convert.ToDouble(priceSettings["tpPrice"]), orderPanel.GetInstrument(), orderPanel.GetAccount(), orderPanel.OrderProcessor.GetStopLossOffsetType(), orderPanel.OrderProcessor.GetTakeProfitOffsetType(), orderPanel.OrderProcessor.GetOffsetMode(), orderPanel.OrderProcessor.GetPriceSource(), true, false);
                    }
                }

                if (priceSettings.ContainsKey("amount"))
                {
                    // The amount goes onto the current level, which the scalp and take-profit
                    // submits read as their default amount.
                    CurrentLevel.Amount = Convert.ToDouble(priceSettings["amount"]);
                }

                // Product type is read only when the scalper product-type feature is on; the cast
                // requires the table value to be a ScalperProductType.
                if (Utils.isScalperProductTypeEnable && priceSettings.ContainsKey("productType"))
                {
                    scalperProductType = (ScalperProductType)priceSettings["productType"];
                }

                // Colors and redraw run only when every step above completed without an exception.
                ApplyColorScheme();
                RequestRedraw();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Refreshes the dependent panel before switching the lot display; before the order panel
        /// has been built this does nothing.
        /// </summary>
        internal void UpdateLotDisplay(bool showLots)
        {
            if (orderPanel != null)
            {
                // refresh dependent controls
                orderPanel.RefreshDependentPanel();
                // call the update lots
                orderPanel.UpdateLots(showLots);
            }
        }
    }
}
