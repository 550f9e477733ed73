/*
 * Draws one order or position on a price chart as a labelled horizontal line, and turns mouse
 * drags and clicks on its parts into trading requests. Draw lays out a row of rectangles for the
 * grip, type, overnight, quantity, leverage, change-to-market, cancel, stop-loss and take-profit
 * parts, and stores them in fields that GetCurrentSelection later hit-tests. A drag runs
 * ProcessMoveStart, then ProcessNewPosition on each mouse move, then ProcessMoveFinish, which
 * hands the rounded price to the chart host through IVisualTradingHost. The host's completion or
 * cancel callback then clears the shared drag state. Attached stop-loss and take-profit tools are
 * looked up by id in the renderer and get preview prices while the order line moves.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System;
using System.Drawing;
using System.Windows.Forms;
using TradeOrder = OrderTypes.ProtectiveOrder;
using OrderBase = OrderTypes.PositionBase;
using FXOrder = OrderTypes.PositionBase;
using PositionItem = OrderTypes.Position2;
using TradeItem = OrderTypes.PositionBase;
using Trade = Charting.OrderSlTp;
using TextFormats = Localization.TextFormats;
using StringFormats = Localization.TextFormats;

namespace Charting
{
    /// <summary>
    /// Every price and position field below uses -1 to mean "not set", and the drawing, drag and
    /// reset code tests for exactly that value rather than for zero.
    /// </summary>
    internal class OrderChartTool : TradingChartTool, IDisposable
    {
        /// <summary>
        /// Codes that GetSide() and ParentOrder.OrderType are compared with throughout drawing,
        /// validation and price shifting; OrderTypeText maps the type codes to the short labels
        /// shown in the type box.
        /// </summary>
        private const int SideBuy = 10000;
        private const int SideSell = 10001;
        private const int OrderTypeLimit = 10030;
        private const int OrderTypeMarket = 10031;
        private const int OrderTypeStop = 10033;
        private const int OrderTypeTrailingStop = 10034;
        private const int OrderTypeStopLimit = 10073;
        private const int OrderTypeLimitOther = 10077;

        /// <summary>
        /// Holds either a protective order or a position. ParentOrder and PositionHolder are "as"
        /// casts, so each one is null for the other kind, and many members branch on which of the
        /// two is non-null.
        /// </summary>
        protected OrderBase order;
        protected bool visible;
        /// <summary>
        /// Starts collapsed, so only the grip, type box and overnight box are drawn until a click
        /// on the type box or the leverage box expands the label.
        /// </summary>
        private bool isToolCollapsed = true;
        protected SlTpOrderTool tpTool;
        protected SlTpOrderTool slTool;
        /// <summary>
        /// The stop-loss-limit companion of slTool, taken from slTool.lossLimitTool when a drag
        /// starts, and moved together with slTool whenever the order line moves.
        /// </summary>
        protected SlTpOrderTool slTpLine;
        /// <summary>
        /// Set by ProcessNewPosition when a dragged SL or TP lands on the wrong side of the compare
        /// price. While it is set, the handle shows "Invalid price", the cursor becomes Cursors.No,
        /// and ProcessMoveFinish sends nothing.
        /// </summary>
        protected bool isNewPosOutOfGraph;
        protected bool isMoving;
        protected Rectangle slTpRect;
        protected Rectangle tpRect;
        /// <summary>
        /// These flags keep priceSl and priceTp alive through ResetMouse while the host handles a
        /// dropped SL or TP, so the handle and its axis label stay where they were dropped until
        /// ResetMoveState clears the flags.
        /// </summary>
        protected bool isSlNewPosSet;
        protected bool isTpNewPosSet;
        /// <summary>
        /// priceSl and priceTp are the prices of SL and TP handles being dragged; startPosSl and
        /// startPosTp are the mouse y values that DrawSltpLevel uses to place those handles.
        /// </summary>
        protected double priceSl = -1d;
        protected double priceTp = -1d;
        protected double startPosSl = -1d;
        protected double startPosTp = -1d;
        /// <summary>
        /// newPrice follows the order line during a drag. pendingPrice holds the rounded price sent
        /// on drop until ClearToolPrices runs, so the axis label shows the requested price while
        /// the request is open.
        /// </summary>
        protected double newPrice = -1d;
        protected double pendingPrice = -1d;
        protected double startPos = -1d;
        protected int auxiliaryIndex = -1;
        protected ChartStyles.ChartPanelContext context;
        protected Rectangle offscreenRect = Rectangle.Empty;
        /// <summary>
        /// The change-to-market button, set only in expanded state when CanShowCloseButton holds;
        /// GetCurrentSelection maps it to HitArea.ChangeToMarket.
        /// </summary>
        protected Rectangle overnightRejectionTxtRect = Rectangle.Empty;
        /// <summary>
        /// Captured in ProcessMoveFinish so that ResetMoveState, which runs later from the host's
        /// callback, still knows whether an SL or TP handle or the order line itself was dragged,
        /// even if the selection's active area has changed by then.
        /// </summary>
        private HitArea moveFinishArea;

        public TradeOrder ParentOrder
        {
            get
            {
                return order as TradeOrder;
            }
        }

        protected PositionItem PositionHolder
        {
            get
            {
                return order as PositionItem;
            }
        }

        /// <summary>
        /// Decides, together with AllowClosePosition, whether Draw adds the cancel button; it is
        /// virtual so subclasses can apply their own rule.
        /// </summary>
        protected virtual bool AllowCancelOrder
        {
            get
            {
                return OrderValidator.CheckCancel(ParentOrder, false, false, false).Allowed;
            }
        }

        protected virtual bool AllowModify
        {
            get
            {
                // After Dispose sets order to null this returns false, so a disposed tool can no
                // longer start a drag or show move cursors.
                if (order == null)
                {
                    return false;
                }
                // The user's function rights decide whether protective orders may be changed
                // and whether prices may be changed from the chart.
                var rights = UserSession.Current;
                if (order is TradeOrder protectiveOrder && protectiveOrder.IsProtective && !rights.IsFunctionAllowed("PROTECTIVE_ORDERS"))
                {
                    return false;
                }
                // A price change from the chart needs both the validator's approval and this
                // session right; either one alone is not enough.
                bool priceModifyPermission = rights.IsFunctionAllowed("FUNCTION_MODIFY_PRICE");

                return OrderValidator.CheckModifyPrice(ParentOrder).Allowed && priceModifyPermission;
            }
        }

        /// <summary>
        /// The SL and TP handles also need the orders layer to be visible, so hiding orders
        /// disables handle dragging and cursors even though the validator would allow it.
        /// </summary>
        protected bool CanModifyStopLoss
        {
            get
            {
                return renderer != null && OrderValidator.CheckStopLoss(order).Allowed && renderer.OrdersVisible;
            }
        }

        protected bool CanModifyTakeProfit
        {
            get
            {
                return renderer != null && OrderValidator.CheckTakeProfit(order).Allowed && renderer.OrdersVisible;
            }
        }

        /// <summary>
        /// Always false here, so in this class the cancel button depends only on AllowCancelOrder;
        /// subclasses can override this to show it for closing a position.
        /// </summary>
        protected virtual bool AllowClosePosition
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The change-to-market button is never offered in demo mode, whatever the validator says.
        /// </summary>
        protected bool CanShowCloseButton
        {
            get
            {
                return OrderValidator.CheckChangeToMarket(ParentOrder).Allowed && !Utils.IsDemoMode;
            }
        }

        public override bool Collapsed
        {
            get
            {
                return isToolCollapsed;
            }
            set
            {
                // Returning early when nothing changes avoids walking the child tools on every
                // repeated assignment.
                if (isToolCollapsed == value)
                {
                    return;
                }

                isToolCollapsed = value;
                // For a position, the child tools are found by the child orders' own ids, and only
                // children flagged as SL or TP are touched. For an order, the ids are built from
                // the order id plus a suffix, e.g. "123" gives "123-SL" and "123-TP", and only
                // levels the holder reports are looked up.
                if (PositionHolder != null)
                {
                    foreach (TradeOrder slTpOrder in new[] { PositionHolder.GetStopLossOrder(), PositionHolder.GetTakeProfitOrder() })
                    {
                        if (slTpOrder != null && (slTpOrder.IsSLOrder || slTpOrder.IsTPOrder))
                        {
                            TradingChartTool tool = renderer.FindTool(slTpOrder.PositionId,
                                typeof(SlTpOrderTool));

                            if (tool != null)
                            {
                                tool.Collapsed = isToolCollapsed;
                            }
                        }
                    }
                }
                else if (ParentOrder != null)
                {
                    Trade trades = ParentOrder.SlTpHolder;

                    if (!trades.IsNoStopLoss())
                    {
                        TradingChartTool slTool = renderer.FindTool(order.PositionId + "-SL", typeof(SlTpOrderTool));

                        if (slTool != null)
                        {
                            slTool.Collapsed = isToolCollapsed;
                        }
                    }
                    if (!trades.IsNoTakeProfit())
                    {
                        TradingChartTool tpTool = renderer.FindTool(order.PositionId + "-TP", typeof(SlTpOrderTool));

                        if (tpTool != null)
                        {
                            tpTool.Collapsed = isToolCollapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hover is mirrored onto the attached stop-loss and take-profit tools. The tool id is the
        /// child order's id for a position, or the order id plus a suffix otherwise. A level whose
        /// tool is not registered yet is skipped.
        /// </summary>
        public override bool Hovered
        {
            get
            {
                return base.Hovered;
            }
            set
            {
                if (base.Hovered != value)
                {
                    base.Hovered = value;
                    Trade trades = order.SlTpHolder;

                    if (!trades.IsNoStopLoss())
                    {
                        string toolId = PositionHolder?.GetStopLossOrder()?.PositionId ?? order.PositionId + "-SL";
                        TradingChartTool slTool = renderer.FindTool(toolId, typeof(SlTpOrderTool));
                        if (slTool != null) slTool.Hovered = base.Hovered;
                    }
                    if (!trades.IsNoTakeProfit())
                    {
                        string toolId = PositionHolder?.GetTakeProfitOrder()?.PositionId ?? order.PositionId + "-TP";
                        TradingChartTool tpTool = renderer.FindTool(toolId, typeof(SlTpOrderTool));
                        if (tpTool != null) tpTool.Hovered = base.Hovered;
                    }
                }
            }
        }

        public override string ID
        {
            get
            {
                // "-2" is returned once order has been cleared, for example after Dispose, so the
                // renderer's lookups by id cannot match a released tool.
                return order == null ? "-2" : order.PositionId;
            }
        }

        public override double Price
        {
            get
            {
                // Stop orders are anchored at their stop price and every other type at its order
                // price; Updated stores this as the y of the tool's anchor point, and Draw and the
                // drag code work from that point.
                return ParentOrder.OrderType != OrderTypeStop ? ParentOrder.GetPrice()
                    : ParentOrder.GetStopPrice();
            }
        }

        /// <summary>
        /// The SL and TP variants mirror the order's own overnight flag here; DrawSltpLevel uses
        /// them to widen a handle and add the overnight icon, and ProcessMoveFinish passes them on
        /// with the request.
        /// </summary>
        public override bool? IsAllowOTHTrading => ParentOrder.getAllowOvernightTrading();
        public override bool? IsAllowOTHTradingSL => IsAllowOTHTrading;
        public override bool? IsAllowOTHTradingTP => IsAllowOTHTrading;

        /// <summary>
        /// ProcessNewPosition rounds a dragged SL or TP and compares it with these prices to decide
        /// whether it is on the invalid side. They are virtual so subclasses can compare against
        /// something other than the order price.
        /// </summary>
        public virtual double SlComparePrice
        {
            get
            {
                return ParentOrder.GetPrice();
            }
        }

        public virtual double TpComparePrice
        {
            get
            {
                return ParentOrder.GetPrice();
            }
        }

        public override bool Visible
        {
            get
            {
                // This only reflects the layer's orders switch; whether the last Draw actually put
                // the label on screen is held in the separate visible field.
                return renderer != null && renderer.OrdersVisible;
            }
        }

        public OrderChartTool(OrderBase order, ChartStyles.ChartPanelContext advancedChartPanelContext, VisualTradingChartTool renderer)
        {
            this.order = order;
            this.context = advancedChartPanelContext;
            this.renderer = renderer;

            pointDirection = PointDirection.Vertical;
            // Seeds the anchor point from the order right away, so the first Draw already has
            // coordinates to convert.
            Updated();
        }

        public override void Updated()
        {
            if (order == null)
            {
                return;
            }
            // x is the order's creation time in ticks and y is Price; Draw reads the converted
            // screenPoints[0] as the label's x and y.
            toolData.Points[0][0] = order.GetCreationTime().Ticks;
            toolData.Points[0][1] = Price;

            // A refresh from the order does not cancel a drag that is in progress; otherwise
            // CancelMoving clears any leftover drag flags and previews.
            if (!MovingState.IsMoving)
            {
                CancelMoving();
            }
        }

        public override void CancelMoving()
        {
            // The base move state ends first, then every child tool is told to cancel, and only
            // after that are this tool's flags and prices reset, so no child keeps a preview that
            // belongs to a finished drag.
            base.ProcessMoveFinish();
            slTool?.CancelMoving();
            slTpLine?.CancelMoving();
            tpTool?.CancelMoving();
            isSlNewPosSet = false;
            isTpNewPosSet = false;
            ResetMouse();
            isMoving = false;
        }

        public override string DescriptionText()
        {
            // Quantities are shown in lots or in units depending on the user setting. For example,
            // 2 lots with a lot size of 100000 are shown as 2 in lot mode and as 200000 otherwise.
            bool quantityInLots = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
            double orderQuantity = quantityInLots ? order.GetQuantity() : order.GetQuantity() * order
                .GetInstrument().LotSize;

            return AccountMetrics.FormatQuantity(order.Instrument, orderQuantity, quantityInLots, order.Account);
        }

        public override void Draw(Graphics gr, ChartWindow window, DrawParams param)
        {
            // Reset at the start of every frame and set to true only once the label is laid out
            // inside the clip; IsSelectCheck and linked order tools read it to decide whether this
            // tool is on screen.
            visible = false;

            // The type checks are exact, so the positions switch only hides PositionOverlay and
            // the orders switch only hides this class and TradingOrderLine; other subclasses are
            // not hidden here.
            if (renderer == null || (!renderer.PositionsVisible && GetType() == typeof(PositionOverlay)
                || (!renderer.OrdersVisible && GetType() == typeof(OrderChartTool)
                || !renderer.OrdersVisible && GetType() == typeof(TradingOrderLine))))
            {
                return;
            }
            if (order == null)
            {
                return;
            }

            int Left = (int)gr.ClipBounds.Left;
            int Right = (int)gr.ClipBounds.Right;
            try
            {
                if (screenPoints == null)
                {
                    return;
                }

                // The label is kept at least 9 px from the left clip edge, because the grip starts
                // 8 px left of lblMaxX and would be cut off otherwise.
                int lblMaxX = screenPoints[0][0];
                if (lblMaxX < Left + 9)
                {
                    lblMaxX = Left + 9;
                }

                // A horizontal layout pins every label to 15 px from the left edge, whatever the
                // anchor's time position is.
                if (renderer.IsHorizontalLayout)
                {
                    lblMaxX = Left + 15;
                }

                int lblY = screenPoints[0][1];

                // Points roughly a billion pixels away, which come from prices far off the scale,
                // are skipped before any rectangle math uses them.
                if (lblMaxX < 0 && Right < 0
                    || lblY >= 9.999999999999999E+08
                    || lblY >= 9.999999999999999E+08
                    || lblY <= -9.999999999999999E+08
                    || lblY <= -9.999999999999999E+08)
                {
                    return;
                }

                // When the anchor is outside the visible area, nothing is drawn on the line
                // itself. A stop order with a linked order instead gets a small tag at the top or
                // bottom edge, and only if the linked order's tool is on screen.
                if (!gr.ClipBounds.Contains(lblMaxX, lblY))
                {
                    if (ParentOrder != null)
                    {
                        TradeOrder linkedOrder = ParentOrder.getLinkedOrder() as TradeOrder;
                        if (linkedOrder != null)
                        {
                            OrderChartTool linkedTool = renderer.FindTool(linkedOrder.PositionId, linkedOrder
                                .OrderType == OrderTypeStop
                                ? typeof(TradingOrderLine) : typeof(OrderChartTool)) as OrderChartTool;

                            // All hit rectangles are cleared so that clicks cannot land on parts
                            // drawn in an earlier frame; only offscreenRect can be filled again
                            // below.
                            typeRect = arrowRect = overnightRect = qtyRect = leverageRect = closeOrderImageRect
                                = slTpRect = tpRect = offscreenRect = Rectangle.Empty;

                            if (linkedTool != null && linkedTool.visible)
                            {
                                bool highlighted = selection.Mode != 0
                                    || linkedTool.selection.Mode != 0;

                                // The tag goes to the top when this order's price is above the
                                // linked order's price, and to the bottom otherwise. For example,
                                // with a clip from 0 to 400 the tag sits at y 5 or at y 372 (400 -
                                // 23 - 5), 23 px high and 65 px wider than the price text.
                                bool above = ParentOrder.GetPrice() > linkedOrder.GetPrice();

                                string qty = ParentOrder.GetInstrument().formatPrice(ParentOrder.GetPrice(), true);

                                offscreenRect = new Rectangle(lblMaxX - 8, (int)(above ? gr.ClipBounds.Top + 5f
                                    : gr.ClipBounds.Bottom - 23f - 5f), 55 + (int)gr.MeasureString(qty, LabelFont).Width + 10,
                                    23);

                                TradingOrderLine.DrawOrderTag(gr, above, highlighted, offscreenRect, ParentOrder.OrderType, qty);
                            }
                        }
                    }
                    return;
                }

                // The label is on screen from here on, so there is no offscreen tag, and the other
                // tools and IsSelectCheck may treat the tool as visible.
                offscreenRect = Rectangle.Empty;
                visible = true;

                bool isHighlighted = selection.Mode != 0;
                bool isBuy = order.GetSide() == SideBuy;
                bool isPair = order is PositionItem;

                SolidBrush backgroundBrush = null;
                Brush foregroundBrush = null;
                Pen linePen = null;
                Pen separatorPen = null;
                Image orderImage = null;
                Image overnightImage = null;
                Image closeOrderImage = null;
                GetToolViewStyle(out backgroundBrush, out foregroundBrush, out linePen, out separatorPen, out orderImage,
                                out overnightImage, out closeOrderImage);

                // Only orders get the 11x24 grip in front of the type box; positions start
                // directly with a narrower box and have no TypeMove area.
                if (!isPair)
                {
                    typeRect.Width = 11;
                    typeRect.Height = 24;
                    typeRect.X = lblMaxX - 8;
                    typeRect.Y = lblY - typeRect.Height / 2;

                    DrawCloseButton(gr, backgroundBrush, separatorPen, typeRect);
                }
                else
                {
                    typeRect = Rectangle.Empty;
                }

                // The layout runs left to right from the anchor. For example, with lblMaxX = 100
                // and lblY = 200 for an order, the grip spans x 92-103 and y 188-212, the type box
                // spans x 103-158 and y 189-212, and the overnight box, when shown, spans x
                // 158-181.
                arrowRect.Width = isPair ? 20 : 55;
                arrowRect.Height = 23;
                arrowRect.X = isPair ? lblMaxX - 8 : typeRect.Right;
                arrowRect.Y = lblY - arrowRect.Height / 2;

                // A zero width both hides the overnight box and lets the quantity box start right
                // after the type box.
                overnightRect.Width = IsAllowOTHTrading.GetValueOrDefault(false) ? 23 : 0;
                overnightRect.Height = 23;
                overnightRect.X = arrowRect.Right;
                overnightRect.Y = arrowRect.Top;

                int nextX = 0;
                if (!Collapsed)
                {
                    // Only the expanded label shows quantity, leverage, buttons and the SL and TP
                    // handles; each part is placed at rightBound, which moves right after each one
                    // is drawn.
                    string qty = DescriptionText();

                    qtyRect = new Rectangle(overnightRect.Right, overnightRect.Top,
                        (int)gr.MeasureString(qty, LabelFont).Width + 10, overnightRect.Height);

                    gr.FillRectangle(backgroundBrush, qtyRect);
                    gr.DrawLine(separatorPen, qtyRect.Right - 1, qtyRect.Top, qtyRect.Right - 1, qtyRect.Bottom - 1);
                    gr.DrawString(qty, LabelFont, foregroundBrush, qtyRect, TextFormats.CenterCenter);

                    int rightBound = qtyRect.Right;

                    // The leverage box appears only when the order carries a leverage value;
                    // clicking it toggles collapse, just like the type box.
                    if (order.getLeverage().HasValue)
                    {
                        string leverageTxt = string.Format(Localization2.Translate("controls.LeverageListControl.LeverageFormat"), order.getLeverage().Value);
                        leverageRect = new Rectangle(qtyRect.Right, qtyRect.Top,
                        (int)gr.MeasureString(leverageTxt, LabelFont).Width + 10, qtyRect.Height);

                        gr.FillRectangle(backgroundBrush, leverageRect);
                        gr.DrawLine(separatorPen, leverageRect.Right - 1, leverageRect.Top, leverageRect.Right - 1, leverageRect.Bottom - 1);
                        gr.DrawString(leverageTxt, LabelFont, foregroundBrush, leverageRect, TextFormats.CenterCenter);
                        rightBound = leverageRect.Right;
                    }

                    if (CanShowCloseButton)
                    {
                        Brush background = backgroundBrush;
                        // While the mouse hovers this button it takes the buy or sell
                        // change-to-market colour instead of the normal background.
                        if (isOvernightTradingMode)
                        {
                            background = isBuy ? ChangeToMarketBuyBrush : ChangeToMarketSellBrush;
                        }

                        // The button is half as wide as the quantity box is high, e.g. 11 px for a
                        // 23 px row, and one pixel taller and higher so that its frame lines up
                        // with the rounded button style.
                        overnightRejectionTxtRect = qtyRect;
                        overnightRejectionTxtRect.Width = overnightRejectionTxtRect.Height / 2;
                        overnightRejectionTxtRect.Height += 1;
                        overnightRejectionTxtRect.Y -= 1;
                        overnightRejectionTxtRect.X = rightBound;
                        ThemeManager.DrawButtonFrame(gr, background, null, overnightRejectionTxtRect, null,
                                                AdvancedButtonGroupLocation.Last, true, 7);
                        gr.DrawLine(separatorPen, overnightRejectionTxtRect.Left - 1, overnightRejectionTxtRect.Top + 1
                            , overnightRejectionTxtRect.Left - 1, overnightRejectionTxtRect.Bottom - 1);
                        gr.DrawImageUnscaled(ChangeToMarketImage,
                            App.Runtime.ThemeManager.CenterImageOrigin(overnightRejectionTxtRect, ChangeToMarketImage.Size));

                        // Marking the group position as First makes the cancel button below skip
                        // its own left separator, because this button already drew one.
                        closeOrderRect = AdvancedButtonGroupLocation.First;
                        rightBound = overnightRejectionTxtRect.Right + 3;
                    }


                    // In performance mode the cancel button is not drawn at all, and its rectangle
                    // is emptied so that it cannot be hit.
                    if (!param.Settings.Performance.Enabled)
                    {
                        if (AllowCancelOrder || AllowClosePosition)
                        {
                            if (!Utils.isPriceSelectionMode())
                            {
                                // The cancel button is square, as wide as the row is high, and is
                                // hidden while the chart is in price selection mode.
                                closeOrderImageRect = qtyRect;
                                closeOrderImageRect.Width = closeOrderImageRect.Height;
                                closeOrderImageRect.Height += 1;
                                closeOrderImageRect.Y -= 1;
                                closeOrderImageRect.X = rightBound;

                                ThemeManager.DrawButtonFrame(gr, backgroundBrush, null, closeOrderImageRect, null,
                                                           closeOrderRect, true, 7);

                                if (closeOrderRect != AdvancedButtonGroupLocation.First)
                                {
                                    gr.DrawLine(separatorPen, closeOrderImageRect.Left - 1, closeOrderImageRect.Top + 1
                                        , closeOrderImageRect.Left - 1, closeOrderImageRect.Bottom - 1);
                                }

                                gr.DrawImageUnscaled(CloseOrderImage,
                                    App.Runtime.ThemeManager.CenterImageOrigin(closeOrderImageRect, CloseOrderImage.Size));
                                rightBound = closeOrderImageRect.Right;
                            }
                            else
                            {
                                closeOrderImageRect = Rectangle.Empty;
                            }
                        }
                        else
                        {
                            closeOrderImageRect = Rectangle.Empty;
                        }
                    }
                    else
                    {
                        closeOrderImageRect = Rectangle.Empty;
                    }


                    // The line starts where the label ends: the sum of all box widths plus the
                    // left edge of the first box. For example, grip 11, type 55, quantity 50 and
                    // cancel 23 starting at x 92 give nextX = 231. The change-to-market button
                    // width is not part of this sum.
                    nextX = closeOrderImageRect.Width + qtyRect.Width + overnightRect.Width + arrowRect.Width + typeRect.Width + leverageRect.Width
                        + (typeRect == Rectangle.Empty ? arrowRect.Left : typeRect.Left);

                    // A handle for placing a new SL is offered only when the order has no SL yet,
                    // editing is allowed, and performance mode is off; stop orders never get one.
                    // Otherwise any dragged SL state is dropped, so nothing old is drawn.
                    if (!order.HasSL && CanModifyStopLoss && !param.Settings.Performance.Enabled)
                    {
                        if (isPair || ParentOrder.OrderType != OrderTypeStop)
                        {
                            DrawSltpLevel(gr, true, window.IsPlotEnabled,
                                              ref priceSl, ref slTpRect, arrowRect);
                        }
                    }
                    else
                    {
                        slTpRect = Rectangle.Empty;
                        priceSl = -1;
                    }

                    if (!order.HasTP && CanModifyTakeProfit && !param.Settings.Performance.Enabled)
                    {
                        if (isPair || ParentOrder.OrderType != OrderTypeStop)
                        {
                            DrawSltpLevel(gr, false, window.IsPlotEnabled,
                                              ref priceTp, ref tpRect, arrowRect);
                        }
                    }
                    else
                    {
                        tpRect = Rectangle.Empty;
                        priceTp = -1;
                    }
                }
                else
                {
                    qtyRect = Rectangle.Empty;
                    closeOrderImageRect = Rectangle.Empty;
                    slTpRect = Rectangle.Empty;
                    tpRect = Rectangle.Empty;
                    nextX = overnightRect.Right;
                }

                // The price line runs from the label to the right clip edge and is left out when
                // fewer than 3 px would remain.
                if (nextX <= Right - 3)
                {
                    gr.DrawLine(linePen, nextX, lblY, Right, lblY);
                }

                // While the line is being dragged, a second segment also runs from just left of
                // the grip back to x 0, so the new level spans the full width.
                if (newPrice != -1)
                {
                    gr.DrawLine(linePen, lblMaxX - 8 - 5, lblY, 0, lblY);
                }
                gr.FillRectangle(backgroundBrush, arrowRect);
                gr.DrawLine(separatorPen, arrowRect.Right - 1, arrowRect.Top, arrowRect.Right - 1, arrowRect.Bottom - 1);
                // The order or position image is centred in the first 20 px of the type box; the
                // remaining width holds the order type text drawn next.
                gr.DrawImageUnscaledAndClipped(orderImage, new Rectangle(
                    App.Runtime.ThemeManager.CenterImageOrigin(new Rectangle(arrowRect.Location,
                        new Size(20, arrowRect.Height)), orderImage.Size), orderImage.Size));

                if (ParentOrder != null)
                {
                    gr.DrawString(OrderTypeText(ParentOrder.OrderType),
                        LabelFont, foregroundBrush, new Rectangle(arrowRect.X + 20, arrowRect.Y, arrowRect.Width - 20,
                        arrowRect.Height), TextFormats.CenterCenter);
                }

                if (overnightRect.Width != 0)
                {
                    gr.FillRectangle(backgroundBrush, overnightRect);
                    gr.DrawImage(overnightImage, App.Runtime.ThemeManager.CenterImageOrigin(overnightRect, overnightImage.Size));
                    gr.DrawLine(separatorPen, overnightRect.Right - 1, overnightRect.Top,
                        overnightRect.Right - 1, overnightRect.Bottom - 1);
                }

                if (ParentOrder != null)
                {
                    // A linked order gets a vertical tail from 5 px inside the type box. It runs
                    // toward the linked tool's line when that tool is on screen, or to near the
                    // top or bottom edge otherwise, going down when this order's price is the
                    // higher one.
                    TradeOrder linkedOrder = ParentOrder.getLinkedOrder() as TradeOrder;
                    if (linkedOrder != null)
                    {
                        OrderChartTool linkedTool = renderer.FindTool(linkedOrder.PositionId, linkedOrder
                            .OrderType == OrderTypeStop
                            ? typeof(TradingOrderLine) : typeof(OrderChartTool)) as OrderChartTool;
                        bool higher = ParentOrder.GetPrice() > linkedOrder.GetPrice();

                        int lineY = linkedTool != null && linkedTool.visible
                            ? (int)window.PointsConverter.PriceToValue(linkedOrder.GetPrice())
                            : (int)(higher ? gr.ClipBounds.Bottom - arrowRect.Height + 5f
                            : gr.ClipBounds.Top + arrowRect.Height - 5f);

                        gr.DrawLine(TailPen, arrowRect.Left + 5, higher ? arrowRect.Bottom : arrowRect.Top,
                            arrowRect.Left + 5, higher ? lineY - arrowRect.Height / 2 : lineY + arrowRect.Height / 2);
                    }
                }

                // Price axis labels are added only when the label is expanded, selected or
                // hovered.
                if (!Collapsed || isHighlighted || Hovered)
                {
                    SolidBrush dragPointColor = order.GetSide() == SideBuy
                        ? BuyPriceBrush : SellPriceBrush;

                    if (isMoving)
                    {
                        dragPointColor = MovingPriceBrush;
                    }

                    // The axis shows the price waiting for the host first, then the price being
                    // dragged, then the order's own price.
                    double yPrice = pendingPrice != -1 ? pendingPrice
                        : newPrice != -1 ? newPrice
                        : Price;

                    string yText = order.Instrument.formatPrice(yPrice, true);

                    double yPriceLine = priceSl;
                    double nPriceLine = priceTp;

                    DataMode scaleMode = window.ToolManager.Chart.ScaleSettings != null
                        ? window.ToolManager.Chart.ScaleSettings.ScaleType : DataMode.Linear;

                    // The axis works in scale units, so on logarithmic or inverse logarithmic
                    // scales each price is converted before it is added; values of -1 stay -1 so
                    // they still mean "no handle".
                    switch (scaleMode)
                    {
                        case DataMode.Logarithmic:
                            yPrice = window.ToolManager.Chart.ScaleSettings.LogScale.ToScale(yPrice);
                            if (yPriceLine != -1)
                            {
                                yPriceLine = window.ToolManager.Chart.ScaleSettings.LogScale.ToScale(yPriceLine);
                            }
                            if (nPriceLine != -1)
                            {
                                nPriceLine = window.ToolManager.Chart.ScaleSettings.LogScale.ToScale(nPriceLine);
                            }
                            break;
                        case DataMode.InverseLogarithmic:
                            yPrice = window.ToolManager.Chart.ScaleSettings.InverseLogScale.ToScale(yPrice);
                            if (yPriceLine != -1)
                            {
                                yPriceLine = window.ToolManager.Chart.ScaleSettings.InverseLogScale.ToScale(yPriceLine);
                            }
                            if (nPriceLine != -1)
                            {
                                nPriceLine = window.ToolManager.Chart.ScaleSettings.InverseLogScale.ToScale(nPriceLine);
                            }
                            break;
                        case DataMode.Linear:
                            break;
                    }

                    param.Labels.Add(new ChartDrawItem(MarkerKind.Order, yPrice,
                           dragPointColor, yText, null, null, null, -1));

                    // Each dragged SL or TP handle also gets a neutral axis label with its own
                    // formatted price.
                    if (priceSl != -1)
                    {
                        param.Labels.Add(new ChartDrawItem(MarkerKind.Order, yPriceLine,
                            NeutralBackground, order.Instrument.formatPrice(priceSl, true),
                            null, null, null, -1));
                    }
                    if (priceTp != -1)
                    {
                        param.Labels.Add(new ChartDrawItem(MarkerKind.Order, nPriceLine,
                            NeutralBackground, order.Instrument.formatPrice(priceTp, true),
                            null, null, null, -1));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while drawing is only written to the console; the frame keeps
                // whatever was drawn up to that point.
                Console.WriteLine(ex.Message);
            }
        }

        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            if (isMoving || renderer == null || (!renderer.PositionsVisible && GetType() == typeof(PositionOverlay)
                || (!renderer.OrdersVisible && GetType() == typeof(OrderChartTool)
                || !renderer.OrdersVisible && GetType() == typeof(TradingOrderLine))))
            {
                return false;
            }

            // A tool whose label is off screen can still be hit only when it is a stop order or
            // has a linked order, because those are the only cases that may draw the offscreen
            // tag.
            if (!visible)
            {
                if (ParentOrder == null
                    || (ParentOrder.OrderType != OrderTypeStop
                    && ParentOrder.getLinkedOrder() == null))
                {
                    return false;
                }
            }
            return GetCurrentSelection(x, y) != HitArea.None;
        }

        protected override HitArea GetCurrentSelection(int x, int y)
        {
            HitArea ret = HitArea.None;

            // The type box is enlarged by 4 px above and below just for this test and then shrunk
            // back. For example, a box at y 189 with height 23 accepts y values from 185 to 215.
            // The order of the checks decides which part wins where rectangles overlap.
            arrowRect.Inflate(0, 4);
            if (arrowRect.Contains(x, y) || overnightRect.Contains(x, y))
            {
                ret = HitArea.RejectTypeIcon;
            }
            else if (closeOrderImageRect.Contains(x, y))
            {
                ret = HitArea.CancelOrderIcon;
            }
            else if (qtyRect.Contains(x, y))
            {
                ret = HitArea.QuantityRect;
            }
            else if (slTpRect.Contains(x, y))
            {
                ret = HitArea.SlRect;
            }
            else if (tpRect.Contains(x, y))
            {
                ret = HitArea.TpRect;
            }
            else if (offscreenRect.Contains(x, y))
            {
                ret = HitArea.OffscreenLabel;
            }
            else if (typeRect.Contains(x, y))
            {
                ret = HitArea.TypeMove;
            }
            else if (overnightRejectionTxtRect.Contains(x, y))
            {
                ret = HitArea.ChangeToMarket;
            }
            else if (leverageRect.Contains(x, y))
            {
                ret = HitArea.Leverage;
            }
            arrowRect.Inflate(0, -4);

            return ret;
        }

        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            // A drag starts only from the order's own parts when it may be modified, or from an SL
            // or TP handle that may be edited, never in price selection mode, and only after the
            // mouse has moved at least MinDistanceForStartMoving pixels vertically from where it
            // was pressed.
            HitArea selectionMode = ((SelectionState)selection).ActiveArea;

            bool isMovingPendingOrder = (selectionMode == HitArea.RejectTypeIcon
                || selectionMode == HitArea.QuantityRect || selectionMode == HitArea.TypeMove) && AllowModify;

            bool isModifyingSlOrTp = selectionMode == HitArea.SlRect && CanModifyStopLoss
                || selectionMode == HitArea.TpRect && CanModifyTakeProfit;

            return !Utils.isPriceSelectionMode() && (isMovingPendingOrder || isModifyingSlOrTp)
                && Math.Abs(MovingState.StartY - y) >= MinDistanceForStartMoving;
        }

        public override void ProcessMoveStart(int x, int y)
        {
            base.ProcessMoveStart(x, y);
            // Child tools are resolved once per drag. A position uses its child orders' ids, and
            // an order uses its own id plus "-SL" or "-TP". A level the holder does not report
            // leaves the matching field null, so the later update calls skip it.
            Trade slTpHolder = order.SlTpHolder;
            if (!slTpHolder.IsNoStopLoss())
            {
                PositionItem position = order as PositionItem;
                string key = position != null ? position.GetStopLossOrder().PositionId
                    : order.PositionId + "-SL";
                slTool = (SlTpOrderTool)renderer.FindTool(key, typeof(SlTpOrderTool));
                slTpLine = slTool.lossLimitTool;
            }
            else
            {
                slTool = slTpLine = null;
            }
            if (!slTpHolder.IsNoTakeProfit())
            {
                PositionItem position = order as PositionItem;
                string key = position != null ? position.GetTakeProfitOrder().PositionId
                   : order.PositionId + "-TP";
                tpTool = (SlTpOrderTool)renderer.FindTool(key, typeof(SlTpOrderTool));
            }
            else
            {
                tpTool = null;
            }
        }

        public override void ProcessNewPosition(ChartWindow window, int x, int y, ChartSeries2 cashItemSeries = null)
        {
            // Only protective orders can be dragged; a position that is not also a TradeOrder
            // leaves this method at once.
            TradeOrder orderLc = order as TradeOrder;
            if (orderLc == null)
            {
                return;
            }
            HitArea mode = ((SelectionState)selection).ActiveArea;
            isMoving = true;
            isNewPosOutOfGraph = false;
            double newP = 0;
            // The mouse y is first turned into a chart value. On logarithmic scales FromScale
            // turns that value back into a price, so newP is always a plain price. Without series
            // settings the linear path is used.
            DataMode dataType = cashItemSeries?.Settings != null ?
                  cashItemSeries.Settings.ScaleType : DataMode.Linear;
            switch (dataType)
            {
                case DataMode.Linear:
                    newP = window.PointsConverter.PriceToPixel(y);
                    break;
                case DataMode.Logarithmic:
                    if (cashItemSeries?.Settings != null)
                    {
                        newP = cashItemSeries.Settings.LogScale.FromScale(window.PointsConverter.PriceToPixel(y));
                    }
                    break;
                case DataMode.InverseLogarithmic:
                    if (cashItemSeries?.Settings != null)
                    {
                        newP = cashItemSeries.Settings.InverseLogScale.FromScale(window.PointsConverter.PriceToPixel(y));
                    }
                    break;
            }
            if (mode == HitArea.SlRect)
            {
                priceSl = newP;
                startPosSl = y;
                // A buy SL at or above the compare price, or a sell SL at or below it, is invalid.
                // For example, a buy at 1.2000 with the SL dragged to 1.2005 gives 1.2005 >=
                // 1.2000, so the drop is blocked.
                isNewPosOutOfGraph = orderLc.GetSide() == SideBuy ? (double)orderLc.Instrument.RoundPriceToNearestPointSize(priceSl) >= SlComparePrice
                    : (double)orderLc.Instrument.RoundPriceToNearestPointSize(priceSl) <= SlComparePrice;
            }
            else if (mode == HitArea.TpRect)
            {
                priceTp = newP;
                startPosTp = y;
                // The take-profit rule is the mirror image: a buy TP at or below the compare
                // price, or a sell TP at or above it, is invalid.
                isNewPosOutOfGraph = orderLc.GetSide() == SideBuy ? (double)orderLc.Instrument.RoundPriceToNearestPointSize(priceTp) <= TpComparePrice
                    : (double)orderLc.Instrument.RoundPriceToNearestPointSize(priceTp) >= TpComparePrice;
            }
            else if (AllowModify)
            {
                // Any other area moves the order line itself, but only when AllowModify holds;
                // otherwise the drag has no effect on the price.
                base.ProcessNewPosition(window, x, y, cashItemSeries);
                newPrice = newP;
                startPos = y;

                // Only pending orders drag their SL and TP previews along, since those levels are
                // kept relative to the entry price.
                if (orderLc.isPending())
                {
                    if (CanModifyStopLoss)
                    {
                        UpdateStopLossTools(slTool, slTpLine, window, y, cashItemSeries, dataType);
                    }
                    if (CanModifyTakeProfit)
                    {
                        UpdateTakeProfitTool(tpTool, window, y, cashItemSeries, dataType);
                    }
                }
            }
        }

        protected void UpdateStopLossTools(SlTpOrderTool slTool, SlTpOrderTool sllTool,
            ChartWindow window, int y, ChartSeries2 cashItemSeries, DataMode dataType)
        {
            if (slTool == null)
            {
                return;
            }
            IInstrument symbat = order.Instrument;
            Trade orderTrade = order.SlTpHolder;
            double originalPrice = ParentOrder.GetPrice();
            // newPrice follows the stop price for stop orders, because Price returns it, so the
            // stop-to-order gap is subtracted to get the new order price. For example, with a stop
            // at 105, an order price of 100 and a drag to 110, the new base is 110 - 5 = 105.
            double newBasePrice = (double)symbat.RoundPriceToNearestPointSize(ParentOrder.OrderType == OrderTypeStop
                ? newPrice - (ParentOrder.GetStopPrice() - ParentOrder.GetPrice()) : newPrice);
            double slTger;
            if (orderTrade.isSlCalcByPriceDistance())
            {
                // In price distance mode the level moves by exactly as much as the base moved. For
                // example, SlDistance 95, original 100 and new base 105 give 100. The decimal
                // arithmetic avoids binary rounding drift in the sum.
                slTger = (double)((decimal)orderTrade.SlDistance + (decimal)newBasePrice - (decimal)originalPrice);
            }
            else
            {
                slTger = PriceUtils.CalculateSlTpPrice(symbat, order.GetSide() == SideBuy,
                    true, newBasePrice, orderTrade.SlDistance,
                    SlTpValueType.Price);
            }

            createTool(slTool, window, y, cashItemSeries, dataType, newBasePrice, slTger);

            if (sllTool == null)
            {
                return;
            }
            // The stop-loss-limit level is shifted the same way, and its own calculation uses both
            // the SL and the SLL distances.
            double sllTger;
            if (orderTrade.isSlCalcByPriceDistance())
            {
                sllTger = (double)((decimal)orderTrade.SllDistance + (decimal)newBasePrice - (decimal)originalPrice);
            }
            else
            {
                sllTger = PriceUtils.CalculateSllPrice(symbat, order.GetSide() == SideBuy,
                    newBasePrice, orderTrade.SlDistance, orderTrade.SllDistance, SlTpValueType.Price);
            }
            createTool(sllTool, window, y, cashItemSeries, dataType, newBasePrice, sllTger);
        }

        protected void UpdateTakeProfitTool(SlTpOrderTool tpTool,
            ChartWindow window, int y, ChartSeries2 cashItemSeries, DataMode dataType)
        {
            if (tpTool == null)
            {
                return;
            }
            IInstrument symbat = order.Instrument;
            Trade orderTrade = order.SlTpHolder;
            double originalPrice = ParentOrder.GetPrice();
            // The take-profit preview uses the same stop-order base shift as the stop-loss
            // preview, so both stay attached to the moved entry price.
            double newBasePrice = (double)symbat.RoundPriceToNearestPointSize(ParentOrder.OrderType == OrderTypeStop
                ? newPrice - (ParentOrder.GetStopPrice() - ParentOrder.GetPrice()) : newPrice);
            double tpTger;
            if (orderTrade.isTpCalcByPriceDistance())
            {
                tpTger = (double)((decimal)orderTrade.TpDistance + (decimal)newBasePrice - (decimal)originalPrice);
            }
            else
            {
                tpTger = PriceUtils.CalculateSlTpPrice(symbat, order.GetSide() == SideBuy,
                    false, newBasePrice, orderTrade.TpDistance,
                    SlTpValueType.Price);
            }
            createTool(tpTool, window, y, cashItemSeries, dataType, newBasePrice, tpTger);
        }

        private void createTool(SlTpOrderTool trade, ChartWindow window, int y, ChartSeries2 cashItemSeries, DataMode dataType, double newBasePrice, double newSLTPPrice)
        {
            // The child tool gets its preview price and the matching pixel y, converted through
            // the series' scale first on logarithmic charts; stopMode tells it to draw the
            // preview. The log cases can read cashItemSeries.Settings because dataType is
            // logarithmic only when those settings exist.
            trade.stopPrice = newSLTPPrice;
            switch (dataType)
            {
                case DataMode.Linear:
                    {
                        trade.stopYTarget = (int)Math.Round(window.PointsConverter.PriceToValue(trade.stopPrice), 0);
                        break;
                    }
                case DataMode.Logarithmic:
                    {
                        trade.stopYTarget = (int)Math.Round(window.PointsConverter.PriceToValue(cashItemSeries.Settings.LogScale.ToScale(trade.stopPrice)), 0);
                        break;
                    }
                case DataMode.InverseLogarithmic:
                    {
                        trade.stopYTarget = (int)Math.Round(window.PointsConverter.PriceToValue(cashItemSeries.Settings.InverseLogScale.ToScale(trade.stopPrice)), 0);
                        break;
                    }
            }
            trade.stopMode = true;
            trade.stopBasePrice = newBasePrice;
            trade.stopStart = y;
        }

        public override void ProcessMoveFinish()
        {
            try
            {
                // The same cancel callback is given to every request, so a rejected or dismissed
                // request always ends in ResetMoveState.
                ChartStyles.UpdateCallback cancel = new ChartStyles.UpdateCallback(ResetMoveState);
                HitArea mode = moveFinishArea = ((SelectionState)selection).ActiveArea;
                // An SL or TP on the invalid side ends the drag here without any request; the
                // handle positions are dropped by ResetMouse because both "set" flags are cleared
                // first.
                if (isNewPosOutOfGraph)
                {
                    base.ProcessMoveFinish();
                    isSlNewPosSet = false;
                    isTpNewPosSet = false;
                    isMoving = false;
                    ResetMouse();
                    return;
                }
                if (order != null)
                {
                    if (mode == HitArea.TypeMove || mode == HitArea.RejectTypeIcon || mode == HitArea.QuantityRect
                        || mode == HitArea.Date || mode == HitArea.SlRect || mode == HitArea.TpRect)
                    {
                        if (mode == HitArea.SlRect)
                        {
                            // The price is rounded to the instrument first, when there is one, so
                            // the host receives a tradable value. The isSlNewPosSet flag then
                            // keeps the handle at the dropped price until a callback arrives.
                            priceSl = order.Instrument != null ? order.Instrument.roundPrice(priceSl) : priceSl;
                            ((ChartStyles.IVisualTradingHost)context).VisualTrading(order, ChartStyles.VisualTradingAction.ORDER_SL, new ChartStyles.TradingContext()
                            {
                                NewPrice = priceSl,
                                AllowOvernightTrading = IsAllowOTHTradingSL.GetValueOrDefault(),
                                OnComplete = new ChartStyles.UpdateCallback(CancelMoveAndRefresh),
                                OnCancel = cancel
                            });
                            isMoving = false;
                            isSlNewPosSet = true;
                        }
                        else if (mode == HitArea.TpRect)
                        {
                            priceTp = order.Instrument != null ? order.Instrument.roundPrice(priceTp) : priceTp;
                            ((ChartStyles.IVisualTradingHost)context).VisualTrading(order, ChartStyles.VisualTradingAction.ORDER_TP, new ChartStyles.TradingContext()
                            {
                                NewPrice = priceTp,
                                AllowOvernightTrading = IsAllowOTHTradingTP.GetValueOrDefault(),
                                OnComplete = new ChartStyles.UpdateCallback(CancelMoveAndRefresh),
                                OnCancel = cancel
                            });
                            isMoving = false;
                            isTpNewPosSet = true;
                        }
                        else
                        {
                            // The local newPrice hides the field; it is the rounded copy of the
                            // dragged price that is shown, passed to the children and sent.
                            double newPrice = order.Instrument != null ? order.Instrument.roundPrice(this.newPrice) : this.newPrice;
                            ChartStyles.UpdateCallback onComplete = new ChartStyles.UpdateCallback(CancelMoveAndRefresh);
                            // Only positions with SL or TP child orders move those children. Each
                            // child gets the new origin price, and its Updated is chained onto the
                            // multicast completion callback, so it refreshes after
                            // CancelMoveAndRefresh has run.
                            if (PositionHolder?.GetStopLossOrder() != null)
                            {
                                if (slTool != null)
                                {
                                    slTool.changeOriginPrice = newPrice;
                                    onComplete += new ChartStyles.UpdateCallback(slTool.Updated);
                                }

                                if (slTpLine != null)
                                {
                                    slTpLine.changeOriginPrice = newPrice;
                                    onComplete += new ChartStyles.UpdateCallback(slTpLine.Updated);
                                }
                            }
                            if (PositionHolder?.GetTakeProfitOrder() != null && tpTool != null)
                            {
                                tpTool.changeOriginPrice = newPrice;
                                onComplete += new ChartStyles.UpdateCallback(tpTool.Updated);
                            }

                            // Setting pendingPrice before the request makes the next frames label
                            // the requested price until ClearToolPrices resets it.
                            pendingPrice = newPrice;
                            ((ChartStyles.IVisualTradingHost)context).VisualTrading(order, ChartStyles.VisualTradingAction.ORDER_PENDING_PRICE_MODIFY, new ChartStyles.TradingContext()
                            {
                                NewPrice = newPrice,
                                OnComplete = onComplete,
                                OnCancel = cancel
                            });
                        }
                        // The host's callbacks now own the reset, so the base finish is
                        // deliberately not called on this path.
                        return;
                    }
                }
                base.ProcessMoveFinish();
            }
            catch
            {
                // Any failure while finishing clears the previews and ends the base move, so the
                // line does not stay stuck in its drag state.
                ClearToolPrices();
                base.ProcessMoveFinish();
            }
        }

        protected void CancelMoveAndRefresh()
        {
            ResetMoveState();
            // Updated re-reads the order after the host is done, so the line jumps to the price
            // the order actually has now.
            Updated();
        }

        protected void ResetMoveState()
        {
            // Whichever flag was set, both "set" flags end up false after this, so the ResetMouse
            // inside ClearToolPrices also drops priceSl and priceTp.
            if (isNewPosOutOfGraph || isSlNewPosSet || isTpNewPosSet)
            {
                isSlNewPosSet = false;
                isTpNewPosSet = false;
            }

            // Only a move of the order line itself put the child tools into preview mode, so only
            // in that case are they switched off and their preview prices cleared.
            if (moveFinishArea != HitArea.SlRect && moveFinishArea != HitArea.TpRect && order != null)
            {
                if (slTool != null)
                {
                    slTool.stopMode = false;
                    slTool.stopPrice = -1;
                }
                if (slTpLine != null)
                {
                    slTpLine.stopMode = false;
                    slTpLine.stopPrice = -1;
                }
                if (tpTool != null)
                {
                    tpTool.stopMode = false;
                    tpTool.stopPrice = -1;
                }
            }
            isMoving = false;
            base.ProcessMoveFinish();
            ClearToolPrices();
            moveFinishArea = HitArea.None;
        }

        /// <summary>
        /// Clears what the children took from a drop (new y and origin price) plus this tool's
        /// pending price, then resets the mouse state.
        /// </summary>
        protected void ClearToolPrices()
        {
            if (slTool != null)
            {
                slTool.stopYNew = -1;
                slTool.changeOriginPrice = -1;
            }
            if (slTpLine != null)
            {
                slTpLine.stopYNew = -1;
                slTpLine.changeOriginPrice = -1;
            }
            if (tpTool != null)
            {
                tpTool.stopYNew = -1;
                tpTool.changeOriginPrice = -1;
            }
            pendingPrice = -1;
            ResetMouse();
        }

        public override void ProcessClick()
        {
            SelectionState state = (SelectionState)selection;
            // A click counts only when the mouse is released over the same area it was pressed on.
            if (state.ActiveArea == state.HoverArea)
            {
                HitArea mode = state.ActiveArea;
                switch (mode)
                {
                    case HitArea.RejectTypeIcon:
                    case HitArea.Leverage:
                        // The type box, overnight box and leverage box all toggle the expanded
                        // label, and through the Collapsed setter the attached SL and TP tools as
                        // well.
                        Collapsed = !Collapsed;
                        break;
                    case HitArea.CancelOrderIcon:
                        if (Utils.isPriceSelectionMode())
                        {
                            break;
                        }
                        ((ChartStyles.IVisualTradingHost)context).VisualTrading(order, ChartStyles.VisualTradingAction.ORDER_CANCEL, null);
                        break;
                    case HitArea.OffscreenLabel:
                        // Clicking the offscreen tag sends the order's current price with the
                        // ORDER_MOBILE_TO_MARKET action.
                        ChartStyles.TradingContext info = new ChartStyles.TradingContext() { NewPrice = order.GetPrice() };
                        ((ChartStyles.IVisualTradingHost)context).VisualTrading(order, ChartStyles.VisualTradingAction.ORDER_MOBILE_TO_MARKET, info);
                        ResetMouse();
                        break;
                    case HitArea.QuantityRect:
                    case HitArea.SlTpRect:
                        if (Utils.isPriceSelectionMode())
                        {
                            break;
                        }
                        // The SL/TP change screen gets the order and the rectangle returned by
                        // QantityRect, packed in a Hashtable under the keys it reads.
                        System.Collections.Hashtable ht = new System.Collections.Hashtable();
                        ht["rectArea"] = QantityRect;
                        ht["order"] = order;
                        context.ShowScreen(ScreenType.SL_TP_CHANGE, ht);
                        break;
                    case HitArea.ChangeToMarket:
                        // The change-to-market button opens the chart's context menu through a
                        // synthetic left click at (-1, -1).
                        renderer.Chart.GetContextMenu(new MouseEventArgs(MouseButtons.Left, 1, -1, -1, 0)
                            , renderer.Chart);
                        break;
                    default:
                        break;
                }
            }
            // The mouse state is reset after every click, including clicks whose press and release
            // areas differ.
            ResetMouse();
        }

        protected override void ResetMouse()
        {
            ((SelectionState)selection).ActiveArea = HitArea.None;
            // Clears the drag state, but keeps a dropped SL or TP price and its y while the
            // matching "set" flag says the host is still handling it.
            isNewPosOutOfGraph = false;
            newPrice = -1;
            if (!isSlNewPosSet)
            {
                priceSl = startPosSl = -1;
            }
            if (!isTpNewPosSet)
            {
                priceTp = startPosTp = -1;
            }
            if (slTool != null)
            {
                slTool.stopBasePrice = -1;
            }
            if (slTpLine != null)
            {
                slTpLine.stopBasePrice = -1;
            }
            if (tpTool != null)
            {
                tpTool.stopBasePrice = -1;
            }
        }

        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            SelectionState state = (SelectionState)selection;
            // During a press or drag the active area decides the cursor, otherwise the hovered
            // area does; null means this tool sets no cursor for that area.
            switch (state.ActiveArea == HitArea.None ? state.HoverArea : state.ActiveArea)
            {
                case HitArea.TypeMove:
                case HitArea.RejectTypeIcon:
                    if (!AllowModify)
                    {
                        return null;
                    }
                    return !MovingState.IsMoving ? MoveCursor : MovingCursor;
                case HitArea.QuantityRect:
                    if (!AllowModify)
                    {
                        return null;
                    }
                    return QuantityCursor;
                case HitArea.SlRect:
                    if (!CanModifyStopLoss)
                    {
                        return null;
                    }
                    // Cursors.No shows that the dragged SL or TP would be rejected if dropped
                    // here.
                    return !isNewPosOutOfGraph ? (!MovingState.IsMoving ? MoveCursor : MovingCursor)
                        : Cursors.No;

                case HitArea.TpRect:
                    if (!CanModifyTakeProfit)
                    {
                        return null;
                    }
                    return !isNewPosOutOfGraph ? (!MovingState.IsMoving ? MoveCursor : MovingCursor)
                        : Cursors.No;
                default:
                    return null;
            }
        }

        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            string tooltip = string.Empty;
            // Only the listed areas have their own localized tooltip; every other area, including
            // the SL and TP handles, falls back to the base tooltip.
            switch (((SelectionState)selection).HoverArea)
            {
                case HitArea.RejectTypeIcon:
                    tooltip = Localization2.Translate("TradeTool.Order");
                    break;
                case HitArea.QuantityRect:
                    tooltip = Localization2.Translate("TradeTool.Amount of order");
                    break;
                case HitArea.CancelOrderIcon:
                    tooltip = Localization2.Translate("TradeTool.Cancel order");
                    break;
                case HitArea.ChangeToMarket:
                    tooltip = Localization2.Translate("TradeTool.ChangeToMarket");
                    break;
                case HitArea.Leverage:
                    tooltip = Localization2.Translate("AdditionalProperty.Leverage");
                    break;
                default:
                    tooltip = null;
                    break;
            }
            if (!string.IsNullOrEmpty(tooltip))
            {
                return new ChartTooltip(tooltip, TooltipTypes.TooltipAlignment.Bottom, Rectangle.Empty);
            }
            return base.GetTooltip(e);
        }

        /// <summary>
        /// The anchor rectangle given to the SL/TP change screen; it is virtual so subclasses can
        /// anchor the screen to another part of their label.
        /// </summary>
        protected virtual Rectangle QantityRect
        {
            get
            {
                return qtyRect;
            }
        }

        protected virtual void GetToolViewStyle(out SolidBrush backgroundBrush, out Brush foregroundBrush, out Pen connectionLinesPen, out Pen separatorPen,
            out Image orderImage, out Image overnightImage, out Image closeOrderImage)
        {
            bool enabled = selection.Mode != 0;
            bool isBuyOrder = order.GetSide() == SideBuy;
            bool isOrderTool = order is PositionItem;

            // Positions and orders use separate buy and sell line pens, and any drag switches the
            // line to the neutral tail pen.
            connectionLinesPen = isOrderTool ? renderer.PositionBuyPen : renderer.OrderBuyPen;
            if (!isBuyOrder)
            {
                connectionLinesPen = isOrderTool ? renderer.PositionSellPen : renderer.OrderSellPen;
            }
            if (isMoving)
            {
                connectionLinesPen = TailPen;
            }

            // A dragged order, but not a dragged position, turns its label neutral gray; in every
            // other case the background follows the side, with a brighter variant while the tool
            // is selected.
            if (!isOrderTool && isMoving)
            {
                backgroundBrush = enabled ? NeutralBackgroundHighlighted : NeutralBackground;
                separatorPen = NeutralSeparatorPen;
            }
            else if (isBuyOrder)
            {
                backgroundBrush = enabled ? BuyBackgroundHighlighted : BuyBackground;
                separatorPen = BuySeparatorPen;
            }
            else
            {
                backgroundBrush = enabled ? SellBackgroundHighlighted : SellBackground;
                separatorPen = SellSeparatorPen;
            }

            // Positions show the position image; stop orders and orders with a linked order show
            // the stop image; all other orders show the pending order image.
            orderImage = isOrderTool ? PositionImage
                        : ParentOrder.OrderType == OrderTypeStop || ParentOrder.getLinkedOrder() != null ? StopOrderImage
                        : PendingOrderImage;

            overnightImage = OvernightImage;
            closeOrderImage = CloseOrderImage;
            foregroundBrush = Brushes.White;
        }

        public void DrawSltpLevel(Graphics gr, bool isSl, bool isInverted, ref double priceValue,
            ref Rectangle sltpRect, Rectangle orderRect)
        {
            bool enabled = selection.Mode != 0;
            // Screen y grows downward, so +26 puts a buy SL below the label and a buy TP above it,
            // and sell orders flip both. The passed window flag flips them once more. For example,
            // a buy SL with a type box at y 189 starts at y 215.
            int length = isSl ? 26 : -26;
            if (order.GetSide() == SideSell)
            {
                length = isSl ? -26 : 26;
            }
            if (isInverted)
            {
                length *= -1;
            }

            sltpRect = orderRect;
            // Before a drag the handle sits 26 px from the label. While dragged, its top is 8 px
            // above the last mouse y, so the 21 px circle roughly centres on the pointer.
            if (priceValue == -1)
            {
                sltpRect.Y += length;
            }
            else
            {
                sltpRect.Y = (isSl ? (int)startPosSl : (int)startPosTp) - 8;
            }

            // The handle is a 21 px circle shifted 9 px right of the type box. With overnight
            // trading allowed it becomes a 57 px pill, while the connection line still targets the
            // original circle.
            sltpRect.Width = sltpRect.Height = 21;
            sltpRect.X += 9;
            var originalRect = sltpRect;

            var isAllowed = isSl ? IsAllowOTHTradingSL.GetValueOrDefault(false) : IsAllowOTHTradingTP.GetValueOrDefault(false);
            if (isAllowed)
            {
                sltpRect.Width = 57;
            }

            drawSlTpRect(gr, enabled ? NeutralBackgroundHighlighted : NeutralBackground, isSl, isAllowed, sltpRect);
            DrawConnectionLine(gr, enabled ? ConnectionPenHighlighted : ConnectionPen, originalRect, orderRect);

            if (priceValue != -1)
            {
                var smbt = order.Instrument;
                // The dragged price is rounded to the instrument's point size before the profit or
                // loss and the distances are computed from the order price.
                priceValue = (double)order.Instrument.RoundPriceToNearestPointSize(priceValue);

                double basePrice = order.GetPrice();
                string priceStr = FormatProfitLoss(order, basePrice, priceValue, order.GetQuantity());

                OffsetModeView offsetMode = PriceUtils.GetOffsetMode(smbt);
                // The label shows the profit or loss, the tick distance in the instrument's
                // display offset mode, and the raw price distance in points, separated by spaces.
                string priceW = PriceUtils.FormatOffset(PriceUtils.ConvertOffset((double)PriceUtils.GetTickDistance(basePrice, priceValue, smbt), smbt, offsetMode), smbt, offsetMode)
                    + PriceUtils.GetOffsetSuffix(offsetMode);
                string pipW = PriceUtils.FormatOffset(PriceUtils.GetPriceDistance(basePrice, priceValue), smbt, OffsetModeView.Points)
                    + PriceUtils.GetOffsetSuffix(OffsetModeView.Points);

                string priceValueStr = priceStr + " " + priceW + " " + pipW;
                // An SL or TP on the invalid side replaces the whole label with the localized
                // invalid price text.
                if (isNewPosOutOfGraph)
                {
                    priceStr = "";
                    priceValueStr = Localization2.Translate("chart.visualTrading.Invalid price");
                }

                int priceWidth = (int)gr.MeasureString(priceValueStr, LabelFont).Width + 10;

                var path = sltpRect;
                path.X = sltpRect.Right + 2;
                path.Width = priceWidth;

                gr.FillRectangle(NeutralBackground, path);
                gr.DrawString(priceStr, LabelFont, Brushes.White,
                    new PointF(path.X + 5, path.Y + path.Height / 2),
                    TextFormats.LeftCenter);
                gr.DrawString(priceValueStr, LabelFont, Brushes.White,
                    new PointF(path.X + 5, path.Y + path.Height / 2),
                    TextFormats.LeftCenter);

                // Gray guides continue the handle's level to the right clip edge and back to x 0,
                // so the target price can be read across the chart.
                using (Pen guidePen = new Pen(Color.DarkGray))
                {
                    gr.DrawLine(guidePen, path.Right + 5, path.Top + path.Height / 2,
                        (int)gr.ClipBounds.Right, path.Top + path.Height / 2);
                    gr.DrawLine(guidePen, originalRect.Left - 5,
                        path.Top + path.Height / 2, 0, path.Top + path.Height / 2);
                }
            }
        }

        private static void drawSlTpRect(Graphics gr, Brush background,
            bool isSl, bool isAllowOTHTrading, Rectangle sltpRect)
        {
            string text = isSl ? "SL" : "TP";
            // The smoothing mode is switched to anti-aliasing only for the round shapes and is
            // restored afterwards, so the caller's later lines are unaffected.
            System.Drawing.Drawing2D.SmoothingMode smoothingMode = gr.SmoothingMode;
            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            if (isAllowOTHTrading)
            {
                Assets.GraphicsUtils.FillRoundedRectangle(gr, background, sltpRect, 10);
                sltpRect.X += 2;
                sltpRect.Width -= 2;

                // The pill is split in halves after a 2 px left inset. For example, width 57
                // becomes 55, so the text takes 27 px and the overnight icon starts right after
                // it, with a separator line in between.
                Rectangle textRect = new Rectangle(sltpRect.Location, new Size(sltpRect.Width / 2, sltpRect.Height));
                Rectangle logoRect = new Rectangle(textRect.Right, textRect.Top + 1, textRect.Width, textRect.Height - 1);

                gr.DrawString(text, LabelFont, Brushes.White, textRect, TextFormats.CenterCenter);
                gr.DrawLine(NeutralSeparatorPen, textRect.Right - (int)NeutralSeparatorPen.Width, textRect.Top,
                    textRect.Right - (int)NeutralSeparatorPen.Width, textRect.Bottom);
                gr.DrawImage(OvernightImage, App.Runtime.ThemeManager.CenterImageOrigin(logoRect, OvernightImage.Size));
            }
            else
            {
                gr.FillEllipse(background, sltpRect);
                sltpRect.X += 2;
                sltpRect.Width -= 2;
                gr.DrawString(text, LabelFont, Brushes.White, sltpRect, TextFormats.CenterCenter);
            }

            gr.SmoothingMode = smoothingMode;
        }

        public static void DrawConnectionLine(Graphics gr, Pen linePen, Rectangle sltpRect, Rectangle parentOrderRect)
        {
            // The elbow starts 5 px inside the label's left edge, on its bottom edge when the
            // handle is below and on its top edge otherwise, then runs vertically to the handle's
            // centre and horizontally to its left side.
            int yPos = parentOrderRect.Top < sltpRect.Top ? parentOrderRect.Bottom : parentOrderRect.Top;
            gr.DrawLines(linePen, new Point[]{
                new Point(parentOrderRect.X + 5, yPos),
                    new Point(parentOrderRect.X + 5, sltpRect.Y + sltpRect.Height/2),
                    new Point(sltpRect.X, sltpRect.Y + sltpRect.Height/2)
            });
        }

        protected static void DrawCloseButton(Graphics gr, Brush backgroundBrush, Pen linePen, Rectangle rect)
        {
            // Draws the grip drawn in front of an order label: a framed middle-group button, two
            // vertical strokes 3 px apart and a separator on its right edge; GetCurrentSelection
            // treats this area as TypeMove.
            ThemeManager.DrawButtonFrame(gr, backgroundBrush, null, rect, null, AdvancedButtonGroupLocation.Middle, true, 7);

            gr.DrawLine(linePen, rect.X + 4, rect.Y + 4, rect.X + 4, rect.Bottom - 4);
            gr.DrawLine(linePen, rect.X + 7, rect.Y + 4, rect.X + 7, rect.Bottom - 4);
            gr.DrawLine(linePen, rect.Right - 1, rect.Top + 1, rect.Right - 1, rect.Bottom - 1);
        }

        private bool isOvernightTradingMode
        {
            get
            {
                // True only while the mouse hovers the change-to-market button; Draw uses it to
                // tint that button.
                SelectionState state = selection as SelectionState;
                return state != null && state.HoverArea == HitArea.ChangeToMarket;
            }
        }

        protected static string OrderTypeText(int orderType)
        {
            // Stop and stop-limit orders both show "STP", and any code not listed here gives an
            // empty label.
            switch (orderType)
            {
                case OrderTypeLimit:
                case OrderTypeLimitOther:
                    return "LMT";
                case OrderTypeStopLimit:
                    return "STP";
                case OrderTypeTrailingStop:
                    return "Tr-S";
                case OrderTypeStop:
                    return "STP";
                case OrderTypeMarket:
                    return "MKT";
                default:
                    return string.Empty;
            }
        }

        public override void Dispose()
        {
            // Dropping the child tools and the order makes later calls to Draw and Updated return
            // early, and makes ID return "-2".
            slTool = null;
            slTpLine = null;
            tpTool = null;
            order = null;
            base.Dispose();
        }

        #region Fields the code above uses

        /// <summary>
        /// These rectangles are recomputed by every Draw and read by GetCurrentSelection; an empty
        /// rectangle contains no point, so hidden parts cannot be hit.
        /// </summary>
        protected internal Rectangle arrowRect;
        /// <summary>
        /// The theme pens are read on every access, so a theme change shows up on the next frame
        /// without rebuilding the tool.
        /// </summary>
        public Pen BuySeparatorPen => ThemeManager.Instance.ActiveTheme.Brushes.ChartVisualTradingBuySeparatorPen;
        public Image CloseOrderImage => closeIcon;
        protected internal Rectangle closeOrderImageRect;
        protected internal AdvancedButtonGroupLocation closeOrderRect;
        protected internal Rectangle leverageRect;
        public SolidBrush MovingPriceBrush => MovingLabelBrush;
        public static Pen NeutralSeparatorPen => ThemeManager.Instance.ActiveTheme.Brushes.ChartVisualTradingGraySeparatorPen;
        public static Image OvernightImage => overnightButtonImage;
        protected internal Rectangle overnightRect;
        protected internal Rectangle qtyRect;
        public Cursor QuantityCursor => Cursors.Hand;
        public Pen SellSeparatorPen => ThemeManager.Instance.ActiveTheme.Brushes.ChartVisualTradingSellSeparatorPen;
        public Pen TailPen => LightGrayPen;
        protected internal Rectangle typeRect;

        #endregion

        /// <summary>
        /// The drawing options of the trading layer the line belongs to: advanced (two-price)
        /// order lines on, compact labels when the layer pins them to the left edge, and the
        /// layer's buy/sell order pens.
        /// </summary>
        /// <summary>The order or position the line shows.</summary>
        public OrderBase Order => order;

        /// <summary>
        /// Every access builds a new wrapper around the current renderer, so it reflects the layer
        /// as it is at that moment.
        /// </summary>
        protected internal TradingLineGraphics LastGraphicsSet => new TradingLineGraphics(renderer);

        protected internal sealed class TradingLineGraphics
        {
            private readonly VisualTradingChartTool layer;

            public TradingLineGraphics(VisualTradingChartTool layer)
            {
                this.layer = layer;
            }

            /// <summary>
            /// True whenever a layer is present. Without a layer, both order pens fall back to the
            /// light gray pen and the line is never compact.
            /// </summary>
            public bool AreAdvancedTradingOrdersEnabled => layer != null;
            public bool IsCompact => layer != null && layer.IsHorizontalLayout;
            public Pen LongOrderLinePen => layer?.OrderBuyPen ?? TradingChartTool.LightGrayPen;
            public Pen ShortOrderLinePen => layer?.OrderSellPen ?? TradingChartTool.LightGrayPen;
        }

        #region Fields the code above uses

        protected internal VisualTradingChartTool renderer;

        #endregion
    }
}
