/*
 * Draws one order or position as an interactive chart tool and turns mouse gestures on its parts
 * into trading requests. The parts are a grip, a type box, optional amount, leverage, market and
 * cancel buttons, stop-loss/take-profit handles and a connection line to the right edge. Draw lays
 * out the hit rectangles that GetCurrentSelection later tests, so hit testing always reflects the
 * last painted frame. A drag runs ProcessMoveStart to cache the related protection tools, then
 * ProcessNewPosition on each mouse move to convert Y to a price, validate it and shift attached
 * tools. ProcessMoveFinish then sends the request through the panel context and keeps pending
 * values until the supplied callback runs ResetAndUpdate or ResetTradeState. The value -1 marks an
 * unset price or Y coordinate throughout.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.enums;
using com.TalnoNor.Trading.chart.render;
using com.TalnoNor.Trading.graphics;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.extensions;

namespace App.Charting
{
    /// <summary>
    /// Class that helps draw outstanding orders.
    /// </summary>
    internal class OrderLine : VisualTradingTool, IDisposable
    {
        /// <summary>
        /// Null whenever SourceOrder is not a PendingOrder, for example for a position; branches
        /// that handle positions test it before use.
        /// </summary>
        public PendingOrder ActiveOrder
        {
            get { return SourceOrder as PendingOrder; }
        }
        protected PositionOrder Position
        {
            get
            {
                return SourceOrder as PositionOrder;
            }
        }

        /// <summary>
        /// Reference price for stop-loss/take-profit distances in DrawSlTpLabel and the target of
        /// the linked-label navigation. A non-pending source is cast directly to PositionOrder, so
        /// the source must be one of these two types or the cast throws.
        /// </summary>
        private double BasePrice
        {
            get
            {
                return ActiveOrder != null ? (double)ActiveOrder.GetPrice() : (double)((PositionOrder)SourceOrder).GetPrice();
            }
        }

        private SelectionState State
        {
            get { return (SelectionState)selection; }
        }

        /// <summary>
        /// Asks the validator whether the pending order may be cancelled; for a position
        /// ActiveOrder is null and the validator receives null.
        /// </summary>
        protected virtual bool AllowCancelOrder
        {
            get
            {
                return AmountValidator.CanCancelOrder(ActiveOrder, false, false, false).Allowed;
            }
        }
        /// <summary>
        /// Checks in a fixed order: no order, then the clearer option "PROTECTIVE_ORDERS" (which
        /// disables modification outright), then price permission and route, then the validator. A
        /// missing route does not block; only a found route with AllowPriceModify false does.
        /// </summary>
        protected virtual bool AllowModify
        {
            get
            {
                if (SourceOrder == null) return false;

                if (TradingSession.GetSettings().ClearerOptions.Contains("PROTECTIVE_ORDERS"))
                    return false;

                // Looks up the order's route on its own account; FindRoute may return null, which
                // the next line treats as allowed.
                Route route = SourceOrder.GetAccount().GetRoutes().FindRoute(SourceOrder.GetRouteId());
                bool isAllowedPrice = SourceOrder.GetAccount().GetPermissions().IsAllowed("FUNCTION_MODIFY_PRICE") && (route == null || route.AllowPriceModify);

                return AmountValidator.CanModifyOrder(ActiveOrder).Allowed && isAllowedPrice;
            }
        }
        /// <summary>
        /// The renderer null test comes first so the short-circuit keeps the later
        /// renderer.TradingEnabled access from dereferencing null; the validator must allow adding
        /// a stop-loss to this order.
        /// </summary>
        protected bool CanModifyStopLoss
        {
            get
            {
                return renderer != null && AmountValidator.CanAddSL(SourceOrder)
                    .Allowed && renderer.TradingEnabled;
            }
        }
        /// <summary>
        /// Same gate as CanModifyStopLoss, but using the take-profit validator.
        /// </summary>
        protected bool CanModifyTakeProfit
        {
            get
            {
                return renderer != null && AmountValidator.CanAddTP(SourceOrder)
                    .Allowed && renderer.TradingEnabled;
            }
        }
        /// <summary>
        /// Always false here; together with AllowCancelOrder it decides whether Draw shows the
        /// cancel button, so a derived line can enable it by overriding.
        /// </summary>
        protected virtual bool AllowClosePosition
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Gates the three-dot market button in Draw; it is never offered to demo users even when
        /// the validator allows conversion.
        /// </summary>
        protected bool CanCloseAtMarket { get { return AmountValidator.CanConvertToMarket(ActiveOrder).Allowed && !TradingSession.GetSettings().GetUser().IsDemo(); } }

        /// <summary>
        /// Display or hide the lines to a specific order
        /// </summary>
        public override bool Collapsed
        {
            get { return isCollapsed; }
            set
            {
                // The early return stops repeated sets from walking the linked tools again.
                if (isCollapsed == value) return;
                isCollapsed = value;

                // For a position, every stop-loss or take-profit order attached to it is found by
                // its own id and gets the same collapsed state; tools not found by the renderer
                // are skipped.
                if (Position != null)
                {
                    foreach (PendingOrder o in Position.GetAccount().GetOrders().GetByPosition(Position.GetId()))
                    {
                        if (o.IsSLOrder || o.IsTPOrder)
                        {
                            VisualTradingTool t = renderer.FindTool(o.GetId(), typeof(StopLossTakeProfitTool));
                            if (t != null)
                                t.Collapsed = isCollapsed;
                        }
                    }
                }
                else if (ActiveOrder != null)
                {
                    // For a pending order the protection tools are keyed by the order id plus
                    // "-SL" or "-TP", and are looked up only when the matching price is not NaN.
                    if(!double.IsNaN(ActiveOrder.GetStopLossPrice()))
                    {
                        VisualTradingTool t2 = renderer.FindTool(SourceOrder.GetId() + "-SL", typeof(StopLossTakeProfitTool));
                        if (t2 != null)
                            t2.Collapsed = isCollapsed;
                    }
                    if (!double.IsNaN(ActiveOrder.GetTakeProfitPrice()))
                    {
                        VisualTradingTool t3 = renderer.FindTool(SourceOrder.GetId() + "-TP", typeof(StopLossTakeProfitTool));
                        if (t3 != null)
                            t3.Collapsed = isCollapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Toggle the display of Order Group Lines when hovering.
        /// </summary>
        public override bool Hovered
        {
            get
            {
                return base.Hovered;
            }
            set
            {
                // Propagates only on a real change, so hover updates do not bounce between tools.
                if (base.Hovered != value)
                {
                    base.Hovered = value;

                    // A position's attached stop-loss order takes precedence; the "-SL" tool of a
                    // pending order is used only when there is no position.
                    if (Position?.GetStopLossOrder() != null)
                    {
                        VisualTradingTool t = renderer.FindTool(Position.GetStopLossOrder().GetId(), typeof(StopLossTakeProfitTool));
                        if (t != null) t.Hovered = base.Hovered;
                    }
                    else if (ActiveOrder != null && !double.IsNaN(ActiveOrder.GetStopLossPrice()))
                    {
                        VisualTradingTool t = renderer.FindTool(SourceOrder.GetId() + "-SL", typeof(StopLossTakeProfitTool));
                        if (t != null) t.Hovered = base.Hovered;
                    }

                    // Take-profit follows the same precedence as stop-loss: a position's attached
                    // order first, otherwise the "-TP" tool of a pending order with a non-NaN
                    // take-profit price.
                    if (Position?.GetTakeProfitOrder() != null)
                    {
                        VisualTradingTool t = renderer.FindTool(Position.GetTakeProfitOrder().GetId(), typeof(StopLossTakeProfitTool));
                        if (t != null) t.Hovered = base.Hovered;
                    }
                    else if (ActiveOrder != null && !double.IsNaN(ActiveOrder.GetTakeProfitPrice()))
                    {
                        VisualTradingTool t = renderer.FindTool(SourceOrder.GetId() + "-TP", typeof(StopLossTakeProfitTool));
                        if (t != null) t.Hovered = base.Hovered;
                    }
                }
            }
        }

        /// <summary>
        /// id of source
        /// </summary>
        public override string ID
        {
            // Returns "-2" when the order has been released, for example after Dispose.
            get { return SourceOrder != null ? SourceOrder.GetId() : "-2"; }
        }

        public override double Price
        {
            get
            {
                // For order type 10033 the line sits at the stop price, for any other type at the
                // order price; ActiveOrder must be non-null here.
                return ActiveOrder.GetOrderType() == 10033 ? (double)ActiveOrder.GetStopPrice() : (double)ActiveOrder.GetPrice();
            }
        }

        /// <summary>
        /// Reference price that ProcessNewPosition compares a dragged stop-loss against; virtual so
        /// a derived line can compare against another price.
        /// </summary>
        public virtual double SlComparePrice
        {
            get { return (double)ActiveOrder.GetPrice(); }
        }

        /// <summary>
        /// Reference price that ProcessNewPosition compares a dragged take-profit against.
        /// </summary>
        public virtual double TpComparePrice
        {
            get { return (double)ActiveOrder.GetPrice(); }
        }

        public override bool Visible
        {
            get
            {
                // A line without a renderer, or on a chart with trading disabled, reports itself
                // invisible.
                return renderer != null && renderer.TradingEnabled;
            }
        }

        public OrderLine(Order order, ChartPanelContext advancedChartPanelContext, ChartRenderer renderer)
        {
            // Starts collapsed, and every price and Y field starts at the -1 "unset" sentinel that
            // Draw, ResetMouse and DrawSlTpLabel test for.
            isCollapsed = true;
            stopLossPrice = -1;
            takeProfitPrice = -1;
            stopLossY = -1;
            takeProfitY = -1;
            movingPrice = -1;
            pendingPrice = -1;
            movingY = -1;
            pendingY = -1;

            linkedLabelRect = Rectangle.Empty;
            marketButtonRect = Rectangle.Empty;

            // SourceOrder must be assigned before Updated runs, because Updated returns early
            // while it is null.
            SourceOrder = order;
            context = advancedChartPanelContext;
            this.renderer = renderer;
            toolKind = ToolKind.Order;

            Updated();
        }

        public override void Updated()
        {
            if (SourceOrder == null)
                return;

            // Anchors the tool at the order's time in ticks and at Price; Draw later reads the
            // matching screen coordinates from screenPoints[0].
            dataPoints.Values[0][0] = SourceOrder.GetTime().Ticks;
            dataPoints.Values[0][1] = Price;

            // While the mouse is held the drag state is kept, so an order refresh in the middle of
            // a drag does not cancel it.
            if (!mouseState.IsMouseDown)
                CancelMoving();
        }

        /// <summary>
        /// Ends the move on this tool and on each cached protection tool, then clears both pending
        /// flags before ResetMouse. The flags must be cleared first, because ResetMouse keeps the
        /// stop-loss and take-profit prices while their flags are set.
        /// </summary>
        public override void CancelMoving()
        {
            base.ProcessMoveFinish();

            if (stopLossTool != null)
                stopLossTool.CancelMoving();
            if (linkedStopLossTool != null)
                linkedStopLossTool.CancelMoving();
            if (takeProfitTool != null)
                takeProfitTool.CancelMoving();

            isStopLossPending = false;
            isTakeProfitPending = false;
            ResetMouse();
            isMoving = false;
        }

        /// <summary>
        /// Informative text about this class.
        /// </summary>
        /// <returns></returns>
        public override string DescriptionText()
        {
            // In lot mode the amount is shown as stored; otherwise it is multiplied by the lot
            // size, e.g. amount 2 with LotSize 100000 shows 200000.
            bool isLot = TradingSession.GetSettings().GetDisplaySettings().IsLotMode();
            double amount = isLot ? SourceOrder.GetAmount() : SourceOrder.GetAmount() * SourceOrder.GetInstrument().LotSize;

            return OrderTextFormatter.FormatAmount(SourceOrder.Instrument, amount, isLot, SourceOrder.AmountUnit);
        }

        /// <summary>
        /// Display the current state to the context.
        /// </summary>
        /// <param name="gr">The graphics in which we may draw.</param>
        /// <param name="window">Chart for which we draw.</param>
        /// <param name="param">Drawing parameters.</param>
        public override void Draw(Graphics gr, ChartWindow window, DrawParameters param)
        {
            // Cleared first so that any early return leaves the tool marked undrawn; a linked
            // partner reads isDrawn to decide whether to connect to this line or to the clip edge.
            isDrawn = false;

            // The type tests use exact GetType equality, so they apply to ReadOnlyLine, OrderLine
            // and VisualOrderLine only, not to other derived types.
            if (renderer == null || (!renderer.ShowReadOnlyLines && GetType() == typeof(ReadOnlyLine)) || (!renderer.TradingEnabled && GetType() == typeof(OrderLine)) || (!renderer.TradingEnabled && GetType() == typeof(VisualOrderLine)))
                return;

            if (SourceOrder == null)
                return;

            int relativeMarginLeft = (int)gr.ClipBounds.Left;
            int relativeMarginRight = (int)gr.ClipBounds.Right;

            try
            {
                if (screenPoints == null) 
                    return;

                int pointX = screenPoints[0][0];

                // Keeps the grip at least 9 px inside the left clip edge; StickToLeft then
                // overrides this and pins it at 15 px.
                if (pointX < relativeMarginLeft + 9)
                    pointX = relativeMarginLeft + 9;

                if (renderer.StickToLeft) 
                    pointX = relativeMarginLeft + 15;

                int pointY = screenPoints[0][1];

                // Skips points whose Y magnitude reaches one billion, since such coordinates come
                // from prices far outside the visible scale.
                if ((pointX < 0 && relativeMarginRight < 0) || pointY >= Int32.MaxValue || pointY >= 1000000000 || pointY <= Int32.MinValue || pointY <= -1000000000)
                {
                    return;
                }

                // When the anchor falls outside the clip, only the linked-order label may be
                // drawn. It appears when this pending order has a linked pending order whose tool
                // was drawn on this frame.
                if (!gr.ClipBounds.Contains(pointX, pointY))
                {
                    if (ActiveOrder != null)
                    {
                        PendingOrder operationOrderLinked = ActiveOrder.GetLinkedOrder() as PendingOrder;
                        if (operationOrderLinked != null)
                        {
                            OrderLine operationToolLinked = renderer.FindTool(operationOrderLinked.GetId(), operationOrderLinked.GetOrderType() == 10033 ? typeof(VisualOrderLine) : typeof(OrderLine)) as OrderLine;
                            // Clears every hit rectangle so that areas from an earlier frame
                            // cannot catch clicks while the line is off screen.
                            gripRect = typeRect = amountRect = leverageRect = cancelRect = stopLossRect = takeProfitRect = linkedLabelRect = Rectangle.Empty;
                            if (operationToolLinked != null && operationToolLinked.isDrawn)
                            {
                                bool isAmountSelected = selection.HoverArea != 0 || operationToolLinked.selection.HoverArea != 0;
                                bool isOperationAbove = ActiveOrder.GetPrice() > operationOrderLinked.GetPrice();
                                string labelString = ActiveOrder.GetInstrument().formatPrice(ActiveOrder.GetPrice(), true);
                                // The label sits 5 px below the top edge when this order's price
                                // is above the linked order's price, otherwise 5 px above the
                                // bottom (Bottom minus 28). It is 23 px tall and 55 px plus the
                                // text width plus 10 px wide.
                                linkedLabelRect = new Rectangle(pointX - 8, (int)(isOperationAbove ? gr.ClipBounds.Top + 5 : gr.ClipBounds.Bottom - 23 - 5), 55 + (int)gr.MeasureString(labelString, VisualTradingTool.ChartSettings).Width + 10, 23);

                                VisualOrderLine.DrawOrderLabel(gr, isOperationAbove, isAmountSelected, linkedLabelRect, ActiveOrder.GetOrderType(), labelString);
                            }
                        }
                    }
                    return;
                }

                // On screen the off-screen label is not used, so its hit area is cleared.
                linkedLabelRect = Rectangle.Empty;
                isDrawn = true;

                bool isHoverOrAmountSelected = selection.HoverArea != 0;
                bool isBuy = SourceOrder.GetSide() == 10000;
                bool isOperation = SourceOrder is PositionOrder;

                SolidBrush background = null;
                System.Drawing.Brush foreground = null;
                Pen line = null, connectionLine = null;
                Image orderImage = null, closeOrderImage = null;

                GetToolViewStyle(out background, out foreground, out connectionLine, out line, out orderImage, out closeOrderImage);

                if (!isOperation)
                {
                    // Only pending orders get a grip: 11 x 24 px, starting 8 px left of the anchor
                    // and centred vertically on it. A position therefore has no grip area to drag.
                    gripRect.Width = 11;
                    gripRect.Height = 24;
                    gripRect.X = pointX - 8;
                    gripRect.Y = pointY - gripRect.Height / 2;

                    DrawButtonGroup(gr, background, line, gripRect);
                }
                else
                {
                    gripRect = Rectangle.Empty;
                }

                // A position's type box holds only the 20 px icon; an order's box is 55 px,
                // leaving 35 px for the type text drawn later.
                typeRect.Width = isOperation ? 20 : 55;
                typeRect.Height = 23;
                typeRect.X = isOperation ? pointX - 8 : gripRect.Right;
                typeRect.Y = pointY - typeRect.Height / 2;

                int maxXPositionForOtherOrderTools = 0;

                // When expanded, the amount, optional leverage, market button and cancel button
                // are laid out left to right; leverageEndPosition tracks where the next part
                // starts.
                if (!Collapsed)
                {
                    string text = DescriptionText();
                    amountRect = new Rectangle(typeRect.Right, typeRect.Top, (int)gr.MeasureString(text, VisualTradingTool.ChartSettings).Width + 10, typeRect.Height);
                    gr.FillRectangle(background, amountRect);
                    gr.DrawLine(line, amountRect.Right - 1, amountRect.Top, amountRect.Right - 1, amountRect.Bottom - 1);
                    gr.DrawString(text, VisualTradingTool.ChartSettings, foreground, amountRect, TextFormats.Center);

                    int leverageEndPosition = amountRect.Right;
                    if (SourceOrder.GetLeverage().HasValue)
                    {
                        string leverageValue = string.Format(Localization.Get("controls.LeverageListControl.LeverageFormat"), SourceOrder.GetLeverage().Value);
                        leverageRect = new Rectangle(amountRect.Right, amountRect.Top, (int)gr.MeasureString(leverageValue, VisualTradingTool.ChartSettings).Width + 10, amountRect.Height);
                        gr.FillRectangle(background, leverageRect);
                        gr.DrawLine(line, leverageRect.Right - 1, leverageRect.Top, leverageRect.Right - 1, leverageRect.Bottom - 1);
                        gr.DrawString(leverageValue, VisualTradingTool.ChartSettings, foreground, leverageRect, TextFormats.Center);
                        leverageEndPosition = leverageRect.Right;
                    }

                    if (CanCloseAtMarket)
                    {
                        Brush cancelOrderBackground = background;

                        if (IsMarketButtonHovered)
                        {
                            cancelOrderBackground = isBuy ? VisualTradingTool.BuyTextBrush : VisualTradingTool.SellTextBrush;
                        }

                        // After the market button is drawn, the cancel button is drawn as the
                        // right end of a button group without its own separator, and starts 3 px
                        // after the market button.
                        marketButtonRect = amountRect;
                        // The width is half of the cancel button's height, which is one pixel
                        // taller than the amount box.
                        marketButtonRect.Width = (amountRect.Height + 1) / 2;
                        marketButtonRect.Height += 1;
                        marketButtonRect.Y -= 1;
                        marketButtonRect.X = leverageEndPosition;

                        AdvancedButtonGroup.DrawButton(gr, cancelOrderBackground, null, marketButtonRect, null, AdvancedButtonGroupLocation.Middle, true, 7);
                        gr.DrawLine(line, marketButtonRect.Left - 1, marketButtonRect.Top + 1, marketButtonRect.Left - 1, marketButtonRect.Bottom - 1);
                        gr.DrawImageUnscaled(VisualTradingTool.ThreeDotsImage, AdvancedButtonGroup.GetCenteredLocation(marketButtonRect, VisualTradingTool.ThreeDotsImage.Size));

                        cancelButtonLocation = AdvancedButtonGroupLocation.Right;
                        leverageEndPosition = marketButtonRect.Right + 3;
                    }

                    // The cancel button needs a writable chart context, no global read-only mode
                    // and either cancel or close permission. It is square at the amount height (23
                    // px), then grows to 24 px and moves up 1 px to match the market button.
                    if (!param.Context.Options.IsReadOnly && (AllowCancelOrder || AllowClosePosition) && !Utils.IsReadOnlyMode())
                    {
                        cancelRect = amountRect;
                        cancelRect.Width = cancelRect.Height;
                        cancelRect.Height += 1;
                        cancelRect.Y -= 1;
                        cancelRect.X = leverageEndPosition;

                        AdvancedButtonGroup.DrawButton(gr, background, null, cancelRect, null, cancelButtonLocation, true, 7);
                        if (cancelButtonLocation != AdvancedButtonGroupLocation.Right)
                        {
                            gr.DrawLine(line, cancelRect.Left - 1, cancelRect.Top + 1, cancelRect.Left - 1, cancelRect.Bottom - 1);
                        }

                        gr.DrawImageUnscaled(VisualTradingTool.CloseIconImage, AdvancedButtonGroup.GetCenteredLocation(cancelRect, VisualTradingTool.CloseIconImage.Size));

                        leverageEndPosition = cancelRect.Right;
                    }
                    else
                    {
                        cancelRect = Rectangle.Empty;
                    }

                    // X where the connection line to the right edge starts: the sum of the part
                    // widths added to the leftmost part's X. Example: grip at 100 with width 11,
                    // type 55, amount 60, empty leverage and cancel 23 gives 249.
                    maxXPositionForOtherOrderTools = cancelRect.Width + amountRect.Width + typeRect.Width + gripRect.Width + leverageRect.Width + (gripRect == Rectangle.Empty ? typeRect.Left : gripRect.Left);

                    // The stop-loss handle appears only when adding one is allowed, the order has
                    // none yet and the chart is writable. For a pending order of type 10033
                    // nothing is drawn, but stopLossPrice is left as it is rather than reset.
                    if (CanModifyStopLoss && !SourceOrder.HasSL && !param.Context.Options.IsReadOnly)
                    {
                        if (isOperation || ActiveOrder.GetOrderType() != 10033)
                            DrawSlTpLabel(gr, true, window.IsInverted, ref stopLossPrice, ref stopLossRect, typeRect);
                    }
                    else
                    {
                        stopLossRect = Rectangle.Empty;
                        stopLossPrice = -1;
                    }

                    // Take-profit handle rules mirror the stop-loss ones; otherwise its rectangle
                    // is emptied and its price reset to -1 so it cannot be hit.
                    if (CanModifyTakeProfit && !SourceOrder.HasTP && !param.Context.Options.IsReadOnly)
                    {
                        if (isOperation || ActiveOrder.GetOrderType() != 10033)
                            DrawSlTpLabel(gr, false, window.IsInverted, ref takeProfitPrice, ref takeProfitRect, typeRect);
                    }
                    else
                    {
                        takeProfitRect = Rectangle.Empty;
                        takeProfitPrice = -1;
                    }
                }
                else
                {
                    // Collapsed lines empty the hidden buttons' rectangles so they cannot be hit,
                    // and the connection line starts right after the type box.
                    amountRect = Rectangle.Empty;
                    cancelRect = Rectangle.Empty;
                    stopLossRect = Rectangle.Empty;
                    takeProfitRect = Rectangle.Empty;

                    maxXPositionForOtherOrderTools = typeRect.Right;
                }


                // The connection line is drawn only when at least 3 px remain before the right
                // clip edge.
                if (maxXPositionForOtherOrderTools <= relativeMarginRight - 3)
                    gr.DrawLine(connectionLine, maxXPositionForOtherOrderTools, pointY, relativeMarginRight, pointY);

                // During a drag (movingPrice set) a second line runs from 13 px left of the anchor
                // to the left edge of the chart.
                if (movingPrice != -1d)
                    gr.DrawLine(connectionLine, pointX - 8 - 5, pointY, 0, pointY);

                gr.FillRectangle(background, typeRect);
                gr.DrawLine(line, typeRect.Right - 1, typeRect.Top, typeRect.Right - 1, typeRect.Bottom - 1);

                // The icon is centred within the first 20 px of the type box, whose remaining
                // width holds the order type text for pending orders.
                gr.DrawImageUnscaledAndClipped(orderImage, new Rectangle(AdvancedButtonGroup.GetCenteredLocation(new Rectangle(typeRect.Location, new Size(20, typeRect.Height)), orderImage.Size), orderImage.Size));

                if (ActiveOrder != null)
                {
                    gr.DrawString(GetOrderTypeText(ActiveOrder.GetOrderType()), VisualTradingTool.ChartSettings, foreground, new Rectangle(typeRect.X + 20, typeRect.Y, typeRect.Width - 20, typeRect.Height), TextFormats.Center);
                }

                if (ActiveOrder != null)
                {
                    // A vertical gray connector joins linked orders, leaving from the bottom of
                    // the type box when this order is above its partner, else from the top. It
                    // ends half a box height short of the partner's Y, e.g. 300 - 11 = 289; if the
                    // partner was not drawn, it ends near the clip edge.
                    PendingOrder operationOrderLinked = ActiveOrder.GetLinkedOrder() as PendingOrder;
                    if (operationOrderLinked != null)
                    {
                        OrderLine operationToolLinked = renderer.FindTool(operationOrderLinked.GetId(), operationOrderLinked.GetOrderType() == 10033 ? typeof(VisualOrderLine) : typeof(OrderLine)) as OrderLine;

                        bool isOperationAbove = ActiveOrder.GetPrice() > operationOrderLinked.GetPrice();
                        int yCoord = operationToolLinked != null && operationToolLinked.isDrawn ? (int)window.Scale.PriceToY(operationOrderLinked.GetPrice()) : (int)(isOperationAbove ? gr.ClipBounds.Bottom - typeRect.Height + 5 : gr.ClipBounds.Top + typeRect.Height - 5);
                        gr.DrawLine(VisualTradingTool.GrayPen, typeRect.Left + 5, isOperationAbove ? typeRect.Bottom : typeRect.Top, typeRect.Left + 5, isOperationAbove ? yCoord - typeRect.Height / 2 : yCoord + typeRect.Height / 2);
                    }
                }

                // Price-axis labels are added when the line is expanded or hovered. The main label
                // uses pendingPrice first (sent but not yet confirmed), then movingPrice
                // (dragging), then Price.
                if (!Collapsed || isHoverOrAmountSelected || Hovered)
                {
                    SolidBrush lineBackground = SourceOrder.GetSide() == 10000 ? VisualTradingTool.BuyBrush : VisualTradingTool.SellBrush;

                    if (isMoving)
                    {
                        lineBackground = VisualTradingTool.GrayBrush;
                    }

                    // The label text is formatted from the raw price, before the display
                    // conversion below, so only the label position follows percent or points mode.
                    double price = pendingPrice != -1d ? pendingPrice : (movingPrice != -1d ? movingPrice : Price);
                    string priceSting = SourceOrder.Instrument.formatPrice(price, true);

                    double slPriceValue = stopLossPrice;
                    double tpPriceValue = takeProfitPrice;

                    // Converts label positions to display values for percent or points charts; the
                    // -1 sentinels are not converted, so the checks below still recognise them.
                    switch (window.Renderer.Chart.DataSettings != null ? window.Renderer.Chart.DataSettings.Mode : DataMode.Value)
                    {
                        case DataMode.Percent:
                            price = window.Renderer.Chart.DataSettings.PercentConverter.ToDisplayValue(price);
                            if (slPriceValue != -1d)
                                slPriceValue = window.Renderer.Chart.DataSettings.PercentConverter.ToDisplayValue(slPriceValue);

                            if (tpPriceValue != -1d)
                                tpPriceValue = window.Renderer.Chart.DataSettings.PercentConverter.ToDisplayValue(tpPriceValue);
                            break;

                        case DataMode.Points:
                            price = window.Renderer.Chart.DataSettings.PointsConverter.ToDisplayValue(price);
                            if (slPriceValue != -1d)
                                slPriceValue = window.Renderer.Chart.DataSettings.PointsConverter.ToDisplayValue(slPriceValue);

                            if (tpPriceValue != -1d)
                                tpPriceValue = window.Renderer.Chart.DataSettings.PointsConverter.ToDisplayValue(tpPriceValue);
                            break;

                        default:
                            break;
                    }

                    param.Labels.Add(new ChartLabel(LabelKind.Line, price, lineBackground, priceSting, null, null, null, -1));

                    if (stopLossPrice != -1d)
                        param.Labels.Add(new ChartLabel(LabelKind.Line, slPriceValue, VisualTradingTool.BuyPenBrush, SourceOrder.Instrument.formatPrice(stopLossPrice, true), null, null, null, -1));

                    if (takeProfitPrice != -1d)
                        param.Labels.Add(new ChartLabel(LabelKind.Line, tpPriceValue, VisualTradingTool.BuyPenBrush, SourceOrder.Instrument.formatPrice(takeProfitPrice, true), null, null, null, -1));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Check whether the client hit this item.
        /// </summary>
        /// <param name="x">X-coordinate</param>
        /// <param name="y">Y-coordinate</param>
        /// <param name="screenRect">Screen size.</param>
        /// <returns>True if the client hit this item, otherwise false.</returns>
        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            // Applies the same visibility filters as Draw, and a line being dragged never reports
            // a new hit.
            if (isMoving || renderer == null || (!renderer.ShowReadOnlyLines && GetType() == typeof(ReadOnlyLine)) || (!renderer.TradingEnabled && GetType() == typeof(OrderLine)) || (!renderer.TradingEnabled && GetType() == typeof(VisualOrderLine)))
                return false;

            // An undrawn line can still be hit only when it is a pending order of type 10033 or
            // has a linked order, which is the case that can show the off-screen label.
            if (!isDrawn && (ActiveOrder == null || (ActiveOrder.GetOrderType() != 10033 && ActiveOrder.GetLinkedOrder() == null)))
                return false;

            return GetCurrentSelection(x, y) != 0;
        }
        
        /// <summary>
        /// Tests the areas in a fixed priority, the first match winning. The type box is grown by 4
        /// px at top and bottom (23 to 31 px) so near misses still select it. It is shrunk back
        /// before returning; the inflate and deflate must stay paired, because Draw uses the same
        /// field.
        /// </summary>
        protected override HitArea GetCurrentSelection(int x, int y)
        {
            HitArea res = HitArea.None;
            typeRect.Inflate(0, 4);
            if (typeRect.Contains(x, y))
            {
                res = HitArea.OrderType;
            }
            else if (cancelRect.Contains(x, y))
            {
                res = HitArea.Cancel;
            }
            else if (amountRect.Contains(x, y))
            {
                res = HitArea.Amount;
            }
            else if (stopLossRect.Contains(x, y))
            {
                res = HitArea.StopLoss;
            }
            else if (takeProfitRect.Contains(x, y))
            {
                res = HitArea.TakeProfit;
            }
            else if(linkedLabelRect.Contains(x, y))
            {
                res = HitArea.LinkedLabel;
            }
            else if(gripRect.Contains(x, y))
            {
                res = HitArea.Grip;
            }
            else if(marketButtonRect.Contains(x, y))
            {
                res = HitArea.MarketButton;
            }
            else if(leverageRect.Contains(x, y))
            {
                res = HitArea.Leverage;
            }
            typeRect.Inflate(0, -4);
            return res;
        }

        /// <summary>
        /// Find out whether has been pressed mouse long enough for movement to be performed.
        /// </summary>
        /// <param name="x">X-coordinate</param>
        /// <param name="y">Y-coordinate</param>
        /// <returns></returns>
        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            // Moving the whole order from the type box, amount or grip needs AllowModify; dragging
            // a handle needs the matching stop-loss or take-profit permission. Only vertical
            // travel counts towards the minimum distance.
            HitArea current = State.Pressed;
            bool isAvailableMoving = (current == HitArea.OrderType || current == HitArea.Amount || current == HitArea.Grip) ? AllowModify : false;
            bool isAvailableDragging = (current == HitArea.StopLoss && CanModifyStopLoss) || (current == HitArea.TakeProfit && CanModifyTakeProfit);
            return !Utils.IsReadOnlyMode() && (isAvailableMoving || isAvailableDragging) && Math.Abs(mouseState.DownY - y) >= MinDistanceForStartMoving;
        }

        /// <summary>
        /// Caches the protection tools that later drag steps shift and that the finish and reset
        /// methods clear. For a pending order they are found by the "-TP" and "-SL" id suffixes;
        /// for a position by the ids of its attached orders.
        /// </summary>
        public override void ProcessMoveStart(int x, int y)
        {
            base.ProcessMoveStart(x, y);

            if (ActiveOrder != null)
            {
                takeProfitTool = ActiveOrder.GetTakeProfitOffset() == -1d ? null : (StopLossTakeProfitTool)renderer.FindTool(SourceOrder.GetId() + "-TP", typeof(StopLossTakeProfitTool));
                stopLossTool = double.IsNaN(ActiveOrder.GetStopLossPrice()) ? null : (StopLossTakeProfitTool)renderer.FindTool(SourceOrder.GetId() + "-SL", typeof(StopLossTakeProfitTool));
            }
            else
            {
                PositionOrder func = SourceOrder as PositionOrder;
                if (func != null)
                {
                    takeProfitTool = func.GetTakeProfitOrder() != null ? (StopLossTakeProfitTool)renderer.FindTool(func.GetTakeProfitOrder().GetId(), typeof(StopLossTakeProfitTool)) : null;
                    stopLossTool = func.GetStopLossOrder() != null ? (StopLossTakeProfitTool)renderer.FindTool(func.GetStopLossOrder().GetId(), typeof(StopLossTakeProfitTool)) : null;
                }
            }
            // The stop-loss tool's own linked tool is cached too, so both stop-losses move and
            // reset together; it is null when there is no stop-loss tool.
            linkedStopLossTool = stopLossTool?.LinkedTool;
        }

        public override void ProcessNewPosition(ChartWindow window, int x, int y, CashItemSeries cashItemSeries = null)
        {
            Order order = SourceOrder;

            if (order == null)
                return;

            HitArea current = State.Pressed;
            isMoving = true;
            isInvalidPrice = false;

            double price = 0;

            // A missing series or data settings means the Y is read as a plain price. In percent
            // or points mode without settings the price stays 0.
            DataMode dataType = cashItemSeries?.DataSettings != null ? cashItemSeries.DataSettings.Mode : DataMode.Value;
            switch (dataType)
            {
                case DataMode.Value:
                    price = window.Scale.YToPrice(y);
                    break;
                case DataMode.Percent:
                    if(cashItemSeries?.DataSettings != null)
                        price = cashItemSeries.DataSettings.PercentConverter.FromDisplayValue(window.Scale.YToPrice(y));
                    break;
                case DataMode.Points:
                    if(cashItemSeries?.DataSettings != null)
                        price = cashItemSeries.DataSettings.PointsConverter.FromDisplayValue(window.Scale.YToPrice(y));
                    break;
            }

            if (current == HitArea.StopLoss)
            {
                stopLossPrice = price;
                stopLossY = y;

                // For side 10000 a rounded stop-loss at or above SlComparePrice is invalid; for
                // other sides one at or below it is invalid. Example: side 10000 with compare
                // price 1.2000, a stop-loss of 1.2005 is invalid and 1.1990 is valid.
                isInvalidPrice = order.GetSide() == 10000 ? (double)order.Instrument.RoundPriceToNearestPointSize(stopLossPrice) >= SlComparePrice : (double)order.Instrument.RoundPriceToNearestPointSize(stopLossPrice) <= SlComparePrice;
            }
            else if (current == HitArea.TakeProfit)
            {
                takeProfitPrice = price;
                takeProfitY = y;

                // Take-profit validity is the mirror of the stop-loss check: for side 10000 a
                // value at or below TpComparePrice is invalid.
                isInvalidPrice = order.GetSide() == 10000 ? (double)order.Instrument.RoundPriceToNearestPointSize(takeProfitPrice) <= TpComparePrice : (double)order.Instrument.RoundPriceToNearestPointSize(takeProfitPrice) >= TpComparePrice;
            }
            else if (AllowModify)
            {
                base.ProcessNewPosition(window, x, y, cashItemSeries);

                movingPrice = price;
                movingY = y;

                // Attached protection follows the order by keeping its tick distance from the
                // order price. For type 10033 the dragged value is moved back by (stop minus
                // limit), because movingPrice tracks the stop price while the distance is measured
                // from the limit price.
                if (order.HasAttachedOrders())
                {
                    if (CanModifyStopLoss)
                    {
                        UpdateDraggedProtection(stopLossTool, window, y, cashItemSeries, dataType);
                        UpdateDraggedProtection(linkedStopLossTool, window, y, cashItemSeries, dataType);
                    }

                    if (takeProfitTool != null && CanModifyTakeProfit)
                    {
                        // Example with a tick of 1: limit 100, stop 102 and a drag to 110 give a
                        // new base of 108, so a take-profit at 105 (5 ticks above) is shown at
                        // 113.
                        double bp = (double)ActiveOrder.GetPrice();
                        decimal ticksForChange = order.Instrument.CaclulateTicks(bp, (decimal)takeProfitTool.Price - (decimal)bp, false);
                        double tpForDragging = ActiveOrder.GetOrderType() == 10033 ? movingPrice - ((double)ActiveOrder.GetStopPrice() - (double)ActiveOrder.GetPrice()) : movingPrice;

                        takeProfitTool.DraggedPrice = (double)order.Instrument.CalculatePrice((double)order.Instrument.RoundPriceToNearestPointSize(tpForDragging), ticksForChange * Math.Sign(takeProfitTool.Price - (double)bp), false);
                        // The percent and points branches are reached only when cashItemSeries and
                        // its DataSettings were non-null, because dataType is derived from them.
                        switch (dataType)
                        {
                            case DataMode.Value:
                                takeProfitTool.DraggedY = (int)Math.Round(window.Scale.PriceToY(takeProfitTool.DraggedPrice), 0);
                                break;
                            case DataMode.Percent:
                                takeProfitTool.DraggedY = (int)Math.Round(window.Scale.PriceToY(cashItemSeries.DataSettings.PercentConverter.ToDisplayValue(takeProfitTool.DraggedPrice)), 0);
                                break;
                            case DataMode.Points:
                                takeProfitTool.DraggedY = (int)Math.Round(window.Scale.PriceToY(cashItemSeries.DataSettings.PointsConverter.ToDisplayValue(takeProfitTool.DraggedPrice)), 0);
                                break;
                        }
                        takeProfitTool.IsDragged = true;

                        // MovePrice keeps the unshifted base and MoveY the mouse Y; ResetMouse
                        // sets MovePrice back to -1.
                        takeProfitTool.MovePrice = tpForDragging;
                        takeProfitTool.MoveY = y;
                    }
                }
            }
        }

        /// <summary>
        /// Shifts one stop-loss tool with the same tick-distance rule as the take-profit case; a
        /// null tool is ignored, so a missing stop-loss or linked stop-loss is harmless.
        /// </summary>
        private void UpdateDraggedProtection(StopLossTakeProfitTool trade, ChartWindow window, int y, CashItemSeries cashItemSeries, DataMode dataType)
        {
            if (trade == null)
                return;

            double bp = (double)ActiveOrder.GetPrice();
            decimal ticksForChange = SourceOrder.Instrument.CaclulateTicks(bp, (decimal)trade.Price - (decimal)bp, false);
            double slForDragging = ActiveOrder.GetOrderType() == 10033 ? movingPrice - ((double)ActiveOrder.GetStopPrice() - (double)ActiveOrder.GetPrice()) : movingPrice;
            trade.DraggedPrice = (double)SourceOrder.Instrument.CalculatePrice((double)SourceOrder.Instrument.RoundPriceToNearestPointSize(slForDragging), ticksForChange * Math.Sign(trade.Price - (double)bp), false);
            switch (dataType)
            {
                case DataMode.Value:
                    trade.DraggedY = (int)Math.Round(window.Scale.PriceToY(trade.DraggedPrice), 0);
                    break;
                case DataMode.Percent:
                    trade.DraggedY = (int)Math.Round(window.Scale.PriceToY(cashItemSeries.DataSettings.PercentConverter.ToDisplayValue(trade.DraggedPrice)), 0);
                    break;
                case DataMode.Points:
                    trade.DraggedY = (int)Math.Round(window.Scale.PriceToY(cashItemSeries.DataSettings.PointsConverter.ToDisplayValue(trade.DraggedPrice)), 0);
                    break;
            }
            trade.IsDragged = true;

            trade.MovePrice = slForDragging;
            trade.MoveY = y;
        }

        /// <summary>
        /// Records the pressed area in finishedHitArea, because ResetTradeState runs later from the
        /// callback and needs to know which kind of drag ended.
        /// </summary>
        public override void ProcessMoveFinish()
        {
            try
            {
                UpdateCallback u = new UpdateCallback(ResetTradeState);
                HitArea type = finishedHitArea = State.Pressed;

                // A drop at an invalid stop-loss or take-profit price sends nothing; it only
                // clears the drag and pending state.
                if (isInvalidPrice)
                {
                    base.ProcessMoveFinish();
                    isStopLossPending = false;
                    isTakeProfitPending = false;
                    isMoving = false;
                    ResetMouse();
                    return;
                }

                if (SourceOrder != null && (type == HitArea.Grip || type == HitArea.OrderType || type == HitArea.Amount || type == HitArea.Line || type == HitArea.StopLoss || type == HitArea.TakeProfit))
                {
                    // The rounded stop-loss is sent with ModifyStopLoss. The pending flag makes
                    // ResetMouse keep stopLossPrice, so the handle stays at the drop point until
                    // the callback resets it.
                    if (type == HitArea.StopLoss)
                    {
                        stopLossPrice = SourceOrder.Instrument != null ? SourceOrder.Instrument.roundPrice(stopLossPrice) : stopLossPrice;
                        context.ChartVisualTrading(SourceOrder, VisualTradingAction.ModifyStopLoss, new MoveDoneClientInfo { screenPosition = stopLossPrice, updateStopLossOrder = new UpdateCallback(ResetAndUpdate), updateCallbackClientInfo = u });
                        isMoving = false;
                        isStopLossPending = true;
                    }
                    else if (type == HitArea.TakeProfit)
                    {
                        // Take-profit follows the stop-loss path, with ModifyTakeProfit and its
                        // own pending flag.
                        takeProfitPrice = SourceOrder.Instrument != null ? SourceOrder.Instrument.roundPrice(takeProfitPrice) : takeProfitPrice;
                        context.ChartVisualTrading(SourceOrder, VisualTradingAction.ModifyTakeProfit, new MoveDoneClientInfo { screenPosition = takeProfitPrice, updateStopLossOrder = new UpdateCallback(ResetAndUpdate), updateCallbackClientInfo = u });
                        isMoving = false;
                        isTakeProfitPending = true;
                    }
                    else
                    {
                        // A whole-order move sends the rounded movingPrice. For a position, its
                        // protection tools get a PendingBasePrice and their Updated methods are
                        // chained on the delegate after ResetAndUpdate, so they refresh when the
                        // request completes.
                        double screenPosition = SourceOrder.Instrument != null ? SourceOrder.Instrument.roundPrice(movingPrice) : movingPrice;
                        UpdateCallback udpateOrderChanges = new UpdateCallback(ResetAndUpdate);

                        if (Position?.GetStopLossOrder() != null)
                        {
                            if (stopLossTool != null)
                            {
                                stopLossTool.PendingBasePrice = screenPosition;
                                udpateOrderChanges += new UpdateCallback(stopLossTool.Updated);
                            }

                            if (linkedStopLossTool != null)
                            {
                                linkedStopLossTool.PendingBasePrice = screenPosition;
                                udpateOrderChanges += new UpdateCallback(linkedStopLossTool.Updated);
                            }
                        }

                        if (Position?.GetTakeProfitOrder() != null && takeProfitTool != null)
                        {
                            takeProfitTool.PendingBasePrice = screenPosition;
                            udpateOrderChanges += new UpdateCallback(takeProfitTool.Updated);
                        }

                        // Shown by Draw as the line's label price until ClearPendingValues sets it
                        // back to -1.
                        pendingPrice = screenPosition;

                        context.ChartVisualTrading(SourceOrder, VisualTradingAction.ModifyOrder, new MoveDoneClientInfo
                        {
                            screenPosition = screenPosition,
                            updateStopLossOrder = udpateOrderChanges,
                            updateCallbackClientInfo = u
                        });
                    }
                }
                else
                    base.ProcessMoveFinish();
            }
            catch
            {
                ClearPendingValues();
                base.ProcessMoveFinish();
            }
        }

        /// <summary>
        /// Clears the drag state and then re-anchors the line on the order's current time and
        /// price.
        /// </summary>
        protected void ResetAndUpdate()
        {
            ResetTradeState();
            Updated();
        }

        /// <summary>
        /// After an order move, the attached tools stop showing their dragged positions. After a
        /// handle drag those tools were never shifted, so only the shared move state is cleared.
        /// </summary>
        protected void ResetTradeState()
        {
            if (isInvalidPrice)
            {
                isStopLossPending = false;
                isTakeProfitPending = false;
            }

            if (finishedHitArea != HitArea.StopLoss && finishedHitArea != HitArea.TakeProfit)
            {
                if (SourceOrder != null)
                {
                    if (stopLossTool != null)
                    {
                        stopLossTool.IsDragged = false;
                        stopLossTool.DraggedPrice = -1d;
                    }

                    if (linkedStopLossTool != null)
                    {
                        linkedStopLossTool.IsDragged = false;
                        linkedStopLossTool.DraggedPrice = -1d;
                    }

                    if (takeProfitTool != null)
                    {
                        takeProfitTool.IsDragged = false;
                        takeProfitTool.DraggedPrice = -1d;
                    }
                }
            }
            isMoving = false;
            base.ProcessMoveFinish();
            ClearPendingValues();
            finishedHitArea = HitArea.None;
        }

        /// <summary>
        /// Sets the pending prices of this line and its cached tools back to -1. ResetMouse runs
        /// last and keeps stop-loss or take-profit values whose request is still pending.
        /// </summary>
        protected void ClearPendingValues()
        {
            if (stopLossTool != null)
            {
                stopLossTool.PendingPrice = -1d;
                stopLossTool.PendingBasePrice = -1d;
            }
            if (linkedStopLossTool != null)
            {
                linkedStopLossTool.PendingPrice = -1d;
                linkedStopLossTool.PendingBasePrice = -1d;
            }
            if (takeProfitTool != null)
            {
                takeProfitTool.PendingPrice = -1d;
                takeProfitTool.PendingBasePrice = -1d;
            }
            pendingPrice = -1;

            ResetMouse();
        }

        /// <summary>
        /// Acts only when the mouse is released on the same area it was pressed on; the mouse state
        /// is reset in every case.
        /// </summary>
        public override void ProcessClick()
        {
            if (State.Pressed == State.Hit)
            {
                switch (State.Pressed)
                {
                    // Clicking the type box or leverage toggles the expanded layout, which also
                    // collapses or expands the linked protection lines through the Collapsed
                    // setter.
                    case HitArea.OrderType:
                    case HitArea.Leverage:
                        Collapsed = !Collapsed;
                        break;
                    case HitArea.Cancel:
                        if (!Utils.IsReadOnlyMode())
                            context.ChartVisualTrading(SourceOrder, VisualTradingAction.ORDER_CANCEL, null);
                        break;
                    case HitArea.LinkedLabel:
                        MoveDoneClientInfo extendedAs = new MoveDoneClientInfo { screenPosition = BasePrice };
                        context.ChartVisualTrading(SourceOrder, VisualTradingAction.NavigateToOrder, extendedAs);
                        ResetMouse();
                        break;
                    case HitArea.Amount:
                    case HitArea.AmountMenu:
                        if (Utils.IsReadOnlyMode())
                            break;

                        // The change-amount screen receives the anchor rectangle and the order
                        // under the keys "rectArea" and "order".
                        Hashtable extendedAs1 = new Hashtable();
                        extendedAs1["rectArea"] = QantityRect;
                        extendedAs1["order"] = SourceOrder;
                        context.ShowScreen(ScreenType.ChangeAmount, extendedAs1);
                        break;
                    case HitArea.MarketButton:
                        // Opens the chart context menu as if the left button were clicked at (-1,
                        // -1).
                        renderer.Chart.GetContextMenu(new MouseEventArgs(MouseButtons.Left, 1, -1, -1, 0), renderer.Chart);
                        break;
                }
            }
            ResetMouse();
        }

        /// <summary>
        /// Clears the press, validity flag and drag price. Stop-loss and take-profit values survive
        /// while their requests are pending, so the handles do not jump back before confirmation.
        /// </summary>
        protected override void ResetMouse()
        {
            State.Pressed = HitArea.None;
            isInvalidPrice = false;
            movingPrice = -1;
            if (!isStopLossPending)
            {
                stopLossPrice = stopLossY = -1;
            }

            if (!isTakeProfitPending)
            {
                takeProfitPrice = takeProfitY = -1;
            }

            if (stopLossTool != null)
                stopLossTool.MovePrice = -1;
            if (linkedStopLossTool != null)
                linkedStopLossTool.MovePrice = -1;
            if (takeProfitTool != null)
                takeProfitTool.MovePrice = -1;
        }

        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
            // A pressed area takes precedence over the hovered one, so the cursor stays consistent
            // while a drag leaves the original area.
            HitArea sel = State.Pressed == 0 ? State.Hit : State.Pressed;
            switch (sel)
            {
                case HitArea.OrderType:
                case HitArea.Grip:
                    if (!AllowModify) return null;
                    if (!mouseState.IsMouseDown)
                        return VisualTradingTool.MoveCursor;
                    else
                        return VisualTradingTool.MoveActiveCursor;
                case HitArea.Amount:
                    if (!AllowModify) return null;
                    return VisualTradingTool.HoverCursor;
                case HitArea.StopLoss:
                    if (!CanModifyStopLoss) return null;
                    // While the dragged stop-loss is invalid the cursor becomes Cursors.No.
                    if (!isInvalidPrice)
                    {
                        if (!mouseState.IsMouseDown)
                            return VisualTradingTool.MoveCursor;
                        else
                            return VisualTradingTool.MoveActiveCursor;
                    }
                    else
                        return Cursors.No;
                case HitArea.TakeProfit:
                    if (!CanModifyTakeProfit) return null;
                    // While the dragged take-profit is invalid the cursor becomes Cursors.No.
                    if (!isInvalidPrice)
                    {
                        if (!mouseState.IsMouseDown)
                            return VisualTradingTool.MoveCursor;
                        else
                            return VisualTradingTool.MoveActiveCursor;
                    }
                    else
                        return Cursors.No;
                default:
                    return null;
            }
        }

        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
            string text = String.Empty;

            // Only five areas have their own localized text; every other area falls back to the
            // base tooltip.
            switch (State.Hit)
            {
                case HitArea.OrderType:
                    text = Localization.Get("TradeTool.Order");
                    break;
                case HitArea.Amount:
                    text = Localization.Get("TradeTool.Amount of order");
                    break;
                case HitArea.Cancel:
                    text = Localization.Get("TradeTool.Cancel order");
                    break;
                case HitArea.MarketButton:
                    text = Localization.Get("TradeTool.ChangeToMarket");
                    break;
                case HitArea.Leverage:
                    text = Localization.Get("AdditionalProperty.Leverage");
                    break;
                default:
                    text = null;
                    break;
            }

            if (!string.IsNullOrEmpty(text))
            {
                return new TooltipInfo(text, TooltipPlacement.Cursor, new Rectangle());
            }

            return base.GetTooltip(e);
        }

        /// <summary>
        /// Anchor rectangle passed to the change-amount screen; virtual so a derived layout can
        /// supply another rectangle.
        /// </summary>
        protected virtual Rectangle QantityRect
        {
            get
            {
                return amountRect;
            }
        }

        /// <summary>
        /// The connection pen depends on side 10000 versus other sides and on position versus
        /// order, and turns gray during a drag. A dragged pending order uses pen brushes for its
        /// background; otherwise the side colours are used, switching to the active variant while
        /// any area is hovered.
        /// </summary>
        protected virtual void GetToolViewStyle(out SolidBrush backgroundBrush, out Brush foregroundBrush, out Pen connectionLinesPen, out Pen separatorPen, out Image orderImage, out Image closeOrderImage)
        {
            bool isHoverOrAmountSelected = selection.HoverArea != 0;
            bool isBuy = SourceOrder.GetSide() == 10000;
            bool isOperation = SourceOrder is PositionOrder;

            connectionLinesPen = isOperation ? renderer.BuyPositionPen : renderer.BuyOrderPen;
            if (!isBuy)
            {
                connectionLinesPen = isOperation ? renderer.SellPositionPen : renderer.SellOrderPen;
            }

            if (isMoving)
            {
                connectionLinesPen = VisualTradingTool.GrayPen;
            }

            if (!isOperation && isMoving)
            {
                backgroundBrush = isHoverOrAmountSelected ? VisualTradingTool.SellPenBrush : VisualTradingTool.BuyPenBrush;
                separatorPen = VisualTradingTool.BuyFillBrush;

            }
            else if (isBuy)
            {
                backgroundBrush = isHoverOrAmountSelected ? VisualTradingTool.BuyActiveBackground : VisualTradingTool.BuyDefaultBackground;
                separatorPen = VisualTradingTool.SellFillBrush;
            }
            else
            {
                backgroundBrush = isHoverOrAmountSelected ? VisualTradingTool.SellActiveBackground : VisualTradingTool.SellDefaultBackground;
                separatorPen = VisualTradingTool.BuyHoverBrush;
            }

            // Positions use the position icon. Pending orders of type 10033 or with a linked order
            // use the linked icon, and all other orders the plain one; ActiveOrder must be
            // non-null for non-positions.
            orderImage = isOperation ? VisualTradingTool.ScalperPositionImage : (ActiveOrder.GetOrderType() == 10033 || ActiveOrder.GetLinkedOrder() != null ? VisualTradingTool.LinkedOrderIconImage : VisualTradingTool.ScalperOrderImage);
            closeOrderImage = VisualTradingTool.CloseIconImage;

            foregroundBrush = Brushes.White;
        }

        
        /// <summary>
        /// Places a 21 x 21 px handle shifted 9 px right of the order box. When idle it sits 26 px
        /// from the box; while dragged it follows the stored Y minus 8.
        /// </summary>
        public void DrawSlTpLabel(Graphics gr, bool isSl, bool isInverted, ref double priceValue, ref Rectangle sltpRect, Rectangle orderRect)
        {
            bool isHoverOrAmountSelected = selection.HoverArea != 0;

            // Screen Y grows downwards, so +26 puts the handle below. Side 10001 swaps stop-loss
            // and take-profit, and an inverted chart flips again; e.g. side 10001, stop-loss, not
            // inverted gives -26, above the box.
            int multiplier = isSl ? 26 : -26;
            if (SourceOrder.GetSide() == 10001)
                multiplier = isSl ? -26 : 26;
            if (isInverted)
                multiplier *= -1;

            sltpRect = orderRect;
            if (priceValue == -1)
            {
                sltpRect.Y += multiplier;
            }
            else
            {
                sltpRect.Y = (isSl ? (int)stopLossY : (int)takeProfitY) - 8;
            }

            sltpRect.Width = sltpRect.Height = 21;
            sltpRect.X += 9;

            DrawSlTpCircle(gr, isHoverOrAmountSelected ? VisualTradingTool.SellPenBrush : VisualTradingTool.BuyPenBrush, isSl, sltpRect);
            DrawConnectionLine(gr, isHoverOrAmountSelected ? VisualTradingTool.SellPen : VisualTradingTool.BuyPen, sltpRect, orderRect);

            // An idle handle has no price, so only the circle and connector are drawn.
            if (priceValue == -1d) return;

            // Rounds the dragged price in place through the ref parameter, so the stored field
            // holds the rounded value that ProcessMoveFinish sends.
            priceValue = (double)SourceOrder.Instrument.RoundPriceToNearestPointSize(priceValue);
            // The difference is taken so that for side 10000 it is price minus base, for other
            // sides base minus price.
            double diffPrice = SourceOrder.GetSide() == 10000 ? priceValue - BasePrice : BasePrice - priceValue;

            //special case for whole number positions - no rounding to decimal format.
            if (SourceOrder.Instrument.TradingPositionType != TradingPositionType.WholeNumber)
            {
                diffPrice = SourceOrder.Instrument.roundPrice(diffPrice);
            }
            
            decimal basePointToDiffPriceInPoints = SourceOrder.Instrument.RoundPriceToNearestPointSize(BasePrice);
            // Tick distance is measured from the rounded base price, and the suffix is "p" in pips
            // mode, otherwise "t".
            decimal _diffPriceInPoints = SourceOrder.Instrument.CaclulateTicks((double)basePointToDiffPriceInPoints, (decimal)priceValue - basePointToDiffPriceInPoints, false);

            string tickMessage = VisualTradingTool.FormatOrderPrice(SourceOrder, diffPrice, double.NaN);
            string valueMessage = SourceOrder.Instrument.formatOffset(_diffPriceInPoints, false, false) + (Utils.OffsetMode == OffsetModeView.ToPips ? "p" : "t");

            if (isInvalidPrice)
            {
                tickMessage = "";
                valueMessage = Localization.Get("chart.visualTrading.Invalid price");
            }

            int messageWidthFirstPart = (int)gr.MeasureString(tickMessage, VisualTradingTool.ChartSettings).Width;

            // The first text part gets at least 30 px; the second starts after it, and 10 px
            // padding is added. Example: a first part of 18 px widens to 30, and a 40 px second
            // part gives a total width of 80.
            if (messageWidthFirstPart < 30)
                messageWidthFirstPart = 30;

            int indentForSecondPart = messageWidthFirstPart;
            messageWidthFirstPart += (int)gr.MeasureString(valueMessage, VisualTradingTool.ChartSettings).Width + 10;

            Rectangle rectText = sltpRect;
            rectText.X = sltpRect.Right + 2;
            rectText.Width = messageWidthFirstPart;
            gr.FillRectangle(VisualTradingTool.BuyPenBrush, rectText);
            gr.DrawString(tickMessage, VisualTradingTool.ChartSettings, Brushes.White, rectText.X + 5, rectText.Y + rectText.Height / 2, TextFormats.LeftCenter);
            gr.DrawString(valueMessage, VisualTradingTool.ChartSettings, Brushes.White, rectText.X + indentForSecondPart + 5, rectText.Y + rectText.Height / 2, TextFormats.LeftCenter);
            // Draws gray guides from the label to the right clip edge and from the handle to the
            // left edge; the using block disposes the temporary pen.
            using (Pen grayLinePen = new Pen(Color.DarkGray))
            {
                gr.DrawLine(grayLinePen, rectText.Right + 5, rectText.Top + rectText.Height / 2, (int)gr.ClipBounds.Right, rectText.Top + rectText.Height / 2);
                gr.DrawLine(grayLinePen, sltpRect.Left - 5, rectText.Top + rectText.Height / 2, 0, rectText.Top + rectText.Height / 2);
            }
        }

        /// <summary>
        /// Restores the caller's smoothing mode after anti-aliased drawing. The rectangle is a
        /// value copy, so narrowing it by 2 px for the text does not change the caller's rectangle.
        /// </summary>
        private static void DrawSlTpCircle(Graphics gr, Brush background, bool isSl, Rectangle sltpRect)
        {
            SmoothingMode oldSmooth = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.AntiAlias;

            gr.FillEllipse(background, sltpRect);
            sltpRect.X += 2; sltpRect.Width -= 2;
            gr.DrawString(isSl ? "SL" : "TP", VisualTradingTool.ChartSettings, Brushes.White, sltpRect, TextFormats.Center);

            gr.SmoothingMode = oldSmooth;
        }

        /// <summary>
        /// Draws an elbow from 5 px inside the parent's left edge, from its bottom when the handle
        /// is lower and otherwise from its top, down to the handle's centre height and then across
        /// to the handle's left edge.
        /// </summary>
        public static void DrawConnectionLine(Graphics gr, Pen linePen, Rectangle sltpRect, Rectangle parentOrderRect)
        {
            int yParentPoint = parentOrderRect.Top < sltpRect.Top ? parentOrderRect.Bottom : parentOrderRect.Top;
            gr.DrawLines(linePen,
                new Point[] { 
                    new Point(parentOrderRect.X + 5, yParentPoint),
                    new Point(parentOrderRect.X + 5, sltpRect.Y + sltpRect.Height / 2),
                    new Point(sltpRect.X, sltpRect.Y + sltpRect.Height / 2)
                }
                );
        }


        /// <summary>
        /// Draws the left end of a button group, two vertical grip strokes 4 and 7 px in from the
        /// left, and a separator on the right edge.
        /// </summary>
        protected static void DrawButtonGroup(Graphics gr, Brush backgroundBrush, Pen linePen, Rectangle rect)
        {
            AdvancedButtonGroup.DrawButton(gr, backgroundBrush, null, rect, null, AdvancedButtonGroupLocation.Left, true, 7);
            gr.DrawLine(linePen, rect.X + 4, rect.Y + 4, rect.X + 4, rect.Bottom - 4);
            gr.DrawLine(linePen, rect.X + 7, rect.Y + 4, rect.X + 7, rect.Bottom - 4);
            gr.DrawLine(linePen, rect.Right - 1, rect.Top + 1, rect.Right - 1, rect.Bottom - 1);
        }

        /// <summary>
        /// Uses an as-cast, so it returns false rather than throwing when selection is not a
        /// SelectionState.
        /// </summary>
        private bool IsMarketButtonHovered
        {
            get
            {
                SelectionState currentInteraction = selection as SelectionState;

                return currentInteraction != null && currentInteraction.Hit == HitArea.MarketButton;
            }
        }

        /// <summary>
        /// Two codes share the "STP" text; any unlisted code returns an empty string, so Draw shows
        /// only the icon.
        /// </summary>
        protected static string GetOrderTypeText(int orderType)
        {
            switch (orderType)
            {
                case 10030:
                    return "LMT";
                case 10073:
                    return "STP";
                case 10034:
                    return "Tr-S";
                case 10033:
                    return "STP";
                case 10031:
                    return "MKT";
            }
            return String.Empty;
        }

        /// <summary>
        /// Clean memory come from this form.
        /// </summary>
        public override void Dispose()
        {
            stopLossTool = null;
            linkedStopLossTool = null;
            takeProfitTool = null;
            SourceOrder = null;
            base.Dispose();
        }
    }
}
