/*
 * Draws a trading order on a chart as an interactive label (grip, type box, amount box, cancel
 * button and stop-loss/take-profit add-buttons) and turns mouse gestures on it into trading
 * requests sent through the chart context. Draw rebuilds the hit rectangles from screenPoints on
 * every frame, and GetCurrentSelection tests the same fields, so hit testing always reflects the
 * last drawn frame. A drag runs ProcessMoveStart, which finds the attached SL/TP tools, then
 * ProcessNewPosition, which tracks the new price and shifts those tools by the same tick distance,
 * then ProcessMoveFinish, which rounds the price and sends a request. That request's callbacks
 * (CommitMoveState, RefreshAfterMove) clear the temporary drag state. The value -1 marks "no
 * value" in newPrice, newSlPrice, newTpPrice, sentPrice and the tools' pending, confirmed and drag
 * prices, and the Allow* properties gate drawing, cursors and drags alike.
 */
using DrawingEnums;
using Localization;
using AppCore;
using ChartModel;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Charting
{
    internal partial class OrderChartItem : ChartTradeTool, IDisposable
    {
        /// <summary>
        /// True only when OrderChecker permits cancelling (with all three flags passed as false)
        /// and the order is not blocked; Draw shows the cancel button only when this or
        /// AllowClosePosition holds.
        /// </summary>
        protected virtual bool AllowCancelOrder
        {
            get
            {
                if (OrderChecker.CanCancel(order, false, false, false).Allowed && !order.IsBlocked())
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Modification needs four things: an order, the FUNCTION_MODIFY_PRICE rule allowed
        /// (checked with a null account), a route that is either unknown or allows price changes,
        /// and an OrderChecker pass on an order that is not blocked.
        /// </summary>
        protected virtual bool AllowModify
        {
            get
            {
                if (order == null)
                {
                    return false;
                }
                // The route is looked up by the order's route name; a null result means the route
                // places no restriction on price changes.
                com.TalnoNor.Trading.cache.Route route = order.DataCache.GetRouteList().FindRoute(order.GetRouteName());
                // A denied rule forces false whatever the route says; otherwise a missing route
                // counts as allowed and a found route decides through AllowPriceModify.
                bool canModifyPrice = (!order.DataCache.GetRules().IsAllowed("FUNCTION_MODIFY_PRICE", (com.TalnoNor.Trading.cache.Account)null) ? false : route == null || route.AllowPriceModify);
                if (OrderChecker.CanModify(order).Allowed && canModifyPrice && !order.IsBlocked())
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Stop-loss editing needs the visual tool with orders shown, OrderChecker permission and
        /// an order that is not blocked; the same test controls the SL add-button, SL drags and the
        /// SL cursor.
        /// </summary>
        protected virtual bool AllowSL
        {
            get
            {
                if (visualTool == null || !OrderChecker.CanSetStopLoss(order).Allowed || !visualTool.ShowOrders || order.IsBlocked())
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Mirrors AllowSL for take-profit, using CanSetTakeProfit.
        /// </summary>
        protected virtual bool AllowTP
        {
            get
            {
                if (visualTool == null || !OrderChecker.CanSetTakeProfit(order).Allowed || !visualTool.ShowOrders || order.IsBlocked())
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Always false here, so only AllowCancelOrder can enable the cancel button for this type;
        /// the property is virtual, so derived types can return something else.
        /// </summary>
        protected virtual bool AllowClosePosition
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Reports true only when OrderChecker allows locking, the order is not blocked and the
        /// global trading state has trading enabled.
        /// </summary>
        protected bool IsLocked
        {
            get
            {
                if (!OrderChecker.CanLock(order).Allowed || order.IsBlocked())
                {
                    return false;
                }
                if (ServiceLocator.Instance().GetTradingState().IsTradingDisabled())
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Setting a new value also pushes it to the attached SL and TP tools, so they expand and
        /// collapse together with the order. A real child order is found by its own Id; an SL or TP
        /// held only as a price on this order is found by the id built from order.Id plus "-SL" or
        /// "-TP". Setting the same value again does nothing.
        /// </summary>
        public override bool Collapsed
        {
            get
            {
                return collapsed;
            }
            set
            {
                if (collapsed != value)
                {
                    collapsed = value;
                    if (order.GetStopLossOrder() != null)
                    {
                        visualTool.FindTool(order.GetStopLossOrder().Id, typeof(SlTpOrderTool)).Collapsed = collapsed;
                    }
                    else if (!double.IsNaN(order.GetStopLossPrice()))
                    {
                        visualTool.FindTool(string.Concat(order.Id, "-SL"), typeof(SlTpOrderTool)).Collapsed = collapsed;
                    }
                    if (order.GetTakeProfitOrder() != null)
                    {
                        visualTool.FindTool(order.GetTakeProfitOrder().Id, typeof(SlTpOrderTool)).Collapsed = collapsed;
                        return;
                    }
                    if (!double.IsNaN(order.GetTakeProfitPrice()))
                    {
                        visualTool.FindTool(string.Concat(order.Id, "-TP"), typeof(SlTpOrderTool)).Collapsed = collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Hover is mirrored to the attached SL/TP tools the same way Collapsed is, using the same
        /// lookup by child order Id or by the "-SL"/"-TP" suffix id.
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
                    if (order.GetStopLossOrder() != null)
                    {
                        visualTool.FindTool(order.GetStopLossOrder().Id, typeof(SlTpOrderTool)).Hovered = base.Hovered;
                    }
                    else if (!double.IsNaN(order.GetStopLossPrice()))
                    {
                        visualTool.FindTool(string.Concat(order.Id, "-SL"), typeof(SlTpOrderTool)).Hovered = base.Hovered;
                    }
                    if (order.GetTakeProfitOrder() != null)
                    {
                        visualTool.FindTool(order.GetTakeProfitOrder().Id, typeof(SlTpOrderTool)).Hovered = base.Hovered;
                        return;
                    }
                    if (!double.IsNaN(order.GetTakeProfitPrice()))
                    {
                        visualTool.FindTool(string.Concat(order.Id, "-TP"), typeof(SlTpOrderTool)).Hovered = base.Hovered;
                    }
                }
            }
        }
        /// <summary>
        /// Returns "-2" once the order has been released (for example after Dispose), so a detached
        /// item still has an ID.
        /// </summary>
        public override string ID
        {
            get
            {
                if (order == null)
                {
                    return "-2";
                }
                return order.Id;
            }
        }
        /// <summary>
        /// The price where the label sits: for order type 10033 the trigger price, otherwise
        /// OrderPrice. Updated stores it in the anchor, and Draw uses it for the default price
        /// label.
        /// </summary>
        public override double Price
        {
            get
            {
                if (order.GetOrderType() != 10033)
                {
                    return order.OrderPrice;
                }
                return order.GetTriggerPrice();
            }
        }
        /// <summary>
        /// Reference price that a dragged stop-loss is checked against in ProcessNewPosition; it is
        /// virtual, so a derived type can compare against something other than OrderPrice.
        /// </summary>
        public virtual double SlComparePrice
        {
            get
            {
                return order.OrderPrice;
            }
        }
        /// <summary>
        /// Reference price for take-profit validation in ProcessNewPosition, overridable like
        /// SlComparePrice.
        /// </summary>
        public virtual double TpComparePrice
        {
            get
            {
                return order.OrderPrice;
            }
        }
        /// <summary>
        /// Visible only while a visual tool exists and it shows orders.
        /// </summary>
        public override bool Visible
        {
            get
            {
                if (visualTool == null || !visualTool.ShowOrders)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Every temporary price and coordinate starts at the -1 "none" value, and the item starts
        /// collapsed. Updated then seeds the anchor from the order, so the item can be drawn as
        /// soon as it is built.
        /// </summary>
        public OrderChartItem(ChartModel.Order order, AdvancedChartPanelContext advancedChartPanelContext, VisualTradingTool renderer)
        {
            this.collapsed = true;
            this.newSlPrice = -1;
            this.newTpPrice = -1;
            this.newSlY = -1;
            this.newTpY = -1;
            this.newPrice = -1;
            this.sentPrice = -1;
            this.newPriceY = -1;
            this.extraIndex = -1;
            this.infoLabelRect = Rectangle.Empty;
            this.order = order;
            this.chartContext = advancedChartPanelContext;
            this.visualTool = renderer;
            this.itemType = ChartItemType.SimpleText;
            this.Updated();
        }
        /// <summary>
        /// Writes the order time (as ticks) and Price into anchor point 0. It returns before
        /// CancelMoving while a move is in progress, so a data refresh in the middle of a drag does
        /// not throw away the drag. Otherwise it resets all drag state, which is how
        /// RefreshAfterMove ends a completed move.
        /// </summary>
        public override void Updated()
        {
            if (this.order == null)
            {
                return;
            }
            this.anchorData.Values[0][0] = this.order.GetTime().Ticks;
            this.anchorData.Values[0][1] = this.Price;
            if (this.moveInfo.IsMoving)
            {
                return;
            }
            this.CancelMoving();
        }
        /// <summary>
        /// Ends the base move, cancels any move on the cached SL, linked SL and TP tools, then
        /// clears the keep flags before ResetMouse so the SL/TP preview prices are wiped as well.
        /// </summary>
        public override void CancelMoving()
        {
            base.ProcessMoveFinish();
            if (this.stopLossTool != null)
            {
                SlTpOrderTool stopLoss = this.stopLossTool;
                if (stopLoss != null)
                {
                    stopLoss.CancelMoving();
                }
            }
            if (this.linkedStopLossTool != null)
            {
                SlTpOrderTool linkedStopLoss = this.linkedStopLossTool;
                if (linkedStopLoss != null)
                {
                    linkedStopLoss.CancelMoving();
                }
            }
            if (this.takeProfitTool != null)
            {
                SlTpOrderTool takeProfit = this.takeProfitTool;
                if (takeProfit != null)
                {
                    takeProfit.CancelMoving();
                }
            }
            this.keepNewSl = false;
            this.keepNewTp = false;
            this.ResetMouse();
            this.isDragging = false;
        }
        /// <summary>
        /// When the view setting shows lots, Amount is formatted as is; otherwise it is multiplied
        /// by the instrument's LotSize first. For example, Amount 2 with LotSize 1000 shows 2000,
        /// formatted by the instrument's data cache for the order's account.
        /// </summary>
        public override string DescriptionText()
        {
            bool showLots = ServiceLocator.Instance().GetViewSettings().ShowAmountInLots();
            double amount = showLots ? this.order.Amount : this.order.Amount * this.order.GetInstrument().LotSize;
            return ((ChartModel.CachedInstrument)this.order.Instrument).DataCache.FormatAmount(this.order.Instrument, amount, showLots, this.order.Account);
        }
        /// <summary>
        /// Each frame lays out the grip, order box, optional amount box, cancel button and SL/TP
        /// buttons around screen point 0. It draws the horizontal order line and, for child orders,
        /// a connector to the parent. It also adds price-scale labels to param.PriceLabels. Any
        /// exception is swallowed, so one bad item does not stop the rest of the chart from
        /// drawing.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, DrawParams param)
        {
            // isOnScreen is cleared first and set only when the anchor falls inside the clip.
            // Child items read their parent's flag to decide between an edge info label and a real
            // connector, and IsSelectCheck reads it too.
            this.isOnScreen = false;
            // Hidden-by-setting checks compare exact runtime types: positions follow
            // ShowPositions, while OrderChartItem and ChartOrderLinePanel follow ShowOrders.
            if (this.visualTool == null || !this.visualTool.ShowPositions && base.GetType() == typeof(PositionLineTool) || !this.visualTool.ShowOrders && base.GetType() == typeof(OrderChartItem) || !this.visualTool.ShowOrders && base.GetType() == typeof(ChartOrderLinePanel))
            {
                return;
            }
            if (this.order == null)
            {
                return;
            }
            int left = (int)gr.ClipBounds.Left;
            int right = (int)gr.ClipBounds.Right;
            try
            {
                if (this.screenPoints == null)
                {
                    return;
                }
                // x is clamped to at least 9 px inside the left clip edge because the grip starts
                // 8 px left of x; compact labels instead pin every item to left + 15.
                int x = this.screenPoints[0][0];
                if (x < left + 9)
                {
                    x = left + 9;
                }
                if (this.visualTool.CompactLabels)
                {
                    x = left + 15;
                }
                int y = this.screenPoints[0][1];
                // Screen coordinates at or beyond ±1e9 cannot be drawn, so the item is skipped.
                if (x < 0 && right < 0 || y >= 1E+09 || y >= 1E+09 || y <= -1E+09 || y <= -1E+09)
                {
                    return;
                }
                // When the anchor is outside the clip, only a child order whose parent item is on
                // screen draws anything. It shows an info label at the top edge when its price is
                // above the parent's and at the bottom edge otherwise.
                if (!gr.ClipBounds.Contains((float)x, (float)y))
                {
                    if (this.order.GetParentOrder() != null)
                    {
                        // The parent's item is registered as ChartOrderLinePanel when the parent
                        // has type 10033 and as OrderChartItem otherwise, and FindTool needs the
                        // matching type.
                        Type parentType = this.order.GetParentOrder().GetOrderType() == 10033 ? typeof(ChartOrderLinePanel) : typeof(OrderChartItem);
                        OrderChartItem parentItem = this.visualTool.FindTool(this.order.GetParentOrder().Id, parentType) as OrderChartItem;
                        // All hit rectangles are emptied, so an off-screen item can only be hit
                        // through the info label set just below.
                        this.gripRect = this.orderRect = this.quantityRect = this.cancelRect = this.slButtonRect = this.tpButtonRect = this.infoLabelRect = Rectangle.Empty;
                        if (parentItem != null && parentItem.isOnScreen)
                        {
                            bool anySelected = (this.selection.Kind != SelectionKind.None ? true : parentItem.selection.Kind != SelectionKind.None);
                            bool isAbove = this.order.OrderPrice > this.order.GetParentOrder().OrderPrice;
                            string parentPriceText = this.order.GetInstrument().formatPrice(this.order.OrderPrice, true);
                            // Label width is 55 plus the price text width plus 10 of padding, with
                            // a height of 23. For example, text 40 px wide gives 105 px. The label
                            // sits 5 px inside the top edge, or 23 + 5 px up from the bottom edge.
                            this.infoLabelRect = new Rectangle(x - 8, isAbove ? (int)((float)gr.ClipBounds.Top + 5f) : (int)((float)gr.ClipBounds.Bottom - 23f - 5f), 55 + ((int)gr.MeasureString(parentPriceText, ChartTradeTool.LabelFont).Width) + 10, 23);
                            ChartOrderLinePanel.DrawInfoLabel(gr, isAbove, anySelected, this.infoLabelRect, this.order.GetOrderType(), parentPriceText);
                        }
                    }
                    return;
                }
                // Once the item is on screen, the edge info label no longer applies, so it is
                // cleared.
                this.infoLabelRect = Rectangle.Empty;
                this.isOnScreen = true;
                bool isSelected = this.selection.Kind != SelectionKind.None;
                this.order.GetSide();
                bool isPosition = this.order is ChartModel.OpenPosition;
                SolidBrush backgroundBrush = null;
                Brush foregroundBrush = null;
                Pen connectionPen = null;
                Pen separatorPen = null;
                Image orderImage = null;
                Image closeImage = null;
                // Brushes, pens and icons depend on side, position or order, selection and
                // dragging; see GetToolViewStyle.
                this.GetToolViewStyle(out backgroundBrush, out foregroundBrush, out connectionPen, out separatorPen, out orderImage, out closeImage);
                // Orders get an 11×24 grip starting 8 px left of x and centred on y; positions
                // have no grip, and their box starts where the grip would.
                if (!isPosition)
                {
                    this.gripRect.Width = 11;
                    this.gripRect.Height = 24;
                    this.gripRect.X = x - 8;
                    this.gripRect.Y = y - this.gripRect.Height / 2;
                    OrderChartItem.DrawCloseButton(gr, backgroundBrush, separatorPen, this.gripRect);
                }
                else
                {
                    this.gripRect = Rectangle.Empty;
                }
                // The order box is 20 px wide for positions (icon only) and 55 px for orders (20
                // px icon plus a type label), always 23 px high and centred on y.
                this.orderRect.Width = (isPosition ? 20 : 55);
                this.orderRect.Height = 23;
                this.orderRect.X = (isPosition ? x - 8 : this.gripRect.Right);
                this.orderRect.Y = y - this.orderRect.Height / 2;
                int lineStart = 0;
                // Only expanded items show the amount, cancel and SL/TP controls; collapsed ones
                // empty those rectangles so clicks cannot reach them.
                if (!this.Collapsed)
                {
                    string descriptionText = this.DescriptionText();
                    // The amount box follows the order box, 10 px wider than its measured text and
                    // as tall as the order box.
                    this.quantityRect = new Rectangle(this.orderRect.Right, this.orderRect.Top, ((int)gr.MeasureString(descriptionText, ChartTradeTool.LabelFont).Width) + 10, this.orderRect.Height);
                    gr.FillRectangle(backgroundBrush, this.quantityRect);
                    gr.DrawLine(separatorPen, this.quantityRect.Right - 1, this.quantityRect.Top, this.quantityRect.Right - 1, this.quantityRect.Bottom - 1);
                    gr.DrawString(descriptionText, ChartTradeTool.LabelFont, foregroundBrush, this.quantityRect, Utils.CenterFormat);
                    // The cancel button is hidden when trade buttons are turned off, when neither
                    // cancel nor close is allowed, or in read-only mode. When shown it is a square
                    // as wide as the amount box is tall, one pixel taller and raised by one pixel.
                    if (!param.Context.Settings.HideTradeButtons && (this.AllowCancelOrder || this.AllowClosePosition) && !Utils.IsReadOnlyMode())
                    {
                        this.cancelRect = this.quantityRect;
                        this.cancelRect.Width = this.cancelRect.Height;
                        this.cancelRect.Height++;
                        this.cancelRect.Y--;
                        this.cancelRect.X = this.quantityRect.Right;
                        ThemeProvider.DrawButton(gr, backgroundBrush, null, this.cancelRect, null, AdvancedButtonGroupLocation.Center, true, 7);
                        gr.DrawImageUnscaled(closeImage, ThemeProvider.FitRectangleToSize(this.cancelRect, closeImage.Size));
                    }
                    else
                    {
                        this.cancelRect = Rectangle.Empty;
                    }
                    // The order line starts where the controls end. It adds the widths of the
                    // cancel, amount, order and grip rectangles to the left edge, taken from
                    // orderRect when there is no grip. For example, a grip at 100 (width 11) with
                    // widths 55, 60 and 23 gives 249.
                    lineStart = this.cancelRect.Width + this.quantityRect.Width + this.orderRect.Width + this.gripRect.Width + (this.gripRect == Rectangle.Empty ? this.orderRect.Left : this.gripRect.Left);
                    // The SL add-button appears only when there is neither an SL order nor an SL
                    // price, SL is allowed and trade buttons are shown; orders of type 10033 never
                    // get one. In the other case the button and its preview price are cleared.
                    if (this.order.GetStopLossOrder() == null && double.IsNaN(this.order.GetStopLossPrice()) && this.AllowSL && !param.Context.Settings.HideTradeButtons)
                    {
                        if (this.order.GetOrderType() != 10033)
                        {
                            this.DrawSlTpLine(gr, true, ref this.newSlPrice, ref this.slButtonRect, this.orderRect);
                        }
                    }
                    else
                    {
                        this.slButtonRect = Rectangle.Empty;
                        this.newSlPrice = -1;
                    }
                    // Same rule for the TP add-button, using the take-profit order, price and
                    // AllowTP.
                    if (this.order.GetTakeProfitOrder() == null && double.IsNaN(this.order.GetTakeProfitPrice()) && this.AllowTP && !param.Context.Settings.HideTradeButtons)
                    {
                        if (this.order.GetOrderType() != 10033)
                        {
                            this.DrawSlTpLine(gr, false, ref this.newTpPrice, ref this.tpButtonRect, this.orderRect);
                        }
                    }
                    else
                    {
                        this.tpButtonRect = Rectangle.Empty;
                        this.newTpPrice = -1;
                    }
                }
                else
                {
                    // Collapsed items keep only the order box, so the line starts at its right
                    // edge.
                    this.quantityRect = Rectangle.Empty;
                    this.cancelRect = Rectangle.Empty;
                    this.slButtonRect = Rectangle.Empty;
                    this.tpButtonRect = Rectangle.Empty;
                    lineStart = this.orderRect.Right;
                }
                // The line is skipped unless at least 3 px remain before the right clip edge.
                if (lineStart <= right - 3)
                {
                    gr.DrawLine(connectionPen, lineStart, y, right, y);
                }
                // While the order is being dragged, the line also extends left from 5 px before
                // the grip to x = 0, so the new level spans the whole width.
                if (this.newPrice != -1)
                {
                    gr.DrawLine(connectionPen, x - 8 - 5, y, 0, y);
                }
                // The order box is filled after the lines, so it covers the line ends.
                gr.FillRectangle(backgroundBrush, this.orderRect);
                gr.DrawLine(separatorPen, this.orderRect.Right - 1, this.orderRect.Top, this.orderRect.Right - 1, this.orderRect.Bottom - 1);
                // The icon is fitted into the left 20 px of the order box, and the type label is
                // centred in the remaining width.
                gr.DrawImageUnscaledAndClipped(orderImage, new Rectangle(ThemeProvider.FitRectangleToSize(new Rectangle(this.orderRect.Location, new Size(20, this.orderRect.Height)), orderImage.Size), orderImage.Size));
                gr.DrawString(OrderChartItem.GetOrderTypeLabel(this.order.GetOrderType()), ChartTradeTool.LabelFont, foregroundBrush, new Rectangle(this.orderRect.X + 20, this.orderRect.Y, this.orderRect.Width - 20, this.orderRect.Height), Utils.CenterFormat);
                // A child order draws a vertical connector 5 px inside its box. It runs from the
                // box edge facing the parent to the parent's line, or to a point near the far clip
                // edge when the parent item is missing or off screen.
                if (this.order.GetParentOrder() != null)
                {
                    Type linkedType = this.order.GetParentOrder().GetOrderType() == 10033 ? typeof(ChartOrderLinePanel) : typeof(OrderChartItem);
                    OrderChartItem linkedItem = this.visualTool.FindTool(this.order.GetParentOrder().Id, linkedType) as OrderChartItem;
                    bool isAboveParent = this.order.OrderPrice > this.order.GetParentOrder().OrderPrice;
                    int parentY = (int)(linkedItem == null || !linkedItem.isOnScreen ? (float)(isAboveParent ? (float)gr.ClipBounds.Bottom - (float)this.orderRect.Height + 5f : (float)gr.ClipBounds.Top + (float)this.orderRect.Height - 5f) : window.PriceScale.PriceToY(this.order.GetParentOrder().OrderPrice));
                    gr.DrawLine(ChartTradeTool.ConnectorPen, this.orderRect.Left + 5, (isAboveParent ? this.orderRect.Bottom : this.orderRect.Top), this.orderRect.Left + 5, (isAboveParent ? parentY - this.orderRect.Height / 2 : parentY + this.orderRect.Height / 2));
                }
                // Price-scale labels appear when the item is expanded, selected or hovered.
                // Dragging turns the main label to the moving brush; otherwise side 10000 uses the
                // buy brush and any other side the sell brush.
                if (!this.Collapsed | isSelected || this.Hovered)
                {
                    SolidBrush labelBrush = (this.order.GetSide() == 10000 ? ChartTradeTool.BuyLabelBrush : ChartTradeTool.SellLabelBrush);
                    if (this.isDragging)
                    {
                        labelBrush = ChartTradeTool.MovingLabelBrush;
                    }
                    // Priority of the labelled price: sentPrice (a move awaiting its callback)
                    // first, then newPrice (a drag in progress), then the current Price.
                    double labelPrice = (this.sentPrice != -1 ? this.sentPrice : (this.newPrice != -1 ? this.newPrice : this.Price));
                    string labelText = this.order.Instrument.formatPrice(labelPrice, true);
                    double slLabelPrice = this.newSlPrice;
                    double tpLabelPrice = this.newTpPrice;
                    // In Percent and RV display modes the label positions are converted from price
                    // into scale values. The texts were already formatted from the raw prices, so
                    // they still show prices.
                    switch (window.Layout.MainChart.ScaleSettings == null ? PriceDisplayMode.Price : window.Layout.MainChart.ScaleSettings.DisplayMode)
                    {
                        case PriceDisplayMode.Percent:
                        {
                            labelPrice = window.Layout.MainChart.ScaleSettings.PercentConverter.FromPrice(labelPrice);
                            if (slLabelPrice != -1)
                            {
                                slLabelPrice = window.Layout.MainChart.ScaleSettings.PercentConverter.FromPrice(slLabelPrice);
                            }
                            if (tpLabelPrice != -1)
                            {
                                tpLabelPrice = window.Layout.MainChart.ScaleSettings.PercentConverter.FromPrice(tpLabelPrice);
                            }
                            break;
                        }
                        case PriceDisplayMode.RV:
                        {
                            labelPrice = window.Layout.MainChart.ScaleSettings.RvConverter.FromPrice(labelPrice);
                            if (slLabelPrice != -1)
                            {
                                slLabelPrice = window.Layout.MainChart.ScaleSettings.RvConverter.FromPrice(slLabelPrice);
                            }
                            if (tpLabelPrice != -1)
                            {
                                tpLabelPrice = window.Layout.MainChart.ScaleSettings.RvConverter.FromPrice(tpLabelPrice);
                            }
                            break;
                        }
                    }
                    // The main label is added first, followed by the SL and TP preview labels only
                    // when those previews hold a price.
                    param.PriceLabels.Add(new PriceLabel(LabelStyle.Filled, labelPrice, labelBrush, labelText, null, null, null, -1));
                    if (this.newSlPrice != -1)
                    {
                        param.PriceLabels.Add(new PriceLabel(LabelStyle.Filled, slLabelPrice, ChartTradeTool.SlTpBrush, this.order.Instrument.formatPrice(this.newSlPrice, true), null, null, null, -1));
                    }
                    if (this.newTpPrice != -1)
                    {
                        param.PriceLabels.Add(new PriceLabel(LabelStyle.Filled, tpLabelPrice, ChartTradeTool.SlTpBrush, this.order.Instrument.formatPrice(this.newTpPrice, true), null, null, null, -1));
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Nothing is hit while dragging or while hidden by the show settings. An off-screen item
        /// is still tested when it has type 10033 or a parent order, since its info label may be
        /// visible.
        /// </summary>
        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            if (this.isDragging || this.visualTool == null || !this.visualTool.ShowPositions && base.GetType() == typeof(PositionLineTool) || !this.visualTool.ShowOrders && base.GetType() == typeof(OrderChartItem) || !this.visualTool.ShowOrders && base.GetType() == typeof(ChartOrderLinePanel))
            {
                return false;
            }
            if (!this.isOnScreen && this.order.GetOrderType() != 10033 && this.order.GetParentOrder() == null)
            {
                return false;
            }
            return this.GetCurrentSelection(x, y) != TradeToolState.None;
        }
        /// <summary>
        /// Tests the rectangles from the last Draw in a fixed priority, and the first one
        /// containing the point wins. The order box is grown 4 px up and down only for this test
        /// and shrunk back afterwards, because Draw and DrawSlTpLine reuse the field.
        /// </summary>
        protected override TradeToolState GetCurrentSelection(int x, int y)
        {
            TradeToolState state = TradeToolState.None;
            this.orderRect.Inflate(0, 4);
            if (this.orderRect.Contains(x, y))
            {
                state = TradeToolState.Order;
            }
            else if (this.cancelRect.Contains(x, y))
            {
                state = TradeToolState.Cancel;
            }
            else if (this.quantityRect.Contains(x, y))
            {
                state = TradeToolState.Quantity;
            }
            else if (this.slButtonRect.Contains(x, y))
            {
                state = TradeToolState.StopLoss;
            }
            else if (this.tpButtonRect.Contains(x, y))
            {
                state = TradeToolState.TakeProfit;
            }
            else if (this.infoLabelRect.Contains(x, y))
            {
                state = TradeToolState.InfoLabel;
            }
            else if (this.gripRect.Contains(x, y))
            {
                state = TradeToolState.Grip;
            }
            this.orderRect.Inflate(0, -4);
            return state;
        }
        /// <summary>
        /// A drag on the order, amount or grip starts only with AllowModify, and a drag on the SL
        /// or TP button only with AllowSL or AllowTP. Read-only mode blocks all drags. The pointer
        /// must also move vertically at least MinDistanceForStartMoving from the start. For
        /// example, a start at 100 and y = 103 with a minimum of 5 does not start a move.
        /// </summary>
        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            TradeToolState state = ((TradeToolSelection)this.selection).ActiveState;
            bool canMove = (state == TradeToolState.Order || state == TradeToolState.Quantity || state == TradeToolState.Grip ? this.AllowModify : false);
            bool canMoveSlTp = (state != TradeToolState.StopLoss || !this.AllowSL ? state != TradeToolState.TakeProfit || !this.AllowTP ? false : true : true);
            return (!Utils.IsReadOnlyMode() && (canMove ? true : canMoveSlTp) && !(Math.Abs(this.moveInfo.StartY - y) < MinDistanceForStartMoving) ? true : false);
        }
        /// <summary>
        /// Caches the attached tools for the whole drag. Each one is found by its child order Id,
        /// or by the "-TP"/"-SL" suffix id when only a price is set, and is null when neither
        /// exists. The linked stop-loss is the SL tool's LinkedTool, so it is null whenever there
        /// is no SL tool.
        /// </summary>
        public override void ProcessMoveStart(int x, int y)
        {
            base.ProcessMoveStart(x, y);
            if (this.order.GetTakeProfitOrder() == null)
            {
                this.takeProfitTool = (double.IsNaN(this.order.GetTakeProfitPrice()) ? null : (SlTpOrderTool)this.visualTool.FindTool(string.Concat(this.order.Id, "-TP"), typeof(SlTpOrderTool)));
            }
            else
            {
                this.takeProfitTool = (SlTpOrderTool)this.visualTool.FindTool(this.order.GetTakeProfitOrder().Id, typeof(SlTpOrderTool));
            }
            if (this.order.GetStopLossOrder() == null)
            {
                this.stopLossTool = (double.IsNaN(this.order.GetStopLossPrice()) ? null : (SlTpOrderTool)this.visualTool.FindTool(string.Concat(this.order.Id, "-SL"), typeof(SlTpOrderTool)));
            }
            else
            {
                this.stopLossTool = (SlTpOrderTool)this.visualTool.FindTool(this.order.GetStopLossOrder().Id, typeof(SlTpOrderTool));
            }
            this.linkedStopLossTool = (this.stopLossTool == null ? null : this.stopLossTool.LinkedTool);
        }
        /// <summary>
        /// Converts y into a price and routes it by the active part. SL and TP drags only update
        /// their preview and its validity. Order drags, when AllowModify holds, move the order and
        /// shift the attached SL/TP tools along with it.
        /// </summary>
        public override void ProcessNewPosition(ChartWindow2 window, int x, int y, CashSeries cashItemSeries = null)
        {
            if (this.order == null)
            {
                return;
            }
            TradeToolState state = ((TradeToolSelection)this.selection).ActiveState;
            this.isDragging = true;
            this.isPriceInvalid = false;
            double price = 0;
            // Without a cash series the scale is treated as plain price. In Percent and RV modes
            // the scale value at y is converted back into a price.
            PriceDisplayMode mode = (cashItemSeries == null ? PriceDisplayMode.Price : cashItemSeries.ScaleSettings.DisplayMode);
            switch (mode)
            {
                case PriceDisplayMode.Price:
                {
                    price = window.PriceScale.YToPrice(y);
                    break;
                }
                case PriceDisplayMode.Percent:
                {
                    price = cashItemSeries.ScaleSettings.PercentConverter.ToPrice(window.PriceScale.YToPrice(y));
                    break;
                }
                case PriceDisplayMode.RV:
                {
                    price = cashItemSeries.ScaleSettings.RvConverter.ToPrice(window.PriceScale.YToPrice(y));
                    break;
                }
            }
            // A stop-loss on the wrong side is flagged invalid, which shows the No cursor and
            // stops the request on release. For side 10000 the rounded SL must stay below
            // SlComparePrice, and for other sides above it. For example, side 10000 with a compare
            // price of 100 and an SL that rounds to 100.5 is invalid.
            if (state == TradeToolState.StopLoss)
            {
                this.newSlPrice = price;
                this.newSlY = (double)y;
                this.isPriceInvalid = (this.order.GetSide() != 10000 ? (double)this.order.Instrument.RoundPriceToNearestPointSize(this.newSlPrice) <= this.SlComparePrice : (double)this.order.Instrument.RoundPriceToNearestPointSize(this.newSlPrice) >= this.SlComparePrice);
                return;
            }
            // The take-profit rule is the reverse: for side 10000 it must round strictly above
            // TpComparePrice, and for other sides strictly below it.
            if (state == TradeToolState.TakeProfit)
            {
                this.newTpPrice = price;
                this.newTpY = (double)y;
                this.isPriceInvalid = (this.order.GetSide() != 10000 ? (double)this.order.Instrument.RoundPriceToNearestPointSize(this.newTpPrice) >= this.TpComparePrice : (double)this.order.Instrument.RoundPriceToNearestPointSize(this.newTpPrice) <= this.TpComparePrice);
                return;
            }
            // base.ProcessNewPosition runs first, then newPrice and newPriceY store the drag for
            // Draw and ProcessMoveFinish.
            if (this.AllowModify)
            {
                base.ProcessNewPosition(window, x, y, cashItemSeries);
                this.newPrice = price;
                this.newPriceY = (double)y;
                // An order with no SL/TP orders and no SL/TP prices has nothing to shift.
                if (this.order.GetStopLossOrder() == null && this.order.GetTakeProfitOrder() == null && double.IsNaN(this.order.GetStopLossPrice()) && double.IsNaN(this.order.GetTakeProfitPrice()))
                {
                    return;
                }
                // Both the stop-loss tool and its linked tool are shifted, and only when SL
                // editing is allowed; ShiftLinkedTool ignores either one if it is null.
                if (this.AllowSL)
                {
                    this.ShiftLinkedTool(this.stopLossTool, window, y, cashItemSeries, mode);
                    this.ShiftLinkedTool(this.linkedStopLossTool, window, y, cashItemSeries, mode);
                }
                if (this.takeProfitTool != null && this.AllowTP)
                {
                    // CaclulateTicks measures the distance from the current order price to the TP,
                    // and CalculatePrice applies it from the rounded moved price with the TP's
                    // sign (above or below the order).
                    double orderPrice = this.order.OrderPrice;
                    decimal ticks = this.order.Instrument.CaclulateTicks(orderPrice, (decimal)this.takeProfitTool.Price - (decimal)orderPrice, false);
                    // For type 10033 the dragged line is the trigger price, so the
                    // trigger-to-order gap is taken off. For example, trigger 105, order 104 and a
                    // drag to 110 give a moved order price of 109.
                    double movedPrice = (this.order.GetOrderType() != 10033 ? this.newPrice : this.newPrice - (this.order.GetTriggerPrice() - this.order.OrderPrice));
                    this.takeProfitTool.TargetPrice = (double)this.order.Instrument.CalculatePrice((double)this.order.Instrument.RoundPriceToNearestPointSize(movedPrice), ticks * (decimal)Math.Sign(this.takeProfitTool.Price - orderPrice), false);
                    // TargetY is the screen row for TargetPrice; in Percent and RV modes the price
                    // is first converted back to a scale value.
                    switch (mode)
                    {
                        case PriceDisplayMode.Price:
                        {
                            this.takeProfitTool.TargetY = (int)Math.Round(window.PriceScale.PriceToY(this.takeProfitTool.TargetPrice), 0);
                            break;
                        }
                        case PriceDisplayMode.Percent:
                        {
                            this.takeProfitTool.TargetY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.ScaleSettings.PercentConverter.FromPrice(this.takeProfitTool.TargetPrice)), 0);
                            break;
                        }
                        case PriceDisplayMode.RV:
                        {
                            this.takeProfitTool.TargetY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.ScaleSettings.RvConverter.FromPrice(this.takeProfitTool.TargetPrice)), 0);
                            break;
                        }
                    }
                    // FollowsParent, DragPrice and DragY make the TP tool follow this drag.
                    // CommitMoveState and ResetMouse clear them again.
                    this.takeProfitTool.FollowsParent = true;
                    this.takeProfitTool.DragPrice = movedPrice;
                    this.takeProfitTool.DragY = (double)y;
                }
            }
        }
        /// <summary>
        /// Same shift as the take-profit block in ProcessNewPosition, applied to one stop-loss
        /// tool; a null tool is ignored.
        /// </summary>
        private void ShiftLinkedTool(SlTpOrderTool trade, ChartWindow2 window, int y, CashSeries cashItemSeries, PriceDisplayMode dataType)
        {
            if (trade == null)
            {
                return;
            }
            double orderPrice = this.order.OrderPrice;
            decimal ticks = this.order.Instrument.CaclulateTicks(orderPrice, (decimal)trade.Price - (decimal)orderPrice, false);
            double movedPrice = (this.order.GetOrderType() != 10033 ? this.newPrice : this.newPrice - (this.order.GetTriggerPrice() - this.order.OrderPrice));
            trade.TargetPrice = (double)this.order.Instrument.CalculatePrice((double)this.order.Instrument.RoundPriceToNearestPointSize(movedPrice), ticks * (decimal)Math.Sign(trade.Price - orderPrice), false);
            switch (dataType)
            {
                case PriceDisplayMode.Price:
                {
                    trade.TargetY = (int)Math.Round(window.PriceScale.PriceToY(trade.TargetPrice), 0);
                    break;
                }
                case PriceDisplayMode.Percent:
                {
                    trade.TargetY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.ScaleSettings.PercentConverter.FromPrice(trade.TargetPrice)), 0);
                    break;
                }
                case PriceDisplayMode.RV:
                {
                    trade.TargetY = (int)Math.Round(window.PriceScale.PriceToY(cashItemSeries.ScaleSettings.RvConverter.FromPrice(trade.TargetPrice)), 0);
                    break;
                }
            }
            trade.FollowsParent = true;
            trade.DragPrice = movedPrice;
            trade.DragY = (double)y;
        }
        /// <summary>
        /// Records the moved part in lastMoveState before anything else, because ResetMouse later
        /// clears the active state that CommitMoveState still needs. An invalid price throws the
        /// drag away locally. An SL or TP drag sends a rounded price and sets its keep flag, so
        /// ResetMouse leaves the preview in place until a callback arrives. An order drag sends the
        /// rounded price as well.
        /// </summary>
        public override void ProcessMoveFinish()
        {
            TradeToolState state;
            try
            {
                // A cancelled request only calls CommitMoveState, while a completed request goes
                // through RefreshAfterMove, which also refreshes from the order.
                PriceChangedHandler cancelledHandler = new PriceChangedHandler(this.CommitMoveState);
                this.lastMoveState = (state = ((TradeToolSelection)this.selection).ActiveState);
                if (this.isPriceInvalid)
                {
                    base.ProcessMoveFinish();
                    this.keepNewSl = false;
                    this.keepNewTp = false;
                    this.isDragging = false;
                    this.ResetMouse();
                }
                else if (this.order != null && (state == TradeToolState.Grip || state == TradeToolState.Order || state == TradeToolState.Quantity || (state == TradeToolState.Line || state == TradeToolState.StopLoss || state == TradeToolState.TakeProfit)))
                {
                    // newSlPrice is rounded only when the instrument exists, and the rounded value
                    // is both sent and kept as the on-chart preview.
                    if (state == TradeToolState.StopLoss)
                    {
                        this.newSlPrice = (this.order.Instrument == null ? this.newSlPrice : this.order.Instrument.roundPrice(this.newSlPrice));
                        this.chartContext.ChartVisualTrading(this.order, ChartVisualAction.chartVisualTrLabelMouseUpStopLossOrder, new ChartActionArgs()
                        {
                            Price = this.newSlPrice,
                            OnCompleted = new PriceChangedHandler(this.RefreshAfterMove),
                            OnCancelled = cancelledHandler
                        });
                        this.isDragging = false;
                        this.keepNewSl = true;
                        return;
                    }
                    if (state == TradeToolState.TakeProfit)
                    {
                        this.newTpPrice = (this.order.Instrument == null ? this.newTpPrice : this.order.Instrument.roundPrice(this.newTpPrice));
                        this.chartContext.ChartVisualTrading(this.order, ChartVisualAction.chartVisualTrLabelMouseUpTakeProfitOrder, new ChartActionArgs()
                        {
                            Price = this.newTpPrice,
                            OnCompleted = new PriceChangedHandler(this.RefreshAfterMove),
                            OnCancelled = cancelledHandler
                        });
                        this.isDragging = false;
                        this.keepNewTp = true;
                        return;
                    }
                    // An order move sends the rounded drag price and, when no instrument is
                    // present, the raw price.
                    double roundedPrice = (this.order.Instrument == null ? this.newPrice : this.order.Instrument.roundPrice(this.newPrice));
                    PriceChangedHandler completedHandler = new PriceChangedHandler(this.RefreshAfterMove);
                    // The attached stop-loss tools get the pending price only when a real SL order
                    // exists, not when only an SL price is set. Each tool's Updated is added to
                    // the completion callback so it refreshes when the request finishes.
                    if (this.order.GetStopLossOrder() != null)
                    {
                        if (this.stopLossTool != null)
                        {
                            this.stopLossTool.PendingPrice = roundedPrice;
                            completedHandler = (PriceChangedHandler)Delegate.Combine(completedHandler, new PriceChangedHandler(this.stopLossTool.Updated));
                        }
                        if (this.linkedStopLossTool != null)
                        {
                            this.linkedStopLossTool.PendingPrice = roundedPrice;
                            completedHandler = (PriceChangedHandler)Delegate.Combine(completedHandler, new PriceChangedHandler(this.linkedStopLossTool.Updated));
                        }
                    }
                    // The take-profit tool is updated the same way, but only when both a TP order
                    // and its tool exist.
                    if (this.order.GetTakeProfitOrder() != null && this.takeProfitTool != null)
                    {
                        this.takeProfitTool.PendingPrice = roundedPrice;
                        completedHandler = (PriceChangedHandler)Delegate.Combine(completedHandler, new PriceChangedHandler(this.takeProfitTool.Updated));
                    }
                    // sentPrice keeps the label at the requested price until ClearTransientPrices
                    // runs from a callback.
                    this.sentPrice = roundedPrice;
                    this.chartContext.ChartVisualTrading(this.order, ChartVisualAction.chartVisualTrLabelMouseUpDefaultAction, new ChartActionArgs()
                    {
                        Price = roundedPrice,
                        OnCompleted = completedHandler,
                        OnCancelled = cancelledHandler
                    });
                }
                else
                {
                    base.ProcessMoveFinish();
                }
            }
            catch
            {
                // On any failure the pending and confirmed prices are dropped before the base move
                // ends, so no half-finished move stays on screen.
                this.ClearTransientPrices();
                base.ProcessMoveFinish();
            }
        }
        /// <summary>
        /// Completion callback: it clears the move state first, then calls Updated, whose
        /// CancelMoving also clears the keep flags and with them the SL/TP previews.
        /// </summary>
        protected void RefreshAfterMove()
        {
            this.CommitMoveState();
            this.Updated();
        }
        /// <summary>
        /// Runs on both completion and cancellation. An invalid price releases the SL/TP previews.
        /// After a move of the order itself (not an SL/TP drag), the attached tools stop following
        /// and their TargetPrice goes back to -1. The state is then reset in the order base finish,
        /// ClearTransientPrices (which also calls ResetMouse), then lastMoveState.
        /// </summary>
        protected void CommitMoveState()
        {
            if (this.isPriceInvalid)
            {
                this.keepNewSl = false;
                this.keepNewTp = false;
            }
            if (this.lastMoveState != TradeToolState.StopLoss && this.lastMoveState != TradeToolState.TakeProfit && this.order != null)
            {
                if (this.stopLossTool != null)
                {
                    this.stopLossTool.FollowsParent = false;
                    this.stopLossTool.TargetPrice = -1;
                }
                if (this.linkedStopLossTool != null)
                {
                    this.linkedStopLossTool.FollowsParent = false;
                    this.linkedStopLossTool.TargetPrice = -1;
                }
                if (this.takeProfitTool != null)
                {
                    this.takeProfitTool.FollowsParent = false;
                    this.takeProfitTool.TargetPrice = -1;
                }
            }
            this.isDragging = false;
            base.ProcessMoveFinish();
            this.ClearTransientPrices();
            this.lastMoveState = TradeToolState.None;
        }
        /// <summary>
        /// Resets the confirmed and pending prices on every cached attached tool and drops
        /// sentPrice, so labels fall back to live prices, then resets the mouse state.
        /// </summary>
        protected void ClearTransientPrices()
        {
            if (this.stopLossTool != null)
            {
                this.stopLossTool.ConfirmedPrice = -1;
                this.stopLossTool.PendingPrice = -1;
            }
            if (this.linkedStopLossTool != null)
            {
                this.linkedStopLossTool.ConfirmedPrice = -1;
                this.linkedStopLossTool.PendingPrice = -1;
            }
            if (this.takeProfitTool != null)
            {
                this.takeProfitTool.ConfirmedPrice = -1;
                this.takeProfitTool.PendingPrice = -1;
            }
            this.sentPrice = -1;
            this.ResetMouse();
        }
        /// <summary>
        /// Acts only when the release lands on the same part as the press, so a press on one part
        /// released over another does nothing. The order box toggles Collapsed, which also
        /// collapses or expands the SL/TP tools. The mouse state is reset on every path.
        /// </summary>
        public override void ProcessClick()
        {
            if (((TradeToolSelection)this.selection).ActiveState == ((TradeToolSelection)this.selection).HoverState)
            {
                switch (((TradeToolSelection)this.selection).ActiveState)
                {
                    case TradeToolState.Order:
                    {
                        this.Collapsed = !this.Collapsed;
                        break;
                    }
                    case TradeToolState.Cancel:
                    {
                        if (Utils.IsReadOnlyMode())
                        {
                            break;
                        }
                        // Cancelling sends a request with no arguments; read-only mode skips it
                        // even though the button was hit.
                        this.chartContext.ChartVisualTrading(this.order, ChartVisualAction.chartVisualTrLabelMouseUpCancelOrder, null);
                        break;
                    }
                    case TradeToolState.InfoLabel:
                    {
                        // The info label opens the order menu, passing the order price.
                        ChartActionArgs menuArgs = new ChartActionArgs()
                        {
                            Price = this.order.OrderPrice
                        };
                        this.chartContext.ChartVisualTrading(this.order, ChartVisualAction.chartVisualTrLabelMouseUpOpenMenu, menuArgs);
                        this.ResetMouse();
                        break;
                    }
                    case TradeToolState.Quantity:
                    case TradeToolState.Amount:
                    {
                        // The amount box opens the modify screen with the box rectangle and the
                        // order, unless read-only mode is on or the order is blocked.
                        if (!Utils.IsReadOnlyMode() && !this.order.IsBlocked())
                        {
                            Hashtable entries = new Hashtable()
                            {
                                ["rectArea"] = this.QantityRect,
                                ["order"] = this.order
                            };
                            this.chartContext.ShowScreen(ChartScreenKind.ModifyTradePrice, entries);
                        }
                        break;
                    }
                }
            }
            this.ResetMouse();
        }
        /// <summary>
        /// Clears the active part, the validity flag and the drag price. SL/TP preview prices
        /// survive only while their keep flag is set, which ProcessMoveFinish does while a request
        /// is waiting. The cached tools' drag prices are cleared as well.
        /// </summary>
        protected override void ResetMouse()
        {
            ((TradeToolSelection)this.selection).ActiveState = TradeToolState.None;
            this.isPriceInvalid = false;
            this.newPrice = -1;
            if (!this.keepNewSl)
            {
                this.newSlPrice = (this.newSlY = -1);
            }
            if (!this.keepNewTp)
            {
                this.newTpPrice = (this.newTpY = -1);
            }
            if (this.stopLossTool != null)
            {
                this.stopLossTool.DragPrice = -1;
            }
            if (this.linkedStopLossTool != null)
            {
                this.linkedStopLossTool.DragPrice = -1;
            }
            if (this.takeProfitTool != null)
            {
                this.takeProfitTool.DragPrice = -1;
            }
        }
        /// <summary>
        /// The active part takes precedence over the hovered one, so the cursor stays right during
        /// a drag. Parts whose action is not allowed return null, and an invalid SL/TP price shows
        /// the No cursor.
        /// </summary>
        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
            switch (((TradeToolSelection)this.selection).ActiveState != TradeToolState.None ? ((TradeToolSelection)this.selection).ActiveState : ((TradeToolSelection)this.selection).HoverState)
            {
                case TradeToolState.Grip:
                case TradeToolState.Order:
                {
                    if (!this.AllowModify)
                    {
                        return null;
                    }
                    return (this.moveInfo.IsMoving ? ChartTradeTool.DraggingCursor : ChartTradeTool.MoveCursor);
                }
                case TradeToolState.StopLoss:
                {
                    if (!this.AllowSL)
                    {
                        return null;
                    }
                    return (!this.isPriceInvalid ? (this.moveInfo.IsMoving ? ChartTradeTool.DraggingCursor : ChartTradeTool.MoveCursor) : System.Windows.Forms.Cursors.No);
                }
                case TradeToolState.TakeProfit:
                {
                    if (!this.AllowTP)
                    {
                        return null;
                    }
                    return (!this.isPriceInvalid ? (this.moveInfo.IsMoving ? ChartTradeTool.DraggingCursor : ChartTradeTool.MoveCursor) : System.Windows.Forms.Cursors.No);
                }
                case TradeToolState.Quantity:
                {
                    if (!this.AllowModify)
                    {
                        return null;
                    }
                    return ChartTradeTool.AmountCursor;
                }
                default:
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Only the order box, cancel button and amount box have their own tooltips, chosen by
        /// hover state; any other part falls back to the base tooltip.
        /// </summary>
        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
            string text = string.Empty;
            switch (((TradeToolSelection)this.selection).HoverState)
            {
                case TradeToolState.Order:
                {
                    text = Localizer.Get("TradeTool.Order");
                    break;
                }
                case TradeToolState.Cancel:
                {
                    text = Localizer.Get("TradeTool.Cancel order");
                    break;
                }
                case TradeToolState.Quantity:
                {
                    text = Localizer.Get("TradeTool.Amount of order");
                    break;
                }
                default:
                {
                    text = null;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(text))
            {
                return new TooltipInfo(text, TooltipIcon.Network, Rectangle.Empty);
            }
            return base.GetTooltip(e);
        }
        /// <summary>
        /// Rectangle handed to the modify screen as "rectArea"; it is virtual, so derived types can
        /// supply another area.
        /// </summary>
        protected virtual Rectangle QantityRect
        {
            get
            {
                return this.quantityRect;
            }
        }
        /// <summary>
        /// The line pen comes from the position or order pens for the side, with side 10000 treated
        /// as buy. Dragging replaces the line pen with the connector pen. A dragged order (not a
        /// position) uses the SL/TP brushes, and selection picks the highlighted brush variants.
        /// Type 10033 and child orders use the linked icon.
        /// </summary>
        protected virtual void GetToolViewStyle(out SolidBrush backgroundBrush, out Brush foregroundBrush, out Pen connectionLinesPen, out Pen separatorPen, out Image orderImage, out Image closeOrderImage)
        {
            bool isSelected = this.selection.Kind != SelectionKind.None;
            bool isBuy = this.order.GetSide() == 10000;
            bool isPosition = this.order is ChartModel.OpenPosition;
            connectionLinesPen = (isPosition ? this.visualTool.PositionBuyPen : this.visualTool.OrderBuyPen);
            if (!isBuy)
            {
                connectionLinesPen = (isPosition ? this.visualTool.PositionSellPen : this.visualTool.OrderSellPen);
            }
            if (this.isDragging)
            {
                connectionLinesPen = ChartTradeTool.ConnectorPen;
            }
            if (!isPosition && this.isDragging)
            {
                backgroundBrush = (isSelected ? ChartTradeTool.SlTpHighlightBrush : ChartTradeTool.SlTpBrush);
                separatorPen = ChartTradeTool.MovingSeparatorPen;
            }
            else if (!isBuy)
            {
                backgroundBrush = (isSelected ? ChartTradeTool.SellHighlightBrush : ChartTradeTool.SellBrush);
                separatorPen = ChartTradeTool.SellSeparatorPen;
            }
            else
            {
                backgroundBrush = (isSelected ? ChartTradeTool.BuyHighlightBrush : ChartTradeTool.BuyBrush);
                separatorPen = ChartTradeTool.BuySeparatorPen;
            }
            orderImage = (isPosition ? ChartTradeTool.PositionIcon : (this.order.GetOrderType() == 10033 || this.order.GetParentOrder() != null ? ChartTradeTool.LinkedOrderIcon : ChartTradeTool.OrderIcon));
            closeOrderImage = ChartTradeTool.CloseIcon;
            foregroundBrush = Brushes.White;
        }
        /// <summary>
        /// Draws one SL or TP badge with its elbow connector. While a preview price exists, it also
        /// draws the preview value box and guide lines. Without a preview the badge sits 26 px from
        /// the order box: SL below and TP above, except for side 10001, where the two swap. During
        /// a drag the badge follows the stored drag y, moved up 8 px.
        /// </summary>
        public void DrawSlTpLine(Graphics gr, bool isSl, ref double priceValue, ref Rectangle sltpRect, Rectangle orderRect)
        {
            bool isSelected = this.selection.Kind != SelectionKind.None;
            bool isBuy = this.order.GetSide() == 10000;
            int offset = (isSl ? 26 : -26);
            if (this.order.GetSide() == 10001)
            {
                offset = (isSl ? -26 : 26);
            }
            // The badge starts as a copy of the order box, then becomes 21×21 and moves 9 px right
            // of the box's left edge.
            sltpRect = orderRect;
            if (priceValue != -1)
            {
                sltpRect.Y = (int)(isSl ? (float)this.newSlY : (float)this.newTpY) - 8;
            }
            else
            {
                sltpRect.Y = orderRect.Y + offset;
            }
            sltpRect.Width = sltpRect.Height = 21;
            sltpRect.X = sltpRect.X + 9;
            OrderChartItem.DrawSlTpBadge(gr, (isSelected ? ChartTradeTool.SlTpHighlightBrush : ChartTradeTool.SlTpBrush), isSl, sltpRect);
            OrderChartItem.DrawConnectionLine(gr, (isSelected ? ChartTradeTool.SlTpHighlightPen : ChartTradeTool.SlTpPen), isSl, isBuy, sltpRect, orderRect);
            if (priceValue != -1)
            {
                // priceValue is passed by reference, so this rounding writes straight back into
                // newSlPrice or newTpPrice.
                priceValue = (double)this.order.Instrument.RoundPriceToNearestPointSize(priceValue);
                // The displayed offset is signed by side. For example, with an order at 100 and a
                // preview at 98, side 10000 shows -2 and other sides show 2. Non-Forex instruments
                // also round the offset.
                double priceOffset = (this.order.GetSide() != 10000 ? this.order.OrderPrice - priceValue : priceValue - this.order.OrderPrice);
                if (this.order.Instrument.TradingPositionType != com.TalnoNor.Trading.cache.TradingPositionType.Forex)
                {
                    priceOffset = this.order.Instrument.roundPrice(priceOffset);
                }
                decimal roundedOrderPrice = this.order.Instrument.RoundPriceToNearestPointSize(this.order.OrderPrice);
                decimal ticks = this.order.Instrument.CaclulateTicks((double)roundedOrderPrice, (decimal)priceValue - roundedOrderPrice, false);
                string priceText = ChartTradeTool.FormatOrderPrice(this.order, priceOffset);
                // The tick offset is formatted with a "p" suffix in pips mode and "t" otherwise.
                // An invalid price replaces both texts with a localized message.
                string offsetText = string.Concat(this.order.Instrument.formatOffset(ticks, false, false), (Utils.OffsetMode == OffsetModeView.Pips ? "p" : "t"));
                if (this.isPriceInvalid)
                {
                    priceText = "";
                    offsetText = Localizer.Get("chart.visualTrading.Invalid price");
                }
                // The price part is at least 30 px wide, and the box adds the offset width plus
                // 10. For example, 22 px and 40 px texts give 30 + 40 + 10 = 80.
                int boxWidth = (int)gr.MeasureString(priceText, ChartTradeTool.LabelFont).Width;
                if (boxWidth < 30)
                {
                    boxWidth = 30;
                }
                int priceWidth = boxWidth;
                boxWidth = boxWidth + ((int)gr.MeasureString(offsetText, ChartTradeTool.LabelFont).Width) + 10;
                Rectangle valueRect = sltpRect;
                valueRect.X = sltpRect.Right + 2;
                valueRect.Width = boxWidth;
                gr.FillRectangle(ChartTradeTool.SlTpBrush, valueRect);
                gr.DrawString(priceText, ChartTradeTool.LabelFont, Brushes.White, (float)(valueRect.X + 5), (float)(valueRect.Y + valueRect.Height / 2), Utils.LeftCenterFormat);
                gr.DrawString(offsetText, ChartTradeTool.LabelFont, Brushes.White, (float)(valueRect.X + priceWidth + 5), (float)(valueRect.Y + valueRect.Height / 2), Utils.LeftCenterFormat);
                // Dark grey guide lines run from the value box to the right clip edge and from the
                // badge to x = 0, marking the preview level across the chart.
                gr.DrawLine(Pens.DarkGray, valueRect.Right + 5, valueRect.Top + valueRect.Height / 2, (int)gr.ClipBounds.Right, valueRect.Top + valueRect.Height / 2);
                gr.DrawLine(Pens.DarkGray, sltpRect.Left - 5, valueRect.Top + valueRect.Height / 2, 0, valueRect.Top + valueRect.Height / 2);
            }
        }
        /// <summary>
        /// Anti-aliasing is on only while the ellipse and label are drawn, then the caller's mode
        /// is restored. The text rectangle is nudged 2 px right for centring.
        /// </summary>
        private static void DrawSlTpBadge(Graphics gr, Brush background, bool isSl, Rectangle sltpRect)
        {
            SmoothingMode smoothingMode = gr.SmoothingMode;
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            gr.FillEllipse(background, sltpRect);
            sltpRect.X += 2;
            sltpRect.Width -= 2;
            gr.DrawString((isSl ? "SL" : "TP"), ChartTradeTool.LabelFont, Brushes.White, sltpRect, Utils.CenterFormat);
            gr.SmoothingMode = smoothingMode;
        }
        /// <summary>
        /// Draws an elbow from 5 px inside the parent box down or up to the badge's middle, then
        /// across to the badge's left edge. It starts at the box edge facing the badge: the bottom
        /// for a buy SL or a non-buy TP, the top otherwise.
        /// </summary>
        public static void DrawConnectionLine(Graphics gr, Pen linePen, bool isSl, bool isBuy, Rectangle sltpRect, Rectangle parentOrderRect)
        {
            int y;
            if (!isSl)
            {
                y = (isBuy ? parentOrderRect.Y : parentOrderRect.Bottom);
            }
            else
            {
                y = (isBuy ? parentOrderRect.Bottom : parentOrderRect.Y);
            }
            Point[] pointArray = new Point[] { new Point(parentOrderRect.X + 5, y), new Point(parentOrderRect.X + 5, sltpRect.Y + sltpRect.Height / 2), new Point(sltpRect.X, sltpRect.Y + sltpRect.Height / 2) };
            gr.DrawLines(linePen, pointArray);
        }
        /// <summary>
        /// Draws a left-grouped themed button with two vertical bars at x + 4 and x + 7 and a
        /// separator on its right edge; Draw uses it for the grip.
        /// </summary>
        protected static void DrawCloseButton(Graphics gr, Brush backgroundBrush, Pen linePen, Rectangle rect)
        {
            ThemeProvider.DrawButton(gr, backgroundBrush, null, rect, null, AdvancedButtonGroupLocation.Left, true, 7);
            gr.DrawLine(linePen, rect.X + 4, rect.Y + 4, rect.X + 4, rect.Bottom - 4);
            gr.DrawLine(linePen, rect.X + 7, rect.Y + 4, rect.X + 7, rect.Bottom - 4);
            gr.DrawLine(linePen, rect.Right - 1, rect.Top + 1, rect.Right - 1, rect.Bottom - 1);
        }
        /// <summary>
        /// Maps the order type to the short text in the order box; types 10033 and 10073 both read
        /// "STP", and any unlisted type shows an empty label.
        /// </summary>
        protected static string GetOrderTypeLabel(int orderType)
        {
            string str;
            switch (orderType)
            {
                case 10030:
                {
                    str = "LMT";
                    break;
                }
                case 10033:
                {
                    str = "STP";
                    break;
                }
                case 10034:
                {
                    str = "Tr-S";
                    break;
                }
                case 10073:
                {
                    str = "STP";
                    break;
                }
                default:
                {
                    str = string.Empty;
                    break;
                }
            }
            return str;
        }
        /// <summary>
        /// Drops the cached tools and the order before the base dispose; with a null order, Updated
        /// does nothing, Draw returns early and ID reports "-2".
        /// </summary>
        public override void Dispose()
        {
            this.stopLossTool = null;
            this.linkedStopLossTool = null;
            this.takeProfitTool = null;
            this.order = null;
            base.Dispose();
        }
    }
}
