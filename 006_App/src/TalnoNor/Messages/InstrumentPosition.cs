namespace TalnoNor.Messages
{
    using FieldModel;

    // message 65
    internal class InstrumentPosition : FieldSet
    {
        /// <summary>
        /// Uses message id 65, the same as InstrumentSearchResult, so the two read one id with
        /// different fields.
        /// </summary>
        public InstrumentPosition() : base(65) { }
        public InstrumentPosition(App.Messaging.BinaryBuffer buffer) : base(65, buffer) { }

        public string Name { get { return GetString(Schema.Name); } }
        /// <summary>
        /// Isin reads the Login field and Weight the Balance field.
        /// </summary>
        public string Isin { get { return GetString(Schema.Login); } }
        public double Weight { get { return GetDouble(Schema.Balance); } }
    }
}
