namespace TalnoNor.Messages
{
    internal class RecordKey : FieldModel.FieldSet
    {
        public RecordKey() : base(4) { }
        /// <summary>
        /// Both constructors pass the same 4 to the base.
        /// </summary>
        public RecordKey(App.Messaging.BinaryBuffer buffer) : base(4, buffer) { }
        /// <summary>
        /// Reads the same Schema.Id key that SetId writes.
        /// </summary>
        public long GetId() { return GetLong(Schema.Id); }
        public void SetId(long id) { SetValue(Schema.Id, id); }
    }
}
