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

        // The sources of event-log entries under the names the loggers use, in the order of the
        // source names an event-log file stores (EventLogger.s_eventSources: None, Out,
        // MarginCall, Refused, In, RiskRuleWarning, Out, Warning); the checks of
        // EventLogger.GetCategory tell RiskRuleWarning, MarginCall, AutoCloseout and Refused apart.
        None = QuoteFieldValue0,
        Trading = QuoteFieldValue1,
        AutoCloseout = QuoteFieldValue1,
        Positions = QuoteFieldValue1,
        MarginCall = QuoteFieldValue2,
        System = QuoteFieldValue2,
        Refused = QuoteFieldValue3,
        Error = QuoteFieldValue3,
        In = QuoteFieldValue4,
        RiskRuleWarning = QuoteFieldValue5,
        RiskWarning = QuoteFieldValue5,
        Alert = QuoteFieldValue5,
        TradingMode = QuoteFieldValue6,
        Warning = QuoteFieldValue7
    }
}
