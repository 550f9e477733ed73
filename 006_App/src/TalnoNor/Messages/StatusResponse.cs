namespace TalnoNor.Messages
{
    // message 99
    internal class StatusResponse : FieldModel.FieldSet
    {
        /// <summary>
        /// Kind is read as a raw byte and cast to FilterRule in ToMessage, so any byte value
        /// passes through unchecked.
        /// </summary>
        public byte Kind { get { return GetValueAs<byte>(Schema.Type); } }
        public int Count { get { return GetValueAs<int>(Schema.FieldCountryId); } }
        public System.Collections.Generic.List<string> Tags { get { return GetValueAs<System.Collections.Generic.List<string>>(Schema.FieldTradingExchanges); } }
        public StatusResponse() : base(99) { }
        public StatusResponse(App.Messaging.BinaryBuffer buffer) : base(99, buffer) { }

        /// <summary>
        /// Copies the three fields into a FilterOptions; a missing tag list becomes an empty list,
        /// never null.
        /// </summary>
        public EntitlementSubscriptions.FilterOptions ToMessage()
        {
            var options = new EntitlementSubscriptions.FilterOptions();
            options.Filter = (EntitlementSubscriptions.FilterRule) Kind;
            options.Priority = Count;
            options.Names = Tags ?? new System.Collections.Generic.List<string>();
            return options;
        }
    }
}
