namespace Instruments2
{
    /// <summary>
    /// The status of an event-log entry or a report message: none set, an error, an alert that triggered, and
    /// the two market-data notices (a bid, a decimal percent) the event log sends on without the highlight flag.
    /// </summary>
    public enum EventStatus
    {
        None,
        Error,
        Triggered,
        Bid,
        DecimalPercent
    }
}
