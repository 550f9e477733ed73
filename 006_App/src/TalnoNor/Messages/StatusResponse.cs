namespace TalnoNor.Messages
{
    // message 99
    internal class StatusResponse : FieldModel.FieldSet
    {
        /// <summary>
        /// Kind is read as a raw byte and cast to SessionStatus in ToMessage, so any byte value
        /// passes through unchecked.
        /// </summary>
        public byte Kind { get { return GetValueAs<byte>(Schema.Type); } }
        public int Count { get { return GetValueAs<int>(Schema.FieldCountryId); } }
        public System.Collections.Generic.List<string> Tags { get { return GetValueAs<System.Collections.Generic.List<string>>(Schema.FieldTradingExchanges); } }
        public StatusResponse() : base(99) { }
        public StatusResponse(App.Messaging.BinaryBuffer buffer) : base(99, buffer) { }

        /// <summary>
        /// Copies the three fields into a SubscribeTradeRequest; a missing tag list becomes an
        /// empty list, never null.
        /// </summary>
        public TradeProtocol.SubscribeTradeRequest ToMessage()
        {
            var response = new TradeProtocol.SubscribeTradeRequest();
            response.SetStatus((TradeProtocol.SessionStatus) Kind);
            response.SetPropertiesUpdateInterval(Count);
            response.SetRequestedTrades(Tags ?? new System.Collections.Generic.List<string>());
            return response;
        }
    }
}
