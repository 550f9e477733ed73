/*
 * Turns scalper button actions into order requests and order upkeep for one instrument and
 * account. The four scalper submit methods each pick a side and a volume, then let a trading model
 * choose the price. Off, or auto-trade off, gives condition 10031 at price 0. Peg gives a price
 * offset from the instrument, and Lot gives a price from GetLotPrice. Each then passes
 * IsTradingEnabled and CheckCanTrade, stamps the shared Processor with the placement origin and
 * calls SendOrder. Reverse, cancel and stop-adjust actions use the same gates, and
 * LoadPanelSettings needs the panel that BuildPanelControl creates.
 */
using __n43bf2eca2084051eb1d0dca1;
using __n6829dc792cc352612177a131;
using __n801f7a70c3ac79e6588d1ef7;
using __na4c60453efdc6ca04396ef38;
using __nb07a116da5f4d4cc9e012a01;
using AccountDetails;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Globals;
using IOrderEntry;
using OrderEntry;
using Orders2;
using PanelNameAttribute;
using Session;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Position3 = OrderTypes.Position2;
namespace Scalper
{
    /// <summary>
    /// реализует нажатия на кнопки торгового инструмента, реализует "Скальпер трейдинг", контролы размещения, закрытия и модификации ордеров
    /// </summary>
    public partial class OrderDispatcher : Control, IThemeLocalizable, IQuoteListener, IScalperPanelProvider, ILocalizableScreen
    {
        /// <summary>
        /// Builds one order from BuyModel on side 10000. Volume starts at WorkingSet.Quantity and
        /// becomes the position's quantity when a position exists and usePositionQuantity is set.
        /// Off gives condition 10031 at price 0, Peg gives 10030 priced from the instrument with
        /// the offset negated, and Lot gives 10030 priced by GetLotPrice. Nothing is sent unless
        /// CheckCanTrade passes with the final volume and side.
        /// </summary>
        public void SubmitBuyScalperOrder()
        {
            if (IsTradingEnabled)
            {
                int orderCondition = 10031;
                double orderPrice = 0;
                int orderSide = 10000;

                double volume = WorkingSet.Quantity;
                if (CurrentPosition != null && usePositionQuantity)
                {
                    volume = ((Position3)CurrentPosition).GetQuantity();
                }

                ScalperTradingModel scalModel = BuyModel;

                // IsAutoTradeOff overrides any model, so the button sends condition 10031 at price
                // 0 whatever BuyModel holds.
                if (IsAutoTradeOff || scalModel.ScalperTradingModelType == ScalperTradingModelType.Off)
                {
                    orderCondition = 10031;
                    orderPrice = 0;
                }
                else if (scalModel.ScalperTradingModelType == ScalperTradingModelType.Peg)
                {
                    orderCondition = 10030;
                    // Example: with LimitOffset 3 the offset passed is -3, while the sell path
                    // passes +3. A null Instrument leaves the price at 0 instead of throwing.
                    orderPrice = Instrument != null ? (double)Instrument.CalculatePrice(GetModelPriceType(scalModel), (decimal)(-scalModel.LimitOffset), true) : 0;
                }
                else if (scalModel.ScalperTradingModelType == ScalperTradingModelType.Lot)
                {
                    orderCondition = 10030;
                    orderPrice = GetLotPrice(scalModel.Volume, orderSide);
                }

                if (!CheckCanTrade(volume, orderSide))
                {
                    return;
                }

                // Sets the placement origin on the shared Processor just before SendOrder. The
                // order carries BookAndTime in panel mode and ErrorDialog otherwise, and every
                // send path here does the same.
                Processor.SetPlacedFrom(isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
                // Duration and expire time are derived from the chosen orderCondition and the
                // instrument, so Peg or Lot orders and Off orders can get different defaults.
                SendOrder(Processor, Instrument, Account, orderCondition, orderPrice, orderSide, volume, Utils.GetDefaultDuration(orderCondition, Instrument), CurrentProductType, 0,
                    false, false, 0, null, false, 0, Utils.GetDefaultExpireTime(orderCondition, Utils.DefaultExpireDate, Utils.DefaultExpireTime, Utils.DefaultExpireOffset, Instrument), false, 0, 0, true);
            }
        }

        /// <summary>
        /// Mirror of the buy path with side 10001 and SellModel. The only other change is that the
        /// Peg offset is passed as +LimitOffset.
        /// </summary>
        public void SubmitSellScalperOrder()
        {
            if (IsTradingEnabled)
            {
                int orderCondition = 10031;
                double orderPrice = 0;
                int orderSide = 10001;

                double volume = WorkingSet.Quantity;
                if (CurrentPosition != null && usePositionQuantity)
                {
                    volume = ((Position3)CurrentPosition).GetQuantity();
                }

                ScalperTradingModel scalModel = SellModel;

                if (IsAutoTradeOff || scalModel.ScalperTradingModelType == ScalperTradingModelType.Off)
                {
                    orderCondition = 10031;
                    orderPrice = 0;
                }
                else if (scalModel.ScalperTradingModelType == ScalperTradingModelType.Peg)
                {
                    orderCondition = 10030;
                    orderPrice = Instrument != null ? (double)Instrument.CalculatePrice(GetModelPriceType(scalModel), (decimal)(scalModel.LimitOffset), true) : 0;
                }
                else if (scalModel.ScalperTradingModelType == ScalperTradingModelType.Lot)
                {
                    orderCondition = 10030;
                    orderPrice = GetLotPrice(scalModel.Volume, orderSide);
                }

                if (!CheckCanTrade(volume, orderSide))
                {
                    return;
                }

                Processor.SetPlacedFrom(isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
                SendOrder(Processor, Instrument, Account, orderCondition, orderPrice, orderSide, volume, Utils.GetDefaultDuration(orderCondition, Instrument), CurrentProductType, 0,
                    false, false, 0, null, false, 0, Utils.GetDefaultExpireTime(orderCondition, Utils.DefaultExpireDate, Utils.DefaultExpireTime, Utils.DefaultExpireOffset, Instrument), false, 0, 0, true);
            }
        }

        /// <summary>
        /// Adds to the current position: the side is the position's own side, the volume starts
        /// from WorkingSet.AddQuantity, and AddModel sets the pricing. Without a position nothing
        /// is sent.
        /// </summary>
        public void SubmitOppositeScalperOrder()
        {
            if (IsTradingEnabled && CurrentPosition != null)
            {
                int orderCondition = 10031;
                double orderPrice = 0;
                int orderSide = ((Position3)CurrentPosition).GetSide();

                double volume = WorkingSet.AddQuantity;
                if (usePositionQuantity)
                {
                    volume = ((Position3)CurrentPosition).GetQuantity();
                }

                ScalperTradingModel scalModel = AddModel;

                if (IsAutoTradeOff || scalModel.ScalperTradingModelType == ScalperTradingModelType.Off)
                {
                    orderCondition = 10031;
                    orderPrice = 0;
                }
                else if (scalModel.ScalperTradingModelType == ScalperTradingModelType.Peg)
                {
                    orderCondition = 10030;
                    // The Peg branch writes ScalperOrderType into AddModel itself, so the change
                    // stays on the model after this call and is seen by anything that reads it
                    // later.
                    if (orderSide == 10000) //buy
                    {
                        scalModel.ScalperOrderType = ScalperOrderType.Stop;
                    }
                    else
                    {
                        scalModel.ScalperOrderType = ScalperOrderType.Limit;
                    }

                    // Example with LimitOffset 3: side 10000 passes -3, and any other side passes
                    // +3.
                    orderPrice = (double)Instrument.CalculatePrice(GetModelPriceType(scalModel), (decimal)(-scalModel.LimitOffset * (orderSide == 10000 ? 1 : -1)), true);
                }
                else if (scalModel.ScalperTradingModelType == ScalperTradingModelType.Lot)
                {
                    orderCondition = 10030;
                    orderPrice = GetLotPrice(scalModel.Volume, orderSide);
                }

                if (!CheckCanTrade(volume, orderSide))
                {
                    return;
                }

                Processor.SetPlacedFrom(isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
                SendOrder(Processor, Instrument, Account, orderCondition, orderPrice, orderSide, volume, Utils.GetDefaultDuration(orderCondition, Instrument), CurrentProductType, 0,
                    false, false, 0, null, false, 0, Utils.GetDefaultExpireTime(orderCondition, Utils.DefaultExpireDate, Utils.DefaultExpireTime, Utils.DefaultExpireOffset, Instrument), false, 0, 0, true);
            }
        }

        /// <summary>
        /// Orders against the current position on the opposite side: 10000 becomes 10001, and
        /// anything else becomes 10000. Volume comes from WorkingSet.CloseQuantity, and CloseModel
        /// sets the pricing.
        /// </summary>
        public void SubmitCrossScalperOrder()
        {
            if (IsTradingEnabled && CurrentPosition != null)
            {
                int orderCondition = 10031;
                double orderPrice = 0;
                int orderSide = ((Position3)CurrentPosition).GetSide() == 10000 ? 10001 : 10000;

                double volume = WorkingSet.CloseQuantity;

                // Caps the volume at the position size. Example: CloseQuantity 5 against a
                // position of 3 sends 3, while CloseQuantity 2 stays 2.
                if (volume > ((Position3)CurrentPosition).GetQuantity())
                {
                    volume = ((Position3)CurrentPosition).GetQuantity();
                }

                // usePositionQuantity then replaces the capped value with the full position
                // quantity.
                if (CurrentPosition != null && usePositionQuantity)
                {
                    volume = ((Position3)CurrentPosition).GetQuantity();
                }

                ScalperTradingModel scalModel = CloseModel;

                if (IsAutoTradeOff || scalModel.ScalperTradingModelType == ScalperTradingModelType.Off)
                {
                    orderCondition = 10031;
                    orderPrice = 0;
                }
                else if (scalModel.ScalperTradingModelType == ScalperTradingModelType.Peg)
                {
                    orderCondition = 10030;
                    // As in the add path, this writes ScalperOrderType into CloseModel, and the
                    // change persists after the call.
                    if (orderSide == 10000) //buy
                    {
                        scalModel.ScalperOrderType = ScalperOrderType.Stop;
                    }
                    else
                    {
                        scalModel.ScalperOrderType = ScalperOrderType.Limit;
                    }

                    orderCondition = 10030;
                    // Same sign rule as the add path: LimitOffset 3 gives -3 for side 10000 and +3
                    // for the other side.
                    orderPrice = (double)Instrument.CalculatePrice(GetModelPriceType(scalModel), (decimal)(scalModel.LimitOffset * (orderSide == 10000 ? -1 : 1)), true);
                }
                else if (scalModel.ScalperTradingModelType == ScalperTradingModelType.Lot)
                {
                    orderCondition = 10030;
                    orderPrice = GetLotPrice(scalModel.Volume, orderSide);
                }

                if (!CheckCanTrade(volume, orderSide))
                {
                    return;
                }

                Processor.SetPlacedFrom(isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
                SendOrder(Processor, Instrument, Account, orderCondition, orderPrice, orderSide, volume, Utils.GetDefaultDuration(orderCondition, Instrument), CurrentProductType, 0,
                    false, false, 0, null, false, 0, Utils.GetDefaultExpireTime(orderCondition, Utils.DefaultExpireDate, Utils.DefaultExpireTime, Utils.DefaultExpireOffset, Instrument), false, 0, 0, true);
            }
        }

        /// <summary>
        /// Sets both the local flag and the one on State, so readers of either see the request.
        /// </summary>
        public void MarkStopRequested()
        {
            stopRequested = true;
            State.StopRequested = true;
        }

        /// <summary>
        /// Reverses the current position only after four gates in order: trading enabled,
        /// CheckCanTrade, a non-null position and OrderValidator.CanReverse. Any failed gate
        /// returns silently.
        /// </summary>
        public void ReversePosition()
        {
            try
            {
                if (!IsTradingEnabled)
                {
                    return;
                }

                // CheckCanTrade gets volume 0 and side 10000 here, as in every cancel, reverse and
                // stop action in this file.
                if (!CheckCanTrade(0, 10000))
                {
                    return;
                }

                Position2 position = CurrentPosition;

                if (position == null)
                {
                    return;
                }

                if (!OrderValidator.CanReverse(position, false, false).Allowed)
                {
                    return;
                }

                // The message is built on the calling thread, and the trade manager call then runs
                // on a pool thread through Task.Run without being awaited. The try block covers
                // the synchronous steps.
                ReversePositionMessage reversePositionMessage = OrderFactory.CreateReversePositionMessage(position, isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
                Task.Run(() =>
                {
                    return ((Position3)position).GetPositionManager().GetTradeManager().ReversePosition(reversePositionMessage);
                });
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Cancels the position's order first, then every grouped order. Each callee repeats the
        /// IsTradingEnabled and CheckCanTrade checks, so this first check only stops both early.
        /// </summary>
        public void CancelOrders()
        {
            if (!IsTradingEnabled)
            {
                return;
            }

            CancelPositionOrder();
            CancelAllWorkingOrders();
        }

        /// <summary>
        /// Hands the current position to OrderActions.DeleteOrders as a one-item ArrayList. With no
        /// position nothing is sent, and exceptions are logged, not rethrown.
        /// </summary>
        public void CancelPositionOrder()
        {
            try
            {
                if (!IsTradingEnabled)
                {
                    return;
                }

                if (!CheckCanTrade(0, 10000))
                {
                    return;
                }

                Position2 position = CurrentPosition;

                if (position != null)
                {
                    OrderActions.DeleteOrders(false, new ArrayList { position }, isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        public void CancelAllWorkingOrders()
        {
            try
            {
                if (!IsTradingEnabled)
                {
                    return;
                }

                if (!CheckCanTrade(0, 10000))
                {
                    return;
                }

                // Gathers ids from every group returned for this account, instrument and product
                // type, from both its Positions and its PendingOrders. When the list ends empty,
                // no request is made.
                List<string> ids = new List<string>();

                List<OrderGroup> orders = GetGroupedOrders(Account, Instrument, GetOrderPrice, -1, null, CurrentProductType);

                for (int i = 0; i < orders.Count; i++)
                {
                    for (int j = 0; j < orders[i].Positions.Count; j++)
                    {
                        // Each entry is cast to Position3 to read its id. An entry of another type
                        // makes the cast throw, and the exception is logged.
                        ids.Add(((Position3)orders[i].Positions[j]).GetId());
                    }

                    for (int j = 0; j < orders[i].PendingOrders.Count; j++)
                    {
                        ids.Add(((Position3)orders[i].PendingOrders[j]).GetId());
                    }
                }

                if (ids.Count > 0)
                {
                    //Поскольку это запрос на удаление ордеров, можно отправлять его асинхронно, чтобы гарантировано избежать задержек и лагов интерфейса в случае
                    //медленной сервер-клиент связки.
                    Task.Run(() =>
                    {
                        // The callback is HandleCancelResult, which moves itself to the control's
                        // thread when needed.
                        return Session.AppContext.GetCurrent().Connection.DCache.GetTradeManager().CancelOrders(ids, new OrderCallback(HandleCancelResult), (List<ISelectVO>)null, isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
                    });
                }

            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// When InvokeRequired is true it re-queues itself with BeginInvoke and returns, so the
        /// error dialog opens on the control's thread. It shows an error only when SuccessCodes is
        /// non-empty and contains the lowercase text "error", since IndexOf is case-sensitive. Any
        /// exception is swallowed.
        /// </summary>
        private void HandleCancelResult(OrderCallbackArgs parameter)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new OrderCallback(HandleCancelResult), parameter);
                }
                else if (parameter != null && !string.IsNullOrEmpty(parameter.SuccessCodes) && parameter.SuccessCodes.IndexOf("error") != -1)
                {
                    Utils.ShowError(parameter.SuccessCodes);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves the selected position's order by stopLossOffset from a price of the position's own
        /// price type. The offset is negative for side 10000 and positive otherwise, and
        /// CanModifyStops(true) plus CheckCanTrade gate the move.
        /// </summary>
        public void AdjustStopBelow()
        {
            if (!CanModifyStops(true))
            {
                return;
            }

            if (!CheckCanTrade(0, 10000))
            {
                return;
            }

            Position2 position = SelectedPosition;

            if (position != null)
            {
                Position3 target = position;
                // The offset is truncated to int before use. Example: stopLossOffset 12.7 passes
                // -12 on side 10000 and +12 on side 10001.
                double price = (double)target.Instrument.CalculatePrice(target.GetPriceType(), (decimal)(int)((target.GetSide() == 10000 ? -1 : 1) * stopLossOffset), true);
                PlaceOrderAtPrice(position, price, false, isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
            }
        }

        /// <summary>
        /// Works like AdjustStopBelow but uses takeProfitOffset with the opposite sign: +offset for
        /// side 10000 and -offset otherwise. CanModifyStops(false) gates it.
        /// </summary>
        public void AdjustStopAbove()
        {
            if (!CanModifyStops(false))
            {
                return;
            }

            if (!CheckCanTrade(0, 10000))
            {
                return;
            }

            Position2 position = SelectedPosition;

            if (position != null)
            {
                Position3 target = position;
                double price = (double)target.Instrument.CalculatePrice(target.GetPriceType(), (decimal)(int)((target.GetSide() == 10000 ? 1 : -1) * takeProfitOffset), true);
                PlaceOrderAtPrice(position, price, false, isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
            }
        }

        /// <summary>
        /// Reprices the selected position from the instrument's last quote shifted by quoteOffset.
        /// It does nothing unless the position, its instrument and LastQuote are all non-null.
        /// </summary>
        public void TrailStopToQuote()
        {
            if (!CanModifyStops(true))
            {
                return;
            }

            if (!CheckCanTrade(0, 10000))
            {
                return;
            }

            Position2 position = SelectedPosition;

            if (position != null && ((Position3)position).Instrument != null && ((Position3)position).Instrument.LastQuote != null)
            {
                Position3 target = position;
                double price = (double)Utils.GetQuotePrice(target.Instrument, target.GetOrderType(), target.GetSide(), (decimal)quoteOffset, false, false);
                // Passes true as the third argument, where the two offset-based adjustments pass
                // false.
                PlaceOrderAtPrice(position, price, true, isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
            }
        }

        /// <summary>
        /// Sends condition 10030 at BidPrice on side 10001 with the default time in force and no
        /// expire time, without consulting any trading model.
        /// </summary>
        public void SubmitCloseAtBid()
        {
            if (!IsTradingEnabled)
            {
                return;
            }

            // The check uses the same volume that is sent, including the position size.
            double volume = WorkingSet.Quantity;
            if (CurrentPosition != null && usePositionQuantity)
            {
                volume = ((Position3)CurrentPosition).GetQuantity();
            }

            if (!CheckCanTrade(volume, 10001))
            {
                return;
            }

            Processor.SetPlacedFrom(isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
            SendOrder(Processor, Instrument, Account, 10030, BidPrice, 10001, volume, Utils.DefaultTimeInForce, CurrentProductType, 0,
                false, false, 0, null, false, 0, null, false, 0, 0, true);
        }

        /// <summary>
        /// Counterpart of SubmitCloseAtBid: condition 10030 at AskPrice on side 10000, with the
        /// same default time in force and no expire time.
        /// </summary>
        public void SubmitCloseAtAsk()
        {
            if (!IsTradingEnabled)
            {
                return;
            }

            if (!CheckCanTrade(WorkingSet.Quantity, 10000))
            {
                return;
            }

            double volume = WorkingSet.Quantity;
            if (CurrentPosition != null && usePositionQuantity)
            {
                volume = ((Position3)CurrentPosition).GetQuantity();
            }

            Processor.SetPlacedFrom(isPanelMode ? PlacedFrom.BookAndTime : PlacedFrom.ErrorDialog);
            SendOrder(Processor, Instrument, Account, 10030, AskPrice, 10000, volume, Utils.DefaultTimeInForce, CurrentProductType, 0,
                false, false, 0, null, false, 0, null, false, 0, 0, true);
        }

        /// <summary>
        /// Each flag setter below calls RefreshCursor, so the cursor follows the modifier state as
        /// soon as it changes.
        /// </summary>
        public bool IsBuyBlocked
        {
            get { return isBuyBlocked; }
            set { isBuyBlocked = value; RefreshCursor(); }
        }

        /// <summary>
        /// Every scalper submit method reads this flag, and when set it forces condition 10031 at
        /// price 0.
        /// </summary>
        public bool IsAutoTradeOff
        {
            get { return isAutoTradeOff; }
            set { isAutoTradeOff = value; RefreshCursor(); }
        }

        public bool IsSellBlocked
        {
            get { return isSellBlocked; }
            set { isSellBlocked = value; RefreshCursor(); }
        }

        public bool IsCloseBlocked
        {
            get { return isCloseBlocked; }
            set { isCloseBlocked = value; RefreshCursor(); }
        }

        public bool IsAutoLotsEnabled
        {
            get { return isAutoLotsEnabled; }
            set { isAutoLotsEnabled = value; RefreshCursor(); }
        }

        /// <summary>
        /// Clears the modifier flags when focus leaves, so a held mode does not carry into the next
        /// click. In panel mode IsAutoLotsEnabled is kept, because LoadPanelSettings sets it from
        /// the panel.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            IsBuyBlocked = false;
            IsAutoTradeOff = false;
            IsSellBlocked = false;
            if (!isPanelMode)
            {
                IsAutoLotsEnabled = false;
            }

            // usePositionQuantity is a plain field with no RefreshCursor call of its own. The
            // setters on either side still refresh the cursor.
            usePositionQuantity = false;
            IsCloseBlocked = false;
            base.OnLostFocus(e);        
        }

        public void ClearPanelSelection()
        {
            if (orderPanel != null)
            {
                orderPanel.FocusAmountFromPrice();
            }
        }

        /// <summary>
        /// Forwards to AdvancedOrderEntry.CancelNearestPricedOrders with PanelInstrument and
        /// PanelAccount instead of the Instrument and Account used elsewhere.
        /// </summary>
        public void SubmitFromPanel(int buySell, PlacedFrom panel)
        {
            AdvancedOrderEntry.CancelNearestPricedOrders(PanelInstrument, PanelAccount, buySell, panel);
        }

        /// <summary>
        /// Enables and right-aligns PriceColumn, marks the right column as shown, and returns a
        /// newly built panel.
        /// </summary>
        public Control BuildRightColumn()
        {
            PriceColumn.IsEnabled = true;
            PriceColumn.TextAlignment = DataGridViewContentAlignment.MiddleRight;
            isRightColumnHidden = false;

            return BuildPanelControl();
        }

        /// <summary>
        /// Creates a new ScalperOrderPanel on each call and stores it in orderPanel, replacing any
        /// earlier one. The holder is a BorderedPanel 126 pixels wide, docked right, with the order
        /// panel filling it.
        /// </summary>
        Control BuildPanelControl()
        {
            orderPanel = new ScalperOrderPanel(Session.AppContext.GetCurrent().Connection, Session.AppContext.GetCurrent().GetSettings());
            orderPanel.Populate();
            orderPanel.Dock = DockStyle.Fill;

            BorderedPanel userControl = new BorderedPanel();
            userControl.Dock = DockStyle.Right;
            userControl.Width = 126;

            userControl.Controls.Add(orderPanel);

            // These handlers tie the panel's order type changes to UpdateDurationAndExpiry and its
            // settings changes to LoadPanelSettings.
            orderPanel.OrderTypeChanged += new Action<int>(UpdateDurationAndExpiry);
            orderPanel.SettingsChanged += new Action(LoadPanelSettings);
            needsLayout = false;

            return userControl;
        }

        /// <summary>
        /// Outside panel mode, resets the panel's duration and expiry to the defaults for the new
        /// order type. These are the same defaults the scalper submit methods compute.
        /// </summary>
        void UpdateDurationAndExpiry(int OrderType)
        {
            if (!isPanelMode)
            {
                orderPanel.Duration = Utils.GetDefaultDuration(OrderType, Instrument);
                orderPanel.ExpireTime = Utils.GetDefaultExpireTime(OrderType, Utils.DefaultExpireDate, Utils.DefaultExpireTime, Utils.DefaultExpireOffset, Instrument);
            }
        }

        /// <summary>
        /// Copies the panel's data into this dispatcher's trading fields, then refreshes the labels
        /// and layout. It reads orderPanel without a null check, so BuildPanelControl must run
        /// first. An exception keeps the fields already set, skips the rest including the redraw,
        /// and shows nothing.
        /// </summary>
        public void LoadPanelSettings()
        {
            try
            {
                ScalperPanelData data = orderPanel.GetPanelData();
                IsAutoLotsEnabled = orderPanel.IsAutoLots;
                ISlTpHolder slTp = data.GetSlTp();
                // True only when a stop loss exists and its type is AccountState.Limit.
                isLimitStopLoss = !slTp.IsStopLossEmpty() && slTp.StopLossType == AccountState.Limit;

                HasStopLoss = !slTp.IsStopLossEmpty();
                HasTakeProfit = !slTp.IsTakeProfitEmpty();

                // Offsets are written only when their part is present, so an empty stop loss or
                // take profit keeps the previous offset. HasStopLoss and HasTakeProfit carry the
                // on/off state.
                if (HasStopLoss)
                {
                    stopLossOffset = slTp.StopLossOffset;
                    // An empty trailing setting stores null rather than a number.
                    trailingOffset = slTp.IsTrailingEmpty() ? null : (double?)slTp.TrailingOffset;
                }

                if (HasTakeProfit)
                {
                    takeProfitOffset = slTp.TakeProfitOffset;
                }

                // A null panel quantity leaves WorkingSet.Quantity unchanged.
                if (data.GetQuantity() != null)
                {
                    WorkingSet.Quantity = data.GetQuantity().Value;
                }
                

                // Slippage is taken only when Utils.AllowSlippage is set and the panel supplies a
                // value; otherwise the old slippage stays.
                if (Utils.AllowSlippage)
                {
                    if (data.GetSlippage() != null)
                    {
                        slippage = data.GetSlippage().Value;
                    }
                }

                UpdateSlTpLabels();
                Relayout();
            }
            catch
            { 

            }

        }

        /// <summary>
        /// Does nothing before the panel is built. Otherwise it resets the advanced panel before
        /// switching the lot display.
        /// </summary>
        internal void UpdateLotsDisplay(bool showLots)
        {
            if (orderPanel != null)
            {
                orderPanel.ResetAdvancedPanel();
                orderPanel.UpdateLots(showLots);
            }
        }
        
        /// <summary>
        /// Checks the three working-set quantities against lot limits and returns the first failing
        /// rule as "label = limit", or an empty string when all pass. Min and max are taken across
        /// Quantity, AddQuantity and CloseQuantity, so one out-of-range value is enough, and a
        /// limit of 0 or less skips its check. Example: Quantity 2, AddQuantity 1, CloseQuantity 3,
        /// minLot 0.5, maxLot 2.5 gives min 1 and max 3, so the result is MaxLotText = 2.5.
        /// </summary>
        string ValidateWorkingSetLots(double minLot, double maxLot, decimal lotStep, ScalperWorkingSet scalperWorkingSet)
        {
            double min = Math.Min(scalperWorkingSet.CloseQuantity, Math.Min(scalperWorkingSet.Quantity, scalperWorkingSet.AddQuantity));
            double max = Math.Max(scalperWorkingSet.CloseQuantity, Math.Max(scalperWorkingSet.Quantity, scalperWorkingSet.AddQuantity));

            if (minLot > 0 && minLot > min)
            {
                return string.Format("{0} = {1}", MinLotText, minLot);
            }

            if (maxLot > 0 && maxLot < max)
            {
                return string.Format("{0} = {1}", MaxLotText, maxLot);
            }

            // The step check runs last, so a min or max failure hides a step failure.
            if (!IsLotStepMultiple((decimal)scalperWorkingSet.Quantity, lotStep) || !IsLotStepMultiple((decimal)scalperWorkingSet.AddQuantity, lotStep) || !IsLotStepMultiple((decimal)scalperWorkingSet.CloseQuantity, lotStep))
            {
                return string.Format("{0} = {1}", LotStepText, lotStep);
            }

            return string.Empty;
        }

        /// <summary>
        /// Single-quantity form of the same three checks, in the same order. Example: quantity 0.25
        /// with minLot 0.1, maxLot 0 and lotStep 0.1 passes min, skips max and fails the step
        /// check.
        /// </summary>
        string ValidateQuantityLots(double minLot, double maxLot, decimal lotStep, double quantity)
        {
            if (minLot > 0 && minLot > quantity)
            {
                return string.Format("{0} = {1}", MinLotText, minLot);
            }

            if (maxLot > 0 && maxLot < quantity)
            {
                return string.Format("{0} = {1}", MaxLotText, maxLot);
            }

            if (!IsLotStepMultiple((decimal)quantity, lotStep))
            {
                return string.Format("{0} = {1}", LotStepText, lotStep);
            }

            return string.Empty;
        }

        /// <summary>
        /// Callers convert doubles to decimal first, and in decimal 0.3 % 0.1 is exactly 0 while
        /// 0.25 % 0.1 is 0.05. A lotStep of 0 makes the remainder throw DivideByZeroException.
        /// </summary>
        bool IsLotStepMultiple(decimal value, decimal lotStep)
        {
            return value % lotStep == 0;
        }
    }
}
