/*
 * Keeps a price-ladder trading control in step with cached order state, computes its screen
 * layout, reacts to quote messages and mouse input, and paints the ladder. UpdateLadder reconciles
 * the tracked position with the order cache and places missing stop-loss or take-profit orders,
 * unless a cooldown set by ResetLadder is running. Quote messages either paint at once or set
 * needsRebuild. PaintContent draws a snapshot of the ladder items and queues gradual recentering
 * steps that later paints apply one at a time. OnPaint only copies panelHost's bitmap to the
 * window. LayoutControls fills the rectangles that the drawing and hit-testing code read, so it
 * has to run before painting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using ChartMode = Scalper.HitTestArea;
using OrderBase = OrderTypes.PositionBase;
using PendingOrderCallback = Scalper.RemoveOrderCallback;
namespace Scalper
{
    public partial class ScalperControl : Control, IQuoteListener, Resources.IPropertyProvider
    {
        /// <summary>
        /// Clears expired impulse indicators, then stops if trading is not allowed. Otherwise it
        /// compares the previously tracked position with the order found now, places protective
        /// orders where that change calls for them, and finally adopts the found order as the
        /// tracked position. The reconciliation is skipped while cooldownTicks is positive.
        /// </summary>
        public void UpdateLadder()
        {
            // Server time, not the local clock, decides whether each impulse indicator has
            // expired.
            var utcTicks = com.TalnoNor.Trading.util.Utils.ServerTime.Ticks;

            foreach (var s in ImpulseIndicators)
                s.ResetIfExpired(utcTicks);

            // Returning here also skips the overlay update and the tracking step at the end, so
            // currentPosition stays unchanged while trading is disallowed.
            if (!global::Charting.UserSession.Current.IsTradingAllowed())
                return;

            // FindOrder is read once so that every branch below compares against the same value.
            var order = FindOrder;
            overlayPanel.Update();

            // Each call during the cooldown only counts it down. StartCooldown sets 6, so the next
            // six calls skip reconciliation but still run the availability refresh and tracking
            // below.
            if (cooldownTicks > 0)
            {
                cooldownTicks--;
            }
            else if (showPosition && !isBookerMode)
            {
                // A position has appeared since the last call: pending orders are cancelled before
                // any missing stop-loss or take-profit is added.
                if (currentPosition == null && order != null)
                {
                    CancelOrdersBeforeOpen();
                    if (IsStopLossEnabled && order.GetSLOrder() == null)
                        MoveOrderAway();
                    if (IsTakeProfitEnabled && order.GetTPOrder() == null)
                        MoveOrderCloser();
                }
                else if (currentPosition != null && order == null)
                    CancelOrdersAfterClose();
                else if (currentPosition != null && order != null && ((OrderBase)currentPosition).GetUniqueId() != ((OrderBase)order).GetUniqueId())
                {
                    // The found order has a different unique id than the tracked one, so the
                    // position was replaced. When CancewelroTofterClosing is set, the action is
                    // logged and all orders are cancelled before missing protective orders are
                    // re-added.
                    if (CancewelroTofterClosing)
                    {
                        com.TalnoNor.Trading.util.Utils.LogUserAction("Cancel all orders",
                            new object[]
                            {
                                "Scalper: Cancel all orders after close position",
                                RssManagement.EventCategory.Trading
                            });
                        CancelOrders();
                    }

                    if (IsStopLossEnabled && order.GetSLOrder() == null)
                        MoveOrderAway();
                    if (IsTakeProfitEnabled && order.GetTPOrder() == null)
                        MoveOrderCloser();
                }

                // Reference equality: the position is unchanged, but its price may have moved or a
                // protective order may have vanished. positionPrice is updated first, so the same
                // price does not trigger this again on the next call.
                if (currentPosition != null && order == currentPosition)
                {
                    if (positionPrice != ((OrderBase)currentPosition).GetPrice() || order.GetSLOrder() == null || order.GetTPOrder() == null)
                    {
                        positionPrice = ((OrderBase)currentPosition).GetPrice();
                        if (IsStopLossEnabled && order.GetSLOrder() == null)
                            MoveOrderAway();
                        if (IsTakeProfitEnabled && order.GetTPOrder() == null)
                            MoveOrderCloser();
                    }
                }
            }

            // Runs on every call that passes the trading check, including calls during the
            // cooldown.
            tradeDetailsUc?.UpdateActionAvailability();

            // This runs after the branches above, so they always see the position from the
            // previous call. On a change, positionPrice becomes the new price, or 0 when there is
            // no position, and a redraw is requested.
            if (currentPosition != order)
            {
                currentPosition = order;
                positionPrice = currentPosition != null ? ((OrderBase)currentPosition).GetPrice() : 0.0;
                panelHost.NeedsRedraw = true;
            }
        }

        /// <summary>
        /// Pauses reconciliation in UpdateLadder for the next six calls, then reinitialises the
        /// trade details control.
        /// </summary>
        public void ResetLadder()
        {
            StartCooldown();
            tradeDetailsUc?.Reinitilize();
        }

        public void PopulateLadder() => tradeDetailsUc?.Populate();

        /// <summary>
        /// The counter that UpdateLadder decrements once per call.
        /// </summary>
        private void StartCooldown() => cooldownTicks = 6;

        /// <summary>
        /// Releases resources and unhooks every subscription before the base control is disposed,
        /// which happens last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (refreshTimer != null)
            {
                // Change(-1, -1) disables the System.Threading.Timer before it is disposed, so no
                // further callbacks are scheduled.
                refreshTimer.Change(-1, -1);
                refreshTimer.Dispose();
                refreshTimer = null;
            }

            // Each handler is removed by creating a new delegate for the same method on this
            // instance; delegate equality compares method and target, so this detaches the handler
            // that was attached.
            var dataCache = global::Charting.UserSession.Current.DCache;
            dataCache.OpenOrdersCache.OrderOpened -= new Action<TradeHistory.DataCache2, OrderTypes.ProtectiveOrder>(HandleBaseOrderChanged);
            dataCache.OpenOrdersCache.PositionOpened -= new TradeHistory.OrderUpdateHandler(HandleBaseOrderChanged);
            dataCache.OpenOrdersCache.PositionClosed -= new TradeHistory.OrderUpdateHandler(HandleBaseOrderChanged);
            dataCache.OpenOrdersCache.OrderChanged -= new TradeHistory.OrderEventHandler(HandleOrderUpdated);
            dataCache.RemovePositionEvent -= new TradeHistory.OrderUpdateHandler(HandleOrderRemoved);
            dataCache.OpenOrdersCache.PositionUpdated -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(HandleBaseOrderChanged);
            dataCache.OpenOrdersCache.PositionModified -= new Action<TradeHistory.DataCache2, OrderTypes.Position2>(HandleBaseOrderChanged);
            dataCache.OpenOrdersCache.OrderRemoved -= new TradeHistory.OrderEventHandler(HandleBaseOrderChanged);

            if (orderBuilder != null)
            {
                orderBuilder.StatusChanged -= ParseOpenedOrderId;
                orderBuilder.GroupConfirmHandler -= OrderSupport.OrderDialogs.ConfirmGroupOrder;
                orderBuilder.GroupOrderHandler -= OrderSupport.OrderDialogs.ShowOrderDialog;
            }

            if (tradeDetailsUc != null)
            {
                tradeDetailsUc.BeforeSubmitOrder -= OnOrderTypeChanged;
                tradeDetailsUc.UpdateOrderParams -= RefreshFromOrder;
                // Clearing the reference makes the later null-conditional calls such as
                // tradeDetailsUc?.Populate() do nothing.
                tradeDetailsUc = null;
            }

            UnsubscribeQuotes();
            // The host is unregistered before it is disposed.
            Core2.ChartPanelHost.Unregister(panelHost);

            panelHost?.Dispose();

            ((Charting.IInstrumentView)infoPresenter).Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Derives every layout rectangle from clientWidth and clientHeight. Example in normal mode
        /// with height 400: the buttons take 23+4=27, the info panel 30 and the separator 1, so the
        /// ladder is 400-27-30-1=342 high at Y 0. In booker mode with a 16-pixel header, the info
        /// panel and separator are 0 and the ladder starts at 16 with height 400-27-16=357.
        /// </summary>
        private void LayoutControls()
        {
            int priceFieldWidth = 15;
            int topPanelLayoutMargin = 4;
            int traderButtonsAreaHeight = 23 + topPanelLayoutMargin;
            int infoPanelAreaHeight = 30;
            int orderControlSeparatorHeightOffset = 1;

            if (isBookerMode)
            {
                infoPanelAreaHeight = 0;
                orderControlSeparatorHeightOffset = 0;
            }

            // The header is one ladder row high, using PixelsPerTick, or 16 when scaleSettings is
            // null.
            int headerHeight = (scaleSettings != null) ? scaleSettings.PixelsPerTick : 16;

            ladderRect.Y = isBookerMode ? headerHeight : 0;
            if (showSidePanel)
            {
                // With the side panel shown, the ladder is right-aligned at a fixed ladderWidth
                // and the side panel takes the rest on the left.
                ladderRect.X = clientWidth - ladderWidth;
                ladderRect.Width = ladderWidth;
            }
            else
            {
                ladderRect.X = 0;
                ladderRect.Width = clientWidth;
            }
            ladderRect.Height = clientHeight - traderButtonsAreaHeight - infoPanelAreaHeight - orderControlSeparatorHeightOffset - (isBookerMode ? headerHeight : 0);

            headerRect = isBookerMode
                ? new Rectangle(ladderRect.X, 0, ladderRect.Width, headerHeight)
                : Rectangle.Empty;

            // A 4-pixel splitter is centred on the ladder's left edge.
            splitterRect = showSidePanel
                ? new Rectangle(ladderRect.X - 2, ladderRect.Y, 4, ladderRect.Height)
                : Rectangle.Empty;

            sidePanelRect = showSidePanel
                ? new Rectangle(0, 0, clientWidth - ladderWidth, clientHeight - traderButtonsAreaHeight - infoPanelAreaHeight - orderControlSeparatorHeightOffset)
                : Rectangle.Empty;

            profileRect = sidePanelRect;

            // Both info presenter rectangles sit at the left edge and end exactly at the top of
            // the info panel. For example, y = height-27-30-94 with height 94 ends at height-57.
            infoPresenter.SetRectangles(
                new Rectangle(0, 
                    clientHeight - traderButtonsAreaHeight - infoPanelAreaHeight - 94,
                    300,
                    94),
                new Rectangle(
                    0, 
                    clientHeight - traderButtonsAreaHeight - infoPanelAreaHeight - 24,
                    92,
                    24));

            if (!isBookerMode)
            {
                // The top row holds three equal thirds, with the last third absorbing the
                // remainder. The bottom row splits the first two thirds into halves and the last
                // third into two. Example width 301: thirds are 100, so cells 1–3 are 100, 100 and
                // 101 wide. Cells 4–7 are 50 each, starting at x 0, 50, 100 and 150. Cell 8 is
                // (301-200)/2=50 at x 200, and cell 9 is 301-250=51 wide.
                infoPanelRect = new Rectangle(0, clientHeight - traderButtonsAreaHeight - infoPanelAreaHeight, clientWidth, infoPanelAreaHeight);
                var wideFieldsWidth = infoPanelRect.Width / 3;
                var halfFieldsHeight = infoPanelRect.Height / 2;
                infoCell1Rect = new Rectangle(infoPanelRect.X, infoPanelRect.Y, wideFieldsWidth, halfFieldsHeight);
                infoCell2Rect = new Rectangle(infoPanelRect.X + wideFieldsWidth, infoPanelRect.Y, wideFieldsWidth, halfFieldsHeight);
                infoCell3Rect = new Rectangle(infoPanelRect.X + 2 * wideFieldsWidth, infoPanelRect.Y, infoPanelRect.Width - 2 * wideFieldsWidth, halfFieldsHeight);
                infoCell4Rect = new Rectangle(infoPanelRect.X, infoPanelRect.Y + halfFieldsHeight, wideFieldsWidth / 2, halfFieldsHeight);
                // Cells 5 and 7 are measured up to the right edge of the cell above them, so odd
                // widths leave no gap.
                infoCell5Rect = new Rectangle(infoPanelRect.X + wideFieldsWidth / 2, infoPanelRect.Y + halfFieldsHeight, infoCell1Rect.Right - (infoPanelRect.X + wideFieldsWidth / 2), halfFieldsHeight);
                infoCell6Rect = new Rectangle(infoPanelRect.X + 2 * wideFieldsWidth / 2, infoPanelRect.Y + halfFieldsHeight, wideFieldsWidth / 2, halfFieldsHeight);
                infoCell7Rect = new Rectangle(infoPanelRect.X + 3 * wideFieldsWidth / 2, infoPanelRect.Y + halfFieldsHeight, infoCell2Rect.Right - (infoPanelRect.X + 3 * wideFieldsWidth / 2), halfFieldsHeight);
                var fieldWidth1 = (infoPanelRect.Width - 2 * wideFieldsWidth) / 2;
                infoCell8Rect = new Rectangle(infoPanelRect.X + 2 * wideFieldsWidth, infoPanelRect.Y + halfFieldsHeight, fieldWidth1, halfFieldsHeight);
                infoCell9Rect = new Rectangle(infoCell8Rect.Right, infoPanelRect.Y + halfFieldsHeight, infoPanelRect.Width - infoCell8Rect.Right, halfFieldsHeight);
            }
            else
                infoPanelRect = infoCell1Rect = infoCell2Rect = infoCell3Rect = infoCell4Rect = infoCell5Rect = infoCell6Rect = infoCell7Rect = infoCell8Rect = infoCell9Rect = rightButtonRect = Rectangle.Empty;

            // The strip starts at x 1 and is one pixel wider than the client area. Example
            // clientWidth 300: width 301, so buttonWidth is 100-1=99. The left button is at x 1,
            // the middle at x 101, and the right at x 201 with width 301-200=101, with one-pixel
            // gaps between them.
            buttonsRect = new Rectangle(1, clientHeight - traderButtonsAreaHeight, clientWidth + 1, traderButtonsAreaHeight);
            var buttonWidth = buttonsRect.Width / 3;
            buttonWidth--;
            leftButtonRect = new Rectangle(buttonsRect.X, buttonsRect.Y + topPanelLayoutMargin, buttonWidth, buttonsRect.Height);
            middleButtonRect = new Rectangle(buttonsRect.X + buttonWidth + 1, buttonsRect.Y + topPanelLayoutMargin, buttonWidth, buttonsRect.Height);
            rightButtonRect = new Rectangle(buttonsRect.X + 2 * buttonWidth + 2, buttonsRect.Y + topPanelLayoutMargin, buttonsRect.Width - (2 * buttonWidth + 2), buttonsRect.Height);
            overlayPanel.Bounds = buttonsRect;

            // Indicator columns start below one row plus the separator and 3 pixels. Their height
            // subtracts that top offset twice, so they end the same distance above the info panel.
            // They are 15 wide at side panel offsets 15, 45 and 75, with 15-pixel gaps between
            // them.
            int indicatorTop = scaleSettings.PixelsPerTick + orderControlSeparatorHeightOffset + 3;
            if (showSidePanel)
            {
                indicatorRect0.X = sidePanelRect.X + priceFieldWidth;
                indicatorRect0.Y = indicatorTop;
                indicatorRect0.Width = priceFieldWidth;
                indicatorRect0.Height = clientHeight - indicatorTop * 2 - traderButtonsAreaHeight - infoPanelAreaHeight - orderControlSeparatorHeightOffset;

                indicatorRect1.X = sidePanelRect.X + 3 * priceFieldWidth;
                indicatorRect1.Y = indicatorTop;
                indicatorRect1.Width = priceFieldWidth;
                indicatorRect1.Height = clientHeight - indicatorTop * 2 - traderButtonsAreaHeight - infoPanelAreaHeight - orderControlSeparatorHeightOffset;

                indicatorRect2.X = sidePanelRect.X + 5 * priceFieldWidth;
                indicatorRect2.Y = indicatorTop;
                indicatorRect2.Width = priceFieldWidth;
                indicatorRect2.Height = clientHeight - indicatorTop * 2 - traderButtonsAreaHeight - infoPanelAreaHeight - orderControlSeparatorHeightOffset;
            }
            else
            {
                indicatorRect0 = Rectangle.Empty;
                indicatorRect1 = Rectangle.Empty;
                indicatorRect2 = Rectangle.Empty;
            }
        }

        /// <summary>
        /// Move price chart and center price for delta point ticks.
        /// </summary>
        public void ScrollDown(int deltaTicks)
        {
            if (instrument == null)
                return;
            // Negative delta because scrolling down moves the top price toward lower prices.
            var cp = scaleSettings.GetTargetPrice(scaleSettings.BasePrice, -deltaTicks, bestBid, bestAsk, ladderRect.Height);
            // minDelta is the price one step above the current top price, as returned by
            // NextPrice, and serves as the smallest allowed magnitude.
            var minDelta = scaleSettings.NextPrice(scaleSettings.BasePrice, Instruments2.PriceDirection.Up);
            // Keeps the top price at least one tick from zero while keeping its sign, so a small
            // scroll cannot leave it at or near zero.
            if (Math.Abs(cp) < minDelta)
                cp = Math.Sign(cp) * minDelta;
            // Setting BasePrice moves the whole ladder; the redraw flag makes the next paint show
            // it.
            scaleSettings.BasePrice = cp;
            panelHost.NeedsRedraw = true;
        }

        /// <summary>
        /// Calculate center price which is located at delta price ticks.
        /// ATTENTION: This calculation will use "top" and "bottom" boundaries of the price chart!
        /// </summary>
        public void ScrollUp(int deltaTicks)
        {
            if (instrument == null)
                return;
            // Unlike ScrollDown, the resulting price is stored without a lower bound.
            var cp = scaleSettings.GetTargetPrice(scaleSettings.BasePrice, deltaTicks, bestBid, bestAsk, ladderRect.Height);
            scaleSettings.BasePrice = cp;
            panelHost.NeedsRedraw = true;
        }

        /// <summary>
        /// Subscribes to the same two quote flags that UnsubscribeQuotes removes, so the two calls
        /// stay paired.
        /// </summary>
        private void SubscribeQuotes() => instrument?.SubscribeListener(this, TradeHistory.SubscriptionFlags.Quote1 | TradeHistory.SubscriptionFlags.Quote2, 0, true);

        private void UnsubscribeQuotes() => instrument?.UnsubscribeListener(this, TradeHistory.SubscriptionFlags.Quote1 | TradeHistory.SubscriptionFlags.Quote2, 0);

        #region IListener Members

        /// <summary>
        /// Quote1 data is handled immediately and repainted, Quote2 only marks the ladder items for
        /// rebuilding, and Quote3 data is filtered by instrument. Messages of any other type are
        /// ignored.
        /// </summary>
        public void newQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            if (message is com.TalnoNor.Trading.message.Quote1Message)
            {
                OnQuote1Received((com.TalnoNor.Trading.message.Quote1Message)message);
                panelHost.NeedsRedraw = true;
                return;
            }

            if (message is com.TalnoNor.Trading.message.Quote2Message)
            {
                needsRebuild = true;
                return;
            }
        
            if (message is com.TalnoNor.Trading.message.Quote3Message)
            {
                // The message is dropped only when both the tradable id and the quote route id
                // differ; a match on either one lets it through.
                if (instrument != null && 
                    instrument.TradableId != message.TradableId && 
                    instrument.QuoteRouteId != message.QuoteRouteId)
                    return;

                OnQuote3Received((com.TalnoNor.Trading.message.Quote3Message)message);
                panelHost.NeedsRedraw = true;
            }
        }

        #endregion

        #region Mouse handlers

        /// <summary>
        /// Takes focus and captures the mouse so the matching mouse-up arrives even if the pointer
        /// leaves the control. It records the top price and the hit result that the drag and
        /// mouse-up code use later.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            Focus();
            Capture = true;

            // A click that toggles the info presenter is consumed here and changes no drag state.
            if (infoPresenter.TryToggle(true))
                return;
            dragStarted = false;

            mouseDownCenterPrice = scaleSettings.BasePrice;
            dragMode = DragMode.None;

            var hoverObject = HitTest(e.X, e.Y);
            mouseDownHit = hoverObject;

            var selectedAccounts = new List<com.TalnoNor.Trading.cache.Account> { TradingAccount };

            var areSelectedAccountVerified = HasTradableAccounts(selectedAccounts);
            var canShowOrderCancelConfirmationWindow = areSelectedAccountVerified && !com.TalnoNor.Trading.util.Utils.oneClickTrading && hoverObject.Area == ChartMode.CancelButton;
            // Without one-click trading, a left click on a cancel button at a price enters
            // context-menu mode, but only when orders exist at that price. With no orders it
            // returns early, skipping the rest, including the redraw.
            if (canShowOrderCancelConfirmationWindow && e.Button == MouseButtons.Left && hoverObject.Price != 0.0 && IsOrderingEnabled)
            {
                var ordersToCancel = GroupOrdersByPrice(account, instrument, GetOrderPrice, hoverObject.Price, null, SelectedProductType);
                if (ordersToCancel.Count == 0)
                    return;
                else
                    dragMode = DragMode.ContextMenu;
            }

            // && binds tighter than ||: a profit/loss level always starts a drag, and the order
            // buttons start one only in booker mode with ordering disabled. A volume-profile hit
            // below overrides both.
            if (hoverObject.Area == ChartMode.ProfitLossLevel || isBookerMode && !IsOrderingEnabled && (hoverObject.Area == ChartMode.CancelButton || hoverObject.Area == ChartMode.ModifyButton || hoverObject.Area == ChartMode.ReverseButton))
                dragMode = DragMode.Drag;

            if (hoverObject.Area == ChartMode.VolumeProfile)
                dragMode = DragMode.VolumeProfileDrag;

            // A right click on the overlay installs a fresh empty ContextMenuStrip as the
            // control's menu, while a left click is forwarded to the overlay panel.
            void handleOverlayMouseDown() { 
                if(e.Button == MouseButtons.Right) {
                    ContextMenuStrip = overlayPanel != null 
                        ? new System.Windows.Forms.ContextMenuStrip()
                        : null;
                }

                if(e.Button == MouseButtons.Left)
                    overlayPanel?.HandleMouseDown(e);
                
            }
            if(hoverObject.Area == ChartMode.OverlayControl) { 

                handleOverlayMouseDown();
            }
            else {
                // Clearing the menu everywhere else means a right click outside the overlay shows
                // no context menu.
                ContextMenuStrip = null;
            }

            // Marks the row under a modify or reverse button for highlighting; OnMouseUp resets it
            // to -1.
            if (areSelectedAccountVerified && !com.TalnoNor.Trading.util.Utils.oneClickTrading && IsOrderingEnabled && ShowLots && hoverObject.Price != 0.0)
                if (hoverObject.Area == ChartMode.ModifyButton || hoverObject.Area == ChartMode.ReverseButton)
                    highlightedPrice = hoverObject.Price;
            panelHost.NeedsRedraw = true;
        }

        /// <summary>
        /// Ends any drag and, if orders were being moved, sends one modification for the accepted
        /// ones. This happens only when the target price differs from the price under the original
        /// mouse-down and the last hover point lies inside the control.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            Capture = false;
            dragMode = DragMode.None;
            highlightedPrice = -1;

            if (m_movementOrders.Count > 0)
            {
                // All moved orders share the target price of the first entry.
                var modifyToPrice = m_movementOrders[0].TargetPrice;
                var rcHover = ClientRectangle.Contains(hoverInfo.X, hoverInfo.Y);
                if (mouseDownHit.Price != modifyToPrice && rcHover)
                {
                    var orderToModify = new List<OrderTypes.ProtectiveOrder>();
                    // Stop-loss orders are kept only when IsPriceLessOrEqualToLeft holds for their
                    // trigger and current price, and take-profit orders only when
                    // IsPriceLessOrEqualToRight holds. Other orders are always kept, and each kept
                    // order is also recorded in modifyingOrders.
                    for (int i = 0; i < m_movementOrders.Count; ++i)
                        if (!m_movementOrders[i].Order.IsSLOrder || com.TalnoNor.Trading.util.Utils.IsPriceLessOrEqualToLeft(((OrderBase)m_movementOrders[i].Order).TriggerPrice, ((OrderBase)m_movementOrders[i].Order).GetCurrentPrice()))
                            if (!m_movementOrders[i].Order.IsTPOrder || com.TalnoNor.Trading.util.Utils.IsPriceLessOrEqualToRight(((OrderBase)m_movementOrders[i].Order).TriggerPrice, ((OrderBase)m_movementOrders[i].Order).GetCurrentPrice()))
                            {
                                orderToModify.Add(m_movementOrders[i].Order);
                                modifyingOrders.Add(m_movementOrders[i]);
                            }
                    
                    var sendFrom = isBookerMode  ? com.TalnoNor.Trading.util.PlacedFrom.LADDER_VIEW : com.TalnoNor.Trading.util.PlacedFrom.SCALPER;
                    // The request runs on the thread pool with its arguments packed in order:
                    // orders, price, a callback that removes pending entries, the response
                    // callback, and the placement source.
                    System.Threading.Tasks.Task.Run(() => RunModifyOrdersAsync(new object[] { orderToModify, modifyToPrice, new PendingOrderCallback(RemovePendingOrder), new CloseCallback(OnOrderResponse), sendFrom }));
                }
            }
            // Cleared in every case, so a finished or rejected drag never carries over to the next
            // one.
            m_movementOrders.Clear();
            panelHost.NeedsRedraw = true;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            isMouseOver = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            overlayPanel.HandleMouseLeave(e);

            isMouseOver = false;
            panelHost.NeedsRedraw = true;
        }

        #endregion

        /// <summary>
        /// Safe to call before panelHost exists; it only sets the flag.
        /// </summary>
        public void RequestRedraw()
        {
            if (panelHost != null)
                panelHost.NeedsRedraw = true;
        }

        /// <summary>
        /// Nothing is drawn here directly. The content already rendered into panelHost's bitmap is
        /// selected into a memory DC compatible with the window and copied with a SRCCOPY BitBlt.
        /// The temporary DC is deleted and the HDC released, because GetHdc must be paired with
        /// ReleaseHdc before the Graphics can be used again.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var gr = e.Graphics;
            var gr_hdc = gr.GetHdc();
            var tmp = Core2.ChartHostRegistry.CreateCompatibleDC(gr_hdc);
            Assets.NativeGdi.SelectObject(tmp, panelHost.BitmapHandle);
            Core2.ChartHostRegistry.BitBlt(gr_hdc, 0, 0, clientWidth, clientHeight, tmp, 0, 0, Core2.ChartHostRegistry.TernaryRasterOperations.SRCCOPY);
            Core2.ChartHostRegistry.DeleteDC(tmp);
            gr.ReleaseHdc(gr_hdc);
        }

        /// <summary>
        /// Draws a full frame. The ladder items are copied under their lock, so drawing works on a
        /// stable snapshot while other code changes the list.
        /// </summary>
        private void PaintContent(Graphics gr)
        {
            gr.Clear(backgroundColor);
            var dataCopy = new List<LadderItem>();

            if (ladderItems != null)
                lock (ladderItems)
                    dataCopy.AddRange(ladderItems);

            // With no instrument or no items, a message is shown and needsRebuild is set to
            // request new data.
            if (instrument == null || dataCopy == null || dataCopy.Count == 0)
            {
                if (useAlternateMessage)
                    DrawMessage(gr, alternateMessage);
                else
                    DrawMessage(gr, defaultMessage);

                needsRebuild = true;
                return;
            }

            // Rows that fit in the ladder height; the cached items are reused only when their
            // first price equals the top price and their count equals this row count, otherwise
            // they are rebuilt.
            var closest4PriceToCenter = scaleSettings.TicksForHeight(ladderRect.Height);
            var needToRecalc = false;
            if (dataCopy.Count > 0 && dataCopy[0].Price != scaleSettings.BasePrice)
                needToRecalc = true;
            else if (dataCopy.Count != closest4PriceToCenter)
                needToRecalc = true;

            if (needToRecalc)
            {
                // The rebuild also refreshes the maximum bid and ask volumes through the ref
                // arguments.
                dataCopy = BuildLadderItems(ref maxBidVolume, ref maxAskVolume, dataCopy);
                // A ladder more than one row short is treated as still loading. For example, with
                // 30 rows, 28 items show the message and 29 items continue.
                if (dataCopy.Count < closest4PriceToCenter - 1)
                {
                    DrawMessage(gr, "Loading data...");
                    ((Charting.IInstrumentView)infoPresenter).Draw(gr);
                    return;
                }

                needsRebuild = true;
            }

            // Orders are grouped for every price (-1), and the result is kept in priceLevels for
            // drawing the market depth.
            priceLevels = GroupOrdersByPrice(account, instrument, GetOrderPrice, -1, scalperRenderer, SelectedProductType);

            // Auto-centering runs while the Autocenter setting is on, or once per request, and never
            // while a queued move is still playing out; a zero tick size, centre or bid/ask price
            // would make the tick counts below meaningless.
            if (scaleSettings.TickSize != 0 && !centeringInProgress && bestBid != 0 && bestAsk != 0 && scaleSettings.BasePrice != 0 && (autoCenter || needsAutocenter))
            {
                // centerPrice is the price at the vertical middle of the ladder. linesToBottomLine
                // counts ticks from it down to the bid, and linesToTopLine counts ticks from the
                // ask up to the top edge. Bottom mode, or CenterOnPrice, measures the top from the
                // bid instead, and Top mode measures the bottom to the ask.
                var centerPrice = scaleSettings.PriceAtPixel(ladderRect.Y + ladderRect.Height / 2, ladderRect.Y, ladderRect.Height, bestBid, bestAsk);
                var linesToBottomLine = (int)instrument.CaclulateTicks(centerPrice, (decimal)bestBid - (decimal)centerPrice, true) * Math.Sign(centerPrice - bestBid);
                var linesToTopLine = (int)instrument.CaclulateTicks(bestAsk, (decimal)scaleSettings.PriceAtHeight(ladderRect.Height, bestBid, bestAsk) - (decimal)bestAsk, true) * Math.Sign(bestAsk - scaleSettings.PriceAtHeight(ladderRect.Height, bestBid, bestAsk));
                if (CenterOnPrice || autocenterType == AutocenterType.Bottom)
                    linesToTopLine = (int)instrument.CaclulateTicks(bestBid, (decimal)scaleSettings.PriceAtHeight(ladderRect.Height, bestBid, bestAsk) - (decimal)bestBid, true) * Math.Sign(bestBid - scaleSettings.PriceAtHeight(ladderRect.Height, bestBid, bestAsk));
                else if (autocenterType == AutocenterType.Top)
                    linesToBottomLine = (int)instrument.CaclulateTicks(centerPrice, (decimal)bestAsk - (decimal)centerPrice, true) * Math.Sign(centerPrice - bestAsk);

                var removeTopLines = false;
                var removeBottomLines = false;
                // A one-off request always moves the ladder: toward the top when the bottom
                // distance is smaller, otherwise toward the bottom.
                if (needsAutocenter)
                {
                    removeTopLines = linesToBottomLine < linesToTopLine;
                    removeBottomLines = !removeTopLines;
                }

                // Recentering starts when the bid comes within 3 ticks of the middle. The target
                // is the rounded mid price, or the bid or ask depending on the mode.
                if ((linesToBottomLine < 3 || removeTopLines))
                {
                    var center = scaleSettings.RoundPrice((bestAsk + bestBid) / 2);
                    if (CenterOnPrice || autocenterType == AutocenterType.Bottom)
                        center = scaleSettings.RoundPrice(bestBid);
                    else if (autocenterType == AutocenterType.Top)
                        center = scaleSettings.RoundPrice(bestAsk);

                    // A move of more than 50 three-tick steps (150 ticks) jumps straight to the
                    // target. Shorter moves queue prices three ticks apart. Example with tick
                    // 0.25, center 100.00 and target 101.25: 100.00 and 100.75 are queued, the
                    // loop stops at 101.50, and then 101.25 is added.
                    if (Math.Abs((decimal)(center - centerPrice) / (decimal)(scaleSettings.TickSize * 3)) > 50)
                        centerQueue.Enqueue(center);
                    else
                    {
                        decimal centerUP = (decimal)centerPrice;
                        while (centerUP < (decimal)center)
                        {
                            centerQueue.Enqueue((double)centerUP);
                            centerUP += (decimal)(scaleSettings.TickSize * 3);
                        }
                        if ((double)centerUP != center)
                            centerQueue.Enqueue(center);
                    }
                }
                else if (linesToTopLine <= 3 || removeBottomLines)
                {
                    // Mirrors the upward case with a descending loop that uses >=. Example with
                    // tick 0.25, center 100.00 and target 98.75: 100.00 and 99.25 are queued, the
                    // loop stops at 98.50, and then 98.75 is added.
                    var center = scaleSettings.RoundPrice((bestAsk + bestBid) / 2);
                    if (CenterOnPrice || autocenterType == AutocenterType.Bottom)
                        center = scaleSettings.RoundPrice(bestBid);
                    else if (autocenterType == AutocenterType.Top)
                        center = scaleSettings.RoundPrice(bestAsk);

                    if (Math.Abs((decimal)(center - centerPrice) / (decimal)(scaleSettings.TickSize * 3)) > 50)
                        centerQueue.Enqueue(center);
                    else
                    {
                        decimal centerDown = (decimal)centerPrice;
                        while (centerDown >= (decimal)center)
                        {
                            centerQueue.Enqueue((double)centerDown);
                            centerDown -= (decimal)(scaleSettings.TickSize * 3);
                        }
                        if ((double)centerDown != center)
                            centerQueue.Enqueue(center);
                    }
                }
                // Blocks new centering decisions until the queue is drained at the end of
                // painting; the one-off request is consumed.
                centeringInProgress = true;
                needsAutocenter = false;
            }

            // Layers are drawn back to front: grid, side panel content, market depth, time and
            // sales, overlay, cells, tooltip, and last the info presenter, so it stays on top.
            DrawTickGrid(gr); // Grid

            if (showSidePanel)
                Cumulative.Draw(gr, profileRect, dataCopy.ToArray(), maxBidVolume, maxAskVolume, scalperRenderer.BuyBrush, scalperRenderer.SellBrush, scalperRenderer.TextFont, instrument, scalperRenderer.MaxVolumeBidBackgroundColor, scalperRenderer.MaxVolumeAskBackgroundColor);

            if (showSidePanel)
            {
                // Exactly three overlay indicators and three impulse indicators are drawn, at
                // indices 0 to 2.
                overlayIndicators[0].Draw(gr, sidePanelRect, scaleSettings.PixelsPerTick, ladderRect.Height);
                overlayIndicators[1].Draw(gr, sidePanelRect, scaleSettings.PixelsPerTick, ladderRect.Height);
                overlayIndicators[2].Draw(gr, sidePanelRect, scaleSettings.PixelsPerTick, ladderRect.Height);
            }

            if (showSidePanel)
            {
                ImpulseIndicators[0].DrawImpulseBars(gr, indicatorRect0);
                ImpulseIndicators[1].DrawImpulseBars(gr, indicatorRect1);
                ImpulseIndicators[2].DrawImpulseBars(gr, indicatorRect2);
            }

            if (showSidePanel)
                tickRenderer.DrawTicks(gr, sidePanelRect, quoteHistory.ToArray(), ladderRect.Height);

            List<OrderTypes.Position2> positions = null;
            // Positions are gathered only in booker mode. A missing data cache yields an empty
            // list, and outside booker mode null is passed.
            if (isBookerMode && account != null)
                positions = ((com.TalnoNor.Trading.cache.DataCacheBusinessObject)account).FDataCache?.OpenOrdersCache.GetPositions(instrument, account) ?? new List<OrderTypes.Position2>();
            // The position is passed only when showPosition is set, and the highlight only when
            // lots are shown; -1 means no highlight.
            scalperRenderer.DrawMarketDepth(gr, ladderRect, instrument, account, bestBid, bestAsk, dataCopy.ToArray(), showPosition ? currentPosition : null, hoverInfo, priceLevels, isMouseOver, IsOrderingEnabled, ShowLots ? highlightedPrice : -1, m_movementOrders, headerRect, positions);

            // Receives sidePanelRect, which LayoutControls sets to Rectangle.Empty when the side
            // panel is hidden.
            timeSalesRenderer.Draw(gr, sidePanelRect, tradeHistory.ToArray(), bestAsk, bestBid, instrument, scalperRenderer.TextFont, scalperRenderer.BuyBrush, scalperRenderer.SellBrush, ladderRect.Height);

            overlayPanel.Draw(gr);

            var overlayRect = overlayPanel.Bounds;
            // A one-pixel vertical divider is drawn just left of the overlay panel.
            gr.DrawLine(infoGridPen, overlayRect.X - 1, overlayRect.Y, overlayRect.X - 1, overlayRect.Y + overlayRect.Height);

            DrawLadderCells(gr);

            DrawHoverTooltip(gr);

            ((Charting.IInstrumentView)infoPresenter).Draw(gr);

            // Only one queued center is applied per paint, and each application requests another
            // redraw, so the ladder scrolls step by step. Once the queue is empty, auto-centering
            // is allowed again.
            if (centerQueue.Count > 0)
            {
                double dataCenter = centerQueue.Dequeue();
                scaleSettings.Recenter(ladderRect, (decimal)dataCenter);
                panelHost.NeedsRedraw = true;
            }
            else
                centeringInProgress = false;
        }

        /// <summary>
        /// The text is centred in the whole client area, not just the ladder.
        /// </summary>
        private void DrawMessage(Graphics gr, string txt = "Loading data...")
        {
            gr.DrawString(txt, Font, labelBrush, ClientRectangle, RenderResources.CenterFormat);
        }

        /// <summary>
        /// Walks rows across the whole client height, not only the ladder, and computes each row's
        /// price as i ticks below the top price.
        /// </summary>
        private void DrawTickGrid(Graphics gr)
        {
            var rowCount = scaleSettings.TicksForHeight(clientHeight);
            int y;
            double price;
            // Lines are drawn half a row down, so they fall through the row centre.
            var stepToTickOffset = (int)Math.Round(scaleSettings.PixelsPerTick / 2d);
            for (int i = 0; i < rowCount; ++i)
            {
                y = sidePanelRect.Y + ladderRect.Y + i * scaleSettings.PixelsPerTick;
                price = (double)instrument.CalculatePrice(scaleSettings.BasePrice, -i, true);

                // Both steps are multiples of the value NextPrice returns here. If that is 0.25
                // and ColumnWidth is 10, major lines fall at multiples of 2.50; if RowHeight is 4,
                // minor lines fall at multiples of 1.00.
                var ticksize = scaleSettings.NextPrice(price, 0);
                var largeStepInTick = RowHeight * ticksize;
                var bigStepInTicks = ColumnWidth * ticksize;

                // A row gets a line when its grid is shown and its price is an exact multiple of the step, with the
                // comparison done in decimal so float error does not hide matches; major lines
                // take priority over minor ones.
                if (showMajorGridLines && (decimal)price % (decimal)bigStepInTicks == 0)
                    gr.DrawLine(majorGridPen, 0, y + stepToTickOffset, clientWidth, y + stepToTickOffset);
                else if (showMinorGridLines && (decimal)price % (decimal)largeStepInTick == 0)
                    gr.DrawLine(minorGridPen, 0, y + stepToTickOffset, clientWidth, y + stepToTickOffset);
            }
        }
    }
}
