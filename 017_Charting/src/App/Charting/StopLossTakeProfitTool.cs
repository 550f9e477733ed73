using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Drawing;
using App.Tooltips;
using App.Trading.Core;
using App.Trading.Orders;
using App.Trading.Types;
using App.Trading.UI;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace App.Charting
{
    internal partial class StopLossTakeProfitTool : VisualTradingTool, System.IDisposable
    {
        /// <summary>
        /// Decides whether Draw shows the cancel button. An SLL tool needs an activated child order
        /// before it can be cancelled at all. With no child order but a parent present, the level
        /// lives on the parent, so the parent's modify permission counts as well as the child's
        /// cancel permission.
        /// </summary>
        protected virtual bool AllowCancelOrder
        {
            get
            {
                if (this.sltpType == SLTPOrder.SLL)
                {
                    if (this.sltpOrder == null || !((TradeItem)this.sltpOrder).IsActivatedLimit)
                    {
                        return false;
                    }
                }
                TradeOrder order = this.orderOrPosition as TradeOrder;
                // True when the level is stored on the parent rather than carried by its own child
                // order.
                bool flag = this.sltpOrder == null && this.orderOrPosition != null;
                bool flag2 = this.sltpType == SLTPOrder.SL & flag;
                // A locked stop loss for the parent's instrument and account refuses cancellation
                // of an attached SL, even when the parent could otherwise be modified.
                if (flag2 && TradingRules.IsStopLossLocked(((TradeItem)order).GetInstrument(), ((TradeItem)order).GetAccount()))
                {
                    return false;
                }
                return TradingRules.CanCancel(this.sltpOrder, false, false, false).Allowed || (flag && TradingRules.CanModify(order).Allowed);
            }
        }

        /// <summary>
        /// Decides whether the trailing-stop button is drawn. An SLL tool without an activated
        /// child never qualifies. Otherwise the code builds a throwaway modification request of
        /// order type 10034 for the parent's account, instrument and route and asks the trading
        /// rules whether it could be placed; the request is never sent.
        /// </summary>
        protected virtual bool AllowTS
        {
            get
            {
                if (this.sltpType == SLTPOrder.SLL)
                {
                    if (this.sltpOrder == null || !((TradeItem)this.sltpOrder).IsActivatedLimit)
                    {
                        return false;
                    }
                }
                OrderRequest creator = new OrderRequest(new List<Account>(new Account[] {
                        this.orderOrPosition.GetAccount()
                    }), this.orderOrPosition.GetInstrument(), 10034, this.orderOrPosition.Route);
                creator.SetModification(true);
                return TradingRules.CanPlace(creator).Allowed;
            }
        }

        /// <summary>
        /// Gates dragging (CheckMinDistanceForStartMoving, ProcessNewPosition) and the move cursor.
        /// The general modify check on the child, or on the parent when no child exists, must pass
        /// first. Then SL and SLL tools use the stop-loss rule for the parent and TP tools use the
        /// take-profit rule.
        /// </summary>
        protected virtual bool AllowModify
        {
            get
            {
                TradeOrder order = this.orderOrPosition as TradeOrder;
                bool flag = this.sltpOrder == null && order != null;
                bool flag2 = TradingRules.CanModify(this.sltpOrder).Allowed || (flag && TradingRules.CanModify(order).Allowed);
                if (!flag2)
                {
                    return false;
                }
                bool result;
                if (this.sltpType != SLTPOrder.SL && this.sltpType != SLTPOrder.SLL)
                {
                    result = TradingRules.CanModifyTakeProfit(this.orderOrPosition).Allowed;
                }
                else
                {
                    result = TradingRules.CanModifyStopLoss(this.orderOrPosition).Allowed;
                }
                return result;
            }
        }

        /// <summary>
        /// Controls the breakeven button, and only positions qualify. The conditions are chained
        /// with &amp;&amp;, so the first false one ends the check: the child must be an SL order,
        /// the FUNCTION_SLTP permission must be granted, the session must not be view-only, the
        /// child must be modifiable, and the instrument must support both order types 10073 and
        /// 10030.
        /// </summary>
        protected bool IsBreakevenAllowed
        {
            get
            {
                TradePosition position = this.orderOrPosition as TradePosition;
                return position != null && (!Utils.IsReadOnlyMode() && this.sltpOrder.IsSLOrder && TradingApp.Instance().Permissions.IsAllowed("FUNCTION_SLTP") && Utils.IsBreakevenSupported(position) && !TradingApp.Instance().GetSession().IsViewOnly() && TradingRules.CanModify(this.sltpOrder).Allowed && Utils.SupportsOrderTypes(((TradeItem)this.sltpOrder).GetInstrument(), new int[]
                {
                    10073,
                    10030
                }));
            }
        }

        /// <summary>
        /// Key used to find this tool among the renderer's tools. With no child order it is the
        /// parent ID plus the enum name, for example parent "123" with type SL gives "123-SL". With
        /// a child it is the child's ID alone, except that SLL still appends "-SLL", so an SLL key
        /// never equals a plain child-ID key.
        /// </summary>
        public override string ID
        {
            get
            {
                bool flag = this.sltpOrder == null;
                string result;
                if (flag)
                {
                    result = this.orderOrPosition.GetId() + "-" + this.sltpType.ToString();
                }
                else
                {
                    bool flag2 = this.sltpType == SLTPOrder.SLL;
                    if (flag2)
                    {
                        result = ((TradeItem)this.sltpOrder).GetId() + "-" + this.sltpType.ToString();
                    }
                    else
                    {
                        result = ((TradeItem)this.sltpOrder).GetId();
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The setter acts only on a real change. It mirrors the new state onto the parent's line
        /// tool and onto the linked stop-limit tool, so expanding or collapsing one of them expands
        /// or collapses the whole group.
        /// </summary>
        public override bool Collapsed
        {
            get
            {
                return this.collapsed;
            }
            set
            {
                bool flag = this.collapsed != value;
                if (flag)
                {
                    this.collapsed = value;
                    bool flag2 = this.orderOrPosition != null;
                    if (flag2)
                    {
                        // The parent's line tool is a ReadOnlyLine for a position, a
                        // VisualOrderLine for a parent order of type 10033, and an OrderLine for
                        // any other order.
                        TradePosition position = this.orderOrPosition as TradePosition;
                        bool flag3 = position != null;
                        if (flag3)
                        {
                            this.renderer.FindTool(((TradeItem)position).GetId(), typeof(ReadOnlyLine)).Collapsed = this.collapsed;
                        }
                        else
                        {
                            bool flag4 = ((TradeOrder)this.orderOrPosition).GetOrderType() == 10033;
                            if (flag4)
                            {
                                this.renderer.FindTool(this.orderOrPosition.GetId(), typeof(VisualOrderLine)).Collapsed = this.collapsed;
                            }
                            else
                            {
                                this.renderer.FindTool(this.orderOrPosition.GetId(), typeof(OrderLine)).Collapsed = this.collapsed;
                            }
                        }
                    }
                    bool flag5 = this.stopLimitTool != null;
                    if (flag5)
                    {
                        this.stopLimitTool.Collapsed = this.collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Hover is forwarded to the linked stop-limit tool so the stop and its limit highlight
        /// together.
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
                bool flag = this.stopLimitTool != null;
                if (flag)
                {
                    this.stopLimitTool.Hovered = value;
                }
            }
        }

        /// <summary>
        /// Entry price of the parent. The two branches differ only in the cast used: TradeOrder
        /// when the parent is an order, TradePosition otherwise.
        /// </summary>
        private double OpenPrice
        {
            get
            {
                TradeOrder order = this.orderOrPosition as TradeOrder;
                double result;
                if (order == null)
                {
                    result = ((TradeItem)(TradePosition)this.orderOrPosition).GetPrice();
                }
                else
                {
                    result = ((TradeItem)order).GetPrice();
                }
                return result;
            }
        }

        /// <summary>
        /// Level this tool sits at. With no child order it reads the matching attached price from
        /// the parent (stop loss, take profit or stop limit), which requires the parent to be a
        /// TradeOrder. With a child order it reads the child's price, except that an SL child of
        /// type 10033 reports its stop price instead. Any other tool type yields -1.0.
        /// </summary>
        public override double Price
        {
            get
            {
                SLTPOrder sltpType = this.sltpType;
                double result;
                if (sltpType != SLTPOrder.SL)
                {
                    if (sltpType != SLTPOrder.TP)
                    {
                        if (sltpType != SLTPOrder.SLL)
                        {
                            result = -1.0;
                        }
                        else
                        {
                            bool flag = this.sltpOrder == null;
                            if (flag)
                            {
                                result = ((TradeOrder)this.orderOrPosition).GetStopLimitPrice();
                            }
                            else
                            {
                                result = ((TradeItem)this.sltpOrder).GetPrice();
                            }
                        }
                    }
                    else
                    {
                        bool flag2 = this.sltpOrder == null;
                        if (flag2)
                        {
                            result = ((TradeOrder)this.orderOrPosition).GetTakeProfitPrice();
                        }
                        else
                        {
                            result = ((TradeItem)this.sltpOrder).GetPrice();
                        }
                    }
                }
                else
                {
                    bool flag3 = this.sltpOrder == null;
                    if (flag3)
                    {
                        result = ((TradeOrder)this.orderOrPosition).GetStopLossPrice();
                    }
                    else
                    {
                        bool flag4 = this.sltpOrder.GetOrderType() == 10033;
                        if (flag4)
                        {
                            result = this.sltpOrder.GetStopPrice();
                        }
                        else
                        {
                            result = ((TradeItem)this.sltpOrder).GetPrice();
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Side used to pick colours. A child order reports its own side. Without one the side is
        /// the opposite of the parent's: a parent with side 10000 gives 10001, and any other parent
        /// side gives 10000.
        /// </summary>
        private int Side
        {
            get
            {
                bool flag = this.sltpOrder != null;
                int result;
                if (flag)
                {
                    result = ((TradeItem)this.sltpOrder).GetSide();
                }
                else
                {
                    bool flag2 = this.orderOrPosition.GetSide() != 10000;
                    if (flag2)
                    {
                        result = 10000;
                    }
                    else
                    {
                        result = 10001;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// A child counts as trailing when its order type is 10034. Without a child, only an SL
        /// attached to a parent order can be trailing, judged by the parent's stop-loss kind; TP
        /// and SLL levels without a child are never trailing.
        /// </summary>
        private bool IsTrailingStop
        {
            get
            {
                bool flag = this.sltpOrder != null;
                bool result;
                if (flag)
                {
                    result = (this.sltpOrder.GetOrderType() == 10034);
                }
                else
                {
                    bool flag2 = this.sltpType == SLTPOrder.SL;
                    if (flag2)
                    {
                        TradeOrder order = this.orderOrPosition as TradeOrder;
                        bool flag3 = order != null;
                        if (flag3)
                        {
                            result = (order.GetStopLossType() == OrderKind.TrailingStop);
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The SL of a position whose IsActivatedLimit flag is set is always hidden. Otherwise the
        /// tool needs a renderer with trading shown, and a position's levels also need positions
        /// shown.
        /// </summary>
        public override bool Visible
        {
            get
            {
                bool flag = this.orderOrPosition is TradePosition;
                bool flag2 = flag && this.sltpType == SLTPOrder.SL && this.orderOrPosition.IsActivatedLimit;
                bool result;
                if (flag2)
                {
                    result = false;
                }
                else
                {
                    result = (this.renderer != null && this.renderer.ShowTrading && (!flag || this.renderer.ShowPositions));
                }
                return result;
            }
        }

        /// <summary>
        /// Every "unset" price and Y field starts at -1.0, and the button regions start empty so
        /// hit tests miss them until Draw lays them out. The tool starts collapsed, then takes the
        /// collapse state of the parent's line tool if one is found. It places its anchor through
        /// Updated before subscribing Updated to the child's changes; Dispose removes that same
        /// handler.
        /// </summary>
        public StopLossTakeProfitTool(TradeItem ordOrPos, TradeOrder sltpOrder, ChartPanelContext advancedChartPanelContext, ChartRenderer renderer, SLTPOrder type)
        {
            this.collapsed = true;
            this.parentLineY = -1;
            this.basePrice = -1.0;
            this.movedBasePrice = -1.0;
            this.pendingPrice = -1.0;
            this.movingPrice = -1.0;
            this.movingY = -1.0;
            this.trailingStopRect = Rectangle.Empty;
            this.breakevenRect = Rectangle.Empty;
            this.sltpType = type;
            this.orderOrPosition = ordOrPos;
            this.sltpOrder = sltpOrder;
            this.panelContext = advancedChartPanelContext;
            this.renderer = renderer;
            bool flag = this.orderOrPosition != null;
            if (flag)
            {
                VisualTradingTool tool;
                TradePosition position = this.orderOrPosition as TradePosition;
                bool flag2 = position != null;
                if (flag2)
                {
                    // Positions are drawn by a ReadOnlyLine. Orders are looked up as an OrderLine
                    // first and then as a VisualOrderLine.
                    tool = this.renderer.FindTool(((TradeItem)position).GetId(), typeof(ReadOnlyLine));
                }
                else
                {
                    tool = this.renderer.FindTool(this.orderOrPosition.GetId(), typeof(OrderLine));
                    bool flag3 = tool == null;
                    if (flag3)
                    {
                        tool = this.renderer.FindTool(this.orderOrPosition.GetId(), typeof(VisualOrderLine));
                    }
                }
                bool flag4 = tool != null;
                if (flag4)
                {
                    this.collapsed = tool.Collapsed;
                }
            }
            // Puts the tool on the trading layer before the first Updated call positions its
            // anchor.
            this.layer = ToolLayer.Trading;
            this.Updated();
            bool flag5 = this.sltpOrder != null;
            if (flag5)
            {
                this.sltpOrder.AddUpdateHandler(new UpdateCallback(this.Updated));
            }
        }

        /// <summary>
        /// Re-syncs the anchor with the order data. With no child order, the tool stops early when
        /// there is nothing to show: no parent, a position parent, or a parent whose attached stop
        /// loss and take profit are both NaN. Otherwise anchor 0 moves to the parent's time (in
        /// ticks) and to the current Price.
        /// </summary>
        public override void Updated()
        {
            bool flag = this.sltpOrder == null;
            if (flag)
            {
                bool flag2 = this.orderOrPosition == null || this.orderOrPosition is TradePosition || (double.IsNaN(((TradeOrder)this.orderOrPosition).GetAttachedStopLoss()) && double.IsNaN(((TradeOrder)this.orderOrPosition).GetAttachedTakeProfit()));
                if (flag2)
                {
                    return;
                }
            }
            this.anchors.Values[0][0] = this.orderOrPosition.GetTime().Ticks;
            this.anchors.Values[0][1] = this.Price;
            // Leftover drag state is cleared only when the mouse is up and no dropped price is
            // waiting for a reply. Clearing it mid-drag would snap the line back under the cursor,
            // and clearing a pending drop would move the marker before the server confirms.
            bool flag3 = !this.mouse.IsPressed && this.pendingPrice == -1.0;
            if (flag3)
            {
                this.CancelMoving();
            }
            // A tool linked to a stop tool drops the base price the stop set during its drag, so
            // DescriptionText and UpdateScreenPoints fall back to the parent's open price.
            bool flag4 = this.stopTool != null;
            if (flag4)
            {
                this.basePrice = -1.0;
            }
        }

        /// <summary>
        /// Ends any drag. pendingPrice is reset before ResetMouse runs, which lets ResetMouse also
        /// clear movingY; the reset then cascades to the linked stop-limit tool.
        /// </summary>
        public override void CancelMoving()
        {
            base.ProcessMoveFinish();
            this.isMoving = false;
            this.pendingPrice = -1.0;
            this.ResetMouse();
            this.stopLimitTool?.CancelMoving();
        }

        /// <summary>
        /// Paints the marker left to right: icon, then (when expanded) description, trailing-stop,
        /// breakeven and cancel buttons, then the price line, the axis label and the connector to
        /// the parent. The button rectangles stored here are the regions GetCurrentSelection later
        /// tests against, so layout and hit testing stay in step. Nothing is drawn when trading is
        /// hidden, and any exception while painting ends drawing of this tool.
        /// </summary>
        public override void Draw(Graphics gr, DockContainer window, DrawParameters param)
        {
            bool flag = !this.renderer.ShowTrading;
            if (!flag)
            {
                try
                {
                    // num and num2 are the clip's left and right edges; num3 is the anchor X, kept
                    // at least 9 px inside the clip's left edge.
                    int num = (int)gr.ClipBounds.X;
                    int num2 = (int)gr.ClipBounds.Right;
                    int num3 = this.screenPoints[0][0];
                    bool flag2 = num3 < num + 9;
                    if (flag2)
                    {
                        num3 = num + 9;
                    }
                    // With a left price scale, the marker is fixed 15 px in from the clip's left
                    // edge whatever the anchor X is.
                    bool hasLeftScale = this.renderer.HasLeftScale;
                    if (hasLeftScale)
                    {
                        num3 = num + 15;
                    }
                    int num4 = this.screenPoints[0][1];
                    // While a drag is in progress or a dropped price is pending, the marker is
                    // drawn at the dragged Y rather than at the stored level.
                    bool flag3 = this.movingPrice != -1.0 || this.pendingPrice != -1.0;
                    if (flag3)
                    {
                        num4 = (int)this.movingY;
                    }
                    // Nothing is painted when both the anchor X and the clip's right edge are
                    // negative, or when the Y position is out of the ±999999999.9999999 range.
                    bool flag4 = (num3 < 0 && num2 < 0) || num4 >= 999999999.9999999 || num4 >= 999999999.9999999 || num4 <= -999999999.9999999 || num4 <= -999999999.9999999;
                    if (!flag4)
                    {
                        bool flag5 = this.selection.Mode != ToolSelectionMode.None;
                        TradeOrder order = this.orderOrPosition as TradeOrder;
                        // The icon starts 17 px right of the anchor X, plus 41 px when the parent
                        // order has type 10033; for example, anchor 100 gives X 117, or 158. Its
                        // width is its height plus one.
                        this.iconRect.X = num3 - 8 + 25 + ((order != null && order.GetOrderType() == 10033) ? 41 : 0);
                        this.iconRect.Y = num4 - this.iconRect.Height / 2;
                        this.iconRect.Width = this.iconRect.Height + 1;
                        // An SLL icon is shifted one more icon width to the right.
                        bool isStopLimit = this.sltpType == SLTPOrder.SLL;
                        if (isStopLimit)
                        {
                            this.iconRect.X += this.iconRect.Width;
                        }
                        // The body is drawn only when the anchor point lies inside the clip, while
                        // the connector further down is drawn either way.
                        bool flag6 = gr.ClipBounds.Contains((float)num3, (float)num4);
                        if (flag6)
                        {
                            // Side 10000 uses the buy pen, any other side the sell pen, and a drag
                            // turns the line grey. The fill brush switches between active and
                            // default variants depending on whether the tool is selected, and pen2
                            // draws the separators between buttons.
                            bool flag7 = this.Side == 10000;
                            Pen pen = this.renderer.BuyPen;
                            bool flag8 = !flag7;
                            if (flag8)
                            {
                                pen = this.renderer.SellPen;
                            }
                            bool moving = this.isMoving;
                            if (moving)
                            {
                                pen = VisualTradingTool.GrayPen;
                            }
                            Brush brush = null;
                            Pen pen2 = null;
                            bool moving2 = this.isMoving;
                            if (moving2)
                            {
                                brush = (flag5 ? VisualTradingTool.SellPenBrush : VisualTradingTool.BuyPenBrush);
                                pen2 = VisualTradingTool.BuyFillBrush;
                            }
                            else
                            {
                                bool flag9 = flag7;
                                if (flag9)
                                {
                                    brush = (flag5 ? VisualTradingTool.BuyActiveBackground : VisualTradingTool.BuyDefaultBackground);
                                    pen2 = VisualTradingTool.SellFillBrush;
                                }
                                else
                                {
                                    brush = (flag5 ? VisualTradingTool.SellActiveBackground : VisualTradingTool.SellDefaultBackground);
                                    pen2 = VisualTradingTool.BuyHoverBrush;
                                }
                            }
                            // right ends up as the X where the horizontal price line starts, that
                            // is, the right edge of whatever buttons were drawn.
                            int right = 0;
                            ButtonPainter.FillButton(gr, brush, null, new Rectangle(this.iconRect.X, this.iconRect.Y - 1, this.iconRect.Width, this.iconRect.Height + 1), null, AdvancedButtonGroupLocation.LEFT, true, 7);
                            gr.DrawLine(pen2, this.iconRect.Right - 1, this.iconRect.Top, this.iconRect.Right - 1, this.iconRect.Bottom - 1);
                            gr.DrawString(this.sltpType.ToString(), VisualTradingTool.ChartSettings, Brushes.White, this.iconRect, TextFormats.Centered);
                            // When expanded, the description box is the measured text width plus
                            // 10 px of padding. Empty text gives width 0, and the box is then
                            // skipped.
                            bool flag10 = !this.Collapsed;
                            if (flag10)
                            {
                                string text = this.DescriptionText();
                                int num6 = (string.IsNullOrEmpty(text) ? 0 : ((int)gr.MeasureString(text, VisualTradingTool.ChartSettings).Width + 10));
                                this.textRect = new Rectangle(this.iconRect.Right, this.iconRect.Top, num6, this.iconRect.Height);
                                bool flag11 = this.textRect.Width != 0;
                                if (flag11)
                                {
                                    gr.FillRectangle(brush, this.textRect);
                                    gr.DrawString(text, VisualTradingTool.ChartSettings, Brushes.White, (float)(this.textRect.X + 5), (float)(this.textRect.Y + this.textRect.Height / 2), TextFormats.LeftMiddle);
                                }
                                int num7 = this.textRect.Right;
                                // Buttons are laid out only when the price is valid. With an
                                // invalid price, only the "Invalid price" text is shown.
                                bool flag12 = !this.invalidPrice;
                                if (flag12)
                                {
                                    bool flag13 = this.sltpType == SLTPOrder.SL || this.sltpType == SLTPOrder.SLL;
                                    if (flag13)
                                    {
                                        // The trailing-stop button appears only for SL and SLL. It
                                        // turns accent-coloured while a trailing stop is being
                                        // dragged, and darker or lighter when it is hovered or
                                        // already active.
                                        bool flag14 = this.AllowTS && !Utils.IsReadOnlyMode();
                                        if (flag14)
                                        {
                                            Brush brush2 = brush;
                                            bool flag15 = this.isMoving && this.IsTrailingStop;
                                            if (flag15)
                                            {
                                                brush2 = VisualTradingTool.SellBrushAccent;
                                            }
                                            else
                                            {
                                                bool flag16 = this.IsTrailingStopHovered || this.IsTrailingStop;
                                                if (flag16)
                                                {
                                                    brush2 = (flag7 ? VisualTradingTool.SellBrushDark : VisualTradingTool.SellBrushLight);
                                                }
                                            }
                                            this.trailingStopRect = new Rectangle(num7, this.textRect.Y, this.iconRect.Width, this.iconRect.Height);
                                            gr.FillRectangle(brush2, this.trailingStopRect);
                                            gr.DrawLine(pen2, this.trailingStopRect.Left - 1, this.trailingStopRect.Top, this.trailingStopRect.Left - 1, this.trailingStopRect.Bottom - 1);
                                            gr.DrawImageUnscaledAndClipped(VisualTradingTool.SlTpImage, ButtonPainter.CenterRectangle(this.trailingStopRect, VisualTradingTool.SlTpImage.Size));
                                            // num7 is the running X cursor; each drawn button
                                            // moves it to its own right edge.
                                            num7 = this.trailingStopRect.Right;
                                        }
                                    }
                                    // The breakeven button sits after the trailing-stop button and
                                    // is half as wide: a height of 16 gives (16 + 1) / 2 = 8 px.
                                    bool flag17 = this.IsBreakevenAllowed;
                                    if (flag17)
                                    {
                                        Brush brush3 = brush;
                                        bool flag18 = this.IsBreakevenHovered;
                                        if (flag18)
                                        {
                                            brush3 = (flag7 ? VisualTradingTool.BuyTextBrush : VisualTradingTool.SellTextBrush);
                                        }
                                        this.breakevenRect = this.textRect;
                                        // The breakeven button width is half the cancel button
                                        // height.
                                        this.breakevenRect.Width = (this.textRect.Height + 1) / 2;
                                        // Grows one pixel upward so it lines up with the icon's
                                        // filled button shape.
                                        this.breakevenRect.Height++;
                                        this.breakevenRect.Y--;
                                        this.breakevenRect.X = num7;
                                        ButtonPainter.FillButton(gr, brush3, null, this.breakevenRect, null, AdvancedButtonGroupLocation.MID, true, 7);
                                        gr.DrawLine(pen2, this.breakevenRect.Left - 1, this.breakevenRect.Top + 1, this.breakevenRect.Left - 1, this.breakevenRect.Bottom - 1);
                                        gr.DrawImageUnscaled(VisualTradingTool.ThreeDotsImage, ButtonPainter.CenterPoint(this.breakevenRect, VisualTradingTool.ThreeDotsImage.Size));
                                        // Switching cancelLocation to NONE makes the cancel button
                                        // drawn after it paint without a group position and
                                        // without its leading separator line.
                                        this.cancelLocation = AdvancedButtonGroupLocation.NONE;
                                        // Leaves a 3 px gap before the cancel button.
                                        num7 = this.breakevenRect.Right + 3;
                                    }
                                    // The cancel button needs the cancel permission, a
                                    // non-read-only mode, and a window that does not hide cancel
                                    // buttons. Otherwise cancelRect is emptied so a click there
                                    // cannot hit a stale button.
                                    bool flag19 = this.AllowCancelOrder && !Utils.IsReadOnlyMode() && !param.Window.Settings.HideCancelButtons;
                                    if (flag19)
                                    {
                                        this.cancelRect = this.textRect;
                                        this.cancelRect.Width = this.cancelRect.Height;
                                        this.cancelRect.Height++;
                                        this.cancelRect.Y--;
                                        this.cancelRect.X = num7;
                                        ButtonPainter.FillButton(gr, brush, null, this.cancelRect, null, this.cancelLocation, true, 7);
                                        bool flag20 = this.cancelLocation != AdvancedButtonGroupLocation.NONE;
                                        if (flag20)
                                        {
                                            gr.DrawLine(pen2, this.cancelRect.Left - 1, this.cancelRect.Top + 1, this.cancelRect.Left - 1, this.cancelRect.Bottom - 1);
                                        }
                                        gr.DrawImageUnscaled(VisualTradingTool.CloseIconImage, ButtonPainter.CenterPoint(this.cancelRect, VisualTradingTool.CloseIconImage.Size));
                                        num7 = this.cancelRect.Right;
                                    }
                                    else
                                    {
                                        this.cancelRect = Rectangle.Empty;
                                    }
                                    right = num7;
                                }
                                else
                                {
                                    // Because textRect starts at iconRect.Right, this sum equals
                                    // the text box's right edge.
                                    right = this.textRect.Width + this.iconRect.Width + this.iconRect.Left;
                                }
                            }
                            else
                            {
                                // A collapsed marker clears the text, cancel and trailing-stop
                                // regions, so only the icon can be hit.
                                this.textRect = Rectangle.Empty;
                                this.cancelRect = Rectangle.Empty;
                                this.trailingStopRect = Rectangle.Empty;
                                right = this.iconRect.Right;
                            }
                            // Draws the horizontal price line from the end of the buttons to the
                            // clip's right edge when there is at least 3 px of room.
                            bool flag21 = num3 + right <= num2 - 3;
                            if (flag21)
                            {
                                gr.DrawLine(pen, right, num4, num2, num4);
                            }
                            // While dragging, the line also runs leftward from 13 px left of the
                            // anchor X to the left edge of the chart.
                            bool flag22 = this.movingPrice != -1.0 || this.isMoving;
                            if (flag22)
                            {
                                gr.DrawLine(pen, num3 - 8 - 5, num4, 0, num4);
                            }
                            // The axis label shows when the marker is expanded, selected, hovered
                            // or being dragged. Its price is the pending drop first, then the live
                            // drag price, then the stored Price.
                            bool flag23 = !this.Collapsed || flag5 || this.Hovered || this.isMoving;
                            if (flag23)
                            {
                                bool flag24 = this.Side == 10000;
                                SolidBrush solidBrush = flag24 ? VisualTradingTool.BuyBrush : VisualTradingTool.SellBrush;
                                bool moving3 = this.isMoving;
                                if (moving3)
                                {
                                    solidBrush = VisualTradingTool.GrayBrush;
                                }
                                double num8;
                                bool flag25 = this.pendingPrice != -1.0;
                                if (flag25)
                                {
                                    num8 = this.pendingPrice;
                                }
                                else
                                {
                                    bool flag26 = this.movingPrice != -1.0;
                                    if (flag26)
                                    {
                                        num8 = this.movingPrice;
                                    }
                                    else
                                    {
                                        num8 = this.Price;
                                    }
                                }
                                // The label text is formatted from the real price, but on a Log10
                                // or Ln scale the label is placed at the converted value so it
                                // lines up with the axis.
                                string formattedPrice = this.orderOrPosition.Symbol.formatPrice(num8, true);
                                DataMode dataMode = (window.MainChart.MainSeries.Scale != null) ? (DataMode)window.MainChart.MainSeries.Scale.Mode : DataMode.Linear;
                                switch (dataMode)
                                {
                                    case DataMode.Log10:
                                        num8 = window.MainChart.MainSeries.Scale.Log10.ToScale(num8);
                                        break;
                                    case DataMode.Ln:
                                        num8 = window.MainChart.MainSeries.Scale.Ln.ToScale(num8);
                                        break;
                                }
                                param.Labels.Add(new ChartLabel(LabelKind.SELL_OR_STOP_BID, num8, solidBrush, formattedPrice, null, null, null, -1));
                            }
                        }
                        // The connector to the parent's line is drawn whenever the marker is
                        // expanded, selected or being dragged, using the parent's side colour
                        // rather than Side.
                        bool flag28 = !this.Collapsed || flag5 || this.isMoving;
                        if (flag28)
                        {
                            Pen pen3 = this.renderer.BuyPen;
                            bool flag29 = this.orderOrPosition.GetSide() == 10001;
                            if (flag29)
                            {
                                pen3 = this.renderer.SellPen;
                            }
                            bool moving4 = this.isMoving;
                            if (moving4)
                            {
                                pen3 = VisualTradingTool.GrayPen;
                            }
                            // The connector normally ends at the parent's line Y. A stop-limit
                            // tool linked to a visible stop tool connects to that stop instead,
                            // following the stop's drag Y while the stop is being moved.
                            int num9 = this.parentLineY;
                            bool flag30 = this.stopTool != null && this.stopTool.Visible;
                            if (flag30)
                            {
                                num9 = ((this.stopTool.movingY != -1.0) ? ((int)this.stopTool.movingY) : this.stopTool.screenPoints[0][1]);
                            }
                            OrderLine.DrawConnectionLine(gr, pen3, this.iconRect, new Rectangle(this.iconRect.X - 14, num9 - this.iconRect.Height / 2, this.iconRect.Width, this.iconRect.Height));
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Recomputes parentLineY, the Y of the parent's entry price, converting through Log10 or
        /// Ln when the main series uses such a scale. The update is skipped while basePrice or
        /// movedBasePrice is set, so the Y a dragged stop wrote into its stop-limit tool is not
        /// overwritten during that drag.
        /// </summary>
        public override void UpdateScreenPoints(DockContainer window, CashItemSeries cashItemSeries = null)
        {
            base.UpdateScreenPoints(window, cashItemSeries);
            bool flag = this.orderOrPosition != null && this.basePrice == -1.0 && this.movedBasePrice == -1.0;
            if (flag)
            {
                DataMode dataMode = (window.MainChart.MainSeries.Scale != null) ? (DataMode)window.MainChart.MainSeries.Scale.Mode : DataMode.Linear;
                double num = this.OpenPrice;
                switch (dataMode)
                {
                    case DataMode.Linear:
                        this.parentLineY = (int)Math.Round(window.PriceAxis.PriceToY(num), 0);
                        break;
                    case DataMode.Log10:
                        this.parentLineY = (int)Math.Round(window.PriceAxis.PriceToY(window.MainChart.MainSeries.Scale.Log10.ToScale(num)), 0);
                        break;
                    case DataMode.Ln:
                        this.parentLineY = (int)Math.Round(window.PriceAxis.PriceToY(window.MainChart.MainSeries.Scale.Ln.ToScale(num)), 0);
                        break;
                }
            }
        }

        /// <summary>
        /// A tool that is being dragged cannot be selected again. Otherwise any press on one of its
        /// drawn regions selects it.
        /// </summary>
        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            return !this.isMoving && this.GetCurrentSelection(x, y) != VisualTradingTool.HitArea.SELECT_MODE_NONE;
        }

        /// <summary>
        /// Maps a point to the region under it, tested in this order: icon, cancel, text, trailing
        /// stop, breakeven; the first match wins. Rectangles left empty by Draw never contain a
        /// point, so hidden buttons cannot be hit.
        /// </summary>
        protected override VisualTradingTool.HitArea GetCurrentSelection(int x, int y)
        {
            VisualTradingTool.HitArea result = VisualTradingTool.HitArea.SELECT_MODE_NONE;
            bool flag = this.iconRect.Contains(x, y);
            if (flag)
            {
                result = VisualTradingTool.HitArea.SELECT_MODE_DESCRIPTIVE;
            }
            else
            {
                bool flag2 = this.cancelRect.Contains(x, y);
                if (flag2)
                {
                    result = VisualTradingTool.HitArea.SELECT_MODE_CANCEL;
                }
                else
                {
                    bool flag3 = this.textRect.Contains(x, y);
                    if (flag3)
                    {
                        result = VisualTradingTool.HitArea.SELECT_MODE_PRICE;
                    }
                    else
                    {
                        bool flag4 = this.trailingStopRect.Contains(x, y);
                        if (flag4)
                        {
                            result = VisualTradingTool.HitArea.SELECT_MODE_ORDER_TS;
                        }
                        else
                        {
                            bool flag5 = this.breakevenRect.Contains(x, y);
                            if (flag5)
                            {
                                result = VisualTradingTool.HitArea.SELECT_MODE_BREAK_EVEN;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A drag starts only when modifying is allowed, the mode is not read-only, the press began
        /// on the icon or the text, and the pointer has moved vertically by at least
        /// MinDistanceForStartMoving. For example, with a press at Y 200 and a minimum of 3, Y 202
        /// does not start a drag but Y 197 does.
        /// </summary>
        public override bool CheckMinDistanceForStartMoving(int x, int y)
        {
            VisualTradingTool.HitArea active = ((VisualTradingTool.SelectionState)this.selection).Active;
            bool flag = this.AllowModify && !Utils.IsReadOnlyMode() && (active == VisualTradingTool.HitArea.SELECT_MODE_DESCRIPTIVE || active == VisualTradingTool.HitArea.SELECT_MODE_PRICE);
            return flag ? (Math.Abs(this.mouse.PressY - y) >= this.MinDistanceForStartMoving) : flag;
        }

        /// <summary>
        /// Called for each pointer move during a drag. It marks the tool as moving, then, if
        /// modifying is allowed, converts Y to a price using the scale of the passed series.
        /// Without a series the scale is treated as linear; a Log10 or Ln scale is converted back
        /// from scale units.
        /// </summary>
        public override void ProcessNewPosition(DockContainer window, int x, int y, CashItemSeries cashItemSeries = null)
        {
            this.isMoving = true;
            bool allowModify = this.AllowModify;
            if (allowModify)
            {
                base.ProcessNewPosition(window, x, y, cashItemSeries);
                DataMode dataMode = (((cashItemSeries != null) ? cashItemSeries.Scale : null) != null) ? (DataMode)cashItemSeries.Scale.Mode : DataMode.Linear;
                switch (dataMode)
                {
                    case DataMode.Linear:
                        this.movingPrice = window.PriceAxis.YToPrice(y);
                        break;
                    case DataMode.Log10:
                        if (((cashItemSeries != null) ? cashItemSeries.Scale : null) != null)
                        {
                            this.movingPrice = cashItemSeries.Scale.Log10.FromScale(window.PriceAxis.YToPrice(y));
                        }
                        break;
                    case DataMode.Ln:
                        if (((cashItemSeries != null) ? cashItemSeries.Scale : null) != null)
                        {
                            this.movingPrice = cashItemSeries.Scale.Ln.FromScale(window.PriceAxis.YToPrice(y));
                        }
                        break;
                }
                this.movingY = (double)y;
                // A position's level is checked against the current price, or against the
                // spread-adjusted bid or ask of the last trade quote when the child order has a
                // trigger-price type.
                bool flag2 = this.orderOrPosition is TradePosition;
                if (flag2)
                {
                    double num = this.orderOrPosition.GetCurrentPrice();
                    bool hasValue = this.sltpOrder.TriggerPriceType.HasValue;
                    if (hasValue)
                    {
                        Quote1Message lastQuote = this.orderOrPosition.GetInstrument().GetLastQuote(QuoteValid.TRADE);
                        bool flag3 = lastQuote != null;
                        if (flag3)
                        {
                            num = ((this.sltpOrder.TriggerPriceType.Value == TriggerPrice.BID) ? lastQuote.BidSpread(this.orderOrPosition.GetAccount(), this.orderOrPosition.GetInstrument(), true) : lastQuote.AskSpread(this.orderOrPosition.GetAccount(), this.orderOrPosition.GetInstrument(), true));
                        }
                    }
                    // For a position with side 10000, an SL above the reference price is invalid
                    // and a TP below it is invalid; other sides are mirrored. For example, with
                    // side 10000 and a reference of 100, an SL dragged to 101 is invalid. An SLL
                    // tool whose child is an SL order is not checked here.
                    bool isSLOrder = this.sltpOrder.IsSLOrder;
                    if (isSLOrder)
                    {
                        bool flag4 = this.sltpType == SLTPOrder.SL;
                        if (flag4)
                        {
                            this.invalidPrice = ((this.orderOrPosition.GetSide() == 10000) ? (this.movingPrice > num) : (this.movingPrice < num));
                        }
                    }
                    else
                    {
                        this.invalidPrice = ((this.orderOrPosition.GetSide() == 10000) ? (this.movingPrice < num) : (this.movingPrice > num));
                    }
                }
                else
                {
                    // A parent order's level is checked against the order's entry price after
                    // rounding to the instrument's point size. An SL on side 10000, or a TP on any
                    // other side, must lie strictly below entry. For example, with entry 50, an SL
                    // dragged to 50 is invalid. SLL levels are not checked.
                    double price = ((TradeItem)(TradeOrder)this.orderOrPosition).GetPrice();
                    SLTPOrder sltpType = this.sltpType;
                    if (sltpType == SLTPOrder.SL || sltpType == SLTPOrder.TP)
                    {
                        bool flag5;
                        if (sltpType != SLTPOrder.SL)
                        {
                            flag5 = (this.orderOrPosition.GetSide() != 10000);
                        }
                        else
                        {
                            flag5 = (this.orderOrPosition.GetSide() == 10000);
                        }
                        double num2 = this.orderOrPosition.GetInstrument().RoundPriceToNearestPointSize(this.movingPrice);
                        this.invalidPrice = (flag5 ? (num2 >= price) : (num2 <= price));
                    }
                }
                // Keeps the latest drag price as pending so the marker and label stay at the drop
                // point after release.
                bool flag6 = this.movingPrice != -1.0;
                if (flag6)
                {
                    this.pendingPrice = this.movingPrice;
                }
                // A linked stop-limit tool moves with its stop and keeps the same tick distance
                // from it. ticks counts the distance from the current stop Price to the limit's
                // Price. The new limit is the rounded drag price moved by that many ticks in the
                // direction of the limit. For example, a stop at 100 with a limit at 99, dragged
                // to 105, places the limit near 104. The limit's line origin follows the drag Y,
                // and its basePrice is set so its description measures from the parent's open
                // price.
                bool flag7 = this.stopLimitTool != null;
                if (flag7)
                {
                    this.stopLimitTool.isMoving = true;
                    this.stopLimitTool.parentLineY = y;
                    this.stopLimitTool.basePrice = this.OpenPrice;
                    double price2 = this.Price;
                    decimal ticks = this.orderOrPosition.Symbol.CaclulateTicks(price2, (decimal)this.stopLimitTool.Price - (decimal)price2, false);
                    double nearestTimePoint = this.movingPrice;
                    this.stopLimitTool.movingPrice = this.orderOrPosition.Symbol.CalculatePrice(this.orderOrPosition.Symbol.RoundPriceToNearestPointSize(nearestTimePoint), ticks * (decimal)Math.Sign(this.stopLimitTool.Price - price2), false);
                    switch (dataMode)
                    {
                        case DataMode.Linear:
                            this.stopLimitTool.movingY = (int)Math.Round(window.PriceAxis.PriceToY(this.stopLimitTool.movingPrice), 0);
                            break;
                        case DataMode.Log10:
                            this.stopLimitTool.movingY = (int)Math.Round(window.PriceAxis.PriceToY(cashItemSeries.Scale.Log10.ToScale(this.stopLimitTool.movingPrice)), 0);
                            break;
                        case DataMode.Ln:
                            this.stopLimitTool.movingY = (int)Math.Round(window.PriceAxis.PriceToY(cashItemSeries.Scale.Ln.ToScale(this.stopLimitTool.movingPrice)), 0);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Commits a drag. With an invalid price the line is reset and re-read from the order.
        /// Otherwise, for drags started on the icon, text or line, the drop price is rounded, kept
        /// as pendingPrice, and sent as the SL, TP or stop-limit change that matches the tool type.
        /// </summary>
        public override void ProcessMoveFinish()
        {
            try
            {
                base.ProcessMoveFinish();
                bool invalidPrice = this.invalidPrice;
                if (invalidPrice)
                {
                    this.ResetMoveState();
                    this.Updated();
                }
                else
                {
                    VisualTradingTool.HitArea active = ((VisualTradingTool.SelectionState)this.selection).Active;
                    if (active == VisualTradingTool.HitArea.SELECT_MODE_DESCRIPTIVE || active == VisualTradingTool.HitArea.SELECT_MODE_PRICE || active == VisualTradingTool.HitArea.SELECT_MODE_LINE)
                    {
                        double num = (this.orderOrPosition.Symbol != null) ? this.orderOrPosition.Symbol.roundPrice(this.movingPrice) : this.movingPrice;
                        bool isTrailingStop = this.IsTrailingStop;
                        double num2 = num;
                        this.pendingPrice = num;
                        // A trailing stop is sent as an offset, IsOffset true, from a reference
                        // price. For a parent order the reference is its open price. For a
                        // position it is the Level1 bid (side 10000) or ask (other sides) when
                        // quotes come from Level1, and the current price otherwise. For example, a
                        // drop at 99.80 against a bid of 100.50 sends -0.70. The subtraction is
                        // done in decimal so the offset does not pick up binary rounding noise.
                        if (isTrailingStop)
                        {
                            double num5 = this.OpenPrice;
                            bool flag2 = this.orderOrPosition is TradePosition;
                            if (flag2)
                            {
                                bool flag3 = this.orderOrPosition.Symbol != null && this.orderOrPosition.Symbol.CurPriceSource == CurPriceSource.LEVEL1;
                                if (flag3)
                                {
                                    num5 = ((this.orderOrPosition.GetSide() == 10000) ? this.orderOrPosition.Symbol.Level1.getBid(this.orderOrPosition.GetAccount()) : this.orderOrPosition.Symbol.Level1.getAsk(this.orderOrPosition.GetAccount()));
                                }
                                else
                                {
                                    num5 = this.orderOrPosition.GetCurrentPrice();
                                }
                            }
                            num2 = (double)((decimal)num - (decimal)num5);
                        }
                        else
                        {
                            num2 = ((this.orderOrPosition.Symbol != null) ? this.orderOrPosition.Symbol.roundPrice(num2) : num2);
                        }
                        bool flag4 = this.sltpType == SLTPOrder.SL;
                        ChartTradingAction action;
                        if (flag4)
                        {
                            action = ChartTradingAction.ChangeStopLossOrder;
                        }
                        else
                        {
                            bool flag5 = this.sltpType == SLTPOrder.TP;
                            if (flag5)
                            {
                                action = ChartTradingAction.ChangeTakeProfitOrder;
                            }
                            else
                            {
                                action = ChartTradingAction.ChangeStopLimitOrder;
                            }
                        }
                        // On success the move state is cleared and the tool re-reads the order; on
                        // failure the move state is cleared so the line returns to its stored level.
                        this.panelContext.ChartVisualTrading(this.orderOrPosition, action, new VisualTradingArgs
                        {
                            Value = num2,
                            IsOffset = isTrailingStop,
                            OnSuccess = new UpdateCallback(this.OnModifySuccess),
                            OnFailure = new UpdateCallback(this.ResetMoveState)
                        });
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // ResetMouse clears movingPrice, but it keeps movingY while a drop is pending, so
                // Draw keeps the marker at the dropped Y until the success or failure callback
                // resets it.
                this.ResetMouse();
            }
        }

        /// <summary>
        /// Reacts to a completed click only when the release happens on the same region as the
        /// press. A click on the icon or text toggles collapse. The cancel button sends a stop-loss
        /// cancel for SL and SLL and a take-profit cancel for TP. The breakeven button opens the
        /// chart's context menu through a synthetic left click.
        /// </summary>
        public override void ProcessClick()
        {
            VisualTradingTool.SelectionState state = (VisualTradingTool.SelectionState)this.selection;
            bool flag = state.Active == state.Hover;
            if (flag)
            {
                switch (state.Active)
                {
                    case VisualTradingTool.HitArea.SELECT_MODE_DESCRIPTIVE:
                    case VisualTradingTool.HitArea.SELECT_MODE_PRICE:
                        this.Collapsed = !this.Collapsed;
                        break;
                    case VisualTradingTool.HitArea.SELECT_MODE_CANCEL:
                        if (!Utils.IsReadOnlyMode())
                        {
                            this.panelContext.ChartVisualTrading(this.orderOrPosition, (this.sltpType == SLTPOrder.SL || this.sltpType == SLTPOrder.SLL) ? ChartTradingAction.CancelStopLossOrder : ChartTradingAction.CancelTakeProfitOrder, null);
                        }
                        break;
                    // The trailing-stop button toggles the mode. A plain stop becomes a trailing
                    // offset of Price minus the reference price: for a position, Level1 bid or ask
                    // by side, or else its current price; for an order, its open price. For
                    // example, an SL at 98 on a position at 100 becomes -2. A trailing stop
                    // becomes an absolute order at its current rounded Price.
                    case VisualTradingTool.HitArea.SELECT_MODE_ORDER_TS:
                        if (!Utils.IsReadOnlyMode())
                        {
                            bool flag3 = !this.IsTrailingStop;
                            bool flag4 = this.orderOrPosition is TradePosition;
                            double num = flag4 ? this.orderOrPosition.GetCurrentPrice() : this.OpenPrice;
                            double num2 = this.Price;
                            bool flag5 = flag3;
                            if (flag5)
                            {
                                bool flag6 = flag4 && this.orderOrPosition.Symbol != null && this.orderOrPosition.Symbol.CurPriceSource == CurPriceSource.LEVEL1;
                                if (flag6)
                                {
                                    num = ((this.orderOrPosition.GetSide() == 10000) ? this.orderOrPosition.Symbol.Level1.getBid(this.orderOrPosition.GetAccount()) : this.orderOrPosition.Symbol.Level1.getAsk(this.orderOrPosition.GetAccount()));
                                }
                                num2 = (double)((decimal)this.Price - (decimal)Utils.ValueOrDefault(num, 0.0));
                            }
                            else
                            {
                                num2 = ((this.orderOrPosition.Symbol != null) ? this.orderOrPosition.Symbol.roundPrice(num2) : num2);
                            }
                            this.panelContext.ChartVisualTrading(this.orderOrPosition, ChartTradingAction.ChangeStopLossOrder, new VisualTradingArgs
                            {
                                IsOffset = flag3,
                                Value = num2
                            });
                        }
                        break;
                    case VisualTradingTool.HitArea.SELECT_MODE_BREAK_EVEN:
                        MouseEventArgs mouseEventArgs = new MouseEventArgs(MouseButtons.Left, 1, -1, -1, 0);
                        this.renderer.Chart.GetContextMenu(mouseEventArgs, this.renderer.Chart);
                        break;
                }
            }
            // Clears the pressed region and any drag remnants after every click, whether or not it
            // triggered an action.
            this.ResetMouse();
        }

        /// <summary>
        /// Success callback for a sent change: it drops the pending drop state and re-reads Price,
        /// so the marker settles on the confirmed level.
        /// </summary>
        private void OnModifySuccess()
        {
            this.ResetMoveState();
            this.Updated();
        }

        /// <summary>
        /// Clears the drag and pending state, including movingY, which ResetMouse keeps while a
        /// drop is pending. It leaves movingPrice and invalidPrice to ResetMouse, and cascades to
        /// the linked stop-limit tool so both lines return together.
        /// </summary>
        protected void ResetMoveState()
        {
            this.pendingPrice = -1.0;
            this.movedBasePrice = -1.0;
            this.movingY = -1.0;
            this.isMoving = false;
            StopLossTakeProfitTool tool = this.stopLimitTool;
            if (tool != null)
            {
                tool.ResetMoveState();
            }
        }

        /// <summary>
        /// Clears the pressed region, the invalid flag and the live drag price after every press.
        /// movingY survives while a dropped price is still pending, so the marker does not jump
        /// back before the reply arrives.
        /// </summary>
        protected override void ResetMouse()
        {
            ((VisualTradingTool.SelectionState)this.selection).Active = VisualTradingTool.HitArea.SELECT_MODE_NONE;
            this.invalidPrice = false;
            this.movingPrice = -1.0;
            bool flag = this.pendingPrice == -1.0;
            if (flag)
            {
                this.movingY = -1.0;
            }
        }

        /// <summary>
        /// Uses the pressed region while a press is active and the hovered region otherwise. The
        /// move cursors appear over the icon or text only when modifying is allowed, with the
        /// active variant shown while the button is held; every other case returns null.
        /// </summary>
        internal override Cursor GetCursor(ChartMouseArgs e)
        {
            VisualTradingTool.SelectionState state = (VisualTradingTool.SelectionState)this.selection;
            VisualTradingTool.HitArea area = (state.Active == VisualTradingTool.HitArea.SELECT_MODE_NONE) ? state.Hover : state.Active;
            switch (area)
            {
                case VisualTradingTool.HitArea.SELECT_MODE_DESCRIPTIVE:
                case VisualTradingTool.HitArea.SELECT_MODE_PRICE:
                    {
                        bool flag = !this.AllowModify;
                        Cursor result;
                        if (flag)
                        {
                            result = null;
                        }
                        else
                        {
                            bool isPressed = this.mouse.IsPressed;
                            if (!isPressed)
                            {
                                result = VisualTradingTool.MoveCursor;
                            }
                            else
                            {
                                result = VisualTradingTool.MoveActiveCursor;
                            }
                        }
                        return result;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Picks a localized tooltip for the hovered icon, text, cancel or breakeven region. Any
        /// other region, including the trailing-stop button, leaves the text null and falls back to
        /// the base tooltip.
        /// </summary>
        internal override TooltipInfo GetTooltip(ChartMouseArgs e)
        {
            string text = string.Empty;
            VisualTradingTool.HitArea hover = ((VisualTradingTool.SelectionState)this.selection).Hover;
            if (hover != VisualTradingTool.HitArea.SELECT_MODE_DESCRIPTIVE)
            {
                if (hover != VisualTradingTool.HitArea.SELECT_MODE_PRICE)
                {
                    if (hover != VisualTradingTool.HitArea.SELECT_MODE_CANCEL)
                    {
                        if (hover != VisualTradingTool.HitArea.SELECT_MODE_BREAK_EVEN)
                        {
                            text = null;
                        }
                        else
                        {
                            text = Localizer.Get("TradeTool.Breakeven");
                        }
                    }
                    else
                    {
                        text = Localizer.Get("TradeTool.Cancel order");
                    }
                }
                else
                {
                    text = Localizer.Get("TradeTool.Tick and P/L");
                }
            }
            else
            {
                text = Localizer.Get("TradeTool.Order");
            }
            bool flag = !string.IsNullOrEmpty(text);
            TooltipInfo result;
            if (flag)
            {
                result = new TooltipInfo(text, TooltipIcon.ORDER_ICON, default(Rectangle));
            }
            else
            {
                result = base.GetTooltip(e);
            }
            return result;
        }

        /// <summary>
        /// Read by Draw to highlight the trailing-stop button; the as-cast yields false when the
        /// selection is not a SelectionState.
        /// </summary>
        private bool IsTrailingStopHovered
        {
            get
            {
                VisualTradingTool.SelectionState state = this.selection as VisualTradingTool.SelectionState;
                return state != null && state.Hover == VisualTradingTool.HitArea.SELECT_MODE_ORDER_TS;
            }
        }

        /// <summary>
        /// Read by Draw to switch the breakeven button to the side's text brush while it is
        /// hovered.
        /// </summary>
        private bool IsBreakevenHovered
        {
            get
            {
                VisualTradingTool.SelectionState state = this.selection as VisualTradingTool.SelectionState;
                return state != null && state.Hover == VisualTradingTool.HitArea.SELECT_MODE_BREAK_EVEN;
            }
        }

        /// <summary>
        /// Delegate equality compares target and method, so this new delegate removes the handler
        /// the constructor added. Both order references are then dropped before base disposal.
        /// </summary>
        public override void Dispose()
        {
            bool flag = this.sltpOrder != null;
            if (flag)
            {
                this.sltpOrder.RemoveUpdateHandler(new UpdateCallback(this.Updated));
                this.sltpOrder = null;
            }
            this.orderOrPosition = null;
            base.Dispose();
        }

        /// <summary>
        /// Builds the "price/profit  ticks" text shown in the expanded box. A stop tool with a
        /// linked stop-limit tool returns empty text, which makes Draw skip the box.
        /// </summary>
        public override string DescriptionText()
        {
            bool invalidPrice = this.invalidPrice;
            string result;
            if (invalidPrice)
            {
                result = Localizer.Get("chart.visualTrading.Invalid price");
            }
            else
            {
                bool flag = this.stopLimitTool != null;
                if (flag)
                {
                    result = string.Empty;
                }
                else
                {
                    // The base price is basePrice when it is set, then movedBasePrice, and
                    // otherwise the parent's open price.
                    double num = this.OpenPrice;
                    bool flag2 = this.basePrice != -1.0;
                    if (flag2)
                    {
                        num = this.basePrice;
                    }
                    else
                    {
                        bool flag3 = this.movedBasePrice != -1.0;
                        if (flag3)
                        {
                            num = this.movedBasePrice;
                        }
                    }
                    // The target is the live drag price, then a pending drop, then the stored
                    // Price. Whichever is chosen is rounded to the point size unless it is -1.0.
                    double num2 = this.movingPrice;
                    bool flag4 = this.movingPrice == -1.0 && this.pendingPrice != -1.0;
                    if (flag4)
                    {
                        num2 = this.pendingPrice;
                    }
                    else
                    {
                        num2 = this.movingPrice;
                    }
                    double num3 = (num2 != -1.0) ? this.orderOrPosition.Symbol.RoundPriceToNearestPointSize(num2) : num2;
                    num = this.orderOrPosition.Symbol.RoundPriceToNearestPointSize(num);
                    // Ticks are measured from the rounded base to the target. For a position, the
                    // base is then replaced by the position's price, so the price distance below
                    // starts from the entry.
                    decimal ticks = this.orderOrPosition.Symbol.CaclulateTicks(num, ((num3 != -1.0) ? ((decimal)num3) : ((decimal)this.Price)) - (decimal)num, false);
                    TradePosition position = this.orderOrPosition as TradePosition;
                    bool flag5 = position != null;
                    if (flag5)
                    {
                        num = ((TradeItem)position).GetPrice();
                    }
                    // The distance is signed by the parent's side: for side 10000 it is target
                    // minus base, otherwise base minus target. For example, side 10000 with base
                    // 100 and an SL at 98 gives -2, which FormatOrderPrice combines with the
                    // child's profit when a child exists.
                    double num4 = (double)((this.orderOrPosition.GetSide() == 10000) ? (((num3 != -1.0) ? ((decimal)num3) : ((decimal)this.Price)) - (decimal)num) : ((decimal)num - ((num3 != -1.0) ? ((decimal)num3) : ((decimal)this.Price))));
                    double profit = (this.sltpOrder != null) ? ((TradeItem)this.sltpOrder).GetProfit() : double.NaN;
                    string str = VisualTradingTool.FormatOrderPrice(this.orderOrPosition, num4, profit);
                    // The tick offset gets a "p" suffix when offsets are shown in points and a "t"
                    // suffix otherwise.
                    string text = this.orderOrPosition.Symbol.formatOffset(ticks, false, false) + ((Utils.OffsetMode == OffsetModeView.POINTS) ? "p" : "t");
                    result = str + "  " + text;
                }
            }
            return result;
        }

        /// <summary>
        /// Both tools must be non-null. The SL tool records its partner as stopLimitTool, which
        /// drives cascading collapse, hover, cancel, reset and drag; the SLL tool records its
        /// partner as stopTool, which drives Updated's basePrice reset and Draw's connector.
        /// </summary>
        public static void LinkTools(StopLossTakeProfitTool slOrderTool, StopLossTakeProfitTool sllOrderTool)
        {
            bool flag = slOrderTool != null && sllOrderTool != null;
            if (flag)
            {
                slOrderTool.stopLimitTool = sllOrderTool;
                sllOrderTool.stopTool = slOrderTool;
            }
        }

        /// <summary>
        /// Each side is cleared on its own, so passing null for one tool still unlinks the other.
        /// </summary>
        public static void UnlinkTools(StopLossTakeProfitTool slOrderTool, StopLossTakeProfitTool sllOrderTool)
        {
            bool flag = slOrderTool != null;
            if (flag)
            {
                slOrderTool.stopLimitTool = null;
            }
            bool flag2 = sllOrderTool != null;
            if (flag2)
            {
                sllOrderTool.stopTool = null;
            }
        }
    }
}
