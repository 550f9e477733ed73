namespace TalnoNor.Messages
{
    using FieldModel;

    // message 84
    internal class QuoteUpdate : FieldSet
    {
        /// <summary>
        /// Price is stored in the FieldPercent field, as in PriceAdjustment and SpreadSettings.
        /// </summary>
        public double Price { get { return GetDouble(Schema.FieldPercent); } set { SetDouble(Schema.FieldPercent, value); } }
        public double Amount { get { return GetDouble(Schema.Amount); } set { SetDouble(Schema.Amount, value); } }
        public System.DateTime Time { get { return GetDateTime(Schema.Date); } set { SetDateTime(Schema.Date, value); } }

        public QuoteUpdate() : base(84) { }
        public QuoteUpdate(App.Messaging.BinaryBuffer buffer) : base(84, buffer) { }
    }
}
