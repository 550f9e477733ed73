namespace TalnoNor.Messages
{
    using FieldModel;

    // message 5
    internal class SearchQuery : FieldSet
    {
        public SearchQuery() : base(5) { }
        public SearchQuery(App.Messaging.BinaryBuffer buffer) : base(5, buffer) { }

        /// <summary>
        /// The keyword is stored in the Text field.
        /// </summary>
        public string GetKeyword() { return GetString(Schema.Text); }
        public void SetKeyword(string keyword) { SetValue(Schema.Text, keyword); }
    }
}
