namespace Trading.Orders
{
    /// <summary>
    /// Eight members, implicitly 0 to 7. Reordering them changes their integer values.
    /// </summary>
    public enum QuoteField
    {
        QuoteFieldValue0,

        QuoteFieldValue1,

        QuoteFieldValue2,

        QuoteFieldValue3,

        QuoteFieldValue4,

        QuoteFieldValue5,

        QuoteFieldValue6,

        QuoteFieldValue7
    }
}
