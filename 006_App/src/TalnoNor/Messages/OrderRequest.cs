namespace TalnoNor.Messages
{
    using System.Collections.Generic;
    using FieldModel;

    // message 29
    internal class OrderRequest : FieldSet
    {
        public OrderRequest() : base(29) { }
        public OrderRequest(App.Messaging.BinaryBuffer buffer) : base(29, buffer) { }

        public long GetOrderId() { return GetLong(Schema.Id); }
        public void SetOrderId(long id) { SetValue(Schema.Id, id); }
        public void SetAccountId(int id) { SetValue(Schema.AccountId, id); }
        public void SetAmount(double amount) { SetValue(Schema.Amount, amount); }
        public void SetPrice(double price) { SetValue(Schema.Price, price); }
        public void SetStopPrice(double stopPrice) { SetValue(Schema.StopPrice, stopPrice); }
        public void SetOrderType(byte orderType) { SetValue(Schema.OrderType, orderType); }
        public void SetTradableId(long tradableId) { SetValue(Schema.TradableInstrumentId, tradableId); }
        public void SetLevelId(int id) { SetValue(Schema.RouteId, id); }
        /// <summary>
        /// Mode and execution mode are written as bytes into the OperationMode and MarginMode
        /// fields.
        /// </summary>
        public void SetMode(byte mode) { SetByte(Schema.OperationMode, mode); }
        public void SetExecutionMode(byte mode) { SetByte(Schema.MarginMode, mode); }
        /// <summary>
        /// The limit getters read the BuyInit, SellInit, margin-warning and supp fields; the names
        /// follow the fields as shown.
        /// </summary>
        public double GetMinPrice() { return GetDouble(Schema.BuyInit); }
        public double GetMaxPrice() { return GetDouble(Schema.SellInit); }
        public double GetHighLimit() { return GetDouble(Schema.FieldWarnMarginSize); }
        public double GetLowLimit() { return GetDouble(Schema.FieldWarnMarginSizeShort); }
        public double GetStep() { return GetDouble(Schema.BuySupp); }
        public double GetTickSize() { return GetDouble(Schema.SellSupp); }
        public void SetProductType(com.TalnoNor.Trading.cache.ProductType type) { SetByte(Schema.ProductType, (byte)type); }
        public double GetMultiplier() { return GetDouble(Schema.StocksLiquidity); }
        /// <summary>
        /// Legs are nested groups with id 91.
        /// </summary>
        public List<FieldSetMessages.ExecutionMessage> GetLegs() { return GetGroups<FieldSetMessages.ExecutionMessage>(91); }
    }
}
