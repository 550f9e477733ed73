/*
 * Order request message that adds request-only fields to the shared order fields: commission,
 * rounding, timestamps held as ticks, child orders, template conditions and others. Clone makes a
 * new request with the same values, and ToDetails maps the request onto a details message. Both
 * begin with CopyTo and then set what CopyTo leaves out.
 */
using System.Collections.Generic;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using OrderTypes;

namespace App.Messages
{
    public class OrderRequestMessage : OrderMessageBase
    {
        public double? Commission;
        public string Description;
        public double? Rounding
        {
            get { return rounding; }
            set { rounding = value; }
        }

        public string Summary;
        public long? CreatedTicks;
        public long? UpdatedTicks;
        public SpreadSettings Specification;
        public bool? IsConfirmed;
        public string Category;
        public int? Attempts;
        public List<OrderRequestMessage> ChildOrders;
        public bool IsStaged;
        public global::Trading.Orders.OrderTemplate Conditions;
        public string Footnote;
        public long? ExpiresTicks;
        public double? MinQuantity;
        public int? Revision;
        /// <summary>
        /// The side of the order that reverses a position (set with the Reverse request kind).
        /// </summary>
        public int? ReverseSide;
        private double? rounding;

        /// <summary>
        /// After CopyTo, this adds TrailingStop, Legs and every request-only field. The copy is
        /// shallow, so Legs, ChildOrders, Specification and Conditions are shared with this
        /// message. TrailingStop stays null on the copy when the rule check in its setter fails.
        /// Label, Venue and IsClosing are left null.
        /// </summary>
        public OrderRequestMessage Clone()
        {
            OrderRequestMessage a = new OrderRequestMessage();
            CopyTo(a);
            a.Priority = this.Priority;
            a.StopPrice = this.StopPrice;
            a.LimitPrice = this.LimitPrice;
            a.TrailingStop = this.TrailingStop;
            a.TimeInForce = this.TimeInForce;
            a.Notes = this.Notes;
            a.Instrument = this.Instrument;
            a.Remarks = this.Remarks;
            a.Sequence = this.Sequence;
            a.Account = this.Account;
            a.Commission = this.Commission;
            a.Rounding = this.Rounding;
            a.ExchangeOrderId = this.ExchangeOrderId;
            a.Description = this.Description;
            a.Summary = this.Summary;
            a.ExecutionStyle = this.ExecutionStyle;
            a.CreatedTicks = this.CreatedTicks;
            a.UpdatedTicks = this.UpdatedTicks;
            a.Specification = this.Specification;
            a.Legs = this.Legs;
            a.IsConfirmed = this.IsConfirmed;
            a.Category = this.Category;
            a.Attempts = this.Attempts;
            a.ExpiresTicks = this.ExpiresTicks;
            a.Origin = this.Origin;
            a.ChildOrders = this.ChildOrders;
            a.Route = this.Route;
            a.IsStaged = this.IsStaged;
            a.Footnote = this.Footnote;
            a.Conditions = this.Conditions;
            a.MinQuantity = this.MinQuantity;
            a.ReverseSide = this.ReverseSide;
            a.Revision = this.Revision;
            return a;
        }

        /// <summary>
        /// Maps request fields onto details fields: CreatedTicks becomes BatchId, IsConfirmed
        /// becomes IsAcknowledged, and Footnote replaces the Comment that CopyTo copied, so a null
        /// Footnote leaves Comment null. IsStaged and Summary carry over under the same names.
        /// </summary>
        public OrderDetailsMessage ToDetails()
        {
            OrderDetailsMessage a = new OrderDetailsMessage();
            CopyTo(a);
            a.BatchId = this.CreatedTicks;
            a.IsAcknowledged = this.IsConfirmed;
            a.StopPrice = this.StopPrice;
            a.Price = this.Price;
            a.IsStaged = this.IsStaged;
            a.Summary = this.Summary;
            a.Comment = this.Footnote;
            return a;
        }
    }
}
