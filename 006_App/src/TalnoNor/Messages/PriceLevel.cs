namespace TalnoNor.Messages
{
    // message 98
    internal class PriceLevel : FieldModel.FieldSet
    {
        /// <summary>
        /// Level reads the RouteId field. The four sizes read ranking and change fields in the
        /// order shown.
        /// </summary>
        public int Level { get { return GetValueAs<int>(Schema.RouteId); } }
        public double BidSize { get { return GetValueAs<double>(Schema.FieldFirstDayChange); } }
        public double AskSize { get { return GetValueAs<double>(Schema.FieldRanking30Day); } }
        public double BidDepth { get { return GetValueAs<double>(Schema.FieldRanking60Day); } }
        public double AskDepth { get { return GetValueAs<double>(Schema.FieldRanking120Day); } }

        public PriceLevel() : base(98) { }
        public PriceLevel(App.Messaging.BinaryBuffer buffer) : base(98, buffer) { }
    }
}
