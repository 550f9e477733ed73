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

        QuoteFieldValue7,

        // The sources of event-log entries under the names the loggers use.
        None = QuoteFieldValue0,
        Trading = QuoteFieldValue1,
        In = QuoteFieldValue2,
        MarginCall = QuoteFieldValue3,
        AutoCloseout = QuoteFieldValue3,
        RiskRuleWarning = QuoteFieldValue4,
        RiskWarning = QuoteFieldValue4,
        Warning = QuoteFieldValue4,
        Refused = QuoteFieldValue4,
        System = QuoteFieldValue5,
        Error = QuoteFieldValue5,
        TradingMode = QuoteFieldValue6,
        Positions = QuoteFieldValue6,
        Alert = QuoteFieldValue7
    }
}
