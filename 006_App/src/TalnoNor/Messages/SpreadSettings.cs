namespace TalnoNor.Messages
{
    // message 82
    internal class SpreadSettings : FieldModel.FieldSet
    {
        /// <summary>
        /// Same Price and Amount field pairing as QuoteUpdate, but without a time, under id 82.
        /// </summary>
        public double Price { get { return GetDouble(Schema.FieldPercent); } set { SetDouble(Schema.FieldPercent, value); } }
        public double Amount { get { return GetDouble(Schema.Amount); } set { SetDouble(Schema.Amount, value); } }

        public SpreadSettings() : base(82) { }
        public SpreadSettings(App.Messaging.BinaryBuffer buffer) : base(82, buffer) { }
    }
}
