namespace TalnoNor.Messages
{
    // message 53
    internal class InstrumentSubscription : FieldModel.FieldSet
    {
        /// <summary>
        /// The instrument id is set once at construction; the setter is private.
        /// </summary>
        public InstrumentSubscription(int instrumentID) : base(53)
        {
            SetInstrumentId(instrumentID);
        }

        private void SetInstrumentId(int instrumentID) { SetValue(Schema.InstrumentId, instrumentID); }
    }
}
