namespace TalnoNor.Messages
{
    using FieldModel;

    // message 25
    internal class TagValueEntry : FieldSet
    {
        /// <summary>
        /// Same Key and Value fields as KeyValueEntry, but under message id 25.
        /// </summary>
        public TagValueEntry() : base(25) { }
        public TagValueEntry(App.Messaging.BinaryBuffer buffer) : base(25, buffer) { }

        public string GetTag() { return GetString(Schema.Key); }
        public void SetTag(string key) { SetValue(Schema.Key, key); }
        public string GetText() { return GetString(Schema.Value); }
        public void SetText(string value) { SetValue(Schema.Value, value); }
    }
}
