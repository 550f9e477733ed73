namespace OrderEntry2
{
    /// <summary>
    /// A metric of two values shown as "first/second" (the account details' pairs, e.g. a limit's
    /// used and total amounts), each coloured by its own value: the raw values and their texts as
    /// the account details panel formatted them.
    /// </summary>
    public class ColoredValue<T>
    {
        public ColoredValue(T firstValue, T secondValue, string firstFormatted, string secondFormatted)
        {
            FirstValue = firstValue;
            SecondValue = secondValue;
            FirstFormatted = firstFormatted;
            SecondFormatted = secondFormatted;
        }

        public T FirstValue { get; }
        public T SecondValue { get; }
        public string FirstFormatted { get; }
        public string SecondFormatted { get; }
    }
}
