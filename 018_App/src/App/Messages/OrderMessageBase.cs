/*
 * Holds the order fields that the order messages derived from it share: instrument and contract,
 * account, route, prices, quantities, validity times and text fields. Every field is nullable or a
 * reference, so null stands for a value the sender did not give. CopyTo copies these fields onto
 * another message, and the request message uses it as the first step of both its clone and its
 * conversion to a details message. The trailing stop is the only field whose setter checks
 * anything before storing.
 */
using System.Collections;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using Connections;
using HistoryRequests2;
using OrderTypes;

namespace App.Messages
{
    public class OrderMessageBase
    {
        private ActiveTradeManager.PlacedFrom? origin = null;
        public ActiveTradeManager.PlacedFrom? Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        private LorbeVik.Cache.Instruments.InstrumentDescription instrument;
        public LorbeVik.Cache.Instruments.InstrumentDescription Instrument
        {
            get { return instrument; }
            set { instrument = value; }
        }

        /// <summary>
        /// Kept apart from Instrument: Contract is the IInstrument object and Instrument its
        /// description, and ModifyOrderMessage fills both from the same position instrument.
        /// </summary>
        private IInstrument contract;

        public IInstrument Contract
        {
            get { return contract; }
            set { contract = value; }
        }

        private int? quantity;
        public int? Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        private double? price;
        public double? Price
        {
            get { return price; }
            set { price = value; }
        }

        private ProductType? productType = null;
        public ProductType? ProductType
        {
            get { return productType; }
            set { productType = value; }
        }

        private int? displayQuantity;
        public int? DisplayQuantity
        {
            get { return displayQuantity; }
            set { displayQuantity = value; }
        }

        private double? stopPrice;
        public double? StopPrice
        {
            get { return stopPrice; }
            set { stopPrice = value; }
        }

        private double? limitPrice = null;
        public double? LimitPrice
        {
            get { return limitPrice; }
            set { limitPrice = value; }
        }

        private System.DateTime? validFrom = null;
        public System.DateTime? ValidFrom
        {
            get { return validFrom; }
            set { validFrom = value; }
        }

        private System.DateTime? validUntil = null;
        public System.DateTime? ValidUntil
        {
            get { return validUntil; }
            set { validUntil = value; }
        }

        private int? timeInForce = null;
        public int? TimeInForce
        {
            get { return timeInForce; }
            set { timeInForce = value; }
        }

        private string label = null;
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        private string notes = null;
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        private double? trailingStop = null;
        public double? TrailingStop
        {
            get { return trailingStop; }
            set
            {
                // The value is stored only when the rule check passes for this function name.
                // Otherwise the assignment is dropped silently and the previous value, null by
                // default, stays. The check runs on every set, including the one Clone makes in
                // the request message.
                if (global::com.TalnoNor.Trading.cache.Rules.isAllowedRule("FUNCTION_TRAILING_STOP_BY_PRICE", null))
                {
                    trailingStop = value;
                }
            }
        }

        private int? priority = null;
        public int? Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        private int? sequence = null;
        public int? Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        /// <summary>
        /// Defaults to null like the other optional fields. It is a reference, so copies made by
        /// CopyTo point at the same object.
        /// </summary>
        private OrderTriggerState executionStyle = null;
        public OrderTriggerState ExecutionStyle
        {
            get { return executionStyle; }
            set { executionStyle = value; }
        }

        private string comment = null;
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        private string remarks = null;
        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        /// <summary>
        /// These public fields sit beside the properties. CopyTo carries Side but not Venue,
        /// IsClosing or Legs.
        /// </summary>
        public ActiveTradeManager.OrderRequestKind? Side = null;
        public ResultCallback Venue;
        public bool? IsClosing;
        public ArrayList Legs;

        private string tag;
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        private TriggerPrice? trigger;
        public TriggerPrice? Trigger
        {
            get { return trigger; }
            set { trigger = value; }
        }

        /// <summary>
        /// Assigns this message's values to baseMessage field by field, overwriting whatever it
        /// held, nulls included. Reference values such as Instrument, Contract, Account, Route and
        /// ExecutionStyle are shared, not duplicated. Label, TrailingStop, Venue, IsClosing and
        /// Legs are not copied, so they keep the target's own values. A null baseMessage throws at
        /// the first assignment.
        /// </summary>
        public void CopyTo(OrderMessageBase baseMessage)
        {
            baseMessage.Origin = Origin;
            baseMessage.Route = Route;
            baseMessage.Account = Account;
            baseMessage.Instrument = Instrument;
            baseMessage.Contract = Contract;
            baseMessage.Quantity = Quantity;
            baseMessage.ClientOrderId = ClientOrderId;
            baseMessage.ExchangeOrderId = ExchangeOrderId;
            baseMessage.Price = Price;
            baseMessage.ProductType = ProductType;
            baseMessage.DisplayQuantity = DisplayQuantity;
            baseMessage.StopPrice = StopPrice;
            baseMessage.LimitPrice = LimitPrice;
            baseMessage.ValidFrom = ValidFrom;
            baseMessage.ValidUntil = ValidUntil;
            baseMessage.TimeInForce = TimeInForce;
            baseMessage.Notes = Notes;
            baseMessage.Priority = Priority;
            baseMessage.Sequence = Sequence;
            baseMessage.ExecutionStyle = ExecutionStyle;
            baseMessage.Comment = Comment;
            baseMessage.Remarks = Remarks;
            baseMessage.Side = Side;
            baseMessage.Tag = Tag;
            baseMessage.Trigger = Trigger;
        }

        /// <summary>
        /// Declared after CopyTo but copied by it like the other fields.
        /// </summary>
        public string ClientOrderId;
        public string ExchangeOrderId;
        public NotifyingFlag Route;
        public Account Account;
    }
}
