/*
 * Handles teardown, layout, mouse input, quote updates and ladder painting for the scalper
 * price-ladder control. None of the mouse or quote handlers paint. They update state such as the
 * top price, the drag mode or the tracked markers, then set
 * backBuffer.BackBufferForegroundContent. OnPaint only copies the prepared back-buffer bitmap to
 * the screen. DrawLadder renders the ladder onto a supplied Graphics, recomputes tracked orders
 * and drives auto-centering. It queues intermediate top prices and consumes one per pass.
 * LayoutControls derives every capture rectangle from captureWidth, captureHeight, customMode and
 * actionVisible, so it must be rerun whenever those inputs change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using System.Threading;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using System.Linq.Expressions;
using Dispatch;
using IOrderEntryView;
using Localization;

namespace App.Scalper
{
    public partial class ScalperControl : Control, IControlTitle, IQuoteListener, IThemeable, IOrderTypeSelectControlsContainer
    {
        #region Обработка событий
        /// <summary>
        /// Tears the control down. It stops and disposes the sync timer and detaches the
        /// order-manager, status-message and trading-manager handlers. It then drops the quote
        /// subscription and frees the back buffer, with base.Dispose last. Removal works with
        /// freshly created delegates because delegate equality compares target and method, not
        /// instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (syncTimer != null)
            {
                // Stopping the timer before disposing it prevents a further scheduled callback
                // from being queued.
                syncTimer.Change(Timeout.Infinite, Timeout.Infinite);
                syncTimer.Dispose();
                // Nulling the field makes the guard above skip this block on a second Dispose
                // call.
                syncTimer = null;
            }

            AppContext2.AppContext.CurrentUser().Context.GetOrderManager().RemoveOrderAddedListener(new Action<DataCache, Calendar.Order>(OnOrderUpdated));
            AppContext2.AppContext.CurrentUser().Context.GetOrderManager().RemoveOrderChangedListener(new Action<DataCache, Calendar.Order>(OnOrderUpdated));
            AppContext2.AppContext.CurrentUser().Context.GetOrderManager().RemoveOrderFilledListener(new Action<DataCache, Calendar.Order>(OnOrderUpdated));
            AppContext2.AppContext.CurrentUser().Context.GetOrderManager().RemoveOrderOpenedListener(new OrderEventHandler(OnOrderOpened));
            AppContext2.AppContext.CurrentUser().Context.GetOrderManager().RemovePositionClosedListener(new PositionEventHandler(OnOrderClosed));
            AppContext2.AppContext.CurrentUser().Context.GetOrderManager().RemoveOrderCancelledListener(new OrderEventHandler(OnOrderUpdated));
            AppContext2.AppContext.CurrentUser().Context.GetOrderManager().RemoveOrderRejectedListener(new OrderEventHandler(OnOrderUpdated));
            AppContext2.AppContext.CurrentUser().Context.GetOrderManager().RemoveOrderModifiedListener(new Action<DataCache, Calendar.Order>(OnOrderUpdated));

            if (messageSource != null)
                messageSource.RemoveMessageHandler(new Action<string>(OnStatusMessage));
            if (tradingManager != null)
            {
                tradingManager.OnBeforeSubmitOrder -= UpdateDurationAndExpiry;
                // Clearing the reference after unsubscribing makes a repeated Dispose skip this
                // block.
                tradingManager = null;
            }

            // After this, newQuote is no longer called for the current tradable.
            UnsubscribeFromQuotes();
            // The buffer is handed to GdiHelper before its own Dispose.
            GdiHelper.ReleaseBackBuffer(backBuffer);
            if (backBuffer != null)
                backBuffer.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Recomputes every hit and draw rectangle from the control size and mode flags. For
        /// example, with customMode off and captureHeight 600, the main table height is 600 - 27 -
        /// 30 - 1 = 542, starting at Y 0. With customMode on and a 16-pixel row, the settings strip
        /// and footer vanish. The table then starts at Y 16 with height 600 - 27 - 16 = 557, and
        /// orderInfoCaptureRect takes the 16-pixel strip above it.
        /// </summary>
        private void LayoutControls()
        {
            int actionButtonsHeight = 15;
            int actionButtonMargin = 4;
            // Height of the bottom status bar: 23 pixels plus the 4-pixel button margin, 27 in
            // all.
            int actionHeaderHeightWithMargin = 23 + actionButtonMargin;
            int customizeRegionHeight = 30;
            int footerHeight = 1;
            if (customMode)
            {
                customizeRegionHeight = 0;
                footerHeight = 0;
            }
            // The header strip follows the renderer's row height, or 16 pixels when no rendererKit
            // is set.
            int headerStringHeight = this.rendererKit != null ? this.rendererKit.RowHeight : 16;
            mainCaptureRect.Y = customMode ? headerStringHeight : 0;
            
            // корректируем прямоугольник для основной таблицы
            if (actionVisible)
            {
                // With the action area shown, the main table takes the rightmost actionWidth
                // pixels and leftActionRect the rest. For example, captureWidth 400 and
                // actionWidth 250 give a main X of 150 and width 250, and a left width of 150.
                mainCaptureRect.X = captureWidth - actionWidth;
                mainCaptureRect.Width = actionWidth;
            }
            else
            {
                mainCaptureRect.X = 0;
                mainCaptureRect.Width = captureWidth;
            }
            mainCaptureRect.Height = captureHeight - actionHeaderHeightWithMargin - customizeRegionHeight - footerHeight - (customMode ? headerStringHeight : 0);

            if (customMode)
            {
                orderInfoCaptureRect.X = mainCaptureRect.X;
                orderInfoCaptureRect.Y = 0;
                orderInfoCaptureRect.Width = mainCaptureRect.Width;
                orderInfoCaptureRect.Height = headerStringHeight;
            }
            else
            {
                orderInfoCaptureRect = System.Drawing.Rectangle.Empty;
            }

            if (actionVisible)
            {
                // A 4-pixel strip centred on the boundary between the left area and the main
                // table, spanning the table's height.
                leftAddRect.X = mainCaptureRect.X - 2;
                leftAddRect.Y = mainCaptureRect.Y;
                leftAddRect.Width = 4;
                leftAddRect.Height = mainCaptureRect.Height;
            }
            else
            {
                leftAddRect = System.Drawing.Rectangle.Empty;
            }

            if (actionVisible)
            {
                leftActionRect.X = 0;
                leftActionRect.Y = 0;
                leftActionRect.Width = captureWidth - actionWidth;
                // Unlike the main table, this height does not subtract the header strip, so in
                // custom mode the left area runs from Y 0 down to the settings region.
                leftActionRect.Height = captureHeight - actionHeaderHeightWithMargin - customizeRegionHeight - footerHeight;
            }
            else
            {
                leftActionRect = System.Drawing.Rectangle.Empty;
            }

            // Rectangle is a struct, so graphicsCaptureRect gets a copy of the left area's current
            // bounds.
            graphicsCaptureRect = leftActionRect;

            if (!customMode)
            {
                // The settings strip sits directly above the status bar. It splits into three
                // equal columns, and the last one absorbs any remainder. Each column has a header
                // on the top half and two sub-cells below. For width 400: settingWidth 133, the
                // third column is 134 wide and settingHeight is 15.
                settingsCaptureRect = new Rectangle(0, captureHeight - actionHeaderHeightWithMargin - customizeRegionHeight, captureWidth, customizeRegionHeight);
                int settingWidth = settingsCaptureRect.Width / 3;
                int settingHeight = settingsCaptureRect.Height / 2;

                settingsGroupVolumeCaptureHeader = new Rectangle(settingsCaptureRect.X, settingsCaptureRect.Y, settingWidth, settingHeight);
                settingsGroupMarketActionsCaptureHeader = new Rectangle(settingsCaptureRect.X + settingWidth, settingsCaptureRect.Y, settingWidth, settingHeight);
                settingsAlertsCaptureHeader = new Rectangle(settingsCaptureRect.X + 2 * settingWidth, settingsCaptureRect.Y, settingsCaptureRect.Width - 2 * settingWidth, settingHeight);

                // подзаголовки 
                settingsGroupVolumeCapture = new Rectangle(settingsCaptureRect.X, settingsCaptureRect.Y + settingHeight, settingWidth / 2, settingHeight);
                // The second sub-cell runs up to the header's Right, so the odd pixel lost in
                // settingWidth / 2 lands here. For settingWidth 133 the first cell is 66 and the
                // second is 67.
                settingsQTYAndVolumeCapture = new Rectangle(settingsCaptureRect.X + settingWidth / 2, settingsCaptureRect.Y + settingHeight, settingsGroupVolumeCaptureHeader.Right - (settingsCaptureRect.X + settingWidth / 2), settingHeight);

                // Integer math: 2 * settingWidth / 2 is exactly settingWidth, so this starts at
                // the second column. 3 * settingWidth / 2 (199 for 133) starts its second
                // sub-cell.
                settingsGroupMarketActionsCapture = new Rectangle(settingsCaptureRect.X + 2 * settingWidth / 2, settingsCaptureRect.Y + settingHeight, settingWidth / 2, settingHeight);
                settingsEmptyDOMActionsCapture = new Rectangle(settingsCaptureRect.X + 3 * settingWidth / 2, settingsCaptureRect.Y + settingHeight, settingsGroupMarketActionsCaptureHeader.Right - (settingsCaptureRect.X + 3 * settingWidth / 2), settingHeight);

                int alertsHeaderWidth = (settingsCaptureRect.Width - 2 * settingWidth) / 2;
                settingsAlertsOnScreenCapture = new Rectangle(settingsCaptureRect.X + 2 * settingWidth, settingsCaptureRect.Y + settingHeight, alertsHeaderWidth, settingHeight);
                // Because settingsCaptureRect.X is 0, this width stretches the last cell to the
                // strip's right edge.
                settingsAlertsSpoofingCapture = new Rectangle(settingsAlertsOnScreenCapture.Right, settingsCaptureRect.Y + settingHeight, settingsCaptureRect.Width - settingsAlertsOnScreenCapture.Right, settingHeight);
            }
            else
            {
                // In custom mode no settings strip exists, so all its cells are emptied and hit
                // tests against them cannot match.
                settingsCaptureRect = settingsGroupVolumeCaptureHeader = settingsGroupMarketActionsCaptureHeader = settingsAlertsCaptureHeader = settingsGroupVolumeCapture = settingsQTYAndVolumeCapture = settingsGroupMarketActionsCapture = settingsEmptyDOMActionsCapture = settingsAlertsOnScreenCapture = settingsAlertsSpoofingCapture = actionMPendingButtonCaptureRect = Rectangle.Empty;
            }
            
            // The status bar starts at X 1 and is captureWidth + 1 wide. With captureWidth 400:
            // width 401 and a third of 133, reduced to 132. Buy sits at X 1, sell at X 134, and
            // pending at X 267 with width 401 - 266 = 135, taking the rest.
            statusBarCaptureRect = new Rectangle(1, captureHeight - actionHeaderHeightWithMargin, captureWidth + 1, actionHeaderHeightWithMargin);
            int actionMCaptureWidth = statusBarCaptureRect.Width / 3;
            actionMCaptureWidth--; // расчёт разбивает сервисную область доступную для действий на три части не полностью, между ними небольшой зазор в 2 пикселя. чтобы это исправить для первых двух, сузим их на 1
            actionMBuyWholeButtonCaptureRect = new Rectangle(statusBarCaptureRect.X, statusBarCaptureRect.Y + actionButtonMargin, actionMCaptureWidth, statusBarCaptureRect.Height);
            actionMSellMarketButtonCaptureRect = new Rectangle(statusBarCaptureRect.X + actionMCaptureWidth + 1, statusBarCaptureRect.Y + actionButtonMargin, actionMCaptureWidth, statusBarCaptureRect.Height);
            actionMPendingButtonCaptureRect = new Rectangle(statusBarCaptureRect.X + 2 * actionMCaptureWidth + 2, statusBarCaptureRect.Y + actionButtonMargin, statusBarCaptureRect.Width - (2 * actionMCaptureWidth + 2), statusBarCaptureRect.Height);
            
            actionsCaptureRect.Rect = statusBarCaptureRect; //Хелпер координат кнопок
            // высоты штрихов для колонок данных, чтобы было удобней откручивать в зависимости от высоты строки
            int performedY = rendererKit.RowHeight + footerHeight + 3;
            if (actionVisible)
            {
                // The three step lines are 15 pixels wide at offsets 15, 45 and 75 inside the left
                // area, leaving 15-pixel gaps between them.
                bidStepLine1.X = leftActionRect.X + actionButtonsHeight;
                bidStepLine1.Y = performedY;
                bidStepLine1.Width = actionButtonsHeight;
                bidStepLine1.Height = captureHeight - performedY * 2 - actionHeaderHeightWithMargin - customizeRegionHeight - footerHeight;
                
                bidStepLine2.X = leftActionRect.X + 3 * actionButtonsHeight;
                bidStepLine2.Y = performedY;
                bidStepLine2.Width = actionButtonsHeight;
                bidStepLine2.Height = captureHeight - performedY * 2 - actionHeaderHeightWithMargin - customizeRegionHeight - footerHeight;

                askStepLine1.X = leftActionRect.X + 5 * actionButtonsHeight;
                askStepLine1.Y = performedY;
                askStepLine1.Width = actionButtonsHeight;
                askStepLine1.Height = captureHeight - performedY * 2 - actionHeaderHeightWithMargin - customizeRegionHeight - footerHeight;
            }
            else
            {
                bidStepLine1 = bidStepLine2 = askStepLine1 = Rectangle.Empty;
            }
        }
        #endregion

        #region Методы
        /// <summary>
        /// Scrolls the ladder so the top price moves k ticks lower, via CalculatePrice with -k. If
        /// the result is nonzero but closer to zero than one minimal tick, it is pushed out to one
        /// tick with the same sign. For a 0.01 tick, 0.004 becomes 0.01. An exact zero stays zero
        /// because Math.Sign(0) is 0. Nothing happens without a tradable.
        /// </summary>
        public void OffsetPriceDown(int k)
        {
            if (tradable == null)
                return ;
            double d = (double)tradable.CalculatePrice(rendererKit.GetTopPrice(), -k, true);
            double psGlass = rendererKit.GetTickSize(rendererKit.GetTopPrice(), Calendar.PriceStep.Minimal);
            if (Math.Abs(d) < psGlass)
                d = Math.Sign(d) * psGlass;
            rendererKit.SetTopPrice(d);
            backBuffer.BackBufferForegroundContent = true;
        }

        /// <summary>
        /// Moves the top price k ticks higher, with no clamping, and flags a redraw.
        /// </summary>
        public void OffsetPriceUp(int k)
        {
            if (tradable == null)
                return ;
            rendererKit.SetTopPrice((double)tradable.CalculatePrice(rendererKit.GetTopPrice(), k, true));
            backBuffer.BackBufferForegroundContent = true;
        }

        private void SubscribeToQuotes()
        {
            if (tradable != null)
                tradable.SubscribeListener(this, QuoteEvent.NEW_QUOTE);
        }

        private void UnsubscribeFromQuotes()
        {
            if (tradable != null)
                tradable.UnsubscribeListener(this, QuoteEvent.NEW_QUOTE);
        }


        /// <summary>
        /// Routes incoming quotes by message type. Quote1 updates go to OnQuote1 and request a
        /// redraw. Quote2 only sets quoteInit. Quote3 is dropped only when both the tradable id and
        /// the quote route id differ from the current tradable's. A message matching either one is
        /// passed to OnQuote3 and triggers a redraw.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            if (message is Quote1Message)
            {
                OnQuote1((Quote1Message)message);
                backBuffer.BackBufferForegroundContent = true;
            }
            else if (message is Quote2Message)
            {
                quoteInit = true;
            }
            else if (message is Quote3Message)
            {
                if (tradable != null)
                    if (tradable.TradableId != message.TradableId && tradable.QuoteRouteId != message.QuoteRouteId)
                    {
                        return;
                    }
                OnQuote3((Quote3Message)message);
                backBuffer.BackBufferForegroundContent = true;
            }
        }

        /// <summary>
        /// Starts a mouse interaction. Capturing the mouse keeps move and up events arriving after
        /// the pointer leaves the control. The hit test is saved in hitTestMouseDown so OnMouseUp
        /// can compare prices. The drag mode is reset, then chosen from the hit kind. Order
        /// dragging needs a trading permission that passes at least one of the three
        /// ConfirmActionWithAccount checks.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            this.Focus();
            this.Capture = true;

            isDoubleClick = false;
            verticalFrame = rendererKit.GetTopPrice();

            CapturedMouseOn = DragMode.NONE;
            HitTestResult ht = HitTest(e.X, e.Y);
            hitTestMouseDown = ht;

            List<Account> clist = new List<Account>();
            clist.Add(CurrentAccount);
            bool canTrade = OrderService.ConfirmActionWithAccount(
                    clist, tradable, 10030, SelectedProductType, -1, -1, -1, false, false, false, true, (DataCache2)null, true, false).IsSuccess
                || OrderService.ConfirmActionWithAccount(
                    clist, tradable, 10031, SelectedProductType, -1, -1, -1, false, false, false, true, (DataCache2)null, true, false).IsSuccess
                || OrderService.ConfirmActionWithAccount(
                    clist, tradable, 10073, SelectedProductType, -1, -1, -1, false, false, false, true, (DataCache2)null, true, false).IsSuccess;
            // Order dragging starts only on a left press over a nonzero scale price, outside demo
            // mode, with trading active. When no order is grouped at that price, the method
            // returns here. It then skips all later hit handling and the redraw flag at the end.
            if (canTrade && !Utils.IsDemo() && ht.hit == HitTestKind.HitScaleArea && e.Button == MouseButtons.Left && ht.value != 0 && IsTradingActive)
            {
                if (GroupOrders(dataCache, tradable, new Func<Calendar.Order, double>(GetOrderPrice), ht.value, null, SelectedProductType).Count == 0)
                {
                    return;
                }
                CapturedMouseOn = DragMode.DRAGGING_ORDER;
            }
            // In custom mode with trading inactive, pressing on the scale, ask or bid columns is
            // treated like a header press and starts column moving.
            if (ht.hit == HitTestKind.HitHeader || (customMode && !IsTradingActive && (ht.hit == HitTestKind.HitScaleArea || ht.hit == HitTestKind.HitAsk || ht.hit == HitTestKind.HitBid)))
            {
                CapturedMouseOn = DragMode.HEADER_COLUMN_MOVE;
            }
            if (ht.hit == HitTestKind.HitSplitter)
            {
                CapturedMouseOn = DragMode.RESIZE_COLUMN;
            }
            if (ht.hit == HitTestKind.HitActions)
            {
                if (e.Button == MouseButtons.Right)
                {
                    // A right press on the actions area installs a fresh empty context menu. Any
                    // press outside that area clears the menu below.
                    ContextMenuStrip = actionsCaptureRect == null ? null : new ContextMenuStrip();
                }
                if (e.Button == MouseButtons.Left)
                {
                    if (actionsCaptureRect != null)
                        actionsCaptureRect.processMousePressed(e);
                }
            }
            else
            {
                ContextMenuStrip = null;
            }
            // With quick OCO on, pressing a bid or ask price records it as entryPoint. DrawLadder
            // passes that value to the ladder renderer, and OnMouseUp resets it to -1.
            if (canTrade && !Utils.IsDemo() && IsTradingActive && IsQuickOcoEnabled && ht.value != 0)
            {
                if (ht.hit == HitTestKind.HitBid || ht.hit == HitTestKind.HitAsk)
                {
                    entryPoint = ht.value;
                }
            }
            backBuffer.BackBufferForegroundContent = true;
        }

        /// <summary>
        /// Ends a mouse interaction. If markers were collected on press, the first marker's order
        /// price is compared with the price under the original press. When they differ and the
        /// pointer is still inside the client area, the qualifying orders are handed to a
        /// thread-pool worker. Markers are cleared either way, so the next press starts empty.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.Capture = false;

            CapturedMouseOn = DragMode.NONE;
            entryPoint = -1;
            if (mouseDownMarkers.Count > 0)
            {
                double orderPrice = mouseDownMarkers[0].orderPrice;
                if ((orderPrice != hitTestMouseDown.value) && ClientRectangle.Contains(hitTestMouse.x, hitTestMouse.y))
                {
                    List<Calendar.Order> orders = new List<Calendar.Order>();
                    for (int i = 0; i < mouseDownMarkers.Count; i++)
                    {
                        // A buy order is kept only if Utils.isBuyOrderDirectionQty accepts its
                        // limit and remainder, and a sell order likewise with the sell check. An
                        // order that is neither buy nor sell passes both tests.
                        if ((!mouseDownMarkers[i].order.IsBuy() || Utils.isBuyOrderDirectionQty(mouseDownMarkers[i].order.QtyLimit, mouseDownMarkers[i].order.GetQtyLimitRemainder())) &&
                            (!mouseDownMarkers[i].order.IsSell() || Utils.isSellOrderDirectionQty(mouseDownMarkers[i].order.QtyLimit, mouseDownMarkers[i].order.GetQtyLimitRemainder())))
                        {
                            orders.Add(mouseDownMarkers[i].order);
                            draggingMarkers.Add(mouseDownMarkers[i]);
                        }
                    }
                    PlacedFrom placedFrom = customMode ? PlacedFrom.GLASS_CUST : PlacedFrom.GLASS;
                    // The worker receives its inputs packed into one object array in this order:
                    // orders, price, removal handler, completion callback, origin.
                    ThreadPoolHelper.QueueUserWorkItem(new WaitCallback(StartCancelOrdersAsync), new object[] { orders, orderPrice, new OrderRemovedHandler(RemoveTrackedOrder), new ResultCallback(OnCancelOrdersCompleted), placedFrom });
                }
            }
            mouseDownMarkers.Clear();
            backBuffer.BackBufferForegroundContent = true;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            isMouseInControl = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Lets the actions helper react to the pointer leaving, before the hover flag is
            // cleared and a redraw requested.
            actionsCaptureRect.processMouseLeft(e);
            isMouseInControl = false;
            backBuffer.BackBufferForegroundContent = true;
        }

        /// <summary>
        /// Null-checked redraw request for callers that may run before the back buffer exists or
        /// after it is released.
        /// </summary>
        public void RequestRedraw()
        {
            if (backBuffer != null)
                backBuffer.BackBufferForegroundContent = true;
        }

        /// <summary>
        /// Copies the back buffer to the screen without drawing anything itself, so the picture
        /// must already be in the buffer's bitmap. The bitmap is selected into a temporary
        /// compatible DC and blitted at the origin with SRCCOPY over captureWidth by captureHeight.
        /// The DC is then deleted and the HDC released, which Graphics needs before it can be used
        /// again.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            IntPtr targetDc = graphics.GetHdc();
            IntPtr bufferDc = GdiHelper.CreateCompatibleDC(targetDc);
            NativeInterop.Gdi32.SelectObject(bufferDc, backBuffer.BitmapHandle);
            GdiHelper.BitBlt(targetDc, 0, 0, captureWidth, captureHeight, bufferDc, 0, 0, GdiHelper.TernaryRasterOperations.SRCCOPY);
            GdiHelper.DeleteDC(bufferDc);
            graphics.ReleaseHdc(targetDc);
        }

        private void DrawLadder(Graphics gr)
        {
            gr.Clear(backgroundColor);
            // Working on a copy taken under the lock lets other threads update priceLevels while
            // the ladder draws.
            List<PriceLevel> levels = new List<PriceLevel>();
            if (priceLevels != null)
            {
                lock (priceLevels)
                {
                    levels.AddRange(priceLevels);
                }
            }
            // With no tradable or no levels, a no-data or waiting text is shown instead of the
            // ladder.
            if (tradable == null || levels == null || levels.Count == 0)
            {
                DrawMessage(gr, showNoDataMessage ? noDataMessage : waitingMessage);
                quoteInit = true;
                return;
            }

            int rowCount = rendererKit.GetRowCount(mainCaptureRect.Height);
            // A rebuild is needed when the first level no longer matches the top price, as after
            // scrolling, or the level count differs from the visible row count. If the rebuilt
            // list is still more than one row short, only a loading text is drawn.
            bool rebuild = (levels.Count > 0 && levels[0].Price != rendererKit.GetTopPrice()) || levels.Count != rowCount;
            if (rebuild)
            {
                levels = BuildLadder(ref maxBidVolume, ref maxAskVolume, levels);
                if (levels.Count < rowCount - 1)
                {
                    DrawMessage(gr, "Loading data...");
                    return;
                }
            }

            // Tracked orders are regrouped on every pass with -1 as the price and the ladder
            // renderer supplied.
            trackedOrders = GroupOrders(dataCache, tradable, new Func<Calendar.Order, double>(GetOrderPrice), -1d, ladderRenderer, SelectedProductType);

            double topPrice = rendererKit.GetTopPrice();
            // Auto-centering runs once per request, and only when tick size, both best quotes and
            // the top price are nonzero and no scroll is in progress. ticksToTop counts ticks from
            // the top price to best ask, positive when the top is above it. ticksToBottom counts
            // from best bid down to the bottom price. Ask mode measures both from the ask, Bid
            // mode both from the bid.
            if (rendererKit.TickSize != 0d && !isAutoScrolling && bestAsk != 0d && bestBid != 0d && topPrice != 0d && needsCentering)
            {
                double bottomPrice = rendererKit.GetBottomPrice(mainCaptureRect.Height);
                int ticksToTop = (int)tradable.CaclulateTicks(topPrice, (decimal)bestAsk - (decimal)topPrice, true) * Math.Sign(topPrice - bestAsk);
                int ticksToBottom = (int)tradable.CaclulateTicks(bestBid, (decimal)bottomPrice - (decimal)bestBid, true) * Math.Sign(bestBid - bottomPrice);
                if (autocenterMode == AutocenterMode.Ask)
                {
                    ticksToBottom = (int)tradable.CaclulateTicks(bestAsk, (decimal)bottomPrice - (decimal)bestAsk, true) * Math.Sign(bestAsk - bottomPrice);
                }
                else if (autocenterMode == AutocenterMode.Bid)
                {
                    ticksToTop = (int)tradable.CaclulateTicks(topPrice, (decimal)bestBid - (decimal)topPrice, true) * Math.Sign(topPrice - bestBid);
                }

                bool closerToTop = false;
                bool closerToBottom = false;
                if (needsCentering)
                {
                    // needsCentering is always true here, so exactly one of the two flags is set
                    // and one of the scroll branches below always runs.
                    closerToTop = ticksToTop < ticksToBottom;
                    closerToBottom = !closerToTop;
                }

                // Scrolling moves three ticks per step. Beyond 50 steps the target is queued alone
                // as a jump. Otherwise the path is walked. With tick 0.25, top 100 and target 102,
                // the queue is 100, 100.75, 101.5 and then 102, because 102.25 overshoots.
                decimal scrollStep = (decimal)(rendererKit.TickSize * 3d);
                if (ticksToTop < 3 || closerToTop)
                {
                    double target = GetCenteringTarget();
                    if (Math.Abs((decimal)(target - topPrice) / scrollStep) > 50m)
                    {
                        scrollQueue.Enqueue(target);
                    }
                    else
                    {
                        decimal price = (decimal)topPrice;
                        // This branch walks only upward. If the target lies below the top price,
                        // the loop adds nothing and only the target is queued.
                        while (price < (decimal)target)
                        {
                            scrollQueue.Enqueue((double)price);
                            price += scrollStep;
                        }
                        if ((double)price != target)
                            scrollQueue.Enqueue(target);
                    }
                }
                else if (ticksToBottom <= 3 || closerToBottom)
                {
                    double target = GetCenteringTarget();
                    if (Math.Abs((decimal)(target - topPrice) / scrollStep) > 50m)
                    {
                        scrollQueue.Enqueue(target);
                    }
                    else
                    {
                        decimal price = (decimal)topPrice;
                        // Walks downward. With step 0.75, top 100 and target 98.8, the queue is
                        // 100, 99.25 and then 98.8.
                        while (price >= (decimal)target)
                        {
                            scrollQueue.Enqueue((double)price);
                            price -= scrollStep;
                        }
                        if ((double)price != target)
                            scrollQueue.Enqueue(target);
                    }
                }
                // isAutoScrolling blocks new centering until the queue drains. Clearing
                // needsCentering means another request is required for the next centering.
                isAutoScrolling = true;
                needsCentering = false;
            }

            DrawGridLines(gr);
            // The left-area renderers draw only when that area is laid out; otherwise their
            // rectangles are empty.
            if (actionVisible)
            {
                depthRenderer.Draw(gr, graphicsCaptureRect, levels.ToArray(), maxBidVolume, maxAskVolume, ladderRenderer.BidColor, ladderRenderer.AskColor, ladderRenderer.TextColor, tradable, ladderRenderer.BarFont, ladderRenderer.BarScale);

                columnRenderers[0].Draw(gr, leftActionRect, rendererKit.RowHeight);
                columnRenderers[1].Draw(gr, leftActionRect, rendererKit.RowHeight);
                columnRenderers[2].Draw(gr, leftActionRect, rendererKit.RowHeight);

                stepLineRenderers[0].Draw(gr, bidStepLine1);
                stepLineRenderers[1].Draw(gr, bidStepLine2);
                stepLineRenderers[2].Draw(gr, askStepLine1);

                tradesRenderer.Draw(gr, leftActionRect, recentTrades.ToArray());
            }

            // Positions are fetched only in custom mode. Otherwise the ladder renderer receives
            // null.
            List<Calendar.IPosition> positions = null;
            if (customMode && dataCache != null)
            {
                positions = ((DataCacheBusinessObject)dataCache).FDataCache.GetUserContext().GetOrderManager().GetPositions(tradable, dataCache);
            }
            ladderRenderer.Draw(gr, mainCaptureRect, tradable, dataCache, bestBid, bestAsk, levels.ToArray(), showHoverInfo ? hoverInfo : null, hitTestMouse, trackedOrders, isMouseInControl, IsTradingActive, IsQuickOcoEnabled ? entryPoint : -1d, mouseDownMarkers, orderInfoCaptureRect, positions);
            historyRenderer.Draw(gr, leftActionRect, tradeHistory.ToArray(), bestBid, bestAsk, tradable, ladderRenderer.TextColor, ladderRenderer.BidColor, ladderRenderer.AskColor);
            actionsCaptureRect.processPaint(gr);
            Rectangle actionsRect = actionsCaptureRect.Rect;
            // Draws a vertical border one pixel left of the actions area, over its full height.
            gr.DrawLine(borderPen, actionsRect.X - 1, actionsRect.Y, actionsRect.X - 1, actionsRect.Y + actionsRect.Height);
            DrawDepthBars(gr);
            this.DrawCursorLabels(gr);

            // One queued top price is applied per pass and another redraw requested. Returning
            // early keeps isAutoScrolling set, so the four-entry queue above takes four more
            // passes before centering can trigger again.
            if (scrollQueue.Count > 0)
            {
                rendererKit.SetTopPrice(scrollQueue.Dequeue());
                backBuffer.BackBufferForegroundContent = true;
                return;
            }
            isAutoScrolling = false;
        }

        /// <summary>
        /// Returns the top price that puts the chosen price at the table's centre. With neither Bid
        /// nor Ask mode it uses the midpoint, so bid 99.5 and ask 100.5 centre on 100.
        /// </summary>
        private double GetCenteringTarget()
        {
            if (autocenterMode == AutocenterMode.Bid)
                return rendererKit.GetTopPriceForCenter(mainCaptureRect, bestBid);
            if (autocenterMode == AutocenterMode.Ask)
                return rendererKit.GetTopPriceForCenter(mainCaptureRect, bestAsk);
            return rendererKit.GetTopPriceForCenter(mainCaptureRect, (bestBid + bestAsk) / 2d);
        }

        private void DrawMessage(Graphics gr, string txt = "Loading data...")
        {
            // Centres the text over the whole client area, not just the table.
            gr.DrawString(txt, Font, textBrush, (RectangleF)ClientRectangle, Utils.CenteredFormat);
        }

        /// <summary>
        /// Draws horizontal grid lines across the whole control at each row's vertical centre. Rows
        /// cover the full captureHeight, and each row's price is found by stepping -row ticks from
        /// the top price. A price that is a multiple of RowHeight ticks gets a major line, which
        /// takes precedence. A multiple of ColumnWidth ticks gets a minor line. With tick 0.25,
        /// ColumnWidth 2 and RowHeight 10, 100 is major, 100.5 minor and 100.25 unmarked.
        /// </summary>
        private void DrawGridLines(Graphics gr)
        {
            int rowCount = rendererKit.GetRowCount(captureHeight);
            int halfRow = (int)Math.Round(rendererKit.RowHeight / 2d);
            for (int row = 0; row < rowCount; row++)
            {
                int y = leftActionRect.Y + mainCaptureRect.Y + row * rendererKit.RowHeight + halfRow;
                double price = (double)tradable.CalculatePrice(rendererKit.GetTopPrice(), -row, true);
                double tick = rendererKit.GetTickSize(price, Calendar.PriceStep.Current);
                double minorStep = ColumnWidth * tick;
                double majorStep = RowHeight * tick;
                // The remainders are taken in decimal so exact multiples such as 100 % 2.5 come
                // out as zero, free of binary floating-point error.
                if ((decimal)price % (decimal)majorStep == decimal.Zero && showMajorGridLines)
                    gr.DrawLine(majorGridPen, 0, y, captureWidth, y);
                else if ((decimal)price % (decimal)minorStep == decimal.Zero && showMinorGridLines)
                    gr.DrawLine(minorGridPen, 0, y, captureWidth, y);
            }
        }
        #endregion
    }
}
