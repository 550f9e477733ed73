namespace TalnoNor.Messages
{
    using FieldModel;

    // message 11
    internal class KeyValueEntry : FieldSet
    {
        public KeyValueEntry() : base(11) { }
        public KeyValueEntry(App.Messaging.BinaryBuffer buffer) : base(11, buffer) { }
        /// <summary>
        /// The bool argument is ignored; only its presence picks the base(true, 11) constructor.
        /// </summary>
        public KeyValueEntry(bool empty) : base(true, 11) { }
        
        public string GetKey() { return GetString(Schema.Key); }
        public void SetKey(string key) { SetValue(Schema.Key, key); }
        public string GetValue() { return GetString(Schema.Value); }
        /// <summary>
        /// Overload of the inherited SetValue that writes the Value field, distinct from the
        /// two-argument base call.
        /// </summary>
        public void SetValue(string value) { SetValue(Schema.Value, value); }
    }
}
