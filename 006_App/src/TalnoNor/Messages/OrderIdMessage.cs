namespace TalnoNor.Messages
{
    using FieldModel;
    
    internal class OrderIdMessage : FieldSet
    {
        /// <summary>
        /// Message id 6, carrying only an order id.
        /// </summary>
        public OrderIdMessage() : base(6) { }
        public OrderIdMessage(App.Messaging.BinaryBuffer buffer) : base(6, buffer) { }

        public long GetOrderId() { return GetLong(Schema.OrderId); }
        public void SetOrderId(long orderId) { SetValue(Schema.OrderId, orderId); }
    }
}
