/*
 * Take-profit cell for a parent order or position. Its price comes from the child order, or else
 * from the parent's stored take-profit price. The tooltip shows the offset from the parent's price
 * in ticks, using the same fallback chain as the stop-loss cell but with a positive sign.
 * Finishing a drag sends a creating action when no take-profit exists yet and an adjusting action
 * otherwise. The X button sends a cancel action, and IsValidNewPrice keeps the take-profit on the
 * profit side of the parent's price.
 */
using System.Drawing;
using OrderEntry;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Scalper
{
    internal class TakeProfitOrderCell : ChildOrderCellBase
    {
        const string TakeProfitTypeString = "TP";

        /// <summary>
        /// Dragging also needs the parent's instrument and account to support OCO.
        /// </summary>
        public override bool AllowDrag => base.AllowDrag && Utils.UseOCO(parentPosition.Instrument, parentPosition.GetAccount());

        /// <summary>
        /// Never allowed on an OrderTypes.Position2 parent.
        /// </summary>
        public override bool AllowTP => !(parentPosition is OrderTypes.Position2) && Utils.UseOCO(parentPosition.Instrument, parentPosition.GetAccount());

        protected override string OrderTypeString => TakeProfitTypeString;

        public override double ValidPrice
        {
            get
            {
                var current = order;
                if (current == null)
                    return (parentPosition as Orders2.Order2)?.GetTakeProfitPrice() ?? double.NaN;

                return current.GetPrice();
            }
        }

        protected override string ToolInfoText
        {
            get
            {
                if (parentPosition != null)
                {
                    double offcetTicks = double.NaN;

                    decimal origPrice = parentPosition.Instrument.RoundPriceToNearestPointSize(parentPosition.GetPrice());
                    // Priority: the live drag price first, then the stored take-profit offset,
                    // then ValidPrice, and 0 when all three are NaN.
                    if (double.IsNaN(offcetTicks) && !double.IsNaN(dragPrice))
                    {                        
                        offcetTicks = (double)parentPosition.Instrument.CaclulateTicks((double)origPrice, (decimal)dragPrice - origPrice, true); 
                    }
                    if (double.IsNaN(offcetTicks))
                    {
                        var orNil = parentPosition as Orders2.Order2;
                        if (orNil != null && !double.IsNaN(orNil.GetTakeProfitOffset()))
                        {
                            offcetTicks = orNil.GetTakeProfitOffsetTicks();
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
                    // isSL is false, so the offset keeps its sign.
                    return OffsetText(offcetTicks, false);
                }

                return string.Empty;
            }
        }

        public TakeProfitOrderCell(Orders2.Order2 order, Orders2.Position3 parent, az.CellRenderer traidingRenderer) : base(order, parent, traidingRenderer)
        {
            ThemeChanged();
        }

        public override void ProcessMoveFinish(VisualTradingController visualTradingController, double newPrice)
        {
            Globals.Callback afterComplete = () =>
            {
                isMoving = false;
                dragPrice = double.NaN;
                var linked = linkedCells?[0] as ChildOrderCellBase;
                if (linked != null)
                    linked.dragPrice = double.NaN;
            };

            // With no child order and no stored take-profit offset there is nothing to adjust, so
            // a creating action is sent. Its onChanged moves the first linked cell to newPrice in
            // priceMover.Parent.
            if (order == null)
            {
                var orNil = parentPosition as Orders2.Order2;
                if (orNil == null || double.IsNaN(orNil.GetTakeProfitOffset()))
                {
                    Globals.Callback onChanged = () =>
                    {
                        if (linkedCells != null && linkedCells.Count > 0)
                            priceMover.Parent.UpdatePrice(newPrice, linkedCells[0]);

                        dragPrice = double.NaN;
                    };
                    
                    visualTradingController.VisualTrading(parentPosition, ChartStyles.VisualTradingAction.DragTP_Creating, new Globals.VisualParam { newPrice = newPrice, onChanged = onChanged, afterComplete = afterComplete });
                    return;
                }
            }

            Globals.Callback onChanged2 = () =>
            {
                // ValidPrice is added only when UpdatePrice returns true for the new price.
                if (priceMover.UpdatePrice(newPrice, this))
                    priceMover.AddPrice(ValidPrice, this);

                dragPrice = double.NaN;
            };

            isMoving = true;
            visualTradingController.VisualTrading(parentPosition, ChartStyles.VisualTradingAction.DragTP_Adjusting, new Globals.VisualParam { newPrice = newPrice, onChanged = onChanged2, afterComplete = afterComplete });
        }

        public override bool ProcessButtonXClick(Point location, int cellRectWidth, VisualTradingController visualTradingController)
        {
            // The X button is the rightmost 15 pixels. A click there counts as handled even when
            // closing is not allowed.
            if (location.X > cellRectWidth - 15 && location.X < cellRectWidth)
            {
                if (AllowClose && visualTradingController != null)
                {
                    visualTradingController.VisualTrading(parentPosition, ChartStyles.VisualTradingAction.CancelingTP, null);
                }

                return true;
            }

            return false;
        }

        public override bool IsValidNewPrice(double newPrice)
        {
            bool isInvalid;
            // For a Position2 the take-profit must not be on the loss side of the open price, with
            // equality allowed: a buy opened at 100 accepts 100 and 100.25 but rejects 99.75.
            if (parentPosition is OrderTypes.Position2)
            {
                isInvalid = parentPosition.GetSide() == BuySide
                            ? newPrice < parentPosition.GetOpenPrice()
                            : newPrice > parentPosition.GetOpenPrice();
            }
            else
            {               
                double validPrice = parentPosition.GetPrice();

                // For an order the rounded price must be strictly past the parent's price: a buy
                // order at 100 rejects 100 and accepts 100.25. Sell sides mirror this.
                isInvalid = parentPosition.GetSide() == BuySide
                            ? (double)parentPosition.GetInstrument().RoundPriceToNearestPointSize(newPrice) <= validPrice
                            : (double)parentPosition.GetInstrument().RoundPriceToNearestPointSize(newPrice) >= validPrice;
            }
            return !isInvalid;
        }

        protected override void DrawAdditionalButton(Graphics gr, Rectangle cellRect, SolidBrush backBrush, ref int restWidth)
        {
            // Fills the 16 pixels that end at restWidth and takes them from restWidth, so later
            // drawing starts to their left.
            var buttonRect = new Rectangle(cellRect.Left + (restWidth - 15 - 1), cellRect.Y, 16, cellRect.Height);
            gr.FillRectangle(backBrush, buttonRect);
            restWidth -= 16;
        }
    }
}
