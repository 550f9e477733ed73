namespace NamedItems
{
    /// <summary>
    /// A list item made at run time from a value, shown and chosen by that value.
    /// </summary>
    internal class DynamicItem
    {
        public DynamicItem(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString()
        {
            return Value;
        }
    }
}
