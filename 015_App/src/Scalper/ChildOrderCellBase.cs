/*
 * Shared base for cells that show an order attached to a parent order or position, such as a
 * stop-loss or take-profit leg. The child order may be null, and then each member falls back to
 * the parent: the Id is built from the parent's id, the quantity is the parent's, and closing or
 * dragging is allowed if the parent can be modified. dragPrice starts as NaN, meaning no drag is
 * in progress. Draw hides the cell while the drag price is one the subclass rejects. OffsetText
 * turns a tick offset into formatted text relative to the parent's price.
 */
using System;
using System.Drawing;

namespace Scalper
{
    internal abstract partial class ChildOrderCellBase : OrderCell
    {
        /// <summary>
        /// Subclasses compare this with the parent's GetSide() to pick the buy-side branch of their
        /// price rules.
        /// </summary>
        protected const int BuySide = 10000;

        public override bool AllowSL
        {
            get
            {
                return false;
            }
        }

        public virtual double ValidPrice
        {
            get
            {
                return order?.GetPrice() ?? 0d;
            }
        }

        public override bool AllowTP
        {
            get
            {
                return false;
            }
        }

        public override bool AllowClose
        {
            get
            {
                var canB = Session.OrderValidator.CanCancelOrder(order, false, false, false);
                // With no child order yet, closing the cell amounts to editing the parent, so the
                // parent's modify permission decides.
                return canB.IsAllowed || (order == null && CanModifyParent());
            }
        }

        /// <summary>
        /// The parent must be an Orders2.Order2 or an OrderTypes.Position2; any other type makes
        /// the cast below throw.
        /// </summary>
        bool CanModifyParent()
        {
            var orNil = parentPosition as Orders2.Order2;
            if (orNil != null)
                return Session.OrderValidator.CanModifyOrder(orNil).IsAllowed;
            else
                return Session.OrderValidator.CanModifyPosition((OrderTypes.Position2)parentPosition).IsAllowed;
        }

        public override bool AllowDrag
        {
            get
            {
                return forceDragAllowed || (order != null && Session.OrderValidator.CanModifyOrder(order).IsAllowed) || (order == null && CanModifyParent());
            }
        }

        public override string Id
        {
            get
            {
                // With no child order, a parent with id "123" and OrderTypeString "TP" gives
                // "123-TP".
                return order?.GetId() ?? $"{parentPosition.GetId()}-{OrderTypeString}";
            }
        }

        public override double OrderQty
        {
            get
            {
                var current = order ?? parentPosition;
                if (current == null)
                {
                    return 0;
                }

                var qty = current.GetQuantity();
                // When the settings don't use lots, the lot count is shown as units: 2 lots with a
                // LotSize of 100 give 200.
                return !Session.AppContext.Instance.GetSettings().UseLots() ? qty * current.GetInstrument().LotSize : qty;
            }
        }

        protected override Orders2.Position3 ParentBaseOrderPosition
        {
            get
            {
                return base.ParentBaseOrderPosition ?? parentPosition;
            }
        }

        protected string OffsetText(double offcetTicks, bool isSL)
        {
            // The offset is negated for stop-loss cells, so a stop is shown below zero and a
            // take-profit above it.
            var offset = parentPosition.Instrument.CalculateOffset(parentPosition.GetPrice(), (decimal)offcetTicks, false);
            offset *= isSL ? -1 : 1;
            return Formatting.OffsetFormatter.Format(parentPosition, (double)offset, double.NaN);
        }

        public ChildOrderCellBase(Orders2.Order2 order, Orders2.Position3 parent, az.CellRenderer traidingRenderer) : base(order, traidingRenderer)
        {
            dragPrice = double.NaN;
            parentPosition = parent;
        }

        public override void Draw(Graphics gr, Rectangle cellRect, DrawParams advParam)
        {
            // While dragging, nothing is drawn at a price that IsValidNewPrice rejects.
            if (double.IsNaN(dragPrice) || IsValidNewPrice(dragPrice))
                base.Draw(gr, cellRect, advParam);
        }
    }
}
