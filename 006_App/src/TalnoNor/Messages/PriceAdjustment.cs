namespace TalnoNor.Messages
{
    // message 85
    internal class PriceAdjustment : FieldModel.FieldSet
    {
        public double Price { get { return GetDouble(Schema.FieldPercent); } set { SetDouble(Schema.FieldPercent, value); } }
        public double Amount { get { return GetDouble(Schema.Amount); } set { SetDouble(Schema.Amount, value); } }
        public System.DateTime Time { get { return GetDateTime(Schema.Date); } set { SetDateTime(Schema.Date, value); } }
        public SelviFen.Messages.PercentAbsoluteDayType DayType
        {
            // DayType is kept as one byte, so enum values must fit in 0 to 255 or they are
            // truncated by the cast.
            get { return (SelviFen.Messages.PercentAbsoluteDayType)GetByte(Schema.Type); }
            set { SetByte(Schema.Type, (byte)value); }
        }

        public PriceAdjustment() : base(85) { }
        public PriceAdjustment(App.Messaging.BinaryBuffer buffer) : base(85, buffer) { }
    }
}
