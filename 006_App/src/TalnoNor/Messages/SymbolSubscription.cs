namespace TalnoNor.Messages
{
    // message 49
    internal class SymbolSubscription : FieldModel.FieldSet
    {
        /// <summary>
        /// The symbol goes into the Name field and can be replaced later through SetSymbol.
        /// </summary>
        public SymbolSubscription(string name) : base(49)
        {
            SetSymbol(name);
        }

        public void SetSymbol(string name) { SetValue(Schema.Name, name); }
    }
}
