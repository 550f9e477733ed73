/*
 * Draws and handles mouse input for one stop-loss (SL), take-profit (TP) or stop-loss-limit (SLL)
 * marker attached to a chart order or open position. Its price comes either from a separate child
 * order (sltpOrder) or from the SL/TP fields of the parent order, and Updated reseeds the data
 * point whenever the child's price changes. Hit testing picks the price tag, label, trailing-stop
 * toggle or cancel button. ProcessNewPosition then tracks a drag, and ProcessMoveFinish or
 * ProcessClick sends an amend or cancel through the panel context. An SL tool and an SLL tool can
 * be paired with LinkTools so that drags, hover, collapse and resets on the stop carry over to the
 * limit, and -1.0 marks any unused price or y field.
 */
using AppCore;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using DrawingEnums;
using Localization;
using Side;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    /// <summary>
    /// The drag-state fields (movingPrice, movingY, pendingPrice, basePriceOverride,
    /// alternateBasePrice, parentY) use -1.0 or -1 as "not set", and every branch below compares
    /// against that value. A real price of exactly -1.0 would therefore read as unset.
    /// </summary>
    internal class SlTpOrderTool : ChartTradeTool, IDisposable
    {
        /// <summary>
        /// An SLL tool is only cancellable once its child order exists and reports
        /// IsActivatedLimit. Every tool also needs a parent that is not read-only.
        /// </summary>
        protected virtual bool AllowCancelOrder
        {
            get
            {
                // Because && binds tighter than ||, the final group means: the child's cancel
                // check passes, or there is no child and a modify check on the parent passes
                // instead.
                return (this.sltpType != SLTPOrder.SLL || (this.sltpOrder != null && this.sltpOrder.IsActivatedLimit)) && !this.order.IsReadOnly() && (OrderChecker.CheckCancel(this.sltpOrder, false, false, false).Allowed || this.sltpOrder == null && OrderChecker.CheckModify(this.order).Allowed);
            }
        }

        /// <summary>
        /// Uses the same SLL and read-only gates as AllowCancelOrder, then asks whether placing an
        /// order of type 10034 would be allowed. That is the type IsTrailingStop recognises, placed
        /// on the parent's account, instrument and route. Draw evaluates this on every paint of an
        /// expanded SL or SLL marker.
        /// </summary>
        protected virtual bool AllowTS
        {
            get
            {
                return (this.sltpType != SLTPOrder.SLL || (this.sltpOrder != null && this.sltpOrder.IsActivatedLimit)) && !this.order.IsReadOnly() && OrderChecker.CheckPlace(new List<Account>
                {
                    this.order.GetAccount()
                }, this.order.GetInstrument(), 10034, this.order.Route, -1, -1, -1, false, false, false, true, null, true, true).Allowed;
            }
        }

        /// <summary>
        /// The parent is always the order checked at the end; the child check only steers which
        /// parent check is used.
        /// </summary>
        protected virtual bool AllowModify
        {
            get
            {
                ChartModel.Order currentOrder = this.order;
                if (this.order.IsReadOnly())
                {
                    return false;
                }
                bool allowed = OrderChecker.CheckModify(this.sltpOrder).Allowed || (this.sltpOrder == null && OrderChecker.CheckModify(currentOrder).Allowed);
                // Traced case by case: SLL always ends in CheckModifyPrice on the parent. SL does
                // too when allowed is true. TP, and SL with allowed false, end in
                // CheckModifyStopLoss on the parent.
                if ((!allowed || this.sltpType != SLTPOrder.SL) && this.sltpType != SLTPOrder.SLL)
                {
                    return OrderChecker.CheckModifyStopLoss(this.order).Allowed;
                }
                return OrderChecker.CheckModifyPrice(this.order).Allowed;
            }
        }

        /// <summary>
        /// Without a child the ID is the parent id plus the type name, for example
        /// "&lt;parentId&gt;-TP". An SLL tool with a child appends "-SLL" so its ID stays distinct
        /// from the bare child id that other tools return.
        /// </summary>
        public override string ID
        {
            get
            {
                if (this.sltpOrder == null)
                {
                    return this.order.Id + "-" + this.sltpType.ToString();
                }
                if (this.sltpType == SLTPOrder.SLL)
                {
                    return this.sltpOrder.Id + "-" + this.sltpType.ToString();
                }
                return this.sltpOrder.Id;
            }
        }

        /// <summary>
        /// The setter also pushes the new state to the parent's own chart tool and to a linked
        /// limit tool.
        /// </summary>
        public override bool Collapsed
        {
            get
            {
                return this.collapsed;
            }
            set
            {
                // Assigning the same value again does nothing. If the parent tool pushes the value
                // back, the exchange stops here.
                if (this.collapsed != value)
                {
                    this.collapsed = value;
                    if (this.order != null)
                    {
                        // The parent tool is looked up the same way the constructor finds it: by
                        // position id for open positions, and by order id for orders. FindTool's
                        // result is used without a null check.
                        if (this.order is ChartModel.OpenPosition)
                        {
                            this.renderer.FindTool(this.order.GetPositionId(), typeof(PositionLineTool)).Collapsed = this.collapsed;
                        }
                        else if (this.order.GetOrderType() == 10033)
                        {
                            this.renderer.FindTool(this.order.Id, typeof(ChartOrderLinePanel)).Collapsed = this.collapsed;
                        }
                        else
                        {
                            this.renderer.FindTool(this.order.Id, typeof(OrderChartItem)).Collapsed = this.collapsed;
                        }
                    }
                    if (this.linkedLimitTool != null)
                    {
                        this.linkedLimitTool.Collapsed = this.collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Hover is mirrored onto the linked SLL tool so that both markers highlight together while
        /// the stop is under the mouse.
        /// </summary>
        public override bool Hovered
        {
            get
            {
                return base.Hovered;
            }
            set
            {
                base.Hovered = value;
                if (this.linkedLimitTool != null)
                {
                    this.linkedLimitTool.Hovered = value;
                }
            }
        }

        /// <summary>
        /// For an SL tool whose child is of order type 10033, the stop price is the marker price;
        /// any other child type uses its Price. Without a child, the value is read from the
        /// parent's matching SL, TP or SLL field. An unknown type yields the -1.0 sentinel.
        /// </summary>
        public override double Price
        {
            get
            {
                switch (this.sltpType)
                {
                    case SLTPOrder.SL:
                        if (this.sltpOrder != null)
                        {
                            if (this.sltpOrder.GetOrderType() != 10033)
                            {
                                return this.sltpOrder.Price;
                            }
                            return this.sltpOrder.GetStopPrice();
                        }
                        return this.order.GetStopLossPrice();
                    case SLTPOrder.TP:
                        if (this.sltpOrder == null)
                        {
                            return this.order.GetTakeProfitPrice();
                        }
                        return this.sltpOrder.Price;
                    case SLTPOrder.SLL:
                        if (this.sltpOrder == null)
                        {
                            return this.order.GetStopLossLimitPrice();
                        }
                        return this.sltpOrder.Price;
                    default:
                        return -1.0;
                }
            }
        }

        /// <summary>
        /// With no child order the marker takes the side opposite the parent. A parent of side
        /// 10000 gives 10001, and any other side gives 10000. Draw uses this only to choose buy or
        /// sell colours.
        /// </summary>
        private int OrderSide
        {
            get
            {
                if (this.sltpOrder != null)
                {
                    return this.sltpOrder.GetSide();
                }
                int result;
                if (this.order.GetSide() != 10000)
                {
                    result = 10000;
                }
                else
                {
                    result = 10001;
                }
                return result;
            }
        }

        /// <summary>
        /// Without a child, only an SL tool can count as trailing, and only when the parent's
        /// stop-loss type is TrailingStop.
        /// </summary>
        private bool IsTrailingStop
        {
            get
            {
                if (this.sltpOrder != null)
                {
                    return this.sltpOrder.GetOrderType() == 10034;
                }
                return this.sltpType == SLTPOrder.SL && this.order.GetStopLossType() == PriceDirection.TrailingStop;
            }
        }

        /// <summary>
        /// All three conditions must hold. Orders must be shown and the renderer must exist. For
        /// open positions, positions must be shown too, and an SL marker on a position whose
        /// IsActivatedLimit is true is hidden.
        /// </summary>
        public override bool Visible
        {
            get
            {
                bool flag = this.order is ChartModel.OpenPosition;
                return (!flag || this.sltpType != SLTPOrder.SL || !this.order.IsActivatedLimit) && this.renderer != null && this.renderer.ShowOrders && (!flag || this.renderer.ShowPositions);
            }
        }

        /// <summary>
        /// The tool starts collapsed, and every drag field starts at its -1 sentinel before any
        /// price is read.
        /// </summary>
        public SlTpOrderTool(ChartModel.Order order, ChartModel.Order sltpOrder, AdvancedChartPanelContext advancedChartPanelContext, VisualTradingTool renderer, SLTPOrder type)
        {
            this.collapsed = true;
            this.parentY = -1;
            this.basePriceOverride = -1.0;
            this.alternateBasePrice = -1.0;
            this.pendingPrice = -1.0;
            this.movingPrice = -1.0;
            this.movingY = -1.0;
            this.trailingStopRect = Rectangle.Empty;
            this.sltpType = type;
            this.order = order;
            this.sltpOrder = sltpOrder;
            this.panelContext = advancedChartPanelContext;
            this.renderer = renderer;
            // When the parent already has a chart tool, this marker adopts that tool's collapsed
            // state. For orders, the OrderChartItem is tried first and then the
            // ChartOrderLinePanel.
            if (this.order != null)
            {
                ChartTradeTool renderer2;
                if (this.order is ChartModel.OpenPosition)
                {
                    renderer2 = this.renderer.FindTool(this.order.GetPositionId(), typeof(PositionLineTool));
                }
                else
                {
                    renderer2 = (this.renderer.FindTool(this.order.Id, typeof(OrderChartItem)) ?? this.renderer.FindTool(this.order.Id, typeof(ChartOrderLinePanel)));
                }
                if (renderer2 != null)
                {
                    this.collapsed = renderer2.Collapsed;
                }
            }
            this.itemType = ChartItemType.Order;
            // Updated runs before the handler is attached so the data point is filled at once.
            // Dispose removes the same handler.
            this.Updated();
            if (this.sltpOrder != null)
            {
                this.sltpOrder.AddPriceChangedHandler(new PriceChangedHandler(this.Updated));
            }
        }

        /// <summary>
        /// Does nothing unless there is a child order or the parent carries a non-NaN stop-loss or
        /// take-profit value. In that case the marker's time and price are rewritten into data
        /// point 0.
        /// </summary>
        public override void Updated()
        {
            if (this.sltpOrder != null || (this.order != null && (!double.IsNaN(this.order.GetStopLossValue()) || !double.IsNaN(this.order.GetTakeProfitValue()))))
            {
                this.dataPoints.Values[0][0] = (long)this.order.GetTime().Ticks;
                this.dataPoints.Values[0][1] = this.Price;
                // A price update arriving while the mouse is held, or while a dropped price awaits
                // confirmation, leaves the drag display alone, so the marker does not jump back
                // mid-gesture.
                if (!this.mouseState.IsPressed && this.pendingPrice == -1.0)
                {
                    this.CancelMoving();
                }
                // For an SLL tool linked to a stop, the override set during the stop's drag is
                // dropped. The label then measures from the parent price again.
                if (this.linkedStopTool != null)
                {
                    this.basePriceOverride = -1.0;
                }
            }
        }

        /// <summary>
        /// Clears the drag flags and mouse state, then cascades to the linked limit tool so both
        /// markers stop together.
        /// </summary>
        public override void CancelMoving()
        {
            base.ProcessMoveFinish();
            this.isMoving = false;
            this.pendingPrice = -1.0;
            this.ResetMouse();
            if (this.linkedLimitTool != null)
            {
                this.linkedLimitTool.CancelMoving();
            }
        }

        public override void Draw(Graphics gr, ChartWindow2 window, DrawParams param)
        {
            if (!this.renderer.ShowOrders)
            {
                return;
            }
            // Any exception thrown while painting is caught and dropped below, so Draw never
            // throws to its caller.
            try
            {
                // The anchor x is kept at least 9 px inside the clip's left edge. When labels are
                // docked left it is fixed at 15 px in.
                int num = (int)gr.ClipBounds.X;
                int num2 = (int)gr.ClipBounds.Right;
                int num3 = this.screenPoints[0][0];
                if (num3 < num + 9)
                {
                    num3 = num + 9;
                }
                if (this.renderer.DockLabelsLeft)
                {
                    num3 = num + 15;
                }
                int num4 = this.screenPoints[0][1];
                // While dragging, or while a dropped price awaits confirmation, the marker is
                // drawn at movingY instead of its data point's y.
                if (this.movingPrice != -1.0 || this.pendingPrice != -1.0)
                {
                    num4 = (int)this.movingY;
                }
                // Markers whose y has run far off the price scale (beyond about ±1e9 pixels) are
                // skipped entirely.
                if ((num3 >= 0 || num2 >= 0) && num4 < 9.999999999999999E+08 && num4 > -9.999999999999999E+08)
                {
                    bool flag = this.selection.HighlightState != 0;
                    bool flag2 = this.order.GetSide() == 10000;
                    // The tag sits 17 px right of the anchor, or 58 px when the parent is of order
                    // type 10033. For example, anchor 20 gives x 37, or x 78 for that type.
                    this.priceRect.X = num3 - 8 + 25 + ((this.order.GetOrderType() == 10033) ? 41 : 0);
                    this.priceRect.Y = num4 - this.priceRect.Height / 2;
                    this.priceRect.Width = this.priceRect.Height + 1;
                    // An SLL tag is shifted one tag width to the right so it sits beside the SL
                    // tag instead of over it.
                    if (this.sltpType == SLTPOrder.SLL)
                    {
                        this.priceRect.X += this.priceRect.Width;
                    }
                    // Only the tag, label, buttons, lines and axis label depend on the anchor
                    // being inside the clip. The connection line further down is drawn either way.
                    if (gr.ClipBounds.Contains((float)num3, (float)num4))
                    {
                        // Colours follow OrderSide, not the parent side, and a marker being
                        // dragged overrides both with the moving colours.
                        bool flag3 = this.OrderSide == 10000;
                        Pen pen = this.renderer.BuyPen;
                        if (!flag3)
                        {
                            pen = this.renderer.SellPen;
                        }
                        if (this.isMoving)
                        {
                            pen = ChartTradeTool.MovingPen;
                        }
                        Brush brush = null;
                        Pen pen2 = null;
                        if (this.isMoving)
                        {
                            brush = (flag ? ChartTradeTool.MovingBrushHovered : ChartTradeTool.MovingBrush);
                            pen2 = ChartTradeTool.MovingSeparatorPen;
                        }
                        else if (flag3)
                        {
                            brush = (flag ? ChartTradeTool.BuyBrushHovered : ChartTradeTool.BuyBrush);
                            pen2 = ChartTradeTool.BuySeparatorPen;
                        }
                        else
                        {
                            brush = (flag ? ChartTradeTool.SellBrushHovered : ChartTradeTool.SellBrush);
                            pen2 = ChartTradeTool.SellSeparatorPen;
                        }
                        // num5 becomes the x where the horizontal price line starts, to the right
                        // of whatever was drawn on the tag row.
                        int num5 = 0;
                        ThemeProvider.DrawButton(gr, brush, null, new Rectangle(this.priceRect.X, this.priceRect.Y - 1, this.priceRect.Width, this.priceRect.Height + 1), null, AdvancedButtonGroupLocation.Left, true, 7);
                        gr.DrawLine(pen2, this.priceRect.Right - 1, this.priceRect.Top, this.priceRect.Right - 1, this.priceRect.Bottom - 1);
                        gr.DrawString(this.sltpType.ToString(), ChartTradeTool.LabelFont, Brushes.White, this.priceRect, Utils.CenterFormat);
                        if (!this.Collapsed)
                        {
                            string text = this.DescriptionText();
                            // The label width is the measured text plus 10 px padding. Empty text
                            // gives width 0, so no label background is filled.
                            int width = string.IsNullOrEmpty(text) ? 0 : ((int)gr.MeasureString(text, ChartTradeTool.LabelFont).Width + 10);
                            this.labelRect = new Rectangle(this.priceRect.Right, this.priceRect.Top, width, this.priceRect.Height);
                            if (this.labelRect.Width != 0)
                            {
                                gr.FillRectangle(brush, this.labelRect);
                                gr.DrawString(text, ChartTradeTool.LabelFont, Brushes.White, (float)(this.labelRect.X + 5), (float)(this.labelRect.Y + this.labelRect.Height / 2), Utils.LeftCenterFormat);
                            }
                            int num6 = this.labelRect.Right;
                            // While the dragged price is invalid, the trailing-stop and cancel
                            // buttons are not drawn, and the label shows the invalid-price message
                            // instead.
                            if (!this.invalidPrice)
                            {
                                // The trailing-stop toggle appears only on SL and SLL markers,
                                // when AllowTS passes and trading is not locked. It is highlighted
                                // when the stop is trailing or the toggle is hovered.
                                if ((this.sltpType == SLTPOrder.SL || this.sltpType == SLTPOrder.SLL) && this.AllowTS && !Utils.IsTradingLocked())
                                {
                                    Brush brush2 = brush;
                                    if (this.isMoving && this.IsTrailingStop)
                                    {
                                        brush2 = ChartTradeTool.TrailingStopMovingBrush;
                                    }
                                    else if (this.IsTrailingStopHovered || this.IsTrailingStop)
                                    {
                                        brush2 = (flag3 ? ChartTradeTool.TrailingStopBuyBrush : ChartTradeTool.TrailingStopSellBrush);
                                    }
                                    // The toggle is placed right after the label, and num6
                                    // advances past it so the cancel button lands after it.
                                    this.trailingStopRect = new Rectangle(num6, this.labelRect.Y, this.priceRect.Width, this.priceRect.Height);
                                    gr.FillRectangle(brush2, this.trailingStopRect);
                                    gr.DrawLine(pen2, this.trailingStopRect.Left - 1, this.trailingStopRect.Top, this.trailingStopRect.Left - 1, this.trailingStopRect.Bottom - 1);
                                    gr.DrawImageUnscaledAndClipped(ChartTradeTool.TrailingStopImage, ThemeProvider.CenterRectangle(this.trailingStopRect, ChartTradeTool.TrailingStopImage.Size));
                                    num6 = this.trailingStopRect.Right;
                                }
                                if (this.AllowCancelOrder && !Utils.IsTradingLocked() && !param.Context.TradingTool.HideCancelButton)
                                {
                                    // The cancel button is a square taken from the label height,
                                    // one pixel taller and one pixel higher than the label.
                                    this.cancelRect = this.labelRect;
                                    this.cancelRect.Width = this.cancelRect.Height;
                                    this.cancelRect.Height++;
                                    this.cancelRect.Y--;
                                    this.cancelRect.X = num6;
                                    ThemeProvider.DrawButton(gr, brush, null, this.cancelRect, null, AdvancedButtonGroupLocation.Right, true, 7);
                                    gr.DrawLine(pen2, this.cancelRect.Left - 1, this.cancelRect.Top + 1, this.cancelRect.Left - 1, this.cancelRect.Bottom - 1);
                                    gr.DrawImageUnscaled(ChartTradeTool.CancelImage, ThemeProvider.FitRectangleToSize(this.cancelRect, ChartTradeTool.CancelImage.Size));
                                }
                                else
                                {
                                    // With the cancel button hidden its rectangle is emptied, so
                                    // GetCurrentSelection can no longer report Cancel.
                                    this.cancelRect = Rectangle.Empty;
                                }
                                // Adds the cancel, label and tag widths to the tag's left edge to
                                // get the line's starting x.
                                num5 = this.cancelRect.Width + this.labelRect.Width + this.priceRect.Width + this.priceRect.Left;
                            }
                            else
                            {
                                num5 = this.labelRect.Width + this.priceRect.Width + this.priceRect.Left;
                            }
                        }
                        else
                        {
                            // Collapsed markers empty all button rectangles so hit testing ignores
                            // the hidden parts, and the line starts right after the tag.
                            this.labelRect = Rectangle.Empty;
                            this.cancelRect = Rectangle.Empty;
                            this.trailingStopRect = Rectangle.Empty;
                            num5 = this.priceRect.Right;
                        }
                        // The horizontal line runs to the clip's right edge, and only when at
                        // least 3 px of room remain.
                        if (num3 + num5 <= num2 - 3)
                        {
                            gr.DrawLine(pen, num5, num4, num2, num4);
                        }
                        // During a drag a second line runs left from just before the anchor to x
                        // 0, so the dragged level spans the chart.
                        if (this.movingPrice != -1.0 || this.isMoving)
                        {
                            gr.DrawLine(pen, num3 - 8 - 5, num4, 0, num4);
                        }
                        // The y-axis label appears when the marker is expanded, highlighted,
                        // hovered or moving.
                        if (!this.Collapsed || flag || this.Hovered || this.isMoving)
                        {
                            SolidBrush solidBrush = (this.OrderSide == 10000) ? ChartTradeTool.BuyAxisBrush : ChartTradeTool.SellAxisBrush;
                            if (this.isMoving)
                            {
                                solidBrush = ChartTradeTool.MovingAxisBrush;
                            }
                            double value;
                            // Price priority for the axis label: the pending dropped price, then
                            // the live drag price, then the marker's stored price.
                            if (this.pendingPrice != -1.0)
                            {
                                value = this.pendingPrice;
                            }
                            else if (this.movingPrice != -1.0)
                            {
                                value = this.movingPrice;
                            }
                            else
                            {
                                value = this.Price;
                            }
                            // The label text is formatted from the raw price before conversion.
                            // value is then turned into pip or tick display units so the label is
                            // placed on the axis as displayed.
                            string text2 = this.order.InstrumentInfo.formatPrice(value, true);
                            switch ((window.Model.MainSeries.DisplaySettings == null) ? PriceDisplayMode.False : window.Model.MainSeries.DisplaySettings.Mode)
                            {
                                case PriceDisplayMode.False:
                                    break;
                                case PriceDisplayMode.PipSize:
                                    {
                                        value = window.Model.MainSeries.DisplaySettings.PipConverter.ToDisplay(value);
                                        break;
                                    }
                                case PriceDisplayMode.Tick:
                                    {
                                        value = window.Model.MainSeries.DisplaySettings.TickConverter.ToDisplay(value);
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                            param.AxisLabels.Add(new PriceLabel(LabelStyle.yAxisLabel, value, solidBrush, text2, null, null, null, -1));
                        }
                    }
                    // The connection line to the parent is shown for expanded, highlighted or
                    // moving markers.
                    if (!this.Collapsed || flag || this.isMoving)
                    {
                        Pen pen3 = this.renderer.BuyPen;
                        if (this.order.GetSide() == 10001)
                        {
                            pen3 = this.renderer.SellPen;
                        }
                        if (this.isMoving)
                        {
                            pen3 = ChartTradeTool.MovingPen;
                        }
                        // Normally the line joins the parent order's y. For an SLL linked to a
                        // visible stop, it joins the stop's current y instead, using the stop's
                        // movingY while that stop is being dragged.
                        int containerY = this.parentY;
                        if (this.linkedStopTool != null && this.linkedStopTool.Visible)
                        {
                            containerY = ((this.linkedStopTool.movingY != -1.0) ? ((int)this.linkedStopTool.movingY) : this.linkedStopTool.screenPoints[0][1]);
                        }
                        // The far end of the connector is a tag-sized rectangle 14 px left of this
                        // tag, centred on containerY.
                        OrderChartItem.DrawConnectionLine(gr, pen3, this.sltpType == SLTPOrder.SL || this.sltpType == SLTPOrder.SLL, flag2, this.priceRect, new Rectangle(this.priceRect.X - 14, containerY - this.priceRect.Height / 2, this.priceRect.Width, this.priceRect.Height));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Also refreshes parentY, the parent order's screen y, used by the connection line.
        /// </summary>
        public override void UpdateScreenPoints(ChartWindow2 window, CashSeries cashItemSeries = null)
        {
            base.UpdateScreenPoints(window, cashItemSeries);
            // When either base override is set, parentY is left as it is. This keeps the y that
            // ProcessNewPosition gave a linked SLL tool while its stop is dragged.
            if (this.order != null && this.basePriceOverride == -1.0 && this.alternateBasePrice == -1.0)
            {
                // Prices are converted to pip or tick display units before PriceToY, because the
                // scale is laid out in displayed units. An unrecognised mode leaves parentY
                // unchanged.
                PriceDisplayMode displayMode = (window.Model.MainSeries.DisplaySettings == null) ? PriceDisplayMode.False : window.Model.MainSeries.DisplaySettings.Mode;
                switch (displayMode)
                {
                    case PriceDisplayMode.False:
                        this.parentY = (int)Math.Round(window.PriceScale.PriceToY(this.order.Price), 0);
                        break;
                    case PriceDisplayMode.PipSize:
                        this.parentY = (int)Math.Round(window.PriceScale.PriceToY(window.Model.MainSeries.DisplaySettings.PipConverter.ToDisplay(this.order.Price)), 0);
                        break;
                    case PriceDisplayMode.Tick:
                        this.parentY = (int)Math.Round(window.PriceScale.PriceToY(window.Model.MainSeries.DisplaySettings.TickConverter.ToDisplay(this.order.Price)), 0);
                        break;
                }
            }
        }

        /// <summary>
        /// A marker already being dragged cannot be selected again. Otherwise any hit on one of its
        /// rectangles selects it.
        /// </summary>
        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            return !this.isMoving && this.GetCurrentSelection(x, y) != TradeToolState.None;
        }

        /// <summary>
        /// Checks run in a fixed order, so the tag wins over the cancel button, label and toggle. A
        /// Rectangle.Empty has zero size and never contains a point.
        /// </summary>
        protected override TradeToolState GetCurrentSelection(int x, int y)
        {
            TradeToolState result = TradeToolState.None;
            if (this.priceRect.Contains(x, y))
            {
                result = TradeToolState.Price;
            }
            else if (this.cancelRect.Contains(x, y))
            {
                result = TradeToolState.Cancel;
            }
            else if (this.labelRect.Contains(x, y))
            {
                result = TradeToolState.PLabel;
            }
            else if (this.trailingStopRect.Contains(x, y))
            {
                result = TradeToolState.TS;
            }
            return result;
        }

        /// <summary>
        /// A drag starts only when modification is allowed, trading is unlocked, the press began on
        /// the tag or label, and the vertical travel reaches the threshold. For example, with a
        /// threshold of 5, StartY 100 and y 96 gives 4, so no drag yet.
        /// </summary>
        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            TradeToolState activeState = ((TradeToolSelection)this.selection).ActiveState;
            return this.AllowModify && !Utils.IsTradingLocked() && (activeState == TradeToolState.Price || activeState == TradeToolState.PLabel) && Math.Abs(this.mouseState.StartY - y) >= base.MinDistanceForStartMoving;
        }

        public override void ProcessNewPosition(ChartWindow2 window, int x, int y, CashSeries cashItemSeries = null)
        {
            // isMoving is set before the permission check, so it is true even when the method
            // returns early.
            this.isMoving = true;
            if (!this.AllowModify)
            {
                return;
            }
            base.ProcessNewPosition(window, x, y, cashItemSeries);
            // The display mode here comes from cashItemSeries; a null series means raw prices.
            // FromDisplay turns the axis value back into a real price.
            PriceDisplayMode displayMode = (cashItemSeries == null) ? PriceDisplayMode.False : cashItemSeries.DisplaySettings.Mode;
            switch (displayMode)
            {
                case PriceDisplayMode.False:
                    this.movingPrice = window.PriceScale.YToPrice(y);
                    break;
                case PriceDisplayMode.PipSize:
                    this.movingPrice = cashItemSeries.DisplaySettings.PipConverter.FromDisplay(window.PriceScale.YToPrice(y));
                    break;
                case PriceDisplayMode.Tick:
                    this.movingPrice = cashItemSeries.DisplaySettings.TickConverter.FromDisplay(window.PriceScale.YToPrice(y));
                    break;
            }
            this.movingY = (double)y;
            if (this.order is ChartModel.OpenPosition)
            {
                // Break-even state is read from sltpOrder when one exists. The check requires
                // the SL to stay on the loss side of the open price. Without break-even, any price
                // on the loss side is invalid.
                if (this.sltpOrder != null && this.sltpOrder.IsBreakEvenActive())
                {
                    // With break-even active, only the SL tool is checked. TP and SLL keep the
                    // invalidPrice they had, which ResetMouse clears after each gesture.
                    if (this.sltpType == SLTPOrder.SL)
                    {
                        this.invalidPrice = ((this.order.GetSide() == 10000) ? (this.movingPrice > this.order.GetOpenPrice()) : (this.movingPrice < this.order.GetOpenPrice()));
                    }
                }
                else
                {
                    // This rule applies to every tool type on a position, SL, TP and SLL alike,
                    // with the same side test against the open price.
                    this.invalidPrice = ((this.order.GetSide() == 10000) ? (this.movingPrice < this.order.GetOpenPrice()) : (this.movingPrice > this.order.GetOpenPrice()));
                }
            }
            else
            {
                // On a pending order, prices are rounded to point size and compared with the order
                // price. For side 10000, an SL at or above it and a TP at or below it are invalid,
                // and the other side is mirrored. Example: order at 1.2000 on side 10000, SL
                // dragged to 1.2005 is invalid, 1.1990 is valid. SLL is not checked here.
                double num = this.order.Price;
                switch (this.sltpType)
                {
                    case SLTPOrder.SL:
                        this.invalidPrice = ((this.order.GetSide() == 10000) ? ((double)this.order.GetInstrument().RoundPriceToNearestPointSize(this.movingPrice) >= num) : ((double)this.order.GetInstrument().RoundPriceToNearestPointSize(this.movingPrice) <= num));
                        break;
                    case SLTPOrder.TP:
                        this.invalidPrice = ((this.order.GetSide() == 10000) ? ((double)this.order.GetInstrument().RoundPriceToNearestPointSize(this.movingPrice) <= num) : ((double)this.order.GetInstrument().RoundPriceToNearestPointSize(this.movingPrice) >= num));
                        break;
                }
            }
            if (this.movingPrice != -1.0)
            {
                // pendingPrice follows the drag so the marker can stay at the dropped level after
                // release, until the amend is confirmed.
                this.pendingPrice = this.movingPrice;
            }
            // A linked limit is dragged along at the same tick distance from the stop. For
            // example, with the limit 10 ticks below a stop at 1.2000, dragging the stop to 1.2050
            // places the limit 10 ticks below 1.2050.
            if (this.linkedLimitTool != null)
            {
                this.linkedLimitTool.isMoving = true;
                // The limit's parentY becomes the cursor y so its connection line follows the
                // stop. basePriceOverride pins its label base to the parent price during the move.
                this.linkedLimitTool.parentY = y;
                this.linkedLimitTool.basePriceOverride = this.order.Price;
                double num2 = this.Price;
                // The tick count is taken from the stop's stored price, not the live drag price.
                // The direction is reapplied with Math.Sign, so the limit stays on the same side
                // of the stop.
                decimal d = this.order.InstrumentInfo.CaclulateTicks(num2, (decimal)this.linkedLimitTool.Price - (decimal)num2, false);
                double price = this.movingPrice;
                this.linkedLimitTool.movingPrice = (double)this.order.InstrumentInfo.CalculatePrice((double)this.order.InstrumentInfo.RoundPriceToNearestPointSize(price), d * (decimal)Math.Sign(this.linkedLimitTool.Price - num2), false);
                switch (displayMode)
                {
                    case PriceDisplayMode.False:
                        this.linkedLimitTool.movingY = (int)Math.Round(window.PriceScale.PriceToY(this.linkedLimitTool.movingPrice), 0);
                        return;
                    case PriceDisplayMode.PipSize:
                        this.linkedLimitTool.movingY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.DisplaySettings.PipConverter.ToDisplay(this.linkedLimitTool.movingPrice)), 0);
                        return;
                    case PriceDisplayMode.Tick:
                        this.linkedLimitTool.movingY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.DisplaySettings.TickConverter.ToDisplay(this.linkedLimitTool.movingPrice)), 0);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Turns the release point into an amend request. ResetMouse in the finally block runs on
        /// every path, including the early return and swallowed exceptions.
        /// </summary>
        public override void ProcessMoveFinish()
        {
            try
            {
                base.ProcessMoveFinish();
                // An invalid drop sends nothing. The drag state is cleared and the marker is
                // reseeded from its stored price, so it snaps back.
                if (this.invalidPrice)
                {
                    this.ResetDrag();
                    this.Updated();
                }
                else
                {
                    TradeToolState activeState = ((TradeToolSelection)this.selection).ActiveState;
                    // Only drags that began on the tag, the label or a linked tool send an amend.
                    if (activeState != TradeToolState.Price && activeState != TradeToolState.PLabel && activeState != TradeToolState.LinkedTool)
                    {
                        return;
                    }
                    double num = (this.order.InstrumentInfo != null) ? this.order.InstrumentInfo.roundPrice(this.movingPrice) : this.movingPrice;
                    bool flag = this.IsTrailingStop;
                    double value = num;
                    // pendingPrice holds the dropped price so the marker stays there until Updated
                    // reports the new price or OnFinished calls ResetDrag.
                    this.pendingPrice = num;
                    // A trailing stop is sent as an offset from a base price. The base is the
                    // order price for orders. For positions it is the current bid (side 10000) or
                    // ask when prices come from bid/ask, otherwise the open price. Example: bid
                    // 1.2050 and drop at 1.2000 gives value -0.0050 with IsOffset true.
                    if (flag)
                    {
                        double num2 = this.order.Price;
                        if (this.order is ChartModel.OpenPosition)
                        {
                            if (this.order.InstrumentInfo != null && this.order.InstrumentInfo.CurPriceSource == CurPriceSource.BIDOrASK)
                            {
                                num2 = ((this.order.GetSide() == 10000) ? this.order.InstrumentInfo.Level1.getBid(this.order.GetAccount()) : this.order.InstrumentInfo.Level1.getAsk(this.order.GetAccount()));
                            }
                            else
                            {
                                num2 = this.order.GetOpenPrice();
                            }
                        }
                        // Subtracting as decimal keeps the offset free of binary rounding residue
                        // that double subtraction can leave.
                        value = (double)((decimal)num - (decimal)num2);
                    }
                    else if (this.order.InstrumentInfo != null)
                    {
                        value = this.order.InstrumentInfo.roundPrice(value);
                    }
                    // SL drags send a stop-loss amend and TP drags a take-profit amend. Anything
                    // else, which means SLL, sends VT_RRCHANGE_AMEND.
                    ChartVisualAction eventType;
                    if (this.sltpType == SLTPOrder.SL)
                    {
                        eventType = ChartVisualAction.VT_STOPLOSSORDER_AMEND;
                    }
                    else if (this.sltpType == SLTPOrder.TP)
                    {
                        eventType = ChartVisualAction.VT_TAKEPROFITORDER_AMEND;
                    }
                    else
                    {
                        eventType = ChartVisualAction.VT_RRCHANGE_AMEND;
                    }
                    this.panelContext.ChartVisualTrading(this.order, eventType, new ChartActionArgs
                    {
                        Value = value,
                        IsOffset = flag,
                        OnUpdated = new PriceChangedHandler(this.Updated),
                        OnFinished = new PriceChangedHandler(this.ResetDrag)
                    });
                }
            }
            catch
            {
            }
            finally
            {
                this.ResetMouse();
            }
        }

        /// <summary>
        /// A click acts only if the press and release land on the same region, that is, when
        /// ActiveState equals HoverState.
        /// </summary>
        public override void ProcessClick()
        {
            if (((TradeToolSelection)this.selection).ActiveState == ((TradeToolSelection)this.selection).HoverState)
            {
                switch (((TradeToolSelection)this.selection).ActiveState)
                {
                    case TradeToolState.None:
                        break;
                    case TradeToolState.Price:
                    case TradeToolState.PLabel:
                        // Clicking the tag or label expands or collapses the marker; the Collapsed
                        // setter carries this to the parent tool and to a linked limit.
                        this.Collapsed = !this.Collapsed;
                        break;
                    case TradeToolState.Cancel:
                        if (Utils.IsTradingLocked())
                        {
                            break;
                        }
                        // SL and SLL markers both request a stop-loss cancel; only TP requests a
                        // take-profit cancel.
                        this.panelContext.ChartVisualTrading(this.order, (this.sltpType == SLTPOrder.SL || this.sltpType == SLTPOrder.SLL) ? ChartVisualAction.VT_STOPLOSSORDER_CANCEL : ChartVisualAction.VT_TAKEPROFITORDER_CANCEL, null);
                        break;
                    case TradeToolState.TS:
                        if (Utils.IsTradingLocked())
                        {
                            break;
                        }
                        // flag is true when the click turns trailing on. The current price is then
                        // sent as an offset from a base: the open price or live bid/ask for
                        // positions, and the order price for orders. Example: open 1.2000, SL
                        // 1.1950, no bid/ask source gives -0.0050.
                        bool flag = !this.IsTrailingStop;
                        bool flag2 = this.order is ChartModel.OpenPosition;
                        double num = flag2 ? this.order.GetOpenPrice() : this.order.Price;
                        double value = this.Price;
                        if (flag)
                        {
                            if (flag2 && this.order.InstrumentInfo != null && this.order.InstrumentInfo.CurPriceSource == CurPriceSource.BIDOrASK)
                            {
                                num = ((this.order.GetSide() == 10000) ? this.order.InstrumentInfo.Level1.getBid(this.order.GetAccount()) : this.order.InstrumentInfo.Level1.getAsk(this.order.GetAccount()));
                            }
                            value = (double)((decimal)this.Price - (decimal)num);
                        }
                        else if (this.order.InstrumentInfo != null)
                        {
                            value = this.order.InstrumentInfo.roundPrice(value);
                        }
                        // The toggle always sends a stop-loss amend, even from an SLL marker.
                        this.panelContext.ChartVisualTrading(this.order, ChartVisualAction.VT_STOPLOSSORDER_AMEND, new ChartActionArgs
                        {
                            IsOffset = flag,
                            Value = value
                        });
                        break;
                }
            }
            this.ResetMouse();
        }

        /// <summary>
        /// Clears the drag and confirmation state on this tool and its linked limit. movingPrice
        /// and invalidPrice are left for ResetMouse.
        /// </summary>
        protected void ResetDrag()
        {
            this.pendingPrice = -1.0;
            this.alternateBasePrice = -1.0;
            this.movingY = -1.0;
            this.isMoving = false;
            if (this.linkedLimitTool != null)
            {
                this.linkedLimitTool.ResetDrag();
            }
        }

        /// <summary>
        /// Ends the mouse gesture. movingY is kept while a dropped price awaits confirmation, so
        /// Draw keeps the marker at the dropped y.
        /// </summary>
        protected override void ResetMouse()
        {
            ((TradeToolSelection)this.selection).ActiveState = TradeToolState.None;
            this.invalidPrice = false;
            this.movingPrice = -1.0;
            if (this.pendingPrice == -1.0)
            {
                this.movingY = -1.0;
            }
        }

        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
            TradeToolSelection toolSelection = (TradeToolSelection)this.selection;
            // During a press the active region decides the cursor; otherwise the hovered region
            // does. Only the tag and label show move or drag cursors, and only when modification
            // is allowed.
            switch ((toolSelection.ActiveState == TradeToolState.None) ? toolSelection.HoverState : toolSelection.ActiveState)
            {
                case TradeToolState.Price:
                case TradeToolState.PLabel:
                    if (!this.AllowModify)
                    {
                        return null;
                    }
                    if (this.mouseState.IsPressed)
                    {
                        return ChartTradeTool.DragCursor;
                    }
                    return ChartTradeTool.MoveCursor;
                default:
                    return null;
            }
        }

        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
            string text = string.Empty;
            // Only the tag, label and cancel button have their own tooltips. The trailing-stop
            // toggle and empty space fall back to the base tooltip.
            switch (((TradeToolSelection)this.selection).HoverState)
            {
                case TradeToolState.Price:
                    text = Localizer.GetString("TradeTool.Order");
                    break;
                case TradeToolState.PLabel:
                    text = Localizer.GetString("TradeTool.Tick and P/L");
                    break;
                case TradeToolState.Cancel:
                    text = Localizer.GetString("TradeTool.Cancel order");
                    break;
                default:
                    text = null;
                    break;
            }
            if (!string.IsNullOrEmpty(text))
            {
                return new TooltipInfo(text, TooltipIcon.Graph, default(Rectangle));
            }
            return base.GetTooltip(e);
        }

        /// <summary>
        /// True only when the selection is a TradeToolSelection whose hover state is on the
        /// trailing-stop toggle. Draw uses it to highlight that button.
        /// </summary>
        private bool IsTrailingStopHovered
        {
            get
            {
                TradeToolSelection toolSelection = this.selection as TradeToolSelection;
                return toolSelection != null && toolSelection.HoverState == TradeToolState.TS;
            }
        }

        public override void Dispose()
        {
            if (this.sltpOrder != null)
            {
                // A new delegate for the same method and target compares equal to the one added in
                // the constructor, so this removes that subscription.
                this.sltpOrder.RemovePriceChangedHandler(new PriceChangedHandler(this.Updated));
                this.sltpOrder = null;
            }
            this.order = null;
            base.Dispose();
        }

        /// <summary>
        /// Builds the label text: profit or loss from the base price, followed by the tick or pip
        /// distance.
        /// </summary>
        public override string DescriptionText()
        {
            if (this.invalidPrice)
            {
                return Localizer.GetString("chart.visualTrading.Invalid price");
            }
            // A linked SLL shows no label text, so its label collapses to zero width next to the
            // stop.
            if (this.linkedStopTool != null)
            {
                return string.Empty;
            }
            // Base price priority: basePriceOverride set during a linked drag, then
            // alternateBasePrice, then the parent order's price.
            double basePrice = this.order.Price;
            if (this.basePriceOverride != -1.0)
            {
                basePrice = this.basePriceOverride;
            }
            else if (this.alternateBasePrice != -1.0)
            {
                basePrice = this.alternateBasePrice;
            }
            double currentPrice;
            // After release, the pending dropped price is measured; during a drag, the live price
            // is. With neither set, the stored Price is used.
            if (this.movingPrice == -1.0 && this.pendingPrice != -1.0)
            {
                currentPrice = this.pendingPrice;
            }
            else
            {
                currentPrice = this.movingPrice;
            }
            double roundedPrice = (currentPrice != -1.0) ? (double)this.order.InstrumentInfo.RoundPriceToNearestPointSize(currentPrice) : currentPrice;
            basePrice = (double)this.order.InstrumentInfo.RoundPriceToNearestPointSize(basePrice);
            decimal targetPrice = (roundedPrice != -1.0) ? (decimal)roundedPrice : (decimal)this.Price;
            // Ticks are counted from the rounded base to the target. For positions the profit is
            // then measured from the parent's unrounded price instead.
            decimal ticks = this.order.InstrumentInfo.CaclulateTicks(basePrice, targetPrice - (decimal)basePrice, false);
            if (this.order is ChartModel.OpenPosition)
            {
                basePrice = this.order.Price;
            }
            // The profit sign follows the parent side. Example: side 10000 with base 1.2000 and
            // target 1.2030 gives 0.0030, and the other side would give -0.0030.
            double profit = (double)((this.order.GetSide() == 10000) ? (targetPrice - (decimal)basePrice) : ((decimal)basePrice - targetPrice));
            string priceText = ChartTradeTool.FormatOrderPrice(this.order, profit);
            // The suffix is "p" when offsets are shown in pips and "t" otherwise.
            string offsetText = this.order.InstrumentInfo.formatOffset(ticks, false, false) + ((Utils.OffsetMode == OffsetModeView.Pips) ? "p" : "t");
            return priceText + "  " + offsetText;
        }

        /// <summary>
        /// Links are set on both tools or not at all, so a stop always knows its limit and the
        /// limit always knows its stop.
        /// </summary>
        public static void LinkTools(SlTpOrderTool slOrderTool, SlTpOrderTool sllOrderTool)
        {
            if (slOrderTool != null && sllOrderTool != null)
            {
                slOrderTool.linkedLimitTool = sllOrderTool;
                sllOrderTool.linkedStopTool = slOrderTool;
            }
        }

        /// <summary>
        /// Each side is cleared on its own, so either argument may be null.
        /// </summary>
        public static void UnlinkTools(SlTpOrderTool slOrderTool, SlTpOrderTool sllOrderTool)
        {
            if (slOrderTool != null)
            {
                slOrderTool.linkedLimitTool = null;
            }
            if (sllOrderTool != null)
            {
                sllOrderTool.linkedStopTool = null;
            }
        }
    }
}
