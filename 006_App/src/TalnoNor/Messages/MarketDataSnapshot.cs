namespace TalnoNor.Messages
{
    // message 97
    internal class MarketDataSnapshot : FieldModel.FieldSet
    {
        public string Code { get { return GetValueAs<string>(Schema.Description); } }
        public string Description { get { return GetValueAs<string>(Schema.FieldExtName); } }
        public long? TradableId { get { return GetValueAs<long?>(Schema.TradableInstrumentId); } }
        public string Exchange { get { return GetValueAs<string>(Schema.Exchange); } }
        /// <summary>
        /// BidPrice reads the High field and AskPrice the Low field; the mapping is by field, not
        /// by name.
        /// </summary>
        public double BidPrice { get { return GetValueAs<double>(Schema.High); } }
        public double AskPrice { get { return GetValueAs<double>(Schema.Low); } }
        public string Source { get { return GetValueAs<string>(Schema.Currency); } }
        public System.DateTime Time { get { return GetValueAs<System.DateTime>(Schema.Date); } }
        /// <summary>
        /// Depth rows are nested groups with id 98, parsed as PriceLevel.
        /// </summary>
        public System.Collections.Generic.List<PriceLevel> Levels { get { return GetGroups<PriceLevel>(98); } }

        public MarketDataSnapshot() : base(97) { }
        public MarketDataSnapshot(App.Messaging.BinaryBuffer buffer) : base(97, buffer) { }
    }
}
