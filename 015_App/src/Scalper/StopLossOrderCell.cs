/*
 * Stop-loss cell for a parent order or position, acting as either the plain stop leg or the
 * stop-limit leg, depending on the isStopLimit flag. Its price comes from the child order when
 * there is one, or else from the stop-loss or stop-limit price stored on the parent. The tooltip
 * shows the offset from the parent's price in ticks. ProcessMoveFinish and the SSL button send
 * VisualTrading actions to the controller, with callbacks that clear isMoving and dragPrice once
 * the request has been handled. The constructor subscribes to changes of the child order so the
 * cell's entry in priceMover is set again when the order becomes stop-limit; Dispose removes that
 * subscription. An extra SSL button, drawn left of the X button, switches the stop between its
 * plain and stop-limit modes when the validator allows a stop-limit order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using com.TalnoNor.Trading.cache;
using OrderEntry;
using com.TalnoNor.Trading.util;

namespace Scalper
{
    internal partial class StopLossOrderCell : ChildOrderCellBase
    {
        /// <summary>
        /// These strings supply the OrderTypeString suffix used in Id.
        /// </summary>
        const string StopLossTypeString = "SL";
        const string StopLimitTypeString = "SLL";
        /// <summary>
        /// Compared with order.GetOrderType(). StopLimitOrderType is also the order type passed to
        /// the validator in CanReplacingBySSL.
        /// </summary>
        const int StopOrderType = 10033;
        const int StopLimitOrderType = 10034;
        Image stopIcon;
        SolidBrush buyBackBrush;
        SolidBrush sellBackBrush;

        protected override string OrderTypeString => isStopLimit == false ? StopLossTypeString : StopLimitTypeString;

        public override string Id
        {
            get
            {
                // A stop-limit cell with a real order gets a suffix on the order's id: order id
                // "55" gives "55-SLL". Without an order, base.Id already ends in the type string.
                if (isStopLimit == false || order == null)
                    return base.Id;
                return $"{base.Id}-{OrderTypeString}";
            }
        }

        /// <summary>
        /// Dragging also needs the parent's instrument and account to support OSO.
        /// </summary>
        public override bool AllowDrag => base.AllowDrag && Utils.UseOSO(parentPosition.Instrument, parentPosition.GetAccount());

        /// <summary>
        /// Never allowed on an OrderTypes.Position2 parent.
        /// </summary>
        public override bool AllowSL => !(parentPosition is OrderTypes.Position2) && Utils.UseOSO(parentPosition.Instrument, parentPosition.GetAccount());

        /// <summary>
        /// A stop-limit leg can only be closed once its order exists and its limit has been
        /// activated.
        /// </summary>
        public override bool AllowClose => (isStopLimit == false || (order != null && order.IsActivatedLimit)) && base.AllowClose;

        public override double ValidPrice
        {
            get
            {
                // A stop-limit leg uses its own order price, or else the parent's stored
                // stop-limit price. The result is NaN when the parent is not an Orders2.Order2.
                if (isStopLimit)
                {
                    var current = order;
                    if (current == null)
                        return (parentPosition as Orders2.Order2)?.GetStopLimitPrice() ?? double.NaN;

                    return current.GetPrice();
                }

                if (order != null)
                {
                    // A stop-type order is placed at its stop (trigger) price. Any other order
                    // type uses its plain price.
                    if (order.GetOrderType() != StopOrderType)
                    {
                        return order.GetPrice();
                    }
                    return order.GetStopPrice();
                }

                return (parentPosition as Orders2.Order2)?.GetStopLossPrice() ?? double.NaN; 
            }
        }

        protected override string ToolInfoText
        {
            get
            {
                if (parentPosition != null)
                {
                    // offcetTicks stays NaN until one source fills it. Each later step runs only
                    // while it is still NaN, so the order of priority is: the live drag price, the
                    // stored stop-loss offset or the stop-limit sources, ValidPrice, and finally
                    // 0.
                    double offcetTicks = double.NaN;

                    decimal origPrice = parentPosition.Instrument.RoundPriceToNearestPointSize(parentPosition.GetPrice());
                    if (double.IsNaN(offcetTicks) && !double.IsNaN(dragPrice))
                    {                        
                        // Dragging to 99.50 against a parent at 100.00 passes a difference of
                        // -0.50 to CaclulateTicks.
                        offcetTicks = (double)parentPosition.Instrument.CaclulateTicks((double)origPrice, (decimal)dragPrice - origPrice, true);                        
                    }
                    if (double.IsNaN(offcetTicks))
                    {
                        if (!isStopLimit)
                        {
                            var orNil = parentPosition as Orders2.Order2;
                            // A stored offset is used only when the parent holds one, that is,
                            // when it is not NaN.
                            if (orNil != null && !double.IsNaN(orNil.GetStopLossOffset()))
                            {
                                offcetTicks = orNil.GetStopLossOffsetTicks();
                            }
                        }
                        else if (isStopLimit)
                        {
                            if (parentPosition.HasStopLossLimit)
                            {
                                var osoSLL = parentPosition as OrderTypes.Position2;
                                // A position with a live stop-limit order takes its ticks from
                                // that order's price.
                                if (osoSLL != null && osoSLL.GetStopLimitOrder() != null)
                                {
                                    offcetTicks = (double)parentPosition.Instrument.CaclulateTicks((double)origPrice, (decimal)osoSLL.GetStopLimitOrder().GetPrice() - origPrice, true);
                                }
                                else
                                {
                                    var orNil = parentPosition as Orders2.Order2;
                                    var offsetSL = orNil?.GetStopLossOffsetTicks() ?? double.NaN;
                                    var offsetSLL = (parentPosition as Orders2.Order2)?.GetStopLimitOffsetTicks() ?? double.NaN;
                                    // Otherwise the stop-limit distance is the stop offset plus
                                    // the limit offset. If either is NaN the sum is NaN, so the
                                    // step that uses ValidPrice is tried next.
                                    offcetTicks = offsetSL + offsetSLL;
                                }
                            }
                        }                                               
                    }
                    if (double.IsNaN(offcetTicks) && !double.IsNaN(ValidPrice))
                    {                        
                        offcetTicks = (double)parentPosition.Instrument.CaclulateTicks((double)origPrice, (decimal)ValidPrice - origPrice, true);
                    }
                    if (double.IsNaN(offcetTicks))
                    {
                        offcetTicks = 0;
                    }                    
                    return OffsetText(offcetTicks, true);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Whether the stop is in limit mode: the child order's type decides when there is an
        /// order, and otherwise the parent's stop-loss mode.
        /// </summary>
        bool IsLimitStopLoss
        {
            get
            {
                if (order != null)
                    return order.GetOrderType() == StopLimitOrderType;

                var osoSLL = parentPosition as Orders2.Order2;
                return osoSLL != null && osoSLL.GetStopLossMode() == OrderTypes.AccountState.OrdType_SSL_Sell;
            }
        }

        bool CanReplacingBySSL
        {
            get
            {
                // A stop-limit leg that has not yet been activated cannot be switched, and neither
                // can a cell with no parent.
                if (isStopLimit && (order == null || order.IsActivatedLimit == false))
                    return false;
                if (parentPosition == null)
                    return false;

                // Asks the validator whether a stop-limit order could be placed for the parent's
                // account, instrument and product type.
                return Session.OrderValidator.CanPlaceOrder(new Session.ValidationRequest(new List<Account> { parentPosition.GetAccount() }, parentPosition.GetInstrument(), StopLimitOrderType, parentPosition.ProductType)).IsAllowed;
            }
        }

        public StopLossOrderCell(Orders2.Order2 order, Orders2.Position3 parent, az.CellRenderer traidingRenderer) : base(order, parent, traidingRenderer)
        {
            if (this.order != null)
                this.order.SubscribeChanged(SubscribeSLLTransition);

            ThemeChanged();
        }

        void SubscribeSLLTransition()
        {
            // When the order changes into stop-limit, NaN is first passed to UpdatePrice, and then
            // the order price, rounded to the instrument's point size, is added for this cell.
            if (IsLimitStopLoss)
            {
                priceMover.UpdatePrice(double.NaN, this);
                double price = (double)order.GetInstrument().RoundPriceToNearestPointSize(order.GetPrice());
                priceMover.AddPrice(price, this);
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            if (order != null)
                order.UnsubscribeChanged(SubscribeSLLTransition);
        }

        public override void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice)
        {
            // Runs when the request is complete: it clears the moving state and the drag price on
            // this cell and on the first linked cell.
            Globals.Callback afterComplete = () =>
            {
                isMoving = false;
                dragPrice = double.NaN;
                var linked = linkedCells != null && linkedCells.Count > 0 ? linkedCells[0] as ChildOrderCellBase : null;
                if (linked != null)
                    linked.dragPrice = double.NaN;
            };

            isMoving = true;

            // With no child order and no stored stop-loss offset on the parent, there is no stop
            // yet, so a creating action is sent. Its onChanged moves the first linked cell to
            // newPrice in priceMover.Parent.
            if (order == null)
            {
                var orNil = parentPosition as Orders2.Order2;
                if (orNil == null || double.IsNaN(orNil.GetStopLossOffset()))
                {
                    Globals.Callback onChanged = () =>
                    {
                        if (linkedCells != null && linkedCells.Count > 0)
                            priceMover.Parent.UpdatePrice(newPrice, linkedCells[0]);

                        dragPrice = double.NaN;
                    };
                    
                    visualTradingController.VisualTrading(parentPosition, ChartStyles.VisualTradingAction.DragSL_Creating, new Globals.VisualParam { newPrice = newPrice, onChanged = onChanged, afterComplete = afterComplete });
                    return;
                }
            }

            Globals.Callback onChanged2 = () =>
            {
                // ValidPrice is added only when UpdatePrice returns true.
                if (priceMover.UpdatePrice(newPrice, this))
                    priceMover.AddPrice(ValidPrice, this);

                dragPrice = double.NaN;
            };

            bool isLimitSL = IsLimitStopLoss;
            double newPriceForMsg = newPrice;
            // A stop in limit mode is sent as a distance from the parent's open price (for a
            // Position2) or its price, not as an absolute price. On the buy side the distance is
            // origPx minus newPrice: origPx 100 and newPrice 98 give 2. On the sell side it is
            // newPrice minus origPx.
            if (isLimitSL)
            {
                double origPx = parentPosition is OrderTypes.Position2
                                ? parentPosition.GetOpenPrice()
                                : parentPosition.GetPrice();

                if (isLimitSL)
                    newPriceForMsg = parentPosition.GetSide() == BuySide
                         ? (origPx - newPrice) :
                         newPrice - origPx;

                // Left unrounded when the instrument is null.
                newPriceForMsg = parentPosition.Instrument?.roundPrice(newPriceForMsg) ?? newPriceForMsg;
            }
                      
            visualTradingController.VisualTrading(parentPosition, isStopLimit ? ChartStyles.VisualTradingAction.DragSLL_Adjusting : ChartStyles.VisualTradingAction.DragSL_Adjusting, new Globals.VisualParam { newPrice = newPriceForMsg, isLimitSL = isLimitSL, onChanged = onChanged2, afterComplete = afterComplete });
        }

        public override bool ProcessButtonXClick(Point location, int cellRectWidth, VisualTradingController visualTradingController)
        {
            // The X button is the rightmost 15 pixels. A click there returns true even when
            // closing is not allowed, so the caller treats the click as handled.
            if (location.X > cellRectWidth - 15 && location.X < cellRectWidth)
            {
                if (AllowClose && visualTradingController != null)
                {
                    visualTradingController.VisualTrading(parentPosition, ChartStyles.VisualTradingAction.CancelingSL, null);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns this cell when the SSL button was clicked and a request was sent, and null in
        /// every other case.
        /// </summary>
        public override IOrderCell ProcessAdditionalButtonClick(Point location, Rectangle cellRect, VisualTradingController visualTradingController)
        {
            if (CanReplacingBySSL == false)
            {
                return null;
            }

            if (visualTradingController == null)
            {
                return null;
            }

            var buttonRect = GetSSLButtonRectangle(cellRect);
            if (buttonRect.Contains(location))
            {
                Globals.Callback onChanged = () =>
                {
                    isMoving = false;
                };

                Globals.Callback afterComplete = () =>
                {
                    isMoving = false;
                };

                // The request asks for the mode opposite to the current one: a plain stop becomes
                // limit mode and a limit stop becomes plain, both at the current stop price.
                bool isLimitSL = IsLimitStopLoss == false;
                double origPx = parentPosition is OrderTypes.Position2
                                ? parentPosition.GetOpenPrice()
                                : parentPosition.GetPrice();

                // The same price choice as in the stop branch of ValidPrice.
                double tmpPx = order != null
                             ? (order.GetOrderType() == StopOrderType ? order.GetStopPrice() : order.GetPrice())
                             : (parentPosition as Orders2.Order2)?.GetStopLossPrice() ?? double.NaN;

                double newPriceForMsg = tmpPx;
                if (isLimitSL)
                    newPriceForMsg = parentPosition.GetSide() == BuySide
                         ? (origPx - tmpPx) :
                         tmpPx - origPx;

                newPriceForMsg = parentPosition.Instrument?.roundPrice(newPriceForMsg) ?? newPriceForMsg;
                visualTradingController.VisualTrading(parentPosition, ChartStyles.VisualTradingAction.DragSL_Adjusting, new Globals.VisualParam { newPrice = newPriceForMsg, isLimitSL = isLimitSL, onChanged = onChanged, afterComplete = afterComplete });
                // Set after sending. onChanged and afterComplete both clear it.
                isMoving = true;
                return this;
            }

            return null;
        }

        public override bool IsValidNewPrice(double newPrice)
        {
            // Prices for a stop-limit leg are not checked here.
            if (isStopLimit)
            {
                return true;
            }

            bool isInvalid = false;
            // For a Position2 the stop must be on the loss side of the open price, with equality
            // allowed. A buy opened at 100 accepts 100 and 99.75 but rejects 100.25.
            if (parentPosition is OrderTypes.Position2)
            {               
                isInvalid = parentPosition.GetSide() == BuySide
                            ? newPrice > parentPosition.GetOpenPrice()
                            : newPrice < parentPosition.GetOpenPrice();
            }
            else
            {
                double validPrice = parentPosition.GetPrice();

                // For an order the rounded price must be strictly past the parent's price: a buy
                // order at 100 rejects 100 and accepts 99.75.
                isInvalid = parentPosition.GetSide() == BuySide
                            ? (double)parentPosition.GetInstrument().RoundPriceToNearestPointSize(newPrice) >= validPrice
                            : (double)parentPosition.GetInstrument().RoundPriceToNearestPointSize(newPrice) <= validPrice;
            }
            return !isInvalid;
        }

        bool CanShowSSLButton => CanReplacingBySSL && (State == CellState.Hover || State == CellState.Handle);

        protected override void DrawAdditionalButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth)
        {
            // A stop in limit mode gets the side's buy or sell background in place of the normal
            // one.
            if (IsLimitStopLoss)
            {
                backBrush = parentPosition.GetSide() == BuySide ? buyBackBrush : sellBackBrush;
            }

            var xButtonRect = new Rectangle(cellRect.Left + restWidth - 15, cellRect.Y, 15, cellRect.Height);
            gr.FillRectangle(backBrush, xButtonRect);

            if (CanShowSSLButton)
            {
                var mB = GetSSLButtonRectangle(cellRect);
                gr.FillRectangle(backBrush, mB);
                gr.DrawImageUnscaledAndClipped(stopIcon, mB);
                // The SSL button and its 1-pixel gap take 16 pixels from restWidth, so later
                // drawing leaves room for them.
                restWidth = restWidth - 15 - 1;
            }

        }

        protected override void DrawButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth, Image buttonImage)
        {
            // A stop-limit leg shows no button until its order exists and has been activated,
            // which matches AllowClose.
            if (isStopLimit)
            {
                if (order == null || order.IsActivatedLimit == false)
                {
                    return;
                }
            }

            if (CanShowSSLButton && State != CellState.Hover)
            {
                // In the Handle state with the SSL button visible, the button is shifted right by
                // one pixel.
                cellRect = new Rectangle(cellRect.X + 1, cellRect.Y, cellRect.Width, cellRect.Height);
            }

            base.DrawButton(gr, cellRect, backBrush, ref restWidth, buttonImage);
        }

        /// <summary>
        /// The constructor calls this too, so the icon and brushes exist before the first Draw.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            stopIcon = Session.AppStyle.Current().Theme.GetBitmap("p_visual_trading.superDomTrStop_14x14.png", false);
            buyBackBrush = Session.AppStyle.Current().Theme.Brushes.BuyBackBrush();
            sellBackBrush = Session.AppStyle.Current().Theme.Brushes.SellBackBrush();
        }

        public override bool StillHover(Point location, Rectangle cellRect)
        {
            if (!cellRect.Contains(location))
            {
                // The cell stays hovered while the pointer is over the SSL button, even outside
                // cellRect.
                return GetSSLButtonRectangle(cellRect).Contains(location);
            }
            return true;
        }

        Rectangle GetSSLButtonRectangle(Rectangle cellRect)
        {
            // 15 pixels wide, ending one pixel before the X button, which takes the rightmost 15
            // pixels.
            return new Rectangle(cellRect.Right - 30 - 1, cellRect.Top, 15, cellRect.Height);
        }
    }
}
