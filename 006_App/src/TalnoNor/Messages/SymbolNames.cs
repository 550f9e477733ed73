namespace TalnoNor.Messages
{
    // message 63
    internal class SymbolNames : FieldModel.FieldSet
    {
        /// <summary>
        /// Prefix, Name and Code read the Lang, Name and Description fields.
        /// </summary>
        public string Prefix { get { return GetValueAs<string>(Schema.Lang); } }
        public string Name { get { return GetValueAs<string>(Schema.Name); } }
        public string Code { get { return GetValueAs<string>(Schema.Description); } }
        public SymbolNames() : base(63) { }
        public SymbolNames(App.Messaging.BinaryBuffer buffer) : base(63, buffer) { }
    }
}
