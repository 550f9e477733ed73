using System;
using System.Collections;
using System.Threading.Tasks;
using App.Messages;
using Charting;
using com.TalnoNor.Trading.commons;
using Connections;
using Execution;
using OrderTypes;
using com.TalnoNor.Trading.util;

using HistoryRequests2;
namespace OrderEntry
{
    /// <summary>
    /// A change to one order or position as the modify panels and the chart send it: the session's
    /// modification data (OrderTypes.ModifyOrderData, the field layout of the modify message: Price
    /// holds the quantity, StopPrice the order price, LimitPrice the stop-limit price, Priority the
    /// order type, Notes the order it is bound to, ValidFrom the expiry) under the setter names the
    /// callers use, sent as a ModifyOrderMessage through the account's order executor.
    /// </summary>
    public class OrderModifyRequest : ModifyOrderData
    {
        private OrderTriggerState slTp;
        private bool byGroup;
        private bool pammGroup;
        private bool close;
        private bool showConfirmation = true;
        private bool? slOvernightExecution;
        private bool? tpOvernightExecution;
        private bool overnight;
        private bool allowOtherTrading;
        private bool slAllowOtherTrading;
        private bool tpAllowOtherTrading;
        private double? disclosedQuantity;
        private QuickSlTpParams quickSlTpParams;
        private string comment;
        private double? initialQuantity;
        private bool marketIfTouched;
        private Instruments2.ModifyTarget modifyTarget;
        private double? originalPrice;

        public OrderModifyRequest(PositionBase position, PlacedFrom placedFrom)
            : base(position, (ActiveTradeManager.PlacedFrom)(int)placedFrom)
        {
        }

        /// <summary>A change made from the modify panel, for the position's whole account group or for it alone.</summary>
        public OrderModifyRequest(PositionBase position, bool isGroupModify)
            : base(position, (ActiveTradeManager.PlacedFrom)(int)com.TalnoNor.Trading.util.PlacedFrom.OTHER)
        {
            byGroup = isGroupModify;
        }

        /// <summary>Told true while the change is being sent and false when it is done.</summary>
        public Action<bool> BlockHandler { get; set; }

        /// <summary>Told the server's answer (set to null where the caller reads the answer itself).</summary>
        public ResultCallback Callback { get; set; }

        public CancelRequest CancelRequest { get; set; }

        /// <summary>The stop loss and take profit to apply with the change (sent as the message's execution style).</summary>
        public OrderTriggerState SlTpHolder
        {
            get { return slTp; }
            set
            {
                slTp = value;
                ExecutionStyle = value == null || value.HasNoPrices ? null : (OrderTriggerState)value.Clone();
            }
        }

        public PositionBase GetOrder() => Position;

        public void SetOrderType(int orderType) { Priority = orderType; }
        public int GetOrderType() => Priority;

        /// <summary>
        /// The order type under the orders panel's name for it (how the order is priced): its "execute at
        /// market" sends the working order again as a market order (10031).
        /// </summary>
        public void SetPriceAdjustmentMethod(int orderType) { Priority = orderType; }

        public void SetQuantity(double quantity) { Price = quantity; }
        public void SetPrice(double price) { StopPrice = price; }
        public void SetOpenPrice(double price) { StopPrice = price; }
        public void SetStopPrice(double price) { LimitPrice = price; }
        public void SetExpireTime(DateTime time) { ValidFrom = time; }
        public void SetBindTo(string orderId) { Notes = string.IsNullOrEmpty(orderId) ? "-1" : orderId; }

        /// <summary>A trailing stop's distance in ticks (TrailingStop; 0 when unset); its price where the caller has it (RealTrailingPrice).</summary>
        public double GetTrailingDistance() => TrailingStop ?? 0d;

        /// <summary>The order type's value for the entered parameters (its price): sent as the order's price.</summary>
        public void SetAdvancedValue(double value) { StopPrice = value; }

        /// <summary>The leg the change is made to (the order, or its SL / TP when a dragged leg is dropped).</summary>
        public void SetModifyTarget(Instruments2.ModifyTarget target) { modifyTarget = target; }
        public Instruments2.ModifyTarget GetModifyTarget() => modifyTarget;

        /// <summary>The price of the changed order or leg before the change.</summary>
        public void SetOriginalPrice(double? price) { originalPrice = price; }
        public double? GetOriginalPrice() => originalPrice;

        /// <summary>The order's quantity before the change (the chart sets it with the new quantity).</summary>
        public void SetInitialQuantity(double quantity) { initialQuantity = quantity; }

        /// <summary>Whether the order executes as market-if-touched (the orders menu's "execute at market" sends false).</summary>
        public void SetMarketIfTouched(bool value) { marketIfTouched = value; }

        /// <summary>The order's comment; the modify message has no field for it (its Comment carries the order's id).</summary>
        public void SetComment(string text) { comment = text; }

        public void SetByGroup(bool value) { byGroup = value; }
        public void SetPammGroup(bool value) { pammGroup = value; }
        public void SetClose(bool value) { close = value; }
        public void SetRequiresConfirmation(bool value) { showConfirmation = value; }
        public void SetSlOvernightExecution(bool? value) { slOvernightExecution = value; }
        public void SetTpOvernightExecution(bool? value) { tpOvernightExecution = value; }
        public void SetOvernight(bool value) { overnight = value; }
        /// <summary>The order's overnight flag as the order reports it (unknown: not overnight).</summary>
        public void SetOvernight(bool? value) { overnight = value ?? false; }
        public void SetAllowOtherTrading(bool value) { allowOtherTrading = value; }
        public void SetSlAllowOtherTrading(bool value) { slAllowOtherTrading = value; }
        public void SetTpAllowOtherTrading(bool value) { tpAllowOtherTrading = value; }

        /// <summary>
        /// The quantity shown to the market (ModifyOrderMessage.DisclosedQuantity, which the
        /// modification data has no field for); left unset, the message carries none.
        /// </summary>
        public void SetDisclosedQuantity(double quantity) { disclosedQuantity = quantity; }

        /// <summary>The modify panel's quick SL/TP selection, marked sent when this change goes out.</summary>
        public void SetQuickSlTpParams(QuickSlTpParams value) { quickSlTpParams = value; }

        /// <summary>
        /// Sends the change (ModifyOrderMessage through the account's order executor) and gives the
        /// server's answer text; an empty text when the position has no account to send through.
        /// </summary>
        public Task<string> SendAsync()
        {
            var connection = Position?.Account?.DataCache?.ConnectionManager;
            if (connection == null)
                return Task.FromResult(string.Empty);
            if (slTp != null)
                ExecutionStyle = slTp.HasNoPrices ? null : (OrderTriggerState)slTp.Clone();
            BlockHandler?.Invoke(true);
            quickSlTpParams?.MarkSent();
            try
            {
                var message = new ModifyOrderMessage(this);
                if (disclosedQuantity.HasValue)
                    message.DisclosedQuantity = disclosedQuantity;
                OrderResult result = connection.ReplaceOrder(message);
                Callback?.Invoke(result);
                if (CancelRequest != null)
                    CancelRequest.Handled = true;
                return Task.FromResult(result?.Message ?? string.Empty);
            }
            finally
            {
                BlockHandler?.Invoke(false);
            }
        }

        /// <summary>Sends the change and gives the server's answer text (SendAsync, which completes at once).</summary>
        public string SendAndWaitForResponse() => SendAsync().Result;
    }
}
