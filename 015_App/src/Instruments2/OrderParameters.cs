using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Execution;
using LorbeVik.Cache.Instruments;

using HistoryRequests2;
namespace Instruments2
{
    /// <summary>
    /// An order as one panel hands it to an order entry (ApplyParams) or an order entry builds it
    /// for its caller (BuildOrderRequest): the account, instrument, side, quantity, prices, type,
    /// validity, expiry, product type and SL/TP of the order. Every part is optional: a getter
    /// returns null for a part nobody set, and the order entry keeps its own value for it. Some
    /// parts go by two names in the callers (SetSide/SetOperation, SetAmount/SetQuantity,
    /// SetTif/SetTimeInForce/SetOrderDuration, SetExpirationDate and the expire time, SetSlTp/
    /// SetSlTpHolder); each pair sets one value.
    /// </summary>
    public class OrderParameters : ICloneable
    {
        private Account account;
        private InstrumentDescription instrument;
        private int? side;
        private double? quantity;
        private double? lots;
        private double? disclosedQuantity;
        private double? price;
        private double? stopPrice;
        private double? limitPrice;
        private int? orderType;
        private int? timeInForce;
        private int? expireType;
        private DateTime? expirationDate;
        private ProductType? productType;
        private OrderTriggerState slTp;
        private PlacedFrom? placedFrom;
        private string clientCode;
        private string comment;
        private int? sourceId;
        private int? executionType;
        private short? leverage;
        private bool? loaChecked;
        private OrderExtension extension;
        private string boundOrder;
        private string confirmMessage;

        public void SetAccount(Account value) { account = value; }
        public Account GetAccount() => account;

        public void SetInstrument(InstrumentDescription value) { instrument = value; }
        public InstrumentDescription GetInstrument() => instrument;

        /// <summary>The side: 10000 buy, 10001 sell.</summary>
        public void SetSide(int value) { side = value; }
        public int? GetSide() => side;

        public void SetQuantity(double? value) { quantity = value; }
        public double? GetQuantity() => quantity;

        public double? GetLots() => lots;

        public double? GetDisclosedQuantity() => disclosedQuantity;

        public void SetPrice(double? value) { price = value; }
        public double? GetPrice() => price;

        public void SetStopPrice(double? value) { stopPrice = value; }
        public double? GetStopPrice() => stopPrice;

        public void SetLimitPrice(double? value) { limitPrice = value; }

        /// <summary>The order type code (10030 limit, 10031 market, 10033 stop-limit, 10073 stop ...).</summary>
        public void SetOrderType(int? value) { orderType = value; }
        public int? GetOrderType() => orderType;

        /// <summary>The validity (time in force) code.</summary>
        public void SetTimeInForce(int? value) { timeInForce = value; }
        public int? GetTif() => timeInForce;

        /// <summary>The kind of expiry the validity combo shows (11003/11005 take an explicit time).</summary>
        public int? GetExpireType() => expireType;

        public void SetExpirationDate(DateTime? value) { expirationDate = value; }
        public DateTime? GetExpireTime() => expirationDate;

        public void SetProductType(ProductType? value) { productType = value; }
        public ProductType? GetProductType() => productType;

        public void SetSlTp(OrderTriggerState value) { slTp = value; }
        public OrderTriggerState GetSlTpHolder() => slTp;
        /// <summary>The SL/TP attached to the order, as the order entry applies it to its SL/TP control.</summary>
        public OrderTriggerState GetAdditionalProperties() => slTp;

        /// <summary>Where the order is placed from (reported with it; an order entry that is given parameters carrying it places them at once).</summary>
        public void SetPlacedFrom(PlacedFrom value) { placedFrom = value; }
        public PlacedFrom? GetPlacedFrom() => placedFrom;

        public void SetClientCode(string value) { clientCode = value; }

        public string GetComment() => comment;

        /// <summary>
        /// A text that describes the whole order in place of its parts (an action button's saved
        /// order shows it instead of the summary ParamTableFormatter builds); null when none was given.
        /// </summary>
        private string description;
        public string GetDescription() => description;

        /// <summary>The side (10000 buy, 10001 sell) under the name the order summary reads it by.</summary>
        public int? GetPlacement() => side;

        public void SetSourceId(int? value) { sourceId = value; }

        public void SetExecutionType(int? value) { executionType = value; }

        /// <summary>The leverage chosen for the order.</summary>
        public short? GetLeverage() => leverage;

        /// <summary>Whether the order is placed under a letter of authority.</summary>
        public bool? GetLoaChecked() => loaChecked;

        /// <summary>
        /// The order's second leg (a limit with a linked stop, or a stop-limit placed as a stop),
        /// as the order builder carries it; null for a one-leg order.
        /// </summary>
        public void SetExtension(OrderExtension value) { extension = value; }
        public OrderExtension GetExtension() => extension;

        /// <summary>The order this one is bound to, as a table alert's order keeps it (its "BoundOrder" setting).</summary>
        public void SetBoundOrder(string value) { boundOrder = value; }
        public string GetBoundOrder() => boundOrder;

        /// <summary>The text asked for confirmation before the order is placed (a table alert's "ConfirmMessage"; empty: none).</summary>
        public void SetConfirmMessage(string value) { confirmMessage = value; }
        public string GetConfirmMessage() => confirmMessage;

        private OrderEntry.OrderValidationContext advancedParams;
        private OrderEntry2.SltpMode? sltpMode;

        /// <summary>The order type's parameters the order carries (none: the order entry keeps its own).</summary>
        public OrderEntry.OrderValidationContext GetAdvancedParams() => advancedParams;
        public void SetAdvancedParams(OrderEntry.OrderValidationContext value) { advancedParams = value; }

        /// <summary>How the order's SL/TP legs are given (none: the order entry's own mode).</summary>
        public OrderEntry2.SltpMode? GetSltpMode() => sltpMode;

        /// <summary>
        /// Takes the parts the other order has (an order entry's order as it will be placed), keeping this one's
        /// parts the other leaves unset.
        /// </summary>
        public void ApplySettings(OrderParameters other)
        {
            if (other == null)
                return;
            account = other.account ?? account;
            instrument = other.instrument ?? instrument;
            side = other.side ?? side;
            quantity = other.quantity ?? quantity;
            lots = other.lots ?? lots;
            disclosedQuantity = other.disclosedQuantity ?? disclosedQuantity;
            price = other.price ?? price;
            stopPrice = other.stopPrice ?? stopPrice;
            limitPrice = other.limitPrice ?? limitPrice;
            orderType = other.orderType ?? orderType;
            timeInForce = other.timeInForce ?? timeInForce;
            expireType = other.expireType ?? expireType;
            expirationDate = other.expirationDate ?? expirationDate;
            productType = other.productType ?? productType;
            slTp = other.slTp ?? slTp;
            placedFrom = other.placedFrom ?? placedFrom;
            comment = other.comment ?? comment;
            leverage = other.leverage ?? leverage;
            extension = other.extension ?? extension;
            advancedParams = other.advancedParams ?? advancedParams;
            sltpMode = other.sltpMode ?? sltpMode;
        }

        /// <summary>A copy whose SL/TP and second leg can be changed without changing this one's.</summary>
        public object Clone()
        {
            var copy = (OrderParameters)MemberwiseClone();
            copy.slTp = (OrderTriggerState)slTp?.Clone();
            copy.extension = (OrderExtension)extension?.Clone();
            return copy;
        }
    }
}
