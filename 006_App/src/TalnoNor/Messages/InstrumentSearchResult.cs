namespace TalnoNor.Messages
{
    using FieldModel;

    // message 65
    internal class InstrumentSearchResult : FieldSet
    {
        public InstrumentSearchResult() : base(65) { }
        public InstrumentSearchResult(App.Messaging.BinaryBuffer buffer) : base(65, buffer) { }

        /// <summary>
        /// AccountId is stored as an int and returned as its decimal string.
        /// </summary>
        public string AccountId { get { return GetInt(Schema.AccountId).ToString(); } }
        public string Name { get { return GetString(Schema.Name); } }
        public string Code { get { return GetString(Schema.Description); } }
        public string Source { get { return GetString(Schema.Currency); } }
        /// <summary>
        /// Null when the IsRemoved field is absent.
        /// </summary>
        public bool? IsConfirmed { get { return GetNullableBool(Schema.IsRemoved); } }
    }
}
