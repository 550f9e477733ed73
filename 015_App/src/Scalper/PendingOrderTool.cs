/*
 * Base for order tools that stand for a protective level tied to a parent order or position, which
 * may exist before any order backs it. When orderItem is null, permissions fall back to whether
 * the parent may be modified, and the id and quantity come from the parent. pendingPrice holds the
 * price under a drag. NaN means no drag is in progress, and while a price is set the tool is drawn
 * only at levels the subclass accepts.
 */
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using ScalperRenderers;
using System;
using System.Drawing;

namespace Scalper
{
    internal abstract partial class PendingOrderTool : OrderTool
    {
        /// <summary>
        /// Zero when no protective order backs the tool.
        /// </summary>
        public virtual double ValidPrice => ((OrderTypes.PositionBase)base.orderItem)?.GetPrice() ?? 0.0;

        public override bool AllowSL => false;

        public override bool AllowTP => false;

        public override bool AllowClose => TradeHistory.TradeAllowance.CheckOrderCancel(base.orderItem, false, false, false).IsAllowed || (base.orderItem == null && CanModifyParent());

        /// <summary>
        /// Precondition: the parent is a protective order or a Position2, because any other
        /// PositionBase type makes the cast below throw.
        /// </summary>
        private bool CanModifyParent()
        {
            OrderTypes.ProtectiveOrder obj = parentOrder as OrderTypes.ProtectiveOrder;
            if (obj != null)
            {
                return TradeHistory.TradeAllowance.CheckOrderModify(obj).IsAllowed;
            }
            return TradeHistory.TradeAllowance.CheckPositionModify((OrderTypes.Position2)parentOrder).IsAllowed;
        }

        public override bool AllowDrag
        {
            get
            {
                if (isDraggableOverride)
                {
                    return true;
                }
                if (base.orderItem != null && TradeHistory.TradeAllowance.CheckOrderModify(base.orderItem).IsAllowed)
                {
                    return true;
                }
                if (base.orderItem == null && CanModifyParent())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Without an order item the id is built from the parent, e.g. parent id P7 and type string
        /// TP give P7-TP.
        /// </summary>
        public override string Id => ((OrderTypes.PositionBase)base.orderItem)?.GetId() ?? (parentOrder.GetId() + "-" + OrderTypeString);

        public override double OrderQty
        {
            get
            {
                OrderTypes.PositionBase @object = (base.orderItem ?? parentOrder);
                if (@object == null)
                {
                    return 0.0;
                }
                // The quantity is read in lots. When the settings show units it is scaled, e.g. 2
                // lots with LotSize 100 give 200.
                double num = @object.GetQuantity();
                if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
                {
                    return num * (double)@object.GetInstrument().LotSize;
                }
                return num;
            }
        }

        protected override OrderTypes.PositionBase ParentBaseOrderPosition => base.ParentBaseOrderPosition ?? parentOrder;

        public PendingOrderTool(OrderTypes.ProtectiveOrder order, OrderTypes.PositionBase parent, MouseTradingRenderer traidingRenderer) : base(order, traidingRenderer)
        {
            pendingPrice = double.NaN;
            parentOrder = parent;
        }

        public override void Draw(Graphics gr, Rectangle cellRect, DrawOptions advParam)
        {
            // Hides the tool while it is dragged to a level IsValidNewPrice rejects.
            if (double.IsNaN(pendingPrice) || IsValidNewPrice(pendingPrice))
            {
                base.Draw(gr, cellRect, advParam);
            }
        }
    }
}
