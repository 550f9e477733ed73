/*
 * Handles the trading side of the scalper control. A mouse click is hit-tested and, depending on
 * the clicked area and the active modes, it places a new order through the static PlaceOrder,
 * moves the current position's order, cancels orders at the clicked price, or flips a toggle or
 * volume level. PlaceOrder fills the reusable order processor field by field: instrument, account,
 * time in force, amount, side, type, prices and bracket offsets. It then checks the time in force,
 * sends the order and resets the placed-from source. Cancellation splits orders into plain ids and
 * SL/TP legs and queues each group on the thread pool. The properties combine stored flags with
 * account permissions, the global trading lock and bracket availability, and CheckPositionLimit
 * keeps the expected position within the maximum size.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.element;
using LorbeVik.Cache.Instruments;
using static System.Math;

namespace App.Scalper
{
    public partial class ScalperControl : Control, IRefreshable, IQuoteListener, IThemeable, ILocalizable
    {
        /// <summary>
        /// Order-type and side codes that are compared with and passed to the order processor and
        /// the permission checks; this file never interprets their values.
        /// </summary>
        private const int OrderTypeLimit = 10030;
        private const int OrderTypeMarket = 10031;
        private const int OrderTypeStopLimit = 10033;
        private const int OrderTypeStop = 10073;
        private const int OrderTypeOco = 10076;
        private const int SideBuy = 10000;
        private const int SideSell = 10001;

        #region scalper base mechanics
        // base mouse handler
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Base handling runs first, so MouseClick subscribers are notified even when a branch
            // below returns early.
            base.OnMouseClick(e);

            // The hit test turns the pixel into an area kind and a price, and every branch below
            // keys on these two values.
            HitTestResult info = HitTest(e.X, e.Y);

            // The permission service takes a list, so the current account is wrapped in a
            // one-element list. The order-placing branch is entered when that account may place a
            // limit, a market or a stop order for the selected product type.
            var accs = new List<Account>();
            accs.Add(CurrentAccount);

            // check if account have permissions
            if (AppContext2.OrderService.CheckAccountsPermissions(accs, _instrument, OrderTypeLimit, SelectedProductType, -1, -1, -1, false, false, false, true, null, true, false).Success
                || AppContext2.OrderService.CheckAccountsPermissions(accs, _instrument, OrderTypeMarket, SelectedProductType, -1, -1, -1, false, false, false, true, null, true, false).Success
                || AppContext2.OrderService.CheckAccountsPermissions(accs, _instrument, OrderTypeStop, SelectedProductType, -1, -1, -1, false, false, false, true, null, true, false).Success)
            {
                // place order
                if ((info.Kind == HitTestKind.UP_SCALE || info.Kind == HitTestKind.DOWN_SCALE)
                    && e.Button != MouseButtons.Middle && info.Price != 0 && IsTradingActive
                    && (!_disableTrading || _ignoreDisableTrading))
                {
                    // In quick OCO mode, a previously stored anchor price and the clicked price
                    // become the two legs of one OCO order. An anchor of -1 means none is set. The
                    // zero-amount position check only tests trading support and whether the
                    // existing position already exceeds the limit.
                    if (IsQuickOcoEnabled)
                    {
                        if (!CheckPositionLimit(0, SideBuy) || _quickOcoAnchorPrice == -1)
                        {
                            return;
                        }
                        if (!IsCrossingPrice(_quickOcoAnchorPrice, info.Price, _bestAsk, _bestBid))
                        {
                            return;
                        }

                        int ocoOrderType = OrderTypeOco;
                        // The amount defaults to the selected level's volume. With
                        // _usePositionAmount set and a position open, the position's own amount is
                        // used instead.
                        double ocoAmount = CurrentLevel.Volume;
                        if (_currentPosition != null && _usePositionAmount)
                        {
                            ocoAmount = ((Calendar.Order)_currentPosition).Amount;
                        }
                        // Middle clicks are excluded above, so a left click buys and any other
                        // button sells.
                        int ocoSide = e.Button == MouseButtons.Left ? SideBuy : SideSell;
                        double limitPrice = 0;
                        double ocoStopPrice = 0;
                        // For a buy, an anchor below the best ask becomes the limit leg and the
                        // click becomes the stop leg; otherwise they swap. For a sell, an anchor
                        // below the best bid becomes the stop leg. Example: buy, ask 100.5, anchor
                        // 100, click 101 gives limit 100 and stop 101.
                        if (ocoSide == SideBuy)
                        {
                            if (_quickOcoAnchorPrice < _bestAsk)
                            {
                                limitPrice = _quickOcoAnchorPrice;
                                ocoStopPrice = info.Price;
                            }
                            else
                            {
                                limitPrice = info.Price;
                                ocoStopPrice = _quickOcoAnchorPrice;
                            }
                        }
                        else if (_quickOcoAnchorPrice < _bestBid)
                        {
                            limitPrice = info.Price;
                            ocoStopPrice = _quickOcoAnchorPrice;
                        }
                        else
                        {
                            limitPrice = _quickOcoAnchorPrice;
                            ocoStopPrice = info.Price;
                        }

                        // Only trading-model mode attaches the bracket toggles and SL/TP values.
                        // The plain scalper path below sends the OCO with brackets switched off
                        // (false, 0, null).
                        if (_tradingModelMode)
                        {
                            // The source is set before PlaceOrder, which keeps scalper sources as
                            // they are and resets the source to NONE after sending.
                            _orderProcessor.SetPlacedFrom(PlacedFrom.SCALPER_TRADING_MODEL);
                            PlaceOrder(_orderProcessor, _instrument, _account, ocoOrderType, limitPrice, ocoSide, ocoAmount,
                                Utils.GetDefaultTimeInForce(ocoOrderType, _instrument), SelectedProductType, ocoStopPrice,
                                IsBidEnabled, _stopLossTrailing, _stopLossValue, _stopLossLimitValue, IsAskEnabled, _takeProfitValue,
                                Utils.GetExpireTime(ocoOrderType, Utils.ScalperExpireDate, Utils.ScalperExpireTime, Utils.ScalperExpireDays, _instrument),
                                Utils.ScalperUseStopLimit, Utils.ScalperStopLimitOffset, Utils.ScalperStopTif, true);
                            return;
                        }

                        _orderProcessor.SetPlacedFrom(PlacedFrom.SCALPER);
                        PlaceOrder(_orderProcessor, _instrument, _account, ocoOrderType, limitPrice, ocoSide, ocoAmount,
                            Utils.GetDefaultTimeInForce(ocoOrderType, _instrument), SelectedProductType, ocoStopPrice,
                            false, false, 0, null, false, 0,
                            Utils.GetExpireTime(ocoOrderType, Utils.ScalperExpireDate, Utils.ScalperExpireTime, Utils.ScalperExpireDays, _instrument),
                            Utils.ScalperUseStopLimit, Utils.ScalperStopLimitOffset, Utils.ScalperStopTif, true);
                        return;
                    }

                    // In price-locked mode, a click moves the current position's order instead of
                    // placing a new one. The new price comes from the pixel through the price
                    // scale, not from the hit-test price, and nothing happens without a position.
                    if (IsPriceLocked)
                    {
                        if (!CheckPositionLimit(0, SideBuy))
                        {
                            return;
                        }
                        Calendar.IPosition position = _currentPosition;
                        if (position == null)
                        {
                            return;
                        }
                        double newPrice = _priceScale.PriceFromPixel(info.PixelY, _scaleBounds.Y);
                        SubmitModifiedOrder((Calendar.Order)position, newPrice, _stopLossTrailing,
                            _tradingModelMode ? PlacedFrom.SCALPER_TRADING_MODEL : PlacedFrom.SCALPER);
                        return;
                    }

                    // IsEnabled selects stop mode; without it, the click places a limit order at
                    // the clicked price.
                    bool stopMode = IsEnabled;
                    int side = e.Button == MouseButtons.Left ? SideBuy : SideSell;
                    double price = info.Price;
                    double stopPrice = 0;
                    int orderType = OrderTypeLimit;
                    if (stopMode)
                    {
                        orderType = OrderTypeStop;
                        // For a stop-limit order, the clicked price is the trigger, and the limit
                        // price comes from CalculatePrice using the offset for buys and its
                        // negation for sells.
                        if (Utils.ScalperUseStopLimit)
                        {
                            orderType = OrderTypeStopLimit;
                            if (side == SideBuy)
                            {
                                price = (double)_instrument.CalculatePrice(info.Price, (decimal)Utils.ScalperStopLimitOffset, true);
                                stopPrice = info.Price;
                            }
                            else
                            {
                                price = (double)_instrument.CalculatePrice(info.Price, (decimal)(-Utils.ScalperStopLimitOffset), true);
                                stopPrice = info.Price;
                            }
                        }
                    }
                    // Manual mode overrides the choices above with a market order. The best ask or
                    // bid stored here is replaced in PlaceOrder by a fresh quote.
                    if (IsManualMode)
                    {
                        orderType = OrderTypeMarket;
                        price = side == SideBuy ? _bestAsk : _bestBid;
                    }

                    double amount = CurrentLevel.Volume;
                    if (_currentPosition != null && _usePositionAmount)
                    {
                        amount = ((Calendar.Order)_currentPosition).Amount;
                    }
                    // Unlike the modes above, this check uses the real amount and side, so an
                    // order that would push the position past the maximum is refused.
                    if (!CheckPositionLimit(amount, side))
                    {
                        return;
                    }

                    if (_tradingModelMode)
                    {
                        // The trading-model panel must validate first. Its duration and expiry
                        // then replace the default time in force and expiry used on the plain
                        // path.
                        if (!_tradingModelPanel.ValidateInput(true, false, false, true))
                        {
                            return;
                        }
                        _orderProcessor.SetPlacedFrom(PlacedFrom.SCALPER_TRADING_MODEL);
                        PlaceOrder(_orderProcessor, _instrument, _account, orderType, price, side, amount,
                            _tradingModelPanel.Duration, SelectedProductType, stopPrice,
                            IsBidEnabled, _stopLossTrailing, _stopLossValue, _stopLossLimitValue, IsAskEnabled, _takeProfitValue,
                            _tradingModelPanel.ExpireTime, false, 0, 0, true);
                        return;
                    }

                    _orderProcessor.SetPlacedFrom(PlacedFrom.SCALPER);
                    PlaceOrder(_orderProcessor, _instrument, _account, orderType, price, side, amount,
                        Utils.GetDefaultTimeInForce(orderType, _instrument), SelectedProductType, stopPrice,
                        IsBidEnabled, _stopLossTrailing, _stopLossValue, _stopLossLimitValue, IsAskEnabled, _takeProfitValue,
                        Utils.GetExpireTime(orderType, Utils.ScalperExpireDate, Utils.ScalperExpireTime, Utils.ScalperExpireDays, _instrument),
                        false, 0, 0, true);
                    return;
                }
            }

            // A left click on the bid scale cancels orders at that price. It is reached only when
            // no order was placed above, and unlike placement it ignores _ignoreDisableTrading.
            // Orders are grouped by the price GetOrderPrice resolves, and only the first group is
            // used.
            if (info.Kind == HitTestKind.BID_SCALE && e.Button == MouseButtons.Left && info.Price != 0 && !_disableTrading && IsTradingActive)
            {
                List<CoreTypes.OrderGroup> ordersToCancel =
                    GroupOrders(_account, _instrument, GetOrderPrice, info.Price, null, SelectedProductType);
                if (ordersToCancel.Count == 0)
                {
                    return;
                }

                CoreTypes.OrderGroup orderGroup = ordersToCancel[0];
                // SelectOrdersForSide narrows the group to the side of the clicked cell; an empty
                // selection cancels nothing.
                List<Calendar.Order> ordersToDelete = SelectOrdersForSide(orderGroup, info.IsBuy, PrimarySwitcher);

                if (ordersToDelete.Count > 0)
                {
                    CancelOrders(ordersToDelete);
                    return;
                }
            }
            else if (info.Kind == HitTestKind.ToggleImageButton && e.Button == MouseButtons.Left)
            {
                // The setter stores only the toggle; the getter also requires brackets to be
                // available and the toggle to be visible.
                IsBidEnabled = !IsBidEnabled;
                return;
            }
            else if (info.Kind == HitTestKind.OrderWithSLTPInputMode && e.Button == MouseButtons.Left)
            {
                IsAskEnabled = !IsAskEnabled;
                return;
            }
            else if (info.Kind == HitTestKind.ToggleButton0)
            {
                // The level buttons set the volume level index used by CurrentLevel for new order
                // amounts.
                SelectLevel(0);
                return;
            }
            else if (info.Kind == HitTestKind.ToggleButton1)
            {
                SelectLevel(1);
                return;
            }
            else if (info.Kind == HitTestKind.ToggleButton2)
            {
                SelectLevel(2);
                return;
            }
        }

        // send order
        public static bool PlaceOrder(Calendar.IOrderProcessor orderEntryBase, Calendar.Instrument2 instrument, Account account,
            int orderType, double price, int fBuySell, double amount, int tif,
            ProductType productType, double stopPrice = 0, bool Sl_Enabled = false, bool Sl_Trailing = false,
            double Sl_Value = 0, double? SLL_Value = null, bool Tp_Enabled = false, double Tp_Value = 0, DateTime? expireTime = null, bool UseStopLimitInsteadStop = false, double StopLimitOffsetForOCO = 0, int stopTif = 0, bool withoutConfirm = true)
        {
            // Returns true only when the processor verifies and sends the order. A null instrument
            // or account returns false before the processor is touched, and any exception is
            // logged and reported as false.
            try
            {
                if (instrument == null || account == null) return false;

                bool returnValue = false;

                // The processor object is reused across orders, so each field is set explicitly
                // here and any basket is cleared.
                orderEntryBase.SetInstrument(instrument);
                orderEntryBase.SetAccount(account.ToString());
                orderEntryBase.SetBasket(null);
                orderEntryBase.SetTimeInForce(tif);
                orderEntryBase.ProdType = productType;

                // Bracket-view values from an earlier order are reset to -1. The OCO branch below
                // sets again only what it needs.
                if (orderEntryBase.bracketsView != null)
                {
                    orderEntryBase.bracketsView.StopLimitTif = -1;
                    orderEntryBase.bracketsView.OCO_ClosingPositionTif = -1;
                    orderEntryBase.bracketsView.TriggerPriceTypeEx = -1;
                    orderEntryBase.bracketsView.StopLimitOffsetForOCO = -1;
                }

                // The expiry is applied only when one is supplied.
                if (expireTime != null)
                {
                    orderEntryBase.SetExpireDateTime(expireTime.Value);
                }

                // Amount and current amount both receive the same value.
                orderEntryBase.SetAmount(amount);
                orderEntryBase.SetCurrentAmount(amount);
                orderEntryBase.SetBuySell(fBuySell);
                orderEntryBase.SetOrderType(orderType);

                // The fill price type is chosen by instrument type, and the codes are passed
                // through unchanged.
                if (instrument.InstrType == InstrumentTypeEnum.FORTS_FUT)
                {
                    orderEntryBase.SetFillPriceType(5);
                }
                else if (instrument.InstrType == InstrumentTypeEnum.CURRENCY)
                {
                    orderEntryBase.SetFillPriceType(4);
                }
                else
                {
                    orderEntryBase.SetFillPriceType(0);
                }

                // The market branch reads the type back from the processor. The price argument is
                // ignored in favour of a live quote, and a NaN stop price marks the absence of a
                // stop.
                if (orderEntryBase.GetOrderType() == OrderTypeMarket)
                {
                    orderEntryBase.SetPrice(Calendar.IOrderProcessor.GetQuote(orderEntryBase.GetInstrument(), orderEntryBase.GetSelectedAccount(), account, QuoteValid.BUYSELL));
                    orderEntryBase.SetStopPrice(double.NaN);
                }
                else if (orderType == OrderTypeLimit)
                {
                    orderEntryBase.SetPrice(price);
                    orderEntryBase.SetStopPrice(double.NaN);
                }
                else if (orderType == OrderTypeStop)
                {
                    // A plain stop uses the given price as both price and stop; the stopPrice
                    // argument is ignored here.
                    orderEntryBase.SetPrice(price);
                    orderEntryBase.SetStopPrice(price);
                }
                else if (orderType == OrderTypeOco || orderType == OrderTypeStopLimit)
                {
                    // OCO and stop-limit orders carry a separate stop price. A brackets view is
                    // created if it is missing.
                    orderEntryBase.SetPrice(price);
                    orderEntryBase.SetStopPrice(stopPrice);
                    if (orderEntryBase.bracketsView == null)
                    {
                        orderEntryBase.bracketsView = new Calendar.OcoParams();
                    }
                    // The trigger type switches to stop-limit only on request. The stop-leg time
                    // in force uses stopTif, falling back to the main tif only for an explicit -1,
                    // since the default stopTif is 0.
                    if (UseStopLimitInsteadStop)
                    {
                        orderEntryBase.bracketsView.TriggerPriceTypeEx = OrderTypeStopLimit;
                        orderEntryBase.bracketsView.StopLimitOffsetForOCO = StopLimitOffsetForOCO;
                    }
                    orderEntryBase.bracketsView.StopLimitTif = stopTif != -1 ? stopTif : tif;
                }

                // The bracket settings are cleared on every call, so only the block below can set
                // them for this order.
                orderEntryBase.bracketsSettings = null;
                orderEntryBase.SetGTCToExpireForStpAvail(true);
                // append sl|tp
                if (Sl_Enabled)
                {
                    // For non-OCO orders, CalculateBracketOffset converts Sl_Value using type,
                    // side and prices, and a stop order passes its price as the stop reference.
                    // For OCO orders the value is used directly, divided by 10 in tick format when
                    // the instrument allows fractional forex ticks (25 becomes 2.5).
                    orderEntryBase.SLDiffOrig = orderType != OrderTypeOco ? (double)Utils.CalculateBracketOffset(true, (decimal)Sl_Value, instrument, account, orderType, fBuySell, price, orderType != OrderTypeStop ? stopPrice : price, true) : (Utils.ScalperOffsetFormat == OffsetModeView.TicksMeasurement && instrument.AllowUseFractinalTicksForForex ? Sl_Value / 10 : Sl_Value);
                    orderEntryBase.SetTrailingStop(Sl_Trailing);
                }
                else
                {
                    // NaN marks no stop-loss, and trailing is cleared so a setting from an earlier
                    // order does not linger.
                    orderEntryBase.SLDiffOrig = double.NaN;
                    orderEntryBase.SetTrailingStop(false);
                }
                if (Tp_Enabled)
                {
                    // Take-profit follows the same OCO and tick-division rule as the stop-loss
                    // above.
                    orderEntryBase.TPDiffOrig = orderType != OrderTypeOco ? (double)Utils.CalculateBracketOffset(false, (decimal)Tp_Value, instrument, account, orderType, fBuySell, price, orderType != OrderTypeStop ? stopPrice : price, true) : (Utils.ScalperOffsetFormat == OffsetModeView.TicksMeasurement && instrument.AllowUseFractinalTicksForForex ? Tp_Value / 10 : Tp_Value);
                }
                else
                {
                    orderEntryBase.TPDiffOrig = double.NaN;
                }

                // With the newer bracket feature, the raw offsets go into a separate settings
                // object. A trailing SL uses Offset mode and a fixed one uses Single.
                if ((Sl_Enabled | Tp_Enabled) && Utils.Scalper_Brackets_SLTP_UseNewFeature())
                {
                    PriceTargetValues stpSettings = new PriceTargetValues();
                    if (Tp_Enabled)
                    {
                        stpSettings.TPDiffType = IOrderEntryView.OffsetMode.Single;
                        stpSettings.TPDiffValue = Utils.ScalperOffsetFormat == OffsetModeView.TicksMeasurement && instrument.AllowUseFractinalTicksForForex ? Tp_Value / 10 : Tp_Value;
                    }
                    if (Sl_Enabled)
                    {
                        stpSettings.SLDiffType = Sl_Trailing ? IOrderEntryView.OffsetMode.Offset : IOrderEntryView.OffsetMode.Single;
                        stpSettings.SLDiffValue = Utils.ScalperOffsetFormat == OffsetModeView.TicksMeasurement && instrument.AllowUseFractinalTicksForForex ? Sl_Value / 10 : Sl_Value;
                        // A stop-limit SL leg is set only for a non-trailing SL. It uses SLL_Value
                        // when given, otherwise the global scalper stop-limit offset, with the
                        // same tick division.
                        if (!Sl_Trailing && Utils.ScalperUseStopLimit)
                        {
                            double limit_val = SLL_Value.HasValue ? SLL_Value.GetValueOrDefault() : Utils.ScalperStopLimitOffset;

                            stpSettings.SLLDiffValue = Utils.ScalperOffsetFormat == OffsetModeView.TicksMeasurement && instrument.AllowUseFractinalTicksForForex ? limit_val / 10 : limit_val;
                        }
                    }
                    orderEntryBase.bracketsSettings = stpSettings;
                }

                // Sending proceeds only when the time in force is allowed among the current user's
                // market expirations; otherwise the method returns false.
                if (orderEntryBase.CheckTifAvailability(AppContext2.AppContext.CurrentUser().GetAllowedMarketExpirations(), false, null, true))
                {
                    // Any source other than the three scalper sources is relabelled HOT_KEY before
                    // sending.
                    if (orderEntryBase.GetPlacedFrom() != PlacedFrom.SCALPER && orderEntryBase.GetPlacedFrom() != PlacedFrom.SCALPER_TRADING_MODEL
                        && orderEntryBase.GetPlacedFrom() != PlacedFrom.SCALPER_TRADING_MODEL_CHART)
                    {
                        orderEntryBase.SetPlacedFrom(PlacedFrom.HOT_KEY);
                    }
                    returnValue = orderEntryBase.VerifyParamsEntryOrderAndSend(withoutConfirm, true, null);
                    // The source is reset to NONE after sending, so the next caller must set its
                    // own.
                    orderEntryBase.SetPlacedFrom(PlacedFrom.NONE);
                }
                else
                {
                    return false;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
                return false;
            }
        }

        /// <summary>
        /// Ids containing "-SL" or "-TP" mark bracket legs. Those order objects are cancelled
        /// through StartCancelOrdersAsync with RemoveTrackedOrder and OnCancelOrdersCompleted as
        /// callbacks; all other orders are cancelled by id through CancelOrdersCallback. Both run
        /// on the thread pool rather than in the click handler.
        /// </summary>
        private void CancelOrders(List<Calendar.Order> ordersToCancel)
        {
            if (ordersToCancel == null || ordersToCancel.Count == 0)
            {
                return;
            }

            List<String> OrderIds = new List<string>();
            List<Calendar.Order> ordersToDeleteSL = new List<Calendar.Order>();

            for (int i = 0; i < ordersToCancel.Count; i++)
            {
                String PlatformId = ordersToCancel[i].Id;
                if (PlatformId.Contains("-SL") || PlatformId.Contains("-TP"))
                {
                    ordersToDeleteSL.Add(ordersToCancel[i]);
                }
                else
                {
                    OrderIds.Add(PlatformId);
                }
            }

            if (ordersToCancel.Count > 0)
            {
                AppContext2.ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(CancelOrdersCallback), OrderIds);
            }
            if (ordersToDeleteSL.Count > 0)
            {
                AppContext2.ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(StartCancelOrdersAsync), new object[] { ordersToDeleteSL, 0.0d, new OrderRemovedHandler(RemoveTrackedOrder), new Dispatch.ResultCallback(OnCancelOrdersCompleted), PlacedFrom.SCALPER });
            }
        }

        /// <summary>
        /// Runs on a pool thread and ignores any argument that is not a string list. The
        /// placed-from source follows the mode at the moment it runs.
        /// </summary>
        private void CancelOrdersCallback(object obj)
        {
            if (obj is List<String>)
            {
#pragma warning disable CA1416 // Validate platform compatibility
                _instrument.DataCache.GetOrderCache().placeOrdersCancel((List<String>)obj, null, null, _tradingModelMode ? PlacedFrom.SCALPER_TRADING_MODEL : PlacedFrom.SCALPER);
#pragma warning restore CA1416 // Validate platform compatibility
            }
        }

        /// <summary>
        /// A null callback, a missing response or a response containing "error" clears every
        /// tracked SL entry and requests a redraw. A successful cancel leaves removal to
        /// RemoveTrackedOrder.
        /// </summary>
        private void OnCancelOrdersCompleted(Dispatch.CallbackArgs parameter)
        {
            if (parameter == null || parameter.serverResponse == null || parameter.serverResponse.Contains("error"))
            {
                SLAmountToToggleButtonsList.Clear();
                _controlRedrawPending.IsNeedToRedraw = true;
            }
        }

        /// <summary>
        /// Resolves the price at which an order is displayed, used as the grouping key when
        /// cancelling. In-use control orders are matched by Id, tracked SL entries by reference,
        /// and -1 means the order was not found.
        /// </summary>
        private double GetOrderPrice(Calendar.Order o)
        {
            for (int i = 0; i < ControlsOrdersInUse.Count; i++)
            {
                if (ControlsOrdersInUse[i].PendingOrder.Id == o.Id)
                {
                    return ControlsOrdersInUse[i].Price;
                }
            }

            for (int i = 0; i < SLAmountToToggleButtonsList.Count; i++)
            {
                if (SLAmountToToggleButtonsList[i].PendingOrder == o)
                {
                    return SLAmountToToggleButtonsList[i].Price;
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes the first tracked entry that is the order itself, its OCO reference or its OCO
        /// partner, so at most one entry goes per call.
        /// </summary>
        private void RemoveTrackedOrder(Calendar.Order o)
        {
            for (int i = 0; i < SLAmountToToggleButtonsList.Count; i++)
            {
                if (SLAmountToToggleButtonsList[i].PendingOrder == o || (o.GetOCOReference() != null && o.GetOCOReference() == SLAmountToToggleButtonsList[i].PendingOrder) || (o.GetOCO() != null && o.GetOCO() == SLAmountToToggleButtonsList[i].PendingOrder))
                {
                    SLAmountToToggleButtonsList.RemoveAt(i);
                    return;
                }
            }

        }
        #endregion

        public bool IsTradingEnabled
        {
            // The setter stores only the flag; the getter also reports false while the global
            // trading lock holds.
            get { return _tradingEnabled && !Utils.IsTradingLocked(); }
            set { _tradingEnabled = value; }
        }

        public bool IsTradingActive
        {
            // Each read also re-checks account availability, which may call the permission
            // service.
            get { return _tradingActive && IsAccountAvailable; }
            set { _tradingActive = value; }
        }

        public bool IsAccountAvailable
        {
            get
            {
                // In trading-model mode, availability comes from the panel's account. Otherwise it
                // is a market or limit permission check chosen by the trading model type, using
                // the default product type rather than SelectedProductType.
                if (_tradingModelMode)
                {
                    return _tradingModelPanel != null && _tradingModelPanel.HasAccount;
                }
                int orderType = _tradingModel.ScalperTradingModelType == ScalperTradingModelType.Market ? OrderTypeMarket : OrderTypeLimit;
                return AppContext2.OrderService.CheckAccountsPermissions(new List<Account>() { _account }, CurrentInstrument, orderType, Utils.DefaultProductType, -1, -1, -1, false, false, false, true, null, true, false).Success;
            }
        }

        public bool AutoConfirm
        {
            // Write-only. The value reaches the panel only when one exists and is otherwise
            // dropped.
            set
            {
                if (_tradingModelPanel != null)
                {
                    _tradingModelPanel.AutoConfirm = value;
                }
            }
        }

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            // Arrow keys are marked as input keys, so the control receives them in its key events
            // instead of WinForms using them to move focus.
            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    e.IsInputKey = true;
                    break;
            }
            base.OnPreviewKeyDown(e);
        }

        private ScalperLevel CurrentLevel
        {
            get
            {
                // An out-of-range index, such as -1 or one at or past the array length, falls back
                // to the first level.
                if (_selectedLevelIndex >= 0 && _selectedLevelIndex < _levels.Length)
                {
                    return _levels[_selectedLevelIndex];
                }
                return _levels[0];
            }
        }

        public void SelectLevel(int index)
        {
            // No range check is done here, because CurrentLevel handles out-of-range indexes. The
            // redraw flag makes the selected button appear on the next paint.
            _selectedLevelIndex = index;
            _controlRedrawPending.IsNeedToRedraw = true;
        }

        private bool IsBidEnabled
        {
            // The toggle state is stored apart from availability, so a hidden toggle keeps its on
            // state for when it becomes visible again.
            get { return _bracketsAvailable && _bidToggleVisible && _bidToggleOn; }
            set { _bidToggleOn = value; }
        }

        private bool IsAskEnabled
        {
            get { return _bracketsAvailable && _askToggleVisible && _askToggleOn; }
            set { _askToggleOn = value; }
        }

        private ProductType SelectedProductType
        {
            get
            {
                // GeneralDefaults maps to the global default product type; any other choice is
                // used as it stands.
                if (_productType == com.TalnoNor.Trading.controls.element.Scalper.ScalperProductType.GeneralDefaults)
                {
                    return Utils.DefaultProductType;
                }
                return _productType;
            }
        }

        private bool CheckPositionLimit(double newAmount = 0, int operation = SideBuy)
        {
            // Trading-model mode skips the limit entirely. If trading is unsupported, a refusal
            // message is shown and false is returned.
            if (_tradingModelMode)
            {
                return true;
            }
            if (!_tradingSupported)
            {
                var refuseCaption = new List<Localization.ResourceMessage>() { new Localization.ResourceMessage("Scalper.refuse") };
                var refuseText = new List<Localization.ResourceMessage>() { new Localization.ResourceMessage("Scalper.Trading is not supported") };
                NetTrader.MainForm.Instance.OrderMessaging.SendMessages(refuseCaption, refuseText);
                return false;
            }

            // The expected position is the signed current amount plus the signed new amount.
            // Example: max 5, long 3, buy 3 gives 6, which exceeds the limit and is refused. If
            // the position is 10 and 4 are sold, the result is 6, still over 5, but it is allowed
            // because 10 is larger than 6.
            Calendar.IPosition position = _currentPosition;
            double expectedPosition = 0;
            if (position != null)
            {
                expectedPosition += ((Calendar.Order)position).Amount * (((Calendar.Order)position).GetBuySell() == SideBuy ? 1 : -1);
            }
            newAmount = operation == SideBuy ? newAmount : -newAmount;
            expectedPosition += newAmount;
            if (Math.Abs(expectedPosition) > _maxPositionSize)
            {
                if (position != null && Math.Abs(((Calendar.Order)position).Amount) > Math.Abs(expectedPosition))
                {
                    return true;
                }
                var limitCaption = new List<Localization.ResourceMessage>() { new Localization.ResourceMessage("Scalper.refuse") };
                var limitText = new List<Localization.ResourceMessage>() { new Localization.ResourceMessage("Scalper.ExpectedPositionLimitExceed") };
                NetTrader.MainForm.Instance.OrderMessaging.SendMessages(limitCaption, limitText);
                return false;
            }
            return true;
        }

        private void CancelOrdersAfterClose()
        {
            // Does nothing when trading is unsupported or in trading-model mode. Otherwise, with
            // the setting on, it logs and cancels the account's open orders only while
            // FindWorkingOrder is null.
            if (!_tradingSupported || _tradingModelMode)
            {
                return;
            }
            if (_cancelOrdersAfterClose)
            {
                Utils.Log("Cancel all orders", new object[] { "Scalper: Cancel all orders after close position", RssManagement.EventSourceCode.Scalper });
                if (FindWorkingOrder == null)
                {
                    CancelOpenOrdersForAccount();
                }
            }
        }

        private void CancelOrdersBeforeOpen()
        {
            // Mirrors CancelOrdersAfterClose, but cancels only while FindWorkingOrder is non-null.
            if (!_tradingSupported || _tradingModelMode)
            {
                return;
            }
            if (_cancelOrdersBeforeOpen)
            {
                Utils.Log("Cancel all orders", new object[] { "Scalper: Cancel all orders before open position", RssManagement.EventSourceCode.Scalper });
                if (FindWorkingOrder != null)
                {
                    CancelOpenOrdersForAccount();
                }
            }
        }

        private double GetLevelOffsetLimit(ScalperTradingModel curTradingModel)
        {
            // The reference price is the best ask by default and the best bid for the Bid type.
            // For Last, it is the account's last price, but only when a last quote exists;
            // otherwise it stays the best ask.
            double limitPrice = _bestAsk;
            switch (curTradingModel.ScalperLevelOffsetLimitType)
            {
                case ScalperLevelOffsetLimitType.Bid:
                    limitPrice = _bestBid;
                    break;
                case ScalperLevelOffsetLimitType.Last:
                    if (_instrument != null && _instrument.LastQuote != null)
                    {
                        limitPrice = _instrument.Level1.getLastPrice(_account);
                    }
                    break;
            }
            return limitPrice;
        }
    }
}
