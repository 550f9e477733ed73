/*
 * Abstract message group exposing five read-only statistics, each fetched from the FieldSet base
 * by a Schema key; subclasses choose the group id and may supply a BinaryBuffer as the source.
 */
namespace TalnoNor.Messages
{
    using App.Messaging;
    using FieldModel;

    abstract class HeatmapGroupRecord : FieldSet
    {
        public long TotalValue
        {
            get
            {
                return this.GetLong(Schema.TradableInstrumentId);
            }
        }


        public int SampleCount
        {
            get
            {
                return this.GetInt(Schema.RouteId);
            }
        }


        public double AverageValue
        {
            get
            {
                return this.GetDouble(Schema.LastPrice);
            }
        }


        public double MinimumValue
        {
            get
            {
                return this.GetDouble(Schema.FieldInterestChange);
            }
        }


        public double MaximumValue
        {
            get
            {
                return this.GetDouble(Schema.FieldAbsoluteChange);
            }
        }


        /// <summary>
        /// Builds the group from its id alone, passing no buffer to the base.
        /// </summary>
        protected HeatmapGroupRecord(int groupId)
            :base(groupId)
        {
        }


        /// <summary>
        /// Hands the buffer to the base along with the id, so the getters read from it.
        /// </summary>
        protected HeatmapGroupRecord(int groupId, BinaryBuffer buffer)
            :base(groupId, buffer)
        {
        }
    }
}
