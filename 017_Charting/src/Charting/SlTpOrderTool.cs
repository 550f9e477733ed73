/*
 * Draws and drives the chart label for one stop-loss (SL), trailing (SLL) or take-profit (TP) leg
 * of an order or position. Price comes from the live SL/TP order when one exists; otherwise it is
 * computed from the parent's open price and the offsets in its SlTpHolder. Draw lays out a row of
 * rectangles (label, overnight segment, description, trailing, breakeven and cancel buttons), and
 * GetCurrentSelection hit-tests those same rectangles. A drag runs through ProcessNewPosition,
 * which stores the candidate price and flags invalid prices, and then ProcessMoveFinish, which
 * sends the rounded price to the host and resets state on success or cancel. LinkTools pairs an SL
 * tool with an SLL follower that is moved by the same tick distance while dragging.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Charting
{
    using AppContext2 = AppHost.AppContext2;
    using advancedChartPanelContext = ChartStyles.ChartPanelContext;
    using TradeOrder = OrderTypes.ProtectiveOrder;
    using OrderBase = OrderTypes.PositionBase;
    using FXOrder = OrderTypes.PositionBase;
    using PositionItem = OrderTypes.Position2;
    using TradeItem = OrderTypes.PositionBase;
    using TextFormats = Localization.TextFormats;
    using ChartStyles;
    using StringFormats = Localization.TextFormats;
    internal partial class SlTpOrderTool : TradingChartTool, IDisposable
    {
        /// <summary>The stop-limit order code (a stop with a limit price), drawn at its stop price.</summary>
        private const int OrderTypeStopLimit = 10033;

        /// <summary>
        /// For a TP leg, the SL/TP order must exist and be activated. A "dummy" leg has no SL/TP
        /// order but has a parent, as with an order's own SL/TP setting. A dummy SL is refused when
        /// OrderValidator.IsAssetClass holds for its instrument and account. Otherwise the leg can
        /// be cancelled when CheckCancel allows the SL/TP order, or, for a dummy leg, when the
        /// parent passes the OCO check.
        /// </summary>
        protected virtual bool AllowCancelOrder
        {
            get
            {
                if (ftk == SLTPOrder.TP)
                    if (fte == null || !fte.IsActivatedLimit) // hide if parent order is inactive
                        return false;

                var stop = ftd as TradeOrder;
                var dummyOrder = (fte == null) && ftd != null;

                if (ftk == SLTPOrder.SL && dummyOrder && OrderValidator.IsAssetClass(stop.GetInstrument(), stop.GetAccount()))
                    return false;

                return OrderValidator.CheckCancel(fte, false, false, false).Allowed || dummyOrder && OrderValidator.isOCO(stop).Allowed;
            }
        }

        /// <summary>
        /// Asks trading supervision for permission on the parent's account and instrument with
        /// operation code 10034. Only the TP leg has the extra activation gate.
        /// </summary>
        protected virtual bool AllowTS
        {
            get
            {
                if (ftk == SLTPOrder.TP)
                    if (fte == null || !fte.IsActivatedLimit) // hide if parent order is inactive
                        return false;

                var request = new TradingSupervisionRequest(new List<Account> { ftd.GetAccount() },
                                    ftd.GetInstrument(), 10034, ftd.AccountId);
                request.InternalTradingControl = true;

                return OrderValidator.GetTradingSupervisionPermissions(request).Allowed;
            }
        }

        /// <summary>
        /// First gate: the SL/TP order must pass the OCO check, or, when there is none, the parent
        /// must be a protective order that passes it. SL and TP legs are then checked with
        /// CheckSlTpModify on the parent, and the SLL leg with CheckModify.
        /// </summary>
        protected virtual bool AllowModify
        {
            get
            {
                var stop = ftd as TradeOrder;
                var dummyOrder = (fte == null) && stop != null;

                if (!OrderValidator.isOCO(fte).Allowed && !(dummyOrder && OrderValidator.isOCO(stop).Allowed))
                    return false;

                return (ftk != SLTPOrder.SL && ftk != SLTPOrder.TP) ? OrderValidator.CheckModify(ftd).Allowed
                                                                      : OrderValidator.CheckSlTpModify(ftd).Allowed;
            }
        }

        /// <summary>
        /// Breakeven is offered only for a position parent, and only when all of these hold: a
        /// non-retail user, an SL-type SL/TP order, the FUNCTION_SLTP session function, a
        /// flow-source position, a passed OCO check, and order type 10073 or 10030.
        /// </summary>
        protected bool AllowBreakeven
        {
            get
            {
                var trade = ftd as PositionItem;

                return trade != null
                   && !Utils.IsRetail()
                   && fte.IsSLOrder
                   && UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP")
                   && Utils.IsFlowSource(trade)
                   && OrderValidator.isOCO(fte).Allowed
                   && Utils.IsOneOf(fte.OrderType, 10073, 10030);
            }
        }

        /// <summary>
        /// Without an SL/TP order, the ID is built from the parent and the leg name, so position
        /// "123" with an SL leg gives "123-SL". Otherwise it is the SL/TP order's own PositionId.
        /// </summary>
        public override string ID
        {
            get
            {
                if (fte == null)
                    return string.Concat(ftd.PositionId, "-", ftk.ToString());

                return ((FXOrder)fte).PositionId;
            }
        }

        /// <summary>
        /// The setter acts only on a real change. It pushes the new state to the parent's own chart
        /// tool and to a linked follower, so the pair expands and collapses together.
        /// </summary>
        public override bool Collapsed
        {
            get
            {
                return fsy;
            }
            set
            {
                if (fsy != value)
                {
                    fsy = value;

                    if (ftd != null)
                    {
                        var pos = ftd as PositionItem;
                        if (pos != null)
                            fuv.FindTool(pos.PositionId, typeof(PositionOverlay)).Collapsed = fsy;
                        else
                            if (((TradeOrder)ftd).GetOrderType() == OrderTypeStopLimit)
                            fuv.FindTool(ftd.PositionId, typeof(TradingOrderLine)).Collapsed = fsy;
                        else
                            fuv.FindTool(ftd.PositionId, typeof(OrderChartTool)).Collapsed = fsy;
                    }

                    if (ftl != null)
                        ftl.Collapsed = fsy;
                }
            }
        }

        public override bool Hovered
        {
            get
            {
                return base.Hovered;
            }
            set
            {
                base.Hovered = value;

                if (ftl != null)
                    ftl.Hovered = value;
            }
        }

        /// <summary>
        /// Prefers the SL/TP order and falls back to the parent when the parent is a protective
        /// order. The result is null when neither is available, and Draw treats null as false.
        /// </summary>
        public override bool? IsAllowOTHTrading
        {
            get
            {
                var order = this.fte ?? ftd as TradeOrder;
                if (order == null) return null;
                return order.AllowOTHTrading();
            }
        }

        /// <summary>
        /// buyTrade is true when the parent's opposite side is Buy, that is, when the protective
        /// leg buys.
        /// </summary>
        public override double Price
        {
            get
            {
                var slTpHolder = ftd.SlTpHolder;
                var fxInstrument = ftd.GetInstrument();
                bool buyTrade = (int)ftd.GetOppositeSide() == (int)OrderSide.Buy;
                double orderPoint = ftd.GetOpenPrice();
                switch (ftk)
                {
                    case SLTPOrder.SL:
                             // With a live order, a stop-limit SL reports its stop price and every
                             // other SL reports its open price.
                             if (fte != null)
                                return fte.GetOrderType() == OrderTypeStopLimit ? fte.GetStopPrice() : ((FXOrder)fte).GetOpenPrice();

                        // With no SL/TP order, the SL price is derived from the parent's open
                        // price and SlOffset.
                        return PriceUtils.CalculateSlTpPrice(fxInstrument, buyTrade, ftk == SLTPOrder.SL, orderPoint, slTpHolder.SlOffset, SlTpValueType.Price);

                    case SLTPOrder.SLL:
                              if (fte != null)
                                return ((FXOrder)fte).GetOpenPrice();

                        // Here ftk is SLL, so the isSL argument is false and the price is derived
                        // from tsPips.
                        return PriceUtils.CalculateSlTpPrice(fxInstrument, buyTrade, ftk == SLTPOrder.SL, orderPoint, slTpHolder.tsPips, SlTpValueType.Price);

                    case SLTPOrder.TP:
                             if (fte != null)
                                return ((FXOrder)fte).GetOpenPrice();

                        // The TP price is derived from both SlOffset and TpOffset.
                        return OffsetModeUtils.CalculateTakeProfitPrice(fxInstrument, buyTrade, orderPoint, slTpHolder.SlOffset, slTpHolder.TpOffset, SlTpValueType.Price);
                     }
                // -1 is returned for any leg value other than SL, SLL and TP.
                return -1;
            }
        }

        /// <summary>
        /// Gives each leg's distance from the parent's open price. It is either
        /// OffsetModeUtils.Difference between the open price and Price, or the holder's stored
        /// offset for that leg, whichever the SlTpValueType comparison selects. Any other leg
        /// yields NaN. DescriptionText uses this value when no drag is in progress.
        /// </summary>
        public double ResolvedPrice
        {
            get
            {
                var slTpHolder = ftd.SlTpHolder;
                switch (ftk)
                {
                    case SLTPOrder.SL:
                        return SlTpValueType.Price != SlTpValueType.PriceIncrement ? OffsetModeUtils.Difference(ftd.GetOpenPrice(), Price) : slTpHolder.SlOffset;
                       
                    case SLTPOrder.TP:
                        return SlTpValueType.Price != SlTpValueType.PriceIncrement ? OffsetModeUtils.Difference(ftd.GetOpenPrice(), Price) : slTpHolder.TpOffset;

                    case SLTPOrder.SLL:
                        return SlTpValueType.Price != SlTpValueType.PriceIncrement ? OffsetModeUtils.Difference(ftd.GetOpenPrice(), Price) : slTpHolder.tsPips;
                }

                return double.NaN;
            }
        }

        /// <summary>
        /// When an SL/TP order exists, uses that order's opposite side. Otherwise the parent's
        /// opposite side is flipped. Draw uses the result to choose buy or sell colours.
        /// </summary>
        private OrderSide SLTPOrderSide
        {
            get
            {
                return fte != null ? fte.GetOppositeSide() : (ftd.GetOppositeSide() == OrderSide.Buy ? OrderSide.Sell : OrderSide.Buy);
            }
        }

        /// <summary>
        /// Only the SL leg can be in breakeven mode. The flag is sent as SquareUp with SL
        /// modifications and flips the trailing button's click.
        /// </summary>
        private bool IsBreakeven
        {
            get
            {
                if (this.ftk != SLTPOrder.SL)
                    return false;

                return ftd.SlTpHolder.IsSlBreakeven();
            }
        }

        /// <summary>
        /// A position's SL leg is hidden once the position reports IsActivatedLimit. Apart from
        /// that, the renderer's dxi flag must be set, and positions also need dxj.
        /// </summary>
        public override bool Visible
        {
            get
            {
                bool isPosition = ftd is PositionItem;
                if (isPosition && ftk == SLTPOrder.SL && ftd.IsActivatedLimit)
                    return false;

                return fuv != null && fuv.dxi && (!isPosition || fuv.dxj);
            }
        }

        public SlTpOrderTool(FXOrder ordOrPos, TradeOrder sltpOrder, advancedChartPanelContext advancedChartPanelContext, VisualTradingChartTool renderer, SLTPOrder type)
		{
			// Starts collapsed. This is overwritten below when the parent's chart tool is found.
			fsy = true;
			// -1 marks each of these as unset. Updated, Draw, UpdateScreenPoints and
			// DescriptionText all test for -1 before using the values.
			fsz = -1;
			fta = -1;
			ftb = -1;
            ftc = -1;
            fth = -1;
            fti = -1;
            // Empty rectangles contain no point, so nothing is hit-testable until Draw lays out
            // the buttons.
            ftn = Rectangle.Empty;
            fto = Rectangle.Empty;
            
            ftk = type;
			ftd = ordOrPos;
            fte = sltpOrder;
			ftj = advancedChartPanelContext;
			fuv = renderer;
			
            // The collapsed state is inherited from the parent's tool. For orders, an
            // OrderChartTool is looked up first and a TradingOrderLine second.
            if (ftd != null)
			{
				TradingChartTool item;

                var pos = ftd as PositionItem;
                if (pos != null)
                    item = fuv.FindTool(pos.PositionId, typeof(PositionOverlay));
                else
                {
                    item = fuv.FindTool(ftd.PositionId, typeof(OrderChartTool));

                    if (item == null)
                        item = fuv.FindTool(ftd.PositionId, typeof(TradingOrderLine));
                }

				if (item != null)
					fsy = item.Collapsed;
			}

            fqq = PointDirection.Vertical;
			// Updated runs before the subscription, so the anchor point already holds a time and
			// price.
			Updated();

            // Dispose removes this subscription.
            if(fte != null)
                fte.Updated += Updated;
        }

		/// <summary>
		/// Moves the tool's anchor point to the parent's creation time and the current Price. It
		/// returns early without a parent, or when the holder reports the leg's value as equal, and
		/// then the point is left unchanged.
		/// </summary>
		public override void Updated()
		{
			if (ftd == null)
				return;

            var slTpHolder = ftd.SlTpHolder;
            if (ftk == SLTPOrder.SL && slTpHolder.IsStopEqual())
                return;

            if (ftk == SLTPOrder.SLL && slTpHolder.IsTSEqual())
                return;

            if (ftk == SLTPOrder.TP && slTpHolder.IsTPEqual())
                return;

			toolData.Points[0][0] = ftd.GetCreationTime().Ticks;
			toolData.Points[0][1] = Price;

            // Stale move state is cleared only when no drag is running and no requested price
            // (ftc) is awaiting the host's answer. While a request is pending, the label stays at
            // the requested price.
            if(!fqw.IsMoving && ftc == -1)
			    CancelMoving();

			// A follower drops the base price its leader set during a drag once it refreshes.
			if(ftm != null)
				fta = -1;
        }

		/// <summary>
		/// Ends the base move, clears the moving flag and the pending price, and resets the mouse
		/// state, which clears fth and fti. A linked follower is cancelled too.
		/// </summary>
		public override void CancelMoving()
		{
			base.ProcessMoveFinish();
			
            ftg = false;
            ftc = -1;
			ResetMouse();
			
            if(ftl != null)
                ftl.CancelMoving();
		}

		public override void Draw(Graphics gr, ChartWindow window, DrawParams param)
		{
			// Nothing is drawn while the renderer's dxi flag is false, which is the same flag
			// Visible checks.
			if (!fuv.dxi)
				return;

			try
			{
				// The anchor x is kept at least 9 px inside the clip's left edge. When the
				// renderer's dxk flag is set, it is pinned at 15 px.
				var left = (int)gr.ClipBounds.X;
				var right = (int)gr.ClipBounds.Right;
				int moveX = fqo[0][0];

				if (moveX < left + 9)
					moveX = left + 9;

				if (fuv.dxk)
					moveX = left + 15;

				// During a drag (fth) or while a request is pending (ftc), the label follows the
				// dragged pixel fti instead of the screen point.
				var moveY = fqo[0][1];
				if (fth != -1 || ftc != -1)
					moveY = (int)fti;

				// Drawing is skipped when both x and the clip's right edge are negative, or when y
				// lies beyond ±999999999.
				if (moveX < 0 && right < 0 || moveY >= 999999999.9999999 || moveY >= 999999999.9999999 || moveY <= -999999999.9999999 || moveY <= -999999999.9999999)
					return;

				// Any non-zero selection mode counts as hovered and picks the highlighted brushes.
				bool hov = (int)fqv.Mode != 0;

                var stopOrder = ftd as TradeOrder;
				// The label starts 17 px right of the anchor, and 41 px further for a stop-limit
				// parent. For example, anchor 9 gives x 26, or 67 for a stop-limit parent.
				fwq.X = moveX - 8 + 25 + (stopOrder != null && stopOrder.GetOrderType() == OrderTypeStopLimit ? 41 : 0);
				fwq.Y = moveY - fwq.Height / 2;
				// With the 21 px height, the label is 22 px wide.
				fwq.Width = fwq.Height + 1;
                			
				// A TP label is moved right by one label width.
				if(ftk == SLTPOrder.TP)				
					fwq.X += fwq.Width;

				// The buttons, price line and axis label are drawn only when the anchor lies
				// inside the clip. The connection line below is drawn either way.
				if (gr.ClipBounds.Contains(moveX, moveY))
				{
					// Line pen: the buy pen (dxc) for a buying leg, the sell pen (dxd) otherwise,
					// and gray while moving.
					bool bBuy = SLTPOrderSide == OrderSide.Buy;
					Pen p = fuv.dxc;
					if (!bBuy)
						p = fuv.dxd;
					
                    if (ftg)
						p = fuw;

					// Background and separator pens are neutral while moving and buy or sell
					// colours otherwise. The highlighted variant is used while hovered.
					Brush b = null;
                    Pen lp = null;
					if (ftg)
					{
						b = hov ? fvx : fvw;
                        lp = fwe;
					}
					else if (bBuy)
                    {
						b = hov ? fvv : fvu;
                        lp = fwf;
                    }
                    else
                    {
						b = hov ? fvq : fvp;
                        lp = fwg;
                    }

                    int size = 0;
                    ThemeManager.DrawButtonFrame(gr, b, null, new Rectangle(fwq.X, fwq.Y - 1, fwq.Width, fwq.Height + 1), null, AdvancedButtonGroupLocation.None, true, 7);
                    gr.DrawLine(lp, fwq.Right - 1, fwq.Top, fwq.Right - 1, fwq.Bottom - 1);
                    gr.DrawString(ftk.ToString(), fva, Brushes.White, fwq, StringFormats.CenterCenter);
                    
                    // The overnight segment is 23 px wide only when IsAllowOTHTrading is true.
                    // Otherwise its width is 0, so it is neither drawn nor hit.
                    fws = new Rectangle(fwq.Right, fwq.Top, IsAllowOTHTrading ?? false ? 23 : 0, fwq.Height);
                    if (fws.Width != 0)
                    {
                        gr.FillRectangle(b, fws);
                        gr.DrawImage(fvh, fws.AdjustPositionToSize(fvh.Size));
                        gr.DrawLine(lp, fws.Right - 1, fws.Top, fws.Right - 1, fws.Bottom - 1);
                    }

                    // When expanded, the description and the buttons follow the overnight segment
                    // from left to right.
                    if (!Collapsed)
                    {
						string descr = DescriptionText();
						// Adds 10 px to the measured text width, leaving 5 px on each side because
						// the text starts at X + 5. An empty description takes no width.
						int descrWidth = String.IsNullOrEmpty(descr) ? 0 : (int)gr.MeasureString(descr, fva).Width + 10;

                        fwr = new Rectangle(fws.Right, fws.Top, descrWidth, fws.Height);
                        if (fwr.Width != 0)
                        {
                            gr.FillRectangle(b, fwr);
                            gr.DrawString(descr, fva, Brushes.White, fwr.X + 5, fwr.Y + (fwr.Height / 2), StringFormats.LeftCenter);
                        }

                        // startX moves right as each optional button is appended, in the order
                        // trailing, breakeven, cancel. When the dragged price is invalid (ftf), no
                        // button is drawn.
                        int startX = fwr.Right;
                        if (!ftf)
                        {

                            if (ftk == SLTPOrder.SL || ftk == SLTPOrder.TP)
                            {
                                // The trailing button appears only on SL and TP legs, for
                                // non-retail users, when AllowTS holds.
                                if (AllowTS && !Utils.IsRetail())
                                {
                                    var tralingBrush = b;

                                    // A breakeven SL being moved gets the neutral highlight.
                                    // Otherwise the side's highlight is used while the trailing
                                    // area is hovered or breakeven is on.
                                    if (ftg && IsBreakeven) tralingBrush = fvt;
                                    else
                                    {
                                        if (IsTrailingStopIsToBeChanged || IsBreakeven)
                                            tralingBrush = bBuy ? fvs : fvr;
                                    }

                                    ftn = new Rectangle(startX, fwr.Y, fwq.Width, fwq.Height);
                                    gr.FillRectangle(tralingBrush, ftn);
                                    gr.DrawLine(lp, ftn.Left - 1, ftn.Top, ftn.Left - 1, ftn.Bottom - 1);
                                    gr.DrawImageUnscaledAndClipped(fvj, new Rectangle(ftn.AdjustPositionToSize(fvj.Size), fvj.Size));

                                    startX = ftn.Right;
                                }
                            }

                            if (AllowBreakeven)
                            {
                                var breakevenBrush = b;

                                if (IsBreakevenToBeChanged)
                                    breakevenBrush = bBuy ? fwa : fwb;

                                // The breakeven button is half the label height wide (21 / 2 = 10
                                // px), one pixel taller and shifted up by one.
                                fto = fwr;
                                fto.Width = fto.Height / 2;
                                fto.Height += 1;
                                fto.Y -= 1;
                                fto.X = startX;

                                ThemeManager.DrawButtonFrame(gr, breakevenBrush, null, fto, null, AdvancedButtonGroupLocation.Last, true, 7);
                                gr.DrawLine(lp, fto.Left - 1, fto.Top + 1, fto.Left - 1, fto.Bottom - 1);
                                gr.DrawImageUnscaled(fvk, fto.AdjustPositionToSize(fvk.Size));
                                // Resetting to None after the breakeven button makes the cancel
                                // button that follows be framed on its own and skips its
                                // separator. Without a breakeven button, fwv keeps its earlier
                                // value.
                                fwv = AdvancedButtonGroupLocation.None;
                                // Leaves a 3 px gap before the cancel button.
                                startX = fto.Right + 3;
                            }

                            // Cancel needs permission, a non-retail user, and chart performance
                            // mode off. Otherwise its rectangle is emptied so clicks miss it.
                            if (AllowCancelOrder && !Utils.IsRetail() && !param.Settings.Performance.Enabled)
                            {
                                fwu = fwr;
                                fwu.Width = fwu.Height;
                                fwu.Height += 1;
                                fwu.Y -= 1;
                                fwu.X = startX;

                                ThemeManager.DrawButtonFrame(gr, b, null, fwu, null, fwv, true, 7);

                                if (fwv != AdvancedButtonGroupLocation.None)
                                    gr.DrawLine(lp, fwu.Left - 1, fwu.Top + 1, fwu.Left - 1, fwu.Bottom - 1);

                                gr.DrawImageUnscaled(fvi, fwu.AdjustPositionToSize(fvi.Size));

                                startX = fwu.Right;
                            }
                            else
                                fwu = Rectangle.Empty;

                            // size is the right edge of the last drawn element, and the horizontal
                            // price line starts there.
                            size = startX;
						}
                        else
                            size = fwr.Width + fws.Width + fwq.Width + fwq.Left;
                    }
                    else
                    {
                        // When collapsed, the description and buttons are emptied so hit tests
                        // miss them, and the line starts after the overnight segment.
                        fwr = Rectangle.Empty;
                        fwu = Rectangle.Empty;
                        ftn = Rectangle.Empty;
                        size = fws.Right;
                    }

                    // The price line runs from size to the clip's right edge, provided moveX +
                    // size leaves at least 3 px before that edge.
                    if (moveX + size <= right - 3)
                        gr.DrawLine(p, size, moveY, right, moveY);
                        
                    // While dragging or moving, a second line extends left from the label to x =
                    // 0.
                    if (fth != -1 || ftg)
						gr.DrawLine(p, moveX - 8 - 5, moveY, 0, moveY);


                    // The price label on the axis shows when expanded, hovered or moving. It uses
                    // buy or sell colours, or gray while moving.
                    if (!Collapsed || hov || Hovered || ftg)
					{
						Brush b1 = bBuy ? fuy : fuz;

						if(ftg)						
							b1 = fux;

						double moveP;
						// Priority: the pending price first, then the live dragged price, then
						// Price. The text is formatted before the scale conversion, so it shows
						// the real price while the marker is placed on the converted percent or
						// relative value.
						if (ftc != -1)
							moveP = ftc;
						else
							moveP = fth != -1 ? fth : Price;

						string s = ftd.GetInstrument().formatPrice(moveP, true);

						DataMode scaleType = window.fid.ScaleSettings != null ? window.fid.ScaleSettings.ScaleType : DataMode.Regular;
						switch (scaleType)
						{
							case DataMode.Percent:
								moveP = window.fid.ScaleSettings.LogScale.ToScale(moveP);
								break;

							case DataMode.Relative:
								moveP = window.fid.ScaleSettings.InverseLogScale.ToScale(moveP);
								break;
						}

						param.Labels.Add(new ChartDrawItem(MarkerKind.StopEntry, moveP, b1, s, null, null, null, -1));
					}
                }

                // Connects the label to the parent's open-price pixel fsz. When a visible leader
                // exists, it connects to the leader's row instead, using the leader's dragged
                // pixel while that is set.
                if (!Collapsed || hov || ftg)
				{
					var p = fuv.dxc;
					if (ftd.GetOppositeSide() == OrderSide.Sell)
						p = fuv.dxd;

					if (ftg)
						p = fuw;

					int y = fsz;
					
					if (ftm != null && ftm.Visible)
						y = ftm.fti != -1 ? (int)ftm.fti : ftm.fqo[0][1];

					// The target rectangle sits 14 px left of the label at the chosen y.
					OrderChartTool.DrawConnectionLine(gr, p, fwq, new Rectangle(fwq.X - 14, y - fwq.Height / 2, fwq.Width, fwq.Height));
				}
			}
			catch 
			{ }
		}

		/// <summary>
		/// After the base update, recomputes fsz as the rounded pixel of the parent's open price,
		/// passed through the log or inverse-log scale for percent and relative scales. While fta
		/// or ftb is set, fsz is left alone, which keeps the y a leader assigned during a drag.
		/// </summary>
		public override void UpdateScreenPoints(ChartWindow window, ChartSeries2 cashItemSeries = null)
		{
			base.UpdateScreenPoints(window, cashItemSeries);

			if(ftd!=null && fta==-1 && ftb==-1)
			{
				DataMode scaleType = window.fid.ScaleSettings != null ? window.fid.ScaleSettings.ScaleType : DataMode.Regular;
				switch (scaleType)
				{
					case DataMode.Regular:
						{
							double price = ftd.GetOpenPrice();
							fsz = (int)Math.Round((double)window.fie.PriceToValue(price), 0);
						}
						break;

					case DataMode.Percent:
						{
							double price = ftd.GetOpenPrice();
							price = window.fid.ScaleSettings.LogScale.ToScale(price);
							fsz = (int)Math.Round((double)window.fie.PriceToValue(price), 0);
						}
						break;

					case DataMode.Relative:
						{
							double price = ftd.GetOpenPrice();
							price = window.fid.ScaleSettings.InverseLogScale.ToScale(price);
							fsz = (int)Math.Round((double)window.fie.PriceToValue(price), 0);
						}
						break;
				}
			}
		}

		/// <summary>
		/// A tool being moved is never selectable. Otherwise any hit area selects it.
		/// </summary>
		public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
		{
			if (ftg)
				return false;

			return GetCurrentSelection(x, y) != HitArea.NoSelection;
		}

		protected override HitArea GetCurrentSelection(int x, int y)
		{
			HitArea res = HitArea.NoSelection;
			
            // The checks run in priority order. Label and overnight map to EffectiveTime, cancel
            // to CloseAll, description to StopLoss, then trailing and breakeven.
            if (fwq.Contains(x, y) || fws.Contains(x, y))
				res = HitArea.EffectiveTime;
            else if (fwu.Contains(x, y))
                res = HitArea.CloseAll;
			else if (fwr.Contains(x, y))
				res = HitArea.StopLoss;
            else if (ftn.Contains(x, y))
                res = HitArea.TrailingStop;
            else if (fto.Contains(x, y))
                res = HitArea.Breakeven;

			return res;
        }

		/// <summary>
		/// A drag can start only from the label or the description, only when modification is
		/// allowed, and only for non-retail users. It starts once the vertical travel from
		/// fqw.StartY reaches MinDistanceForStartMoving; with StartY 100 and a minimum of 5, y 95
		/// or 105 starts it.
		/// </summary>
		public override bool CheckMinDistanceForStartMoving(int x, int y)
		{
			HitArea activeItem = ((SelectionState)fqv).hjb;

			if (this.AllowModify && !Utils.IsRetail())
			{
				if (activeItem == HitArea.EffectiveTime || activeItem == HitArea.StopLoss)
					return Math.Abs(fqw.StartY - y) >= MinDistanceForStartMoving;
			}

			return false;
		}

		public override void ProcessNewPosition(ChartWindow window, int x, int y, ChartSeries2 cashItemSeries = null)
		{
			// The moving flag is set even when modification is refused, so the label greys and
			// stays unselectable until the move is reset.
			ftg = true;
            if (this.AllowModify)
            {

                base.ProcessNewPosition(window, x, y, cashItemSeries);
                // The scale comes from the series settings and falls back to Regular when there is
                // no series or no settings. The pointer y is then converted into the candidate
                // price fth.
                DataMode scaleType = cashItemSeries?.Settings != null ? cashItemSeries.Settings.ScaleType : DataMode.Regular;
                switch (scaleType)
                {
                    case DataMode.Regular:
                        fth = window.fie.PriceToPixel(y);
                        break;

                    case DataMode.Percent:
                        if (cashItemSeries?.Settings != null)
                            fth = cashItemSeries.Settings.LogScale.FromScale(window.fie.PriceToPixel(y));
                        break;

                    case DataMode.Relative:
                        if(cashItemSeries?.Settings != null)
                            fth = cashItemSeries.Settings.InverseLogScale.FromScale(window.fie.PriceToPixel(y));
                        break;
                }
                // fti keeps the raw pointer y so Draw can place the label there.
                fti = y;
                // For positions, the dragged price is checked against the open spread price. When
                // the SL/TP order has a trigger type and a valid last quote exists, the bid or ask
                // spread from that quote is used instead.
                if (ftd is PositionItem)
				{
					double spreadPrice = ftd.GetSpreadValueForOpen();

					if (fte.TriggerType.HasValue)
					{
						Quote1Message quote = ftd.GetInstrument().GetLastQuote(QuoteValid.Valid);
						if (quote != null)
							spreadPrice = fte.TriggerType.Value == TriggerPrice.Bid ? quote.BidSpread(ftd.GetAccount(), ftd.GetInstrument()) : quote.AskSpread(ftd.GetAccount(), ftd.GetInstrument());
					}

					// For an SL-type order on the SL leg, the price is invalid above the reference
					// when the opposite side is Buy, and below it otherwise. For an SL-type order
					// on any other leg, ftf keeps its value. A non-SL order uses the reverse rule.
					if (fte.IsSLOrder)
					{
						if (ftk == SLTPOrder.SL){
                            ftf = ( ftd.GetOppositeSide() == OrderSide.Buy ) ? fth > spreadPrice : fth < spreadPrice;
                        }
					}
					else									
                        ftf = ( ftd.GetOppositeSide() == OrderSide.Buy ) ? fth < spreadPrice : fth > spreadPrice;
				}
				else
				{
					// For orders, the rounded dragged price is compared with the order's open
					// price. With opposite side Buy and open price 1.2000, an SL dragged to 1.2005
					// or exactly 1.2000 is invalid, and 1.1990 is valid. SLL uses the reverse
					// rule, and TP is not checked.
					var order = (TradeOrder)ftd;
					double orderPoint = order.GetOpenPrice();
					
					switch (ftk)
					{
						case SLTPOrder.SL:
							ftf = ( ftd.GetOppositeSide() == OrderSide.Buy ) ?
								   ftd.GetInstrument().roundPrice(fth) >= orderPoint :
								   ftd.GetInstrument().roundPrice(fth) <= orderPoint;
							break;

						case SLTPOrder.SLL:
							ftf = ( ftd.GetOppositeSide() == OrderSide.Buy ) ?
								   ftd.GetInstrument().roundPrice(fth) <= orderPoint :
								   ftd.GetInstrument().roundPrice(fth) >= orderPoint;
							break;
					}
				}

				// The last pointer price is kept in ftc, so after ResetMouse clears fth the label
				// holds the requested price until the host answers.
				if (fth != -1)
                    ftc = fth;

				// A linked follower is dragged along with this leg. It is marked moving, its
				// anchor pixel becomes the pointer y, and its base price becomes the parent's open
				// price, which stops its UpdateScreenPoints from recomputing fsz.
				if(ftl != null)
                {
                    ftl.ftg = true;
                    ftl.fsz = y;
                    ftl.fta = ftd.GetOpenPrice();

                    double basePrice = this.Price;
                    // The tick count between this leg's price and the follower's is applied, with
                    // the sign of their price difference, to the rounded new price. This keeps the
                    // follower the same number of ticks away.
                    decimal pipStep = ftd.GetInstrument().CaclulateTicks(basePrice, (decimal)ftl.Price - (decimal)basePrice, false);
                    double newPrice = fth;

                    ftl.fth = (double)ftd.GetInstrument().CalculatePrice(ftd.GetInstrument().roundPrice(newPrice), pipStep * Math.Sign(ftl.Price - basePrice), false);

                    // The follower's new price is mapped back to a rounded pixel through the same
                    // scale.
                    switch (scaleType)
                    {
                        case DataMode.Regular:
                            ftl.fti = (int)Math.Round((double)window.fie.PriceToValue(ftl.fth), 0);
                            break;
                        case DataMode.Percent:
                            ftl.fti = (int)Math.Round((double)window.fie.PriceToValue(cashItemSeries.Settings.LogScale.ToScale(ftl.fth)), 0);
                            break;
                        case DataMode.Relative:
                            ftl.fti = (int)Math.Round((double)window.fie.PriceToValue(cashItemSeries.Settings.InverseLogScale.ToScale(ftl.fth)), 0);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// An invalid drag sends nothing: the state is reset and the point refreshed. ResetMouse
        /// still runs in the finally block, and any exception is swallowed.
        /// </summary>
        public override void ProcessMoveFinish()
		{
            try
            {
                base.ProcessMoveFinish();
                if (ftf)
                {
                    ResetDragState();
                    Updated();
                    return;
                }

                HitArea activeItem = ((SelectionState)fqv).hjb;
                // Only drags from the label, the description or a TakeProfit area produce a
                // request.
                if (activeItem == HitArea.EffectiveTime || activeItem == HitArea.StopLoss || activeItem == HitArea.TakeProfit)
                {
                    // The price is rounded by the instrument when one is available.
                    double price = ftd.GetInstrument() != null ? ftd.GetInstrument().roundPrice(fth) : fth;
                    VisualTradingAction action;
                    // The leg picks the action: ORDER_SL, changeTrailingStop or ORDER_TP. Success
                    // resets and refreshes, and cancel only resets, which snaps the label back.
                    if (ftk == SLTPOrder.SL)
                        action = VisualTradingAction.ORDER_SL;
                    else if (ftk == SLTPOrder.SLL)
                        action = VisualTradingAction.changeTrailingStop;
                    else
                        action = VisualTradingAction.ORDER_TP;

                    ((IVisualTradingHost)ftj).VisualTrading(ftd, action, new TradingContext { NewPrice = price, SquareUp = IsBreakeven, OnSuccess = new UpdateCallback(OnModifySuccess), OnCancel = new UpdateCallback(ResetDragState) });
                }
            }
            catch
            { }
            finally
            {
                ResetMouse();
            }
        }

		public override void ProcessClick()
		{
			var selection = (SelectionState)fqv;
			// Acts only when hjb and hjc hold the same area. Every click ends with ResetMouse.
			if (selection.hjb == selection.hjc)
			{
				switch (selection.hjb)
				{
					case HitArea.EffectiveTime :
                    case HitArea.StopLoss:
						// Clicking the label or the description toggles collapse, which also
						// spreads to the parent's tool and the follower.
						Collapsed = !Collapsed;
						break;

                    // Retail users cannot cancel. SL and TP legs send CancelStopLoss, and SLL
                    // sends cancelTrailingStopOrder.
                    case HitArea.CloseAll:
                        if (Utils.IsRetail())
                            break;

                        ((IVisualTradingHost)ftj).VisualTrading(ftd, (this.ftk == SLTPOrder.SL || this.ftk == SLTPOrder.TP) ? VisualTradingAction.CancelStopLoss : VisualTradingAction.cancelTrailingStopOrder, null);
						break;

                    // Re-sends the SL at its current price with SquareUp inverted from
                    // IsBreakeven, so each click toggles breakeven mode.
                    case HitArea.TrailingStop:
                        if (Utils.IsRetail())
                            break;

                        ((IVisualTradingHost)ftj).VisualTrading(ftd, VisualTradingAction.ORDER_SL, new TradingContext { NewPrice = Price, SquareUp = !IsBreakeven });
                        break;

                    case HitArea.Breakeven:
                        // The breakeven button opens the chart's context menu with a synthetic
                        // left click at (-1, -1).
                        fuv.Chart.GetContextMenu(new MouseEventArgs(MouseButtons.Left, 1, -1, -1, 0), fuv.Chart);
                        break;
                }
			}

			ResetMouse();
		}

        /// <summary>
        /// Clears the drag first so that Updated, no longer blocked by a pending price, moves the
        /// point to the confirmed value.
        /// </summary>
        private void OnModifySuccess()
        {
            ResetDragState();
            Updated();
        }

        /// <summary>
        /// Clears the pending price, ftb, the dragged pixel and the moving flag, and does the same
        /// for the follower.
        /// </summary>
        protected void ResetDragState()
        {
            ftc = -1;
            ftb = -1;
            fti = -1;
            ftg = false;

            if (ftl != null)
                ftl.ResetDragState();
        }

		/// <summary>
		/// Clears the active area, the invalid flag and the dragged price. The dragged pixel
		/// survives while a price is pending, so the label stays at the requested position.
		/// </summary>
		protected override void ResetMouse()
		{
			((SelectionState)fqv).hjb = HitArea.NoSelection;
            ftf = false;
            fth = -1;
            if (ftc == -1)
                fti = -1;
		}

		/// <summary>
		/// Uses the active area or, when there is none, the hovered one. The label and the
		/// description show the hover or moving cursor only when modification is allowed;
		/// everything else gets the default.
		/// </summary>
		internal override Cursor GetCursor(ChartHitMouseEventArgs e)
		{
			var selection = (SelectionState)fqv;
			switch (selection.hjb == HitArea.NoSelection ? selection.hjc : selection.hjb)
			{
				case HitArea.EffectiveTime :
				case HitArea.StopLoss :
					if(!this.AllowModify) return null;
                    return fqw.IsMoving ? fwk : fwj;
			}
			return null;
		}

        /// <summary>
        /// Tooltip text is chosen by the hovered area. Areas without text, such as trailing, fall
        /// back to the base tooltip.
        /// </summary>
        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            string msg = string.Empty;
            switch (((SelectionState)fqv).hjc)
            {
                case HitArea.EffectiveTime:
                    msg = Localization2.Translate("TradeTool.Order");
                    break;
                case HitArea.StopLoss:
                    msg = Localization2.Translate("TradeTool.Tick and P/L");
                    break;
                case HitArea.CloseAll:
                    msg = Localization2.Translate("TradeTool.Cancel order");
                    break;
                case HitArea.Breakeven:
                    msg = Localization2.Translate("TradeTool.Breakeven");
                    break;


                default:
                    msg = null;
                    break;
            }

            return (!string.IsNullOrEmpty(msg)) ? new ChartTooltip(msg, TooltipTypes.TooltipAlignment.Center, default(Rectangle)) : base.GetTooltip(e);
        }

        /// <summary>
        /// Draw uses this to highlight the trailing button while it is hovered.
        /// </summary>
        private bool IsTrailingStopIsToBeChanged
        {
            get
            {
                var availability = this.fqv as SelectionState;

                return availability != null && availability.hjc == HitArea.TrailingStop;
            }
        }

        /// <summary>
        /// Draw uses this to highlight the breakeven button while it is hovered.
        /// </summary>
        private bool IsBreakevenToBeChanged
        {
            get
            {
                var availability = this.fqv as SelectionState;

                return availability != null && availability.hjc == HitArea.Breakeven;
            }
        }

        public override void Dispose()
        {
            // Unsubscribing before the reference is cleared stops later order updates from calling
            // Updated on this tool.
            if(fte != null)
            {
                fte.Updated -= Updated;
                fte = null;
            }

            ftd = null;
            
            base.Dispose();
        }

        /// <summary>
        /// Builds "P/L offset ticks" for the label. P/L comes from FormatProfitLoss on the amount
        /// of the SL/TP order, or of the parent when there is none. The offset is the tick distance
        /// converted to the instrument's offset mode with its suffix. The tick count is the live
        /// difference during an SL/TP drag and ResolvedPrice otherwise.
        /// </summary>
        public override string DescriptionText()
        {
            // An invalid dragged price replaces the text with a translated warning.
            if (ftf)
                return Localization2.Translate("chart.visualTrading.Invalid price");

            // A follower linked to its leader shows no description; the leader's label carries the distance.
            if (ftm != null)
                return string.Empty;

            var assetClass = ftd.GetInstrument();

            double basePrice = ftd.GetOpenPrice();
            double newPrice = Price;

            // A base price set through fta or ftb counts as changing the trailing stop for an
            // order. A drag with no such base counts as an SL/TP change.
            bool isChangingTSForOrder = fta != -1 || ftb != -1;
            bool isMoving = fth != -1 || ftc != -1;
            bool isChangingSLTP = isMoving && !isChangingTSForOrder;

            // fta wins over ftb. The chosen base is rounded by the instrument.
            if(isChangingTSForOrder)
            {
                if(fta != -1)
                    basePrice = fta;
                else
                    basePrice = ftb;

                basePrice = assetClass.roundPrice(basePrice);
            }


            // The live dragged price wins over the pending one, then it is rounded.
            if(isMoving)
            {
                if (fth != -1)
                    newPrice = fth;
                else
                    newPrice = ftc;

                newPrice = assetClass.roundPrice(newPrice);
            }

            var offsetMode = PriceUtils.GetOffsetMode(assetClass);

            double convertedDiff = PriceUtils.ConvertOffset((double)PriceUtils.GetTickDistance(basePrice, newPrice, assetClass), assetClass, offsetMode);
            double amount = (fte != null) ? ((FXOrder)fte).GetAmount() : ftd.GetAmount();
            string ticksDiffStr = FormatProfitLoss(ftd, basePrice, newPrice, amount);
            string ticksPLStr = PriceUtils.FormatOffset(convertedDiff, assetClass, offsetMode) + PriceUtils.GetOffsetSuffix(offsetMode);
            string ticksFromCPStr = PriceUtils.FormatOffset(isChangingSLTP ? OffsetModeUtils.Difference(basePrice, newPrice) : this.ResolvedPrice, assetClass, OffsetModeView.Ticks) + PriceUtils.GetOffsetSuffix(OffsetModeView.Ticks);

            return ticksDiffStr + " " + ticksPLStr + " " + ticksFromCPStr;
        }

        /// <summary>
        /// Links one leader to one follower, and only when both are given. The follower then draws
        /// no description and connects to the leader's row.
        /// </summary>
        public static void LinkTools(SlTpOrderTool slOrderTool, SlTpOrderTool sllOrderTool)
        {
            if (slOrderTool != null && sllOrderTool != null)
            {
                slOrderTool.ftl = sllOrderTool;
                sllOrderTool.ftm = slOrderTool;
            }
        }

        /// <summary>
        /// Each side is cleared on its own, so either argument may be null.
        /// </summary>
        public static void UnlinkTools(SlTpOrderTool slOrderTool, SlTpOrderTool sllOrderTool)
        {
            if (slOrderTool != null)
                slOrderTool.ftl = null;

            if (sllOrderTool != null)
                sllOrderTool.ftm = null;
        }

        #region Fields

        protected internal double changeOriginPrice;
        /// <summary>
        /// Backing value of Collapsed.
        /// </summary>
        protected internal bool fsy;
        /// <summary>
        /// Pixel y of the parent's open price, where the connection line ends. It is -1 until
        /// UpdateScreenPoints runs, and a leader overwrites it with the pointer y during a drag.
        /// </summary>
        protected internal int fsz;
        /// <summary>
        /// Base price a leader gives its follower during a drag, or -1. A follower clears it in
        /// Updated.
        /// </summary>
        protected internal double fta;
        /// <summary>
        /// Second base-price source for DescriptionText, or -1. ResetDragState clears it.
        /// </summary>
        protected internal double ftb;
        /// <summary>
        /// Price requested by the last drag, kept after release until success or cancel, or -1.
        /// </summary>
        protected internal double ftc;
        /// <summary>
        /// True while the dragged price is invalid. It hides the buttons, shows the warning and
        /// blocks the request.
        /// </summary>
        protected internal bool ftf;
        /// <summary>
        /// True while moving. It greys the label and blocks selection.
        /// </summary>
        protected internal bool ftg;
        /// <summary>
        /// Live dragged price, or -1 when no drag is running.
        /// </summary>
        protected internal double fth;
        /// <summary>
        /// Pixel y of the dragged price, or -1.
        /// </summary>
        protected internal int fti;
        /// <summary>
        /// The leg this tool draws.
        /// </summary>
        protected internal SLTPOrder ftk;
        /// <summary>The order or position the SL/TP belongs to.</summary>
        public OrderBase Order { get => ftd; set => ftd = value; }
        /// <summary>The SL/TP order itself (null when the leg is an order's own SL/TP setting).</summary>
        public TradeOrder SlTpOrder => fte;
        protected internal FXOrder ftd;
        protected internal TradeOrder fte;
        /// <summary>
        /// Cast to IVisualTradingHost for every trade request.
        /// </summary>
        protected internal advancedChartPanelContext ftj;
        // The label's resources are the trading lines' shared ones (TradingChartTool): the font, the
        // buy / sell / moving backgrounds (plain, hovered), separators and axis brushes, the button
        // images and the cursors.
        protected internal Font fva => LabelFont;
        protected internal Image fvh => overnightButtonImage;
        protected internal Image fvi => closeIcon;
        /// <summary>
        /// The bitmap is fetched from the active theme on every access.
        /// </summary>
        protected internal Image fvk => ThemeManager.Instance.ActiveTheme.GetBitmap("components.sl_tp.12x12_breakeven_arrow.png", false);
        protected internal Brush fuy => BuyPriceBrush;
        protected internal Brush fuz => SellPriceBrush;
        protected internal Brush fvp => SellBackground;
        protected internal Brush fvq => SellBackgroundHighlighted;
        protected internal Brush fvr => SellBackgroundHighlighted;
        protected internal Brush fvs => BuyBackgroundHighlighted;
        protected internal Brush fvu => BuyBackground;
        protected internal Brush fvv => BuyBackgroundHighlighted;
        protected internal Brush fvw => NeutralBackground;
        protected internal Brush fvx => NeutralBackgroundHighlighted;
        protected internal Brush fwa => BuyBackgroundHighlighted;
        protected internal Brush fwb => SellBackgroundHighlighted;
        protected internal Cursor fwj => hoverCursor;
        protected internal Cursor fwk => MovingCursor;
        /// <summary>
        /// Follower moved along with this tool.
        /// </summary>
        protected internal SlTpOrderTool ftl;
        /// <summary>
        /// Leader this tool follows.
        /// </summary>
        protected internal SlTpOrderTool ftm;
        /// <summary>
        /// Trailing button area, kept for hit testing.
        /// </summary>
        protected internal Rectangle ftn;
        /// <summary>
        /// Breakeven button area, kept for hit testing.
        /// </summary>
        protected internal Rectangle fto;
        /// <summary>
        /// Renderer that holds the chart tools. It supplies FindTool, the visibility flags and the
        /// buy and sell pens.
        /// </summary>
        protected internal VisualTradingChartTool fuv;
        protected internal Pen fuw => grayPen;
        protected internal Brush fux => grayBrush;
        protected internal Image fvj => trailingIcon;
        protected internal Brush fvt => NeutralBackgroundHighlighted;
        protected internal Pen fwe => LightGrayPen;
        protected internal Pen fwf => buyBorderPen;
        protected internal Pen fwg => sellBorderPen;
        // The SL/TP label, as tall as the order line's SL/TP buttons (its width follows the height).
        protected internal Rectangle fwq = new Rectangle(0, 0, 0, 21);
        /// <summary>
        /// Description area.
        /// </summary>
        protected internal Rectangle fwr;
        /// <summary>
        /// Overnight segment, width 0 when not shown.
        /// </summary>
        protected internal Rectangle fws;
        /// <summary>
        /// Cancel button area, emptied when cancel is not offered.
        /// </summary>
        protected internal Rectangle fwu;
        /// <summary>
        /// Button-group position used for the cancel button's frame.
        /// </summary>
        protected internal AdvancedButtonGroupLocation fwv;
        protected internal SlTpOrderTool lossLimitTool;
        public SlTpOrderTool SlLimitTool { get; set; }
        protected internal double stopBasePrice;
        protected internal bool stopMode;
        protected internal double stopPrice;
        protected internal int stopStart;
        protected internal int stopYNew;
        protected internal int stopYTarget;

        #endregion

    }
}
