/*
 * Draws the limit-entry part of an order on a trading chart and handles mouse hit testing,
 * dragging, clicking and cursors for it. Draw converts the order price into a pixel row using the
 * chart's scale type, then lays out a row of adjoining rectangles (entry handle, cash item,
 * overnight mark, quantity, info, close button) and stores them in fields. GetCurrentSelection
 * hit-tests against those stored rectangles, so hit results always reflect the most recent Draw. A
 * drag of the limit parts goes through CheckMinDistanceForStartMoving, then ProcessNewPosition,
 * which updates m_LimitPriceAtMove and _entryPriceY, then ProcessMoveFinish, which sends the
 * rounded price to the host as a ModifyLimitPrice request. When the entry row is outside the clip
 * area, a compact tag pinned to the top or bottom edge is drawn instead, and other hit areas are
 * passed on to OrderChartTool.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AppHost;
using ChartStyles;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;

namespace Charting
{
    using AppContext2 = AppHost.AppContext2;
    using TradeOrder = OrderTypes.ProtectiveOrder;
    using OrderBase = OrderTypes.PositionBase;
    using FXOrder = OrderTypes.PositionBase;
    using PositionItem = OrderTypes.Position2;
    using TradeItem = OrderTypes.PositionBase;
    using TextFormats = Localization.TextFormats;
    using StringFormats = Localization.TextFormats;
    internal partial class TradingOrderLine : OrderChartTool
    {
        /// <summary>
        /// get limit price of the parent order.
        /// </summary>
        public double CurrentPrice => ParentOrder.GetPrice();

        /// <summary>
        /// Create class instance.
        /// </summary>
        /// <param name="order">corresponding Order.</param>
        /// <param name="advancedChartPanelContext">advancedchartpanel context.</param>
        /// <param name="renderer">plotter.</param>
        public TradingOrderLine(TradeOrder order, ChartPanelContext advancedChartPanelContext, VisualTradingChartTool renderer)
            : base(order, advancedChartPanelContext, renderer)
        {
            // Every hit rectangle starts empty, so GetCurrentSelection matches none of them until
            // the first Draw lays them out.
            m_entryPriceRectangle = Rectangle.Empty;
            m_entryCashItemRectangle = Rectangle.Empty;
            m_OvernightRectangle = Rectangle.Empty;
            m_QuantityRectangle = Rectangle.Empty;
            m_InfoRectangle = Rectangle.Empty;
            m_CloseRectangle = Rectangle.Empty;

            // -1 is the "no price" marker throughout this class, the same value Draw and
            // ProcessNewPosition test PriceAtDragMove and PendingLimitPrice against.
            m_requestedLimitPrice = -1;
            m_LimitPriceAtMove = -1;
            // Localize replaces this with the translated text; until then LimitPriceText returns
            // an empty string while m_alertCannotMove is set.
            m_invalidPriceText = string.Empty;
        }

        #region Public Methods

        /// <summary>
        /// draws order in specific graphics object.
        /// </summary>
        /// <param name="gr">graphics object.</param>
        /// <param name="window">chart window.</param>
        /// <param name="param">draw parameters.</param>
        public override void Draw(Graphics gr, ChartWindow window, DrawParams param)
        {
            // When advanced trading orders are disabled or there is no order, nothing is drawn and
            // the stored rectangles keep their values from the previous Draw.
            if (!LastGraphicsSet.AreAdvancedTradingOrdersEnabled || m_Order == null)
                return;

            // graphRight holds the clip's left edge and graphLeft its right edge; the code below
            // uses them in that sense, for example the dotted line runs rightwards to graphLeft.
            var graphRight = (int)gr.ClipBounds.Left;
            var graphLeft = (int)gr.ClipBounds.Right;

            try
            {
                // ScreenPoints[0] holds the tool's anchor as (x, y); X is kept at least 9 px
                // inside the left clip edge, and compact mode always places it exactly 15 px in.
                var left = ScreenPoints[0][0];
                if (left < graphRight + 9)
                    left = graphRight + 9;
                if (LastGraphicsSet.IsCompact)
                    left = graphRight + 15;

                var top = ScreenPoints[0][1];
                // Leave early when the anchor is far out of range, for example a Y of 1e9 or
                // beyond produced by projecting an extreme price.
                if ((left < 0 && graphLeft < 0) ||
                    top >= 1e9 || top <= -1e9)
                    return;

                // During a drag the price is PriceAtDragMove shifted by the difference between the
                // parent order price and CurrentPrice; otherwise it is CurrentPrice.
                var price = PriceAtDragMove != -1
                    ? PriceAtDragMove - (ParentOrder.GetPrice() - CurrentPrice)
                    : CurrentPrice;
                // While the limit handle itself is being dragged, ProcessNewPosition owns
                // _entryPriceY, so it is not recomputed here and the handle follows the mouse.
                if (!m_isMovingLimit)
                {
                    // A null ScaleSettings is cast as 0; for the log and relative modes the price
                    // is passed through ToScale before PriceToValue turns it into a rounded pixel
                    // row.
                    switch ((DataMode)(window.ToolManager.Chart.ScaleSettings != null ? (int)window.ToolManager.Chart.ScaleSettings.ScaleType : 0))
                    {
                        case DataMode.Value:
                            _entryPriceY = (int)Math.Round(window.PriceArea.PriceToValue(price), 0);
                            break;
                        case DataMode.Log:
                            _entryPriceY =
                                (int)Math.Round(
                                    window.PriceArea.PriceToValue(window.ToolManager.Chart.ScaleSettings.LogScale.ToScale(price)),
                                    0);
                            break;
                        case DataMode.Para:
                            _entryPriceY =
                                (int)Math.Round(
                                    window.PriceArea.PriceToValue(window.ToolManager.Chart.ScaleSettings.RelativeScale.ToScale(price)),
                                    0);
                            break;
                    }
                }

                // The part counts as clipped when either the anchor or the entry row falls outside
                // the clip bounds; GetToolViewStyle reads this flag to pick the small-icon style.
                _isClippedByGraphArea = !gr.ClipBounds.Contains(left, top) || !gr.ClipBounds.Contains(left, _entryPriceY);

                var isLimitActivated = m_Order.IsActivatedLimit;
                // The base order part is drawn only while the limit is not activated; once
                // activated, only the limit row is shown.
                if (!isLimitActivated)
                    base.Draw(gr, window, param);

                // in case the limit order is not on screen draw only signature.
                int signY;
                bool isEntryPriceYComesOutOfTopBorder;
                // Clipped and not activated: a tag at the edge of the graph stands in for the
                // parts that are off screen.
                if (_isClippedByGraphArea && !isLimitActivated)
                {
                    var entryPriceYInGraphArea = gr.ClipBounds.Contains(left, _entryPriceY);
                    // Without m_showOnlyPrice the method continues only when the entry row itself
                    // is visible; with it, the tag is drawn either way.
                    if (!m_showOnlyPrice && !entryPriceYInGraphArea)
                        return;

                    // The tag row starts from the anchor Y, or from the entry row when only the
                    // price is shown.
                    signY = !m_showOnlyPrice ? top : _entryPriceY;
                    // The arrow direction is taken before signY is overwritten, so the arrow
                    // points up when the original row lay above the clip area.
                    isEntryPriceYComesOutOfTopBorder = signY < gr.ClipBounds.Top;
                    // The tag is pinned 28 px above the bottom (23 px height plus 5 margin) when
                    // the row is at or below the bottom; any other row, including one inside the
                    // clip, goes 3 px below the top.
                    signY = signY >= (int)gr.ClipBounds.Bottom
                        ? (int)(gr.ClipBounds.Bottom - 23 - 5)
                        : (int)(gr.ClipBounds.Top + 3);

                    // The tag shows the live limit price when only the price is shown, otherwise
                    // the parent order description.
                    var strInfo = m_showOnlyPrice
                        ? LimitPriceText
                        : DescriptionText();

                    // Width is a fixed 55 px for icon and type text, plus measured text, plus 10
                    // px padding; text measuring 40 px gives a 105 px tag. With only the price
                    // shown, the tag starts 41 px right of the anchor.
                    m_LimitOrderInfoRectangle = new Rectangle(
                        m_showOnlyPrice ? left + 41 : left,
                        signY,
                        55 + (int)gr.MeasureString(strInfo, TradingChartTool.OrderFont).Width + 10,
                        23);

                    // The order type code passed here depends on m_showOnlyPrice and is turned
                    // into text by OrderTypeText inside DrawOrderTag.
                    DrawOrderTag(gr, isEntryPriceYComesOutOfTopBorder, MovingState.IsFuturesStyle, m_LimitOrderInfoRectangle, m_showOnlyPrice ? 10030 : 10033, strInfo);

                    // Entry row is off screen: draw an elbow connector from the order cash
                    // rectangle to the tag's vertical middle, then clear the hit rectangles and
                    // stop.
                    if (!entryPriceYInGraphArea)
                    {
                        // For isBuyOrder the connector starts at the top of the cash rectangle,
                        // otherwise at its bottom.
                        var isBuyOrder = m_Order.GetSide() == 10000;
                        gr.DrawLines(TradingChartTool.ConnectionLinePen, new[]
                        {
                            new Point(m_OrderCashRectangle.Left + 5, isBuyOrder ? m_OrderCashRectangle.Top : m_OrderCashRectangle.Bottom),
                            new Point(m_OrderCashRectangle.Left + 5, m_LimitOrderInfoRectangle.Top + m_LimitOrderInfoRectangle.Height / 2),
                            new Point(m_LimitOrderInfoRectangle.Left, m_LimitOrderInfoRectangle.Top + m_LimitOrderInfoRectangle.Height / 2)
                        });
                        // Clearing every rectangle, including the order's own parts, keeps
                        // GetCurrentSelection from matching parts that were not drawn this frame.
                        m_OrderRectangle = m_OrderCashRectangle = m_OrderQuantityRectangle = m_OrderSymbolRectangle = m_OrderInfoRectangle = m_SlRectangle = m_TpRectangle = m_entryPriceRectangle = m_entryCashItemRectangle = m_OvernightRectangle = m_QuantityRectangle = m_InfoRectangle = Rectangle.Empty;
                        return;
                    }
                }
                else
                {
                    // On the normal path no tag is drawn, so its hit rectangle is cleared and
                    // cannot catch clicks.
                    m_LimitOrderInfoRectangle = Rectangle.Empty;
                }

                // draw entry price.
                var x = (m_showOnlyPrice ? m_OrderRectangle.X : left) + 41;
                // The entry handle is 11×24 and centred vertically on _entryPriceY; its X is 41 px
                // right of the anchor, or of m_OrderRectangle.X when only the price is shown.
                m_entryPriceRectangle = new Rectangle(x, _entryPriceY - 12, 11, 24);
                // Each following rectangle begins at the previous one's Right, keeping the row
                // contiguous; the 23 px cash item is moved down 1 px so it sits centred against
                // the 24 px handle.
                m_entryCashItemRectangle = new Rectangle(m_entryPriceRectangle.Right, m_entryPriceRectangle.Y + 1, 55, 23);

                // Width 0 when IsAllowOTHTrading is false or null, which removes the mark from the
                // layout and from hit testing, because Contains never matches a zero-width
                // rectangle.
                m_OvernightRectangle = new Rectangle(m_entryCashItemRectangle.Right, m_entryCashItemRectangle.Top, IsAllowOTHTrading.GetValueOrDefault(false) ? 23 : 0, 23);

                Image orderImage = null, overnightImage = null, closeImage = null;
                SolidBrush bgBrush = null; Brush fontBrush = null;
                Pen connectionLinesPen = null, separatorPen = null;
                // The returned style depends on _isClippedByGraphArea, so that flag must be set
                // before this call.
                GetToolViewStyle(out bgBrush, out fontBrush, out connectionLinesPen, out separatorPen, out orderImage, out overnightImage, out closeImage);

                // DrawCloseButton is given the entry handle rectangle and the style's brush and
                // pen.
                DrawCloseButton(gr, bgBrush, separatorPen, m_entryPriceRectangle);

                gr.FillRectangle(bgBrush, m_entryCashItemRectangle);
                // Separators are drawn at Right - 1 so they stay inside the rectangle instead of
                // on the next part's first column.
                gr.DrawLine(separatorPen, m_entryCashItemRectangle.Right - 1, m_entryCashItemRectangle.Top,
                    m_entryCashItemRectangle.Right - 1, m_entryCashItemRectangle.Bottom - 1);

                // draw icon.
                gr.DrawImageUnscaledAndClipped(orderImage,
                    new Rectangle(App.Runtime.ThemeManager.CenterImageOrigin(new Rectangle(m_entryCashItemRectangle.Location, new Size(20, m_entryCashItemRectangle.Height)), orderImage.Size), orderImage.Size));
                // The icon takes the first 20 px of the cash item, and "LMT" is centred in the
                // remaining width.
                gr.DrawString("LMT", TradingChartTool.OrderFont, fontBrush, new Rectangle(m_entryCashItemRectangle.X + 20, m_entryCashItemRectangle.Y, m_entryCashItemRectangle.Width - 20, m_entryCashItemRectangle.Height), StringFormats.CenterCenter);

                // draw overnight mark.
                if (m_OvernightRectangle.Width > 0)
                {
                    gr.FillRectangle(bgBrush, m_OvernightRectangle);
                    gr.DrawImage(overnightImage, App.Runtime.ThemeManager.CenterImageRect(m_OvernightRectangle, overnightImage.Size));
                    gr.DrawLine(separatorPen, m_OvernightRectangle.Right - 1, m_OvernightRectangle.Top,
                        m_OvernightRectangle.Right - 1, m_OvernightRectangle.Bottom - 1);
                }

                // While not activated, an elbow connector links the order (cash box or tag) to the
                // left edge of the entry handle at its middle.
                if (!isLimitActivated)
                {
                    // draw line from limit arrow to the order.
                    x = (m_showOnlyPrice ? m_OrderCashRectangle.Left + 5 : left + 10);
                    var numY = m_showOnlyPrice ? m_OrderCashRectangle.Bottom : m_LimitOrderInfoRectangle.Bottom;
                    var numY1 = m_showOnlyPrice ? m_OrderCashRectangle.Top : m_LimitOrderInfoRectangle.Top;
                    // The connector starts on the edge facing the handle: the bottom when the
                    // order cash box is above the handle, otherwise the top.
                    var numY2 = m_OrderCashRectangle.Top < m_entryPriceRectangle.Top ? numY : numY1;

                    gr.DrawLines(
                        TradingChartTool.ConnectionLinePen,
                        new[]
                        {
                            new Point(x, numY2),
                            new Point(x, m_entryPriceRectangle.Top + m_entryPriceRectangle.Height / 2),
                            new Point(
                                m_entryPriceRectangle.Left,
                                m_entryPriceRectangle.Top + m_entryPriceRectangle.Height / 2)
                        });
                }

                // Collapsed is toggled by clicking the cash item in ProcessClick; when collapsed,
                // quantity, info, close button and SL/TP handles are skipped.
                if (!Collapsed)
                {
                    var isFXOrder = Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
                    // With quantity in lots the raw order quantity is shown; otherwise it is
                    // multiplied by the instrument LotSize, so 2 with LotSize 100000 gives 200000.
                    var quantity = isFXOrder
                        ? m_Order.GetQuantity()
                        : m_Order.GetQuantity() * m_Order.GetInstrument().LotSize;
                    var qStr = AccountMetrics.FormatOrderSize(m_Order.Instrument, quantity, isFXOrder,
                        m_Order.TradingCurrency);

                    // draw quantity.
                    x = m_OvernightRectangle.Right;
                    var y = m_OvernightRectangle.Top;
                    // Quantity width is the measured text plus 10 px, and the height matches the
                    // overnight mark so the row stays level.
                    m_QuantityRectangle = new Rectangle(x, y, (int)gr.MeasureString(qStr, TradingChartTool.OrderFont).Width + 10, m_OvernightRectangle.Height);
                    gr.FillRectangle(bgBrush, m_QuantityRectangle);
                    gr.DrawLine(separatorPen, m_QuantityRectangle.Right - 1, m_QuantityRectangle.Top,
                        m_QuantityRectangle.Right - 1, m_QuantityRectangle.Bottom - 1);
                    gr.DrawString(qStr, TradingChartTool.OrderFont, fontBrush, m_QuantityRectangle, StringFormats.CenterCenter);

                    // draw info.
                    var strInfo = LimitPriceText;
                    x = m_QuantityRectangle.Right;
                    y = m_QuantityRectangle.Top;
                    m_InfoRectangle = new Rectangle(x, y, (int)gr.MeasureString(strInfo, TradingChartTool.OrderFont).Width + 10, m_QuantityRectangle.Height);
                    gr.FillRectangle(bgBrush, m_InfoRectangle);
                    gr.DrawLine(separatorPen, m_InfoRectangle.Right - 1, m_InfoRectangle.Top,
                        m_InfoRectangle.Right - 1, m_InfoRectangle.Bottom - 1);
                    gr.DrawString(strInfo, TradingChartTool.OrderFont, fontBrush, m_InfoRectangle, StringFormats.CenterCenter);

                    // The close button is drawn only when performance mode is off, cancelling or
                    // closing is allowed, read-only mode is off and the limit is activated;
                    // otherwise it is emptied for hit testing.
                    if (!param.Settings.Performance.Enabled && (AllowCancelOrder || AllowClosePosition) && !Utils.IsReadOnlyMode && isLimitActivated)
                    {
                        // draw close button.
                        m_CloseRectangle = m_InfoRectangle;
                        // The button is a square of the info height, 1 px taller and raised 1 px,
                        // placed right after the info part.
                        m_CloseRectangle.Width = m_CloseRectangle.Height;
                        m_CloseRectangle.Height += 1;
                        m_CloseRectangle.Y -= 1;
                        m_CloseRectangle.X = m_InfoRectangle.Right;
                        ThemeManager.DrawButtonFrame(gr, bgBrush, null, m_CloseRectangle, null,
                            AdvancedButtonGroupLocation.Last, true, 7);
                        gr.DrawImageUnscaled(closeImage, App.Runtime.ThemeManager.CenterImageOrigin(m_CloseRectangle, closeImage.Size));
                    }
                    else
                    {
                        m_CloseRectangle = Rectangle.Empty;
                    }

                    // An SL handle is offered only when the order has no SL yet and it may be
                    // modified; DrawSltpLevel fills the handle price and rectangle through ref,
                    // otherwise they reset to empty and -1.
                    if (!m_Order.HasSL && CanModifyStopLoss && (!param.Settings.Performance.Enabled))
                    {
                        DrawSltpLevel(gr, true, window.IsPlotEnabled, ref m_SlHandlePrice, ref m_SlRectangle, m_entryCashItemRectangle);
                    }
                    else
                    {
                        m_SlRectangle = Rectangle.Empty;
                        m_SlHandlePrice = -1;
                    }
                    // Same rule for the take-profit handle, using the TP fields.
                    if (!m_Order.HasTP && CanModifyTakeProfit && (!param.Settings.Performance.Enabled))
                    {
                        DrawSltpLevel(gr, false, window.IsPlotEnabled, ref m_TpHandlePrice, ref m_TpRectangle, m_entryCashItemRectangle);
                    }
                    else
                    {
                        m_TpRectangle = Rectangle.Empty;
                        m_TpHandlePrice = -1;
                    }
                }
                else
                {
                    // The collapsed parts get zero width, so the dotted line below starts right
                    // after the overnight mark.
                    m_QuantityRectangle = Rectangle.Empty;
                    m_InfoRectangle = Rectangle.Empty;
                    m_CloseRectangle = Rectangle.Empty;
                }

                // draw dotted line.
                x = m_entryPriceRectangle.Left + m_entryPriceRectangle.Width + m_entryCashItemRectangle.Width +
                    m_OvernightRectangle.Width + m_InfoRectangle.Width + m_QuantityRectangle.Width + m_CloseRectangle.Width;
                // The dotted line runs from the end of the row to the right edge, and is skipped
                // when the row ends within 3 px of that edge or beyond it.
                var resultMessageConnectionLinesOutOfBorder = x > graphLeft - 3;
                // The line sits at the vertical middle of the cash item, e.g. Top 88 and Height 23
                // give row 99.
                var y1 = m_entryCashItemRectangle.Top + m_entryCashItemRectangle.Height / 2;
                if (!resultMessageConnectionLinesOutOfBorder)
                    gr.DrawLine(connectionLinesPen, x, y1, graphLeft, y1);
                // During a drag a second line runs from 13 px left of the anchor to X 0, marking
                // the dragged level across the left side.
                if (PriceAtDragMove != -1)
                    gr.DrawLine(connectionLinesPen, left - 8 - 5, y1, 0, y1);

                // add price label.
                if (!Collapsed || m_isMovingLimit || Hovered)
                {
                    // The label brush is chosen from the order side, and is replaced by the moving
                    // brush while the limit is being dragged.
                    var labelBrush = m_Order.GetSide() == 10000 ? TradingChartTool.BuyLabelBrush : TradingChartTool.SellLabelBrush;
                    if (m_isMovingLimit)
                        labelBrush = TradingChartTool.MovingLabelBrush;

                    // The label price is the dragged price while moving, else PendingLimitPrice
                    // when it is not -1, else CurrentPrice.
                    var labelPrice = m_isMovingLimit
                        ? m_LimitPriceAtMove
                        : PendingLimitPrice != -1 ? PendingLimitPrice : CurrentPrice;
                    // Text is formatted from the real price before any scale transform, so the
                    // label reads the price while its position uses the scaled value.
                    var labelText = m_Order.Instrument.formatPrice(labelPrice, true);
                    switch ((DataMode)(window.ToolManager.Chart.ScaleSettings != null ? (int)window.ToolManager.Chart.ScaleSettings.ScaleType : 0))
                    {
                        case DataMode.Log:
                            labelPrice = window.ToolManager.Chart.ScaleSettings.LogScale.ToScale(labelPrice);
                            break;
                        case DataMode.Para:
                            labelPrice = window.ToolManager.Chart.ScaleSettings.RelativeScale.ToScale(labelPrice);
                            break;
                    }
                    // The label is only queued on param.Labels; the chart draws it later together
                    // with other price labels.
                    param.Labels.Add(new ChartDrawItem(MarkerKind.PriceLabel, labelPrice, labelBrush, labelText, null, null, null, -1));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// get portion of graphics coordinate to hit test it.
        /// </summary>
        /// <param name="x">X pos.</param>
        /// <param name="y">Y pos.</param>
        /// <returns>portion of graphics coordinate.</returns>
        protected override HitArea GetCurrentSelection(int x, int y)
        {
            // The base result is taken first and then replaced by any limit part under the point;
            // the checks run in order, so the first match wins, and the cash item and overnight
            // mark share one hit area.
            var result = base.GetCurrentSelection(x, y);
            if (m_entryCashItemRectangle.Contains(x, y) || m_OvernightRectangle.Contains(x, y))
                result = HitArea.LimitCashRectangle;
            else if (m_InfoRectangle.Contains(x, y))
                result = HitArea.LimitInfoRectangle;
            else if (m_QuantityRectangle.Contains(x, y))
                result = HitArea.LimitQuantityRectangle;
            else if (m_entryPriceRectangle.Contains(x, y))
                result = HitArea.LimitEntryPriceRectangle;
            else if (m_LimitOrderInfoRectangle.Contains(x, y))
                result = HitArea.LimitOrderInfoLabelLinkRectangle;
            else if (m_CloseRectangle.Contains(x, y))
                result = HitArea.CloseButton;

            // A hit on the plain entry order is reported as the limit variant, which GetCursor
            // handles like the other draggable parts.
            if (result == HitArea.EntryOrder)
                result = HitArea.EntryLimitOrder;

            return result;
        }

        /// <summary>
        /// move order at this chart window.
        /// </summary>
        /// <param name="window">chart window.</param>
        /// <param name="x">X param.</param>
        /// <param name="y">Y param.</param>
        /// <param name="cashItemSeries">series of the chart.</param>
        public override void ProcessNewPosition(ChartWindow window, int x, int y,
            ChartSeries2 cashItemSeries = null)
        {
            // Only a drag that began on the entry handle, cash item or info is handled here; every
            // other part goes to the base class.
            var plotterPortionEnum = MovingState.CurrentStart;
            if (plotterPortionEnum == HitArea.LimitEntryPriceRectangle || plotterPortionEnum == HitArea.LimitCashRectangle || plotterPortionEnum == HitArea.LimitInfoRectangle)
            {
                m_isMovingLimit = true;
                // The invalid-move alert is cleared on each move, so an earlier alert does not
                // block a later position.
                m_alertCannotMove = false;
                var price = 0.0;
                // The scale mode here comes from the series settings, and a missing series or
                // settings gives the value 0 instead.
                var y3 = (DataMode)(cashItemSeries?.Settings != null
                    ? (int)cashItemSeries.Settings.ScaleType
                    : 0);
                switch (y3)
                {
                    case DataMode.Value:
                        // PriceToPixel turns the mouse row into a value-space price; log and
                        // relative modes convert it back with FromScale, and price stays 0.0 when
                        // no case applies.
                        price = window.PriceArea.PriceToPixel(y);
                        break;
                    case DataMode.Log:
                        if (cashItemSeries?.Settings != null)
                            price = cashItemSeries.Settings.LogScale.FromScale(window.PriceArea.PriceToPixel(y));
                        break;
                    case DataMode.Para:
                        if (cashItemSeries?.Settings != null)
                            price = cashItemSeries.Settings.RelativeScale.FromScale(window.PriceArea.PriceToPixel(y));
                        break;
                }

                // Without AllowModify the limit is still flagged as moving, but neither the stored
                // price nor the handle row change.
                if (AllowModify)
                {
                    m_LimitPriceAtMove = price;
                    // The raw mouse row is then replaced by the row of the computed price; this
                    // switch reads the chart's ScaleSettings while y3 came from the series
                    // settings.
                    _entryPriceY = y;

                    switch (y3)
                    {
                        case DataMode.Value:
                            _entryPriceY = (int)Math.Round(window.PriceArea.PriceToValue(m_LimitPriceAtMove), 0);
                            break;

                        case DataMode.Log:
                            _entryPriceY = (int)Math.Round(
                                window.PriceArea.PriceToValue(
                                    window.ToolManager.Chart.ScaleSettings.LogScale.ToScale(m_LimitPriceAtMove)), 0);
                            break;

                        case DataMode.Para:
                            _entryPriceY = (int)Math.Round(
                                window.PriceArea.PriceToValue(
                                    window.ToolManager.Chart.ScaleSettings.RelativeScale.ToScale(m_LimitPriceAtMove)), 0);
                            break;
                    }
                }

                // Bracket SL and TP tools follow the same mouse row through UpdateStopLossTools
                // and UpdateTakeProfitTool, each only when allowed to be modified.
                if (m_Order.HasBracketOrders())
                {
                    if (CanModifyStopLoss)
                    {
                        UpdateStopLossTools(m_StopLossTool, m_TrailingStopTool, window, y, cashItemSeries, y3);
                    }
                    if (CanModifyTakeProfit)
                    {
                        UpdateTakeProfitTool(m_TakeProfitTool, window, y, cashItemSeries, y3);
                        return;
                    }
                }
                // Both paths return here, so the base move logic never runs for a limit drag.
                return;
            }
            // For other parts the base moves the order first; the limit price is then rederived
            // from PriceAtDragMove, snapped to the instrument's point size, and turned into a
            // pixel row.
            base.ProcessNewPosition(window, x, y, cashItemSeries);

            m_LimitPriceAtMove = PriceAtDragMove != -1 ? PriceAtDragMove - (ParentOrder.GetPrice() - CurrentPrice) : CurrentPrice;
            m_LimitPriceAtMove = (double)m_Order.Instrument.RoundPriceToNearestPointSize(m_LimitPriceAtMove);

            switch ((DataMode)(window.ToolManager.Chart.ScaleSettings != null
                ? (int)window.ToolManager.Chart.ScaleSettings.ScaleType
                : 0))
            {
                case DataMode.Value:
                    _entryPriceY = (int)Math.Round(window.PriceArea.PriceToValue(m_LimitPriceAtMove), 0);
                    break;

                case DataMode.Log:
                    _entryPriceY = (int)Math.Round(
                        window.PriceArea.PriceToValue(
                            window.ToolManager.Chart.ScaleSettings.LogScale.ToScale(m_LimitPriceAtMove)), 0);
                    break;

                case DataMode.Para:
                    _entryPriceY = (int)Math.Round(
                        window.PriceArea.PriceToValue(
                            window.ToolManager.Chart.ScaleSettings.RelativeScale.ToScale(m_LimitPriceAtMove)), 0);
                    break;
            }
        }

        /// <summary>
        /// process move finish..
        /// </summary>
        public override void ProcessMoveFinish()
        {
            try
            {
                // Finishing a limit drag sends a modify request; any other part is finished by the
                // base class.
                var plotterPortionEnum = MovingState.CurrentStart;
                if (plotterPortionEnum == HitArea.LimitEntryPriceRectangle || plotterPortionEnum == HitArea.LimitCashRectangle || plotterPortionEnum == HitArea.LimitInfoRectangle)
                {
                    var callback = new UpdateCallback(ResetMoveState);
                    // When the move was flagged invalid, the drag state is cleared and refreshed
                    // and no request is sent.
                    if (m_alertCannotMove)
                    {
                        MovingState.IsMoving = false;
                        m_isResetMouse = false;
                        m_isMoveStarted = false;
                        m_isMovingLimit = false;
                        CancelMoveAndRefresh();
                        ResetMouse();
                        return;
                    }

                    if (m_Order != null)
                    {
                        // roundPrice is applied when the instrument exists; otherwise the dragged
                        // price is sent unrounded.
                        var num = m_Order.Instrument != null
                            ? m_Order.Instrument.roundPrice(m_LimitPriceAtMove)
                            : m_LimitPriceAtMove;

                        var cancelCallback = new UpdateCallback(CancelMoveAndRefresh);

                        // The requested price is stored before the host call; the host gets
                        // CancelMoveAndRefresh for cancel and ResetMoveState for completion.
                        m_requestedLimitPrice = num;
                        ((IVisualTradingHost)context).VisualTrading(m_Order, VisualTradingAction.ModifyLimitPrice,
                            new TradingContext { NewPrice = num, OnCancel = cancelCallback, OnComplete = callback });
                    }
                }
                else
                {
                    // Dragging any part other than the limit handle is finished by the base class.
                    base.ProcessMoveFinish();
                }
            }
            catch
            {
                // Any exception while finishing clears the tool prices and stops the moving state,
                // so the drag does not stay active.
                ClearToolPrices();
                MovingState.IsMoving = false;
            }
        }

        /// <summary>
        /// get cursor by side.
        /// </summary>
        /// <param name="e">side.</param>
        /// <returns>cursor.</returns>
        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            // During a drag the starting part decides the cursor; when none is set, the part under
            // the mouse-down is used.
            var current = (MovingState.CurrentStart == HitArea.None
                ? MovingState.MouseDownOverPortion
                : MovingState.CurrentStart);
            switch (current)
            {
                case HitArea.Order:
                case HitArea.EntryLimitOrder:
                case HitArea.EntryOrder:
                case HitArea.LimitEntryPriceRectangle:
                case HitArea.LimitCashRectangle:
                case HitArea.LimitInfoRectangle:
                    // Draggable parts show an open hand, or a closed hand while moving, and no
                    // cursor when the order cannot be modified.
                    if (!AllowModify)
                        return null;
                    return !MovingState.IsMoving ? TradingChartTool.OpenHandCursor : TradingChartTool.ClosedHandCursor;

                case HitArea.LimitQuantityRectangle:
                    if (!AllowModify)
                        return null;

                    // The quantity part uses the cursor provided by the base class, under the same
                    // AllowModify rule.
                    return QuantityCursor;

                case HitArea.LimitSLOrderInfoLabelLinkRectangle:
                    if (!CanModifyStopLoss)
                        return null;
                    // SL and TP labels show the no-entry cursor while the invalid-move alert is
                    // set.
                    if (!m_alertCannotMove)
                        return !MovingState.IsMoving ? TradingChartTool.OpenHandCursor : TradingChartTool.ClosedHandCursor;

                    return Cursors.No;

                case HitArea.LimitTPOrderInfoLabelLinkRectangle:
                    if (!CanModifyTakeProfit)
                        return null;
                    if (!m_alertCannotMove)
                        return !MovingState.IsMoving ? TradingChartTool.OpenHandCursor : TradingChartTool.ClosedHandCursor;
                    return Cursors.No;
            }

            return null;
        }

        /// <summary>
        /// reset cursor and entry price pos.
        /// </summary>
        protected override void ResetMouse()
        {
            base.ResetMouse();
            // -1 marks the entry row as unset; Draw recomputes it on the next paint, since the
            // limit is no longer being moved.
            _entryPriceY = -1;
        }

        /// <summary>
        /// process click for a part of graphics.
        /// </summary>
        public override void ProcessClick()
        {
            // A click counts only when press and release landed on the same part; ResetMouse runs
            // at the end either way.
            if (MovingState.CurrentStart == MovingState.MouseDownOverPortion)
            {
                switch (MovingState.CurrentStart)
                {
                    case HitArea.LimitOrderInfoLabelLinkRectangle:
                        {
                            // Clicking the edge tag asks the host to set the limit to CurrentPrice
                            // when only the price is shown, otherwise to the parent order price.
                            var context = new TradingContext
                            {
                                NewPrice = m_showOnlyPrice
                                    ? CurrentPrice
                                    : ParentOrder.GetPrice()
                            };
                            ((IVisualTradingHost)context).VisualTrading(m_Order, VisualTradingAction.SetLimitPrice, context);
                            ResetMouse();
                            break;
                        }

                    case HitArea.LimitCashRectangle:
                        // Clicking the cash item only toggles the collapsed layout that Draw
                        // reads; no request is sent.
                        Collapsed = !Collapsed;
                        break;

                    default:
                        base.ProcessClick();
                        break;
                }
            }
            ResetMouse();
        }

        /// <summary>
        /// get description info text.
        /// </summary>
        /// <returns>description text.</returns>
        public override string DescriptionText()
        {
            // The dragged price is used only while the limit is moving and PriceAtDragMove is set;
            // the value is snapped to the point size before formatting.
            var price = (double)m_Order.Instrument.RoundPriceToNearestPointSize(
                m_isMovingLimit && PriceAtDragMove != -1
                    ? PriceAtDragMove
                    : ParentOrder.GetPrice());
            return m_Order.GetInstrument().formatPrice(price, true);
        }

        /// <summary>
        /// checks whether the limit part has been moved far enough to start moving.
        /// </summary>
        /// <param name="x">X axis pos.</param>
        /// <param name="y">Y axis pos.</param>
        /// <returns>if we can start moving.</returns>
        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            var plotterPortionEnum = MovingState.CurrentStart;
            if (!Utils.IsReadOnlyMode &&
                (plotterPortionEnum == HitArea.LimitEntryPriceRectangle || plotterPortionEnum == HitArea.LimitCashRectangle || plotterPortionEnum == HitArea.LimitInfoRectangle) &&
                AllowModify)
            {
                // Only vertical travel counts: with StartY 100, y 96 and a minimum of 5, the
                // distance 4 does not start the move yet.
                return Math.Abs(MovingState.StartY - y) >= MinDistanceForStartMoving;
            }
            return base.CheckMinDistanceForStartMoving(x, y);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Gives the base class the quantity rectangle laid out by this part's Draw.
        /// </summary>
        protected override Rectangle QantityRect => m_QuantityRectangle;

        protected override void GetToolViewStyle(out SolidBrush backgroundBrush, out Brush foregroundBrush, out Pen connectionLinesPen, out Pen separatorPen, out Image orderImage, out Image overnightImage,
            out Image closeOrderImage)
        {
            var isFuturesToolStyle = MovingState.IsFuturesStyle;
            // When clipped, small icons, fixed tag brushes and black text are used; otherwise the
            // base style applies.
            if (_isClippedByGraphArea)
            {
                backgroundBrush = isFuturesToolStyle
                    ? TradingChartTool.FuturesStyleBrush
                    : TradingChartTool.CfdStyleBrush;
                separatorPen = TradingChartTool.LightGrayPen;

                orderImage = TradingChartTool.OrderImageSmall;
                overnightImage = TradingChartTool.OvernightImageSmall;
                closeOrderImage = TradingChartTool.CloseOrderImageSmall;
                var isBuyOrder = m_Order.GetSide() == 10000;
                // Connection lines take the long or short pen by side, and the light pen while the
                // limit is being dragged.
                connectionLinesPen = isBuyOrder ? LastGraphicsSet.LongOrderLinePen : LastGraphicsSet.ShortOrderLinePen;
                if (m_isMovingLimit)
                {
                    connectionLinesPen = TradingChartTool.LightConnectionPen;
                }

                foregroundBrush = Brushes.Black;
            }
            else
            {
                base.GetToolViewStyle(out backgroundBrush, out foregroundBrush, out connectionLinesPen, out separatorPen,
                    out orderImage, out overnightImage, out closeOrderImage);
            }
        }

        /// <summary>
        /// Draws the order tag with its arrow.
        /// </summary>
        /// <param name="gr">Graphic to be drawn on.</param>
        /// <param name="isTop">Indicates whether the arrow should be drawn at the top or the bottom.</param>
        /// <param name="hoverOrSelected">Selects the background brush of the tag.</param>
        /// <param name="linkRectangle">The rectangle of the infobox being drawn on the graph element.</param>
        /// <param name="orderType">Type of the order.</param>
        /// <param name="infoStr">The information string to be displayed in the infobox.</param>
        public static void DrawOrderTag(Graphics gr, bool isTop, bool hoverOrSelected, Rectangle linkRectangle, int orderType, string infoStr)
        {
            // Draw passes MovingState.IsFuturesStyle as hoverOrSelected, so the tag brush follows
            // the futures style flag.
            Brush backBrush = hoverOrSelected
                ? TradingChartTool.FuturesStyleBrush
                : TradingChartTool.CfdStyleBrush;

            // The frame is drawn as the first item of a button group, using the same radius value
            // as the close button.
            ThemeManager.DrawButtonFrame(gr, backBrush, null, linkRectangle, null,
                AdvancedButtonGroupLocation.First, true, 7);

            gr.DrawImageUnscaledAndClipped(
                TradingChartTool.OrderImageSmall,
                new Rectangle(
                    App.Runtime.ThemeManager.CenterImageOrigin(
                        new Rectangle(
                            linkRectangle.Location,
                            new Size(20, linkRectangle.Height)),
                        TradingChartTool.OrderImageSmall.Size),
                TradingChartTool.OrderImageSmall.Size));

            // The tag has fixed columns: icon in the first 20 px, type text in the next 32, and
            // the info string from 52 px to the right edge.
            gr.DrawString(OrderTypeText(orderType), TradingChartTool.OrderFont,
                Brushes.Black,
                new Rectangle(linkRectangle.X + 20, linkRectangle.Y,
                    32, linkRectangle.Height),
                StringFormats.CenterCenter);

            gr.DrawString(infoStr, TradingChartTool.OrderFont,
                Brushes.Black,
                new Rectangle(linkRectangle.X + 52, linkRectangle.Y,
                    linkRectangle.Width - 52, linkRectangle.Height),
                StringFormats.CenterCenter);

            // A 10 px wide, 5 px tall triangle is centred horizontally; it points up from 1 px
            // below the top edge when isTop, otherwise down from the bottom edge.
            var arrowTopX = linkRectangle.X + linkRectangle.Width / 2;
            var arrowTopY = isTop ? linkRectangle.Top + 1 : linkRectangle.Bottom;
            gr.FillPolygon(backBrush, new[]
            {
                new Point(arrowTopX - 5, arrowTopY),
                new Point(arrowTopX + 5, arrowTopY),
                new Point(arrowTopX, isTop ? arrowTopY - 5 : arrowTopY + 5 )
            });
        }

        #endregion

        private string LimitPriceText
        {
            get
            {
                // While the invalid-move alert is set, the info part and the edge tag show the
                // localized invalid-price text in place of a number.
                if (m_alertCannotMove)
                    return m_invalidPriceText;

                // The dragged price is shown while moving, else CurrentPrice, in both cases
                // snapped to the point size and then formatted.
                var num =
                    (double)m_Order.Instrument.RoundPriceToNearestPointSize(
                        m_isMovingLimit
                            ? m_LimitPriceAtMove
                            : CurrentPrice);
                return m_Order.GetInstrument().formatPrice(num, true);
            }
        }

        /// <summary>
        /// initilize string constants.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            // Runs after the base localization and fills the text that LimitPriceText returns when
            // the invalid-move alert is set.
            m_invalidPriceText = Localization2.Translate("chart.visualTrading.Invalid price");
        }

        #region Fields

        /// <summary>
        /// Pixel row of the entry line; -1 after ResetMouse, set by Draw, or by ProcessNewPosition
        /// during a limit drag.
        /// </summary>
        protected internal int _entryPriceY;
        /// <summary>
        /// Set in each Draw and read by GetToolViewStyle, so the style always matches the current
        /// frame's clipping.
        /// </summary>
        protected internal bool _isClippedByGraphArea;
        /// <summary>
        /// Blocks the modify request in ProcessMoveFinish and switches cursors and LimitPriceText
        /// to their invalid forms; ProcessNewPosition clears it on each move.
        /// </summary>
        protected internal bool m_alertCannotMove;
        protected internal Rectangle m_CloseRectangle;
        protected internal Rectangle m_entryCashItemRectangle;
        protected internal Rectangle m_entryPriceRectangle;
        protected internal Rectangle m_InfoRectangle;
        protected internal string m_invalidPriceText;
        protected internal bool m_isMoveStarted;
        /// <summary>
        /// True while the limit handle is being dragged; it stops Draw from recomputing the row and
        /// selects the dragged price for text and labels.
        /// </summary>
        protected internal bool m_isMovingLimit;
        protected internal bool m_isResetMouse;
        /// <summary>
        /// Hit rectangle of the edge tag; empty whenever the tag is not drawn.
        /// </summary>
        protected internal Rectangle m_LimitOrderInfoRectangle;
        /// <summary>
        /// Price the limit would move to; -1 before any drag, read by labels and by
        /// ProcessMoveFinish.
        /// </summary>
        protected internal double m_LimitPriceAtMove;
        protected internal Rectangle m_OvernightRectangle;
        protected internal Rectangle m_QuantityRectangle;
        /// <summary>
        /// Last price sent to the host in a modify request; -1 until the first one.
        /// </summary>
        protected internal double m_requestedLimitPrice;
        /// <summary>
        /// Selects the price-only layout for the tag, its X offsets and the price sent on a tag
        /// click.
        /// </summary>
        protected internal bool m_showOnlyPrice;
        /// <summary>
        /// SL handle price filled by DrawSltpLevel; -1 when no handle is shown.
        /// </summary>
        protected internal double m_SlHandlePrice;
        protected internal Rectangle m_SlRectangle;
        protected internal SlTpOrderTool m_StopLossTool;
        protected internal SlTpOrderTool m_TakeProfitTool;
        /// <summary>
        /// TP handle price filled by DrawSltpLevel; -1 when no handle is shown.
        /// </summary>
        protected internal double m_TpHandlePrice;
        protected internal Rectangle m_TpRectangle;
        protected internal SlTpOrderTool m_TrailingStopTool;
        /// <summary>
        /// -1 means no pending price; the price label uses it otherwise.
        /// </summary>
        public int PendingLimitPrice { get; set; }
        /// <summary>
        /// -1 means no drag is in progress; any other value is used as the dragged price in Draw
        /// and DescriptionText.
        /// </summary>
        public int PriceAtDragMove { get; set; }

        #endregion

        #region Fields

        protected internal Rectangle m_OrderInfoRectangle;

        #endregion

        #region Fields

        protected internal Rectangle m_OrderSymbolRectangle;

        #endregion

        #region Fields

        protected internal Rectangle m_OrderQuantityRectangle;

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// The order cash box, whose left edge plus 5 px anchors the connector lines in Draw.
        /// </summary>
        protected internal Rectangle m_OrderCashRectangle;

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// The order box; its X is the base of the entry handle's position in the price-only
        /// layout.
        /// </summary>
        protected internal Rectangle m_OrderRectangle;

        #endregion

        #region Fields the code above uses

        /// <summary>
        /// Draw returns early when this is null; the other members read it without a null check.
        /// </summary>
        protected internal OrderTypes.PositionBase m_Order;

        #endregion
    }
}
