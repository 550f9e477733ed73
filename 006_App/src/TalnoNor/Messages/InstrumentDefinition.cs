namespace TalnoNor.Messages
{
    // message 115
    internal class InstrumentDefinition : FieldModel.FieldSet
    {
        public long Sequence { get { return GetValueAs<long>(Schema.Id); } }
        public System.DateTime Timestamp { get { return GetValueAs<System.DateTime>(Schema.Date); } }
        /// <summary>
        /// Nullable, so an absent field can be told apart from zero.
        /// </summary>
        public int? MaxQuantity { get { return GetValueAs<int?>(Schema.FieldProductId); } }
        public string Title { get { return GetValueAs<string>(Schema.FieldTitle); } }
        public string Code { get { return GetValueAs<string>(Schema.Text); } }
        public bool IsActive { get { return GetValueAs<bool>(Schema.FieldIsUnread); } }
        public System.Collections.Generic.List<string> Aliases { get { return GetValueAs<System.Collections.Generic.List<string>>(Schema.FieldBrokerMessageResponseCases); } }
        /// <summary>
        /// Nested groups with id 111 are read as ServerGroupMessage entries; the list is empty when
        /// there are none.
        /// </summary>
        public System.Collections.Generic.List<ServerGroupMessage> Entries { get { return GetGroups<ServerGroupMessage>(111); } }
        public InstrumentDefinition() : base(115) { }
        public InstrumentDefinition(App.Messaging.BinaryBuffer buffer) : base(115, buffer) { }
    }
}
