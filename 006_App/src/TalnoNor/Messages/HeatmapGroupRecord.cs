namespace TalnoNor.Messages
{
    using App.Messaging;
    using FieldModel;

    /// <summary>
    /// Properties hold no state here; each read goes to the FieldSet getter, so values reflect
    /// whatever the base holds at that moment.
    /// </summary>
    abstract class HeatmapGroupRecord : FieldSet
    {
        public long TotalValue
        {
            get
            {
                return this.GetLong(FieldIds.TradableInstrumentId);
            }
        }


        public int SampleCount
        {
            get
            {
                return this.GetInt(FieldIds.RouteId);
            }
        }


        /// <summary>
        /// Read as stored, not derived from TotalValue and SampleCount, so a zero count causes no
        /// division here.
        /// </summary>
        public double AverageValue
        {
            get
            {
                return this.GetDouble(FieldIds.LastPrice);
            }
        }


        public double MinimumValue
        {
            get
            {
                return this.GetDouble(FieldIds.FieldInterestChange);
            }
        }


        public double MaximumValue
        {
            get
            {
                return this.GetDouble(FieldIds.FieldAbsoluteChange);
            }
        }


        protected HeatmapGroupRecord(int groupId)
            :base(groupId)
        {
        }


        protected HeatmapGroupRecord(int groupId, BinaryBuffer buffer)
            :base(groupId, buffer)
        {
        }
    }
}
